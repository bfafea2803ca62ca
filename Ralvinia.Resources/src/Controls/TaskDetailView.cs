/*
 * Implements a templated task detail panel. Dependency properties carry the task's data and
 * commands in from bindings, and OnApplyTemplate looks up the named template parts and wires their
 * events. Tag strings become rounded chips placed in a wrap panel between fixed template children,
 * both when the template is applied and whenever TagList is replaced. The send-to toggle, contact
 * list and comments area take turns being shown; each handler restores the others and scrolls the
 * viewer to the bottom. A static field tracks the instance whose reminder popup is open, so
 * opening one closes the previous one, and window deactivation or window clicks close it.
 */
namespace Ralvinia.Resources.Controls
{
    using System;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;

    [TemplatePart(Name = "PART_TaskDetailView", Type = typeof(UIElement))]
    public class TaskDetailView : ItemsControl
    {
        /// <summary>
        /// The time properties default to 0L rather than 0 because a dependency property's default
        /// must match its long type exactly, and an int default would make registration throw.
        /// </summary>
        public static readonly DependencyProperty TrashedAtProperty = DependencyProperty.Register("TrashedAt", typeof(long), typeof(TaskDetailView), new PropertyMetadata(0L));
        public static readonly DependencyProperty ArchivedAtProperty = DependencyProperty.Register("ArchivedAt", typeof(long), typeof(TaskDetailView), new PropertyMetadata(0L));
        public static readonly DependencyProperty CompletedAtProperty = DependencyProperty.Register("CompletedAt", typeof(long), typeof(TaskDetailView), new PropertyMetadata(0L));
        public static readonly DependencyProperty IsBlockFunctionButtonProperty = DependencyProperty.Register("IsBlockFunctionButton", typeof(bool), typeof(TaskDetailView), new PropertyMetadata());
        /// <summary>
        /// Changes run OnShowReminderPopupChanged, which closes the previously tracked instance's
        /// reminder when another instance opens its own.
        /// </summary>
        public static readonly DependencyProperty IsShowReminderProperty = DependencyProperty.Register("IsShowReminder", typeof(bool), typeof(TaskDetailView), new UIPropertyMetadata(false, OnShowReminderPopupChanged));
        public static readonly DependencyProperty CommentsCountProperty = DependencyProperty.Register("CommentsCount", typeof(int), typeof(TaskDetailView), new UIPropertyMetadata());
        public static readonly DependencyProperty EndAtStringProperty = DependencyProperty.Register("EndAtString", typeof(string), typeof(TaskDetailView), new PropertyMetadata());
        public static readonly DependencyProperty TaskPriorityProperty = DependencyProperty.Register("TaskPriority", typeof(int), typeof(TaskDetailView), new UIPropertyMetadata());
        public static readonly DependencyProperty TaskDescriptionProperty = DependencyProperty.Register("TaskDescription", typeof(string), typeof(TaskDetailView), new UIPropertyMetadata());
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(TaskDetailView), new PropertyMetadata());
        public static readonly DependencyProperty IsSentTaskProperty = DependencyProperty.Register("IsSentTask", typeof(bool), typeof(TaskDetailView), new UIPropertyMetadata());
        /// <summary>
        /// Shared by all instances. It holds the instance whose IsShowReminder was last set to
        /// true, or null once a reminder closes, and the static window handlers act on it.
        /// </summary>
        private static TaskDetailView _taskDetailView = null;
        /// <summary>
        /// TagListChanged runs only when the whole collection is replaced. Adding to or removing
        /// from the same collection does not rebuild the chips, because no CollectionChanged
        /// handler is attached here.
        /// </summary>
        public static readonly DependencyProperty TagListProperty = DependencyProperty.Register("TagList", typeof(ObservableCollection<string>), typeof(TaskDetailView), new PropertyMetadata(TagListChanged));
        public static readonly DependencyProperty SentUserNameProperty = DependencyProperty.Register("SentUserName", typeof(string), typeof(TaskDetailView), new UIPropertyMetadata());
        public static readonly DependencyProperty BackToParentCommandProperty = DependencyProperty.Register("BackToParentCommand", typeof(ICommand), typeof(TaskDetailView), new PropertyMetadata());
        public static readonly DependencyProperty IsContactVisibleProperty = DependencyProperty.Register("IsContactVisible", typeof(bool), typeof(TaskDetailView), new PropertyMetadata());
        public static readonly DependencyProperty IsCommentsButtonVisibleProperty = DependencyProperty.Register("IsCommentsButtonVisible", typeof(bool), typeof(TaskDetailView), new PropertyMetadata());
        public static readonly DependencyProperty IsCommentsVisibleProperty = DependencyProperty.Register("IsCommentsVisible", typeof(bool), typeof(TaskDetailView), new PropertyMetadata());
        public static readonly DependencyProperty GoToNextTaskCommandProperty = DependencyProperty.Register("GoToNextTaskCommand", typeof(ICommand), typeof(TaskDetailView), new PropertyMetadata());
        public static readonly DependencyProperty CompleteCommandProperty = DependencyProperty.Register("CompleteCommand", typeof(ICommand), typeof(TaskDetailView), new UIPropertyMetadata());
        public static readonly DependencyProperty DeleteCommandProperty = DependencyProperty.Register("DeleteCommand", typeof(ICommand), typeof(TaskDetailView), new UIPropertyMetadata());
        public static readonly DependencyProperty EditCommandProperty = DependencyProperty.Register("EditCommand", typeof(ICommand), typeof(TaskDetailView), new UIPropertyMetadata());
        public static readonly DependencyProperty SentToCommandProperty = DependencyProperty.Register("SentToCommand", typeof(ICommand), typeof(TaskDetailView), new UIPropertyMetadata());
        public static readonly DependencyProperty CovnertToPrjCommandProperty = DependencyProperty.Register("CovnertToPrjCommand", typeof(ICommand), typeof(TaskDetailView), new UIPropertyMetadata());
        public static readonly DependencyProperty ReferenceCommandProperty = DependencyProperty.Register("ReferenceCommand", typeof(ICommand), typeof(TaskDetailView), new UIPropertyMetadata());
        public static readonly DependencyProperty IsFromProperty = DependencyProperty.Register("IsFrom", typeof(bool), typeof(TaskDetailView), new UIPropertyMetadata());
        public static readonly DependencyProperty CreateSubtaskCommandProperty = DependencyProperty.Register("CreateSubtaskCommand", typeof(ICommand), typeof(TaskDetailView), new PropertyMetadata());
        /// <summary>
        /// Template parts found in OnApplyTemplate. They stay null until then, and also if the
        /// template lacks them.
        /// </summary>
        private ContactControl _contact = null;
        ToggleButton btnSendTo;
        private Button btnShowReminder;
        private static MouseButtonEventHandler du = null;
        /// <summary>
        /// Reused by CreateBorder to turn hex color strings into brushes.
        /// </summary>
        private System.Windows.Media.BrushConverter bc = new System.Windows.Media.BrushConverter();
        private ScrollViewer _scrollViewer;
        private CommentsControl _commentsControl;
        private Popup _reminderPopup;
        private TextBlock txtReminderCount;
        private TextBlock txtReminderCountSuffix;
        /// <summary>
        /// Set from the template in OnApplyTemplate. TagListChanged does nothing while either is
        /// null, so tags set before the template is applied are added in OnApplyTemplate instead.
        /// </summary>
        public WrapPanel BaseWrapPanel;
        public TextBlock TxtSplitSpace;

