using System.Text.RegularExpressions;

namespace Common.Feature
{
    /// <summary>
    /// 正则工具
    /// </summary>
    public static class RegTool
    {
        /// <summary>
        /// 获取第一个匹配的值，无匹配则返回空字符串
        /// </summary>
        /// <param name="input">输入字符串</param>
        /// <param name="pattern">正则表达式</param>
        public static string GetValue(string input, string pattern)
        {
            return Regex.Match(input, pattern).Value;
        }
        /// <summary>
        /// 是否匹配
        /// </summary>
        /// <param name="input">输入字符串</param>
        /// <param name="pattern">正则表达式</param>
        public static bool IsMatch(string input, string pattern)
        {
            return Regex.IsMatch(input, pattern);
        }
    }
}
