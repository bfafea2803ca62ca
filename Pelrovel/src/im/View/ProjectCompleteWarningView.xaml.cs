/*
 * Confirmation dialog for finishing a project, with two paths. One button completes the project
 * and trashes its tasks in the cache. The other completes the project and completes each of its
 * still-open tasks. Both then run CommonHandler, which refreshes the owning main window,
 * broadcasts a RefreshProjectMessage, raises HandlerNavigation once with the project, hides the
 * owner's foreBorder overlay and closes. Window_Activated shows that overlay, so the owner must be
 * a MainWindow whose DataContext is a MainViewModel.
 */
#pragma warning disable 1591

namespace Pelrovel.im.View {
    using Pelrovel.DataAccess;
    using Pelrovel.im.Application.Messages;
    using Pelrovel.im.View.BaseContentControl;
    using Pelrovel.im.ViewModel;
    using GalaSoft.MvvmLight.Messaging;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using ProjectEveneHandler = Pelrovel.im.ViewModel.NavigationViewModel.ProjectEveneHandler;


    /// <summary>
    /// ProjectCompleteWarningView.xaml 的交互逻辑
    /// </summary>
    public partial class ProjectCompleteWarningView : PelrovelWindow {

        /// <summary>
        /// Project the dialog acts on; its CompletedAt is stamped in memory just before the service
        /// call.
        /// </summary>
        Task _project;

        public ProjectCompleteWarningView(Task project) {
            InitializeComponent();
            _project = project;
        }

        /// <summary>
        /// Lets the user drag the window by pressing anywhere on the grid.
        /// </summary>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            DragMove();
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e) {

            this.Close();
        }

        void CommonHandler()
        {
            // Both casts use as, so an owner that is not a MainWindow, or a DataContext that is
            // not a MainViewModel, makes the next member access throw.
            MainWindow mainWindow = this.Owner as MainWindow;
            MainViewModel mainViewModel = mainWindow.DataContext as MainViewModel;

            mainViewModel.RefreshMainView();

            Messenger.Default.Send<RefreshProjectMessage>(new RefreshProjectMessage());

            // Subscribers run before the field is cleared, so a second pass through this method
            // raises nothing.
            if (_HandlerNavigation != null)
            {

                _HandlerNavigation(this, new ProjectEventArgs(_project));
            }
            _HandlerNavigation = null;

            // Hides the overlay that Window_Activated made visible on the owner.
            MainWindow window = this.Owner as MainWindow;
            window.foreBorder.Visibility = System.Windows.Visibility.Collapsed;

            this.Close();
        }

        private void deletedBtn_Click(object sender, RoutedEventArgs e) {//点击删除时；数据的处理
            // Same timestamp and service call as the completed path; the two paths differ only in
            // what happens to the project's tasks in the cache.
            _project.CompletedAt = Pelrovel.DataAccess.Util.DateUtils.Now();
            Pelrovel.Business.Service.CompleteProject(_project.Id);
            MainViewModel.PelrovelCache.TrashTaskByCompleteOrTrashProject(_project.UUID);
            CommonHandler();
        }

        private void completedBtn_Click(object sender, RoutedEventArgs e) {
            _project.CompletedAt = Pelrovel.DataAccess.Util.DateUtils.Now();
            Pelrovel.Business.Service.CompleteProject(_project.Id);

            List<Task> taskList = Pelrovel.Business.Service.GetTasksByProject(_project.UUID);
            foreach (Task taskItem in taskList)
            {
                // Only tasks whose four timestamps are all still zero (not trashed, completed,
                // archived or deleted) are completed in the cache; a task already trashed or
                // archived keeps its state.
                if (taskItem.TrashedAt == 0 && taskItem.CompletedAt == 0 && taskItem.ArchivedAt == 0 && taskItem.DeletedAt == 0)
                    MainViewModel.PelrovelCache.CompleteTask(taskItem);
            }

            CommonHandler();
        }

        private ProjectEveneHandler _HandlerNavigation;
        /// <summary>
        /// Add and remove change the delegate without a lock. Each pass reads the field and builds
        /// the combined or reduced delegate. CompareExchange stores it only if the field still
        /// holds what was read; otherwise the loop retries with the newer value.
        /// </summary>
        public event ProjectEveneHandler HandlerNavigation
        {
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

        private void Window_Activated(object sender, EventArgs e) {
            MainWindow window = this.Owner as MainWindow;
            window.foreBorder.Visibility = System.Windows.Visibility.Visible;
        }
    }
}

#pragma warning restore 1591
