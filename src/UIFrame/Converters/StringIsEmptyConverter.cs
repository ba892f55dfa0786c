/*
 * Shows an element only when the bound value is null or its ObjToString result is empty.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows;

namespace Common.UIFrame.Converters
{
    /// <summary>
    /// 字符串为空返回visible,不为空返回hidden
    /// </summary>
    public class StringIsEmptyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return Visibility.Visible;
            }

            if (value.ObjToString() == string.Empty)
            {
                return Visibility.Visible;
            }

            // Hidden keeps the element's layout space, unlike Collapsed.
            return Visibility.Hidden;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
