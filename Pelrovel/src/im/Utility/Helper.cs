/*
 * Holds small WPF helpers. It has a validation rule for positive whole numbers and a lookup of
 * localized strings in application resources. It also has two one-way value converters: one maps a
 * priority number to a brush, and one turns marked-up search text into a TextBlock with
 * highlighted runs.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.IO;
using System.Security;
using System.Xml;
using System.Windows.Data;
using System.Windows.Markup;
using System.Globalization;
using System.Windows;

namespace Pelrovel.im.Utility
{
    #region  表单验证
    public class NumberValidationRule : ValidationRule
    {

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            ValidationResult result = new ValidationResult(true, null);

            // A null value is validated as an empty string, which fails.
            string brithYear = ((value == null) ? string.Empty
                       : value).ToString();

            // Accepts one or more digits with no leading zero and no sign: "12" passes, while
            // "012", "-3" and "" fail. Length is not limited, so values beyond int range still
            // pass.
            Regex r = new Regex("^[1-9]\\d*$");


            if (!r.IsMatch(brithYear))
            {
                result = new ValidationResult(false, null);
            }

            if ("0".Equals(brithYear))
            {
                result = new ValidationResult(false, null);
            }

            return result;

        }
    }
    #endregion

    #region 语言资源配置
    public class ResourceHandler
    {
        static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger(); 

        public static string GetMessage(string key)
        {
            try
            {
                // A missing key makes FindResource throw; a resource that exists but is not a
                // string yields null rather than the key.
                var value = System.Windows.Application.Current.FindResource(key) as string;
                return value;
            }
            catch (Exception ex)
            {
                logger.Info("key {0} is Error {1}",key,ex.Message);
                // Falls back to the key itself after logging the failure at Info level.
                return key;
            }
        }
    }
    #endregion

    #region 优先级的XAML转换器
    public class PriorityToXamlConverter : System.Windows.Data.IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, global::System.Globalization.CultureInfo culture)
        {
            // The bound value must be a boxed int; the cast throws for other types.
            var priority = (int)value;
            if (priority == 0)
            {
                return System.Windows.Media.Brushes.Transparent;
            }

            else if (priority == 1)
            {
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(133, 195, 242));
            }
            else if (priority == 2)
            {
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(32, 124, 194));
            }

            // Any priority other than 0, 1 or 2, including negatives, gets this brush; a new brush
            // is created on each call.
            return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(192, 83, 24));

        }

        public object ConvertBack(object value, Type targetType, object parameter, global::System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    #endregion

    #region 搜索关键字高亮器
    public class StringToXamlConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var str = value as string;
            if (str != null)
            {
                // Escaping comes first so that characters such as < and & in the text parse as
                // text. The markers contain none of the escaped characters, so they survive and
                // are then turned into real Run tags.
                str = SecurityElement.Escape(str);
                str= str.Replace("|~S~|", "<Run Style=\"{DynamicResource searchHighlight}\">");
                str = str.Replace("|~E~|", "</Run>");
                // Example: "a|~S~|b|~E~|" becomes a<Run ...>b</Run> inside the TextBlock. Start
                // and end markers must pair up, or XamlReader.Load fails to parse the text.
                var someXaml = string.Format("<TextBlock xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"  VerticalAlignment=\"Center\"  Margin=\"10,0,10,0\" TextTrimming=\"CharacterEllipsis\">{0}</TextBlock>", str);
                // Wrap string in a root.
                using (var sr = new StringReader(someXaml))
                {
                    using (var reader = XmlReader.Create(sr))
                    {
                        return XamlReader.Load(reader);
                    }
                }
            }
            // Non-string values, including null, produce no element.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    #endregion
}
