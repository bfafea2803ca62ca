/*
 * A task detail view that builds its behaviour on template parts it looks up by name in
 * OnApplyTemplate and keeps in fields for its event handlers. Button clicks and visibility changes
 * switch between a contact picker and a comments area. They do this by setting the contact
 * control's Visibility directly and toggling the IsCommentsVisible and IsCommentsButtonVisible
 * flags, which the template is expected to bind. User actions are forwarded to ICommand dependency
 * properties, with a null parameter or, for subtasks, the typed text. Tags from TagList are drawn
 * as pill-shaped chips, made by CreateBorder, and inserted into the template's top WrapPanel.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Controls.Primitives;

namespace Ralvinia.Resources.Controls
{
    /// <summary>
    /// These attributes only declare parts to designers; OnApplyTemplate looks up many more part
    /// names by string, and the names must match the template exactly.
    /// </summary>
    [TemplatePart(Name = "PART_ContactControl", Type = typeof(ContactControl))]
    [TemplatePart(Name = "PART_QuickAddBar", Type = typeof(UIElement))]
    public class InboxProcessView : ItemsControl
    {
        /// <summary>
        /// Parses the hex colour strings in CreateBorder into brushes for each tag chip.
        /// </summary>
        private BrushConverter bc =
           new BrushConverter();

        /// <summary>
        /// Filled in OnApplyTemplate; null before the template is applied or when the template
        /// lacks that part.
        /// </summary>
        ContactControl _contact;
        /// <summary>
        /// Several handlers read btnSendTo and _contact without a null check, so the template must
        /// provide PART_BtnSendTo and PART_ContactControl for those handlers to run.
        /// </summary>
        ToggleButton btnSendTo;
        ScrollViewer _scrollViewer;
        CommentsControl _commentsControl;

        //BasePanel
        public WrapPanel BaseWrapPanel;
        /// <summary>
        /// Public together with BaseWrapPanel so the static TagListChanged callback can reach them
        /// through the instance.
        /// </summary>
        public TextBlock TxtSplitSpace;

        /// <summary>
        /// The callback fires only when TagList is replaced by another collection object. Adding to
        /// or removing from the same ObservableCollection does not run it, because no
        /// CollectionChanged handler is attached.
        /// </summary>
        public static readonly DependencyProperty TagListProperty =
            DependencyProperty.Register("TagList", typeof(ObservableCollection<string>),
                typeof(InboxProcessView), new PropertyMetadata(new PropertyChangedCallback(TagListChanged)));

        public static readonly DependencyProperty IsCommentsButtonVisibleProperty =
            DependencyProperty.Register("IsCommentsButtonVisible", typeof(bool),
                typeof(InboxProcessView), new PropertyMetadata(null));

        public static readonly DependencyProperty CommentsCountProperty =
            DependencyProperty.Register("CommentsCount", typeof(int),
                typeof(InboxProcessView), new UIPropertyMetadata(null));

        public static readonly DependencyProperty EndAtStringProperty =
            DependencyProperty.Register("EndAtString", typeof(string),
                typeof(InboxProcessView), new PropertyMetadata(null));

        public static readonly DependencyProperty SentUserNameProperty =
            DependencyProperty.Register("SentUserName", typeof(string),
                typeof(InboxProcessView), new UIPropertyMetadata(null));

        public static readonly DependencyProperty IsFromProperty =
            DependencyProperty.Register("IsFrom", typeof(bool),
                typeof(InboxProcessView), new UIPropertyMetadata(null));

        public static readonly DependencyProperty TaskPriorityProperty =
            DependencyProperty.Register("TaskPriority", typeof(int),
                typeof(InboxProcessView), new UIPropertyMetadata(null));

        public static readonly DependencyProperty TaskDescriptionProperty =
            DependencyProperty.Register("TaskDescription", typeof(string),
                typeof(InboxProcessView), new UIPropertyMetadata(null));

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string),
                typeof(InboxProcessView), new PropertyMetadata(null));

        public static readonly DependencyProperty IsSentTaskProperty =
            DependencyProperty.Register("IsSentTask", typeof(bool),
                typeof(InboxProcessView), new UIPropertyMetadata(null));

        /// <summary>
        /// 回退到Inbox的触发命令
        /// </summary>
        public static readonly DependencyProperty BackToInboxCommandProperty =
            DependencyProperty.Register("BackToInboxCommand", typeof(ICommand),
                typeof(InboxProcessView), new PropertyMetadata(null));

        /// <summary>
        /// 联系人面板是否可用
        /// </summary>
        public static readonly DependencyProperty IsContactVisibleProperty =
            DependencyProperty.Register("IsContactVisible", typeof(bool),
                typeof(InboxProcessView), new PropertyMetadata(null));

        /// <summary>
        /// IsCommentsVisible and IsCommentsButtonVisible are set as a pair by the handlers below:
        /// the comments area is shown when CommentsCount is above zero, otherwise only the comments
        /// button is shown.
        /// </summary>
        public static readonly DependencyProperty IsCommentsVisibleProperty =
            DependencyProperty.Register("IsCommentsVisible", typeof(bool),
                typeof(InboxProcessView), new PropertyMetadata(null));

        public static readonly DependencyProperty GoToNextTaskCommandProperty =
            DependencyProperty.Register("GoToNextTaskCommand", typeof(ICommand),
                typeof(InboxProcessView), new PropertyMetadata(null));

        public static readonly DependencyProperty CompleteCommandProperty =
            DependencyProperty.Register("CompleteCommand", typeof(ICommand),
                typeof(InboxProcessView), new UIPropertyMetadata(null));

        public static readonly DependencyProperty DeleteCommandProperty =
            DependencyProperty.Register("DeleteCommand", typeof(ICommand),
                typeof(InboxProcessView), new UIPropertyMetadata(null));

        public static readonly DependencyProperty EditCommandProperty =
            DependencyProperty.Register("EditCommand", typeof(ICommand),
                typeof(InboxProcessView), new UIPropertyMetadata(null));

        public static readonly DependencyProperty SentToCommandProperty =
            DependencyProperty.Register("SentToCommand", typeof(ICommand),
                typeof(InboxProcessView), new UIPropertyMetadata(null));

        /// <summary>
        /// Registered under the name CovnertToPrjCommand, the same as its CLR wrapper, so bindings
        /// must use that spelling.
        /// </summary>
        public static readonly DependencyProperty CovnertToPrjCommandProperty =
            DependencyProperty.Register("CovnertToPrjCommand", typeof(ICommand),
                typeof(InboxProcessView), new UIPropertyMetadata(null));

        public static readonly DependencyProperty ReferenceCommandProperty =
            DependencyProperty.Register("ReferenceCommand", typeof(ICommand),
                typeof(InboxProcessView), new UIPropertyMetadata(null));

        /// <summary>
        /// 新增子任务
        /// </summary>
        public static readonly DependencyProperty CreateSubtaskCommandProperty =
            DependencyProperty.Register("CreateSubtaskCommand", typeof(ICommand),
                typeof(InboxProcessView), new PropertyMetadata(null));

        /// <summary>
        /// 选中的联系人
        /// </summary>
        public static readonly DependencyProperty SelectedContactProperty =
            DependencyProperty.Register("SelectedContact", typeof(object),
                typeof(InboxProcessView), new PropertyMetadata(null));


        static InboxProcessView()
        {
            // Points the default style key at this type, so the theme style for InboxProcessView
            // supplies the template that holds all the PART_ elements.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(InboxProcessView),
                new FrameworkPropertyMetadata(typeof(InboxProcessView)));
        }

        /// <summary>
        /// These wrappers only forward to GetValue/SetValue; bindings set the dependency properties
        /// directly and skip them.
        /// </summary>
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

        public bool IsFrom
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

        public int CommentsCount
        {
            get { return (int)GetValue(CommentsCountProperty); }
            set { SetValue(CommentsCountProperty, value); }
        }

        public bool IsCommentsButtonVisible
        {
            get { return (bool)GetValue(IsCommentsButtonVisibleProperty); }
            set { SetValue(IsCommentsButtonVisibleProperty, value); }
        }


        public ObservableCollection<string> TagList
        {
            get { return (ObservableCollection<string>)GetValue(TagListProperty); }
            set { SetValue(TagListProperty, value); }
        }

        /// <summary>
        /// Rebuilds the tag chips in BaseWrapPanel whenever a new TagList collection is assigned.
        /// </summary>
        private static void TagListChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            InboxProcessView instance = sender as InboxProcessView;
            // Does nothing until OnApplyTemplate has found both panels. A null TagList also leaves
            // the existing chips in place.
            if (instance.BaseWrapPanel != null && instance.TxtSplitSpace != null && instance.TagList != null)
            {
                // The separator text is shown only when there is at least one tag.
                if (instance.TagList != null && instance.TagList.Count != 0)
                    instance.TxtSplitSpace.Visibility = Visibility.Visible;
                else
                    instance.TxtSplitSpace.Visibility = Visibility.Collapsed;
               
                // Removes Count minus 16 children, always at index 10, so the first ten and the
                // last six children survive. Example: 19 children gives dre = 3, three
                // RemoveAt(10) calls, and 16 children left. With 16 or fewer, dre is zero or
                // negative and nothing is removed.
                int dre = instance.BaseWrapPanel.Children.Count - 16;
                for (int i1 = 10; i1 < dre + 10; i1++)
                {
                    instance.BaseWrapPanel.Children.RemoveAt(10);
                }
                foreach (String s in instance.TagList)
                {
                    Border bor = instance.CreateBorder(s);
                    // Each chip goes in front of the trailing six children, in list order.
                    // Example: with 16 children, tags "a" and "b" land at indexes 10 and 11.
                    instance.BaseWrapPanel.Children.Insert(instance.BaseWrapPanel.Children.Count - 6, bor);
                }
            }
        }

        /// <summary>
        /// Builds one chip: an 18-pixel-high border with corner radius 9, so the ends are fully
        /// rounded, holding the tag in white semibold 12-point text. It uses the instance's
        /// BrushConverter, so it needs an instance even when called from the static callback.
        /// </summary>
        public  Border CreateBorder(String tag)
        {
            Border border = new Border
            {
                Background = (Brush)bc.ConvertFrom("#A4B6C7"),
                BorderThickness = new Thickness(0),
                Margin = new Thickness(0, 0, 8, 0),
                CornerRadius = new CornerRadius(9),
                Height = 18,
            };
            TextBlock tb = new TextBlock
            {
                Text = tag,
                Margin = new Thickness(7, 0, 7, 0),
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Left,
                FontSize = 12,
                Foreground = (Brush)bc.ConvertFrom("#FFFFFF"),
                FontWeight = FontWeights.SemiBold
            };
            border.Child = tb;
            return border;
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

        public bool IsCommentsVisible
        {
            get { return (bool)GetValue(IsCommentsVisibleProperty); }
            set { SetValue(IsCommentsVisibleProperty, value); }
        }

        public bool IsContactVisible
        {
            get { return (bool)GetValue(IsContactVisibleProperty); }
            set { SetValue(IsContactVisibleProperty, value); }
        }

        public ICommand BackToInboxCommand
        {
            get { return (ICommand)GetValue(BackToInboxCommandProperty); }
            set { SetValue(BackToInboxCommandProperty, value); }
        }

        public object SelectedContact
        {
            get { return GetValue(SelectedContactProperty); }
            set { SetValue(SelectedContactProperty, value); }
        }

        /// <summary>
        /// Looks up each part, keeps the ones handlers need in fields, and subscribes their events.
        /// Each lookup tolerates a missing part, but later handlers rely on the fields listed
        /// above.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Resets the contact flag every time a template is applied.
            IsContactVisible = false;

            TextBlock txtAddNew = this.GetTemplateChild("PART_AddComment") as TextBlock;
            if (txtAddNew != null)
                txtAddNew.MouseLeftButtonDown += new MouseButtonEventHandler(txtAddComment_MouseLeftButtonDown);

            Button btnCvtPrj = this.GetTemplateChild("PART_BtnCvtProject") as Button;
            if (btnCvtPrj != null)
                btnCvtPrj.Click += new RoutedEventHandler(btnCvtProject_Click);

            btnSendTo = this.GetTemplateChild("PART_BtnSendTo") as ToggleButton;
            if (btnSendTo != null)
                btnSendTo.Click += new RoutedEventHandler(btnSendTo_Click);

            Button btnEdit = this.GetTemplateChild("PART_BtnEdit") as Button;
            if (btnEdit != null)
                btnEdit.Click += new RoutedEventHandler(btnEdit_Click);

            TextBox subtaskTb = this.GetTemplateChild("PART_SubTaskInfo") as TextBox;
            if (subtaskTb != null)
                subtaskTb.KeyDown += new KeyEventHandler(subtaskTb_KeyDown);

            _contact = this.GetTemplateChild("PART_ContactControl") as ContactControl;
            if (_contact != null)
            {
                // The contact control starts hidden. Its visibility is switched directly by the
                // click handlers, not through IsContactVisible.
                _contact.Visibility = Visibility.Collapsed;
                _contact.SelectionChanged += new SelectionChangedEventHandler(_contact_SelectionChanged);
                _contact.IsVisibleChanged += new DependencyPropertyChangedEventHandler(_contact_IsVisibleChanged);
            }

            _commentsControl = this.GetTemplateChild("PART_CommentsControl") as CommentsControl;
            if (_commentsControl != null)
            {
                // Capturing the comment box and resizing the comments control both scroll the view
                // down, so the comment input stays in sight.
                _commentsControl.OnCommentBoxCaptured += new CommentBoxCapturedHandler(_commentsControl_OnCommentBoxCaptured);
                _commentsControl.SizeChanged += new SizeChangedEventHandler(_commentsControl_SizeChanged);
                _commentsControl.IsVisibleChanged += new DependencyPropertyChangedEventHandler(_commentsControl_IsVisibleChanged);
            }

            _scrollViewer = this.GetTemplateChild("PART_ScrollViewer") as ScrollViewer;

            ImageButton backBtn = this.GetTemplateChild("PART_BtnBackToInbox") as ImageButton;
            if (backBtn != null)
                backBtn.Click += new RoutedEventHandler(btnBackToInbox_Click);

            // base panel
            BaseWrapPanel = this.GetTemplateChild("PART_TopInfoRegion") as WrapPanel;
            TxtSplitSpace = this.GetTemplateChild("PART_SplitSpace") as TextBlock;
            // Adds chips for a TagList set before the template was applied. Nothing is removed
            // here because the panel comes fresh from the template. When TagList is null or empty,
            // TxtSplitSpace keeps the visibility the template gives it.
            if (TagList != null && TagList.Count != 0)
            {
                if (BaseWrapPanel != null)
                {
                    if (TxtSplitSpace != null)
                        TxtSplitSpace.Visibility = Visibility.Visible;
                    foreach (String s in TagList)
                    {
                        Border bor = CreateBorder(s);
                        // Uses the same Count - 6 insertion point as TagListChanged, so both paths
                        // place chips in front of the same trailing children.
                        BaseWrapPanel.Children.Insert(BaseWrapPanel.Children.Count - 6, bor);
                    }
                }
            }
        }

        private void btnBackToInbox_Click(object sender, RoutedEventArgs e)
        {
            // Executes with a null parameter; when no command is bound the click does nothing.
            if (BackToInboxCommand != null)
                BackToInboxCommand.Execute(null);
        }

        /// <summary>
        /// When the contact picker appears, the view scrolls to the bottom to reveal it. When it
        /// hides, the selection is cleared and the send-to toggle is unchecked. The comments area
        /// or button is then restored from CommentsCount, as btnSendTo_Click does.
        /// </summary>
        private void _contact_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
                _scrollViewer.ScrollToBottom();
            else
            {
                // Setting -1 raises SelectionChanged with a null SelectedItem, which
                // _contact_SelectionChanged ignores, so SelectedContact keeps its last value.
                _contact.SelectedIndex = -1;
                btnSendTo.IsChecked = false;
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
            // Moves focus into the comments control only when it becomes visible, not when it
            // hides.
            if ((bool)e.NewValue)
            {
                _commentsControl.SetFocusPoint();
            }
        }

        private void _commentsControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The IsLoaded check keeps size changes during the first layout pass from scrolling a
            // view that is not yet loaded.
            if (_scrollViewer != null && this.IsLoaded)
                _scrollViewer.ScrollToBottom();
        }

        private void _commentsControl_OnCommentBoxCaptured()
        {
            // Scrolls only when the view is not already at the bottom, comparing VerticalOffset
            // with ScrollableHeight.
            if (_scrollViewer != null && _scrollViewer.VerticalOffset != _scrollViewer.ScrollableHeight)
                _scrollViewer.ScrollToBottom();
        }

        private void _contact_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_contact != null && _contact.SelectedItem != null)
            {
                SelectedContact = _contact.SelectedItem;
            }
        }

        /// <summary>
        /// On Enter, blank or whitespace-only text is ignored and left in the box. Otherwise the
        /// text goes to CreateSubtaskCommand as its parameter, and the box is cleared even if no
        /// command is bound. Example: "Buy milk" gives Execute("Buy milk") and an empty box; "   "
        /// does nothing.
        /// </summary>
        private void subtaskTb_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                TextBox tb = sender as TextBox;
                if (tb != null)
                {
                    string subtaskText = tb.Text;
                    if (string.IsNullOrWhiteSpace(subtaskText))
                        return;

                    if (CreateSubtaskCommand != null)
                    {
                        CreateSubtaskCommand.Execute(subtaskText);
                    }

                    tb.Text = string.Empty;
                }
            }
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        { }

        /// <summary>
        /// Checked shows the contact picker and hides both the comments area and its button.
        /// Unchecked collapses the picker and restores the comments state from CommentsCount.
        /// Collapsing a visible picker also raises IsVisibleChanged, which repeats that restore and
        /// clears the selection.
        /// </summary>
        private void btnSendTo_Click(object sender, RoutedEventArgs e)
        {
            if (btnSendTo != null)
            {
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
        private void btnCvtProject_Click(object sender, RoutedEventArgs e)
        {
            // Hides the comments area and the contact picker before running the command, then
            // unchecks the send-to toggle. IsCommentsButtonVisible is left unchanged.
            IsCommentsVisible = false;
            _contact.Visibility = Visibility.Collapsed;
            if (CovnertToPrjCommand != null)
                CovnertToPrjCommand.Execute(null);

            if (btnSendTo.IsChecked == true)
            {
                btnSendTo.IsChecked = false;
            }
        }
        private void txtAddComment_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking the add-comment text opens the comments area, hides its button, closes the
            // contact picker and unchecks the send-to toggle.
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
