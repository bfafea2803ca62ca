/*
 * Reads and writes the local settings held in the Registry table, treated as a single record: the
 * first row a query returns. Every getter calls GetRegistry, which opens its own context, fetches
 * that row and disposes the context. It then returns one column, or a fallback when the table is
 * empty: 0 for numbers, string.Empty for strings and a fixed version string for DBVersion. Every
 * updater opens a context, fetches the row again through GetRegistry, sets one or more columns,
 * attaches the row, marks it Modified and saves, so every column is rewritten. SaveNewRegistry
 * inserts the row the updaters depend on.
 */
using System.Linq;
using Pelrovel.DataAccess;
using System.Windows;

namespace Pelrovel.im.Domain.Service
{
    public class RegistryOp
    {
        /// <summary>
        /// 获取数据库
        /// </summary>
        /// <returns></returns>
        public static RalviniaEntity CreateDb()
        {
            // Each call builds a new context from Default.connString; callers own it and dispose
            // it, as every method here does with using.
            RalviniaEntity entity = new RalviniaEntity(Default.connString);
            return entity;
        }

        /// <summary>
        /// 获取
        /// </summary>
        /// <returns></returns>
        public static Registry GetRegistry()
        {
            using (RalviniaEntity entity = CreateDb())
            {
                // The query has no filter or ordering, so FirstOrDefault returns whichever row the
                // store yields first, or null when the table is empty.
                var regQuery = from r in entity.Registry
                               select r;
                // The row is materialized before the using block disposes the context, so the
                // returned object remains usable after this method returns.
                return regQuery.FirstOrDefault();
            }
        }
        /// <summary>
        /// 获取读取系统日期
        /// </summary>
        /// <returns></returns>
        public static long GetRegistry_CheckOSDate()
        {
            // Each getter runs its own query, so reading several settings costs one round trip
            // apiece, and the reads may see changes saved in between.
            var registry = GetRegistry();
            if (registry != null)
            {
                return registry.CheckOSDate;
            }
            // 0 stands for both a missing row and a stored 0, so callers cannot tell the two apart
            // from this value.
            return 0;
        }
        /// <summary>
        /// 获取读取系统时区
        /// </summary>
        /// <returns></returns>
        public static long GetRegistry_CheckTimeZoneDate()
        {
            var registry = GetRegistry();
            if (registry != null)
            {
                return registry.CheckTimeZoneDate;
            }
            // Like the OS date check, an empty table reads as 0.
            return 0;
        }
        /// <summary>
        /// 获取当前USN
        /// </summary>
        /// <returns></returns>
        public static long GetRegistry_Current_Usn()
        {
            var registry = GetRegistry();
            if (registry != null)
            {
                // Current_Usn and Max_Usn are separate columns; each getter and updater touches
                // only one of them.
                return registry.Current_Usn;
            }
            return 0;
        }
        /// <summary>
        /// 获取最大USN
        /// </summary>
        /// <returns></returns>
        public static long GetRegistry_Max_Usn()
        {
            var registry = GetRegistry();
            if (registry != null)
            {
                // Max_Usn is read from the same first row as Current_Usn, but by a separate query.
                return registry.Max_Usn;
            }
            return 0;
        }
        /// <summary>
        /// 获取密码
        /// </summary>
        /// <returns></returns>
        public static string GetRegistry_Password()
        {
            var registry = GetRegistry();
            if (registry != null)
            {
                return registry.Password;
            }
            // string.Empty comes back only when no row exists; a row whose Password column is null
            // returns null, so a caller needing a non-null string must check for both.
            return string.Empty;
        }
        /// <summary>
        /// 获取快速任务快捷键
        /// </summary>
        /// <returns></returns>
        public static string GetRegistry_QuickTaskHotKey()
        {
            var registry = GetRegistry();
            if (registry != null)
            {
                // The hot key text is returned exactly as stored; any parsing into keys happens
                // with the caller.
                return registry.QuickTaskHotKey;
            }
            return string.Empty;
        }
        /// <summary>
        /// 获取服务器地址
        /// </summary>
        /// <returns></returns>
        public static string GetRegistry_Server()
        {
            var registry = GetRegistry();
            if (registry != null)
            {
                // The server value is returned as stored, with no trimming or validation.
                return registry.Server;
            }
            return string.Empty;
        }
        /// <summary>
        /// 获取升级版本
        /// </summary>
        /// <returns></returns>
        public static string GetRegistry_UpgradeVersion()
        {
            var registry = GetRegistry();
            if (registry != null)
            {
                // UpgradeVersion is a different column from DBVersion, and its fallback is
                // string.Empty, not the fixed version GetRegister_DBVersion uses.
                return registry.UpgradeVersion;
            }
            return string.Empty;
        }
        /// <summary>
        /// 获取用户名
        /// </summary>
        /// <returns></returns>
        public static string GetRegistry_UserName()
        {
            var registry = GetRegistry();
            if (registry != null)
            {
                // As with the other string getters, a missing row and an empty stored name both
                // come back as an empty string.
                return registry.UserName;
            }
            return string.Empty;
        }
        /// <summary>
        /// 获取语言参数
        /// </summary>
        /// <returns></returns>
        public static string GetRegistry_Language()
        {
            var registry = GetRegistry();
            if (registry != null)
            {
                // An empty result means no row or an empty column; no default language is chosen
                // here.
                return registry.Language;
            }
            return string.Empty;
        }
        /// <summary>
        /// 获取窗口显示隐藏切换的快捷键设置
        /// </summary>
        /// <returns></returns>
        public static string GetRegistry_WindowsShowHideKey()
        {
            var registry = GetRegistry();
            if (registry != null)
            {
                return registry.WindowsShowHideKey;
            }
            return string.Empty;
        }
        /// <summary>
        /// 获取用户屏蔽
        /// </summary>
        /// <returns></returns>
        public static string GetRegistry_ShieldUserList()
        {
            var registry = GetRegistry();
            if (registry != null)
            {
                // The shield list is a single string column, returned as is without being split.
                return registry.ShieldUserList;
            }
            return string.Empty;
        }
        /// <summary>
        /// 获取冻结提示
        /// </summary>
        /// <returns></returns>
        public static int GetRegistry_FrozenTip()
        {
            var registry = GetRegistry();
            if (registry != null)
            {
                // FrozenTip is an int column, and a missing row reads as 0.
                return registry.FrozenTip;
            }
            return 0;
        }
        /// <summary>
        /// 获取代理状态
        /// </summary>
        /// <returns></returns>
        public static int GetRegistry_Proxy_Enable()
        {
            var registry = GetRegistry();
            if (registry != null)
            {
                // Any non-zero Proxy_Enable is reported as 1, so a stored 2 returns 1 and callers
                // only ever see 0 or 1.
                return registry.Proxy_Enable == 0 ? 0 : 1;
            }
            return 0;
        }
        /// <summary>
        /// 获取代理类型
        /// </summary>
        /// <returns></returns>
        public static int GetRegistry_Proxy_Type()
        {
            var registry = GetRegistry();
            if (registry != null)
            {
                return registry.Proxy_Enable;
            }
            return 0;
        }
        /// <summary>
        /// 获取代理用户名
        /// </summary>
        /// <returns></returns>
        public static string GetRegistry_Proxy_User()
        {
            var registry = GetRegistry();
            if (registry != null)
            {
                // The proxy settings are plain string columns, each read by its own query through
                // GetRegistry.
                return registry.Proxy_User;
            }
            return string.Empty;
        }
        /// <summary>
        /// 获取代理密码
        /// </summary>
        /// <returns></returns>
        public static string GetRegistry_Proxy_Password()
        {
            var registry = GetRegistry();
            if (registry != null)
            {
                return registry.Proxy_Password;
            }
            return string.Empty;
        }
        /// <summary>
        /// 获取代理地址
        /// </summary>
        /// <returns></returns>
        public static string GetRegistry_Proxy_Address()
        {
            var registry = GetRegistry();
            if (registry != null)
            {
                return registry.Proxy_Address;
            }
            return string.Empty;
        }
        /// <summary>
        /// 获取代理端口
        /// </summary>
        /// <returns></returns>
        public static string GetRegistry_Proxy_Port()
        {
            var registry = GetRegistry();
            if (registry != null)
            {
                // The port is stored and returned as text, and is empty rather than a number when
                // no row exists.
                return registry.Proxy_Port;
            }
            return string.Empty;
        }
        /// <summary>
        /// 获取域
        /// </summary>
        /// <returns></returns>
        public static string GetRegistry_Proxy_Domain()
        {
            var registry = GetRegistry();
            if (registry != null)
            {
                return registry.Proxy_Domain;
            }
            return string.Empty;
        }
        /// <summary>
        /// 最近一次的同步状态
        /// </summary>
        /// <returns></returns>
        public static string GetRegistry_SyncStatus()
        {
            var registry = GetRegistry();
            if (registry != null)
            {
                // UpdateRegister_Sync stores "1" for success and "0" for failure here; without a
                // row this returns an empty string.
                return registry.Sync_Status;
            }
            return string.Empty;
        }
        /// <summary>
        /// 最后一次同步的时间
        /// </summary>
        /// <returns></returns>
        public static long GetRegistry_SyncLastUpdatedAt()
        {
            var registry = GetRegistry();
            if (registry != null)
            {
                // This is the update_time last passed to UpdateRegister_Sync, or 0 when no row
                // exists.
                return registry.Sync_LastUpdatedAt;
            }
            return 0;
        }
        /// <summary>
        /// 最近一次的同步错误代码
        /// </summary>
        /// <returns></returns>
        public static string GetRegistry_SyncErrorCode()
        {
            var registry = GetRegistry();
            if (registry != null)
            {
                // The code is whatever string UpdateRegister_Sync last received, null included.
                return registry.Sync_ErrorCode;
            }
            return string.Empty;
        }

