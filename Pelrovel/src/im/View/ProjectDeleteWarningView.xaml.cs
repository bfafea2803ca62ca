/*
 * Confirmation dialog for trashing a project. OK trashes the project through the service, trashes
 * its tasks in the cache and refreshes the owning main window. It then raises HandlerNavigation
 * once with the project, hides the owner's foreBorder overlay and closes. Close and Cancel drop
 * all subscribers and close without touching any data. Window_Activated shows the overlay, so the
 * owner must be a MainWindow whose DataContext is a MainViewModel.
 */
#pragma warning disable 1591

namespace Pelrovel.im.View {
    using Pelrovel.DataAccess;
    using Pelrovel.im.View.BaseContentControl;
    using Pelrovel.im.ViewModel;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Hardcodet.Wpf.TaskbarNotification;
    using ProjectEveneHandler = Pelrovel.im.ViewModel.NavigationViewModel.ProjectEveneHandler;


    /// <summary>
    /// 删除project的提示
    /// </summary>
    public partial class ProjectDeleteWarningView : PelrovelWindow {

        Task _project;

        public Task Project {
            get { return _project; }
        }

        public ProjectDeleteWarningView(Task project) {
            InitializeComponent();
            _project = project;
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e) {
            // Clearing the handler means subscribers are never told about a dismissed dialog.
            this._HandlerNavigation = null;
            this.Close();
        }
        private void CancelBtn_Click(object sender, RoutedEventArgs e) {

            this._HandlerNavigation = null;
            this.Close();
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            // Times the service and cache calls; the elapsed milliseconds are only written to the
            // console.
            DateTime dt = DateTime.Now;
            // Only the main view model is refreshed afterwards; unlike the complete dialog, no
            // RefreshProjectMessage is sent here.
            Pelrovel.Business.Service.TrashProject(_project.UUID);
            MainViewModel.PelrovelCache.TrashTaskByCompleteOrTrashProject(_project.UUID);
            Console.WriteLine((DateTime.Now - dt).TotalMilliseconds);
            MainWindow mainWindow = this.Owner as MainWindow;
            MainViewModel mainViewModel = mainWindow.DataContext as MainViewModel;
            mainViewModel.RefreshMainView();

            if (_HandlerNavigation != null)
            {

                _HandlerNavigation(this, new ProjectEventArgs(_project));
            }
            // Cleared after the call so subscribers run at most once per confirmation.
            _HandlerNavigation = null;

            MainWindow window = this.Owner as MainWindow;
            // Reverses the overlay made visible in Window_Activated.
            window.foreBorder.Visibility = System.Windows.Visibility.Collapsed;

            this.Close();
        }
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            DragMove();
        }

        private ProjectEveneHandler _HandlerNavigation;
        /// <summary>
        /// 点击导航的事件
        /// </summary>
        public event ProjectEveneHandler HandlerNavigation
        {
            // Same lock-free compare-and-swap loop as the complete dialog: it retries until the
            // field still holds the delegate that was read, so concurrent subscribes are not lost.
            add
            {
                ProjectEveneHandler handler2;
                ProjectEveneHandler _HandlerNavigation = this._HandlerNavigation;
                do
                {
                    handler2 = _HandlerNavigation;
                    ProjectEveneHandler handler3 = (ProjectEveneHandler)System.Delegate.Combine(handler2, value);
                    _HandlerNavigation = System.Threading.Interlocked.CompareExchange<ProjectEveneHandler>(ref this._HandlerNavigation, handler3, handler2);
                }
                while (_HandlerNavigation != handler2);
            }
            remove
            {
                ProjectEveneHandler handler2;
                ProjectEveneHandler _HandlerNavigation = this._HandlerNavigation;
                do
                {
                    handler2 = _HandlerNavigation;
                    ProjectEveneHandler handler3 = (ProjectEveneHandler)System.Delegate.Remove(handler2, value);
                    _HandlerNavigation = System.Threading.Interlocked.CompareExchange<ProjectEveneHandler>(ref this._HandlerNavigation, handler3, handler2);
                }
                while (_HandlerNavigation != handler2);
            }
        } 

        /// <summary>
        /// Runs on every activation, so the overlay is shown again whenever focus returns to this
        /// dialog.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e) {
            MainWindow window = this.Owner as MainWindow;
            window.foreBorder.Visibility = System.Windows.Visibility.Visible;
        }
    }
}

#pragma warning restore 1591
