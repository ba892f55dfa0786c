/*
 * Gathers string helpers. The Get overloads turn values into text, giving a default for blank
 * input, and the parsing extensions read integers, decimals and key=value lists. CutByteString
 * shortens text by byte count without splitting a character. A pinyin path runs GetSpell, then
 * GetPinYin, then ToPinYin. On its first call ToPinYin loads the Unihan file named by
 * UnihanReadingsPath into the static readings table, through LoadReadings and RemoveTone. The path
 * must therefore be set before the first pinyin call, because later changes are not picked up.
 */
using Common.Model;
using System;
using System.Collections;
using System.Collections.Generic;

using System.Collections.Specialized;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;

namespace Common.TypeHelper
{
    public static class StringHelper
    {
        #region Convert To String
        public static string Get(object obj, string defaultValue="")
        {
            return Get(obj?.ToString(), defaultValue);
        }

		
        /// <summary>
        /// Null, empty and whitespace-only text all give defaultValue, so "  " becomes "" by
        /// default.
        /// </summary>
        public static string Get(string str, string defaultValue = "")
        {
            return String.IsNullOrWhiteSpace(str) ? defaultValue : str;
        }
        public static string Get(int value, int defaultValue = 0, string format = null)
        {
            return ((value == defaultValue) ? defaultValue : value).ToString(format);
        }
        /// <summary>
        /// A value equal to defaultValue is printed without format. For example, 0m with "0.00"
        /// gives "0", while 1.5m gives "1.50".
        /// </summary>
        public static string Get(decimal value, string format = null, decimal defaultValue = 0)
        {
            return (value == defaultValue) ? defaultValue.ToString() : value.ToString(format);
        }

        public static string Get(double value, string format = null, double defaultValue = 0)
        {
            return (value == defaultValue) ? defaultValue.ToString() : value.ToString(format);
        }
        public static string Get(float value, string format = null, float defaultValue = 0)
        {
            return (value == defaultValue) ? defaultValue.ToString() : value.ToString(format);
        }
        public static string Get(long value, string format = null, long defaultValue = 0)
        {
            return (value == defaultValue) ? defaultValue.ToString() : value.ToString(format);
        }
        public static string Get(DateTime dateTime, string format = CommonConstant.DateTimeSerializeString, DateTime? defaultDateTime = null)
        {
            if (defaultDateTime == null) defaultDateTime = DateTime.MinValue;

            // A date at or before the default, which is DateTime.MinValue unless one is given,
            // prints the default in the current culture's general format rather than in format.
            return (dateTime <= defaultDateTime.Value) ? defaultDateTime.ToString() : dateTime.ToString(format);
        }
        public static string Get(Guid value, string format = "D", bool isCaseUpper = false)
        {
            // Format "D" gives the hyphenated lower-case form; isCaseUpper upper-cases it.
            var code = value.ToString(format);

            return isCaseUpper ? code?.ToUpper() : code;
        }

        public static string Get(byte[] bytes, Encoding encoding = null)
        {
            return (encoding ?? Encoding.UTF8).GetString(bytes);
        }

		
        public static string Get(Stream stream)
        {
            // The stream must be seekable. It is rewound first, so text already read is included,
            // and the bytes are decoded as UTF-8.
            stream.Position = 0;
            //创建数组，用于获取读取到的数据
            var bytes = new Byte[stream.Length];

            //读取流中数据到字节数组
            stream.Read(bytes, 0, bytes.Length);

            return Get(bytes);
        }
        public static string Get(NameValueCollection list, char separator = '&')
        {
            // Produces "a=1&b=2", with keys and values left unescaped.
            return Get(list.ToList().Select(m => $"{m.Key}={m.Value}"), separator.ToString());

        }

