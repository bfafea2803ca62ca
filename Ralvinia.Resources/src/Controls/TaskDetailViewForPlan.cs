/*
 * Shows one task's details in a templated ItemsControl and hands user actions to ICommand
 * properties that the host binds, such as converting the task, going back or adding subtasks.
 * OnApplyTemplate looks up named template parts, wires their events and seeds tag chips into a
 * WrapPanel. Later TagList changes rebuild those chips in place. The send-to toggle with its
 * contact list and the comments area take turns: showing one hides the other, and hiding the
 * contact list restores comments according to CommentsCount. A static field tracks the single
 * instance whose reminder popup is open, so opening one closes any other, and deactivating or
 * clicking the main window closes it.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Ralvinia.Resources.Controls
{
    [TemplatePart(Name = "PART_TaskDetailViewForPlan", Type = typeof(UIElement))]
    public class TaskDetailViewForPlan : ItemsControl
    {
        /// <summary>
        /// Contact picker shown while the send-to toggle is checked. Its selected item is copied
        /// into SelectedContact.
        /// </summary>
        ContactControl _contact;
        private ToggleButton btnSendTo;
        private Button btnShowReminder;
        ScrollViewer _scrollViewer;
        CommentsControl _commentsControl;
        Popup _reminderPopup;
        private TextBlock txtReminderCount;
        private TextBlock txtReminderCountSuffix;
        /// <summary>
        /// Template WrapPanel holding 17 fixed children, with tag chips placed after the first 11
        /// and before the last 6. TagListChanged depends on that layout.
        /// </summary>
        public WrapPanel BaseWrapPanel;
        /// <summary>
        /// Separator that is visible only while TagList has at least one entry.
        /// </summary>
        public TextBlock TxtSplitSpace;
        public string Title
        {
            get
            {
                return (string)GetValue(TitleProperty);
            }
            set
            {
                SetValue(TitleProperty, value);
            }
        }

        public bool IsSentTask
        {
            get
            {
                return (bool)GetValue(IsSentTaskProperty);
            }
            set
            {
                SetValue(IsSentTaskProperty, value);
            }
        }
        public string TaskDescription
        {
            get
            {
                return (string)GetValue(TaskDescriptionProperty);
            }
            set
            {
                SetValue(TaskDescriptionProperty, value);
            }
        }

        public int TaskPriority
        {
            get
            {
                return (int)GetValue(TaskPriorityProperty);
            }
            set
            {
                SetValue(TaskPriorityProperty, value);
            }
        }
        public string EndAtString
        {
            get
            {
                return (string)GetValue(EndAtStringProperty);
            }
            set
            {
                SetValue(EndAtStringProperty, value);
            }
        }

        public int CommentsCount
        {
            get
            {
                return (int)GetValue(CommentsCountProperty);
            }
            set
            {
                SetValue(CommentsCountProperty, value);
            }
        }

        public bool IsShowReminder
        {
            get
            {
                return (bool)GetValue(IsShowReminderProperty);
            }
            set
            {
                SetValue(IsShowReminderProperty, value);
            }
        }

        /// <summary>
        /// Every change runs OnShowReminderPopupChanged, which keeps the static _taskDetailView in
        /// step with this value.
        /// </summary>
        public static readonly DependencyProperty IsShowReminderProperty =
         DependencyProperty.Register("IsShowReminder", typeof(bool), typeof(TaskDetailViewForPlan), 
         new UIPropertyMetadata(false, OnShowReminderPopupChanged));

        /// <summary>
        /// When CommentsCount is above zero, hiding the contact list opens the comments panel. At
        /// zero, only the add-comment button comes back.
        /// </summary>
        public static readonly DependencyProperty CommentsCountProperty =
        DependencyProperty.Register("CommentsCount", typeof(int), typeof(TaskDetailViewForPlan));

        public static readonly DependencyProperty EndAtStringProperty =
         DependencyProperty.Register("EndAtString", typeof(string), typeof(TaskDetailViewForPlan),new PropertyMetadata(null));

        public static readonly DependencyProperty TaskPriorityProperty =
            DependencyProperty.Register("TaskPriority", typeof(int), typeof(TaskDetailViewForPlan));

        public static readonly DependencyProperty TaskDescriptionProperty =
           DependencyProperty.Register("TaskDescription", typeof(string), typeof(TaskDetailViewForPlan));

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(TaskDetailViewForPlan), new PropertyMetadata(null));

        public static readonly DependencyProperty IsSentTaskProperty =
            DependencyProperty.Register("IsSentTask", typeof(bool), typeof(TaskDetailViewForPlan));

        /// <summary>
        /// The instance whose reminder popup is open, or null. It is shared by all instances, so
        /// the static window handlers know which one to close.
        /// </summary>
        private static TaskDetailViewForPlan _taskDetailView = null;

        #region DependencyProperty
        /// <summary>
        /// Run with a null parameter by the back button. Nothing happens while it is unset.
        /// </summary>
        public static readonly DependencyProperty BackToParentCommandProperty = DependencyProperty.Register("BackToParentCommand", typeof(System.Windows.Input.ICommand), typeof(TaskDetailViewForPlan),new PropertyMetadata(null));

        public static readonly DependencyProperty IsContactVisibleProperty =
          DependencyProperty.Register("IsContactVisible", typeof(bool), typeof(TaskDetailViewForPlan), new PropertyMetadata(null));

        public static readonly DependencyProperty IsCommentsButtonVisibleProperty =
         DependencyProperty.Register("IsCommentsButtonVisible", typeof(bool), typeof(TaskDetailViewForPlan), new PropertyMetadata(null));

        public static readonly DependencyProperty IsCommentsVisibleProperty =
         DependencyProperty.Register("IsCommentsVisible", typeof(bool), typeof(TaskDetailViewForPlan), new PropertyMetadata(null));


        public static readonly DependencyProperty GoToNextTaskCommandProperty = DependencyProperty.Register("GoToNextTaskCommand", typeof(System.Windows.Input.ICommand), typeof(TaskDetailViewForPlan),new PropertyMetadata(null));

        public static readonly DependencyProperty CompleteCommandProperty = DependencyProperty.Register("CompleteCommand", typeof(System.Windows.Input.ICommand), typeof(TaskDetailViewForPlan));

        public static readonly DependencyProperty DeleteCommandProperty = DependencyProperty.Register("DeleteCommand", typeof(System.Windows.Input.ICommand), typeof(TaskDetailViewForPlan));

        public static readonly DependencyProperty EditCommandProperty = DependencyProperty.Register("EditCommand", typeof(System.Windows.Input.ICommand), typeof(TaskDetailViewForPlan));

        public static readonly DependencyProperty SentToCommandProperty = DependencyProperty.Register("SentToCommand", typeof(System.Windows.Input.ICommand), typeof(TaskDetailViewForPlan));

        /// <summary>
        /// Run with a null parameter by the convert button after comments and contacts are hidden.
        /// </summary>
        public static readonly DependencyProperty CovnertToPrjCommandProperty = DependencyProperty.Register("CovnertToPrjCommand", typeof(System.Windows.Input.ICommand), typeof(TaskDetailViewForPlan));

        public static readonly DependencyProperty ReferenceCommandProperty = DependencyProperty.Register("ReferenceCommand", typeof(System.Windows.Input.ICommand), typeof(TaskDetailViewForPlan));
        
        /// <summary>
        /// Receives the non-blank subtask title typed into PART_SubTaskInfo.
        /// </summary>
        public static readonly DependencyProperty CreateSubtaskCommandProperty = DependencyProperty.Register("CreateSubtaskCommand", typeof(System.Windows.Input.ICommand), typeof(TaskDetailViewForPlan), new PropertyMetadata(null));

        /// <summary>
        /// Holds the last contact picked in the contact list. Clearing the list's selection leaves
        /// it unchanged.
        /// </summary>
        public static readonly DependencyProperty SelectedContactProperty =
         DependencyProperty.Register("SelectedContact", typeof(object), typeof(TaskDetailViewForPlan), new PropertyMetadata(null));


        public System.Windows.Input.ICommand ReferenceCommand
        {
            set
            {
                SetValue(ReferenceCommandProperty, value);
            }
            get
            {
                return (System.Windows.Input.ICommand)GetValue(ReferenceCommandProperty);
            }
        }

        public System.Windows.Input.ICommand CovnertToPrjCommand
        {
            set
            {
                SetValue(CovnertToPrjCommandProperty, value);
            }
            get
            {
                return (System.Windows.Input.ICommand)GetValue(CovnertToPrjCommandProperty);
            }
        }

        public System.Windows.Input.ICommand SentToCommand
        {
            set
            {
                SetValue(SentToCommandProperty, value);
            }
            get
            {
                return (System.Windows.Input.ICommand)GetValue(SentToCommandProperty);
            }
        }

        public System.Windows.Input.ICommand EditCommand
        {
            set
            {
                SetValue(EditCommandProperty, value);
            }
            get
            {
                return (System.Windows.Input.ICommand)GetValue(EditCommandProperty);
            }
        }

        public System.Windows.Input.ICommand DeleteCommand
        {
            set
            {
                SetValue(DeleteCommandProperty, value);
            }
            get
            {
                return (System.Windows.Input.ICommand)GetValue(DeleteCommandProperty);
            }
        }

        public System.Windows.Input.ICommand CompleteCommand
        {
            set
            {
                SetValue(CompleteCommandProperty, value);
            }
            get
            {
                return (System.Windows.Input.ICommand)GetValue(CompleteCommandProperty);
            }
        }

        public System.Windows.Input.ICommand CreateSubtaskCommand
        {
            set
            {
                SetValue(CreateSubtaskCommandProperty, value);
            }
            get
            {
                return (System.Windows.Input.ICommand)GetValue(CreateSubtaskCommandProperty);
            }
        }

        public System.Windows.Input.ICommand GoToNextTaskCommand
        {
            set
            {
                SetValue(GoToNextTaskCommandProperty, value);
            }
            get
            {
                return (System.Windows.Input.ICommand)GetValue(GoToNextTaskCommandProperty);
            }
        }

        public bool IsCommentsVisible
        {
            get
            {
                return (bool)GetValue(IsCommentsVisibleProperty);
            }
            set
            {
                SetValue(IsCommentsVisibleProperty, value);
            }
        }

        public bool IsCommentsButtonVisible
        {
            get
            {
                return (bool)GetValue(IsCommentsButtonVisibleProperty);
            }
            set
            {
                SetValue(IsCommentsButtonVisibleProperty, value);
            }
        }

        public bool IsContactVisible
        {
            get
            {
                return (bool)GetValue(IsContactVisibleProperty);
            }
            set
            {
                SetValue(IsContactVisibleProperty, value);
            }
        }

        public System.Windows.Input.ICommand BackToParentCommand
        {
            set
            {
                SetValue(BackToParentCommandProperty, value);
            }
            get
            {
                return (System.Windows.Input.ICommand)GetValue(BackToParentCommandProperty);
            }
        }

        public object SelectedContact
        {
            get { return GetValue(SelectedContactProperty); }
            set { SetValue(SelectedContactProperty, value); }
        }

        #endregion

        /// <summary>
        /// Points the default style key at this type, so the theme style keyed by
        /// TaskDetailViewForPlan supplies the template.
        /// </summary>
        static TaskDetailViewForPlan()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TaskDetailViewForPlan), new FrameworkPropertyMetadata(typeof(TaskDetailViewForPlan)));
        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            IsContactVisible = false;
            // Application.Current.MainWindow must exist when the template is applied, because it
            // is used without a check. Its events are hooked again on each template application.
            Window mainWindow = Application.Current.MainWindow;
            mainWindow.Deactivated += new EventHandler(window_Deactivated);
            mainWindow.MouseLeftButtonDown += new MouseButtonEventHandler(window_MouseLeftButtonDown);

            var txtAddComment = GetTemplateChild("PART_AddComment") as TextBlock;
            if (txtAddComment != null) txtAddComment.MouseLeftButtonDown += new MouseButtonEventHandler(txtAddComment_MouseLeftButtonDown);

            btnSendTo = GetTemplateChild("PART_BtnSendTo") as ToggleButton; if (btnSendTo != null) btnSendTo.Click += new RoutedEventHandler(btnSendTo_Click); ;

            var btnEdit = GetTemplateChild("PART_BtnEdit") as Button; if (btnEdit != null) btnEdit.Click += new RoutedEventHandler(btnEdit_Click);

            var subTaskInfo = GetTemplateChild("PART_SubTaskInfo") as TextBox; if (subTaskInfo != null) subTaskInfo.KeyDown += new KeyEventHandler(subtaskTb_KeyDown);

            _contact = GetTemplateChild("PART_ContactControl") as ContactControl;
            if (_contact != null)
            {
                // The contact list starts collapsed, and btnSendTo_Click shows it when the toggle
                // is checked.
                _contact.Visibility = System.Windows.Visibility.Collapsed;
                _contact.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(_contact_SelectionChanged);
                _contact.IsVisibleChanged += new DependencyPropertyChangedEventHandler(_contact_IsVisibleChanged);
            }

            _commentsControl = GetTemplateChild("PART_CommentsControl") as CommentsControl;
            if (_commentsControl!=null)
            {
                _commentsControl.OnCommentBoxCaptured += new CommentBoxCapturedHandler(_commentsControl_OnCommentBoxCaptured);
                _commentsControl.SizeChanged += new SizeChangedEventHandler(_commentsControl_SizeChanged);
                _commentsControl.IsVisibleChanged += new DependencyPropertyChangedEventHandler(_commentsControl_IsVisibleChanged);
            }

            _scrollViewer = GetTemplateChild("PART_ScrollViewer") as ScrollViewer;

            btnShowReminder = GetTemplateChild("PART_OpenReminder") as Button;
            if (btnShowReminder != null)
            {
                btnShowReminder.Click += new RoutedEventHandler(btnShowReminder_Click);
            }

            _reminderPopup = GetTemplateChild("PART_ReminderPopup") as Popup;
            if (_reminderPopup != null)
            {
                // Marks clicks inside the popup as handled, so they do not reach
                // window_MouseLeftButtonDown, which would close it. That handler is subscribed
                // without handledEventsToo.
                _reminderPopup.MouseLeftButtonDown+=new MouseButtonEventHandler((object sender, MouseButtonEventArgs e) =>
                {
                    e.Handled = true;
                });
                // Positions the popup each time it opens. This needs a Grid as the popup's child
                // and both reminder-count text blocks to be present in the template.
                _reminderPopup.Opened += new EventHandler((object sender, EventArgs args) =>
                {
                    Popup popup = sender as Popup;
                    Grid grid = popup.Child as Grid;
                    UIElement placement = popup.PlacementTarget;
                    popup.VerticalOffset = 2;
                    double popupWidth = grid.ActualWidth;
                    // For example, with a popup width of 200, a count width of 10 and a suffix
                    // width of 30, this gives (200 - 10 - 30 - 5) / 2 = 77.5. The horizontal
                    // offset is then 77.5 - 200 + 10 = -112.5.
                    double verticalOffset = (popupWidth - txtReminderCount.ActualWidth - txtReminderCountSuffix.ActualWidth - 5) / 2;
                    popup.HorizontalOffset = verticalOffset - popupWidth + 10;
                });
            }

            // These are looked up after the Opened handler is attached. That order works because
            // the handler reads them only once the popup opens.
            txtReminderCount = GetTemplateChild("txtReminderCount") as TextBlock;
            txtReminderCountSuffix = GetTemplateChild("txtReminderCountSuffix") as TextBlock;

            var btnBackToInbox = GetTemplateChild("PART_BtnBackToMainView") as ImageButton; if (btnBackToInbox != null) btnBackToInbox.Click += new RoutedEventHandler(btnBackToInbox_Click);

            var btnCvtPrj = GetTemplateChild("PART_BtnCvtProject") as ImageButton;
            if (btnCvtPrj != null) btnCvtPrj.Click += new RoutedEventHandler(btnCvtPrj_Click);

            BaseWrapPanel = GetTemplateChild("PART_TopInfoRegion") as WrapPanel;
            TxtSplitSpace = GetTemplateChild("PART_SplitSpace") as TextBlock;

            // Tags set before the template existed are added here, because TagListChanged does
            // nothing while BaseWrapPanel is null.
            if (TagList != null && TagList.Count != 0)
            {
                if (BaseWrapPanel != null)
                {
                    if (TxtSplitSpace != null) TxtSplitSpace.Visibility = Visibility.Visible;
                    foreach (var tag in TagList)
                    {
                        var border = CreateBorder(tag);
                        // Inserting at Count - 6 places each chip before the last six fixed
                        // children, so the chips keep the list's order.
                        BaseWrapPanel.Children.Insert(BaseWrapPanel.Children.Count - 6, border);
                    }
                }
            }
        }

        public ObservableCollection<string> TagList
        {
            get { return (ObservableCollection<string>)GetValue(TagListProperty); }
            set { SetValue(TagListProperty, value); }
        }

        public static readonly DependencyProperty TagListProperty = DependencyProperty.Register(
            "TagList",
            typeof(ObservableCollection<string>),
            typeof(TaskDetailViewForPlan),
            new PropertyMetadata(new PropertyChangedCallback(TagListChanged))
            );

        /// <summary>
        /// Rebuilds the chips: it removes every chip between the fixed children, then inserts one
        /// chip per tag. A null TagList, or a template not yet applied, leaves the panel as it is.
        /// </summary>
        private static void TagListChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TaskDetailViewForPlan taskDetailView = sender as TaskDetailViewForPlan;
            if (taskDetailView.BaseWrapPanel != null && taskDetailView.TxtSplitSpace != null && taskDetailView.TagList != null)
            {
                if (taskDetailView.TagList != null && taskDetailView.TagList.Count != 0) taskDetailView.TxtSplitSpace.Visibility = Visibility.Visible;
                else taskDetailView.TxtSplitSpace.Visibility = Visibility.Collapsed;

                // Any children beyond the 17 fixed ones are chips. For example, with 20 children,
                // borderNum is 3, and three removals at index 11 take out the chips at indexes 11,
                // 12 and 13.
                int borderNum = taskDetailView.BaseWrapPanel.Children.Count - 17;
                // Each removal shifts the next chip down into index 11, so the index never
                // changes.
                for (int i = 11; i < borderNum + 11; i++)
                {
                    taskDetailView.BaseWrapPanel.Children.RemoveAt(11);
                }

                Border border;
                foreach (var Tag in taskDetailView.TagList)
                {
                    border = taskDetailView.CreateBorder(Tag);
                    taskDetailView.BaseWrapPanel.Children.Insert(taskDetailView.BaseWrapPanel.Children.Count - 6, border);
                }
            }
        }
        /// <summary>
        /// Converter shared by CreateBorder for the chip colors.
        /// </summary>
        System.Windows.Media.BrushConverter bc = new System.Windows.Media.BrushConverter(); 
        /// <summary>
        /// Builds one pill-shaped chip: an 18-high Border with a corner radius of 9, half its
        /// height, so both ends are fully round. It wraps a semibold white 12-pt TextBlock holding
        /// the tag text.
        /// </summary>
        public Border CreateBorder(string tag)
            {
                Border border = new Border()
                {
                    Background = (Brush)bc.ConvertFrom("#A4B6C7"),
                    BorderThickness = new Thickness(0),
                    Margin = new Thickness(0, 0, 8, 0),
                    CornerRadius = new CornerRadius(9),
                    Height = 18
                };
                TextBlock txtView = new TextBlock()
                {
                    Text = tag,
                    Margin = new Thickness(7, 0, 7, 0),
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    FontSize = 12,
                    Foreground = (Brush)bc.ConvertFrom("#FFFFFF"),
                    FontWeight = FontWeights.SemiBold
                };
                border.Child = txtView;
                return border;
            }

        #region event handler
        /// <summary>
        /// Hides comments and the contact list, runs the convert command, then unchecks send-to.
        /// Both _contact and btnSendTo must have been found in the template.
        /// </summary>
        private void btnCvtPrj_Click(object sender, RoutedEventArgs e)
        {
            IsCommentsVisible = false;
            _contact.Visibility =  Visibility.Collapsed;
            
            if (CovnertToPrjCommand != null) CovnertToPrjCommand.Execute(null);

            if (btnSendTo.IsChecked == true)
            {
                btnSendTo.IsChecked = false;
            }
        }

        private void btnBackToInbox_Click(object sender, RoutedEventArgs e)
        {
            if (BackToParentCommand != null) BackToParentCommand.Execute(null);
        }

        /// <summary>
        /// Closes the open reminder popup when the main window loses activation. It is static
        /// because every instance subscribes it.
        /// </summary>
        private static void window_Deactivated(object sender, EventArgs e)
        {
            if (_taskDetailView == null) return;
            _taskDetailView.IsShowReminder = false;
        }

        /// <summary>
        /// Closes the open reminder popup on any unhandled left click in the main window.
        /// </summary>
        private static void window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_taskDetailView == null) return;
            _taskDetailView.IsShowReminder = false;
        }

        private void btnShowReminder_Click(object sender, RoutedEventArgs e)
        {
            IsShowReminder = true;
        }

        /// <summary>
        /// Opening the popup on B while A's is open first sets A.IsShowReminder to false. That
        /// re-enters this callback with false and nulls the field, and then the field is set to B.
        /// Setting false on any instance nulls the field. Setting true on an instance that is
        /// already true raises no change, so this callback does not run.
        /// </summary>
        private static void OnShowReminderPopupChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            bool isShowPopup = (bool)e.NewValue;
            bool oldPopupValue = (bool)e.OldValue;

            if (isShowPopup)
            {
                if (_taskDetailView != null)
                {
                    _taskDetailView.IsShowReminder = false;
                }
                _taskDetailView = d as TaskDetailViewForPlan;
            }
            else
            {
                _taskDetailView = null;
            }
        }

        /// <summary>
        /// When shown, the contact list is scrolled into view at the bottom. When hidden, the
        /// selection is cleared, the toggle is unchecked and the comments rule from CommentsCount
        /// is applied.
        /// </summary>
        void _contact_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue) _scrollViewer.ScrollToBottom();
            else
            {
                // Setting SelectedIndex to -1 raises SelectionChanged with no item.
                // _contact_SelectionChanged ignores that, so SelectedContact keeps the last pick.
                _contact.SelectedIndex = -1;
                btnSendTo.IsChecked = false;
                if (CommentsCount > 0)
                {
                    IsCommentsVisible = true;
                    IsCommentsButtonVisible = false;
                }
                else IsCommentsButtonVisible = true;
            }
        }
        void _commentsControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                // Calls SetFocusPoint each time the comments control becomes visible.
                _commentsControl.SetFocusPoint();
                
            }
        }

        void _commentsControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The IsLoaded check skips scrolling during the initial layout, before the view is
            // loaded.
            if (_scrollViewer!=null&&this.IsLoaded) _scrollViewer.ScrollToBottom();
        }

        void _commentsControl_OnCommentBoxCaptured()
        {
            // Scrolls only when the view is not already at the bottom.
            if (_scrollViewer != null && _scrollViewer.VerticalOffset != _scrollViewer.ScrollableHeight) _scrollViewer.ScrollToBottom();
        }

        void _contact_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (_contact != null && _contact.SelectedItem != null)
            {
                SelectedContact = _contact.SelectedItem;
            }
        }

        /// <summary>
        /// On Return, non-blank text is sent to CreateSubtaskCommand and the box is cleared. Blank
        /// text returns early and keeps what was typed.
        /// </summary>
        void subtaskTb_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                TextBox cTextbox = sender as TextBox;
                if (cTextbox != null)
                {
                    string Title = cTextbox.Text;
                    if (string.IsNullOrWhiteSpace(Title)) return;
                    if (CreateSubtaskCommand != null)
                    {
                        CreateSubtaskCommand.Execute(Title);
                    }
                    // The box is cleared even when no command is bound.
                    cTextbox.Text = string.Empty;
                }
            }
        }

        void btnEdit_Click(object sender, RoutedEventArgs e)
        {
        }

        void btnSendTo_Click(object sender, RoutedEventArgs e)
        {
            if (btnSendTo != null)
            {
                // When checked, the contact list appears and both the comments panel and its
                // button are hidden.
                if (btnSendTo.IsChecked == true)
                {
                    _contact.Visibility = Visibility.Visible;

                    IsCommentsVisible = false;
                    IsCommentsButtonVisible = false;
                }
                else
                {
                    // When the list was visible, collapsing it also raises
                    // _contact_IsVisibleChanged, which clears the selection and applies this same
                    // comments rule again.
                    _contact.Visibility = Visibility.Collapsed;
                    if (CommentsCount > 0)
                    {
                        IsCommentsVisible = true;
                        IsCommentsButtonVisible = false;
                    }
                    else IsCommentsButtonVisible = true;
                }
            }
        }

        /// <summary>
        /// Opens the comments panel in place of its button, hides the contact list and unchecks
        /// send-to. Both _contact and btnSendTo must exist in the template.
        /// </summary>
        void txtAddComment_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            IsCommentsVisible = true;
            
            IsCommentsButtonVisible = false;
            
            _contact.Visibility = Visibility.Collapsed;

            if (btnSendTo.IsChecked == true)
            {
                btnSendTo.IsChecked = false;
            }
        }
        #endregion
    }
}
