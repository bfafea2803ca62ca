/*
 * Code-behind for an upgrade prompt window that can be dragged by its grid. Cancel and the close
 * button just close the window, while OK starts Upgrade.exe from the application's base directory,
 * passes the upgrade version read from the registry, and shuts the application down.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Pelrovel.im.View.BaseContentControl;
using Pelrovel.im.Domain.Service;
using System.Diagnostics;
using Pelrovel.im.ViewModel;
using NLog;

namespace Pelrovel.im.View
{
    /// <summary>
    /// UpgradeAlert.xaml 的交互逻辑
    /// </summary>
    public partial class UpgradeAlert : PelrovelWindow
    {
        /// <summary>
        /// Shared by every instance; it logs the updater path before launch.
        /// </summary>
        private static Logger Logger = LogManager.GetCurrentClassLogger();
        public UpgradeAlert()
        {
            this.InitializeComponent();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            Logger.Debug(AppDomain.CurrentDomain.BaseDirectory + @"\Upgrade.exe");
            // The registry value is passed as the updater's command-line arguments.
            Process.Start(AppDomain.CurrentDomain.BaseDirectory + @"\Upgrade.exe",
                RegistryOp.GetRegistry_UpgradeVersion());
            // Shutdown ends the whole application, not just this window, so the updater runs on
            // its own.
            System.Windows.Application.Current.Shutdown();
            this.Close();
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove lets the user drag the window by this grid while the left button is held.
            DragMove();
        }
    }
}
