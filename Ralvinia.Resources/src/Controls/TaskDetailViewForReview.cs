/*
 * Shows one task's details for review as a templated ItemsControl, passing button clicks, Enter in
 * the subtask box and tag changes on to bound ICommand and dependency properties. OnApplyTemplate
 * finds each named template part, wires its events and adds the first tag chips. After that, the
 * send toggle, contact picker and add-comment handlers switch the view between the contact picker,
 * the comments list and the comments button. A static field remembers the single instance whose
 * reminder popup is open, so opening one closes any other, and deactivating or clicking the main
 * window closes it. Several handlers use the contact control and send toggle without null checks,
 * so the template needs those parts.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Ralvinia.Resources.Controls
{
    [TemplatePart(Name = "PART_TaskDetailViewForReview", Type = typeof(UIElement))]
    public class TaskDetailViewForReview : ItemsControl
    {
        /// <summary>
        /// Contact picker from the template; it starts collapsed, btnSendTo_Click makes it visible
        /// when the toggle is checked, and its non-null selection feeds SelectedContact.
        /// </summary>
        private ContactControl _contact;
        /// <summary>
        /// Checked means the contact picker is shown and unchecked means the comments area is
        /// shown; other handlers uncheck it in code, which raises no Click.
        /// </summary>
        private ToggleButton btnSendTo;
        private Button btnShowReminder;
        /// <summary>
        /// Scrolled to the bottom when the contact picker appears, when the comments control
        /// changes size, or when the comment box raises OnCommentBoxCaptured.
        /// </summary>
        private ScrollViewer _scrollViewer;
        private CommentsControl _commentsControl;
        private Popup _reminderPopup;
        /// <summary>
        /// Both count text blocks are measured in the popup's Opened handler, so the template must
        /// contain them before the popup first opens.
        /// </summary>
        private TextBlock txtReminderCount;
        private TextBlock txtReminderCountSuffix;

        /// <summary>
        /// Tag chips are inserted into its Children by position, each before the last six children,
        /// so the count and order of its other children matter to TagListChanged.
        /// </summary>
        public WrapPanel BaseWrapPanel;

        /// <summary>
        /// Visible while TagList holds at least one tag, collapsed otherwise.
        /// </summary>
        public TextBlock TxtSplitSpace;

        /// <summary>
        /// Changes run OnShowReminderPopupChanged, which keeps at most one instance with this set
        /// to true.
        /// </summary>
        public static readonly DependencyProperty IsShowReminderProperty =
            DependencyProperty.Register("IsShowReminder", typeof(bool), typeof(TaskDetailViewForReview),new UIPropertyMetadata(false, OnShowReminderPopupChanged));

        /// <summary>
        /// Read when the contact picker is hidden: above zero restores the comments list, zero or
        /// less shows the comments button instead.
        /// </summary>
        public static readonly DependencyProperty CommentsCountProperty =
            DependencyProperty.Register("CommentsCount", typeof(int), typeof(TaskDetailViewForReview),new UIPropertyMetadata(null));

        public static readonly DependencyProperty EndAtStringProperty =
            DependencyProperty.Register("EndAtString", typeof(string), typeof(TaskDetailViewForReview), null);

        public static readonly DependencyProperty TaskPriorityProperty =
            DependencyProperty.Register("TaskPriority", typeof(int), typeof(TaskDetailViewForReview), new UIPropertyMetadata(null));

        public static readonly DependencyProperty TaskDescriptionProperty =
            DependencyProperty.Register("TaskDescription", typeof(string), typeof(TaskDetailViewForReview), new UIPropertyMetadata(null));

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(TaskDetailViewForReview), null);

        public static readonly DependencyProperty IsSentTaskProperty =
            DependencyProperty.Register("IsSentTask", typeof(bool), typeof(TaskDetailViewForReview), new UIPropertyMetadata(null));

        /// <summary>
        /// Points the default style key at this type so WPF takes its template from the theme style
        /// for this type.
        /// </summary>
        static TaskDetailViewForReview()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(TaskDetailViewForReview), new FrameworkPropertyMetadata(typeof(TaskDetailViewForReview)));
        }

        #region Property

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
            get { return (string)(GetValue(TaskDescriptionProperty)); }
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

        /// <summary>
        /// Instance whose reminder popup is open, or null; it is static so the static main-window
        /// handlers can close it whichever instance subscribed them.
        /// </summary>
        private static TaskDetailViewForReview _taskDetailView;

        /// <summary>
        /// When an instance turns IsShowReminder on, the instance already open is switched off
        /// first; that nested change re-enters this method with false and nulls the field, so the
        /// assignment must come after it. Example: A is open and B's button is clicked, B goes
        /// true, A is set false, the re-entry clears the field, then the field becomes B. Setting
        /// true again on the open instance does not call this, because an unchanged value raises no
        /// callback.
        /// </summary>
        private static void OnShowReminderPopupChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var newValue = (bool)e.NewValue;
            var oldValue = (bool)e.OldValue;
            if (newValue)
            {
                if (_taskDetailView != null)
                {
                    _taskDetailView.IsShowReminder = false;
                }

                _taskDetailView = d as TaskDetailViewForReview;
                return;
            }

            // Only the tracked instance can be true, so a change to false always comes from the
            // one being closed.
            _taskDetailView = null;
        }

        public static readonly DependencyProperty CompleteAtValueProperty =
            DependencyProperty.Register("CompleteAtValue", typeof(long), typeof(TaskDetailViewForReview), null);

        public static readonly DependencyProperty DelayToTomorrowCommandProperty =
            DependencyProperty.Register("DelayToTomorrowCommand", typeof(ICommand), typeof(TaskDetailViewForReview), null);

        public static readonly DependencyProperty BackToParentCommandProperty =
            DependencyProperty.Register("BackToParentCommand", typeof(ICommand), typeof(TaskDetailViewForReview), null);

        public static readonly DependencyProperty IsContactVisibleProperty =
            DependencyProperty.Register("IsContactVisible", typeof(bool), typeof(TaskDetailViewForReview), null);

        public static readonly DependencyProperty IsCommentsButtonVisibleProperty =
            DependencyProperty.Register("IsCommentsButtonVisible", typeof(bool), typeof(TaskDetailViewForReview), null);

        public static readonly DependencyProperty IsCommentsVisibleProperty =
            DependencyProperty.Register("IsCommentsVisible", typeof(bool), typeof(TaskDetailViewForReview), null);

        public static readonly DependencyProperty GoToNextTaskCommandProperty =
            DependencyProperty.Register("GoToNextTaskCommand", typeof(ICommand), typeof(TaskDetailViewForReview), null);

        public static readonly DependencyProperty CompleteCommandProperty =
            DependencyProperty.Register("CompleteCommand", typeof(ICommand), typeof(TaskDetailViewForReview), new UIPropertyMetadata(null));

        public static readonly DependencyProperty DeleteCommandProperty =
            DependencyProperty.Register("DeleteCommand", typeof(ICommand), typeof(TaskDetailViewForReview), new UIPropertyMetadata(null));

        public static readonly DependencyProperty EditCommandProperty =
            DependencyProperty.Register("EditCommand", typeof(ICommand), typeof(TaskDetailViewForReview), new UIPropertyMetadata(null));

        public static readonly DependencyProperty SentToCommandProperty =
            DependencyProperty.Register("SentToCommand", typeof(ICommand), typeof(TaskDetailViewForReview), new UIPropertyMetadata(null));

        /// <summary>
        /// Executed with a null parameter by btnCvtPrj_Click after the comments area and contact
        /// picker are hidden.
        /// </summary>
        public static readonly DependencyProperty CovnertToPrjCommandProperty =
            DependencyProperty.Register("CovnertToPrjCommand", typeof(ICommand), typeof(TaskDetailViewForReview), new UIPropertyMetadata(null));

        public static readonly DependencyProperty ReferenceCommandProperty =
            DependencyProperty.Register("ReferenceCommand", typeof(ICommand), typeof(TaskDetailViewForReview), new UIPropertyMetadata(null));

        /// <summary>
        /// Receives the subtask box's text as its parameter when Enter is pressed on non-blank
        /// text.
        /// </summary>
        public static readonly DependencyProperty CreateSubtaskCommandProperty =
            DependencyProperty.Register("CreateSubtaskCommand", typeof(ICommand), typeof(TaskDetailViewForReview), null);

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

        public ICommand DelayToTomorrowCommand
        {
            get { return (ICommand)GetValue(DelayToTomorrowCommandProperty); }
            set { SetValue(DelayToTomorrowCommandProperty, value); }
        }

        public long CompleteAtValue
        {
            get { return (long)GetValue(CompleteAtValueProperty); }
            set { SetValue(CompleteAtValueProperty, value); }
        }

        /// <summary>
        /// Holds the last non-null item picked in the contact control; clearing the selection
        /// leaves it unchanged.
        /// </summary>
        public static readonly DependencyProperty SelectedContactProperty =
           DependencyProperty.Register("SelectedContact", typeof(object), typeof(TaskDetailViewForReview), null);
        public object SelectedContact
        {
            get { return (object)GetValue(SelectedContactProperty); }
            set { SetValue(SelectedContactProperty, value); }
        }

        #endregion
        /// <summary>
        /// Runs each time the template is applied. A part that is missing is skipped here, but
        /// later handlers may still need it.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            IsContactVisible = false;

            // Both handlers are static and act on whichever instance has its reminder open.
            // Deactivating the app or an unhandled left click anywhere in the window therefore
            // closes the popup.
            var mainWindow = Application.Current.MainWindow;
            mainWindow.Deactivated += window_Deactivated;
            mainWindow.MouseLeftButtonDown += window_MouseLeftButtonDown;

            var txtAddComment = GetTemplateChild("PART_AddComment") as TextBlock;
            if (txtAddComment != null)
                txtAddComment.MouseLeftButtonDown += txtAddComment_MouseLeftButtonDown;

            btnSendTo = GetTemplateChild("PART_BtnSendTo") as ToggleButton;

            if (btnSendTo != null)
                btnSendTo.Click += btnSendTo_Click;

            var btnEdit = GetTemplateChild("PART_BtnEdit") as Button;
            if (btnEdit != null)
                btnEdit.Click += btnEdit_Click;

            var tb = GetTemplateChild("PART_SubTaskInfo") as TextBox;
            if (tb != null)
                tb.KeyDown += subtaskTb_KeyDown;

            _contact = GetTemplateChild("PART_ContactControl") as ContactControl;
            if (_contact != null)
            {
                // The picker starts collapsed; the send toggle shows it.
                _contact.Visibility = System.Windows.Visibility.Collapsed;
                _contact.SelectionChanged += _contact_SelectionChanged;
                _contact.IsVisibleChanged += _contact_IsVisibleChanged;
            }

            _commentsControl = GetTemplateChild("PART_CommentsControl") as CommentsControl;
            if (_commentsControl != null)
            {
                _commentsControl.OnCommentBoxCaptured += _commentsControl_OnCommentBoxCaptured;
                _commentsControl.SizeChanged += _commentsControl_SizeChanged;
                _commentsControl.IsVisibleChanged += _commentsControl_IsVisibleChanged;
            }

            _scrollViewer = GetTemplateChild("PART_ScrollViewer") as ScrollViewer;

            btnShowReminder = GetTemplateChild("PART_OpenReminder") as Button;
            if (btnShowReminder != null)
            {
                btnShowReminder.Click += btnShowReminder_Click;
            }

            _reminderPopup = GetTemplateChild("PART_ReminderPopup") as Popup;
            if (_reminderPopup != null)
            {
                // Marking clicks inside the popup handled keeps them from reaching
                // window_MouseLeftButtonDown, which would otherwise close the popup at once.
                _reminderPopup.MouseLeftButtonDown += (sender, e) =>
                {
                    e.Handled = true;
                };

                // Places the popup 2 pixels down and shifts it left by the measured widths; the
                // child must be a Grid. Example: content 200, count 20 and suffix 30 give
                // (200-20-30-5)/2 = 72.5, so the offset is 72.5-200+10 = -117.5.
                _reminderPopup.Opened += (sender, args) =>
                {
                    var popup = sender as Popup;
                    var content = popup.Child as Grid;
                    var target = popup.PlacementTarget;

                    popup.VerticalOffset = 2;

                    var contentWidth = content.ActualWidth;
                    var offsetValue = (contentWidth - txtReminderCount.ActualWidth - txtReminderCountSuffix.ActualWidth - 5) / 2;
                    popup.HorizontalOffset = offsetValue - contentWidth + 10;//偏移到左边
                };
            }
            // These are looked up after the Opened handler is attached; that order works because
            // the handler reads the fields only when the popup opens.
            txtReminderCount = GetTemplateChild("txtReminderCount") as TextBlock;
            txtReminderCountSuffix = GetTemplateChild("txtReminderCountSuffix") as TextBlock;

            var btnBack = GetTemplateChild("PART_BtnBackToMainView") as ImageButton;
            if (btnBack != null) btnBack.Click += btnBackToInbox_Click;

            var btnCvtProject = GetTemplateChild("PART_BtnCvtProject") as ImageButton;
            if (btnCvtProject != null) btnCvtProject.Click += btnCvtPrj_Click;

            var btnTomorrow = GetTemplateChild("PART_BtnTomorrow") as ImageButton;
            if (btnTomorrow != null) btnTomorrow.Click += btnTomorrow_Click;

            BaseWrapPanel = GetTemplateChild("PART_TopInfoRegion") as WrapPanel;
           
            TxtSplitSpace = GetTemplateChild("PART_SplitSpace") as TextBlock;
            // Adds chips for a TagList that was set before the template existed. TagListChanged
            // skipped that work because BaseWrapPanel was still null then.
            if (TagList != null && TagList.Count != 0)
            {
                if (BaseWrapPanel != null)
                {
                    if(TxtSplitSpace != null)
                        TxtSplitSpace.Visibility = System.Windows.Visibility.Visible;

                    foreach (var tag in TagList)
                    {
                        var tagContent = CreateBorder(tag);

                        // Count - 6 is read again for each tag, so each chip lands after the
                        // previous one and six existing children stay after all chips. Example:
                        // with 20 children and tags a, b, a goes in at 14 and then b at 15.
                        BaseWrapPanel.Children.Insert(BaseWrapPanel.Children.Count - 6, tagContent);
                    }
                }
            }
        }

        #region Tag
        /// <summary>
        /// Only assigning a new collection runs TagListChanged; adding to or removing from the same
        /// ObservableCollection does not, since no CollectionChanged handler is attached.
        /// </summary>
        public static readonly DependencyProperty TagListProperty =
            DependencyProperty.Register("TagList", typeof(ObservableCollection<string>), typeof(TaskDetailViewForReview), new PropertyMetadata(new PropertyChangedCallback(TagListChanged)));

        public ObservableCollection<string> TagList
        {
            get { return (ObservableCollection<string>)GetValue(TagListProperty); }
            set { SetValue(TagListProperty, value); }
        }
        /// <summary>
        /// Rebuilds the chips by removing children from index 11 until 17 remain, then inserting
        /// one chip per tag before the last six. Example: 19 children give removeSum 2, so index 11
        /// is removed twice. With 17 or fewer children, removeSum is zero or negative and nothing
        /// is removed. A null TagList, or parts not yet found, skips the whole rebuild.
        /// </summary>
        private static void TagListChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var t = sender as TaskDetailViewForReview;

            if (t.BaseWrapPanel != null && t.TxtSplitSpace != null&& t.TagList != null)
            {
                if(t.TagList != null && t.TagList.Count != 0)
                   t.TxtSplitSpace.Visibility=System.Windows.Visibility.Visible;
                else
                   t.TxtSplitSpace.Visibility = System.Windows.Visibility.Collapsed;

                int removeSum = t.BaseWrapPanel.Children.Count - 17;
                for (var i = 11; i < removeSum + 11; i++)
                {
                    // Always removes index 11 because each removal shifts the later children down;
                    // the loop bounds only count removals.
                    t.BaseWrapPanel.Children.RemoveAt(11);
                }

                foreach (var tag in t.TagList)
                {
                    var tagContent = t.CreateBorder(tag);

                    t.BaseWrapPanel.Children.Insert(t.BaseWrapPanel.Children.Count - 6, tagContent);
                }
            }
        }
        /// <summary>
        /// One converter shared by every chip this instance builds.
        /// </summary>
        BrushConverter bc = new BrushConverter();
        /// <summary>
        /// Returns a new chip on each call: an 18-high Border whose corner radius 9 is half its
        /// height, giving fully rounded ends, holding a semibold size-12 label with the tag text.
        /// The caller places it in BaseWrapPanel.
        /// </summary>
        public Border CreateBorder(string tag)
        {
            var border = new Border()
            {
                Background = (System.Windows.Media.Brush)bc.ConvertFrom("#A4B6C7"),
                BorderThickness = new Thickness(0),
                Margin = new Thickness(0, 0, 8, 0),
                CornerRadius = new CornerRadius(9),
                Height = 18,
            };

            var tb = new TextBlock()
            {
                Text = tag,
                Margin = new Thickness(7, 0, 7, 0),
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Left,
                FontSize = 12,
                Foreground = (System.Windows.Media.Brush)bc.ConvertFrom("#FFFFFF"),
                FontWeight = FontWeights.SemiBold
            };
            border.Child = tb;

            return border;
        }
        #endregion

        /// <summary>
        /// Executes with a null parameter and does not check CanExecute first.
        /// </summary>
        void btnTomorrow_Click(object sender, RoutedEventArgs e)
        {
            if (DelayToTomorrowCommand != null)
                DelayToTomorrowCommand.Execute(null);
        }

        /// <summary>
        /// Hides the comments area and contact picker, runs the command, then unchecks the send
        /// toggle. Setting IsChecked in code raises no Click, so btnSendTo_Click's restore logic
        /// does not run here.
        /// </summary>
        void btnCvtPrj_Click(object sender, RoutedEventArgs e)
        {
            IsCommentsVisible = false;
            _contact.Visibility = System.Windows.Visibility.Collapsed;
            if (CovnertToPrjCommand != null) CovnertToPrjCommand.Execute(null);
            if (btnSendTo.IsChecked == true) //发送按钮处于活动状态 
            {
                btnSendTo.IsChecked = false;
            }
        }

        void btnBackToInbox_Click(object sender, RoutedEventArgs e)
        {
            if (BackToParentCommand != null)
                BackToParentCommand.Execute(null);
        }

        /// <summary>
        /// Closes the tracked reminder when the main window loses activation; does nothing when no
        /// popup is open.
        /// </summary>
        static void window_Deactivated(object sender, EventArgs e)
        {
            if (_taskDetailView == null)
            {
                return;
            }

            _taskDetailView.IsShowReminder = false;
        }

        /// <summary>
        /// Any left click in the main window that no element on its route marked handled closes the
        /// tracked reminder.
        /// </summary>
        static void window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_taskDetailView == null)
            {
                return;
            }

            _taskDetailView.IsShowReminder = false;
        }

        /// <summary>
        /// Button marks its own mouse-down handled, so the window click handler does not close the
        /// popup this opens. Opening also closes another instance's reminder through
        /// OnShowReminderPopupChanged.
        /// </summary>
        void btnShowReminder_Click(object sender, RoutedEventArgs e)
        {
            IsShowReminder = true;
        }

        /// <summary>
        /// Showing the picker scrolls to the bottom. Hiding it clears the selection, unchecks the
        /// send toggle and restores the comments area. Example: CommentsCount 3 shows the comments
        /// list and hides the button, while 0 shows the button and leaves IsCommentsVisible as it
        /// was.
        /// </summary>
        void _contact_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
                _scrollViewer.ScrollToBottom();
            else
            {
                // Setting -1 raises SelectionChanged with no item, which _contact_SelectionChanged
                // ignores, so SelectedContact keeps the last pick.
                _contact.SelectedIndex = -1;
                btnSendTo.IsChecked = false;
                if (CommentsCount > 0)
                {
                    IsCommentsVisible = true;//contact 不可见的时候，恢复评论可见状态
                    IsCommentsButtonVisible = false;
                }
                else
                    IsCommentsButtonVisible = true;
            }
        }

        void _commentsControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                _commentsControl.SetFocusPoint();
            }

        }

        /// <summary>
        /// Any size change of the comments control, growing or shrinking, scrolls to the bottom
        /// once the control is loaded.
        /// </summary>
        void _commentsControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_scrollViewer != null && IsLoaded)
                _scrollViewer.ScrollToBottom();

        }

        void _commentsControl_OnCommentBoxCaptured()
        {
            // Skips the call when already at the bottom, where VerticalOffset equals
            // ScrollableHeight.
            if (_scrollViewer != null && _scrollViewer.VerticalOffset != _scrollViewer.ScrollableHeight)
                _scrollViewer.ScrollToBottom();
        }

        void _contact_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Null selections, such as the reset to -1 when the picker hides, are ignored.
            if (_contact != null && _contact.SelectedItem != null)
            {
                SelectedContact = _contact.SelectedItem;
            }
        }

        /// <summary>
        /// On Enter with non-blank text, passes the text untrimmed to CreateSubtaskCommand and then
        /// clears the box, even when no command is bound. Whitespace-only text is left in place,
        /// and the key event is not marked handled.
        /// </summary>
        void subtaskTb_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                var tb = sender as TextBox;
                if (tb != null)
                {
                    string subTaskTitle = tb.Text;
                    if (string.IsNullOrWhiteSpace(subTaskTitle))
                        return;

                    if (CreateSubtaskCommand != null)
                    {
                        CreateSubtaskCommand.Execute(subTaskTitle);
                    }

                    tb.Text = string.Empty;
                }
            }
        }

        void btnEdit_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Click fires after ToggleButton has already flipped IsChecked, so checked means the
        /// picker was just opened and the comments list and button are hidden. Unchecked hides the
        /// picker and restores the comments area by CommentsCount.
        /// </summary>
        void btnSendTo_Click(object sender, RoutedEventArgs e)
        {
            if (btnSendTo != null)
            {
                if (btnSendTo.IsChecked == true) //发送按钮处于活动状态 
                {
                    _contact.Visibility = System.Windows.Visibility.Visible;
                    IsCommentsVisible = false;
                    IsCommentsButtonVisible = false;
                }
                else
                {
                    _contact.Visibility = System.Windows.Visibility.Collapsed;
                    if (CommentsCount > 0)
                    {
                        IsCommentsVisible = true;//contact 不可见的时候，恢复评论可见状态
                        IsCommentsButtonVisible = false;
                    }
                    else
                        IsCommentsButtonVisible = true;

                }
            }

        }

        /// <summary>
        /// Shows the comments list, hides the comments button and contact picker, and unchecks the
        /// send toggle if it is checked; needs the contact control and send toggle parts.
        /// </summary>
        void txtAddComment_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            IsCommentsVisible = true;
            IsCommentsButtonVisible = false;
            _contact.Visibility = System.Windows.Visibility.Collapsed;
            if (btnSendTo.IsChecked == true) //发送按钮处于活动状态 
            {
                btnSendTo.IsChecked = false;
            }
        }



    }
}
