// Stand-in for Hardcodet.Wpf.TaskbarNotification (the NuGet package is not served here).
// TaskbarIcon shows a tray icon through Windows Forms' NotifyIcon and opens the element's
// ContextMenu on a right click; that is all MainWindow uses of it.
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;

namespace Hardcodet.Wpf.TaskbarNotification
{
    public class TaskbarIcon : FrameworkElement, IDisposable
    {
        private readonly NotifyIcon notifyIcon = new NotifyIcon();

        public TaskbarIcon()
        {
            Visibility = Visibility.Collapsed;
            notifyIcon.Icon = SystemIcons.Application;
            notifyIcon.MouseUp += (s, e) =>
            {
                if (e.Button == MouseButtons.Right && ContextMenu != null)
                {
                    ContextMenu.IsOpen = true;
                }
            };
            Loaded += (s, e) => notifyIcon.Visible = true;
            Dispatcher.ShutdownStarted += (s, e) => Dispose();
        }

        public void Dispose()
        {
            notifyIcon.Visible = false;
            notifyIcon.Dispose();
        }
    }
}
