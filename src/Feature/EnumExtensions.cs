/*
 * Maps enum members to and from the text of their DescriptionAttribute by reflection. Each
 * GetDescription overload looks up the field named by the value's ToString, reads its attributes
 * through GetDescriptAttr and returns the first Description. The overloads differ only in what
 * they return when no field or attribute is found. GetEnumName goes the other way, scanning fields
 * for a matching description. ToArrayList pairs each value of an enum type with its description
 * and its integer value.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;

namespace Common.Feature
{
    /// <summary>
    /// 枚举扩展
    /// </summary>
    public static class EnumExtensions
    {
        /// <summary>
        /// 获取枚举的描述属性值
        /// </summary>
        public static string GetDescription(this System.Enum obj)
        {
            // ToString gives a member name only for a single defined member; an undefined number
            // such as 99, or a combined flags value such as "A, B", names no field, so fi is null
            // and the empty string is returned.
            FieldInfo fi = obj.GetType().GetField(obj.ToString());
            if (fi != null)
            {
                DescriptionAttribute[] attributes = fi.GetDescriptAttr();
                if (attributes != null && attributes.Length > 0)
                {
                    return attributes[0].Description;
                }
                else
                {
                    return "";
                }
            }
            else
            {
                return "";
            }
        }
        /// <summary>
        /// 获取枚举的描述属性值
        /// </summary>
        public static string GetDescription(this System.Enum obj, bool isTop)
        {
            FieldInfo fi = obj.GetType().GetField(obj.ToString());
            if (fi != null)
            {
                DescriptionAttribute[] attributes = fi.GetDescriptAttr();
                if (attributes != null && attributes.Length > 0)
                {
                    return attributes[0].Description;
                }
                else
                {
                    // Unlike the overload above, a member without a description falls back to its
                    // name, so an undecorated member Red yields "Red" rather than "".
                    return obj.ToString();
                }
            }
            else
            {
                return obj.ToString();
            }
        }
        /// <summary>
        /// 获取枚举的描述属性值
        /// </summary>
        public static string GetDescription<TEnum>(this TEnum obj)
        {
            // On a variable of a concrete enum type, C# overload resolution prefers this generic
            // overload over the System.Enum one, because TEnum binds by identity while System.Enum
            // needs a boxing conversion, so such calls fall back to the name. A null argument
            // throws.
            FieldInfo fi = obj.GetType().GetField(obj.ToString());
            if (fi != null)
            {
                DescriptionAttribute[] attributes = fi.GetDescriptAttr();
                if (attributes != null && attributes.Length > 0)
                {
                    return attributes[0].Description;
                }
                else
                {
                    return obj.ToString();
                }
            }
            else
            {
                return obj.ToString();
            }
        }
        /// <summary>
        /// 获取枚举的描述属性值
        /// </summary>
        public static string GetDescription<TEnum>(this TEnum obj, bool isTop)
        {
            FieldInfo fi = obj.GetType().GetField(obj.ToString());
            if (fi != null)
            {
                DescriptionAttribute[] attributes = fi.GetDescriptAttr();
                if (attributes != null && attributes.Length > 0)
                {
                    return attributes[0].Description;
                }
                else
                {
                    return obj.ToString();
                }
            }
            else
            {
                return obj.ToString();
            }
        }
        /// <summary>
        /// 获取枚举的描述属性值
        /// </summary>
        public static DescriptionAttribute[] GetDescriptAttr(this FieldInfo fieldInfo)
        {
            if (fieldInfo != null)
            {
                // Only attributes declared on the field itself are read; the cast holds because
                // GetCustomAttributes with a type argument returns an array of that attribute
                // type, empty when none is present.
                return (DescriptionAttribute[])fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// 传入枚举类型和描述从enum获取name
        /// </summary>
        /// <typeparam name="T">枚举类</typeparam>
        /// <param name="description">描述</param>
        public static T GetEnumName<T>(string description)
        {
            FieldInfo[] fieldInfos = typeof(T).GetFields();
            if (fieldInfos.Length <= 0)
            {
                return default(T);
            }
            foreach (FieldInfo field in fieldInfos)
            {
                DescriptionAttribute[] attributes = field.GetDescriptAttr();
                // Fields without a description are skipped, so only decorated members can be
                // matched.
                if (attributes.Length <= 0)
                {
                    continue;
                }
                if (attributes[0].Description == description)
                {
                    // The comparison is exact and case-sensitive, and the first matching field
                    // wins; GetValue(null) reads the static member's value. When no field matches,
                    // default(T) is returned, which for an enum is its zero value.
                    return (T)field.GetValue(null);
                }
            }
            return default(T);
        }
        /// <summary>
        /// 类型到键值对列表
        /// </summary>
        /// <param name="type"></param>
        public static ArrayList ToArrayList(this Type type)
        {
            ArrayList list = new ArrayList();
            foreach (Enum value in Enum.GetValues(type))
            {
                // Value unboxes the parsed enum to int, so an enum whose underlying type is not
                // int throws InvalidCastException; value is typed System.Enum, so GetDescription
                // binds to the overload that gives "" for undecorated members.
                list.Add(new EnumValueDescription()
                {
                    Description = value.GetDescription(),
                    Value = (int)(Enum.Parse(type, value.ToString()))
                });
            }
            return list;
        }
    }
}
