/*
 * Implements a templated task-entry bar where typing a symbol (#, @, &, ! or ^) at the start of
 * the text or after a space opens a popup of matching entries from the bound project, context,
 * tag, priority or box lists. TextChanged takes the token that runs from the last space before the
 * caret up to the caret, then builds and filters the popup items, and KeyUp moves the highlight
 * among them. Enter in KeyDown writes the chosen name into the text and stores it in the matching
 * private field. With the popup closed, Enter either steps CurrentTheme through ThemeList (empty
 * text) or passes the whole text to AddTaskCommand. OnApplyTemplate must run first, because the
 * key and text handlers use the popup, text box and list box it looks up.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

using System.Collections.ObjectModel;
using System.Linq;


namespace Ralvinia.Resources.Controls
{
    /// <summary>
    /// Derives from ItemsControl, but the code below works through its own dependency properties
    /// and named template parts such as PART_TaskInfo, popup and selectionListbox.
    /// </summary>
    [TemplatePart(Name = "PART_QuickAddBar", Type = typeof(UIElement))]
    public class QuickAddBar : ItemsControl
    {
        /// <summary>
        /// Template name of the TextBox that receives all typing; if the template has no such
        /// TextBox, no key or text handlers are attached.
        /// </summary>
        private const string PART_TaskInfo = "PART_TaskInfo";
        /// <summary>
        /// The key and text handlers use _popup without a null check, so the template must provide
        /// a Popup named popup.
        /// </summary>
        private Popup _popup;
        private TextBox contentTb;
        private StackPanel startOnPanel;
        private ListBox selectionListbox;
        /// <summary>
        /// Entries shown in the open popup. The field is set to null when Enter accepts a choice or
        /// the text is emptied, and rebuilt when a symbol token opens the popup. While the popup is
        /// open exactly one entry has IsSelected true, and Enter and the arrow keys rely on that.
        /// </summary>
        private ObservableCollection<SelectionItem> popupItemsData;
        /// <summary>
        /// Unfiltered entries for the symbol that opened the popup, kept while it stays open so
        /// that each edit filters again from the full list.
        /// </summary>
        private List<SelectionItem> popupItemsDataTemp;

        /// <summary>
        /// Index into ThemeList of CurrentTheme: reset to 0 by the ResetCurrentTheme message and by
        /// opening details, and advanced by Enter on empty text.
        /// </summary>
        private int _currPos = 0;
        /// <summary>
        /// One-shot flag that makes the TextChanged raised by KeyDown's own text rewrite skip
        /// parsing.
        /// </summary>
        private bool _isEnter = false;
        /// <summary>
        /// Which list the open popup came from; it decides which field Enter fills and whether a
        /// filter with no matches offers a create entry.
        /// </summary>
        private PopupTypeEnum _popupType;
        private bool _isStartOnOpen;
        /// <summary>
        /// True while the popup shows a single create entry, so that Enter inserts _newItemName
        /// instead of the selected entry's Name.
        /// </summary>
        private bool _isCreatingNewItem = false;
        private string _newItemName;

        /// <summary>
        /// 开始时间
        /// </summary>
        private DateTime _startAt;
        /// <summary>
        /// 项目名称
        /// </summary>
        private string _projectName;
        /// <summary>
        /// 邻域名称
        /// </summary>
        private string _contextName;

        /// <summary>
        /// 任务标题
        /// </summary>
        private string _taskTitle;
        /// <summary>
        /// 优先级整数(1-3，3代表高优先级)
        /// </summary>
        private int _priority;
        /// <summary>
        /// 优先级字符串(低/中/高)
        /// </summary>
        private string _priorityString;
        /// <summary>
        /// 任务所在箱子整数(0-2,分别代表收集箱、下一步箱子和将来)
        /// </summary>
        private int _boxType;

        /// <summary>
        /// 快捷符号定义
        /// </summary>
        private readonly string PROJECTSYMBOL = "#";
        /// <summary>
        /// Prefixes that open the popup, tested in this order against the trimmed token: project,
        /// context, tag, priority, box.
        /// </summary>
        private readonly string CONTEXTSYMBOL = "@";
        private readonly string TAGSYMBOL = "&";
        private readonly string PRIORITYSYMBOL = "!";
        private readonly string BOXSYMBOL = "^";
        private readonly List<string> SYMBOL_DIC = new List<string> { "#", "@", "&", "!", "^" };

        /// <summary>
        /// 标签
        /// </summary>
        private List<string> _tagList;

        /// <summary>
        /// Command run once, with a null parameter, each time the template is applied while it is
        /// set.
        /// </summary>
        public static readonly DependencyProperty CheckShieldUserListProperty =
           DependencyProperty.Register("CheckShieldUserList", typeof(ICommand), typeof(QuickAddBar), new PropertyMetadata());

        public static readonly DependencyProperty IsReminderVisibleProperty =
                                                           DependencyProperty.Register("IsReminderVisible", typeof(bool), typeof(QuickAddBar), new PropertyMetadata());
        /// <summary>
        /// Source lists for the popups: each StringContentInfo gives its Value as the entry's Name,
        /// and priority and box choices are mapped back to the Key of the matching Value.
        /// </summary>
        public static readonly DependencyProperty PriorityListProperty =
                                              DependencyProperty.Register("PriorityList", typeof(ObservableCollection<StringContentInfo>), typeof(QuickAddBar), new PropertyMetadata());
        public static readonly DependencyProperty BoxListProperty =
                                              DependencyProperty.Register("BoxList", typeof(ObservableCollection<StringContentInfo>), typeof(QuickAddBar), new PropertyMetadata());
        public static readonly DependencyProperty TagListProperty =
                                              DependencyProperty.Register("TagList", typeof(ObservableCollection<StringContentInfo>), typeof(QuickAddBar), new PropertyMetadata());
        public static readonly DependencyProperty ContextListProperty =
                                              DependencyProperty.Register("ContextList", typeof(ObservableCollection<StringContentInfo>), typeof(QuickAddBar), new PropertyMetadata());
        public static readonly DependencyProperty ProjectListProperty =
                                              DependencyProperty.Register("ProjectList", typeof(ObservableCollection<StringContentInfo>), typeof(QuickAddBar), new PropertyMetadata());


        /// <summary>
        /// Ordered themes stepped through by _currPos; CurrentTheme is set to the Value of one of
        /// these entries.
        /// </summary>
        public static readonly DependencyProperty ThemeListProperty =
                                              DependencyProperty.Register("ThemeList", typeof(ObservableCollection<StringContentInfo>), typeof(QuickAddBar), new PropertyMetadata());
        public static readonly DependencyProperty ReminderInfoProperty =
                                              DependencyProperty.Register("ReminderInfo", typeof(string), typeof(QuickAddBar), new UIPropertyMetadata(null));

        public static readonly DependencyProperty WaterMarkProperty =
                                              DependencyProperty.Register("WaterMark", typeof(string), typeof(QuickAddBar), new UIPropertyMetadata(null));

        public static readonly DependencyProperty TaskInfoProperty =
                                              DependencyProperty.Register("TaskInfo", typeof(string), typeof(QuickAddBar), new PropertyMetadata());


        /// <summary>
        /// 删除提醒的命令
        /// </summary>
        public static readonly DependencyProperty DeleteReminderCommandProperty =
            DependencyProperty.Register("DeleteReminderCommand", typeof(ICommand), typeof(QuickAddBar), new PropertyMetadata());

        /// <summary>
        /// 主题
        /// </summary>
        public static readonly DependencyProperty CurrentThemeProperty =
            DependencyProperty.Register("CurrentTheme", typeof(string), typeof(QuickAddBar), new PropertyMetadata());

        /// <summary>
        /// 配置项
        /// </summary>
        public static readonly DependencyProperty ConfigCommandProperty =
                   DependencyProperty.Register("ConfigCommand", typeof(ICommand), typeof(QuickAddBar), new PropertyMetadata());

        /// <summary>
        /// 添加任务的命令
        /// </summary>
        public static readonly DependencyProperty AddTaskCommandProperty =
            DependencyProperty.Register("AddTaskCommand", typeof(ICommand), typeof(QuickAddBar), new PropertyMetadata());

        public string TaskInfo
        {
            get { return (string)GetValue(TaskInfoProperty); }
            set { SetValue(TaskInfoProperty, value); }
        }
        public ICommand AddTaskCommand
        {
            get { return (ICommand)GetValue(AddTaskCommandProperty); }
            set { SetValue(AddTaskCommandProperty, value); }
        }

        /// <summary>
        /// 删除提醒的命令
        /// </summary>
        public ICommand DeleteReminderCommand
        {
            get { return (ICommand)GetValue(DeleteReminderCommandProperty); }
            set { SetValue(DeleteReminderCommandProperty, value); }

        }
        /// <summary>
        /// 主题
        /// </summary>
        public string CurrentTheme
        {
            get { return (string)GetValue(CurrentThemeProperty); }
            set { SetValue(CurrentThemeProperty, value); }

        }

        public ICommand ConfigCommand
        {
            get { return (ICommand)GetValue(ConfigCommandProperty); }
            set { SetValue(ConfigCommandProperty, value); }

        }

        public string WaterMark
        {
            get { return (string)GetValue(WaterMarkProperty); }

            set { SetValue(WaterMarkProperty, value); }
        }

        public string ReminderInfo
        {
            get { return (string)GetValue(ReminderInfoProperty); }
            set { SetValue(ReminderInfoProperty, value); }

        }

        public ObservableCollection<StringContentInfo> ThemeList
        {
            get { return (ObservableCollection<StringContentInfo>)GetValue(ThemeListProperty); }
            set { SetValue(ThemeListProperty, value); }
        }

        public ObservableCollection<StringContentInfo> ProjectList
        {
            get { return (ObservableCollection<StringContentInfo>)GetValue(ProjectListProperty); }
            set { SetValue(ProjectListProperty, value); }
        }

        public ObservableCollection<StringContentInfo> ContextList
        {
            get { return (ObservableCollection<StringContentInfo>)GetValue(ContextListProperty); }
            set { SetValue(ContextListProperty, value); }
        }
        public ObservableCollection<StringContentInfo> TagList
        {
            get { return (ObservableCollection<StringContentInfo>)GetValue(TagListProperty); }
            set { SetValue(TagListProperty, value); }
        }
        public ObservableCollection<StringContentInfo> BoxList
        {
            get { return (ObservableCollection<StringContentInfo>)GetValue(BoxListProperty); }
            set { SetValue(BoxListProperty, value); }
        }

        public ObservableCollection<StringContentInfo> PriorityList
        {
            get { return (ObservableCollection<StringContentInfo>)GetValue(PriorityListProperty); }
            set { SetValue(PriorityListProperty, value); }
        }

        public bool IsReminderVisible
        {
            get { return (bool)GetValue(IsReminderVisibleProperty); }
            set { SetValue(IsReminderVisibleProperty, value); }
        }

        public ICommand CheckShieldUserList
        {
            get { return (ICommand)GetValue(CheckShieldUserListProperty); }
            set { SetValue(CheckShieldUserListProperty, value); }
        }


        /// <summary>
        /// Points the default style key at this type, so WPF looks up a QuickAddBar style, and that
        /// style must supply the named parts.
        /// </summary>
        static QuickAddBar()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuickAddBar), new FrameworkPropertyMetadata(typeof(QuickAddBar)));
        }
        /// <summary>
        /// Attaches handlers to the template parts and caches the popup, panel and list box. The
        /// template must contain a ToggleButton named PART_OpenDetail; the other parts are wired
        /// only when found.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            Grid gdMain = GetTemplateChild("gdMainLayer") as Grid;
            if (gdMain != null)
            {
                gdMain.MouseEnter += gdMainLayer_MouseEnter;
                gdMain.MouseLeave += gdMainLayer_MouseLeave;
            }
            contentTb = GetTemplateChild(PART_TaskInfo) as TextBox;
            if (contentTb != null)
            {
                contentTb.KeyDown += txtTaskInfo_KeyDown;
                contentTb.KeyUp += txtTaskInfo_KeyUp;
                contentTb.PreviewKeyDown += txtTaskInfo_PreviewKeyDown;
                contentTb.TextChanged += txtTaskInfo_TextChanged;
            }
            Grid gdSelect = GetTemplateChild("gdSelectLayer") as Grid;
            if (gdSelect != null)
                gdSelect.MouseLeftButtonUp += gdSelectLayer_MouseLeftButtonUp;
            _popup = GetTemplateChild("popup") as Popup;
            startOnPanel = GetTemplateChild("startOnPanel") as StackPanel;
            selectionListbox = GetTemplateChild("selectionListbox") as ListBox;

            if (CheckShieldUserList != null)
            {
                CheckShieldUserList.Execute(null);
            }
            // Each ResetCurrentTheme message returns to the first ThemeList entry; with a null or
            // empty ThemeList only the index is reset.
            Messenger.Default.Register<Ralvinia.Resources.Messages.ResetCurrentTheme>(this, m =>
            {
                _currPos = 0;
                if (ThemeList != null && ThemeList.Count > 0) CurrentTheme = ThemeList[_currPos].Value;
            });
            ToggleButton btnOpenDetail = GetTemplateChild("PART_OpenDetail") as ToggleButton;
            btnOpenDetail.Click += btnOpenDetails_Click;

            bool isReminderVisible = IsReminderVisible;
        }

        private string preTaskDetail = "";

        /// <summary>
        /// 切换detail模式的时候
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOpenDetails_Click(object sender, RoutedEventArgs e)
        {
            // Checking the toggle resets the theme to the first entry and focuses the text box, so
            // ThemeList must hold at least one entry then; unchecking does nothing here.
            bool? openDetails = (sender as ToggleButton).IsChecked;
            if (openDetails == true)
            {
                _currPos = 0;
                CurrentTheme = ThemeList[_currPos].Value;
                contentTb.Focus();
            }
        }

        #region UI事件

        /// <summary>
        /// Restores the border's resting background and border brushes when the mouse leaves the
        /// main grid.
        /// </summary>
        private void gdMainLayer_MouseLeave(object sender, MouseEventArgs e)
        {
            object currDataObject = DataContext;

            Border MainBorder = this.GetTemplateChild("border") as Border;
            if (MainBorder != null)
            {
                BrushConverter brushConverter =
                    new System.Windows.Media.BrushConverter();
                Brush brush = (Brush)brushConverter.ConvertFrom("#fafaf9");
                MainBorder.Background = brush;
                MainBorder.BorderBrush = (Brush)brushConverter.ConvertFrom("#FFE0E0E0");
            }
        }

        /// <summary>
        /// Applies highlight brushes to the template's border while the mouse is over the main
        /// grid; MouseLeave undoes this.
        /// </summary>
        private void gdMainLayer_MouseEnter(object sender, MouseEventArgs e)
        {
            Border MainBorder = this.GetTemplateChild("border") as Border;
            if (MainBorder != null)
            {
                BrushConverter brushConverter =
                    new System.Windows.Media.BrushConverter();
                Brush brush = (Brush)brushConverter.ConvertFrom("#edf6ff");
                MainBorder.Background = brush;
                MainBorder.BorderBrush = Brushes.LightBlue;
            }
        }
        /// <summary>
        /// Handles Enter in three ways, checked in order: empty or whitespace text with the popup
        /// closed steps the theme, an open popup accepts the current choice, and otherwise the text
        /// is submitted. Other keys pass through.
        /// </summary>
        private void txtTaskInfo_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (e.Key == Key.Return && !_popup.IsOpen && string.IsNullOrEmpty(tb.Text.Trim()))
            {
                //使其支持两个主题下发生跳转
                //0的情况下，支持向下跳转0->1
                //1的情况下，支持向上跳转1->0;
                if (ThemeList != null && ThemeList.Count >= _currPos)
                {
                    // Stops at the last theme. With two themes, _currPos goes from 0 to 1, and
                    // later presses return here without setting Handled.
                    if (_currPos >= ThemeList.Count - 1) return;
                    CurrentTheme = ThemeList[++_currPos].Value;
                }
                e.Handled = true;
            }
            else if (e.Key == Key.Return && _popup.IsOpen)
            {
                string newItem = string.Empty;
                if (_isCreatingNewItem)
                {
                    newItem = _newItemName;
                }
                else
                {
                    // Takes the highlighted entry; an open popup always has one selected.
                    newItem = popupItemsData.FirstOrDefault(p => p.IsSelected).Name;
                }

                // Must be set before Text is assigned, because that assignment raises TextChanged
                // at once and would otherwise parse the inserted name as a new token.
                _isEnter = true;

                // Keeping Substring(0, atStart + 2) keeps the text up to and including the space,
                // plus the symbol. For "Buy milk #wo" with the caret at 12, atStart is 8 and the
                // kept prefix is "Buy milk #", so choosing Work gives "Buy milk #Work ". With no
                // space, atStart is -1 and only the leading symbol is kept.
                int atStart = contentTb.Text.LastIndexOf(' ', contentTb.CaretIndex - 1);
                string afterCaret = contentTb.Text.Substring(contentTb.CaretIndex);
                // replacing selected popup symbol with the new item
                contentTb.Text = contentTb.Text.Substring(0, atStart + 2) + newItem + " " + afterCaret;


                // Puts the caret right after the inserted name and its trailing space, ahead of
                // any text that followed the old caret.
                contentTb.CaretIndex = contentTb.Text.Length - afterCaret.Length;

                // Stores the choice: priority and box store the Key matching the chosen Value, and
                // tags are not stored here.
                switch (_popupType)
                {
                    case PopupTypeEnum.Porject:
                        _projectName = newItem;
                        break;
                    case PopupTypeEnum.Context:
                        _contextName = newItem;
                        break;
                    case PopupTypeEnum.Tag:
                        //暂时只添加一个标签
                        break;
                    case PopupTypeEnum.Priority:
                        _priority = GetSelectKeyByValue(PriorityList, newItem);
                        _priorityString = newItem;
                        break;
                    case PopupTypeEnum.Box:
                        _boxType = GetSelectKeyByValue(BoxList, newItem);
                        break;
                }


                popupItemsData = null;
                _popup.IsOpen = false;
                e.Handled = false;
                // Marks Enter as consumed so the TextBox does nothing further with it.
                e.Handled = true;
            }

            else if (e.Key == Key.Return && !_popup.IsOpen)
            {
                // preTaskDetail is captured in PreviewKeyDown, which runs before KeyDown for the
                // same key, so the text is submitted only when it is non-empty and unchanged since
                // this key press began.
                if (preTaskDetail != ""&&preTaskDetail==contentTb.Text)
                {
                    string tempStr = contentTb.Text;
                    // Clearing first raises TextChanged with empty text, which closes any popup;
                    // the command gets the text saved just before.
                    contentTb.Text = string.Empty;
                    AddTaskCommand.Execute(tempStr);
                }

                e.Handled = true;
            }
        }

        /// <summary>
        /// Maps a shown Value back to the Key of the first entry that matches; when nothing matches
        /// it returns 1, so an unknown priority or box name becomes key 1. The list must not be
        /// null.
        /// </summary>
        private int GetSelectKeyByValue(ObservableCollection<StringContentInfo> list, string aimValue)
        {
            var temp = list.FirstOrDefault(P => P.Value.Equals(aimValue));
            if (temp == null) return 1;
            return temp.Key;
        }

        /// <summary>
        /// 文本框发生改变后
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtTaskInfo_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb == null) return;
            // hiding the popup when the atsymbol has been deleted
            if (tb.Text.Length == 0)
            {
                // Emptied text always closes the popup, whatever symbol was active.
                _popup.IsOpen = false;
                popupItemsData = null;
            }
            // on textbox carriage return, the text gets changed so we need to ignore the first textchanged event after _isEnter is set to true
            else if (_isEnter)
            {
                // Uses up the flag set by KeyDown's Enter handling; the inserted text is not
                // parsed.
                _isEnter = false;
            }
            else
            {

                //去掉之前的字符
                int atStartIndex;

                // The token starts at index 0 when the text has no spaces, and otherwise at the
                // last space before the caret, so it keeps that leading space. If the text has
                // spaces but none before the caret, LastIndexOf gives -1 and nothing happens.
                if (!tb.Text.Contains(" "))
                {
                    atStartIndex = 0;
                }
                else if (tb.CaretIndex < 1)
                {
                    return;
                }
                else
                {
                    atStartIndex = tb.Text.LastIndexOf(' ', tb.CaretIndex - 1);
                }

                if (atStartIndex == -1)
                {
                    return;
                }


                // For "Buy milk #wo" with the caret at the end, symbolText is " #wo", which is
                // trimmed to "#wo" for the prefix test.
                string symbolText = tb.Text.Substring(atStartIndex, tb.CaretIndex - atStartIndex);
                //第一种情况:弹出窗是关闭的状态
                if (!_popup.IsOpen)
                {
                    // A closed popup opens only when the token starts with one of the five
                    // symbols; each branch copies the Key and Value of the matching list, which
                    // must not be null, into popupItemsDataTemp.
                    if (symbolText.Trim().StartsWith(PROJECTSYMBOL))
                    {
                        _popupType = PopupTypeEnum.Porject;

                        popupItemsDataTemp = new List<SelectionItem>();
                        foreach (StringContentInfo item in ProjectList)
                        {
                            popupItemsDataTemp.Add(new SelectionItem() { Key = item.Key, Name = item.Value, IsSelected = false });
                        }

                        _isStartOnOpen = false;
                    }

                    else if (symbolText.Trim().StartsWith(CONTEXTSYMBOL))
                    {
                        _popupType = PopupTypeEnum.Context;

                        popupItemsDataTemp = new List<SelectionItem>();
                        foreach (StringContentInfo item in ContextList)
                        {
                            popupItemsDataTemp.Add(new SelectionItem() { Key = item.Key, Name = item.Value, IsSelected = false });
                        }

                        _isStartOnOpen = false;
                    }

                    else if (symbolText.Trim().StartsWith(TAGSYMBOL))
                    {
                        _popupType = PopupTypeEnum.Tag;

                        popupItemsDataTemp = new List<SelectionItem>();
                        foreach (StringContentInfo item in TagList)
                        {
                            popupItemsDataTemp.Add(new SelectionItem() { Key = item.Key, Name = item.Value, IsSelected = false });
                        }

                        _isStartOnOpen = false;
                    }

                    else if (symbolText.Trim().StartsWith(PRIORITYSYMBOL))
                    {
                        _popupType = PopupTypeEnum.Priority;

                        popupItemsDataTemp = new List<SelectionItem>();
                        foreach (StringContentInfo item in PriorityList)
                        {
                            popupItemsDataTemp.Add(new SelectionItem() { Key = item.Key, Name = item.Value, IsSelected = false });
                        }

                        _isStartOnOpen = false;
                    }

                    else if (symbolText.Trim().StartsWith(BOXSYMBOL))
                    {
                        _popupType = PopupTypeEnum.Box;

                        popupItemsDataTemp = new List<SelectionItem>();
                        foreach (StringContentInfo item in BoxList)
                        {
                            popupItemsDataTemp.Add(new SelectionItem() { Key = item.Key, Name = item.Value, IsSelected = false });
                        }
                        _isStartOnOpen = true;
                    }

                    else
                    {
                        // Any other token leaves the popup closed.
                        _isStartOnOpen = false;
                        return;
                    }

                    //文字未过滤之前，在弹出窗上显示
                    popupItemsData = new ObservableCollection<SelectionItem>();
                    // Opening filters by case-insensitive substring of the text after the symbol,
                    // so a bare "#" matches every entry. These copies carry only Name, not Key.
                    foreach (SelectionItem item in popupItemsDataTemp)
                    {
                        if (item.Name.ToLower().Contains(symbolText.ToLower().Trim().Substring(1)))
                        {
                            popupItemsData.Add(new SelectionItem() { Name = item.Name, IsSelected = false });
                        }
                    }

                    // The popup opens only when something matched, with the first entry
                    // highlighted. Otherwise it stays closed, and the next edit tests the token
                    // again.
                    if (popupItemsData.Count > 0)
                    {
                        popupItemsData[0].IsSelected = true;
                        ShowPopup(tb.GetRectFromCharacterIndex(tb.CaretIndex, true), popupItemsData);
                    }
                }
                //第二种情况:弹出窗是打开的行为
                else
                {
                    //文本框的值被清空的情况
                    if (string.IsNullOrWhiteSpace(symbolText))
                    {
                        // A whitespace token, such as right after typing a space, closes the popup
                        // and ends the selection.
                        _popup.IsOpen = false;
                        popupItemsData = null;
                    }
                    else
                    {
                        // Refills the same collection in place, so the ListBox bound in ShowPopup
                        // sees the change without a new ItemsSource.
                        popupItemsData.Clear();

                        _isCreatingNewItem = false;

                        foreach (SelectionItem item in popupItemsDataTemp)
                        {
                            // While the popup is open, filtering uses a case-insensitive prefix
                            // match instead of the substring match used on opening; reused items
                            // are deselected before being added.
                            if (item.Name.ToLower().StartsWith(symbolText.ToLower().Trim().Substring(1)))
                            {
                                item.IsSelected = false;
                                popupItemsData.Add(item);
                            }
                        }

                        //过滤后，没有数据的情况处理情况
                        if (popupItemsData.Count == 0)
                        {
                            // With no prefix match, project, context and tag offer one selected
                            // create entry. For the text "#xyz", _newItemName is "xyz" and the
                            // label reads "+Create Project 'xyz'".
                            if (_popupType == PopupTypeEnum.Porject)
                            {
                                _isCreatingNewItem = true;
                                _newItemName = symbolText.TrimStart().Substring(1);
                                popupItemsData.Add(new SelectionItem() { Name = string.Format("+{0} '{1}'", "Create Project", symbolText.Substring(1)), IsSelected = true });
                            }
                            else if (_popupType == PopupTypeEnum.Context)
                            {
                                _isCreatingNewItem = true;
                                _newItemName = symbolText.TrimStart().Substring(1);
                                popupItemsData.Add(new SelectionItem() { Name = string.Format("+{0} '{1}'", "Create Context", symbolText.Substring(1)), IsSelected = true });
                            }
                            else if (_popupType == PopupTypeEnum.Tag)
                            {
                                _isCreatingNewItem = true;
                                _newItemName = symbolText.TrimStart().Substring(1);
                                popupItemsData.Add(new SelectionItem() { Name = string.Format("+{0} '{1}'", "Create Tag", symbolText.Substring(1)), IsSelected = true });
                            }
                            else
                            {
                                // Priority and box accept only existing values, so an unmatched
                                // filter closes the popup.
                                _popup.IsOpen = false;
                                _isCreatingNewItem = false;
                                _newItemName = string.Empty;
                            }
                        }
                        else
                        {
                            // Highlights the first match again and re-anchors the popup at the
                            // moved caret.
                            popupItemsData[0].IsSelected = true;
                            ShowPopup(tb.GetRectFromCharacterIndex(tb.CaretIndex, true), popupItemsData);
                        }
                    }

                }
            }
        }
        /// <summary>
        /// Saves the text before KeyDown runs for the same key press; KeyDown's submit branch
        /// compares the text against this copy.
        /// </summary>
        private void txtTaskInfo_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            preTaskDetail = contentTb.Text;
        }

        /// <summary>
        /// Do not know how to outsource this to any other function so it has to be here 
        /// (when Keybinding command is executed the focus is taken away from listbox and the ScrollInto View doesn't work)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtTaskInfo_KeyUp(object sender, KeyEventArgs e)
        {
            // Down moves the highlight to the next entry and wraps around: with 3 entries, index 2
            // goes to 0. The list box then scrolls that entry into view.
            if (e.Key == Key.Down && _popup.IsOpen)
            {
                for (int i = 0; i < popupItemsData.Count; i++)
                {
                    if (popupItemsData[i].IsSelected)
                    {
                        popupItemsData[i].IsSelected = false;
                        popupItemsData[(i + 1) % popupItemsData.Count].IsSelected = true;
                        selectionListbox.ScrollIntoView(popupItemsData[(i + 1) % popupItemsData.Count]);
                        break;
                    }
                }
            }
            else if (e.Key == Key.Up && _popup.IsOpen)
            {
                for (int i = 0; i < popupItemsData.Count; i++)
                {
                    if (popupItemsData[i].IsSelected)
                    {
                        popupItemsData[i].IsSelected = false;
                        // Up wraps the other way, so index 0 goes to the last entry.
                        int iCurIndex = i <= 0 ? popupItemsData.Count - 1 : i - 1;
                        popupItemsData[iCurIndex].IsSelected = true;
                        selectionListbox.ScrollIntoView(popupItemsData[iCurIndex]);
                        break;
                    }
                }

            }
        }
        private void gdSelectLayer_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

        }


        #endregion

        #region 辅助方法
        /// <summary>
        /// 显示弹出窗口
        /// </summary>
        /// <param name="placementRect"></param>
        /// <param name="itemsSource"></param>
        private void ShowPopup(Rect placementRect, ObservableCollection<SelectionItem> itemsSource)
        {
            // Anchors the popup to the caret, using the trailing edge of the character at the
            // caret index measured relative to the text box, then binds the entries and opens it.
            _popup.PlacementTarget = contentTb;
            _popup.PlacementRectangle = placementRect;
            selectionListbox.ItemsSource = itemsSource;
            _popup.IsOpen = true;
        }

        #endregion
    }
}
