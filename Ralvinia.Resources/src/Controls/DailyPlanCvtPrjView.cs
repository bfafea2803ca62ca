/*
 * A templated detail view whose dependency properties carry one task's title, priority,
 * description, sender name, due-date text and two flags, all for the template to bind to. The
 * static constructor ties the default style key to this type, so the theme supplies the template.
 * After that template is applied, the control looks up an image button named
 * PART_BtnBackToMainView and sends its clicks to BackToParentCommand. The view model therefore
 * decides what going back to the previous view means.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ralvinia.Resources.Controls
{
    [TemplatePart(Name = "PART_InboxProcessCvtPrjView", Type = typeof(UIElement))]
    public class DailyPlanCvtPrjView : ContentControl
    {
        /// <summary>
        /// The due date arrives as ready-made text; this control neither parses nor formats it.
        /// </summary>
        public static readonly DependencyProperty EndAtStringProperty =
            DependencyProperty.Register("EndAtString", typeof(string), typeof(DailyPlanCvtPrjView), new PropertyMetadata(null));

        public static readonly DependencyProperty SentUserNameProperty =
            DependencyProperty.Register("SentUserName", typeof(string), typeof(DailyPlanCvtPrjView), new UIPropertyMetadata(null));

        /// <summary>
        /// Registered under the name IsFrom but wrapped by the PrjIsFrom property, so XAML bindings
        /// and styles must use the registered name IsFrom.
        /// </summary>
        public static readonly DependencyProperty IsFromProperty =
            DependencyProperty.Register("IsFrom", typeof(bool), typeof(DailyPlanCvtPrjView), new UIPropertyMetadata(null));

        /// <summary>
        /// Stored as a plain integer; the control applies no range or validation to it.
        /// </summary>
        public static readonly DependencyProperty TaskPriorityProperty =
            DependencyProperty.Register("TaskPriority", typeof(int), typeof(DailyPlanCvtPrjView), new UIPropertyMetadata(null));

        public static readonly DependencyProperty TaskDescriptionProperty =
            DependencyProperty.Register("TaskDescription", typeof(string), typeof(DailyPlanCvtPrjView), new UIPropertyMetadata(null));

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(DailyPlanCvtPrjView), new PropertyMetadata(null));

        public static readonly DependencyProperty IsSentTaskProperty =
            DependencyProperty.Register("IsSentTask", typeof(bool), typeof(DailyPlanCvtPrjView), new UIPropertyMetadata(null));

        /// <summary>
        /// This command is only stored here for the template to bind to; no code in this class
        /// executes it.
        /// </summary>
        public static readonly DependencyProperty CompleteCommandProperty =
            DependencyProperty.Register("CompleteCommand", typeof(ICommand), typeof(DailyPlanCvtPrjView), new UIPropertyMetadata(null));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public bool IsSentTask
        {
            get { return (bool)GetValue(IsSentTaskProperty); }
            set { SetValue(IsSentTaskProperty, value); }
        }

        public string TaskDescription
        {
            get { return (string)GetValue(TaskDescriptionProperty); }
            set { SetValue(TaskDescriptionProperty, value); }
        }

        public int TaskPriority
        {
            get { return (int)GetValue(TaskPriorityProperty); }
            set { SetValue(TaskPriorityProperty, value); }
        }

        /// <summary>
        /// The wrapper name differs from its registered property name, IsFrom.
        /// </summary>
        public bool PrjIsFrom
        {
            get { return (bool)GetValue(IsFromProperty); }
            set { SetValue(IsFromProperty, value); }
        }

        public string SentUserName
        {
            get { return (string)GetValue(SentUserNameProperty); }
            set { SetValue(SentUserNameProperty, value); }
        }

        public string EndAtString
        {
            get { return (string)GetValue(EndAtStringProperty); }
            set { SetValue(EndAtStringProperty, value); }
        }

        public ICommand CompleteCommand
        {
            get { return (ICommand)GetValue(CompleteCommandProperty); }
            set { SetValue(CompleteCommandProperty, value); }
        }

        /// <summary>
        /// The only command this class executes itself, from the back button's click handler.
        /// </summary>
        public static readonly DependencyProperty BackToParentCommandProperty =
            DependencyProperty.Register("BackToParentCommand", typeof(ICommand), typeof(DailyPlanCvtPrjView), new PropertyMetadata(null));

        public ICommand BackToParentCommand
        {
            get { return (ICommand)GetValue(BackToParentCommandProperty); }
            set { SetValue(BackToParentCommandProperty, value); }
        }

        static DailyPlanCvtPrjView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DailyPlanCvtPrjView), new FrameworkPropertyMetadata(typeof(DailyPlanCvtPrjView)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The as cast yields null when the template lacks this part or the part is not an
            // ImageButton, and the null check then leaves the view without a back handler instead
            // of throwing.
            var ibtnBackToMainView = GetTemplateChild("PART_BtnBackToMainView") as ImageButton;
            if (ibtnBackToMainView != null) ibtnBackToMainView.Click += new RoutedEventHandler(btnBackToInbox_Click);
        }

        private void btnBackToInbox_Click(object sender, RoutedEventArgs e)
        {
            // The command is executed with a null parameter; if none is bound, the click is
            // ignored.
            if (BackToParentCommand != null) BackToParentCommand.Execute(null);
        }
    }
}
