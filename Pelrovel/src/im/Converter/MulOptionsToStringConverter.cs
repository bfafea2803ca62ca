/*
 * Joins a list of advanced-filter option values into one comma-separated display string for a WPF
 * multi-binding. When the mode is status or priority, each value is localized through App.Message;
 * otherwise values pass through unchanged. Conversion is one-way.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Linq;

namespace Pelrovel.im.Converter
{
    public class MulOptionsToStringConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        /// <summary>
        /// Any value other than exactly "completed", null included, maps to the uncompleted label.
        /// </summary>
        string cnv_status( string op )
        {
            if ( op == "completed" )
                return App.Message( "Advanced_Status_Completed" );
            return App.Message( "Advanced_Status_Uncompleted" );
        }

        string cnv_priority( string op )
        {
            if ( op == "none" )
                return App.Message( "Advanced_Priority_None" );
            if ( op == "low" )
                return App.Message( "Advanced_Priority_Low" );
            if ( op == "medium" )
                return App.Message( "Advanced_Priority_Medium" );
            if ( op == "high" )
                return App.Message( "Advanced_Priority_High" );
            // Unrecognized values fall back to the None label, so in the output they look the same
            // as "none".
            return App.Message( "Advanced_Priority_None" );
        }

        public object Convert( object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            // Expects at least two bound values, the list first and the mode second; fewer throws
            // IndexOutOfRangeException, and a value of another type becomes null through as.
            var ops = values[ 0 ] as List<string>;
            var mode = values[ 1 ] as string;
            if ( ops == null )
                return string.Empty;

            if ( mode == "status" )
            {
                var vv = ops.Select( ( op ) => cnv_status( op ) );
                return string.Join( ",", vv );
            }
            else if ( mode == "priority" )
            {
                // For ops ["high", "low"] in priority mode, the result is the High label, a comma
                // with no space, then the Low label; an empty list gives an empty string.
                var vv = ops.Select( ( op ) => cnv_priority( op ) );
                return string.Join( ",", vv );
            }

            return string.Join( ",", ops );
        }

        public object[] ConvertBack( object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture )
        {
            throw new NotSupportedException( );
        }

        #endregion
    }
}