        public static string Get<T>(IEnumerable<T> list, string separator = ",")
        {
            return String.Join(separator, list);
        }
        #endregion
        #region Sort
        /// <summary>
        /// 汉字 获取拼音
        /// 没有声音，返回本来的自己、
        /// </summary>
        /// <param name="str"></param>
        /// <param name="isShort"></param>
        /// <returns></returns>
        public static string GetSpell(string str, bool isShort = false)
        {
            // For "中国", the readings [[zhong],[guo]] give "zhong,guo", and with isShort the first
            // letters "zg". A character with no reading passes through, so "A中" gives "A,zhong".
            // Text with no readings at all comes back trimmed, or as its first letter when isShort
            // is set.
            var pinyins = GetPinYin(str);
            string totalPingYin = Get(pinyins.Datas.Select(m => m.FirstOrDefault()));


            if (!isShort) return totalPingYin;

            string firstPingYin = pinyins.Datas.Select(m => m.FirstOrDefault()).Where(s => !String.IsNullOrEmpty(s)).Select(s => s.Substring(0, 1)).Join(String.Empty);

            return firstPingYin;
        }
        #endregion
        public static PinYin GetPinYin(string str)
        {
            // Only the empty string is preset, so input that trims to "" gets one empty reading
            // without reaching ToPinYin.
            Dictionary<string, List<List<string>>> dictChar2PingYins = new Dictionary<string, List<List<string>>>() { { "", new List<List<string>> { new List<string> { "" } } } };

            PinYin pinyin = new PinYin();
            if (dictChar2PingYins.ContainsKey(str.Trim()))
            {
                pinyin.Datas.AddRange(dictChar2PingYins[str.Trim()]);
            }
            else
            {
                var pinyinStr = str.ToPinYin();
                if (!String.IsNullOrWhiteSpace(pinyinStr))
                {
                    // ToPinYin gives one line per character, each holding comma-separated
                    // readings, and each line becomes that character's list.
                    pinyin.Datas.AddRange(pinyinStr.Split("\r\n").Select(m => m.Split(",", StringSplitOptions.RemoveEmptyEntries).ToList()));
                    dictChar2PingYins[str.Trim()] = pinyin.Datas;
                }
                else
                {
                    // No character had a reading, so the whole trimmed text stands as one reading.
                    pinyin.Datas.Add(new List<string> { str.Trim() });
                    dictChar2PingYins[str.Trim()] = pinyin.Datas;
                    //同时，轮训该串里面每一个字,如果有的不是空格且在dictpin中不存在，就把该字符放到dictpin中
                    foreach (char character in str.Trim())
                    {
                        if (!dictChar2PingYins.ContainsKey(character.ToString()))
                        {
                            //汉字
                            if ((int)character >= 0x4E00 && (int)character <= 0x9FA5)
                            {
                                var charPinyinStr = character.ToString().ToPinYin();
                                dictChar2PingYins[character.ToString()] = String.IsNullOrEmpty(charPinyinStr) ? new List<List<string>> { new List<string> { character.ToString() } } : charPinyinStr.Split("\r\n").Select(m => m.Split(",", StringSplitOptions.RemoveEmptyEntries).ToList()).ToList();
                            }
                            else
                            {
                                dictChar2PingYins[character.ToString()] = new List<List<string>> { new List<string> { character.ToString() } };
                            }
                        }
                    }
                }
            }
            return pinyin;
        }
        public static string GetSort(Dictionary<string, string> sort)
        {
            // With no entries, the sort falls back to "Id desc". Otherwise the pairs come out as
            // "Name asc,Age desc" in the dictionary's enumeration order, the shape
            // QueryableExtension.Order describes.
            if (sort == null || sort.Count == 0)
            {
                return "Id desc";
            }

            List<string> orderStrs = new List<string>();
            foreach (var item in sort)
            {
                orderStrs.Add($"{item.Key} {item.Value}");
            }
            return Get(orderStrs, ",");
        }

        public static string CutByteString(string str, int len, Encoding encoding = null)
        {
            return CutByteString(str, 0, len, encoding);
        }
        public static string CutByteString(string str, int startIndex, int len, Encoding encoding = null)
        {
            if (encoding == null) encoding = Encoding.UTF8;

            // Any startIndex above 0 forces the cut even when the text is short enough. With
            // UTF-8, a start inside a multi-byte character leaves stray bytes that decode as
            // replacement characters.
            List<byte> stringByte = encoding.GetBytes(str).ToList();
            // len counts bytes, not characters; text that already fits from its start is returned
            // unchanged.
            if (stringByte.Count > len || startIndex > 0)
            {
                //截取一个长度的字符串
                stringByte = stringByte.Skip(startIndex).Take(len).ToList();
                //末尾不完整的字（按所用编码）留在解码器中不输出，否则出现乱码
                char[] chars = new char[encoding.GetMaxCharCount(stringByte.Count)];
                // For example, "中国" is 6 UTF-8 bytes. Len 4 keeps the 3 bytes of 中 and one byte of
                // 国, and the decoder returns only "中".
                str = new string(chars, 0, encoding.GetDecoder().GetChars(stringByte.ToArray(), 0, stringByte.Count, chars, 0, false));
            }

            return str;
        }
    }
    public static class StringExtension
    {
        public static bool IsEqual(this string str, string strB, bool ignoreCase = true, bool canNullOrEmpty = false)
        {
            // Null, empty or whitespace on either side compares unequal, even when both sides are
            // blank, unless canNullOrEmpty is set. By default "DESC" equals "desc".
            if (canNullOrEmpty && String.IsNullOrWhiteSpace(str) && String.IsNullOrWhiteSpace(strB))
                return true;
            if (String.IsNullOrWhiteSpace(str) || String.IsNullOrWhiteSpace(strB)) return false;

            return String.Compare(str, strB, ignoreCase) == 0;
        }

