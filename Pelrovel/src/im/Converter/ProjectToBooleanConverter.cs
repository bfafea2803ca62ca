/*
 * Decides whether a project-related option is enabled for the main view model. It returns false
 * when the current context is already project-based, and true otherwise, including when the value
 * is null.
 */
using System;
using System.Windows.Data;
using Pelrovel.im.ViewModel;

namespace Pelrovel.im.Converter
{
    class ProjectToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var v = (MainViewModel)value;
            if (v != null)
            {
                if (v.CurrentNavigation.Box.BoxType == Pelrovel.DataAccess.Common.BoxTypes.Project)
                    return false;
                if (v.OpenedView != null && v.OpenedView is ProjectViewModel)
                    return false;
                // Once the opened view has a grouping, that grouping alone decides the result, so
                // the global group-by below is checked only when it is absent; the "project" match
                // is case-sensitive.
                if (v.OpenedView != null && v.OpenedView.CurrentGroupby!=null)
                    return !v.OpenedView.CurrentGroupby.Equals("project");
                if (v.CurrentGroupBy == App.Message("GroupProject"))
                    return false;
            }
            return true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
