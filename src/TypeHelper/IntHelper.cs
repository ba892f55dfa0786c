/*
 * Converts objects, text, decimals and bools to int by way of their string form, using the default
 * when that text does not parse.
 */
namespace Common.TypeHelper
{
    public static class IntHelper
    {
        public static int Get(object obj, int defaultValue = 0)
        {

            return StringHelper.Get(obj).GetInteger(defaultValue);
        }
        public static int Get(string str, int defaultValue = 0)
        {

            return StringHelper.Get(str).GetInteger(defaultValue);
        }

        public static int Get(decimal value, int defaultValue = 0)
        {
            // 2.7m becomes "2.7", then 2, because GetInteger truncates toward zero; 0m becomes
            // "0".
            return StringHelper.Get(value).GetInteger(defaultValue);
        }
        public static int Get(bool value)
        {
            return value ? 1 : 0;
        }
    }
}
