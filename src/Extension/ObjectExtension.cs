/*
 * Extension helpers that convert between values and text; most of them return an empty string or a
 * default value for input they cannot handle, and none keeps state.
 */
using System;
using System.ComponentModel;

namespace Common.Extension
{
    public static class AttributeExtension
    {
        /// <summary>
        /// 读取枚举成员的 DescriptionAttribute；没有时返回空串
        /// </summary>
        public static string GetAttributeDesc(this Enum obj)
        {
            // GetField finds nothing for a value that is no single named member, e.g. an undefined
            // number or a flags combination such as "A, B", so such values give an empty string.
            var field = obj.GetType().GetField(obj.ToString());
            var attribute = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return attribute?.Description ?? String.Empty;
        }
    }
}

namespace Common
{
    public static class ObjectExtension
    {
        /// <summary>
        /// null 转为空串，其它取 ToString()
        /// </summary>
        public static string ObjToString(this object obj)
        {
            return obj == null ? String.Empty : obj.ToString();
        }

        /// <summary>
        /// 转为 double，不能转换时返回默认值
        /// </summary>
        public static double ToDouble(this string str, double defaultValue = 0)
        {
            // Parsing uses the current culture, so "1.5" reads as 1.5 only where the dot is the
            // decimal separator; null or "abc" gives defaultValue.
            return Double.TryParse(str, out var value) ? value : defaultValue;
        }

        public static string ToBase64String(this byte[] bytes)
        {
            return Convert.ToBase64String(bytes);
        }

        /// <summary>
        /// 以无参构造函数（含非公共的）创建实例
        /// </summary>
        public static object CreateInstance(this Type type)
        {
            // The true argument allows a private parameterless constructor; a type with none
            // throws MissingMethodException.
            return Activator.CreateInstance(type, true);
        }
    }
}
