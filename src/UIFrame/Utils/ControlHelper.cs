/*
 * Registers two attached string properties, WatermarkText and CcyNmText, that any DependencyObject
 * can carry, each null until set. The Get/Set pairs read and write the value on the element passed
 * in, under the names WPF needs so XAML can write ControlHelper.WatermarkText.
 */
using System.Windows;
using System.Runtime.CompilerServices;

namespace Common.UIFrame.Utils
{
    /// <summary>
    /// 控件属性辅助类
    /// </summary>
    public class ControlHelper
    {
        public static readonly DependencyProperty WatermarkTextProperty =
            DependencyProperty.RegisterAttached("WatermarkText", typeof(string), typeof(ControlHelper), new PropertyMetadata(null));

        public static readonly DependencyProperty CcyNmTextProperty =
            DependencyProperty.RegisterAttached("CcyNmText", typeof(string), typeof(ControlHelper), new PropertyMetadata(null));
        /// <summary>
        /// The cast returns null when the property was never set, because the registered default is
        /// null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
public static string GetWatermarkText(DependencyObject d) {
            return (string)d.GetValue(WatermarkTextProperty);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
public static void SetWatermarkText(DependencyObject d, string value) {
            d.SetValue(WatermarkTextProperty, value);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
public static string GetCcyNmText(DependencyObject d) {
            return (string)d.GetValue(CcyNmTextProperty);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
public static void SetCcyNmText(DependencyObject d, string value) {
            d.SetValue(CcyNmTextProperty, value);
        }
    }
}
