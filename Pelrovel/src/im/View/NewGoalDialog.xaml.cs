using System;
using GalaSoft.MvvmLight.Messaging;
using Pelrovel.im.Application.Messages;
using Pelrovel.im.View.BaseContentControl;

namespace Pelrovel.im.View
{
    /// <summary>
    /// New or edited goal on GoalViewModel; it closes once the view model has saved the goal and
    /// asked the navigation to refresh.
    /// </summary>
    public partial class NewGoalDialog : PelrovelWindow
    {
        public NewGoalDialog()
        {
            InitializeComponent();
            goalNameTb.Focus();
            Messenger.Default.Register<NavigationRefreshMessage>(this, m => this.Close());
        }

        protected override void OnClosed(EventArgs e)
        {
            Messenger.Default.Unregister(this);
            base.OnClosed(e);
        }
    }
}
