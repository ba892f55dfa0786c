/*
 * A markup-extension converter that gives back a bound string as it is. A null value or an empty
 * string is replaced by the Parameter text set in XAML, which serves as a fallback tooltip.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows;
 
   namespace Common.UIFrame.Converters
{
    /// <summary>
    /// 为null显示ToolTip
    /// </summary>
    public class TextBlockIsNullShowTipConverter : MarkupExtension, IValueConverter
    {
        private string _parameter;
        /// <summary>
        /// 参数
        /// </summary>
        public string Parameter { get => _parameter; set => _parameter = value; }

        /// <summary>
        /// Returning this lets the converter be declared inline with its own Parameter.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value or an empty string is replaced by Parameter; non-string values yield
            // null.
            if (value is string str)
            {
                // Whitespace such as "  " is not empty, so it is returned unchanged and Parameter
                // is not used.
                if (string.IsNullOrEmpty(str))
                {
                    return Parameter;
                }
                else
                {
                    return str;
                }
            }
            // A null value returns Parameter, which can itself be null when it was never set.
            return value == null ? Parameter : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
