/*
 * Turns a single line of typed text into a task. Typing a token that starts with #, @, &, ! or ^
 * opens a popup of matching projects, contexts, tags, priorities or boxes. Arrow keys move the
 * highlight, and Enter or a click writes the chosen name back into the token. A later Enter, with
 * the popup closed, splits the whole line into the fields of the held Task and shows a prompt,
 * then sends the task through the MvvmLight messenger and starts a fresh one. The _isEnter flag
 * lets the handlers that rewrite the text stop TextChanged from reopening the popup.
 * popupItemsDataTemp and popupItemsData hold the full and the filtered lists, and _popupType says
 * which kind of list is showing.
 */
using Pelrovel.DataAccess.Util;
using System;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using Pelrovel.im.ViewModel;
using System.Collections.Generic;
using System.Linq;
using Pelrovel.DataAccess.Common;
using System.Windows.Controls;
using Pelrovel.im.Utility;
using System.Collections.ObjectModel;
using Pelrovel.DataAccess;
using Pelrovel.Business;
using Ralvinia.Resources.Controls;
using System.Windows.Threading;
using Pelrovel.im.View.BaseContentControl;

namespace Pelrovel.im.View
{
    public partial class SmartAddTaskDialog : PelrovelWindow
    {
        /// <summary>
        /// Prefix symbols that mark a token's kind. The popup logic and the final parse both test
        /// tokens with StartsWith against these, and selectItem and contentTb_KeyDown repeat the
        /// same five characters as literals.
        /// </summary>
        readonly string PROJECTSYMBOL = "#";
        readonly string CONTEXTSYMBOL = "@";
        readonly string TAGSYMBOL = "&";
        readonly string PRIORITYSYMBOL = "!";
        readonly string BOXSYMBOL = "^";

        /// <summary>
        /// Text of the box as captured by contentTb_PreviewKeyDown; the final parse runs only when
        /// this is non-empty and equals the current text.
        /// </summary>
        string preTaskDetail = "";
        /// <summary>
        /// Task being filled by the current line; fields chosen from the popup and fields parsed on
        /// the last Enter accumulate here until it is sent and replaced.
        /// </summary>
        Task _task;

        string filterString = string.Empty;
        /// <summary>
        /// Filtered list bound to selectionListbox; it is null whenever the popup has been closed
        /// by emptying the text or confirming a choice.
        /// </summary>
        ObservableCollection<SelectionItem> popupItemsData = null;
        /// <summary>
        /// Full unfiltered list for the current popup kind, built once when the popup opens and
        /// refiltered by prefix on each later keystroke.
        /// </summary>
        List<SelectionItem> popupItemsDataTemp = null;
        /// <summary>
        /// Set just before a handler changes contentTb.Text itself, so that the next TextChanged
        /// clears it and returns without touching the popup.
        /// </summary>
        bool _isEnter;
        /// <summary>
        /// Kind of list shown, which decides the Task field that an Enter selection writes to and
        /// whether a "create" entry may be offered.
        /// </summary>
        PopupTypeEnum _popupType;

        /// <summary>
        /// True only for the box list; ShowPopup uses it to show startOnPanel.
        /// </summary>
        bool _isStartOnOpen;

        /// <summary>
        /// True while the popup shows only the synthetic "+Create ..." entry, so a selection
        /// inserts _newItemName instead of a list item's name.
        /// </summary>
        bool _isCreatingNewItem;

        string _newItemName;

        /// <summary>
        /// The passed task receives every field chosen or parsed until the first successful add
        /// replaces it.
        /// </summary>
        public SmartAddTaskDialog(Task task)
        {
            InitializeComponent();
            _task = task;
            // Announces the closed dialog by sending the instance itself to recipients registered
            // for SmartAddTaskDialog messages.
            Closed += (o, e) =>
            {
                Messenger.Default.Send<SmartAddTaskDialog>(this);
            };
        }

