/*
 * Closes any running "Pelrovel.im" process, then writes a fresh GUID as InstallKey under
 * HKCU\SOFTWARE\Ralvinia, then starts msiexec on Ralvinia.msi. An elevated administrator gets a
 * per-machine install (ALLUSERS=1); any other user gets a per-user install (ALLUSERS=2
 * MSIINSTALLPERUSER=1). The registry key must exist before the value is written, so SetInstallKey
 * creates it first. Any exception thrown inside Main's try, including one from msiexec failing to
 * start, ends in the same registry-permission message.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Security.Principal;

namespace Install
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            try
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                // The scan stops after the first process it kills, so running it twice gives a
                // second matching process its own turn.
                KillProcess();
                KillProcess();
                string systemPath = System.Environment.SystemDirectory;
                // With UAC, an administrator account that is not running elevated tests false here
                // and takes the per-user branch.
                if (IsAdministrator())//仅判断：管理员用户
                {
                    var kuid = Guid.NewGuid();
                    SetInstallKey(kuid.ToString());
                    Process.Start(systemPath + @"\msiexec.exe", "/i Ralvinia.msi ALLUSERS=1");
                }
                else
                {
                    SetInstallKey(Guid.NewGuid().ToString());
                    Process.Start(systemPath + @"\msiexec.exe", "/i Ralvinia.msi ALLUSERS=2 MSIINSTALLPERUSER=1");
                }
            }
            catch
            {
                // This text appears for every failure in the try block, not only registry errors.
                MessageBox.Show("You have no permission to modify the registry!");
            }
        }

        private static void KillProcess()
        {
            Process[] myprocess = Process.GetProcesses(); //获取所有进程的集合
            for (int i = 0; i < myprocess.Length; i++) //比较进程集合的名字
            {//遍历进程集合
                // ProcessName has no ".exe" suffix and is compared exactly, so case matters.
                if (myprocess[i].ProcessName == "Pelrovel.im")
                {
                    try
                    { //如果已经打开就关闭
                        // CloseMainWindow returns false when the process has no main window to
                        // close; only then is it killed. When it returns true, the process was
                        // only asked to close and the loop goes on.
                        if (!myprocess[i].CloseMainWindow())
                        {
                            myprocess[i].Kill();
                            break;
                        }
                    }
                    catch (Exception ea)
                    {
                        // The failure is printed and the scan waits for a line of input before
                        // continuing with the next process.
                        Console.WriteLine("Uninstall is failed，Please contact with the customer service。 Error message：" + ea.ToString());
                        Console.ReadLine();
                    }
                }
            }
        }

        /// <summary>
        /// 判断是否管理员
        /// </summary>
        /// <returns></returns>
        public static bool IsAdministrator()
        {
            WindowsIdentity current = WindowsIdentity.GetCurrent();
            WindowsPrincipal windowsPrincipal = new WindowsPrincipal(current);
            return windowsPrincipal.IsInRole(WindowsBuiltInRole.Administrator);
        } 

        public static void SetInstallKey(string installKey)
        {
            // OpenSubKey returns null for a missing key, so without this step key.SetValue below
            // would throw and reach Main's catch.
            CheckRalviniaKeyIsExistedOrCreate();
            using (var key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Ralvinia", true))
            {
                key.SetValue("InstallKey", installKey);
            }
        }

        private static void CheckRalviniaKeyIsExistedOrCreate()
        {
            // Opened read-only, only to test whether the key exists.
            var key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Ralvinia");
            if (key == null)
            {
                RegistryKey localeMachine = Registry.CurrentUser;
                // SOFTWARE is opened writable because CreateSubKey needs write access to the
                // parent key.
                using (RegistryKey soft = localeMachine.OpenSubKey("SOFTWARE", true))
                {
                    soft.CreateSubKey("Ralvinia").Close();
                }
            }
            else
            {
                key.Close();
            }
        } 
    }
}
