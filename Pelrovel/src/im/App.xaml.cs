/*
 * Runs the WPF application's startup and keeps handling its errors and UI language afterwards.
 * OnStartup hooks global exception handlers, reads the connection string, upgrades the database
 * and makes sure a Registry row exists. It then loads the UI language and defaults the cached
 * user's time format. Last, it checks the stored proxy and credential settings and either logs in
 * automatically or shows the Login dialog before the main window. Unhandled exceptions from both
 * handlers go to HandleException, and LoadLanguageResouse reorders App.xaml's merged string
 * dictionaries.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;
using Pelrovel.Business;
using Pelrovel.Business.Model;
using Pelrovel.DataAccess;
using Pelrovel.DataAccess.Util;
using Pelrovel.im.Application.DBZapping;
using Pelrovel.im.Domain.Service;
using Pelrovel.im.View;
using Pelrovel.im.ViewModel;
using GalaSoft.MvvmLight.Threading;
using NLog;
using Registry = Pelrovel.DataAccess.Registry;
using Pelrovel.Business.Util;
using System.Security;
using System.Threading;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using System.Configuration;

namespace Pelrovel.im
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App
    {
        #region Declare

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private MainWindow main;
        public static bool IsGreen;  // 是否绿色版

        #endregion

        #region Public Method

        /// <summary>
        /// Looks up a string resource by key through the running Application. It returns empty when
        /// there is no Application, and null when the resource exists but is not a string. WPF's
        /// FindResource throws when the key is missing.
        /// </summary>
        public static string Message(string key)
        {
            if (System.Windows.Application.Current == null)
            {
                return String.Empty;
            }
            return System.Windows.Application.Current.FindResource(key) as string;
        }

        /// <summary>
        /// True from Windows version 6.1 onward: 6.1 and 10.0 give true, while 6.0 gives false.
        /// </summary>
        public static bool RunningOnWin7
        {
             get { return Environment.OSVersion.Version.Major > 6 || (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor >= 1); }
        }

        #endregion Public Method

        #region Private Method

        /// <summary>
        /// Runs once, before App is first used. It initializes the MvvmLight dispatcher helper; a
        /// failure is only logged, so the type initializer itself does not throw.
        /// </summary>
        static App()
        {
            try
            {
                DispatcherHelper.Initialize();
            }
            catch (Exception ex)
            {
                Logger.ErrorException("Exception: ", ex);
            }
        }

     
        protected override void OnStartup(StartupEventArgs e)
        {
            try
            {
                IsGreen = false;  //假设非绿色版
                // The handlers are attached before any other startup work, so errors thrown by
                // later steps on the dispatcher also reach HandleException.
                DispatcherUnhandledException += OnDispatcherUnhandledException;
                AppDomain.CurrentDomain.UnhandledException += AppDomainUnhandledException;
                base.OnStartup(e);

                Pelrovel.DataAccess.Default.connString = this.GetConnectionString(Environment.CurrentDirectory);

                try
                {
                    // The stored date is refreshed when it differs from today's short date, so the
                    // system info is logged when the stored date is not today's. A failure here is
                    // logged and does not stop startup.
                    if (RegistryUtils.GetOSDate() != DateTime.Now.ToShortDateString())
                    {
                        RegistryUtils.SetOSDate(DateUtils.TotalMilliseconds(DateTime.Now.Date));
                        Logger.Info(RegistryUtils.GetSystemInfo());
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.Message);
                }

                // The database schema upgrade runs only when the app is not flagged as the green
                // (portable) version.
                if (!IsGreen)
                {
                    DBUpgrader upgrader = new DBUpgrader();
                    upgrader.Upgrade();
                }
                Pelrovel.DataAccess.Registry reg = RegistryOp.GetRegistry();
                // With no Registry row, the database is cleared and the Registry table emptied. A
                // fresh Registry with a new Guid is then saved, so later code finds exactly one
                // row.
                if (reg == null)
                {
                    RalviniaEntity ralviniaEntity = Business.Service.CreateDb();
                    try
                    {
                        Api.ClearDatabase(ralviniaEntity);
                        ralviniaEntity.ExecuteStoreCommand("delete Registry");
                    }
                    finally
                    {
                        if (ralviniaEntity != null)
                        {
                            ((IDisposable)ralviniaEntity).Dispose();
                        }
                    }
                    RegistryOp.SaveNewRegistry(new Pelrovel.DataAccess.Registry() { ID = Guid.NewGuid() });
                }

                //设置程序语言
                this.SetLanguage();

                // A cached user with no time format gets 24 as the default, and the change is
                // saved at once so it persists.
                var userinfo = MainViewModel.PelrovelCache.UserInfo;
                if (userinfo != null)
                {
                    if (null == userinfo.TimeFormat)
                    {
                        userinfo.TimeFormat = 24;
                        Business.Service.UpdateUser(MainViewModel.PelrovelCache.UserInfo);
                    }
                }


                /*****************
                 * 代理设置及自动登录
                 ********************/
                bool settingsCorrupted = false;
                try
                {
                    // These reads only probe whether the settings can be accessed. A
                    // SecurityException sets settingsCorrupted, so the credentials stay empty and
                    // the login dialog is shown, which still lets the user start the program and
                    // correct the settings.
                    RegistryUtils.GetProxyEnable();
                    RegistryUtils.GetUsername();
                    RegistryUtils.GetPassword();
                }
                catch (SecurityException ex)
                {
                    Logger.ErrorException("Exception: ", ex);
                    Alert.Show(AlertType.Error, ex.Message);
                    settingsCorrupted = true; //启程序可以让用户有机会修改设置。
                }
                finally
                {
                    Pelrovel.DataAccess.Default.connString = this.GetConnectionString(Environment.CurrentDirectory);

                    string username = string.Empty;
                    string password = string.Empty;

                    if (!settingsCorrupted)
                    {
                        Logger.Debug("ProxyMessage:Proxy is Open:" + RegistryUtils.GetProxyEnable() + " Proxy:" + RegistryUtils.GetProxyServer() + "    Time:" + DateTime.Now);

                        username = RegistryUtils.GetUsername();
                        password = RegistryUtils.GetPassword();
                    }

                    main = new MainWindow();
                    
                    /*****************
                     * 如果已经记录密码
                     ********************/

                    if (!string.IsNullOrWhiteSpace(username) && !string.IsNullOrWhiteSpace(password))
                    {
                        Api.Init(username, password);
                        //自动登录，不要弹出登录框
                        System.Windows.Application.Current.MainWindow = main;
                        main.StartupMainWindow(this,EventArgs.Empty);
                     
                        string[] args =e.Args;
                        foreach (string arg in args)
                        {
                            Logger.Debug("test StartupMainWindow: " + arg);
                        }
                       
                        if (args.Length > 0)
                        {
                            // With "-s" as the first argument, the window is shown fully
                            // transparent and off the taskbar, then hidden at once. It is created
                            // but never visibly appears, and its opacity and taskbar entry are
                            // restored for when it is shown later. Any other first argument, or
                            // none, shows it normally.
                            if (args[0] == "-s")
                            {
                                // show main window and then hide it
                                main.ShowInTaskbar = false;
                                main.Opacity = 0;
                                main.Show();
                                main.Hide();

                                main.Opacity = 1;
                                main.ShowInTaskbar = true;
                            }
                            else
                            {
                                main.Show();
                            }
                        }
                        else
                        {
                            main.Show();
                        }                       
                    }
                    else
                    {
                        // Before login the main window is made MainWindow but not shown, and the
                        // tray icon menu handler receives Collapsed. The window is started and
                        // shown only when the Login dialog raises LoginSuccessful.
                        main.TaskBarIconMenuHandler(Visibility.Collapsed);
                        System.Windows.Application.Current.MainWindow = main;

                        var loginDialog = new Login();
                        loginDialog.LoginSuccessful += (s, args) =>
                        {
                            main.StartupMainWindow(s, args);
                            main.Show();
                        };
                        loginDialog.Show();
                    }

                }
            }
            catch (SecurityException ex)
            {
                Logger.ErrorException("Exception: ", ex);
                Alert.Show(AlertType.Error, ex.Message);
            }
            catch (Exception ex)
            {
                Logger.ErrorException("Exception: ", ex);
                Alert.Show(AlertType.Error, App.Message("solution_E082"));
                Pelrovel.Business.Service.SaveNewAgentException(ex);
            }
        }

        /// <summary>
        /// Marking the exception handled keeps the application running after a UI-thread error.
        /// </summary>
        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            var ex = e.Exception;
            HandleException(ex, false);
            e.Handled = true;
        }

        /// <summary>
        /// ExceptionObject may not be an Exception, in which case null is passed and
        /// HandleException does nothing. IsTerminating suppresses the alert when the process is
        /// going down.
        /// </summary>
        private static void AppDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var ex = e.ExceptionObject as Exception;
            HandleException(ex, e.IsTerminating);
        }

        /// <summary>
        /// Returns the "RalviniaEntity" connection string from the configuration file, or an empty
        /// string when that entry is absent.
        /// </summary>
        protected string GetConnectionString(string currentDirectory)
        {
            string connection = string.Empty;
            ConnectionStringSettings ralviniaEntity = ConfigurationManager.ConnectionStrings["RalviniaEntity"];

            if (ralviniaEntity != null)
            {
                return ralviniaEntity.ConnectionString;
            }

            return connection;
           
        }

        /// <summary>
        /// Brings the application's main window to the fore.
        /// </summary>
        public void Activate()
        {
            // Does nothing until a MainWindow has been assigned.
            if (MainWindow != null)
            {
                MainWindow.Activate();
            }
        }

        /// <summary>
        /// Saves the exception as an agent exception, logs it, and shows the localized
        /// solution_E082 alert only when the process is not terminating.
        /// </summary>
        private static void HandleException(Exception e, bool isTerminating)
        {
            if (e == null)
            {
                return;
            }
            Pelrovel.Business.Service.SaveNewAgentException(e);
            Logger.ErrorException("Exception: ", e);
            Logger.Error(e.Message);
            if (!isTerminating)
            {
                Pelrovel.im.View.Alert.Show(AlertType.Error, Message("solution_E082"));
            }
        }

        internal static void WriteLogForTask(Pelrovel.DataAccess.Task task)
        {
            // Serializes the task to JSON and writes it to the error log with a "Task:" prefix.
            JsonTask jsonTask = JsonTask.Build(task);
            string data = JsonParser.ToString(jsonTask);
            Logger.Error(string.Format(@"Task:\\\\{0}",data));
        }

        /// <summary>
        /// 设置语言
        /// </summary>
        private void SetLanguage()
        {
            // Uses the language stored in the registry. When none is stored, the thread's current
            // culture is loaded and saved there as the choice.
            try
            {
                if (RegistryUtils.GetLanguage() == null)
                {
                    string tempCulture;
                    tempCulture = Thread.CurrentThread.CurrentCulture.Name;
                    //加载对应语言文件
                    LoadLanguageResouse(tempCulture);
                    //语言信息存储到注册表中
                    RegistryUtils.SetLanguage(tempCulture);
                }
                else
                {
                    LoadLanguageResouse(RegistryUtils.GetLanguage());
                }
            }
            catch (SecurityException ex)
            {
                Logger.ErrorException("Exception: ", ex);
            }
            finally
            {
                // Runs in every case. Normally it reloads the culture just set by
                // LoadLanguageResouse; if the registry access threw first, it falls back to the
                // thread's existing culture, so a language dictionary is always brought forward.
                var tempCulture = Thread.CurrentThread.CurrentCulture.Name;
                LoadLanguageResouse(tempCulture);
            }
        }

        /// <summary>
        /// 改变界面语言
        /// </summary>
        /// <param name="Culture">语言信息</param>
        public static void LoadLanguageResouse(string Culture)
        {
            // Sets the thread culture first; an unknown culture name makes the CultureInfo
            // constructor throw before any dictionary is touched.
            Thread.CurrentThread.CurrentCulture = new CultureInfo(Culture);
            
            //定义被替换资源文件
            var templist = new List<ResourceDictionary>();
            //遍历App.xaml文件中的MergedDictionaries
            foreach (ResourceDictionary rd in Current.Resources.MergedDictionaries)
            {
                // Only dictionaries already merged in App.xaml with a Source are candidates; no
                // new file is loaded here.
                if (rd.Source != null)
                    templist.Add(rd);
            }
            // get the current language file <name> and find it in our dictionary
            string requestedCulture = string.Format(@"Presentation/Resource/StringResource.{0}.xaml", Culture);
            // For example, "zh-CN" looks for Presentation/Resource/StringResource.zh-CN.xaml by
            // exact source string. If no such dictionary is merged, the en-US one is used; if
            // neither is found, only the culture changes.
            var resourceLocal = templist.FirstOrDefault(
                        d => d.Source.OriginalString.Equals(requestedCulture));

            // if we have not found the resource then fallback to the en-US language file
            if (resourceLocal == null)
            {
                requestedCulture = @"Presentation/Resource/StringResource.en-US.xaml";
                resourceLocal = templist.FirstOrDefault(
                            d => d.Source.OriginalString.Equals(requestedCulture));
            }

            // if we have located a resource file then remove and add it back in order to update the language
            if (resourceLocal != null)
            {
                // Removing and re-adding moves the dictionary to the end of MergedDictionaries,
                // where its keys win over earlier ones and dynamic resource references refresh.
                Current.Resources.MergedDictionaries.Remove(resourceLocal);
                Current.Resources.MergedDictionaries.Add(resourceLocal);
            }
        }
        #endregion
    }
}
