/*
 * Base type for the per-version upgraders. DBUpgrader creates each subclass and calls the
 * overridable no-op Upgrade with the stored version. isValidField lets a subclass check whether a
 * column already exists before it alters a table.
 */
using Pelrovel.DataAccess;
using System;
using System.Data;
using System.Data.SqlServerCe;

namespace Pelrovel.im.Application.DBZapping
{
    public class DBUpgraderBase
    {
        private Version _upgradeVersion;

        public virtual void Upgrade(Version DBVersion)
        {
        }


        /// <summary>
        /// Opens its own connection to the database file, separate from any context a subclass
        /// holds. It returns true when INFORMATION_SCHEMA.COLUMNS lists the column; ExecuteScalar
        /// gives null when no row matches.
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
    }
}
