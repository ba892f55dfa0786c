/*
 * Turns objects or text into decimal, returning the default when the value is blank or does not
 * parse, and rounds decimals half away from zero.
 */
using System;

namespace Common.TypeHelper
{
    public static class DecimalHelper
    {
        public static decimal Get(object obj, decimal defaultValue = 0)
        {
            return StringHelper.Get(obj).GetDecimal(defaultValue);
        }
        public static decimal Get(string str, decimal defaultValue = 0)
        {
            return StringHelper.Get(str).GetDecimal(defaultValue);
        }
    }
    public static class DecimalExtension
    {
        public static decimal ToFixed(this decimal value, int precision = 2)
        {
            // For example, 2.345m.ToFixed() gives 2.35, where the default ToEven rounding gives
            // 2.34.
            return Math.Round(value, precision, MidpointRounding.AwayFromZero);
        }
    }
}
