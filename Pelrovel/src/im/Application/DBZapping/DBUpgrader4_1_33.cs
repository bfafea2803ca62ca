/*
 * Adds three sync columns to Registry for databases older than 4.1.33. Each column has its own
 * existence check and its own context, so one that already exists is skipped without affecting the
 * others.
 */
using System;

namespace Pelrovel.im.Application.DBZapping
{
    public class DBUpgrader4_1_33 : DBUpgraderBase
    {
        private Version _upgradeVersion = new Version(4, 1, 33, 0);

        public override void Upgrade(Version DBVersion)
        {
            if (DBVersion >= _upgradeVersion)
                return;


            using (var db = Pelrovel.Business.Service.CreateDb())
            {
                if (!isValidField("Registry", "Sync_Status"))
                {
                    string sql = "Alter table Registry ADD Sync_Status nvarchar(100) null";
                    db.ExecuteStoreCommand(sql);
                }
            }

            using (var db = Pelrovel.Business.Service.CreateDb())
            {
                if (!isValidField("Registry", "Sync_LastUpdatedAt"))
                {
                    // NOT NULL with a default of 0, so rows already in the table get 0.
                    string sql = "Alter table Registry ADD Sync_LastUpdatedAt BIGINT NOT NULL default 0";
                    db.ExecuteStoreCommand(sql);
                }
            }

            using (var db = Pelrovel.Business.Service.CreateDb())
            {
                // DBVersion is stamped only in this last block, so only when Sync_ErrorCode was
                // missing; whether the first two columns were added has no effect on the stamp.
                if (!isValidField("Registry", "Sync_ErrorCode"))
                {
                    string sql = "Alter table Registry ADD Sync_ErrorCode nvarchar(100) null";
                    db.ExecuteStoreCommand(sql);
                    string sql2 = "UPDATE Registry SET DBVersion = '4.1.33'";
                    db.ExecuteStoreCommand(sql2);
                }
            }

        }
    }
}