        /// <summary>
        /// Removes whole repeats of trimStr, so "ababc".TrimStart("ab") gives "c". Only calls that
        /// pass a string reach this method; a call with no argument binds to the built-in
        /// string.TrimStart.
        /// </summary>
        public static string TrimStart(this string str, string trimStr = " ")
        {
            if (String.IsNullOrEmpty(str) || String.IsNullOrEmpty(trimStr))
                return str;

            while (str.StartsWith(trimStr))
            {
                str = str.Substring(trimStr.Length, str.Length - trimStr.Length);
            }

            return str;
        }
        public static string TrimEnd(this string str, string trim = " ")
        {
            // The same rule applies at the end: "a--".TrimEnd("-") gives "a", while a call with no
            // argument uses the built-in method.
            if (String.IsNullOrEmpty(str) || String.IsNullOrEmpty(trim)) return str;
            while (str.EndsWith(trim))
            {
                str = str.Substring(0, str.Length - trim.Length);
            }

            return str;
        }

        public static string ToDefault(this object obj)
        {
            // Blank or whitespace-only values map to null instead of an empty string.
            if (String.IsNullOrWhiteSpace(obj?.ToString()))
            {
                return null;
            }


            return obj.ToString();
        }
        public static string ToNormalized(this string str)
        {
            // FormKC folds compatibility forms, so full-width "ＡＢ１" becomes "AB1".
            return str.Normalize(NormalizationForm.FormKC);
        }

        /// <summary>
        /// Decimal text such as "2.00" (as IntHelper.Get(decimal) hands on) gives its integer part.
        /// </summary>
        public static int GetInteger(this string str, int defaultValue = 0)
        {
            if (Int32.TryParse(str, out var value)) return value;
            // Fractional text is truncated, so "2.9" gives 2 and "-2.9" gives -2. "3000000000"
            // lies outside the int range and gives defaultValue. Both parses use the current
            // culture.
            return Decimal.TryParse(str, out var number) && number > Int32.MinValue - 1m && number < Int32.MaxValue + 1m ? (int)number : defaultValue;
        }

        public static decimal GetDecimal(this string str, decimal defaultValue = 0)
        {
            return Decimal.TryParse(str, out var value) ? value : defaultValue;
        }

        /// <summary>
        /// "a=1,b=2" with "," and "=" gives {a:1, b:2}; an item without the key separator is skipped.
        /// </summary>
        public static Dictionary<string, string> GetSpliterDictionary(this string str, string itemSeparator, string keySeparator)
        {
            var result = new Dictionary<string, string>();
            foreach (var item in str.Split(itemSeparator, StringSplitOptions.RemoveEmptyEntries))
            {
                var index = item.IndexOf(keySeparator, StringComparison.Ordinal);
                if (index >= 0)
                {
                    // Only the first key separator splits, so "Password=a=b" keeps "a=b". A
                    // repeated key keeps its last value, and keys stay case-sensitive, which is
                    // why Connection needs exact names.
                    result[item.Substring(0, index).Trim()] = item.Substring(index + keySeparator.Length).Trim();
                }
            }
            return result;
        }

        public static string Join(this IEnumerable<string> list, string separator)
        {
            return String.Join(separator, list);
        }

        public static List<KeyValuePair<string, string>> ToList(this NameValueCollection list)
        {
            // Takes each key once through list[key], which joins several values for one key with
            // commas.
            return list.AllKeys.Select(key => new KeyValuePair<string, string>(key, list[key])).ToList();
        }

        public static string[] Split(this string str, string separator, StringSplitOptions options = StringSplitOptions.None)
        {
            return str.Split(new[] { separator }, options);
        }