        /// <summary>
        /// Lets the window be dragged by its header; DragMove needs the left button held, which
        /// this event guarantees.
        /// </summary>
        private void headerGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// Closing here also raises Closed, so the messenger notification is sent on Escape too.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Moves the popup highlight on key up, wrapping at both ends, and scrolls the new item
        /// into view. Only one item is expected to be selected, so each loop stops at the first
        /// hit.
        /// </summary>
        private void contentTb_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down && popup.IsOpen)
            {
                for (int i = 0; i < popupItemsData.Count; i++)
                {
                    if (popupItemsData[i].IsSelected)
                    {
                        popupItemsData[i].IsSelected = false;
                        // Modulo wraps past the end, e.g. with 3 items and index 2 selected, Down
                        // selects (2+1)%3 = 0.
                        popupItemsData[(i + 1) % popupItemsData.Count].IsSelected = true;
                        selectionListbox.ScrollIntoView(popupItemsData[(i + 1) % popupItemsData.Count]);
                        break;
                    }
                }
            }
            else if (e.Key == Key.Up && popup.IsOpen)
            {
                for (int i = 0; i < popupItemsData.Count; i++)
                {
                    if (popupItemsData[i].IsSelected)
                    {
                        popupItemsData[i].IsSelected = false;
                        // Up from index 0 wraps to the last item, Count-1.
                        int tempI = i <= 0 ? (popupItemsData.Count - 1) : i - 1;
                        popupItemsData[tempI].IsSelected = true;
                        selectionListbox.ScrollIntoView(popupItemsData[tempI]);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// A click in the popup's item template confirms the item under the mouse through the same
        /// path as a typed selection.
        /// </summary>
        private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            selectItem();
        }

        /// <summary>
        /// Confirms a popup choice by mouse: closes the popup, then replaces the text between the
        /// token's symbol and the caret with the chosen name and appends a space. Only the text
        /// changes here; the task's fields are set when the finished line is parsed.
        /// </summary>
        private void selectItem()
        {
            popup.IsOpen = false;

            string selectString = string.Empty;
            // A create-entry name may still start with its symbol (see the TextChanged handler),
            // so a leading symbol character is removed before insertion.
            if (_isCreatingNewItem)
            {
                selectString = (_newItemName.Length > 0 && "#@&!^".IndexOf(_newItemName[0]) >= 0) ? _newItemName.Substring(1) : _newItemName;
            }
            else
            {
                selectString = (selectionListbox.SelectedItem as SelectionItem).Name;
            }

            // Scans left from the caret for the nearest space; leftNumber ends as that space's
            // index, or -1 when the scan reaches the start without one.
            int caretIndex = contentTb.CaretIndex;
            int leftNumber = 0;
            int index = caretIndex;
            while ((index = index - 1) >= 0)
            {
                if (contentTb.Text[index] == ' ')
                {
                    leftNumber = index;
                    break;
                }

                // A token at the very start of the text has no space before it; -1 makes
                // leftNumber+2 point just past its symbol at index 0.
                if (index == 0)
                {
                    leftNumber = -1;
                }
            }

            // Keeps the space and symbol and replaces what follows. For "buy #wo" with the caret
            // at 7, the space is at 3, so 2 characters from index 5 are removed and "Work"
            // inserted, giving "buy #Work".
            contentTb.Text = contentTb.Text.Remove(leftNumber + 2, caretIndex - leftNumber - 2).Insert(leftNumber + 2, selectString);
            // The flag is set after the first assignment, so it is the TextChanged raised by
            // appending the space below that returns early.
            _isEnter = true;
            contentTb.CaretIndex = caretIndex + selectString.Length;
            // The trailing space ends the token, and the caret moves to the end so typing
            // continues after it.
            contentTb.Text = contentTb.Text + " ";
            contentTb.CaretIndex = contentTb.Text.Length;

            contentTb.Focus();
        }

        /// <summary>
        /// Drives the popup from the token under the caret. When the popup is closed, it opens a
        /// list if the token starts with a known symbol. When it is open, it refilters the stored
        /// list or offers to create a new project, context or tag.
        /// </summary>
        private void contentTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Emptied text (including the clear after a successful add) closes the popup and drops
            // its list.
            if (contentTb.Text.Length == 0)
            {
                popup.IsOpen = false;
                popupItemsData = null;
                return;
            }

            // Skips the one TextChanged caused by a programmatic rewrite after a selection.
            if (_isEnter)
            {
                _isEnter = false;
                return;
            }

            // Finds where the current token starts: the last space at or before the character left
            // of the caret. With no space anywhere the token starts at 0; a caret at 0, or spaces
            // only after the caret, leave -1 and nothing happens.
            int lastIndexOf = -1;
            if (contentTb.Text.Contains(" "))
            {
                lastIndexOf = contentTb.CaretIndex < 1 ? -1 : contentTb.Text.LastIndexOf(' ', contentTb.CaretIndex - 1);
            }
            else
            {
                lastIndexOf = 0;
            }
            if (lastIndexOf == -1)
            {
                return;
            }

            // Token from its start to the caret, including the leading space when there is one, so
            // later checks Trim it before testing the symbol.
            string IndexOfSubString = contentTb.Text.Substring(lastIndexOf, contentTb.CaretIndex - lastIndexOf);
            if (!popup.IsOpen)
            {
                // Projects list the active ones first and then the inactive ones, each group
                // sorted by ProjectListComparer; projects with any other status are left out.
                if (IndexOfSubString.Trim().StartsWith(PROJECTSYMBOL))
                {
                    _popupType = PopupTypeEnum.Porject;
                    List<Task> projects = Service.GetProjects();

                    var actives = projects.Where(p => p.Status == "active").
                        ToList();

                    actives.Sort(ProjectListComparer.GetInstance());

                    popupItemsDataTemp = new List<SelectionItem>();
                    actives.ForEach(
                        p => popupItemsDataTemp.Add(new SelectionItem
                        {
                            Name = p.Title,
                            IsSelected = false
                        }));
                    var inactives = projects.Where(p => p.Status == "inactive").
                        ToList();

                    inactives.Sort(ProjectListComparer.GetInstance());

                    inactives.ForEach(
                        p => popupItemsDataTemp.Add(new SelectionItem
                        {
                            Name = p.Title,
                            IsSelected = false
                        }));
                    _isStartOnOpen = false;
                }
                else if (IndexOfSubString.Trim().StartsWith(CONTEXTSYMBOL))
                {
                    _popupType = PopupTypeEnum.Context;
                    popupItemsDataTemp = new List<SelectionItem>();
                    Service.GetContexts().ForEach(
                        p => popupItemsDataTemp.Add(new SelectionItem
                        {
                            Name = p.Name,
                            IsSelected = false
                        }));
                    _isStartOnOpen = false;
                }
                else if (IndexOfSubString.Trim().StartsWith(TAGSYMBOL))
                {
                    _popupType = PopupTypeEnum.Tag;
                    popupItemsDataTemp = new List<SelectionItem>();
                    Service.GetTags().ForEach(
                        p => popupItemsDataTemp.Add(new SelectionItem
                        {
                            Name = p.Name,
                            IsSelected = false
                        }));
                    _isStartOnOpen = false;
                }
                else if (IndexOfSubString.Trim().StartsWith(PRIORITYSYMBOL))
                {
                    _popupType = PopupTypeEnum.Priority;
                    List<string> priorityList = new List<string>();
                    priorityList.Add(App.Message(PriorityEnum.Low.ToString()));
                    priorityList.Add(App.Message(PriorityEnum.Medium.ToString()));
                    priorityList.Add(App.Message(PriorityEnum.High.ToString()));

                    popupItemsDataTemp = new List<SelectionItem>();
                    priorityList.ForEach(
                        p => popupItemsDataTemp.Add(new SelectionItem
                        {
                            Name = p,
                            IsSelected = false
                        }));
                    _isStartOnOpen = false;
                }
                else if (IndexOfSubString.Trim().StartsWith(BOXSYMBOL))
                {
                    // The box list offers five fixed boxes by their localized names; Inbox and
                    // Scheduled are not listed.
                    _popupType = PopupTypeEnum.Box;
                    List<string> boxList = new List<string>();
                    boxList.Add(App.Message(BoxTypes.Today.ToString()));
                    boxList.Add(App.Message(BoxTypes.Next.ToString()));
                    boxList.Add(App.Message(BoxTypes.Tomorrow.ToString()));
                    boxList.Add(App.Message(BoxTypes.Someday.ToString()));
                    boxList.Add(App.Message(BoxTypes.Waiting.ToString()));

                    popupItemsDataTemp = new List<SelectionItem>();
                    boxList.ForEach(
                        p => popupItemsDataTemp.Add(new SelectionItem
                        {
                            Name = p,
                            IsSelected = false
                        }));
                    // Only the box list shows the start-on panel.
                    _isStartOnOpen = true;
                }
                else
                {
                    // A token without a known symbol leaves the popup closed.
                    _isStartOnOpen = false;
                    return;
                }

                // The first filter uses a case-insensitive substring match on the text after the
                // symbol, copying the items. A bare "#" gives an empty search string, which every
                // name contains, so all items appear.
                popupItemsData = new ObservableCollection<SelectionItem>();
                foreach (SelectionItem each in popupItemsDataTemp)
                {
                    if (each.Name.ToLower().Contains(IndexOfSubString.ToLower().Trim().Substring(1)))
                    {
                        popupItemsData.Add(new SelectionItem { Name = each.Name, IsSelected = false });
                    }
                }
                if (popupItemsData.Count > 0)
                {
                    popupItemsData[0].IsSelected = true;
                    // The popup opens only if something matched, anchored at the caret's on-screen
                    // rectangle, with the first item highlighted.
                    ShowPopup(contentTb.GetRectFromCharacterIndex(contentTb.CaretIndex, true), popupItemsData);
                }
            }
            else
            {
                // A whitespace-only token, such as the lone space just typed after a name, closes
                // the popup and ends create mode.
                if (String.IsNullOrWhiteSpace(IndexOfSubString))
                {
                    popup.IsOpen = false;
                    popupItemsData = null;
                    _isCreatingNewItem = false;
                    return;
                }

                // Clearing and refilling the same collection that is bound as ItemsSource updates
                // the open list in place.
                popupItemsData.Clear();
                _isCreatingNewItem = false;

                foreach (SelectionItem each in this.popupItemsDataTemp)
                {
                    // While the popup is open, filtering is by case-insensitive prefix rather than
                    // substring, reusing the stored item objects.
                    if (each.Name.ToLower().StartsWith(IndexOfSubString.ToLower().Trim().Substring(1)))
                    {
                        each.IsSelected = false;
                        popupItemsData.Add(each);
                    }
                }


                // With no match, projects, contexts and tags get one highlighted "+Create ...
                // 'name'" entry. Priorities and boxes close the popup, since they have fixed
                // values.
                if (popupItemsData.Count == 0)
                {
                    if (_popupType == PopupTypeEnum.Porject)
                    {
                        _isCreatingNewItem = true;
                        // Substring(1) drops the first character of the untrimmed token; when that
                        // is a leading space the symbol stays, e.g. " #Home" gives "#Home", and
                        // both selection paths strip it afterwards.
                        _newItemName = IndexOfSubString.Substring(1);
                        popupItemsData.Add(new SelectionItem { Name = String.Format("+{0} '{1}'", App.Message("CreateProject"), IndexOfSubString.Substring(1)), IsSelected = true });
                    }
                    else if (_popupType == PopupTypeEnum.Context)
                    {
                        _isCreatingNewItem = true;
                        _newItemName = IndexOfSubString.Substring(1);
                        popupItemsData.Add(new SelectionItem { Name = String.Format("+{0} '{1}'", App.Message("CreateContext"), IndexOfSubString.Substring(1)), IsSelected = true });
                    }
                    else if (_popupType == PopupTypeEnum.Tag)
                    {
                        _isCreatingNewItem = true;
                        _newItemName = IndexOfSubString.Substring(1);
                        popupItemsData.Add(new SelectionItem { Name = String.Format("+{0} '{1}'", App.Message("CreateTag"), IndexOfSubString.Substring(1)), IsSelected = true });
                    }
                    else
                    {
                        popup.IsOpen = false;
                        _isCreatingNewItem = false;
                        _newItemName = string.Empty;
                    }
                }
                else
                {
                    // Reapplies the highlight to the first match, since matched items were reset
                    // to unselected above.
                    popupItemsData[0].IsSelected = true;
                    ShowPopup(contentTb.GetRectFromCharacterIndex(contentTb.CaretIndex, true), popupItemsData);
                }
            }
        }

        /// <summary>
        /// Anchors the popup to the text box at the given rectangle, shows the start-on panel only
        /// for boxes, opens the popup and then binds the list.
        /// </summary>
        void ShowPopup(Rect placementRect, ObservableCollection<SelectionItem> itemsSource)
        {
            popup.PlacementTarget = contentTb as UIElement;
            popup.PlacementRectangle = placementRect;
            if (_isStartOnOpen)
            {
                startOnPanel.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                startOnPanel.Visibility = System.Windows.Visibility.Collapsed;
            }
            popup.IsOpen = true;
            selectionListbox.ItemsSource = itemsSource;
        }

        /// <summary>
        /// Toggles the help panel spDesc between visible and collapsed.
        /// </summary>
        private void imgTip_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (spDesc.Visibility == System.Windows.Visibility.Collapsed)
            {
                spDesc.Visibility = Visibility.Visible;
            }
            else
            {
                spDesc.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Runs before contentTb_KeyDown for the same key press, so on Enter it holds the text as
        /// it stands when that handler runs.
        /// </summary>
        private void contentTb_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            preTaskDetail = contentTb.Text;
        }

        /// <summary>
        /// Shows the localized "added to" message with the given name, then clears it after 3
        /// seconds. The wait runs on a background thread through the delegate's BeginInvoke, and
        /// the clearing is marshalled back to the UI thread with Dispatcher.BeginInvoke.
        /// </summary>
        void HandlerPrompt(string str)
        {
            promptTb.Text = string.Format(App.Message("SmartSuccessfullyAddedTo"), str);
            new Action(() =>
            {
                System.Threading.Thread.Sleep(3000);
                this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() =>
                {
                    promptTb.Text = string.Empty;
                }));
            }).BeginInvoke(null, null);
        }

        /// <summary>
        /// Same prompt as HandlerPrompt with a 2-second delay before clearing.
        /// </summary>
        void HandlerPrompt_Project(string projectName)
        {
            promptTb.Text = string.Format(App.Message("SmartSuccessfullyAddedTo"), projectName);
            new Action(() =>
            {
                System.Threading.Thread.Sleep(2000);
                this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() =>
                {
                    promptTb.Text = string.Empty;
                }));
            }).BeginInvoke(null, null);
        }

        /// <summary>
        /// Enter has two roles. With the popup open it confirms the highlighted item, rewrites the
        /// token and stores the choice on _task. With the popup closed it parses the whole line
        /// into _task and, if a title results, sends the task and starts a new one.
        /// </summary>
        private void contentTb_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && popup.IsOpen)
            {
                string selectString = string.Empty;
                // In create mode the typed name is inserted, minus any leading symbol that
                // survived from the token.
                if (_isCreatingNewItem)
                {
                    if (_newItemName.StartsWith("#") || _newItemName.StartsWith("@") || _newItemName.StartsWith("&")
                        || _newItemName.StartsWith("!") || _newItemName.StartsWith("^"))
                    {
                        selectString = _newItemName.Substring(1);
                    }
                    else
                    {
                        selectString = _newItemName;
                    }
                }
                else
                {
                    // Uses the item flagged IsSelected, which the arrow-key handler maintains,
                    // rather than the list box's own selection.
                    selectString = popupItemsData.FirstOrDefault(p => p.IsSelected).Name;
                }

                // Set before the text is rewritten so the TextChanged it raises does not reopen
                // the popup.
                _isEnter = true;

                int caretIndex = contentTb.CaretIndex;
                // Index of the space before the token, or -1 when the token starts the text, in
                // which case leftNumber+2 = 1 keeps the symbol at index 0.
                int leftNumber = contentTb.Text.LastIndexOf(' ', caretIndex - 1);

                // Keeps everything up to and including the symbol, inserts the name plus a space,
                // and keeps the text after the caret. "buy #wo" with the caret at 7 becomes "buy
                // #Work ".
                contentTb.Text = contentTb.Text.Substring(0, leftNumber + 2) + selectString + " " + contentTb.Text.Substring(caretIndex);
                // For that example the caret goes to 3+2+4+1 = 10, just after the added space.
                contentTb.CaretIndex = leftNumber + 2 + selectString.Length + 1;

                // Records the choice on _task now; the final parse later removes these exact
                // "#name", "@name" and "!name" strings from the text so they do not become title
                // words. Tag selections are not stored here and are picked up by the final parse.
                if (_popupType == PopupTypeEnum.Porject)
                {
                    _task.ProjectName = selectString;
                }
                else if (_popupType == PopupTypeEnum.Context)
                {
                    _task.ContextName = selectString;
                }
                else if (_popupType == PopupTypeEnum.Priority)
                {
                    // Priority and box names are compared with their localized messages, so the
                    // stored value depends on the exact text of the chosen item.
                    if (selectString == App.Message(PriorityEnum.None.ToString()))
                    {
                        _task.Priority = (int)PriorityEnum.None;
                    }
                    else if (selectString == App.Message(PriorityEnum.Low.ToString()))
                    {
                        _task.Priority = (int)PriorityEnum.Low;
                    }
                    else if (selectString == App.Message(PriorityEnum.Medium.ToString()))
                    {
                        _task.Priority = (int)PriorityEnum.Medium;
                    }
                    else if (selectString == App.Message(PriorityEnum.High.ToString()))
                    {
                        _task.Priority = (int)PriorityEnum.High;
                    }
                }
                else if (_popupType == PopupTypeEnum.Box)
                {
                    if (selectString == App.Message(BoxTypes.Inbox.ToString()))
                    {
                        _task.BoxType = BoxTypes.Inbox;
                    }
                    else if (selectString == App.Message(BoxTypes.Today.ToString()))
                    {
                        _task.BoxType = BoxTypes.Today;
                    }
                    else if (selectString == App.Message(BoxTypes.Next.ToString()))
                    {
                        _task.BoxType = BoxTypes.Next;
                    }
                    else if (selectString == App.Message(BoxTypes.Scheduled.ToString()))
                    {
                        _task.BoxType = BoxTypes.Scheduled;
                    }
                    else if (selectString == App.Message(BoxTypes.Someday.ToString()))
                    {
                        _task.BoxType = BoxTypes.Someday;
                    }
                    else if (selectString == App.Message(BoxTypes.Waiting.ToString()))
                    {
                        _task.BoxType = BoxTypes.Waiting;
                    }
                    else if (selectString == App.Message(BoxTypes.Tomorrow.ToString()))
                    {
                        _task.BoxType = BoxTypes.Tomorrow;
                    }
                }
                // Dropping the list and closing the popup makes the next Enter take the parse
                // branch.
                popupItemsData = null;
                popup.IsOpen = false;
                e.Handled = false;

                _isCreatingNewItem = false;
            }
            else if (e.Key == Key.Return && !popup.IsOpen && preTaskDetail != "" && preTaskDetail.Equals(contentTb.Text))
            {
                // Parses the finished line. Symbols already resolved through the popup are first
                // cut out of the text, which keeps multi-word names intact.
                string text = contentTb.Text;
                if (!string.IsNullOrWhiteSpace(_task.ProjectName))
                {
                    text = text.Replace(string.Format("{0}{1}", PROJECTSYMBOL, _task.ProjectName), "");
                }
                if (!string.IsNullOrWhiteSpace(_task.ContextName))
                {
                    text = text.Replace(string.Format("{0}{1}", CONTEXTSYMBOL, _task.ContextName), "");
                }
                if (!string.IsNullOrWhiteSpace(_task.PriorityString))
                {
                    text = text.Replace(string.Format("{0}{1}", PRIORITYSYMBOL, _task.PriorityString), "");
                }

                // Splitting on single spaces yields empty pieces for repeated spaces; those are
                // skipped below.
                List<string> items = text.Split(new char[] { ' ' }).ToList();
                for (int itemIndex = 0; itemIndex < items.Count; itemIndex++)
                {
                    string each = items[itemIndex];
                    if (string.IsNullOrWhiteSpace(each))
                    {
                        continue;
                    }

                    // The first project token is matched exactly against live project titles. If
                    // that fails, following words are appended one at a time until a title
                    // matches, and those words are consumed. "#Home Repair fix sink" with a live
                    // "Home Repair" project uses both words and leaves "fix sink" for the title.
                    if (each.StartsWith(PROJECTSYMBOL) && string.IsNullOrWhiteSpace(_task.ProjectName))
                    {
                        string tempProjectName = each.Substring(1);
                        if (Service.GetAllLiveProjects().Any(p => p.Title.Equals(tempProjectName)))
                        {
                            _task.ProjectName = tempProjectName;
                        }
                        else
                        {
                            for (int i = itemIndex + 1; i < items.Count; i++)
                            {
                                tempProjectName = string.Format("{0} {1}", tempProjectName, items[i]);
                                if (Service.GetAllLiveProjects().Any(p => p.Title.Equals(tempProjectName)))
                                {
                                    _task.ProjectName = tempProjectName;
                                    itemIndex = i;
                                    break;
                                }
                            }
                            // With no match at any length, the single word after the symbol
                            // becomes the project name, which the code after the loop treats as a
                            // new project.
                            if (string.IsNullOrWhiteSpace(_task.ProjectName))
                            {
                                _task.ProjectName = each.Substring(1);
                            }
                        }
                    }
                    else if (each.StartsWith(PROJECTSYMBOL) && string.IsNullOrWhiteSpace(_task.Title))
                    {
                        // A second project token is dropped only while the title is still empty;
                        // once a title exists it falls through to the end of the chain and is
                        // appended to the title.
                        continue;
                    }
                    else if (each.StartsWith(CONTEXTSYMBOL) && string.IsNullOrWhiteSpace(_task.ContextName))
                    {
                        // Contexts follow the same exact, then multi-word, then single-word
                        // fallback as projects, against live contexts.
                        string tempContextName = each.Substring(1);
                        if (Service.GetAllLiveContexts().Any(c => c.Name.Equals(tempContextName)))
                        {
                            _task.ContextName = tempContextName;
                        }
                        else
                        {
                            for (int i = itemIndex + 1; i < items.Count; i++)
                            {
                                tempContextName = string.Format("{0} {1}", tempContextName, items[i]);
                                if (Service.GetAllLiveContexts().Any(p => p.Name.Equals(tempContextName)))
                                {
                                    _task.ContextName = tempContextName;
                                    itemIndex = i;
                                    break;
                                }
                            }
                            if (string.IsNullOrWhiteSpace(_task.ContextName))
                            {
                                _task.ContextName = each.Substring(1);
                            }
                        }
                    }
                    else if (each.StartsWith(CONTEXTSYMBOL) && string.IsNullOrWhiteSpace(_task.Title))
                    {
                        continue;
                    }
                    else if (each.StartsWith(TAGSYMBOL))
                    {
                        // Tags are added without limit on symbol count but the list is capped at 5
                        // entries. A single-word match against existing tags is case-insensitive
                        // and stores the existing tag's own casing.
                        if (_task.TagList == null)
                        {
                            _task.TagList = new List<string>();
                        }
                        string tempTagName = each.Substring(1);
                        bool isLast = true;
                        if (Service.GetTags().Any(t => t.Name.ToLower().Equals(tempTagName.ToLower())) && _task.TagList.Count < 5 && !_task.TagList.Any(p => p.ToLower().Equals(tempTagName.ToLower())))
                        {
                            _task.TagList.Add(Service.GetTags().FirstOrDefault(t => t.Name.ToLower().Equals(tempTagName.ToLower())).Name);
                        }
                        else
                        {
                            // Multi-word tag matching and the duplicate checks from here on are
                            // case-sensitive, unlike the single-word check above.
                            for (int i = itemIndex + 1; i < items.Count; i++)
                            {
                                tempTagName = string.Format("{0} {1}", tempTagName, items[i]);
                                if (Service.GetTags().Any(p => p.Name.Equals(tempTagName)) && _task.TagList.Count < 5 && !_task.TagList.Contains(tempTagName))
                                {
                                    _task.TagList.Add(tempTagName);
                                    isLast = false;
                                    itemIndex = i;
                                    break;
                                }
                            }
                            // isLast stays true when no multi-word tag matched, so the single word
                            // is added as a new tag if the cap and duplicate checks allow.
                            if (isLast)
                            {
                                if (_task.TagList.Count < 5 && !_task.TagList.Contains(each.Substring(1)))
                                {
                                    _task.TagList.Add(each.Substring(1));
                                }
                            }
                        }
                    }
                    else if (each.StartsWith(PRIORITYSYMBOL))
                    {
                        // A priority token is consumed even when it matches no localized priority
                        // name, leaving the current priority unchanged.
                        string priorityString = each.Substring(1);
                        if (priorityString == App.Message(PriorityEnum.None.ToString()))
                        {
                            _task.Priority = (int)PriorityEnum.None;
                        }
                        else if (priorityString == App.Message(PriorityEnum.Low.ToString()))
                        {
                            _task.Priority = (int)PriorityEnum.Low;
                        }
                        else if (priorityString == App.Message(PriorityEnum.Medium.ToString()))
                        {
                            _task.Priority = (int)PriorityEnum.Medium;
                        }
                        else if (priorityString == App.Message(PriorityEnum.High.ToString()))
                        {
                            _task.Priority = (int)PriorityEnum.High;
                        }
                    }
                    else if (each.StartsWith(BOXSYMBOL))
                    {
                        List<string> boxList = new List<string>();
                        boxList.Add(App.Message(BoxTypes.Today.ToString()));
                        boxList.Add(App.Message(BoxTypes.Next.ToString()));
                        boxList.Add(App.Message(BoxTypes.Tomorrow.ToString()));
                        boxList.Add(App.Message(BoxTypes.Someday.ToString()));
                        boxList.Add(App.Message(BoxTypes.Waiting.ToString()));

                        // The box token is first tried as a date in the current culture; a parsed
                        // date sets StartAt and the Scheduled box.
                        string boxString = each.Substring(1);
                        DateTime _d;
                        if (DateTime.TryParse(boxString, out _d))
                        {
                            _task.StartAt = _d.TotalMilliseconds();
                            _task.BoxType = BoxTypes.Scheduled;
                        }
                        else
                        {
                            // Otherwise it must match one of the five listed box names
                            // case-insensitively; an unmatched box token is consumed without
                            // effect.
                            if (boxList.Any(p => p.ToLower().Equals(each.Substring(1).ToLower())))
                            {
                                string boxStringLowercase = each.Substring(1).ToLower();

                                if (App.Message(BoxTypes.Today.ToString()).ToLower().Equals(boxStringLowercase))
                                {
                                    _task.BoxType = BoxTypes.Today;
                                }
                                else if (App.Message(BoxTypes.Next.ToString()).ToLower().Equals(boxStringLowercase))
                                {
                                    _task.BoxType = BoxTypes.Next;
                                }
                                else if (App.Message(BoxTypes.Tomorrow.ToString()).ToLower().Equals(boxStringLowercase))
                                {
                                    _task.BoxType = BoxTypes.Tomorrow;
                                }
                                else if (App.Message(BoxTypes.Someday.ToString()).ToLower().Equals(boxStringLowercase))
                                {
                                    _task.BoxType = BoxTypes.Someday;
                                }
                                else if (App.Message(BoxTypes.Waiting.ToString()).ToLower().Equals(boxStringLowercase))
                                {
                                    _task.BoxType = BoxTypes.Waiting;
                                }
                            }
                        }
                    }

                    else if (string.IsNullOrWhiteSpace(_task.Title))
                    {
                        // Any word that is not consumed as a symbol token builds the title, joined
                        // by single spaces.
                        _task.Title = each;
                    }
                    else
                    {
                        _task.Title += string.Format(" {0}", each);
                    }
                }
                // Nothing is added without a title; in that case _task keeps whatever fields the
                // parse set.
                if (!string.IsNullOrWhiteSpace(_task.Title))
                {
                    if (_task.TagList != null)
                    {
                        _task.TagCount = _task.TagList.Count;
                    }
                    // Clearing the text also triggers TextChanged, which closes any popup and
                    // drops its list.
                    contentTb.Text = string.Empty;
                    // dialogTip starts as the localized box name and may change to the project
                    // title below.
                    var proj = Service.GetProjectByName(_task.ProjectName);

                    string dialogTip = App.Message(_task.BoxType.ToString());

                    // For an existing project, an active one moves an Inbox task to Next. An
                    // inactive one moves the task to Next whatever its box, and the prompt shows
                    // the project's title.
                    if (proj != null)
                    {
                        if (!string.IsNullOrWhiteSpace(_task.ProjectName) &&
                            _task.BoxType == BoxTypes.Inbox && proj.Status == "active")
                        {
                            this._task.BoxType = BoxTypes.Next;
                        }

                        if (proj.Status == "inactive")
                        {
                            this._task.BoxType = BoxTypes.Next;
                            dialogTip = proj.Title;
                        }
                        else
                        {
                            dialogTip = App.Message(_task.BoxType.ToString());
                        }
                    }

                    // A project name with no matching project moves an Inbox or Waiting task to
                    // Next.
                    if (proj == null && !string.IsNullOrWhiteSpace(_task.ProjectName))
                    {
                        if (_task.BoxType == BoxTypes.Inbox || _task.BoxType == BoxTypes.Waiting)
                        {
                            _task.BoxType = BoxTypes.Next;
                            dialogTip = App.Message(_task.BoxType.ToString());
                        }
                    }


                    // The prompt is shown after the box adjustments, so it names the final box or
                    // the inactive project.
                    HandlerPrompt(dialogTip);

                    NewTaskViewModel.HandleBoxType(this._task);

                    // Sending and replacing run in one Background-priority callback, so recipients
                    // get the task filled here and the next line starts on a new Task with a fresh
                    // Guid.
                    this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() =>
                    {
                        Messenger.Default.Send<Task>(this._task);
                        this._task = Task.CreateTask(Guid.NewGuid());
                    }), DispatcherPriority.Background, null);


                }
            }
        }
    }
}
