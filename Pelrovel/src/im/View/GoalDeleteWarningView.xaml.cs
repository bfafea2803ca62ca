/*
 * Confirming trashes the given goal through MainViewModel.PelrovelCache.TranshGoal, then raises
 * HandlerNavigation with that goal and closes the window. Whenever the window is activated, it
 * shows the foreBorder of an owner that is a MainWindow. Pressing the left button on the grid
 * drags the window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Pelrovel.DataAccess;
using Pelrovel.im.View.BaseContentControl;
using Pelrovel.im.ViewModel;

namespace Pelrovel.im.View
{
    /// <summary>
    /// Asks before a goal that still has tasks is trashed together with them.
    /// </summary>
    public partial class GoalDeleteWarningView : PelrovelWindow
    {
        private Goal _goal;

        public Goal Goal
        {
            get { return _goal; }
        }

        /// <summary>
        /// Raised after the goal is trashed.
        /// </summary>
        public event NavigationViewModel.GoalEventHandler HandlerNavigation;

        public GoalDeleteWarningView(Goal goal)
        {
            InitializeComponent();
            _goal = goal;
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            // The goal is trashed before HandlerNavigation is raised, so handlers receive a goal
            // that is already trashed.
            MainViewModel.PelrovelCache.TranshGoal(_goal);

            if (HandlerNavigation != null)
            {
                HandlerNavigation(this, new GoalEventArgs(_goal));
            }

            this.Close();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            // Only an owner of type MainWindow has its foreBorder shown; with any other owner, or
            // none, nothing changes.
            MainWindow window = this.Owner as MainWindow;
            if (window != null)
                window.foreBorder.Visibility = Visibility.Visible;
        }
    }
}
