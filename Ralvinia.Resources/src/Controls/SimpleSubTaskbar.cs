/*
 * Defines a templated ContentControl for a sub-task row, exposing a completion value, a title and
 * a completion command for its style to bind.
 */
using System.Windows;
using System.Windows.Controls;


namespace Ralvinia.Resources.Controls
{

    public class SimpleSubTaskbar : ContentControl
    {
        /// <summary>
        /// 是否完成
        /// </summary>
        public static readonly DependencyProperty CompletedAtProperty =
            DependencyProperty.Register("CompletedAt", typeof(long), typeof(SimpleSubTaskbar), new UIPropertyMetadata((long)0));

        /// <summary>
        /// 标题
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(SimpleSubTaskbar), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// 完成任务的方法
        /// </summary>
        public static readonly DependencyProperty CompleteCommandProperty =
            DependencyProperty.Register("CompleteCommand", typeof(System.Windows.Input.ICommand), typeof(SimpleSubTaskbar), new UIPropertyMetadata());

        /// <summary>
        /// Holds a long that defaults to 0 when not set.
        /// </summary>
        public long CompletedAt
        {
            get
            {
                return (long)GetValue(CompletedAtProperty);
            }
            set
            {
                SetValue(CompletedAtProperty, value);
            }

        }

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

        /// <summary>
        /// Nothing in this class runs the command; it is stored so that bindings can use it.
        /// </summary>
        public System.Windows.Input.ICommand CompleteCommand
        {
            get
            {
                return (System.Windows.Input.ICommand)GetValue(CompleteCommandProperty);
            }
            set
            {
                SetValue(CompleteCommandProperty, value);
            }
        }

        /// <summary>
        /// Makes WPF resolve the default style keyed to SimpleSubTaskbar rather than the one for
        /// ContentControl.
        /// </summary>
        static SimpleSubTaskbar()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SimpleSubTaskbar), new FrameworkPropertyMetadata(typeof(SimpleSubTaskbar)));
        }
        /// <summary>
        /// Adds nothing beyond the base template application.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }
    }
}
