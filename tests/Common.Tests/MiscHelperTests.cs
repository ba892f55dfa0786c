/*
 * Checks several small helpers: SOAP-style XML conversion of key/value pairs, a countdown timer,
 * TakeLast, URL encoding, connection-string parsing, CodeException's constructors and text-based
 * GUIDs. The tests are independent and use only in-memory values, except the countdown, which
 * waits on real time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Common.CodeException;
using Common.Feature;
using Common.Model;
using Common.UIFrame.Utils;
using Xunit;

namespace Common.Tests
{
    public class MiscHelperTests
    {
        [Fact]
        public void SoapToXmlThenFromXmlGivesThePairs()
        {
            // The note holds &, < and >, which must be escaped in XML and come back unchanged.
            var pairs = new SortedDictionary<string, object> { { "status", 1 }, { "orderId", "A7" }, { "note", "a&b<c>" } };
            var back = SOAPHelper.FromXml(SOAPHelper.ToXml(pairs));
            // The pairs come back in key order, and the int 1 formats back as 1.
            Assert.Equal(new[] { "note=a&b<c>", "orderId=A7", "status=1" }, back.Select(p => $"{p.Key}={p.Value}"));
        }

        [Fact]
        public void SoapRejectsEmptyInput()
        {
            // An empty dictionary is refused with a plain Exception carrying exactly this message.
            Assert.Equal("not filed", Assert.Throws<Exception>(() => SOAPHelper.ToXml(new SortedDictionary<string, object>())).Message);
            Assert.Throws<Exception>(() => SOAPHelper.FromXml(" "));
        }

        [Fact]
        public void CountdownCallsBackWithSecondsLeft()
        {
            var seen = new List<double>();
            // The callback's argument is scaled by 1000 and rounded, so small timing drift does
            // not change the recorded value; six calls are expected, counting down from 6.
            ThreadHelper.Countdown(s => { lock (seen) seen.Add(Math.Round(s * 1000)); }, 6, 1);
            // Polls for the six calls for up to 200 × 10 ms, then waits 50 ms more so that any
            // extra call would show up in the list.
            for (int i = 0; i < 200 && seen.Count < 6; i++) Thread.Sleep(10);
            Thread.Sleep(50);
            lock (seen) Assert.Equal(new double[] { 6, 5, 4, 3, 2, 1 }, seen);
        }

        [Fact]
        public void TakeLastKeepsTheTail()
        {
            var five = new[] { 1, 2, 3, 4, 5 };
            Assert.Equal(new[] { 4, 5 }, five.TakeLast(2));
            // A count larger than the length gives all elements, and zero gives none.
            Assert.Equal(five, five.TakeLast(9));
            Assert.Empty(five.TakeLast(0));
        }

        [Fact]
        public void UrlEncodeDecodeRoundTripsChineseText()
        {
            const string text = "中文 路径/a?b=1";
            string encoded = UrlHelper.Encode(text);
            // Non-ASCII characters are encoded in the %uXXXX form with lowercase hex; 中 is U+4E2D.
            Assert.Contains("%u4e2d", encoded);
            Assert.Equal(text, UrlHelper.Decode(encoded));
        }

        [Fact]
        public void ConnectionParsesItsString()
        {
            // The string is split on commas into key=value pairs; the password p=w shows that only
            // the first '=' in a pair separates key from value.
            var c = new Connection("Server=db1,Database=app,Port=3306,User Id=sa,Password=p=w,ExpiresSecond=60,Connection Timeout=15");
            Assert.Equal(("db1", "app", 3306, "sa", "p=w", 60, 15), (c.Address, c.Database, c.Port, c.User, c.Password, c.Expires, c.Timeout));
            // Port x falls back to 0, while the empty ExpiresSecond and the non-numeric timeout
            // each fall back to 3000.
            var fallback = new Connection("Server=s,Database=d,Port=x,User Id=u,Password=,ExpiresSecond=,Connection Timeout=t");
            Assert.Equal((0, 3000, 3000), (fallback.Port, fallback.Expires, fallback.Timeout));
            // Leaving out the remaining keys throws instead of falling back to defaults.
            Assert.Throws<KeyNotFoundException>(() => new Connection("Server=s,Database=d"));
        }

        /// <summary>
        /// The minimal IResult needed to build a CodeException from a result's code.
        /// </summary>
        private class Result : IResult
        {
            public EnumCode Code { get; set; }
        }

        [Fact]
        public void CodeExceptionCarriesItsCode()
        {
            Assert.Equal(EnumCode.Fail, new CodeException.CodeException(EnumCode.Fail).Code);
            var withMessage = new CodeException.CodeException(EnumCode.Error, "m");
            Assert.Equal((EnumCode.Error, "m"), (withMessage.Code, withMessage.Message));
            var inner = new InvalidOperationException("boom");
            var wrapped = new CodeException.CodeException(EnumCode.Fail, inner);
            // Wrapping an exception takes over its message and keeps it as InnerException.
            Assert.Equal((EnumCode.Fail, "boom"), (wrapped.Code, wrapped.Message));
            Assert.Same(inner, wrapped.InnerException);
            ICodeException fromResult = new CodeException.CodeException(new Result { Code = EnumCode.Error });
            Assert.Equal(EnumCode.Error, fromResult.Code);
            // A CodeException built from text alone has the Success code.
            Assert.Equal(EnumCode.Success, new CodeException.CodeException("only text").Code);
        }

        [Fact]
        public void GuidhelperGivesTheSameGuidForTheSameText()
        {
            // The GUID is derived from the text, so the same text gives the same GUID and
            // different text gives a different one.
            Assert.Equal(Guidhelper.Get("车型"), Guidhelper.Get("车型"));
            Assert.NotEqual(Guidhelper.Get("车型"), Guidhelper.Get("车系"));
            Assert.Equal(Guidhelper.Get("a").ToString(), Guidhelper.GetId("a"));
            var fallback = Guid.NewGuid();
            // Null text gives the fallback that was passed, or Guid.Empty when none is given.
            Assert.Equal(fallback, Guidhelper.Get(null, fallback));
            Assert.Equal(Guid.Empty, Guidhelper.Get(null));
        }
    }
}
