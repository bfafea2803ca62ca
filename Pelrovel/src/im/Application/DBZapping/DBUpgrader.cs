using Pelrovel.im.Application.DBZapping.Zappings;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.Linq;

namespace Pelrovel.im.Application.DBZapping
{
    public class DBUpgrader
    {

        /// <summary>
        /// Upgrader types in the order they run; Init fills this list, so Upgrade must call Init
        /// before it loops over it.
        /// </summary>
        private List<Type> _config;

        public void Upgrade()
        {
            Init();

            var version = new Version();

            if (!isValidField("Registry", "DBVersion"))
            {
                //如果没有db version这个字段，说明还是4.0.30版以前的，回头去升级这个配置位
                version = new Version(4, 0, 0, 0);
            }
            else
            {
                var conn = default(SqlCeConnection);
                var dbVersion = string.Empty;
                // Opens the SQL Server Compact file under the data directory. ExecuteScalar
                // returns the first column of the first row, which here is the stored version
                // string.
                using (conn = new SqlCeConnection("Data Source=|DataDirectory|\\DB\\ralvinia.sdf"))
                {
                    conn.Open();
                    var sql = @"select DBVersion from registry";
                    var cmd = conn.CreateCommand();
                    cmd.CommandText = sql;

                    var result = cmd.ExecuteScalar();

                    dbVersion = result as string;
                }
                // Expects a dotted value with at least three numeric parts, and the revision is
                // forced to 0; e.g. '4.1.28' becomes Version 4.1.28.0.
                var arr = dbVersion.Split('.');
                version = new Version(Convert.ToInt32(arr[0]), Convert.ToInt32(arr[1]),
                   Convert.ToInt32(arr[2]), 0);
            }

            // Each upgrader gets the version read above, not a value changed by an earlier
            // upgrader, so each one compares against the starting version.
            foreach (var item in _config)
            {
                // Each listed type needs a public parameterless constructor.
                var upgrader = System.Activator.CreateInstance(item) as DBUpgraderBase;

                upgrader.Upgrade(version);


            }
        }

        /// <summary>
        /// Returns true when INFORMATION_SCHEMA.COLUMNS has a row for the table and column, because
        /// ExecuteScalar yields null when no row matches.
        /// </summary>
        public bool isValidField(string tableName, string columnName)
        {
            var conn = default(SqlCeConnection);

            using (conn = new SqlCeConnection("Data Source=|DataDirectory|\\DB\\ralvinia.sdf"))
            {
                conn.Open();
                var sql = @"SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = @tableName AND COLUMN_NAME = @columnName";
                var cmd = conn.CreateCommand();
                cmd.CommandText = sql;

                var tableNameParameter = new SqlCeParameter("@tableName", SqlDbType.NVarChar, 128);
                tableNameParameter.Value = tableName;
                cmd.Parameters.Add(tableNameParameter);


                var columnNameParameter = new SqlCeParameter("@columnName", SqlDbType.NVarChar, 128);
                columnNameParameter.Value = columnName;
                cmd.Parameters.Add(columnNameParameter);

                var result = cmd.ExecuteScalar();

                return result != null;
            }


        }

        private void Init()
        {
            // Order matters: later versions come later, so their column additions and version
            // stamps follow the earlier ones.
            _config = new List<Type>
            {
                typeof(DBUpgrader4_0_30),
                typeof(Pelrovel.im.Application.DBZapping.Zappings.DBUpgrader4_0_33),
                typeof(Pelrovel.im.Application.DBZapping.Zappings.DBUpgrader4_0_43),
                typeof(DBUpgrader4_1_28),
                typeof(DBUpgrader4_1_33)
            };
        }
    }
}
