/*
 * Supplies WPF binding helpers for the main view: an event-args type that records whether the top
 * or the other edge was reached, a converter that turns a task priority number into a fill brush,
 * and a converter that decides whether a per-task control is shown. Both converters work one way
 * only, from model value to UI value.
 */
using Pelrovel.Business.Model;
using Pelrovel.DataAccess;
using Pelrovel.DataAccess.Common;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Pelrovel.im.View.MainViewControls
{
    public class ScrollToEdgeEventArgs : EventArgs
    {
        /// <summary>
        /// Has no setter, so the edge is fixed when the args are constructed.
        /// </summary>
        private bool _isTop;
        public bool IsTop
        {
            get { return _isTop; }
        }

        public ScrollToEdgeEventArgs(bool isTop)
        {
            _isTop = isTop;
        }
    }

    /// <summary>
    /// convert task priority to color brush
    /// </summary>
    public class PriorityToXamlConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// The bound value must be a boxed int. Priorities 0, 1 and 2 each get their own colour,
        /// and any other value, such as 3 or -1, falls to the default brush. A new brush is created
        /// on every call.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int priority = (int)value;
            switch (priority)
            {
                case 0: return new SolidColorBrush(Color.FromRgb(0xEE, 0xEE, 0xEE));
                case 1: return new SolidColorBrush(Color.FromRgb(0x85, 0xC3, 0xF2));
                case 2: return new SolidColorBrush(Color.FromRgb(0x20, 0x7C, 0xC2));
                default: return new SolidColorBrush(Color.FromRgb(0xC0, 0x53, 0x18));
            }
        }

        /// <summary>
        /// One-way binding only: nothing is converted back to a priority.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        #endregion
    }

    public class ToTodayVisibilityConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// A null task is collapsed and a non-Task value fails the cast. After that, the first
        /// matching rule collapses the control, and it is visible only if no rule matches.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Task task = (Task)value;
            if (task == null) return System.Windows.Visibility.Collapsed;
            // can't be something like "every day" or "after 3 days"
            if (!string.IsNullOrEmpty(task.RepeatMode))
            {
                return System.Windows.Visibility.Collapsed;
            }

            if (task.HasAssignTo)
            {
                return System.Windows.Visibility.Collapsed;
            }

            // contexts no need to show these buttons
            if ((task.BoxType == BoxTypes.Today) || (task.BoxType == BoxTypes.Completed)
                || (task.BoxType == BoxTypes.Trash) || (task.BoxType == BoxTypes.Context&& task.DataType != DataType.project.ToString())
                || (task.BoxType == BoxTypes.Project))
            {
                return System.Windows.Visibility.Collapsed;
            }

            return System.Windows.Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way binding: converting back is rejected.
            throw new NotSupportedException();
        }

        #endregion
    }


}
