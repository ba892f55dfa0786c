using System.Text;

namespace Common.Feature
{
    /// <summary>
    /// 地址流帮助类
    /// </summary>
    public static class UrlHelper
    {
        /// <summary>
        /// Unicode码
        /// </summary>
        /// <param name="str">字符串</param>
        /// <returns></returns>
        public static string Encode(string str)
        {
            // Non-ASCII characters become %uXXXX escapes.
            return System.Web.HttpUtility.UrlEncodeUnicode(str);
        }

        /// <summary>
        /// Unicode解码
        /// </summary>
        /// <param name="str">字符串</param>
        /// <returns></returns>
        public static string Decode(string str)
        {
            // %uXXXX escapes are decoded directly. Plain characters and %XX byte escapes are
            // ASCII, read as UTF-8 bytes, pairing with Encode.
            return System.Web.HttpUtility.UrlDecode(str, Encoding.UTF8);
        }
    }
}
