/*
 * Shows a list of comments above a templated text box, and pressing Enter in that box sends its
 * text to PostCommentCommand and then empties the box. OnApplyTemplate finds the box by name and
 * wires its focus and key handlers. Until that has happened, SetFocusPoint does nothing and no
 * events are raised. OnCommentBoxCaptured fires each time the box gets keyboard focus, whether the
 * user clicked into it or SetFocusPoint moved focus there.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ralvinia.Resources.Controls
{
    /// <summary>
    /// Listeners of OnCommentBoxCaptured get no sender and no focus details.
    /// </summary>
    public delegate void CommentBoxCapturedHandler();

    /// <summary>
    /// 评论：评论列表和输入框，输入框内回车发表评论
    /// </summary>
    [TemplatePart(Name = "PART_CommentBox", Type = typeof(TextBox))]
    public class CommentsControl : ItemsControl
    {
        /// <summary>
        /// Null when the template has no TextBox named PART_CommentBox; the key handler is only
        /// attached when it exists.
        /// </summary>
        private TextBox _commentBox;

        /// <summary>
        /// 评论输入框获得焦点
        /// </summary>
        public event CommentBoxCapturedHandler OnCommentBoxCaptured;

        /// <summary>
        /// 发表评论的命令，参数为评论内容
        /// </summary>
        public static readonly DependencyProperty PostCommentCommandProperty =
            DependencyProperty.Register("PostCommentCommand", typeof(ICommand), typeof(CommentsControl), new PropertyMetadata(null));

        public ICommand PostCommentCommand
        {
            get { return (ICommand)GetValue(PostCommentCommandProperty); }
            set { SetValue(PostCommentCommandProperty, value); }
        }

        static CommentsControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CommentsControl), new FrameworkPropertyMetadata(typeof(CommentsControl)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _commentBox = GetTemplateChild("PART_CommentBox") as TextBox;
            if (_commentBox != null)
            {
                _commentBox.GotKeyboardFocus += commentBox_GotKeyboardFocus;
                _commentBox.KeyDown += commentBox_KeyDown;
            }
        }

        /// <summary>
        /// 把焦点放到评论输入框
        /// </summary>
        public void SetFocusPoint()
        {
            if (_commentBox != null)
                _commentBox.Focus();
        }

        private void commentBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (OnCommentBoxCaptured != null)
                OnCommentBoxCaptured();
        }

        private void commentBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                string comment = _commentBox.Text;
                // Whitespace-only text is ignored, left in the box and the key is not marked
                // handled; text that passes is sent untrimmed, so "  hi " goes out as is.
                if (string.IsNullOrWhiteSpace(comment))
                    return;

                if (PostCommentCommand != null)
                {
                    PostCommentCommand.Execute(comment);
                }
                // The box is emptied even when no command is bound, so the typed text is then
                // discarded.
                _commentBox.Text = string.Empty;
                e.Handled = true;
            }
        }
    }
}
