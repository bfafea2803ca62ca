/*
 * Adds the CrtDailyPlanDate column to Registry for databases older than 4.1.28 and then stamps
 * DBVersion as 4.1.28.
 */
using System;

namespace Pelrovel.im.Application.DBZapping
{
    public class DBUpgrader4_1_28 : DBUpgraderBase
    {
        private Version _upgradeVersion = new Version(4, 1, 28, 0);

        public override void Upgrade(Version DBVersion)
        {
            // E.g. a database at 4.1.28 or 4.1.33 skips this step, while one at 4.0.43 runs it.
            if (DBVersion >= _upgradeVersion)
                return;

            using (var db = Pelrovel.Business.Service.CreateDb())
            {
                // The version is stamped only when the column was just added here.
                if (!isValidField("Registry", "CrtDailyPlanDate"))
                {
                    string sql = "Alter table Registry ADD CrtDailyPlanDate nvarchar(100) null";
                    db.ExecuteStoreCommand(sql);
                    string sql2 = "UPDATE Registry SET DBVersion = '4.1.28'";
                    db.ExecuteStoreCommand(sql2);
                }
            }
        }
    }
}
