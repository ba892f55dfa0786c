using Newtonsoft.Json;
using System;

namespace Common.TypeHelper
{
    /// <summary>
    /// JSON辅助类，扩展了Newtonsoft Json相关方法
    /// </summary>
    public static class JsonHelper
    {
        /// <summary>
        ///  设置serializer序列化的时间格式
        ///  由于国内系统开发使用datetime，所以使用local
        /// </summary>
        private static readonly JsonSerializerSettings _defaultSettings = new JsonSerializerSettings
        {
            DateFormatString = CommonConstant.DateTimeSerializeString,
            DateParseHandling = DateParseHandling.DateTime,
            DateTimeZoneHandling = DateTimeZoneHandling.Local
        };

        /// <summary>
        /// Configurations the specified settings.
        /// </summary>
        /// <param name="settings">The settings.</param>
        public static void Configuration(JsonSerializerSettings settings)
        {
            // Overwrites the caller's settings in place, and a null argument throws. This gives
            // passed-in settings the same date rules as the defaults.
            settings.DateFormatString = CommonConstant.DateTimeSerializeString;
            settings.DateParseHandling = DateParseHandling.DateTime;
            settings.DateTimeZoneHandling = DateTimeZoneHandling.Local;
        }

        /// <summary>
        /// Serializes the specified object.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj">The object.</param>
        /// <param name="settings">The settings.</param>
        /// <returns></returns>
        public static string Serialize<T>(T obj, JsonSerializerSettings settings = null)
        {
            // Settings passed in replace the defaults entirely, so their own date format applies
            // unless Configuration was run on them.
            if (settings == null)
            {
                settings = _defaultSettings;
            }

            return JsonConvert.SerializeObject(obj, Formatting.None, settings);
        }

        /// <summary>
        /// Deserializes the specified string.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="str">The string.</param>
        /// <param name="settings">The settings.</param>
        /// <returns></returns>
        public static T Deserialize<T>(this string str, JsonSerializerSettings settings = null)
        {
            if (settings == null)
            {
                settings = _defaultSettings;
            }

            // DateParseHandling.DateTime reads date strings as DateTime rather than
            // DateTimeOffset. Local converts them to the machine's time zone.
            return JsonConvert.DeserializeObject<T>(str, settings);
        }
    }
}
