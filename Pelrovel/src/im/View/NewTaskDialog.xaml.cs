/*
 * Handles the keyboard and popup work of a task-entry window, while its NewTaskViewModel in
 * DataContext holds the option lists, popup flags and commands. Typing in the project, context,
 * tag and send-to boxes refills the matching view-model list from Service, filtered by the typed
 * text. Up, Down and Return then move through and accept the selected option, and a "create" entry
 * is turned back into the typed text. Chosen tags show as chips inserted before the last child of
 * TagWrapPanel, kept in step with the view model's tag commands. Save and cancel both swap in a
 * fresh view model built from a new Task and send PlanViewEditTaskMessage with IsEdit false.
 */
namespace Pelrovel.im.View
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;

    using GalaSoft.MvvmLight.Messaging;
    using GalaSoft.MvvmLight.Command;

    using Pelrovel.im.Messages;
    using Pelrovel.Business;
    using Pelrovel.DataAccess;
    using Pelrovel.DataAccess.Common;
    using Pelrovel.im.ViewModel;
    using Pelrovel.im.Application.Messages.PlanMessages;
    using Pelrovel.im.View.BaseContentControl;
    using GalaSoft.MvvmLight.Threading;

    /// <summary>
    /// NewTaskDialog.xaml 的交互逻辑
    /// </summary>
    public partial class NewTaskDialog : PelrovelWindow
    {
        /// <summary>
        /// Tag事件参数
        /// </summary>
        public class TagEventArgs : EventArgs
        {
            /// <summary>
            /// Tag text carried by the event; the InsertTag handler wired in popupTags_Opened turns
            /// it into a chip.
            /// </summary>
            public string data = string.Empty;
        }
        /// <summary>
        /// Backing field for the shared dialog; once set by the TaskDialog getter it is returned on
        /// every later read.
        /// </summary>
        private static NewTaskDialog _taskDialog;
        public static NewTaskDialog TaskDialog
        {
            get
            {
                if (_taskDialog == null)
                {
                    // Created only on the first read; later reads get the same instance.
                    _taskDialog = new NewTaskDialog();
                }
                return _taskDialog;
            }
        }

        /// <summary>
        /// Project found by the latest SaveBtn_Click, possibly null. It is static so the static
        /// btnOK_Click can send it after the alert is confirmed.
        /// </summary>
        private static Task prj;
        /// <summary>
        /// 构造函数
        /// </summary>
        public NewTaskDialog()
        {
            InitializeComponent();

            // Typing starts in the title box. When the markup already filled it, the text is
            // selected so that typing replaces it.
            this.titileTb.Focus();
            if (!String.IsNullOrEmpty(this.titileTb.Text))
            {
                this.titileTb.SelectAll();
            }

            // Any Task message sent through the default Messenger closes this window unless its
            // DataType is "project"; the window itself is the registered recipient.
            Messenger.Default.Register<Task>(this, (task) =>
                {
                    if (task.DataType != "project")
                        this.Close();
                });
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            // Losing activation closes every popup through the view model.
            this.HideAllPopups();
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            // Each activation returns focus to the title with the caret after its last character.
            this.titileTb.Focus();
            this.titileTb.CaretIndex = this.titileTb.Text.Length;
            // When the owner is a MainWindow, its foreBorder is shown while the dialog is active;
            // SaveBtn_Click hides it again.
            var mv = this.Owner as MainWindow;
            if (mv != null)
            {
                mv.foreBorder.Visibility = System.Windows.Visibility.Visible;
            }
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Popups are closed before the drag starts; DragMove runs inside a left-button-down
            // handler, which it requires.
            HideAllPopups();
            this.DragMove();
        }

        private void tbStartTime_GotFocus(object sender, RoutedEventArgs e)
        {
            // Other popups close first, so only the start-time popup is open.
            HideAllPopups();
            this.popupStartTime.IsOpen = true;
        }

        private void HideAllPopupsEvent(object sender, RoutedEventArgs e)
        {
            this.HideAllPopups();
        }
        private void HideAllPopups()
        {
            // Popup state lives in the view model; when DataContext is not a NewTaskViewModel
            // nothing happens.
            var vm = this.DataContext as NewTaskViewModel;
            if (vm != null)
                vm.HideAllPopups();
        }

        private void tbProject_GotFocus(object sender, RoutedEventArgs e)
        {
            this.HideAllPopups();
            // The prompt hides while the box has focus; projectTb_LostFocus shows it again if the
            // box is left empty.
            this.projectPrompt.Visibility = Visibility.Hidden;
            this.popupProject.IsOpen = true;
        }

        private void tbContext_GotFocus(object sender, RoutedEventArgs e)
        {
            this.HideAllPopups();
            this.contextPrompt.Visibility = Visibility.Hidden;
            this.popupContext.IsOpen = true;
        }

        private void tbTags_GotFocus(object sender, RoutedEventArgs e)
        {
            this.HideAllPopups();
            this.popupTags.IsOpen = true;
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        private void imgProject_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.HideAllPopups();
            this.popupProject.IsOpen = true;
            projectTb.Focus();
            // Marking the click handled stops it from reaching outer mouse handlers.
            e.Handled = true;
        }

        private void imgContext_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.HideAllPopups();
            this.popupContext.IsOpen = true;
            this.contextTb.Focus();
            e.Handled = true;
        }

        private void tbTagTb_GotFocus(object sender, RoutedEventArgs e)
        {
            this.HideAllPopups();
            this.popupTags.IsOpen = true;
        }

        /// <summary>
        /// 处理删除TAG
        /// </summary>
        private void tbTagTb_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Back)
            {
                // Backspace in an empty tag box removes the chip at Count - 2, just before the
                // panel's last child, and then runs TagRemoveCommand with no argument. Example:
                // children [chipA, chipB, last] gives RemoveAt(1), which drops chipB. With one
                // child no chip exists and nothing happens.
                if (tbTagTb.Text.Length == 0 && this.TagWrapPanel.Children.Count > 1)
                {
                    this.TagWrapPanel.Children.RemoveAt(this.TagWrapPanel.Children.Count - 2);
                    (this.DataContext as NewTaskViewModel).TagRemoveCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// 筛选标签
        /// </summary>
        private void tbTagTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            string tag = this.tbTagTb.Text;
            var vm = (this.DataContext as NewTaskViewModel);

            // A copy of every tag from Service; vm.Tags is rebuilt from it on each change.
            List<Tag> tags_ = new List<Tag>(Service.GetTags());

            // 为空则显示所有标签
            if (!string.IsNullOrEmpty(tag))
            {
                List<Tag> tags = new List<Tag>();
                foreach (var item in tags_)
                {
                    // Case-insensitive substring match: "Wo" matches both "work" and "Homework".
                    if (item.Name.ToLower().Contains(tag.ToLower()))
                    {
                        tags.Add(item);
                    }
                }

                vm.Tags.Clear();
                foreach (var item in tags)
                {
                    vm.Tags.Add(new ProjectContextTagOption { Name = item.Name });
                }
                if (vm.Tags.Count == 0)
                {
                    // When nothing matches, the list gets one create entry of the form +<CreateTag
                    // message> "<typed text>". tbTagTb_KeyDown unwraps this entry on Return.
                    vm.Tags.Add(new ProjectContextTagOption { Name = string.Format("+{1} \"{0}\"", tag, App.Message("CreateTag")) });
                }
                // The list cannot be empty here, so the first item is selected for Return to take.
                vm.Tags[0].IsSelected = true;
            }
            else
            {
                vm.Tags.Clear();
                foreach (var item in tags_)
                {
                    vm.Tags.Add(new ProjectContextTagOption { Name = item.Name });
                }
                // With no tags at all the list stays empty and nothing is selected.
                if (vm.Tags.Count > 0)
                    vm.Tags[0].IsSelected = true;
            }
        }

        /// <summary>
        /// 处理创建标签
        /// </summary>
        private void tbTagTb_KeyDown(object sender, KeyEventArgs e)
        {
            var vm = (this.DataContext as NewTaskViewModel);
            // Once five tags are selected, every key in the tag box is marked handled and ignored,
            // which caps the count at five.
            if (vm.SelectedTags.Count >= 5)
            {
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Return)
            {
                if (vm.Tags == null || vm.Tags.Count == 0)
                    return;

                // Takes the selected option. TextChanged and popup opening select the first item,
                // and the arrow keys move the selection.
                var item = vm.Tags.First(p => p.IsSelected);
                var str = item.Name;

                // 标签已经创建
                if (vm.SelectedTags.Count >= 5 || vm.SelectedTags.Any(p => p.TagName == item.Name))
                    return;

                var iowe = App.Message("CreateTag");
                if (str.Contains(iowe))
                {
                    // Unwraps a create entry. For "+Create \"work\"", IndexOf gives 1, and val = 1
                    // + 6 + 2 = 9 skips the message, the space and the opening quote. The length
                    // 14 - 9 - 1 = 4 drops the closing quote, which leaves "work".
                    var val = str.IndexOf(iowe) + iowe.Length + 2;
                    str = str.Substring(val, str.Length - val - 1);
                }

                this.tbTagTb.Text = str;

                // Blank text adds no tag.
                if (string.IsNullOrWhiteSpace(this.tbTagTb.Text))
                    return;

                var border = CreateBorder(this.tbTagTb.Text);
                // Inserting at Count - 1 keeps the panel's last child last. The same text is then
                // sent to TagEnterCommand.
                this.TagWrapPanel.Children.Insert(this.TagWrapPanel.Children.Count - 1, border);
                (this.DataContext as NewTaskViewModel).TagEnterCommand.Execute(this.tbTagTb.Text);
                // Clearing the box re-runs tbTagTb_TextChanged with empty text, which restores the
                // full tag list.
                this.tbTagTb.Text = string.Empty;
            }
        }

        private void cancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Drops the edits by giving the window a fresh view model built from a new Task before
            // it closes.
            var vm = NewTaskViewModel.Create(new Task());
            this.DataContext = vm;
            // 加载动作显示
            Messenger.Default.Send(new PlanViewEditTaskMessage { IsEdit = false });
            this.Close();
        }

        private void projectTb_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(this.projectTb.Text))
            {
                this.projectPrompt.Visibility = Visibility.Visible;
            }
        }

        private void contextTb_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(this.contextTb.Text))
            {
                this.contextPrompt.Visibility = Visibility.Visible;
            }
        }

        private void projectTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            // For empty text, the prompt is shown only when the box is unfocused, because
            // tbProject_GotFocus hides it during focus.
            if (string.IsNullOrEmpty(this.projectTb.Text) && !this.projectTb.IsFocused)
            {
                this.projectPrompt.Visibility = Visibility.Visible;
            }

            var vm = this.DataContext as NewTaskViewModel;
            string key = this.projectTb.Text.ToLower();
            // Both sides are lowercased. Empty text matches every project, because every string
            // contains the empty string.
            var prjs = Service.GetProjects().Where(p => p.Title.ToLower().Contains(key));
            vm.Projects.Clear();
            foreach (var item in prjs)
            {
                vm.Projects.Add(new ProjectContextTagOption { Name = item.Title });
            }

            if (vm.Projects.Count == 0)
            {
                // When nothing matches, a create entry +<CreateProject message> "<text>" is added.
                // It has the same shape as the tag entry, even though the format indexes are
                // ordered differently.
                vm.Projects.Add(new ProjectContextTagOption { Name = string.Format("+{0} \"{1}\"", App.Message("CreateProject"), this.projectTb.Text) });
            }
            // The list always holds at least one item here, so index 0 exists.
            vm.Projects[0].IsSelected = true;
        }

        private void contextTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(this.contextTb.Text) && !this.contextTb.IsFocused)
            {
                this.contextPrompt.Visibility = Visibility.Visible;
            }

            string key = this.contextTb.Text.ToLower();
            var ctxs = Service.GetContexts().Where(p => p.Name.ToLower().Contains(key));
            var vm = this.DataContext as NewTaskViewModel;
            vm.Contexts.Clear();
            foreach (var item in ctxs)
            {
                vm.Contexts.Add(new ProjectContextTagOption { Name = item.Name });
            }
            if (vm.Contexts.Count == 0)
            {
                vm.Contexts.Add(new ProjectContextTagOption { Name = string.Format("+{0} \"{1}\"", App.Message("CreateContext"), this.contextTb.Text) });
            }
            vm.Contexts[0].IsSelected = true;
        }

        private void projectTb_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var popup = this.popupProject.Child as TaskDialogControls.ProjectPopupControl;
            // Down and Up move the selection within vm.Projects and scroll the popup list to the
            // selected item.
            if (e.Key == Key.Down)
            {
                var vm = this.DataContext as NewTaskViewModel;
                ProjectContextTagOption.MoveNextItem(vm.Projects);
                popup.ScrollIntoView(vm.Projects.First(p => p.IsSelected));
            }
            else if (e.Key == Key.Up)
            {
                var vm = this.DataContext as NewTaskViewModel;
                ProjectContextTagOption.MovePrevItem(vm.Projects);
                popup.ScrollIntoView(vm.Projects.First(p => p.IsSelected));
            }
            else if (e.Key == Key.Return)
            {
                var vm = this.DataContext as NewTaskViewModel;
                var item = vm.Projects.First(p => p.IsSelected);

                var str = string.Empty;
                var iowe = App.Message("CreateProject");
                // Return accepts the selected option and unwraps a create entry with the same
                // arithmetic as tbTagTb_KeyDown.
                if (item.Name.Contains(iowe))
                {
                    var val = item.Name.IndexOf(iowe) + iowe.Length + 2;
                    str = item.Name.Substring(val, item.Name.Length - val - 1);
                }
                else
                {
                    str = item.Name;
                }

                this.projectTb.Text = str;

                // A non-empty project moves focus on to the context box, or to the tag box when
                // the context box cannot take focus. An empty project keeps focus here.
                if (!string.IsNullOrEmpty(this.projectTb.Text))
                    if (!this.contextTb.Focus())
                        this.tbTagTb.Focus();

                // Return is marked handled so later key handlers skip it.
                e.Handled = true;
            }
        }

        private void contextTb_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var popup = this.popupContext.Child as TaskDialogControls.ContextPopupControl;
            if (e.Key == Key.Down)
            {
                var vm = this.DataContext as NewTaskViewModel;
                ProjectContextTagOption.MoveNextItem(vm.Contexts);
                popup.ScrollIntoView(vm.Contexts.First(p => p.IsSelected));
            }
            else if (e.Key == Key.Up)
            {
                var vm = this.DataContext as NewTaskViewModel;
                ProjectContextTagOption.MovePrevItem(vm.Contexts);
                popup.ScrollIntoView(vm.Contexts.First(p => p.IsSelected));
            }
            else if (e.Key == Key.Return)
            {
                var vm = this.DataContext as NewTaskViewModel;
                var item = vm.Contexts.First(p => p.IsSelected);

                var str = string.Empty;
                var iowe = App.Message("CreateContext");
                if (item.Name.Contains(iowe))
                {
                    // Same unwrapping as for projects, using the CreateContext message.
                    var val = item.Name.IndexOf(iowe) + iowe.Length + 2;
                    str = item.Name.Substring(val, item.Name.Length - val - 1);
                }
                else
                {
                    str = item.Name;
                }

                this.contextTb.Text = str;

                // A chosen context moves focus on to the tag box.
                if (!string.IsNullOrEmpty(this.contextTb.Text))
                    this.tbTagTb.Focus();

                e.Handled = true;
            }
        }

        private void tbSendto_TextChanged(object sender, TextChangedEventArgs e)
        {
            string key = this.tbSendto.Text;

            // Unlike the project, context and tag lists, contacts are matched case-sensitively, on
            // name or email.
            var contacts = Service.GetAllPassedContacts();

            var vm = this.DataContext as NewTaskViewModel;
            if (String.IsNullOrEmpty(key))
            {
                // The inner test passes only for empty text; null text leaves the contact list
                // unchanged.
                if (key == string.Empty)
                {
                    vm.SendtoContacts.Clear();
                    foreach (var item in contacts)
                    {
                        vm.SendtoContacts.Add(item);
                    }
                }
            }
            else
            {
                List<Contact> currentContacts = new List<Contact>();
                foreach (var item in contacts)
                {
                    if (item.Name.Contains(key) || item.Email.Contains(key))
                    {
                        currentContacts.Add(item);
                    }
                }

                vm.SendtoContacts.Clear();
                foreach (var item in currentContacts)
                {
                    vm.SendtoContacts.Add(item);
                }
                if (vm.SendtoContacts.Count == 0)
                {
                    // With no match, a single placeholder contact named by the NoneContact message
                    // keeps the list from showing empty.
                    vm.SendtoContacts.Add(new Contact() { Name = App.Message("NoneContact") });
                }
            }
        }

        private void tbSendto_GotFocus(object sender, RoutedEventArgs e)
        {
            this.HideAllPopups();
            var vm = this.DataContext as NewTaskViewModel;
            // The send-to popup opens on focus only while no contact has been chosen.
            if (vm.SelectedContacts == null || vm.SelectedContacts.Count == 0)
            {
                this.popupSendto.IsOpen = true;
            }
        }

        private void tbSendto_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Back)
            {
                // Backspace in an empty send-to box runs ContactRemoveCommand with no argument.
                if (tbSendto.Text.Length == 0)
                {
                    (this.DataContext as NewTaskViewModel).ContactRemoveCommand.Execute(null);
                }
            }
        }

        private void rootWin_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var nt = this.DataContext as NewTaskViewModel;
            if (e.Key == Key.Escape)
            {
                // Escape first closes any of the nine popups that is open; only when none is open
                // does it close the window.
                if (nt.IsStartTimeOpen || nt.IsEndAtTimeOpen || nt.IsProjectsOpen || nt.IsContextOpen || nt.IsPriorityOpen || nt.IsTagOpen || nt.IsRepeatOpen || nt.IsReminderOpen || nt.IsSendToOpen)
                {
                    this.HideAllPopups();
                }
                else
                {
                    this.Close();
                }
            }
            else if (e.Key == Key.Return)
            {
                // Return in the note box is left to the note box and does not save.
                if (this.NoteTb.IsFocused)
                {
                    return;
                }

                // While a popup is open, Return belongs to that popup's list handlers, such as
                // projectTb_PreviewKeyDown.
                if (nt.IsAnyPopupsOpened)
                {
                    return;
                }

                // Otherwise Return saves just as the button does. The event args are null, and
                // SaveBtn_Click does not read them.
                this.SaveBtn_Click(this, null);
            }
        }

        private void tbSendto_LostFocus(object sender, RoutedEventArgs e)
        {
            // Clearing the text refills the contact list with every contact through
            // tbSendto_TextChanged.
            this.tbSendto.Text = string.Empty;
        }

        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            // With a blank title nothing is saved and the dialog stays as it is.
            if (string.IsNullOrWhiteSpace(titileTb.Text)) return;

            var vm = this.DataContext as NewTaskViewModel;

            MainWindow mv = Owner as MainWindow;
            if (vm != null)
            {
                // The project is looked up by vm.ProjectName and kept in the static prj for
                // btnOK_Click.
                prj = Service.GetProjectByName(vm.ProjectName);
                if (prj != null)
                {
                    // For a Today task under a project that is both not Actived and has Status
                    // "inactive", the project object is set active in memory. An alert then asks
                    // for confirmation, and its OK button runs btnOK_Click.
                    if (vm.BoxType == BoxTypes.Today && !prj.Actived && prj.Status == "inactive")
                    {
                        RoutedEventHandler rt = new RoutedEventHandler(btnOK_Click);
                        prj.Actived = true;
                        prj.Status = "active";
                        Alert.Show(App.Message("AlertActivePrj"), 
                            App.Message("ProjectDeleteViewOK"), 
                            App.Message("ProjectDeleteViewCancel"),
                            rt);
                    }

                    if (mv != null)
                    {
                        mv.foreBorder.Visibility = System.Windows.Visibility.Hidden;
                    }

                    // Both branches save through SaveCommand and then give the window a fresh view
                    // model, so the next task starts blank. They differ only in the activation
                    // alert.
                    vm.SaveCommand.Execute(null);
                    this.DataContext = NewTaskViewModel.Create(new Task());
                }
                else
                {
                    if (mv != null)
                    {
                        mv.foreBorder.Visibility = System.Windows.Visibility.Hidden;
                    }

                    vm.SaveCommand.Execute(null);
                    this.DataContext = NewTaskViewModel.Create(new Task());
                }

                // The completion and plan messages are sent only when DataContext was a
                // NewTaskViewModel.
                Messenger.Default.Send(new TaskEditCompleteMessage());

                // 加载动作显示
                Messenger.Default.Send<PlanViewEditTaskMessage>(new PlanViewEditTaskMessage { IsEdit = false });
            }
        }

        private static void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // The project is sent with the type argument object, so only recipients registered for
            // object messages receive it. The alert is closed afterwards.
            Messenger.Default.Send<object>(prj);
            Alert.CloseAlert();
        }

        private void contentBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.HideAllPopups();
            this.DragMove();
        }

        private void popupStartTime_Opened(object sender, EventArgs e)
        {
            // The popup content is built on first opening and bound to the DataContext current at
            // that moment.
            if (this.popupStartTime.Child == null)
            {
                this.popupStartTime.Child = new TaskDialogControls.FocusPopupControl { DataContext = this.DataContext };
            }
        }

        private void popupStartTime_Closed(object sender, EventArgs e)
        {
            // Dropping the child on close makes the next opening build new content bound to the
            // current DataContext. This matters after save or cancel has replaced it.
            this.popupStartTime.Child = null;
        }

        private void popupDeadline_Opened(object sender, EventArgs e)
        {
            if (this.popupDeadline.Child == null)
            {
                // Built lazily like the start-time popup and discarded again in
                // popupDeadline_Closed.
                this.popupDeadline.Child = new TaskDialogControls.DeadlinePopupControl { DataContext = this.DataContext };
            }
        }

        private void popupDeadline_Closed(object sender, EventArgs e)
        {
            this.popupDeadline.Child = null;
        }

        // 提示
        private void popupReminder_Opened(object sender, EventArgs e)
        {
            if (this.popupReminder.Child == null)
            {
                // Built lazily and discarded in popupReminder_Closed, so each opening binds to the
                // current DataContext.
                this.popupReminder.Child = new TaskDialogControls.ReminderPopupControl { DataContext = this.DataContext };
            }
        }

        private void popupReminder_Closed(object sender, EventArgs e)
        {
            this.popupReminder.Child = null;
        }

        /// <summary>
        /// 清除标签理由．
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var vm = this.DataContext as NewTaskViewModel;
            // The view model is cleared first; the chips follow.
            vm.TagRemoveAllCommand.Execute(null);

            var cn = this.TagWrapPanel.Children.Count;
            // Removes the chips from index Count - 2 down to 0, so the remaining indexes stay
            // valid and the last child stays. Example: 4 children remove indexes 2, 1 and 0.
            for (var i = cn - 2; i >= 0; i--)
            {
                this.TagWrapPanel.Children.RemoveAt(i);
            }
        }

        private Border CreateBorder(string str)
        {
            // A light-blue chip with rounded corners and a height of 20; its right and bottom
            // margins space the chips apart in the wrap panel.
            var aBorder = new Border
            {
                Background = Brushes.LightBlue,
                Padding = new Thickness(2),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                Margin = new Thickness(0, 0, 5, 3),
                CornerRadius = new CornerRadius(10),
                Height = 20
            };

            var tb = new TextBlock
            {
                Text = str,
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center
            };
            aBorder.Child = tb;
            return aBorder;
        }

        private void tbTagTb_LostFocus(object sender, RoutedEventArgs e)
        {
            // Leaving the tag box clears its text, which refills the list with every tag through
            // tbTagTb_TextChanged.
            this.tbTagTb.Text = string.Empty;
        }

        private void tbTagTb_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only Down and Up are handled here; Return is taken by tbTagTb_KeyDown.
            var popup = this.popupTags.Child as TaskDialogControls.TagPopupControl;
            if (e.Key == Key.Down)
            {
                var vm = this.DataContext as NewTaskViewModel;
                ProjectContextTagOption.MoveNextItem(vm.Tags);
                popup.ScrollIntoView(vm.Tags.First(p => p.IsSelected));
            }
            else if (e.Key == Key.Up)
            {
                var vm = this.DataContext as NewTaskViewModel;
                ProjectContextTagOption.MovePrevItem(vm.Tags);
                popup.ScrollIntoView(vm.Tags.First(p => p.IsSelected));
            }
        }

        private void popupProject_Opened(object sender, EventArgs e)
        {
            if (this.popupProject.Child == null)
            {
                this.popupProject.Child = new TaskDialogControls.ProjectPopupControl { DataContext = this.DataContext };
            }
            var vm = this.DataContext as NewTaskViewModel;
            // Each opening resets the selection to the first project, so Return takes the top
            // entry unless the arrow keys move it.
            foreach (var item in vm.Projects)
            {
                item.IsSelected = false;
            }
            if (vm.Projects.Count > 0)
                vm.Projects[0].IsSelected = true;
        }

        private void popupContext_Opened(object sender, EventArgs e)
        {
            if (this.popupContext.Child == null)
            {
                this.popupContext.Child = new TaskDialogControls.ContextPopupControl { DataContext = this.DataContext };
            }
            var vm = this.DataContext as NewTaskViewModel;
            // Each opening resets the selection to the first context.
            foreach (var item in vm.Contexts)
            {
                item.IsSelected = false;
            }
            if (vm.Contexts.Count > 0)
                vm.Contexts[0].IsSelected = true;
        }

        private void popupTags_Opened(object sender, EventArgs e)
        {
            if (this.popupTags.Child == null)
            {
                var control = new TaskDialogControls.TagPopupControl();
                // Subscribed once, because the control is created only while Child is null. Each
                // raised tag becomes a chip before the panel's last child, the same as on the
                // Return path.
                control.InsertTag += (s, arg) =>
                {
                    var border = CreateBorder(arg.data);
                    this.TagWrapPanel.Children.Insert(this.TagWrapPanel.Children.Count - 1, border);
                };
                control.DataContext = this.DataContext;
                this.popupTags.Child = control;
            }

            var vm = this.DataContext as NewTaskViewModel;
            // Each opening resets the selection to the first tag.
            foreach (var item in vm.Tags)
            {
                item.IsSelected = false;
            }
            if (vm.Tags.Count > 0)
                vm.Tags[0].IsSelected = true;
        }

        private void popupRepeat_Opened(object sender, EventArgs e)
        {
            if (this.popupRepeat.Child == null)
            {
                // Built lazily and discarded in popupRepeat_Closed.
                this.popupRepeat.Child = new TaskDialogControls.RepeatPopupControl { DataContext = this.DataContext };
            }
        }

        private void popupRepeat_Closed(object sender, EventArgs e)
        {
            this.popupRepeat.Child = null;
        }

        /// <summary>
        /// 显示开始时间弹出框
        /// </summary>
        private void StartTimeImage_GotFocus(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as NewTaskViewModel;
            // Focus on the start-time image asks the view model to open the start-time popup.
            vm.PopupStartTimeCommand.Execute(null);
        }

        // 优先级
        private void priorityImage_GotFocus(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as NewTaskViewModel;
            vm.PopupPriorityCommand.Execute(null);
        }

        // 优先级
        private void priorityImage_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down)
            {
                var vm = this.DataContext as NewTaskViewModel;
                // Down and Up move the priority selection and are marked handled so later handlers
                // skip them.
                PriorityOption.MoveNextItem(vm.Prioritys);
                e.Handled = true;
            }
            if (e.Key == Key.Up)
            {
                var vm = this.DataContext as NewTaskViewModel;
                PriorityOption.MovePrevItem(vm.Prioritys);
                e.Handled = true;
            }
            if (e.Key == Key.Return)
            {
                var vm = this.DataContext as NewTaskViewModel;
                // Return applies the selected priority through PriorityClickCommand. Return is not
                // marked handled here, so rootWin_PreviewKeyDown's checks still decide about
                // saving.
                var priObj = vm.Prioritys.First(p => p.IsSelected);
                vm.PriorityClickCommand.Execute(priObj.Priority);
            }
        }

        private void StartTimeImage_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down)
            {
                var vm = this.DataContext as NewTaskViewModel;
                // Down and Up move the box-type selection among BoxItems and are marked handled.
                BoxTypeOption.MoveNextItem(vm.BoxItems);
                e.Handled = true;
            }
            if (e.Key == Key.Up)
            {
                var vm = this.DataContext as NewTaskViewModel;
                BoxTypeOption.MovePrevItem(vm.BoxItems);
                e.Handled = true;
            }
            if (e.Key == Key.Return)
            {
                var newTaskViewModel = this.DataContext as NewTaskViewModel;
                // Return passes the selected box type to StartTimeClickBoxCommand.
                BoxTypeOption tmpOjb = newTaskViewModel.BoxItems.First(p => p.IsSelected);
                newTaskViewModel.StartTimeClickBoxCommand.Execute(tmpOjb.BoxType);
            }
        }
    }
}
