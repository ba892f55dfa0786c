/*
 * Checks the conversion helpers: each Get returns the parsed value, or the given fallback on null
 * or bad input. Enum helpers read Description attributes, and string helpers compare, trim, cut by
 * byte count and produce pinyin readings. A nested enum and a plain class serve as fixtures for
 * the enum and reflection-based property helpers.
 */
using Common.Feature;
using Common.TypeHelper;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Text;
using Xunit;

namespace Common.Tests
{
    public class TypeHelperTests
    {
        /// <summary>
        /// Only Red has a Description, so Blue maps to an empty string. The dictionary built below
        /// has no entry for None.
        /// </summary>
        public enum Color
        {
            None = 0,
            [Description("红")] Red = 1,
            Blue = 2
        }

        public class Item
        {
            public string Name { get; set; }
            public int Age { get; set; }
        }

        [Fact]
        public void TypeHelpersConvertAndFallBack()
        {
            Assert.Equal("d", StringHelper.Get((object)null, "d"));
            // 0m with format 0.00 gives "0", not "0.00", while 1.5m is formatted in full.
            Assert.Equal("0", StringHelper.Get(0m, "0.00"));
            Assert.Equal("1.50", StringHelper.Get(1.5m, "0.00"));
            Assert.Equal("a=1&b=2", StringHelper.Get(new NameValueCollection { { "a", "1" }, { "b", "2" } }));
            // A byte is read first, yet StringHelper.Get still returns the whole text, so it reads
            // from the start of the stream.
            var stream = StreamHelper.Get("中文");
            stream.ReadByte();
            Assert.Equal("中文", StringHelper.Get(stream));

            Assert.Equal(7, IntHelper.Get("x", 7));
            Assert.Equal(2, IntHelper.Get(2.00m));
            Assert.Equal(1.5m, DecimalHelper.Get((object)"1.5"));
            Assert.Equal(3m, DecimalHelper.Get("", 3m));
            // 2.345 rounds up to 2.35. Banker's rounding would give 2.34.
            Assert.Equal(2.35m, 2.345m.ToFixed());

            var guid = Guid.NewGuid();
            Assert.Equal(guid, GuidHelper.Get("bad", guid));
            Assert.Null(GuidHelper.GetAndNull("bad"));
            // A Guid parsed from its string, then formatted D and upper-cased through the third
            // argument, matches the original.
            Assert.Equal(guid.ToString("D").ToUpper(), StringHelper.Get(GuidHelper.Get((object)guid.ToString()), "D", true));

            // A padded upper-case string counts as true, yet the same word passed as object gives
            // false.
            Assert.True(BoolHelper.Get(" TRUE "));
            Assert.True(BoolHelper.Get(2, true));
            Assert.False(BoolHelper.Get((object)"true"));

            Assert.Equal(Color.Red, EnumHelper.Get<Color>(1));
            Assert.Equal("红", Color.Red.GetDescript());
            Assert.Equal("Blue", ((Enum)Color.Blue).GetText());
            Assert.Equal(new Dictionary<int, string> { { 1, "红" }, { 2, "" } }, EnumHelper.GetToDictionary<Color>(true));

            var item = new Item();
            // A missing property gives false instead of throwing.
            Assert.True(Common.Feature.TypeHelper.SetPropertyValue("Name", "a", item));
            Assert.False(Common.Feature.TypeHelper.SetPropertyValue("Missing", "a", item));
            Assert.Equal("a", Common.Feature.TypeHelper.GetPropertyValue("Name", item));
        }

        [Fact]
        public void EnumHelperRejectsUndefinedValues()
        {
            // Undefined values throw ArgumentException or a subclass, and so does the lower-case
            // name red.
            Assert.ThrowsAny<ArgumentException>(() => EnumHelper.Get<Color>(9));
            Assert.ThrowsAny<ArgumentException>(() => EnumHelper.Get<Color>("red"));
        }

        [Fact]
        public void StringExtensionRules()
        {
            // Comparison ignores case, and empty versus blank match only when canNullOrEmpty is
            // set.
            Assert.True("Abc".IsEqual("aBC"));
            Assert.False("".IsEqual(" "));
            Assert.True("".IsEqual(" ", canNullOrEmpty: true));
            // Every leading repetition is removed: "ababc" loses "ab" twice, leaving "c".
            Assert.Equal("c", "ababc".TrimStart("ab"));
            Assert.Equal("a", "a--".TrimEnd("-"));
            // Whitespace-only text becomes null, and full-width letters and digits turn into their
            // ASCII forms.
            Assert.Null(" ".ToDefault());
            Assert.Equal("AB1", "ＡＢ１".ToNormalized());
        }

        [Fact]
        public void CutByteStringCountsBytesAndKeepsWholeCharacters()
        {
            // Default counting takes three bytes per Chinese character, as in UTF-8, so 4 bytes
            // fit only one character, and 6 bytes fit "汉字" exactly.
            Assert.Equal("中", StringHelper.CutByteString("中文", 4));
            Assert.Equal("ab", StringHelper.CutByteString("abc", 2));
            // When the byte limit exceeds the text, the whole string comes back.
            Assert.Equal("abc", StringHelper.CutByteString("abc", 5, Encoding.ASCII));
            Assert.Equal("汉字", StringHelper.CutByteString("汉字ab", 6));
            // The start index 1 skips "a" before counting six bytes.
            Assert.Equal("汉字", StringHelper.CutByteString("a汉字b", 1, 6));
            // In GB2312, "a" is one byte and each character is two, so 3 bytes give "a汉".
            Assert.Equal("a汉", StringHelper.CutByteString("a汉字", 3, Encoding.GetEncoding("GB2312")));
        }

        [Fact]
        public void GetSortJoinsPairsOrOrdersById()
        {
            // A null dictionary falls back to sorting by Id descending.
            Assert.Equal("Id desc", StringHelper.GetSort(null));
            Assert.Equal("Name asc,Age desc", StringHelper.GetSort(new Dictionary<string, string> { { "Name", "asc" }, { "Age", "desc" } }));
        }

        [Fact]
        public void GetSpellGivesReadingsAndInitials()
        {
            // Readings are joined with commas, while the initials form is joined without
            // separators.
            Assert.Equal("zhong,guo", StringHelper.GetSpell("中国"));
            Assert.Equal("zg", StringHelper.GetSpell("中国", true));
        }

        [Fact]
        public void GetSpellKeepsTextWithoutReadingAndUmlaut()
        {
            // Text without a reading is kept but trimmed, "女" yields ü, and blank input gives an
            // empty string.
            Assert.Equal("abc", StringHelper.GetSpell(" abc "));
            Assert.Equal("zhong,a", StringHelper.GetSpell("中a"));
            Assert.Equal("nü", StringHelper.GetSpell("女"));
            Assert.Equal("", StringHelper.GetSpell(" "));
        }
    }
}
