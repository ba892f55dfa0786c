/*
 * Shows an element while a bound int stays below the limit set by Parameter, and collapses it once
 * the value reaches that limit.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows;

namespace Common.UIFrame.Converters
{
    /// <summary>
    /// 大于某个数值的隐藏
    /// </summary>
    public class UpNumToCollaspedConverter : MarkupExtension, IValueConverter
    {
        private string _parameter;
        /// <summary>
        /// 参数
        /// </summary>
        public string Parameter { get => _parameter; set => _parameter = value; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed int and Parameter must parse as an int. A long, a numeric
            // string, or a null or non-numeric Parameter falls through to Collapsed.
            if (value is int i && int.TryParse(Parameter, out var up))
            {
                // The limit is inclusive. With Parameter "5", a value of 4 is Visible and 5 or 6
                // is Collapsed.
                if (i >= up)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
