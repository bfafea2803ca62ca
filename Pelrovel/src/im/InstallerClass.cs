/*
 * Hooks into the Windows installer. After commit, it copies the bundled database file to the name
 * the app opens, unless a file with that name already exists. On uninstall, it removes the app's
 * autostart value from the current user's Run key. The constructor subscribes to the commit
 * events, and Install, Commit and Rollback only pass through to the base class.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.IO;
using Microsoft.Win32;
using System.Configuration.Install;
using System.Collections;
using NLog;

namespace Pelrovel.im {

    [RunInstaller(true)]
    public class InstallerClass : Installer {
        private static Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        public InstallerClass() {
            Committed += new InstallEventHandler(MyInstaller_Committed);
            Committing += new InstallEventHandler(MyInstaller_Committing);
        }

        private void MyInstaller_Committing(object sender, InstallEventArgs e) {

        }

        private void MyInstaller_Committed(object sender, InstallEventArgs e) {
            try { 
                String currentDir=Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);                
                // Points the working directory at the installed assembly's folder, so relative
                // paths used later in this process resolve inside the install directory.
                Directory.SetCurrentDirectory(currentDir);

                //拷贝db
                if (!File.Exists(currentDir + "\\db\\ralvinia.sdf")) {
                   // Copies only when the target is missing, so an existing database file keeps
                   // its data.
                   File.Copy(currentDir + "\\db\\ralvinia.db", currentDir + "\\db\\ralvinia.sdf");
               }

            } catch (Exception e1) {
                throw e1;
            }
            
        }

        public override void Install(IDictionary savedState) {
            base.Install(savedState);
        }

        public override void Commit(IDictionary savedState) {
            base.Commit(savedState);
        }
        public override void Rollback(IDictionary savedState) {
            base.Rollback(savedState);
        }

        public override void Uninstall(IDictionary savedState) {
            try {
                // The key is opened writable for the current user only, and the value is deleted
                // only if present. Any exception, including a Run key that cannot be opened, is
                // logged, and uninstall carries on.
                using (RegistryKey Key = Registry.CurrentUser.OpenSubKey("software\\microsoft\\windows\\currentversion\\run", true)) {
                    if (Key.GetValue("Pelrovel.im.exe") != null) {
                        Key.DeleteValue("Pelrovel.im.exe");
                        Key.Close();
                    }
                }
            } catch(Exception e) {
                Logger.Error(e.Message);
            }
        }
    }
}
