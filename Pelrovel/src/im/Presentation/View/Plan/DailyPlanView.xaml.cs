using GalaSoft.MvvmLight.Messaging;
using Pelrovel.im.Application.Messages.PlanMessages;
using Pelrovel.im.View;
using System;
using System.Windows;

namespace Pelrovel.im.Presentation.View.Plan
{
    /// <summary>
    /// The daily plan window on DailyPlanViewModel.Instance. It edits a task of the plan in a
    /// NewTaskDialog of its own and closes when the plan is done.
    /// </summary>
    public partial class DailyPlanView : Window
    {
        public DailyPlanView()
        {
            InitializeComponent();

            Messenger.Default.Register<PlanViewEditTaskMessage>(this, m =>
            {
                foreBorder.Visibility = m.IsEdit ? Visibility.Visible : Visibility.Collapsed;
            });

            Messenger.Default.Register<DailyPlanEditTaskMessage>(this, m =>
            {
                var dialog = new NewTaskDialog();
                dialog.ShowInTaskbar = false;
                dialog.Owner = this;
                dialog.DataContext = m.VM;
                dialog.ShowDialog();
                foreBorder.Visibility = Visibility.Collapsed;
            });

            Messenger.Default.Register<DailyPlanDoneMessage>(this, m => this.Close());
        }

        protected override void OnClosed(EventArgs e)
        {
            Messenger.Default.Unregister(this);
            base.OnClosed(e);
        }
    }
}
