/*
 * The app's message box. Show(AlertType, message) tells the user something and closes on OK.
 * Show(message, okText, cancelText, onOk[, topmost]) asks a question: OK runs onOk, which closes
 * the alert through CloseAlert when it is done, and Cancel closes it. CloseAlert closes the alert
 * shown last. A call made on another thread is passed to the application's dispatcher.
 */
using System;
using System.Windows;
using Pelrovel.im.View.BaseContentControl;

namespace Pelrovel.im.View
{
    public enum AlertType
    {
        Alert,
        Error
    }

    /// <summary>
    /// Alert.xaml 的交互逻辑
    /// </summary>
    public partial class Alert : PelrovelWindow
    {
        private static Alert _current;
        private RoutedEventHandler _onOk;

        public Alert()
        {
            InitializeComponent();
        }

        public static void Show(AlertType type, string message)
        {
            Open(type.ToString(), message, null, null, null, false);
        }

        public static void Show(string message, string okText, string cancelText, RoutedEventHandler onOk)
        {
            Show(message, okText, cancelText, onOk, false);
        }

        public static void Show(string message, string okText, string cancelText, RoutedEventHandler onOk, bool topmost)
        {
            Open(string.Empty, message, okText, cancelText, onOk, topmost);
        }

        public static void CloseAlert()
        {
            if (_current != null)
            {
                _current.Close();
            }
        }

        private static void Open(string title, string message, string okText, string cancelText, RoutedEventHandler onOk, bool topmost)
        {
            var app = System.Windows.Application.Current;
            if (app == null)
            {
                return;
            }
            if (!app.Dispatcher.CheckAccess())
            {
                app.Dispatcher.BeginInvoke(new Action(() => Open(title, message, okText, cancelText, onOk, topmost)));
                return;
            }

            var alert = new Alert();
            alert.Title = title;
            alert.messageTb.Text = message;
            if (okText != null)
            {
                alert.okBtn.Content = okText;
            }
            if (onOk != null)
            {
                alert._onOk = onOk;
                alert.cancelBtn.Visibility = Visibility.Visible;
                if (cancelText != null)
                {
                    alert.cancelBtn.Content = cancelText;
                }
            }
            alert.Topmost = topmost;
            var owner = app.MainWindow;
            if (owner != null && owner.IsVisible)
            {
                alert.Owner = owner;
            }
            alert.Closed += (s, e) =>
            {
                if (_current == alert)
                {
                    _current = null;
                }
            };
            _current = alert;
            alert.Show();
        }

        private void okBtn_Click(object sender, RoutedEventArgs e)
        {
            if (_onOk != null)
            {
                _onOk(sender, e);
            }
            else
            {
                Close();
            }
        }

        private void cancelBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
