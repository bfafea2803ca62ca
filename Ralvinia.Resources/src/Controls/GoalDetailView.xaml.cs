/*
 * Shows a goal's details in a templated view whose Back button runs BackToParentCommand and whose
 * mouse wheel scrolls a named ScrollViewer in smaller steps. OnApplyTemplate stores the
 * ScrollViewer in a field that OnPreviewMouseWheel later reads, so the template has to be applied
 * before wheel input arrives.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Ralvinia.Resources.Controls
{
    /// <summary>
    /// Declares the ScrollViewer that the template must supply under this name.
    /// </summary>
    [TemplatePart(Name = "PART_ScrollViewer", Type = typeof(ScrollViewer))]
    public class GoalDetailView : ContentControl
    {
        /// <summary>
        /// Set in OnApplyTemplate and read on every wheel event.
        /// </summary>
        ScrollViewer sv;
        static GoalDetailView()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GoalDetailView), new FrameworkPropertyMetadata(typeof(GoalDetailView)));
        }

        public static readonly DependencyProperty BackToParentCommandProperty =
            DependencyProperty.Register("BackToParentCommand", typeof(ICommand), typeof(GoalDetailView), new PropertyMetadata(null));

        public static readonly DependencyProperty DataSourceProperty =
            DependencyProperty.Register("DataSource", typeof(ObservableCollection<object>), typeof(GoalDetailView), new PropertyMetadata(null));

        public static readonly DependencyProperty CompleteCommandProperty =
            DependencyProperty.Register("CompleteCommand", typeof(ICommand), typeof(GoalDetailView), new UIPropertyMetadata(null));

        public ICommand CompleteCommand
        {
            get { return (ICommand)GetValue(CompleteCommandProperty); }
            set { SetValue(CompleteCommandProperty, value); }
        }


        public ICommand BackToParentCommand
        {
            get { return (ICommand)GetValue(BackToParentCommandProperty); }
            set { SetValue(BackToParentCommandProperty, value); }
        }

        public ObservableCollection<object> DataSource
        {
            get { return (ObservableCollection<object>)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }


        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The cast requires the part to be a ScrollViewer, as declared in the TemplatePart
            // attribute.
            sv = (ScrollViewer)this.Template.FindName("PART_ScrollViewer", this);
            // The back button is optional; if the template lacks it, no handler is attached.
            ImageButton btnBackToInbox = this.GetTemplateChild("PART_BtnBackToInbox") as ImageButton;
            if (btnBackToInbox != null) btnBackToInbox.Click += this.btnBackToInbox_Click;
        }

        private void btnBackToInbox_Click(object sender, RoutedEventArgs e)
        {
            // The command receives no parameter, so it must know by itself where to return.
            if (BackToParentCommand != null)
                BackToParentCommand.Execute(null);
        }
        /// <summary>
        /// Scrolls by a third of the wheel delta, reversing its sign because positive deltas mean
        /// scrolling up. Example: Delta 120 gives 120 * -1 / 3 = -40 in integer arithmetic, so the
        /// offset moves 40 units toward the top.
        /// </summary>
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            sv.ScrollToVerticalOffset(sv.VerticalOffset + e.Delta * (-1) / 3);
            e.Handled = true;
            base.OnPreviewMouseWheel(e);
        }
    }
}