        /// <summary>
        /// 保存 新系统参数
        /// </summary>
        /// <param name="registry"></param>
        public static void SaveNewRegistry(Registry registry)
        {
            using (RalviniaEntity ctx = CreateDb())
            {
                // AddObject followed by SaveChanges inserts a new row without looking for an
                // existing one; with two rows present, GetRegistry reads only the first it gets.
                ctx.Registry.AddObject(registry);
                ctx.SaveChanges();
            }
        }
        /// <summary>
        /// 更改检查系统日期状态
        /// </summary>
        /// <param name="checkOSDate"></param>
        public static void UpdateRegister_CheckOSDate(long checkOSDate)
        {
            using (RalviniaEntity ctx = CreateDb())
            {
                // GetRegistry reads the row through its own context, disposed before this line
                // returns, and ctx then attaches that object. With no row, registry is null and
                // the assignment throws, so a row must exist first, such as one added by
                // SaveNewRegistry.
                Registry registry = GetRegistry();
                registry.CheckOSDate = checkOSDate;
                ctx.Registry.Attach(registry);
                // Modified marks every property as changed, so the whole row, not just
                // CheckOSDate, is written with the values just read.
                ctx.ObjectStateManager.ChangeObjectState(registry, System.Data.EntityState.Modified);
                ctx.SaveChanges();
            }
        }
        /// <summary>
        /// 更改检查系统时区状态
        /// </summary>
        /// <param name="checkTimeZoneDate"></param>
        public static void UpdateRegister_CheckTimeZoneDate(long checkTimeZoneDate)
        {
            using (RalviniaEntity ctx = CreateDb())
            {
                Registry registry = GetRegistry();
                // Same pattern as the OS date update; only CheckTimeZoneDate takes a new value.
                registry.CheckTimeZoneDate = checkTimeZoneDate;
                ctx.Registry.Attach(registry);
                ctx.ObjectStateManager.ChangeObjectState(registry, System.Data.EntityState.Modified);
                ctx.SaveChanges();
            }
        }
        /// <summary>
        /// 更改现在的Usn
        /// </summary>
        /// <param name="CurrentUsn"></param>
        public static void UpdateRegister_Current_Usn(long CurrentUsn)
        {
            using (RalviniaEntity ctx = CreateDb())
            {
                Registry registry = GetRegistry();
                // Only the current sequence number changes; Max_Usn keeps the value read moments
                // before.
                registry.Current_Usn = CurrentUsn;
                ctx.Registry.Attach(registry);
                ctx.ObjectStateManager.ChangeObjectState(registry, System.Data.EntityState.Modified);
                ctx.SaveChanges();
            }
        }
        /// <summary>
        /// 更改服务器的MaxUsn
        /// </summary>
        /// <param name="MaxUsn"></param>
        public static void UpdateRegister_Max_Usn(long MaxUsn)
        {
            using (RalviniaEntity ctx = CreateDb())
            {
                Registry registry = GetRegistry();
                // Sets Max_Usn alone; Current_Usn is written back unchanged.
                registry.Max_Usn = MaxUsn;
                ctx.Registry.Attach(registry);
                ctx.ObjectStateManager.ChangeObjectState(registry, System.Data.EntityState.Modified);
                ctx.SaveChanges();
            }
        }
        /// <summary>
        /// 更改密码
        /// </summary>
        /// <param name="password"></param>
        public static void UpdateRegister_Password(string password)
        {
            using (RalviniaEntity ctx = CreateDb())
            {
                Registry registry = GetRegistry();
                // The value is stored exactly as passed; GetRegistry_Password returns it
                // unchanged.
                registry.Password = password;
                ctx.Registry.Attach(registry);
                ctx.ObjectStateManager.ChangeObjectState(registry, System.Data.EntityState.Modified);
                ctx.SaveChanges();
            }
        }
        /// <summary>
        /// 快速任务的快捷键
        /// </summary>
        /// <param name="quickTaskHotKey"></param>
        public static void UpdateRegister_QuickTaskHotKey(string quickTaskHotKey)
        {
            using (RalviniaEntity ctx = CreateDb())
            {
                Registry registry = GetRegistry();
                // The hot key text is stored as passed, with no parsing or validation.
                registry.QuickTaskHotKey = quickTaskHotKey;
                ctx.Registry.Attach(registry);
                ctx.ObjectStateManager.ChangeObjectState(registry, System.Data.EntityState.Modified);
                ctx.SaveChanges();
            }
        }
        /// <summary>
        /// 更改服务器
        /// </summary>
        /// <param name="server"></param>
        public static void UpdateRegister_Server(string server)
        {
            using (RalviniaEntity ctx = CreateDb())
            {
                Registry registry = GetRegistry();
                // Any string is accepted, empty or null included, and stored as the server value.
                registry.Server = server;
                ctx.Registry.Attach(registry);
                ctx.ObjectStateManager.ChangeObjectState(registry, System.Data.EntityState.Modified);
                ctx.SaveChanges();
            }
        }
        /// <summary>
        /// 更改升级版本
        /// </summary>
        /// <param name="upgradeVersion"></param>
        public static void UpdateRegister_UpgradeVersion(string upgradeVersion)
        {
            using (RalviniaEntity ctx = CreateDb())
            {
                Registry registry = GetRegistry();
                // Writes UpgradeVersion only; DBVersion has its own updater further down.
                registry.UpgradeVersion = upgradeVersion;
                ctx.Registry.Attach(registry);
                ctx.ObjectStateManager.ChangeObjectState(registry, System.Data.EntityState.Modified);
                ctx.SaveChanges();
            }
        }
        /// <summary>
        /// 更改用户名
        /// </summary>
        /// <param name="userName"></param>
        public static void UpdateRegister_UserName(string userName)
        {
            using (RalviniaEntity ctx = CreateDb())
            {
                Registry registry = GetRegistry();
                // Each updater re-reads the row first, so two updaters called in sequence each see
                // the other's saved change.
                registry.UserName = userName;
                ctx.Registry.Attach(registry);
                ctx.ObjectStateManager.ChangeObjectState(registry, System.Data.EntityState.Modified);
                ctx.SaveChanges();
            }
        }
        public static void UpdateRegister_WindowsShowHideKey(string windowsShowHideKey)
        {
            using (RalviniaEntity ctx = CreateDb())
            {
                Registry registry = GetRegistry();
                registry.WindowsShowHideKey = windowsShowHideKey;
                ctx.Registry.Attach(registry);
                ctx.ObjectStateManager.ChangeObjectState(registry, System.Data.EntityState.Modified);
                ctx.SaveChanges();
            }
        }
        public static void UpdateRegister_Language(string language)
        {
            using (RalviniaEntity ctx = CreateDb())
            {
                Registry registry = GetRegistry();
                // The language string is stored as passed; GetRegistry_Language returns it
                // unchanged.
                registry.Language = language;
                ctx.Registry.Attach(registry);
                ctx.ObjectStateManager.ChangeObjectState(registry, System.Data.EntityState.Modified);
                ctx.SaveChanges();
            }
        }
        public static void UpdateRegister_ShieldUserList(string shieldUserList)
        {
            using (RalviniaEntity ctx = CreateDb())
            {
                Registry registry = GetRegistry();
                // The whole list is replaced by this single string, not merged with the stored
                // one.
                registry.ShieldUserList = shieldUserList;
                ctx.Registry.Attach(registry);
                ctx.ObjectStateManager.ChangeObjectState(registry, System.Data.EntityState.Modified);
                ctx.SaveChanges();
            }
        }
        public static void UpdateRegister_FrozenTip(int frozenTip)
        {
            using (RalviniaEntity ctx = CreateDb())
            {
                Registry registry = GetRegistry();
                registry.FrozenTip = frozenTip;
                ctx.Registry.Attach(registry);
                ctx.ObjectStateManager.ChangeObjectState(registry, System.Data.EntityState.Modified);
                ctx.SaveChanges();
            }
        }
        public static void UpdateRegister_Proxy_Enable(int proxyEnable)
        {
            using (RalviniaEntity ctx = CreateDb())
            {
                Registry registry = GetRegistry();
                // The raw int is stored, but GetRegistry_Proxy_Enable later reports any non-zero
                // value as 1.
                registry.Proxy_Enable = proxyEnable;
                ctx.Registry.Attach(registry);
                ctx.ObjectStateManager.ChangeObjectState(registry, System.Data.EntityState.Modified);
                ctx.SaveChanges();
            }
        }
        public static void UpdateRegister_Proxy_User(string proxyUser)
        {
            using (RalviniaEntity ctx = CreateDb())
            {
                Registry registry = GetRegistry();
                registry.Proxy_User = proxyUser;
                ctx.Registry.Attach(registry);
                ctx.ObjectStateManager.ChangeObjectState(registry, System.Data.EntityState.Modified);
                ctx.SaveChanges();
            }
        }
        public static void UpdateRegister_Proxy_Password(string proxyPassword)
        {
            using (RalviniaEntity ctx = CreateDb())
            {
                Registry registry = GetRegistry();
                // Stored exactly as passed, like the other proxy strings.
                registry.Proxy_Password = proxyPassword;
                ctx.Registry.Attach(registry);
                ctx.ObjectStateManager.ChangeObjectState(registry, System.Data.EntityState.Modified);
                ctx.SaveChanges();
            }
        }
        public static void UpdateRegister_Proxy_Domain(string proxyDomain)
        {
            using (RalviniaEntity ctx = CreateDb())
            {
                Registry registry = GetRegistry();
                registry.Proxy_Domain = proxyDomain;
                ctx.Registry.Attach(registry);
                ctx.ObjectStateManager.ChangeObjectState(registry, System.Data.EntityState.Modified);
                ctx.SaveChanges();
            }
        }
        public static void UpdateRegister_Address(string proxyAddress)
        {
            using (RalviniaEntity ctx = CreateDb())
            {
                Registry registry = GetRegistry();
                // Despite the shorter method name, this writes Proxy_Address, which
                // GetRegistry_Proxy_Address reads back.
                registry.Proxy_Address = proxyAddress;
                ctx.Registry.Attach(registry);
                ctx.ObjectStateManager.ChangeObjectState(registry, System.Data.EntityState.Modified);
                ctx.SaveChanges();
            }
        }
        public static void UpdateRegister_Port(string proxyPort)
        {
            using (RalviniaEntity ctx = CreateDb())
            {
                Registry registry = GetRegistry();
                // Writes Proxy_Port as text, matching the string that GetRegistry_Proxy_Port
                // returns.
                registry.Proxy_Port = proxyPort;
                ctx.Registry.Attach(registry);
                ctx.ObjectStateManager.ChangeObjectState(registry, System.Data.EntityState.Modified);
                ctx.SaveChanges();
            }
        }
        public static void UpdateRegister_DBVersion(string version)
        {
            using (RalviniaEntity ctx = CreateDb())
            {
                Registry registry = GetRegistry();
                // The version written here is what GetRegister_DBVersion returns from then on, in
                // place of its fixed fallback.
                registry.DBVersion = version;
                ctx.Registry.Attach(registry);
                ctx.ObjectStateManager.ChangeObjectState(registry, System.Data.EntityState.Modified);
                ctx.SaveChanges();
            }
        }
        public static void UpdateRegister_CrtDailyPlanDate(string crtDailyPlanDate)
        {
            using (RalviniaEntity ctx = CreateDb())
            {
                Registry registry = GetRegistry();
                // The plan date is stored as a string, exactly as given.
                registry.CrtDailyPlanDate = crtDailyPlanDate;
                ctx.Registry.Attach(registry);
                ctx.ObjectStateManager.ChangeObjectState(registry, System.Data.EntityState.Modified);
                ctx.SaveChanges();
            }
        }

        /// <param name="update_time"></param>
        /// <param name="success"></param>
        /// <param name="error_code"></param>
        public static void UpdateRegister_Sync(long update_time, bool success, string error_code)
        {
            using (RalviniaEntity ctx = CreateDb())
            {
                // All three sync columns are set in one save, so a later read sees time, status
                // and error code from the same call.
                Registry registry = GetRegistry();
                registry.Sync_LastUpdatedAt = update_time;
                // true stores "1" and false stores "0"; error_code is stored as given, even on
                // success.
                registry.Sync_Status = success ? "1" : "0";
                registry.Sync_ErrorCode = error_code;
                ctx.Registry.Attach(registry);
                ctx.ObjectStateManager.ChangeObjectState(registry, System.Data.EntityState.Modified);
                ctx.SaveChanges();
            }
        }

        public static string GetRegister_DBVersion()
        {
            var registry = GetRegistry();
            if (registry != null)
            {
                return registry.DBVersion;
            }
            // With no row the version falls back to the fixed string "4.0.0" rather than to
            // string.Empty, unlike the other string getters.
            return "4.0.0";
        }
    }

}
