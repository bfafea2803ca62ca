/*
 * For databases older than 4.0.33, adds the Proxy_Port and Proxy_Address text columns to Registry
 * when each is missing, then writes '4.0.33' into Registry.DBVersion; each column check opens its
 * own context from CreateDb.
 */
using System;

namespace Pelrovel.im.Application.DBZapping.Zappings
{
    public class DBUpgrader4_0_33 : DBUpgraderBase
    {
        private Version _upgradeVersion = new Version(4, 0, 33, 0);

        public override void Upgrade(Version DBVersion)
        {
            if (DBVersion >= _upgradeVersion)
                return;

            using (var db = Pelrovel.Business.Service.CreateDb())
            {
                if (!isValidField("Registry", "Proxy_Port"))
                {
                    string sql = "Alter table Registry ADD Proxy_Port nvarchar(100) null";
                    db.ExecuteStoreCommand(sql);
                }
            }

            using (var db = Pelrovel.Business.Service.CreateDb())
            {
                if (!isValidField("Registry", "Proxy_Address"))
                {
                    string sql = "Alter table Registry ADD Proxy_Address nvarchar(100) null";
                    db.ExecuteStoreCommand(sql);
                }
                // This runs whether or not either column was added, so a database that already had
                // both still gets its version raised; it needs the DBVersion column that the
                // 4.0.30 step adds.
                string sql2 = "UPDATE Registry SET DBVersion = '4.0.33'";
                db.ExecuteStoreCommand(sql2);
            }
        }
    }
}
