/*
 * Defines an IsFocused attached property that moves keyboard focus to an element when it is set to
 * true from XAML or a binding.
 */
using System.Windows;
using System.Windows.Controls;

namespace Pelrovel.im.Utility
{
    public static class FocusExtension
    {
        public static bool GetIsFocused(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsFocusedProperty);
        }

        public static void SetIsFocused(DependencyObject obj, bool value)
        {
            obj.SetValue(IsFocusedProperty, value);
        }

        /// <summary>
        /// 标签属性. 
        /// </summary>
        public static readonly DependencyProperty IsFocusedProperty =
            DependencyProperty.RegisterAttached(
                "IsFocused",
                typeof(bool),
                typeof(FocusExtension),
                new UIPropertyMetadata(false, OnIsFocusedPropertyChanged));

        /// <summary>
        /// 属性发生变更时触发.
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The e.</param>
        private static void OnIsFocusedPropertyChanged
            (DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The element must be a UIElement; the hard cast throws otherwise.
            UIElement uie = (UIElement)d;
            // The callback runs only when the value changes, so a value that is already true must
            // go back to false before setting it to true focuses the element again.
            if ((bool)e.NewValue)
            {
                uie.Focus(); // Don't care about false values.
            }
        }


    }
}
