/*
 * A markup-extension converter that ignores the bound value and the binding's converter parameter,
 * and decides visibility from its own Parameter property alone.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows;

namespace Common.UIFrame.Converters
{
    /// <summary>
    /// 参数不为空时隐藏
    /// </summary>
    public class ParameterToVisibilityConverter : MarkupExtension, IValueConverter
    {
        private string _parameter;
        /// <summary>
        /// 参数
        /// </summary>
        public string Parameter { get => _parameter; set => _parameter = value; }

        /// <summary>
        /// Returning this lets the converter be written inline in XAML, and each such use creates
        /// its own instance with its own Parameter.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // An empty string is non-null, so Parameter="" still collapses the element.
            if (Parameter == null)
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
