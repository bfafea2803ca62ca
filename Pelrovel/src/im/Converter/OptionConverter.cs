/*
 * Three WPF value converters translate advanced-filter settings between the string keys kept in
 * filter data and what the controls show, all driven by arrays in AdvancedFilterCommonData. Option
 * keys become localized labels and back through matching positions in Options_Language and
 * Options. Include/exclude becomes 0 or 1, and a finder time becomes its position in finderTime.
 * Each Convert casts value to string, so a non-string value throws InvalidCastException.
 */
using System;
using System.Linq;
using System.Windows.Data;
using Pelrovel.DataAccess.Common;

namespace Pelrovel.im.Converter
{
    public class OptionConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            var v = (string) value;
            // Each key picks a fixed position in Options_Language, so those nine entries must stay
            // in this order; null or any other key yields an empty string.
            switch ( v )
            {
                case "status":
                    return App.Message( AdvancedFilterCommonData.Options_Language[0] );
                case "priority":
                    return App.Message( AdvancedFilterCommonData.Options_Language[1] );
                case "startTime":
                    return App.Message( AdvancedFilterCommonData.Options_Language[2] );
                case "deadline":
                    return App.Message( AdvancedFilterCommonData.Options_Language[3] );
                case "context":
                    return App.Message( AdvancedFilterCommonData.Options_Language[4] );
                case "project":
                    return App.Message( AdvancedFilterCommonData.Options_Language[5] );
                case "tag":
                    return App.Message( AdvancedFilterCommonData.Options_Language[6] );
                case "from":
                    return App.Message( AdvancedFilterCommonData.Options_Language[7] );
                case "to":
                    return App.Message( AdvancedFilterCommonData.Options_Language[8] );
                default:
                    return string.Empty;
            }
        }

        public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            var list = AdvancedFilterCommonData.Options_Language.Select( ( each ) => { return App.Message( each ); } ).ToList( );
            var old = (string) value;
            for ( var i = 0; i < list.Count( ); i++ )
            {
                // Compares the shown text with every localized label and returns the Options entry
                // at the first matching position. Options must therefore be ordered like
                // Options_Language, and a null or unmatched value returns null.
                if ( list[ i ].Equals( old ) )
                {
                    return AdvancedFilterCommonData.Options[ i ];
                }
            }
            return null;
        }

        #endregion
    }

    public class InExcludeConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            var v = (string) value;
            // Only the exact string "include" maps to 0; null, "exclude" or anything else maps to
            // 1.
            if ( v == "include" )
                return 0;
            return 1;
        }

        public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            // The value must be a boxed int that is a valid index into InExclude; anything else
            // throws.
            return AdvancedFilterCommonData.InExclude[ (int) value ];
        }

        #endregion
    }

    public class FinderTimerConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            var v = (string) value;
            // IndexOf returns -1 for a null or unknown value, and passing that -1 back into
            // ConvertBack would throw.
            return AdvancedFilterCommonData.finderTime.ToList( ).IndexOf( v );
        }

        public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            var v = (int) value;
            return AdvancedFilterCommonData.finderTime[ v ];
        }

        #endregion
    }
}
