/*
 * Regex checks on strings for user names, passwords, mobile numbers, e-mail addresses, MD5 hex and
 * GUIDs; a null string makes Regex.IsMatch throw ArgumentNullException.
 */
using System.Text.RegularExpressions;

namespace Common.Feature
{
    /// <summary>
    /// 字符串验证扩展
    /// </summary>
    public static class VerifyExtenstion
    {
        /// <summary>
        /// 验证用户名
        /// </summary>
        /// <param name="str">用户名</param>
        /// <returns>是否成功</returns>
        public static bool IsUserName(this string str)
        {
            // Accepts 5 to 17 letters, digits, underscores or hyphens.
            string pattern = @"^[a-zA-Z0-9_-]{5,17}$";
            return Regex.IsMatch(str, pattern);
        }
        /// <summary>
        /// 验证密码
        /// </summary>
        /// <param name="str">密码</param>
        /// <returns>是否成功</returns>
        public static bool IsPassword(this string str)
        {
            // Any 6 to 20 characters, but the lookaheads reject strings made only of digits, only
            // lowercase, only uppercase or only symbols: "abc123" passes, "abcdef" fails.
            string pattern = @"^(?![0-9]+$)(?![a-z]+$)(?![A-Z]+$)(?!([^0-9a-zA-Z])+$).{6,20}$";
            return Regex.IsMatch(str, pattern);
        }
        /// <summary>
        /// 验证手机号
        /// </summary>
        /// <param name="str">手机号</param>
        /// <param name="key">国家，CH 中国</param>
        /// <returns>是否验证成功</returns>
        public static bool IsMobile(this string str,string key="CH")
        {
            string pattern;
            // Every key, including the default CH, uses the same pattern.
            switch (key)
            {
            
                default:
                    // Eleven digits: a 1, then an allowed two-digit group such as 38 or 66, then
                    // eight more digits, so "13800000000" matches.
                    pattern = @"^1(3[0-9]|4[57]|5[012356789]|66|7[0-8]|8[0-9]|9[89])\d{8}$";
                    break;
            };
           
            return Regex.IsMatch(str, pattern);
        }
        /// <summary>
        /// 验证email
        /// </summary>
        /// <param name="str">email帐号</param>
        /// <returns>是否验证成功</returns>
        public static bool IsEmail(this string str)
        {
            string pattern = @"^[a-zA-Z0-9._%+-]+@([a-zA-Z0-9-]+\.)+[a-zA-Z]{2,}$";
            return Regex.IsMatch(str, pattern);
        }
        /// <summary>
        /// 验证md5
        /// </summary>
        /// <param name="str">密码</param>
        /// <returns>结果</returns>
        public static bool IsMD5(this string str)
        {
            string pattern = @"(?i)^[0-9A-F]{32}$";
            return Regex.IsMatch(str, pattern);
        }
        /// <summary>
        /// 验证GUID
        /// </summary>
        /// <param name="str">guid</param>
        /// <returns>结果</returns>
        public static bool IsGUID(this string str)
        {
            // The brace captured in group 1 makes the conditional require a closing brace only
            // when an opening one is present; hyphens are optional, so 32 bare hex digits also
            // match.
            string pattern = @"(?i)^(\{){0,1}[0-9A-F]{8}-*([0-9A-F]{4}-*){3}[0-9A-F]{12}(?(1)\}|)$";
            return Regex.IsMatch(str, pattern);
        }
      
    }
}
