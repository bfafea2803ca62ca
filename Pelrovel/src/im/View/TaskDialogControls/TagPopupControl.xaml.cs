/*
 * Code-behind for a tag popup that adds a clicked tag to a NewTaskViewModel and raises InsertTag
 * with the tag's text. The button-down and button-up handlers each check that the tag is not
 * already selected, that fewer than five tags are selected and that the name is not blank. Each
 * one also strips a surrounding CreateTag message from the name before passing it on. They differ
 * in order and argument: on button up the command runs first with the raw name, while on button
 * down it runs after InsertTag with the stripped text.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Pelrovel.im.View.BaseContentControl;
using Pelrovel.im.ViewModel;

namespace Pelrovel.im.View.TaskDialogControls
{
    /// <summary>
    /// TagPopupControl.xaml 的交互逻辑
    /// </summary>
    public partial class TagPopupControl : PelrovelUserControl
    {
        public TagPopupControl()
        {
            this.InitializeComponent();
        }

        public void ScrollIntoView(object obj)
        {
            // Passes obj straight to the XAML-named tags element's ScrollIntoView, so the caller
            // decides which item becomes visible.
            tags.ScrollIntoView(obj);
        }

        public event EventHandler<NewTaskDialog.TagEventArgs> InsertTag;

        private void Grid_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var element = sender as Grid;
            if (null != element)
            {
                // Each row's DataContext is expected to be a ProjectContextTagOption whose Name is
                // the tag text shown in the list.
                var data = (element.DataContext as ProjectContextTagOption).Name;
                var newTask = this.DataContext as NewTaskViewModel;
                // Nothing happens unless this control's DataContext is a NewTaskViewModel; the
                // check below admits a tag only when at most four are selected, so five is the
                // limit.
                if (null != newTask)
                {
                    //根据名称的对应关系进行数据比对
                    if (!newTask.SelectedTags.Any(t => t.TagName.Equals(data))
                        && newTask.SelectedTags.Count < 5
                        && !string.IsNullOrWhiteSpace(data))
                    {
                        // Here the command gets the raw name, including any CreateTag wrapping,
                        // before that wrapping is stripped below.
                        newTask.TagClickCommand.Execute(data);
                        var v = data;
                        var args = App.Message("CreateTag");
                        if (v.Contains(args))
                        {
                            // The start skips the message plus two further characters, and the
                            // length drops the final character; for example, with a 6-character
                            // message at position 0 in a 13-character name, index is 8 and the
                            // four characters at 8–11 are kept.
                            var index = v.IndexOf(args) + args.Length + 2;
                            v = v.Substring(index, v.Length - index - 1);
                        }
                        if (string.IsNullOrWhiteSpace(v))
                        {
                            return;
                        }
                        // The event fires only when subscribers exist; a name that strips down to
                        // blank returned above and raised nothing.
                        if (null != InsertTag)
                        {
                            InsertTag(this, new NewTaskDialog.TagEventArgs { data = v });
                        }
                    }
                }
            }
        }

        private void Grid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var element = sender as Grid;
            if (null != element)
            {
                // Same selection rules as the button-up handler; only the order of the
                // notification and the command differs.
                var data = (element.DataContext as ProjectContextTagOption).Name;
                var newTask = this.DataContext as NewTaskViewModel;
                if (null != newTask)
                {
                    //根据名称的对应关系进行数据比对
                    if (!newTask.SelectedTags.Any(t => t.TagName.Equals(data))
                        && newTask.SelectedTags.Count < 5
                        && !string.IsNullOrWhiteSpace(data))
                    {
                        var v = data;
                        var args = App.Message("CreateTag");
                        if (v.Contains(args))
                        {
                            var index = v.IndexOf(args) + args.Length + 2;
                            v = v.Substring(index, v.Length - index - 1);
                        }
                        if (string.IsNullOrWhiteSpace(v))
                        {
                            return;
                        }
                        if (null != InsertTag)
                        {
                            InsertTag(this, new NewTaskDialog.TagEventArgs { data = v });
                            // In this handler the command receives the stripped text and runs only
                            // when InsertTag has subscribers.
                            newTask.TagClickCommand.Execute(v);
                        }
                    }
                }
            }
        }
    }
}
