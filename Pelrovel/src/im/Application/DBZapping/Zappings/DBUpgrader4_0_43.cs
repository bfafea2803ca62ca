/*
 * Brings a database older than 4.0.43 up to that version by adding four columns to DUser, each
 * only when isValidField reports it missing: two nullable text columns for daily planning and
 * review times and two bit flags for the daily plan and review reminders. Every column gets its
 * own context from CreateDb, and the last block writes '4.0.43' to Registry.DBVersion even when
 * nothing was added.
 */
using System;

namespace Pelrovel.im.Application.DBZapping.Zappings
{
    public class DBUpgrader4_0_43 : DBUpgraderBase
    {
        private Version _upgradeVersion = new Version(4, 0, 43, 0);

        public override void Upgrade(Version DBVersion)
        {
            // Returns before opening any context when the stored version is 4.0.43 or later, so
            // running it again changes nothing.
            if (DBVersion >= _upgradeVersion)
                return;

            using (var db = Pelrovel.Business.Service.CreateDb())
            {
                if (!isValidField("DUser", "DailyPlanningTimes"))
                {
                    string sql = "Alter table DUser ADD DailyPlanningTimes nvarchar(100) null";
                    db.ExecuteStoreCommand(sql);
                }
            }

            using (var db = Pelrovel.Business.Service.CreateDb())
            {
                if (!isValidField("DUser", "DailyReviewTimes"))
                {
                    string sql = "Alter table DUser ADD DailyReviewTimes nvarchar(100) null";
                    db.ExecuteStoreCommand(sql);
                }
            }

            using (var db = Pelrovel.Business.Service.CreateDb())
            {
                if (!isValidField("DUser", "RemindDailyPlan"))
                {
                    string sql = "Alter table DUser ADD RemindDailyPlan bit default 1";
                    db.ExecuteStoreCommand(sql);
                }
            }


            using (var db = Pelrovel.Business.Service.CreateDb())
            {

                if (!isValidField("DUser", "RemindDailyReview"))
                {
                    string sql = "Alter table DUser ADD RemindDailyReview bit default 1";
                    db.ExecuteStoreCommand(sql);
                }


                string sql2 = "UPDATE Registry SET DBVersion = '4.0.43'";
                db.ExecuteStoreCommand(sql2);
            }
        }
    }
}
