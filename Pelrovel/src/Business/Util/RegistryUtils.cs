/*
 * Wraps persisted client settings behind static calls: login name and password, the current and
 * maximum USN counters, language, shield user list, hotkeys, server address, check dates, proxy
 * settings and the upgrade entry. Most of these pass straight through to RegistryOp getters and
 * setters. Login and proxy passwords go through PasswordEncrypt before storing and are decrypted
 * on the way back, so values written here must be read back here and not straight from RegistryOp.
 * A second group builds diagnostic strings from the Windows registry, WMI and the executing
 * assembly's version. GetUserInfo and GetOSBit call Service to read the current user or to record
 * an exception.
 */
using Pelrovel.DataAccess.Common;
using Pelrovel.DataAccess.Util;
using Pelrovel.im.Domain.Service;
using Microsoft.Win32;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Windows;
using System.Threading;

namespace Pelrovel.Business.Util
{
    public class RegistryUtils
    {
        /// <summary>
        /// Class logger; only GetProxyValueByKey writes to it, at Info level.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Stores the name as given. A null password is stored as null; any other value, even an
        /// empty string, is encrypted first, and GetPassword undoes that encryption.
        /// </summary>
        public static void WriteUsernameAndPassword(string username, string password)
        {
            RegistryOp.UpdateRegister_UserName(username);
            if (password != null)
            {
                password = PasswordEncrypt.EncryptPassowrd(password);
            }
            RegistryOp.UpdateRegister_Password(password);
        }

        /// <summary>
        /// Both USN getters read through RegistryOp on every call with no caching here, so they
        /// always return the stored value.
        /// </summary>
        public static long GetMaxUsn()
        {
            return RegistryOp.GetRegistry_Max_Usn();
        }

        public static long GetCurrentUsn()
        {
            return RegistryOp.GetRegistry_Current_Usn();
        }

        public static void UpdateLastUpdated(long lastUpdated)
        {
        }

        public static void UpdateCurrentUSN(long usn)
        {
            //更新当前usn
            RegistryOp.UpdateRegister_Current_Usn(usn);
        }

        public static void UpdateMaxUSN(long max_usn)
        {
            RegistryOp.UpdateRegister_Max_Usn(max_usn);
        }


        public static void SetLanguage(string language)
        {
            RegistryOp.UpdateRegister_Language(language);
        }

        public static void SetShieldUserList(string value)
        {
            RegistryOp.UpdateRegister_ShieldUserList(value);
        }

        public static void SetWinShowHotKey(string winShowHotKey)
        {
            RegistryOp.UpdateRegister_WindowsShowHideKey(winShowHotKey);
        }

        public static void SetQuickTaskHotKey(string quickTaskHotKey)
        {
            RegistryOp.UpdateRegister_QuickTaskHotKey(quickTaskHotKey);
        }

        /// <summary>
        /// Takes the date as a long; GetCheckTimeZoneDate turns it back into a short date string
        /// through DateUtils.ConvertToDateTime.
        /// </summary>
        public static void SetCheckTimeZoneDate(long date)
        {
            RegistryOp.UpdateRegister_CheckTimeZoneDate(date);
        }

        public static void SetServer(string address)
        {
            RegistryOp.UpdateRegister_Server(address);
        }

        public static string GetServer()
        {
            return RegistryOp.GetRegistry_Server();
        }

        public static string GetCheckTimeZoneDate()
        {
            // The text follows the current culture's short date pattern, because ToShortDateString
            // uses it.
            return DateUtils.ConvertToDateTime(RegistryOp.GetRegistry_CheckTimeZoneDate()).ToShortDateString();
        }

        public static void SetOSDate(long date)
        {
            RegistryOp.UpdateRegister_CheckOSDate(date);
        }

        /// <summary>
        /// Always writes 1; GetFrozenDate returns this stored number as text, not as a date.
        /// </summary>
        public static void SetFrozeTip()
        {
            RegistryOp.UpdateRegister_FrozenTip(1);
        }

        /// <summary>
        /// Builds one tab-separated line from the product name, the version plus build number, the
        /// last NDP subkey name in the order GetSubKeyNames returns them, the address width from
        /// GetOSBit and the executing assembly's version.
        /// </summary>
        public static string GetSystemInfo()
        {
            string systemInfo = string.Empty;
            RegistryKey regKey1 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion");
            systemInfo = systemInfo + "\tSystem Name：" + regKey1.GetValue("ProductName");
            string str = systemInfo;
            systemInfo = str + "\tSystem Version：" + regKey1.GetValue("CurrentVersion") + "   " + regKey1.GetValue("CurrentBuildNumber");
            regKey1.Close();
            RegistryKey regKey2 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP");
            string[] subKeyNames = regKey2.GetSubKeyNames();
            regKey2.Close();
            // When NDP has no subkeys, the fixed message in the else branch is appended instead of
            // a framework name.
            if (subKeyNames.Length > 0)
                systemInfo = systemInfo + "\t.NETFramework：" + subKeyNames[subKeyNames.Length - 1];
            else
                systemInfo += "\t.NETFramework：The administrator have not installed .NETFramework";
            // GetOSBit gives 32 whenever its WMI query fails, so 32 here does not by itself prove
            // a 32-bit processor.
            systemInfo = systemInfo + " \tOS bit:" + GetOSBit().ToString();
            // LoadFile on the running assembly's own path yields its full four-part version, for
            // example 1.2.3.4.
            systemInfo = systemInfo + " \t Pelrovel version: " + Assembly.LoadFile(Assembly.GetExecutingAssembly().Location).GetName().Version;
            return systemInfo;
        }

