// Stand-in for Xceed.Wpf.Toolkit (the NuGet package is not served here): DateTimeUpDown is a plain
// text box for a date and time under the toolkit's XAML namespace, which is all
// ScheduleSettingControl and ReminderCalender use of it. Value is shown in FormatString; typed
// text that parses in it sets Value, keeping Value's date when the format shows only a time.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    public class DateTimeUpDown : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(DateTime?), typeof(DateTimeUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public static readonly DependencyProperty FormatStringProperty = DependencyProperty.Register("FormatString", typeof(string), typeof(DateTimeUpDown),
            new FrameworkPropertyMetadata("g", OnValueChanged));

        private bool _updatingText;

        public DateTime? Value
        {
            get { return (DateTime?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public string FormatString
        {
            get { return (string)GetValue(FormatStringProperty); }
            set { SetValue(FormatStringProperty, value); }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var me = (DateTimeUpDown)d;
            me._updatingText = true;
            me.Text = me.Value.HasValue ? me.Value.Value.ToString(me.FormatString, CultureInfo.CurrentCulture) : string.Empty;
            me._updatingText = false;
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (_updatingText)
                return;

            DateTime parsed;
            if (DateTime.TryParseExact(Text, FormatString, CultureInfo.CurrentCulture, DateTimeStyles.NoCurrentDateDefault, out parsed))
            {
                if (parsed.Date == DateTime.MinValue.Date && Value.HasValue)
                    parsed = Value.Value.Date + parsed.TimeOfDay;
                _updatingText = true;
                Value = parsed;
                _updatingText = false;
            }
        }
    }
}
