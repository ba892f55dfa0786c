/*
 * Expands a pattern of parenthesised alternatives into every concrete string it stands for.
 * str2lst replaces the groups left to right, multiplying the list by each group's number of
 * choices; str2intlst parses that result as ints.
 */
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Common.UIFrame.Utils
{
    /// <summary>
    /// 正则表达式
    /// </summary>
   public class RegularHelper
    {
        /// <summary>
        /// 由字符返回匹配数组（str2lst）
        /// </summary>
        /// <param name="str">输入字符（例子："（7|8|9）（2|3|5）\\d{8}）</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
public static List<string> str2lst(string str)
        {
            List<string> lst = new List<string>();//存放匹配List
            lst.Add(str);

            // The lookarounds capture the text between each "(" and the next ")" without the
            // parentheses: "(7|8)(2|3)5" yields "7|8" and "2|3"; with no group the list stays just
            // the input.
            MatchCollection mc = Regex.Matches(str, @"(?<=\().+?(?=\))");//去查线性[*]满足段

            foreach (Match m in mc)//扫描满足段ing
            {
                List<string> tmplst = new List<string>();//将每次扫描到的操作  缓存
                tmplst.AddRange(lst);//将循环操作   复制
                lst = new List<string>();//将一个清空
                foreach (string s in tmplst)
                {
                    string[] ts = m.ToString().Split('|');//每次扫描结果 -> 数组                  
                    foreach (string ss in ts)
                    {
                        // Replace with count 1 swaps only the first remaining group, the one m
                        // came from, since earlier groups are gone: "(7|8)(2|3)5" gives "7(2|3)5",
                        // "8(2|3)5", then "725", "735", "825", "835".
                        lst.Add(new Regex("\\(.*?\\)", RegexOptions.IgnoreCase).Replace(s, ss, 1));//Regular表达式替换  内容  为  满足段匹配值     （先放入已匹配数组里面）
                    }
                }
            }
            return lst;
        }
        /// <summary>
        /// 设置正则表达式满意的返回
        /// </summary>
        /// <param name="str">输入字符（例子："(1|2|3)(2|3|4)d{8})）</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
public static List<int> str2intlst(string str)
        {
            List<int> lst = new List<int>();//先清空缓存
            foreach (string s in str2lst(str))
                lst.Add(int.Parse(s));//添加 满足段要求的组
            return lst;
        }
    }
}
