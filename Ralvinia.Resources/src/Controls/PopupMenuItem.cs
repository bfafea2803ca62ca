/*
 * Supplies a ToggleButton whose look comes from a default style keyed by the PopupMenuItem type;
 * its template hook adds no behaviour of its own.
 */
using System.Windows.Controls.Primitives;
using System.Windows;

namespace Ralvinia.Resources.Controls
{
    public class PopupMenuItem : ToggleButton
    {

        static PopupMenuItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PopupMenuItem), new FrameworkPropertyMetadata(typeof(PopupMenuItem)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

    }
}
