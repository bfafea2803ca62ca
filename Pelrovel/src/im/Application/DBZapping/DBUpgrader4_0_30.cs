/*
 * Adds a DBVersion text column to Registry for databases older than 4.0.30 and stamps it with
 * '4.0.30', the column later upgraders write their version to.
 */
using System;

namespace Pelrovel.im.Application.DBZapping
{
    public class DBUpgrader4_0_30 : DBUpgraderBase
    {
        private Version _upgradeVersion = new Version(4, 0, 30, 0);

        public override void Upgrade(Version DBVersion)
        {
            if (DBVersion >= _upgradeVersion)
                return;

            using (var db = Pelrovel.Business.Service.CreateDb())
            {
                // The version is written only when the column is newly added here.
                if (!isValidField("Registry", "DBVersion"))
                {
                    string sql = "Alter table Registry ADD DBVersion nvarchar(100) null";
                    db.ExecuteStoreCommand(sql);
                    string sql2 = "UPDATE Registry SET DBVersion = '4.0.30'";
                    db.ExecuteStoreCommand(sql2);
                }
            }
        }
    }
}
