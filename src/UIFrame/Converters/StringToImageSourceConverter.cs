/*
 * Uses the bound value as an application resource key and returns that resource, whatever its
 * type.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Common.UIFrame.Converters
{
    /// 根据图片路径字符串显示图片
    public class StringToImageSourceConverter : MarkupExtension, IValueConverter
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            // FindResource throws ResourceReferenceKeyNotFoundException when no resource matches
            // the key, and a null value returns null before that lookup is made.
            return System.Windows.Application.Current.FindResource(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
