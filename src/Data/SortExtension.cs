/*
 * Turns comma-separated sort text into pairs of field and direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Data
{
    public static class SortExtension
    {
        /// <summary>
        /// "Name asc,Age desc" 转为 字段/方向 对；未写方向时为 asc
        /// </summary>
        public static IEnumerable<KeyValuePair<string, string>> GetSort(this string sort)
        {
            // Null gives no pairs, empty segments are dropped and words after the second are
            // ignored, so "Name desc,,Age" gives (Name, desc) and (Age, asc); the direction is
            // passed on as written, unchecked.
            return (sort ?? String.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(item => item.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                .Where(parts => parts.Length > 0)
                .Select(parts => new KeyValuePair<string, string>(parts[0], parts.Length > 1 ? parts[1] : "asc"));
        }
    }
}
