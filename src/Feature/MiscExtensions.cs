using System;
using System.Collections.Generic;
using System.Linq;

namespace Common.Feature
{
    /// <summary>
    /// 迭代器扩展
    /// </summary>
    public static class MiscExtensions
    {
        /// <summary>
        /// 提前最后N个
        /// </summary>
        /// <typeparam name="T">当前迭代器类型</typeparam>
        /// <param name="source">当前迭代器</param>
        /// <param name="N">N</param>
        /// <returns>一个新的迭代器</returns>
        public static IEnumerable<T> TakeLast<T>(this IEnumerable<T> source, int N)
        {
            // Counts the source and then enumerates it again, so the source must be re-enumerable.
            // With 5 items and N = 2, it skips 3. N <= 0 yields nothing, and N above the count
            // yields everything.
            return source.Skip(Math.Max(0, source.Count() - N));
        }
    }
}