        /// <summary>
        /// Builds a user-agent style string from the assembly version, the literal Windows, the
        /// registry CurrentVersion, the address width, the current thread's culture name and the
        /// local base UTC offset.
        /// </summary>
        public static string GetOSInfor()
        {
            string OSInfor = "";
            RegistryKey regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion");
            // BaseUtcOffset ignores daylight saving. For example, a base offset of 8 hours gives
            // hours 8, minutes 0 and 28800 seconds, which format as (GMT +8:0) offset 28800
            // because minutes are not zero-padded.
            TimeSpan currentTimeZoneOffset = TimeZoneInfo.Local.BaseUtcOffset;
            int hours = currentTimeZoneOffset.Hours;
            int minutes = currentTimeZoneOffset.Minutes;
            double totalOffset = currentTimeZoneOffset.TotalSeconds;
            String timeOffset = String.Format("(GMT +{0}:{1}) offset {2}", hours, minutes, totalOffset);
            Version version = Assembly.LoadFile(Assembly.GetExecutingAssembly().Location).GetName().Version;
            String versionStr = String.Format("{0}.{1}.{2}", version.Major, version.Minor, version.Build);
            // Example result: Pelrovel.im/(1.2.3) (Windows; 6.1; 64; en-US; (GMT +8:0) offset
            // 28800).
            OSInfor = String.Format("Pelrovel.im/({0}) ({1}; {2}; {3}; {4}; {5})", versionStr, "Windows", regKey.GetValue("CurrentVersion"), GetOSBit().ToString(), Thread.CurrentThread.CurrentCulture.Name, timeOffset);
            regKey.Close();
            return OSInfor;
        }

        /// <summary>
        /// Asks WMI on the local machine for each processor's AddressWidth and parses the last
        /// value read, for example 64.
        /// </summary>
        public static int GetOSBit()
        {
            try
            {
                String addrWidth = String.Empty;
                ConnectionOptions oConn = new ConnectionOptions();
                ManagementScope scope = new ManagementScope("\\\\localhost", oConn);
                ObjectQuery query = new ObjectQuery("select AddressWidth from Win32_Processor");
                using (var searcher = new ManagementObjectSearcher(scope, query))
                using (ManagementObjectCollection results = searcher.Get())
                {
                    // With several processors each pass overwrites addrWidth, so the width of the last
                    // processor returned wins.
                    foreach (ManagementObject managementObject in results)
                    {
                        using (managementObject)
                        {
                            addrWidth = managementObject["AddressWidth"].ToString();
                        }
                    }
                }
                // If the query returned no rows, addrWidth is still empty, so int.Parse throws and
                // control reaches the catch below.
                return int.Parse(addrWidth);

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                Service.SaveNewAgentException(ex);
                // Any failure is written to the console and passed to
                // Service.SaveNewAgentException, then answered with 32 so callers always get a
                // number.
                return 32;
            }
        }

        public static string GetOSDate()
        {
            return DateUtils.ConvertToDateTime(RegistryOp.GetRegistry_CheckOSDate()).ToShortDateString();
        }

        public static string GetFrozenDate()
        {
            return RegistryOp.GetRegistry_FrozenTip().ToString();
        }

        /// <summary>
        /// 获取当前用户名称
        /// </summary>
        /// <returns></returns>
        public static string GetUsername()
        {
            return RegistryOp.GetRegistry_UserName();
        }

        public static string GetLanguage()
        {
            return RegistryOp.GetRegistry_Language();
        }

        public static string GetWinShowHotKey()
        {
            return RegistryOp.GetRegistry_WindowsShowHideKey();
        }

        public static string GetQuickTaskHotKey()
        {
            return RegistryOp.GetRegistry_QuickTaskHotKey();
        }

        public static string GetPassword()
        {
            string pass = RegistryOp.GetRegistry_Password();
            // A null, empty or whitespace-only stored value is returned unchanged without
            // decryption; anything else goes through PasswordEncrypt.DecryptPassword.
            if (string.IsNullOrWhiteSpace(pass))
            {
                return pass;
            }
            return PasswordEncrypt.DecryptPassword(pass);
        }

        public static string GetProxyEnable()
        {
            // Reads through GetRegistry_Proxy_Enable, the counterpart of the
            // UpdateRegister_Proxy_Enable call in SettingProxyStatus, and returns the number as
            // text.
            return RegistryOp.GetRegistry_Proxy_Enable().ToString();
        }

        public static string GetProxyServer()
        {
            // Reads the system's per-user Internet Settings, not the proxy stored through
            // RegistryOp by WriteProxySetting.
            return GetProxyValueByKey("ProxyServer");
        }

