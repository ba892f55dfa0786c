/*
 * Looks up an application resource by the first bound value. The binding must supply exactly two
 * values.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Common.UIFrame.Converters
{
    /// <summary>
    /// 资源key转换器
    /// </summary>
   public class StyleConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length != 2)
            {
                return null;
            }
            // Only values[0] is used as the key, and values[1] is never read.
            return System.Windows.Application.Current.FindResource(values[0]);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Returns two null entries, one for each source value.
            return new object[2];
        }
    }
}