        public TaskDetailView()
        {
          
        }
       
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
        public string EndAtString
        {
            get { return (string)GetValue(EndAtStringProperty); }
            set { SetValue(EndAtStringProperty, value); }
        }
      
        public int CommentsCount
        {
            get { return (int)GetValue(CommentsCountProperty); }
            set { SetValue(CommentsCountProperty, value); }
        }

        public bool IsShowReminder
        {
            get { return (bool)GetValue(IsShowReminderProperty); }
            set { SetValue(IsShowReminderProperty, value); }
        }

        public bool IsBlockFunctionButton
        {
            get { return (bool)GetValue(IsBlockFunctionButtonProperty); }
            set { SetValue(IsBlockFunctionButtonProperty, value); }
        }

        public bool IsFrom
        {
            get { return (bool)GetValue(IsFromProperty); }
            set { SetValue(IsFromProperty, value); }
        }

        public long CompletedAt
        {
            get { return (long)GetValue(CompletedAtProperty); }
            set { SetValue(CompletedAtProperty, value); }
        }

        public long ArchivedAt
        {
            get { return (long)GetValue(ArchivedAtProperty); }
            set { SetValue(ArchivedAtProperty, value); }
        }

        public long TrashedAt
        {
            get { return (long)GetValue(TrashedAtProperty); }
            set { SetValue(TrashedAtProperty, value); }
        }
       
