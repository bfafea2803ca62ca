/*
 * Shows a collection of items through a theme-supplied template, with no logic beyond
 * ItemsControl.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ralvinia.Resources.Controls
{
    public class FilterView:ItemsControl
    {
        static FilterView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FilterView), new FrameworkPropertyMetadata(typeof(FilterView)));
        }

        /// <summary>
        /// Only forwards to the base; no template parts are fetched here.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }
    }
}
