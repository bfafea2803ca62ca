/*
 * Defines a WPF templated control that exposes a sub-task's title, three long values named as
 * times, and two commands as dependency properties, so a style and data bindings can supply and
 * read them. The static constructor registers all six properties before any instance exists and
 * points the default style key at this type. Each CLR property only wraps GetValue or SetValue on
 * its dependency property, so bindings, styles and code all share one stored value.
 */
namespace Ralvinia.Resources.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// 子任务界面
    /// </summary>
    public class SubTaskbar : ContentControl
    {
        /// <summary>
        /// Registered once in the static constructor; registering a name twice for the same owner
        /// would throw.
        /// </summary>
        public static readonly DependencyProperty CompletedAtProperty;
        public static readonly DependencyProperty DeleteAtProperty;
        public static readonly DependencyProperty ArchivedAtProperty;
        public static readonly DependencyProperty TitleProperty;
        public static readonly DependencyProperty CompleteCommandProperty;
        public static readonly DependencyProperty DeleteCommandProperty;
        static SubTaskbar()
        {
            // The default must be the long literal 0L, because a boxed int default does not match
            // the long property type and registration would throw.
            SubTaskbar.CompletedAtProperty = DependencyProperty.Register("CompletedAt", typeof(long), typeof(SubTaskbar), new UIPropertyMetadata(0L));
            SubTaskbar.DeleteAtProperty = DependencyProperty.Register("DeleteAt", typeof(long), typeof(SubTaskbar), new UIPropertyMetadata(0L));
            SubTaskbar.ArchivedAtProperty = DependencyProperty.Register("ArchivedAt", typeof(long), typeof(SubTaskbar), new UIPropertyMetadata(0L));
            // An empty string rather than null is the default, so a bound text shows nothing
            // instead of receiving null.
            SubTaskbar.TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(SubTaskbar), new UIPropertyMetadata(string.Empty));
            // Null means no command, so a bound button has nothing to run until one is supplied.
            SubTaskbar.CompleteCommandProperty = DependencyProperty.Register("CompleteCommand", typeof(ICommand), typeof(SubTaskbar), new UIPropertyMetadata(null));
            SubTaskbar.DeleteCommandProperty = DependencyProperty.Register("DeleteCommand", typeof(ICommand), typeof(SubTaskbar), new UIPropertyMetadata(null));
            // Makes WPF look for a style keyed by the SubTaskbar type instead of inheriting
            // ContentControl's look; without it the control would render as a plain
            // ContentControl.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SubTaskbar), new FrameworkPropertyMetadata(typeof(SubTaskbar)));
        }

        /// <summary>
        /// 完成时间
        /// </summary>
        public long CompletedAt
        {
            get
            {
                // Unboxing to long is safe here because the property is registered as long and
                // SetValue rejects values of other types.
                return (long)GetValue(SubTaskbar.CompletedAtProperty);
            }
            set
            {
                SetValue(SubTaskbar.CompletedAtProperty, value);
            }
        }
        /// <summary>
        /// 删除时间
        /// </summary>
        public long DeleteAt
        {
            get
            {
                return (long)GetValue(SubTaskbar.DeleteAtProperty);
            }
            set
            {
                SetValue(SubTaskbar.DeleteAtProperty, value);
            }
        }
        /// <summary>
        /// 存档时间
        /// </summary>
        public long ArchivedAt
        {
            get
            {
                return (long)GetValue(SubTaskbar.ArchivedAtProperty);
            }
            set
            {
                SetValue(SubTaskbar.ArchivedAtProperty, value);
            }
        }
        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get
            {
                return (string)GetValue(SubTaskbar.TitleProperty);
            }
            set
            {
                SetValue(SubTaskbar.TitleProperty, value);
            }
        }
        /// <summary>
        /// 完成标题命令
        /// </summary>
        public ICommand CompleteCommand
        {
            get
            {
                return (ICommand)GetValue(SubTaskbar.CompleteCommandProperty);
            }
            set
            {
                SetValue(SubTaskbar.CompleteCommandProperty, value);
            }
        }
        /// <summary>
        /// 删除标题命令
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                return (ICommand)GetValue(SubTaskbar.DeleteCommandProperty);
            }
            set
            {
                SetValue(SubTaskbar.DeleteCommandProperty, value);
            }
        }
        /// <summary>
        /// Defers to the base only, so no named template parts are looked up or wired here.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }
    }
}