        /// <summary>
        /// Opening a reminder first sets the tracked instance's IsShowReminder to false, which
        /// re-enters this callback and clears the field, and only then records d. In the reverse
        /// order the field would end up null while the new reminder is open. Any change to false
        /// clears the field.
        /// </summary>
        private static void OnShowReminderPopupChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            bool n = (bool)e.NewValue;
            bool o = (bool)e.OldValue;
            if (n == true)
            {
                if (_taskDetailView != null)
                {
                    _taskDetailView.IsShowReminder = false;
                }
                _taskDetailView = d as TaskDetailView;
            }
            else
            {
                _taskDetailView = null;
            }
        }

        public ICommand ReferenceCommand
        {
            get { return (ICommand)GetValue(ReferenceCommandProperty); }
            set { SetValue(ReferenceCommandProperty, value); }
        }

        public ICommand CovnertToPrjCommand
        {
            get { return (ICommand)GetValue(CovnertToPrjCommandProperty); }
            set { SetValue(CovnertToPrjCommandProperty, value); }
        }

        public ICommand SentToCommand
        {
            get { return (ICommand)GetValue(SentToCommandProperty); }
            set { SetValue(SentToCommandProperty, value); }
        }

        public ICommand EditCommand
        {
            get { return (ICommand)GetValue(EditCommandProperty); }
            set { SetValue(EditCommandProperty, value); }
        }
        public ICommand DeleteCommand
        {
            get { return (ICommand)GetValue(DeleteCommandProperty); }
            set { SetValue(DeleteCommandProperty, value); }
        }
        public ICommand CompleteCommand
        {
            get { return (ICommand)GetValue(CompleteCommandProperty); }
            set { SetValue(CompleteCommandProperty, value); }
        }
        public ICommand CreateSubtaskCommand
        {
            get { return (ICommand)GetValue(CreateSubtaskCommandProperty); }
            set { SetValue(CreateSubtaskCommandProperty, value); }
        }

        public ICommand GoToNextTaskCommand
        {
            get { return (ICommand)GetValue(GoToNextTaskCommandProperty); }
            set { SetValue(GoToNextTaskCommandProperty, value); }
        }

        public string SentUserName
        {
            get { return (string)GetValue(SentUserNameProperty); }
            set { SetValue(SentUserNameProperty, value); }
        }

        public bool IsCommentsVisible
        {
            get { return (bool)GetValue(IsCommentsVisibleProperty); }
            set { SetValue(IsCommentsVisibleProperty, value); }
        }

        public bool IsCommentsButtonVisible
        {
            get { return (bool)GetValue(IsCommentsButtonVisibleProperty); }
            set { SetValue(IsCommentsButtonVisibleProperty, value); }
        }

        public bool IsContactVisible
        {
            get { return (bool)GetValue(IsContactVisibleProperty); }
            set { SetValue(IsContactVisibleProperty, value); }
        }

        public ICommand BackToParentCommand
        {
            get { return (ICommand)GetValue(BackToParentCommandProperty); }
            set { SetValue(BackToParentCommandProperty, value); }
        }

        public ObservableCollection<string> TagList
        {
            get
            {
                return (ObservableCollection<string>)GetValue(TagListProperty);
            }
            set
            {
                SetValue(TagListProperty, value);
            }
        }


        /// <summary>
        /// Rebuilds the tag chips when TagList is replaced. The code relies on the wrap panel
        /// holding 17 fixed children, 11 before the chips and 6 after, so Count - 17 is the number
        /// of old chips, all removed from index 11. Example: 20 children give count 3, and three
        /// removals leave 17. Two new tags then go in at 17 - 6 = 11 and 18 - 6 = 12, keeping their
        /// order.
        /// </summary>
        private static void TagListChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TaskDetailView myControl = sender as TaskDetailView;
            // Nothing happens before the template parts exist, or when TagList is set to null; in
            // that case the existing chips stay in place.
            if (myControl.BaseWrapPanel != null && myControl.TxtSplitSpace != null && myControl.TagList != null)
            {
                // The split spacer is shown only when there is at least one tag.
                if ((myControl.TagList != null) && (myControl.TagList.Count != 0 )) myControl.TxtSplitSpace.Visibility = Visibility.Visible; else myControl.TxtSplitSpace.Visibility = Visibility.Collapsed;
                int count = myControl.BaseWrapPanel.Children.Count - 17;
                // The loop runs count times and i only counts, since each RemoveAt(11) shifts the
                // next chip into index 11. With fewer than 17 children, count is negative and
                // nothing is removed.
                for (int i = 11; i < count + 11; i++)
                {
                    myControl.BaseWrapPanel.Children.RemoveAt(11);
                }

                foreach (var tag in myControl.TagList)
                {
                    Border mBorder = myControl.CreateBorder(tag);
                    // Inserting six from the end puts each chip after the previous one and before
                    // the six trailing fixed children.
                    myControl.BaseWrapPanel.Children.Insert(myControl.BaseWrapPanel.Children.Count - 6, mBorder);
                }
            }
        }

        public static readonly DependencyProperty SelectedContactProperty;

        /// <summary>
        /// Registers SelectedContactProperty. The DefaultStyleKey override makes WPF apply the
        /// theme style keyed by TaskDetailView, whose template supplies the named parts looked up
        /// in OnApplyTemplate.
        /// </summary>
        static TaskDetailView()
        {
            SelectedContactProperty = DependencyProperty.Register("SelectedContact", typeof(object), typeof(TaskDetailView), new PropertyMetadata());
          
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TaskDetailView), new FrameworkPropertyMetadata(typeof(TaskDetailView)));

        }
        public object SelectedContact
        {
            get
            {
                return GetValue(SelectedContactProperty);
            }
            set
            {
                SetValue(SelectedContactProperty, value);
            }
        }
        /// <summary>
        /// Looks up each named part with GetTemplateChild and hooks its events. A part that is
        /// missing or of another type comes back null from the as cast, and its event wiring is
        /// skipped.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The contact list starts hidden each time the template is applied.
            IsContactVisible = false;

            // These handlers are static and act on the shared tracked instance, so the main window
            // closes whichever reminder is open when it loses activation or gets a left click.
            Window window = Application.Current.MainWindow;
            {
                window.Deactivated += window_Deactivated;
                window.MouseLeftButtonDown += window_MouseLeftButtonDown;
            }

            TextBlock txtAddComment = this.GetTemplateChild("PART_AddComment") as TextBlock;
            if (txtAddComment != null)
                txtAddComment.MouseLeftButtonDown += txtAddComment_MouseLeftButtonDown;

            btnSendTo = this.GetTemplateChild("PART_BtnSendTo") as ToggleButton;
            if (btnSendTo != null)
                btnSendTo.Click += btnSendTo_Click;

            Button btnEdit = this.GetTemplateChild("PART_BtnEdit") as Button;
            if (btnEdit != null)
                btnEdit.Click += btnEdit_Click;

            TextBox subtaskTb = this.GetTemplateChild("PART_SubTaskInfo") as TextBox;
            if (subtaskTb != null)
                subtaskTb.KeyDown += subtaskTb_KeyDown;

            // The contact list starts collapsed; later visibility changes drive
            // _contact_IsVisibleChanged.
            _contact = this.GetTemplateChild("PART_ContactControl") as ContactControl;
            if (_contact != null)
            {
                _contact.Visibility = Visibility.Collapsed;
                _contact.SelectionChanged += _contact_SelectionChanged;
                _contact.IsVisibleChanged += _contact_IsVisibleChanged;
            }

            // Comment box capture, size changes and becoming visible feed the scroll and focus
            // handlers below.
            _commentsControl = this.GetTemplateChild("PART_CommentsControl") as CommentsControl;
            if (_commentsControl != null)
            {
                _commentsControl.OnCommentBoxCaptured += _commentsControl_OnCommentBoxCaptured;
                _commentsControl.SizeChanged += _commentsControl_SizeChanged;
                _commentsControl.IsVisibleChanged += _commentsControl_IsVisibleChanged;
            }

            _scrollViewer = this.GetTemplateChild("PART_ScrollViewer") as ScrollViewer;

            btnShowReminder = this.GetTemplateChild("PART_OpenReminder") as Button;
            if (btnShowReminder != null)
            {
                btnShowReminder.Click += btnShowReminder_Click;
            }

            _reminderPopup = this.GetTemplateChild("PART_ReminderPopup") as Popup;
            if (_reminderPopup != null)
            {
                // Marks clicks inside the popup as handled so they stop routing upward and do not
                // reach the window's left-click handler, which would close the reminder.
                _reminderPopup.MouseLeftButtonDown += (sender, e) =>
                {
                    e.Handled = true;
                };
                // Positions the popup after it opens, once the content grid and the count text
                // blocks have measured widths. It reads txtReminderCount and
                // txtReminderCountSuffix, which are looked up further down; that only has to
                // happen before the first opening.
                _reminderPopup.Opened += (sender, args) =>
                {
                    Popup p = sender as Popup;
                    Grid gPopUpContent = p.Child as Grid;
                    UIElement obj = p.PlacementTarget;
                    p.VerticalOffset = 2.0;

                    double dgridWidth = gPopUpContent.ActualWidth;
                    // Example: a 200-wide grid with count text 20 and suffix 30 gives (200 - 20 -
                    // 30 - 5) / 2 = 72.5. The offset is then 72.5 - 200 + 10 = -117.5, which moves
                    // the popup left of its placement point.
                    double exactWidth = (dgridWidth - txtReminderCount.ActualWidth - txtReminderCountSuffix.ActualWidth - 5.0) / 2;
                    p.HorizontalOffset = exactWidth - dgridWidth + 10;
                };
            }

            txtReminderCount = this.GetTemplateChild("txtReminderCount") as TextBlock;
            txtReminderCountSuffix = this.GetTemplateChild("txtReminderCountSuffix") as TextBlock;

            Ralvinia.Resources.Controls.ImageButton btnBackToInbox = this.GetTemplateChild("PART_BtnBackToInbox") as ImageButton;
            if (btnBackToInbox != null)
                btnBackToInbox.Click += btnBackToInbox_Click;

            ImageButton btnCvtProject = this.GetTemplateChild("PART_BtnCvtProject") as ImageButton;
            if (btnCvtProject != null)
                btnCvtProject.Click += btnCvtPrj_Click;

            // The convert and send-to buttons are hidden only if IsBlockFunctionButton is already
            // true when the template is applied; later changes to the property are not handled
            // here.
            if (IsBlockFunctionButton)
            {
                btnCvtProject.Visibility = Visibility.Collapsed;
                btnSendTo.Visibility = Visibility.Collapsed;
            }



            // Holds the fixed top-row children that the tag chips are inserted among.
            BaseWrapPanel = this.GetTemplateChild("PART_TopInfoRegion") as WrapPanel;

            TxtSplitSpace = this.GetTemplateChild("PART_SplitSpace") as TextBlock;

            // Tags present before the template was applied are added here, since TagListChanged
            // skips them while BaseWrapPanel is null. A freshly applied template has no old chips
            // to remove.
            if (TagList != null && TagList.Count != 0)
            {
                if (BaseWrapPanel != null)
                {
                    if (TxtSplitSpace != null) TxtSplitSpace.Visibility = Visibility.Visible;
                    foreach (var tag in TagList)
                    {
                        Border brd = CreateBorder(tag);
                        BaseWrapPanel.Children.Insert(BaseWrapPanel.Children.Count - 6, brd);
                    }
                }
            }
        }

        /// <summary>
        /// Builds one tag chip: an 18-high border whose corner radius of 9 is half its height, so
        /// both ends are fully rounded. It holds the tag text in white semibold size-12 type, with
        /// 7 units of padding on each side and 8 units of spacing after the chip.
        /// </summary>
        public Border CreateBorder(string tag)
        {
            Border border = new Border();
            border.Background = bc.ConvertFrom("#A4B6C7") as System.Windows.Media.SolidColorBrush;
            border.BorderThickness = new Thickness(0);
            border.Margin = new Thickness(0, 0, 8, 0);
            border.CornerRadius = new CornerRadius(9);
            border.Height = 18;

            TextBlock tbMb = new TextBlock();
            tbMb.Text = tag;
            tbMb.Margin = new Thickness(7, 0, 7, 0);
            tbMb.VerticalAlignment = VerticalAlignment.Center;
            tbMb.HorizontalAlignment = HorizontalAlignment.Left;
            tbMb.FontSize = 12;
            tbMb.Foreground = bc.ConvertFrom("#FFFFFF") as System.Windows.Media.SolidColorBrush;
            tbMb.FontWeight = FontWeights.SemiBold;

            border.Child = tbMb;

            return border;
        }

        /// <summary>
        /// Closes comments and the contact list before running the convert command with a null
        /// parameter, then unchecks the send-to toggle. Setting IsChecked in code does not raise
        /// Click, so btnSendTo_Click does not run.
        /// </summary>
        private void btnCvtPrj_Click(object sender, RoutedEventArgs e)
        {
            IsCommentsVisible = false;
            _contact.Visibility = Visibility.Collapsed;
            if (CovnertToPrjCommand != null)
                CovnertToPrjCommand.Execute(null);
            if (btnSendTo.IsChecked == true)
            {
                btnSendTo.IsChecked = false;
            }
        }
        /// <summary>
        /// Runs BackToParentCommand with a null parameter when one is bound.
        /// </summary>
        private void btnBackToInbox_Click(object sender, RoutedEventArgs e)
        {
            if (BackToParentCommand != null)
                BackToParentCommand.Execute(null);
        }

        #region window消失关闭popup
        /// <summary>
        /// window消失关闭popup
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        static void window_Deactivated(object sender, EventArgs e)
        {
            // Closing goes through IsShowReminder, so the change callback also clears the tracked
            // instance.
            if (_taskDetailView == null)
                return;
            _taskDetailView.IsShowReminder = false;
        }

        static void window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            if (_taskDetailView == null)
                return;

            // Any left click in the main window closes the open reminder; clicks inside the popup
            // are marked handled earlier and stop before reaching here.
            _taskDetailView.IsShowReminder = false;

        }



        #endregion

        #region 打开提醒popup
        private void btnShowReminder_Click(object sender, RoutedEventArgs e)
        {
            // Setting true runs OnShowReminderPopupChanged, which first closes a reminder open in
            // another instance.
            IsShowReminder = true;

        }

        private void _contact_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // When the contact list appears, the viewer scrolls to its bottom.
            if ((bool)e.NewValue == true)
                _scrollViewer.ScrollToBottom();
            else
            {
                // When the list hides, the selection is cleared so picking the same contact raises
                // SelectionChanged again next time. The toggle is unchecked, and either the
                // comments area or its button comes back, depending on CommentsCount.
                _contact.SelectedIndex = -1;
                btnSendTo.IsChecked = false;

                // With no comments, IsCommentsVisible is left as it is and only the button is
                // shown.
                if (CommentsCount > 0)
                {
                    IsCommentsVisible = true;
                    IsCommentsButtonVisible = false;
                }
                else
                    IsCommentsButtonVisible = true;
            }
        }

        private void _commentsControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue == true)
            {
                // Gives the comment box focus each time the comments area becomes visible.
                _commentsControl.SetFocusPoint();
            }
        }

        private void _commentsControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the newest content in view as the comments area grows. The IsLoaded check
            // skips this during layout before the control is loaded.
            if (_scrollViewer != null && this.IsLoaded)
                _scrollViewer.ScrollToBottom();
        }
        #endregion

        #region 滚到评论或申请联系人到最后



        void _commentsControl_OnCommentBoxCaptured()
        {
            // Scrolls only when not already at the bottom.
            if (_scrollViewer != null && _scrollViewer.VerticalOffset != _scrollViewer.ScrollableHeight)
                _scrollViewer.ScrollToBottom();
        }
        #endregion

        #region 选择联系人

        void _contact_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            // A cleared selection (SelectedItem null, as after SelectedIndex = -1) leaves
            // SelectedContact at its last value.
            if (_contact != null && _contact.SelectedItem != null)
            {
                this.SelectedContact = _contact.SelectedItem;
            }
        }
        #endregion
        #region subtask内容框回车
        private void subtaskTb_KeyDown(object sender, KeyEventArgs e)
        {
            // Return with non-blank text runs CreateSubtaskCommand with that text and clears the
            // box. Blank or whitespace text is ignored and left in place, and the box is cleared
            // even when no command is bound.
            if (e.Key == Key.Return)
            {
                TextBox subtaskTb = sender as TextBox;
                if (subtaskTb != null)
                {
                    string text = subtaskTb.Text;
                    if (string.IsNullOrWhiteSpace(text))
                        return;
                    if (CreateSubtaskCommand != null)
                    {
                        CreateSubtaskCommand.Execute(text);
                    }
                    subtaskTb.Text = string.Empty;
                }
            }
        }
        #endregion
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
        }

        #region 将任务转至联系人

        private void btnSendTo_Click(object sender, RoutedEventArgs e)
        {

            if (btnSendTo != null)
            {
                // Checked shows the contact list and hides both comments and their button.
                // Unchecked hides the list and restores comments by CommentsCount, the same as
                // _contact_IsVisibleChanged, which also runs when the list was visible.
                if (btnSendTo.IsChecked == true)
                {
                    _contact.Visibility = Visibility.Visible;
                    IsCommentsVisible = false;
                    IsCommentsButtonVisible = false;
                }
                else
                {
                    _contact.Visibility = Visibility.Collapsed;

                    if (CommentsCount > 0)
                    {
                        IsCommentsVisible = true;
                        IsCommentsButtonVisible = false;
                    }
                    else
                        IsCommentsButtonVisible = true;
                }
            }
        }
        #endregion

        private void txtAddComment_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Opening comments closes the contact list and unchecks the send-to toggle, so the two
            // areas are not shown together.
            IsCommentsVisible = true;
            IsCommentsButtonVisible = false;
            _contact.Visibility = Visibility.Collapsed;
            if (btnSendTo.IsChecked == true)
            {
                btnSendTo.IsChecked = false;
            }
        }
    }
}