        /// <summary>
        /// 返回系统代理值
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        private static string GetProxyValueByKey(string key)
        {
            try
            {
                // Opened read-only under the current user hive; a missing key gives null, and the
                // method then returns empty text.
                RegistryKey regkey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings");

                if (regkey != null)
                {
                    try
                    {
                        // The value name is checked first so a missing value yields empty text;
                        // any error while reading is caught by the inner block and also yields
                        // empty text.
                        string proxyEnable = regkey.GetValueNames().Contains(key) ? regkey.GetValue(key).ToString() : "";
                        return proxyEnable;
                    }
                    catch
                    {
                        return "";
                    }
                    finally
                    {
                        regkey.Close();
                    }
                }
                return "";
            }
            catch (System.NullReferenceException xe)
            {
                // Only a NullReferenceException reaches this handler; it is logged at Info level
                // and answered with empty text.
                logger.Info(xe.Message);
                return "";
            }
        }

        public static void SetDownloadURL(string url)
        {
            // Stores the URL under the same RegistryOp entry that GetUpgradeVersion reads, so that
            // getter returns this URL.
            RegistryOp.UpdateRegister_UpgradeVersion(url);
        }

        public static string GetUpgradeVersion()
        {
            return RegistryOp.GetRegistry_UpgradeVersion();
        }

        public static List<string> GetUserInfo()
        {
            // List positions are fixed: 0 account, 1 email, 2 email-to-task address. When
            // Service.GetUser returns null the list is empty, so check Count before indexing.
            var user = Service.GetUser();
            var userInfo = new List<string>();
            if (user != null)
            {
                userInfo.Add(user.Account);
                userInfo.Add(user.Email);
                userInfo.Add(user.EmailToTaskAddress);
            }
            return userInfo;
        }

        public static string GetShieldUserList()
        {
            return RegistryOp.GetRegistry_ShieldUserList();
        }

        public static void SettingProxyStatus(int status)
        {
            // The status is always saved. Proxy user, password and domain are cleared only for 0
            // or 1, so any other status keeps them; address and port are never touched here.
            RegistryOp.UpdateRegister_Proxy_Enable(status);
            //清空数据库中的数据
            if (status == 0 || status == 1)
            {
                RegistryOp.UpdateRegister_Proxy_User(string.Empty);
                RegistryOp.UpdateRegister_Proxy_Password(string.Empty);
                RegistryOp.UpdateRegister_Proxy_Domain(string.Empty);
            }
        }

        public static void WriteProxySetting(string user, string password)
        {
            // Forwards with an empty domain, so this overload also clears the stored address and
            // port.
            WriteProxySetting(user, password, string.Empty);
        }

        public static void WriteProxySetting(string user, string password, string domain)
        {
            // Writes the credentials and then blanks address and port; use the five-argument
            // overload to set those instead. A null password is stored as null, and any other
            // password is encrypted.
            RegistryOp.UpdateRegister_Proxy_User(user);
            if (password != null)
            {
                password = PasswordEncrypt.EncryptPassowrd(password);
            }
            RegistryOp.UpdateRegister_Proxy_Password(password);
            RegistryOp.UpdateRegister_Proxy_Domain(domain);
            //清空数据库中的值
            RegistryOp.UpdateRegister_Address(string.Empty);
            RegistryOp.UpdateRegister_Port(string.Empty);
        }

        public static void WriteProxySetting(string user, string password, string domain, string address, string port)
        {
            // Handles the password the same way as the overload above, but stores the given
            // address and port instead of clearing them.
            RegistryOp.UpdateRegister_Proxy_User(user);
            if (password != null)
            {
                password = PasswordEncrypt.EncryptPassowrd(password);
            }
            RegistryOp.UpdateRegister_Proxy_Password(password);
            RegistryOp.UpdateRegister_Proxy_Domain(domain);
            RegistryOp.UpdateRegister_Address(address);
            RegistryOp.UpdateRegister_Port(port);
        }

        public static List<string> ReadProxySettings()
        {
            // Returns seven strings in fixed order: 0 status, 1 user, 2 decrypted password, 3
            // domain, 4 address, 5 port, 6 proxy type. Callers index by position, so keep this
            // order.
            string proxyEnable = RegistryOp.GetRegistry_Proxy_Enable().ToString();
            string proxyUser = RegistryOp.GetRegistry_Proxy_User();
            string proxyPassword = RegistryOp.GetRegistry_Proxy_Password();
            string password = string.Empty;
            // Here only null or empty skips decryption, and in that case password stays empty.
            if (!string.IsNullOrEmpty(proxyPassword))
            {
                password = PasswordEncrypt.DecryptPassword(proxyPassword);
            }
            string proxyDomain = RegistryOp.GetRegistry_Proxy_Domain();
            string proxyAddress = RegistryOp.GetRegistry_Proxy_Address();
            string port = RegistryOp.GetRegistry_Proxy_Port();
            int type = RegistryOp.GetRegistry_Proxy_Type();
            return new List<string>() { proxyEnable, proxyUser, password, proxyDomain, proxyAddress, port, type.ToString() };
        }
    }
}
