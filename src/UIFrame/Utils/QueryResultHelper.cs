/*
 * Registers an attached bool property IsNodata, false until set, that any DependencyObject can
 * carry; GetIsNodata and SetIsNodata read and write it on the element passed in, under the names
 * XAML needs for QueryResultHelper.IsNodata.
 */
using System.Windows;
using System.Runtime.CompilerServices;

namespace Common.UIFrame.Utils
{
    /// <summary>
    /// 查询结果
    /// </summary>
    public class QueryResultHelper
    {
        public static readonly DependencyProperty IsNodataProperty =
         DependencyProperty.RegisterAttached("IsNodata", typeof(bool), typeof(QueryResultHelper), new PropertyMetadata(false));
        [MethodImpl(MethodImplOptions.NoInlining)]
public static bool GetIsNodata(DependencyObject obj) {
            return (bool)obj.GetValue(IsNodataProperty);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
public static void SetIsNodata(DependencyObject obj, bool value) {
            obj.SetValue(IsNodataProperty, value);
        }
    }
}
