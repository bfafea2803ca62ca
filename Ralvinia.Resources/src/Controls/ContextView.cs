/*
 * An ItemsControl that adds no behavior of its own; its whole look comes from a theme style.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ralvinia.Resources.Controls
{
    public class ContextView:ItemsControl
    {
        static ContextView()
        {
            // Without this line, the inherited ItemsControl style would apply instead of the one
            // keyed to this type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ContextView), new FrameworkPropertyMetadata(typeof(ContextView)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }
    }
}
