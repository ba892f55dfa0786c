/*
 * Converts between enum values and their int, name or description forms, and lists an enum type as
 * an int-keyed dictionary of names or descriptions. Get<T>(int) goes through the member name,
 * while text and objects go straight to Enum.Parse.
 */
using Common.Extension;
using System;
using System.Collections.Generic;


namespace Common.TypeHelper
{
    public static class EnumHelper
    {
        #region Get
        public static T Get<T>(int value)
        {
            String str = String.Empty;
            Type type = typeof(T);
            try
            {
                // Enum.GetName gives null for a value with no member, and Enum.Parse then throws.
                // The catch only covers T not being an enum, which leaves the empty string and
                // also ends in a throw.
                str = Enum.GetName(type, value);
            }
            catch { }
            return Get<T>(str);
        }

        public static T Get<T>(string value)
        {
            return (T)Enum.Parse(typeof(T), value);
        }
        public static T Get<T>(object obj)
        {
            return Get<T>(StringHelper.Get(obj));
        }
        #endregion
        public static Dictionary<int, string> GetToDictionary<T>(bool isDescript = false, bool removeDefault = true)
        {
            return GetToDictionary(typeof(T), isDescript, removeDefault);
        }
        public static Dictionary<int, string> GetToDictionary(Type type, bool isDescript = false, bool removeDefault = true)
        {
            Dictionary<int, string> dic = new Dictionary<int, string>();

            foreach (Enum item in Enum.GetValues(type))
            {
                // With removeDefault set, a member whose value is 0 is skipped. Two members
                // sharing one value make Add throw ArgumentException.
                if (removeDefault && item.GetValue() == default(int)) continue;

                if (isDescript)
                {
                    dic.Add(item.GetValue(), item.GetDescript());
                }
                else
                {
                    dic.Add(item.GetValue(), Enum.GetName(type, item));
                }
            }
            return dic;
        }

    }
    public static class EnumExtension
    {
        public static int GetValue(this Enum obj, int? defaultValue = null)
        {
            // A non-null defaultValue is returned in place of the enum's own value. The unboxing
            // cast to int holds for int-backed enums.
            return defaultValue ?? (int)Enum.ToObject(obj.GetType(), obj);
        }

        public static string GetName(this Enum obj)
        {
            return Enum.GetName(obj.GetType(), obj);
        }

        public static string GetDescript(this Enum obj)
        {
            string result = String.Empty;
            try
            {
                result = obj.GetAttributeDesc();
            }
            catch { }
            return result;
        }
        public static string GetText(this Enum obj)
        {
            var result = obj.GetName();
            // The description is used only when the value has no member name.
            result = String.IsNullOrWhiteSpace(result) ? obj.GetDescript() : result;
            return result;
        }
    }
}
