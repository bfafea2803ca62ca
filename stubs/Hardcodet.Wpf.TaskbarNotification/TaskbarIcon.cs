// Stand-in for Hardcodet.Wpf.TaskbarNotification (the NuGet package is not served here).
// TaskbarIcon shows a tray icon through Windows Forms' NotifyIcon and opens the element's
// ContextMenu on a right click, and runs DoubleClickCommand on a double click; that is all
// MainWindow uses of it.
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;

namespace Hardcodet.Wpf.TaskbarNotification
{
    public class TaskbarIcon : FrameworkElement, IDisposable
    {
        private readonly NotifyIcon notifyIcon = new NotifyIcon();

        public static readonly DependencyProperty DoubleClickCommandProperty =
            DependencyProperty.Register("DoubleClickCommand", typeof(ICommand), typeof(TaskbarIcon), new PropertyMetadata(null));

        public ICommand DoubleClickCommand
        {
            get { return (ICommand)GetValue(DoubleClickCommandProperty); }
            set { SetValue(DoubleClickCommandProperty, value); }
        }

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
            notifyIcon.MouseDoubleClick += (s, e) =>
            {
                ICommand command = DoubleClickCommand;
                if (e.Button == MouseButtons.Left && command != null && command.CanExecute(null))
                {
                    command.Execute(null);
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