        /// <summary>
        /// Unihan_Readings 数据文件（bz2）路径，取配置 UnihanReadingsPath
        /// </summary>
        public static string UnihanReadingsPath { get; set; } = ConfigurationManager.AppSettings["UnihanReadingsPath"] ?? "/usr/share/unicode/Unihan_Readings.txt.bz2";

        /// <summary>
        /// Maps each code point to its readings, most common first; it stays null until the first
        /// ToPinYin call fills it.
        /// </summary>
        private static Dictionary<int, List<string>> readings;

        /// <summary>
        /// Each character's readings on a line of its own, comma-separated, most common first, lower
        /// case without tone marks: "中国" gives "zhong\r\nguo".
        /// A character without a reading stands for itself; "" when no character has a reading.
        /// </summary>
        public static string ToPinYin(this string str)
        {
            if (readings == null)
            {
                // If the file cannot be opened, the exception propagates and readings stays null,
                // so the next call tries again.
                readings = LoadReadings(UnihanReadingsPath);
            }

            var lines = new List<string>();
            var found = false;
            for (var i = 0; i < str.Length; i++)
            {
                // A surrogate pair is read as one code point and i skips its low half, so
                // characters beyond the Basic Multilingual Plane are looked up whole.
                var code = Char.ConvertToUtf32(str, i);
                if (Char.IsSurrogatePair(str, i)) i++;
                if (readings.TryGetValue(code, out var list))
                {
                    found = true;
                    lines.Add(String.Join(",", list));
                }
                else
                {
                    // A character with no reading is kept as its own line, so the lines stay
                    // aligned with the input characters.
                    lines.Add(Char.ConvertFromUtf32(code));
                }
            }
            return found ? String.Join("\r\n", lines) : String.Empty;
        }

        private static Dictionary<int, List<string>> LoadReadings(string path)
        {
            // kMandarin holds the most common reading, kHanyuPinlu the others by frequency,
            // kHanyuPinyin the rest.
            var fields = new[] { "kMandarin", "kHanyuPinlu", "kHanyuPinyin" };
            // Sort keys are rank × 1000 plus the count so far. This puts kMandarin values first,
            // then kHanyuPinlu, then kHanyuPinyin, each in file order, whatever order the lines
            // arrive in.
            var ranked = new Dictionary<int, SortedList<int, string>>();
            using (var stream = new ICSharpCode.SharpZipLib.BZip2.BZip2InputStream(File.OpenRead(path)))
            using (var reader = new StreamReader(stream, Encoding.UTF8))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var parts = line.Split('\t');
                    // Only data lines with three tab-separated fields, naming one of the three
                    // fields, pass; comment lines and other fields are skipped.
                    var rank = parts.Length == 3 ? Array.IndexOf(fields, parts[1]) : -1;
                    if (rank < 0) continue;

                    // "U+4E2D" loses its "U+" and is parsed as hex.
                    var code = Convert.ToInt32(parts[0].Substring(2), 16);
                    if (!ranked.TryGetValue(code, out var sorted)) ranked[code] = sorted = new SortedList<int, string>();
                    // Values are space-separated. The part after ':' (as in
                    // "10019.020:zhōng,zhòng") is split on commas, and a count in parentheses (as
                    // in "zhōng(2947)") is cut off.
                    var values = parts[2].Split(' ').Select(v => v.Contains(":") ? v.Substring(v.IndexOf(':') + 1) : v)
                        .SelectMany(v => v.Split(',')).Select(v => v.Contains("(") ? v.Substring(0, v.IndexOf('(')) : v);
                    foreach (var value in values)
                    {
                        sorted.Add(rank * 1000 + sorted.Count, value);
                    }
                }
            }

            // Tones are stripped after ordering, so zhōng and zhòng both become zhong, and
            // Distinct leaves a single entry.
            return ranked.ToDictionary(m => m.Key, m => m.Value.Values.Select(RemoveTone).Where(v => v.Length > 0).Distinct().ToList());
        }

        private static string RemoveTone(string reading)
        {
            // The diaeresis of ü is no tone mark: nǚ gives nü, kept apart from nu.
            var chars = reading.Normalize(NormalizationForm.FormD).Where(c => c == '\u0308' || CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark);
            // "zhōng" decomposes to "zho", a combining macron and "ng". The macron is dropped, and
            // the rest is recomposed and lower-cased to "zhong".
            return new string(chars.ToArray()).Normalize(NormalizationForm.FormC).ToLowerInvariant();
        }
    }
}
