/*
 * A templated task-list control that exposes two commands for binding. Once its template is
 * applied, it finds a scroll viewer and a done button there. Whenever a
 * DailyPlanCompleteTaskMessage is sent through the default MVVM Light messenger, the list scrolls
 * back to the top. Mouse-wheel input is turned into its own vertical offset change on that scroll
 * viewer.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using Ralvinia.Resources.Helpers.Messages;

namespace Ralvinia.Resources.Controls
{
    public class DailyPlanTaskListView : ContentControl
    {
        /// <summary>
        /// Set in OnApplyTemplate from the template element named scrollViewer; until the template
        /// is applied it is null.
        /// </summary>
        private ScrollViewer sv;
        public static readonly DependencyProperty CompleteTaskCommandProperty =
            DependencyProperty.Register("CompleteTaskCommand", typeof(ICommand), typeof(DailyPlanTaskListView), new PropertyMetadata(null));

        public ICommand CompleteTaskCommand
        {
            get { return (ICommand)GetValue(CompleteTaskCommandProperty); }
            set { SetValue(CompleteTaskCommandProperty, value); }
        }

        public static readonly DependencyProperty DoneCommandProperty =
            DependencyProperty.Register("DoneCommand", typeof(ICommand), typeof(DailyPlanTaskListView), new UIPropertyMetadata(null));

        public ICommand DoneCommand
        {
            get { return (ICommand)GetValue(DoneCommandProperty); }
            set { SetValue(DoneCommandProperty, value); }
        }

        static DailyPlanTaskListView()
        {
            // Ties the default style key to this type, so the theme resources supply the template
            // that holds scrollViewer and DoneBtn.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DailyPlanTaskListView), new FrameworkPropertyMetadata(typeof(DailyPlanTaskListView)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            sv = (ScrollViewer)Template.FindName("scrollViewer", this);

            var doneBtn = GetTemplateChild("DoneBtn") as Button;
            doneBtn.Click += new RoutedEventHandler(doneBtn_Click);
            // The recipient is this instance, and the handler checks sv for null because the name
            // lookup may find nothing.
            Messenger.Default.Register<DailyPlanCompleteTaskMessage>(this, m => 
            {
                if (sv != null) sv.ScrollToHome(); 
            });
        }

        private void doneBtn_Click(object sender, RoutedEventArgs e) 
        {
            // With no bound command the click does nothing; the command always receives a null
            // parameter.
            if (DoneCommand != null)
            {
                DoneCommand.Execute(null);
            }
        }

        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e) 
        {
            // The wheel delta is sign-flipped and divided by three in integer math: a notch of
            // +120 gives -40, moving the offset 40 up, while -120 moves it 40 down.
            sv.ScrollToVerticalOffset(sv.VerticalOffset + e.Delta * -1 / 3);
            e.Handled = true;
            base.OnPreviewMouseWheel(e);
        }
    }
}
