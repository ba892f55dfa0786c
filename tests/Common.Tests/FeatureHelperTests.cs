/*
 * Checks helper classes through their public calls: JSON date format, enum descriptions, input
 * patterns, regex group expansion, dynamic ordering, expression parameters and random values, each
 * test building its own data.
 */
using Common.Feature;
using Common.TypeHelper;
using Common.UIFrame.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using Xunit;

namespace Common.Tests
{
    public class FeatureHelperTests
    {
        /// <summary>
        /// Low carries a Description and High has none, so tests see both the text and the
        /// fallback.
        /// </summary>
        public enum Level
        {
            [Description("低")] Low = 1,
            High = 2
        }

        public class Row
        {
            public string Name { get; set; }
            public int Age { get; set; }
            public DateTime At { get; set; }
        }

        [Fact]
        public void JsonHelperWritesAndReadsDatesInItsFormat()
        {
            var at = new DateTime(2020, 1, 2, 3, 4, 5);
            var json = JsonHelper.Serialize(new Row { Name = "a", At = at });
            // Dates are written as yyyy-MM-dd HH:mm:ss, without T or offset, and read back
            // unchanged.
            Assert.Contains("\"At\":\"2020-01-02 03:04:05\"", json);
            Assert.Equal(at, json.Deserialize<Row>().At);

            var settings = new Newtonsoft.Json.JsonSerializerSettings();
            JsonHelper.Configuration(settings);
            Assert.Contains("2020-01-02 03:04:05", JsonHelper.Serialize(at, settings));
        }

        [Fact]
        public void EnumExtensionsDescribeAndList()
        {
            Assert.Equal("低", Level.Low.GetDescription());
            Assert.Equal("High", Level.High.GetDescription());
            // Through Enum, a member without Description gives an empty string unless true asks
            // for its name; the undefined value 3 gives its number.
            Assert.Equal("", ((Enum)Level.High).GetDescription());
            Assert.Equal("High", ((Enum)Level.High).GetDescription(true));
            Assert.Equal("3", ((Enum)(Level)3).GetDescription(true));
            Assert.Equal(Level.Low, EnumExtensions.GetEnumName<Level>("低"));
            // An unknown description returns the default value instead of throwing.
            Assert.Equal(default(Level), EnumExtensions.GetEnumName<Level>("无"));
            var list = typeof(Level).ToArrayList().Cast<EnumValueDescription>().ToList();
            // Members are listed in order; High's missing description shows as empty.
            Assert.Equal(new[] { "低:1", ":2" }, list.Select(m => m.Description + ":" + m.Value));
        }

        [Fact]
        public void VerifyExtenstionPatterns()
        {
            Assert.True("user_1".IsUserName());
            Assert.False("us".IsUserName());
            Assert.True("abc123".IsPassword());
            // All-digit and all-symbol strings fail; letters mixed with digits pass.
            Assert.False("123456".IsPassword());
            Assert.False("((((((".IsPassword());
            Assert.True("13812345678".IsMobile());
            // Eleven digits starting with 1 pass; a leading 2 or a comma fails.
            Assert.False("23812345678".IsMobile());
            Assert.False("14,12345678".IsMobile());
            Assert.True("a.b@example.com".IsEmail());
            Assert.False("a@b".IsEmail());
            Assert.True(new string('a', 32).IsMD5());
            // Braces around a GUID are accepted, but an unmatched brace or non-hex letters are
            // not.
            Assert.True(("{" + Guid.NewGuid() + "}").IsGUID());
            Assert.False(("{" + Guid.NewGuid()).IsGUID());
            Assert.False("ZZZZZZZZ-ZZZZ-ZZZZ-ZZZZ-ZZZZZZZZZZZZ".IsGUID());
        }

        [Fact]
        public void RegularHelperExpandsGroups()
        {
            // Each (a|b) group multiplies the results: two groups of two give four strings, with
            // the first group varying slowest.
            Assert.Equal(new[] { "13x", "14x", "23x", "24x" }, RegularHelper.str2lst("(1|2)(3|4)x"));
            Assert.Equal(new[] { "abc" }, RegularHelper.str2lst("abc"));
            Assert.Equal(new[] { 15, 25 }, RegularHelper.str2intlst("(1|2)5"));
            // Each expansion is parsed as an int, so a5 throws.
            Assert.Throws<FormatException>(() => RegularHelper.str2intlst("(1|a)5"));
        }

        [Fact]
        public void QueryableOrderSortsByEachFieldInTurn()
        {
            var rows = new[] { new Row { Name = "b", Age = 2 }, new Row { Name = "a", Age = 1 }, new Row { Name = "a", Age = 3 } }.AsQueryable();
            var sort = StringHelper.GetSort(new Dictionary<string, string> { { "Name", "asc" }, { "Age", "desc" } });
            // Name ascending, then Age descending: the two a rows come with age 3 first.
            Assert.Equal(new[] { "a3", "a1", "b2" }, rows.Order(sort).Select(m => m.Name + m.Age));
            // Field names and directions match regardless of case.
            Assert.Equal(new[] { "b", "a", "a" }, rows.Order("name", "DESC").Select(m => m.Name));
            Assert.Equal(new[] { "a1", "b2", "a3" }, rows.Order("Age").Select(m => m.Name + m.Age));
            Assert.Throws<Exception>(() => rows.Order("Missing asc"));
        }

        [Fact]
        public void ExpressHelperParametersMakeLambdas()
        {
            var one = ExpressHelper.Create<Row>();
            var older = Expression.Lambda<Func<Row, bool>>(Expression.GreaterThan(Expression.Property(one.P, "Age"), Expression.Constant(1)), one.Body).Compile();
            Assert.True(older(new Row { Age = 2 }));

            var two = ExpressHelper.Create<Row, Row>();
            var same = Expression.Lambda<Func<Row, Row, bool>>(Expression.Equal(Expression.Property(two.P, "Name"), Expression.Property(two.P2, "Name")), two.Body).Compile();
            Assert.True(same(new Row { Name = "a" }, new Row { Name = "a" }));
            // Create's list Body holds the lambda parameters, named p, p2, p3 and p4.
            Assert.Equal(new[] { "p", "p2", "p3", "p4" }, ExpressHelper.Create<Row, Row, Row, Row>().Body.Select(m => m.Name));
            Assert.Equal(3, ExpressHelper.Create<Row, Row, Row>().Body.Count);
        }

        [Fact]
        public void RandomHelperGivesDigitsAndDistinctValues()
        {
            Assert.Matches("^[0-9]{6}$", RandomHelper.Get(6));
            Assert.Matches("^[xy]{4}$", RandomHelper.Get(4, new[] { 'x', 'y' }));
            // Nine distinct values from 1 to 10 can only be 1 to 9, so the upper bound is
            // exclusive and none repeat.
            Assert.Equal(Enumerable.Range(1, 9), RandomHelper.Get(1, 10, 9).OrderBy(m => m));
            // The range 7 to 8 holds only 7, whatever the seed.
            Assert.Equal(7, RandomHelper.Get(7, 8, new Random(1)));
        }
    }
}
