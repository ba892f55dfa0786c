/*
 * Random values come from a Random seeded with cryptographic bytes: strings of characters picked
 * from an array, single integers in a half-open range, and arrays of integers built by redrawing
 * on repeats.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Common.Feature
{
    /// <summary>
    /// 随机数
    /// </summary>
    public class RandomHelper
    {
        /// <summary>
        /// 默认随机数
        /// </summary>
        static char[] randomContent = new char[9] { '0', '1', '2', '3', '4', '5', '6', '7', '8' };

        /// <summary>
        /// 获取随机数
        /// </summary>
        /// <param name="length">长度</param>
        /// <param name="contents">字符数组</param>
        /// <returns>结果</returns>
        public static string Get(int length, char[] contents = null)
        {
            StringBuilder str = new StringBuilder();
            int random;
            for (int i = 0; i < length; i++)
            {
                // Next's upper bound is exclusive, so the index runs from 0 to the array length
                // minus 1 and the modulo leaves it unchanged; with the default array, Get(3) could
                // give "407" but never a 9.
                random = Get(0, contents == null ? randomContent.Length : contents.Length);
                if (contents == null)
                {

                    str.Append(randomContent[random % randomContent.Length]);

                }
                else
                {
                    str.Append(contents[random % contents.Length]);
                };

            };
            return str.ToString();
        }

        /// <summary>
        /// 获取随机数组
        /// </summary>
        /// <param name="min">最小值</param>
        /// <param name="max">最大值</param>
        /// <param name="length">数组长度</param>
        /// <returns>结果</returns>
        public static int[] Get(int min, int max, int length)
        {
            int[] r_arr = new int[length];
            int candidate;
            for (int i = 0; i < length; i++)
            {
                candidate = Get(min, max);
                // Redraws until the candidate is absent from r_arr, so each entry differs from
                // those already stored.
                r_arr[i] = Get(min, max, r_arr, candidate);
            }
            return r_arr;
        }

        public static int Get(int min, int max, int[] arr, int? num = null, Random random = null)
        {
            if (num == null)
                return Get(min, max, random);
            // A repeat triggers a fresh draw and a recursive check, so each retry adds a stack
            // frame.
            int index = Array.IndexOf(arr, (int)num);
            if (index >= 0)
                return Get(min, max, arr, Get(min, max, random), random);
            return (int)num;
        }
        /// <summary>
        /// 生成默认随机数
        /// </summary>
        /// <param name="min">最小值</param>
        /// <param name="max">最大值</param>
        /// <param name="random">随机生成器</param>
        /// <returns>值</returns>
        public static int Get(int min, int max, Random random = null)
        {
            if (random == null)
            {
                // Each call without a Random seeds a new one from four cryptographic bytes, so
                // calls in quick succession don't share a clock-based seed.
                byte[] seed = new byte[4];
                using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                {
                    rng.GetBytes(seed);
                }
                Random r = new Random(BitConverter.ToInt32(seed, 0));
                // Returns min when min equals max, and throws ArgumentOutOfRangeException when min
                // exceeds max.
                return r.Next(min, max);
            }
            else
            {
                return random.Next(min, max);
            }
        }

    }
}
