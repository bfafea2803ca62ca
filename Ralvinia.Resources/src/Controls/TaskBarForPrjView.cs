/*
 * Defines a templated content control that exposes a task title and a completion command as
 * dependency properties for its default style to bind to. Apart from choosing that style, it adds
 * no behaviour of its own.
 */
namespace Ralvinia.Resources.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    [TemplatePart(Name = "PART_Comments", Type = typeof(UIElement))]
    public class TaskBarForPrjView : ContentControl
    {
        public static readonly DependencyProperty CompleteCommandProperty = DependencyProperty.Register("CompleteCommand", typeof(ICommand), typeof(TaskBarForPrjView), new PropertyMetadata());
        public static readonly DependencyProperty TaskTitleProperty = DependencyProperty.Register("TaskTitle", typeof(string), typeof(TaskBarForPrjView), new PropertyMetadata());

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }
        /// <summary>
        /// The static constructor overrides DefaultStyleKey so that WPF applies the theme style
        /// keyed by TaskBarForPrjView instead of the inherited ContentControl style.
        /// </summary>
        static TaskBarForPrjView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TaskBarForPrjView), new FrameworkPropertyMetadata(typeof(TaskBarForPrjView)));
        }

        public string TaskTitle
        {
            get { return (string)GetValue(TaskTitleProperty); }
            set { SetValue(TaskTitleProperty, value); }
        }

        public ICommand CompleteCommand
        {
            get { return (ICommand)GetValue(CompleteCommandProperty); }
            set { SetValue(CompleteCommandProperty, value); }
        }
    }
}
