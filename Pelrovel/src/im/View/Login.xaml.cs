/*
 * The sign-in window, shown at start when no user name and password are saved, and after a
 * logout. It offers the saved user name, signs in through Api.Init on a background worker (Init
 * saves the name and password when the server accepts them), and on success raises
 * LoginSuccessful and closes; otherwise it shows why (ResponseUtils.getErrorMessage). Closing it
 * without signing in ends the program.
 */
using System;
using System.ComponentModel;
using System.Windows;
using NLog;
using Pelrovel.Business;
using Pelrovel.Business.Util;
using Pelrovel.im.View.BaseContentControl;

namespace Pelrovel.im.View
{
    /// <summary>
    /// Login.xaml 的交互逻辑
    /// </summary>
    public partial class Login : PelrovelWindow
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private bool _isLoggedIn;

        public event EventHandler LoginSuccessful;

        public Login()
        {
            InitializeComponent();
            userNameTb.Text = RegistryUtils.GetUsername();
            if (string.IsNullOrEmpty(userNameTb.Text))
            {
                userNameTb.Focus();
            }
            else
            {
                passwordPb.Focus();
            }
        }

        private void loginBtn_Click(object sender, RoutedEventArgs e)
        {
            string username = userNameTb.Text.Trim();
            string password = passwordPb.Password;
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
            {
                return;
            }

            loginBtn.IsEnabled = false;
            errorTb.Visibility = Visibility.Collapsed;
            var worker = new BackgroundWorker();
            worker.DoWork += (s, args) => args.Result = Api.Init(username, password);
            worker.RunWorkerCompleted += (s, args) =>
            {
                loginBtn.IsEnabled = true;
                if (args.Error != null)
                {
                    Logger.ErrorException("Login failed.", args.Error);
                    ShowError(App.Message("ConnectionFailed"));
                    return;
                }
                var response = (Response)args.Result;
                if (response.Status != 200)
                {
                    ShowError(ResponseUtils.getErrorMessage(response));
                    return;
                }
                _isLoggedIn = true;
                var loginSuccessful = LoginSuccessful;
                if (loginSuccessful != null)
                {
                    loginSuccessful(this, EventArgs.Empty);
                }
                Close();
            };
            worker.RunWorkerAsync();
        }

        private void ShowError(string message)
        {
            errorTb.Text = message;
            errorTb.Visibility = Visibility.Visible;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            if (!_isLoggedIn)
            {
                System.Windows.Application.Current.Shutdown();
            }
        }
    }
}
