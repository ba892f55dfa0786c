/*
 * Checks the stack value classes from ILEmit. Each class wraps one number or a string, hands it
 * back boxed in its own type, and converts it to every primitive type the way a C# cast would;
 * Conv_ovf converts with range checks. AssertCasts derives every expected value from the same
 * input, so one helper covers ints, longs, shorts, doubles and floats.
 */
using System;
using ILEmit;
using Xunit;

namespace Common.Tests
{
    public class ILEmitTests
    {
        /// <summary>
        /// Value() is the held value in its own type, and each conversion equals the C# cast of it.
        /// </summary>
        private static void AssertCasts(BoxedValue v, dynamic x)
        {
            // x is dynamic, so each cast below is bound at run time to x's actual type and gives
            // the unchecked C# result; for example, 0x1_0000_0102L gives 258 as int and 2 as byte.
            // (object)x keeps x's type, so Value must return a short for a short, not an int.
            Assert.Equal((object)x, v.Value());
            Assert.Equal(x != 0, v.ToBoolean());
            Assert.Equal((char)x, v.ToChar());
            Assert.Equal((sbyte)x, v.ToSByte());
            Assert.Equal((byte)x, v.ToByte());
            Assert.Equal((short)x, v.ToInt16());
            Assert.Equal((ushort)x, v.ToUInt16());
            Assert.Equal((int)x, v.ToInt32());
            Assert.Equal((uint)x, v.ToUInt32());
            Assert.Equal((long)x, v.ToInt64());
            Assert.Equal((ulong)x, v.ToUInt64());
            Assert.Equal((float)x, v.ToSingle());
            Assert.Equal((double)x, v.ToDouble());
            Assert.Equal(x.ToString(), v.ToString());
            // ToStack widens to the evaluation-stack type, and its Int64 form must match the long
            // cast.
            Assert.Equal((long)x, v.ToStack().ToInt64());
        }

        [Fact]
        public void EveryValueClassGivesItsValueAndTheCastOfIt()
        {
            AssertCasts(new IntStackValue(-2), -2);
            AssertCasts(new LongStackValue(0x1_0000_0102L), 0x1_0000_0102L);
            AssertCasts(new ShortStackValue(-3), (short)-3);
            AssertCasts(new DoubleStackValue(65.9), 65.9);
            AssertCasts(new FloatStackValue(66.5f), 66.5f);
            var text = new StringStackValue("42");
            // A string value holds text, yet it still parses to numbers when converted.
            Assert.Equal(("42", 42, 42.0), (text.Value(), text.ToInt32(), text.ToDouble()));
            // A short widens to an int on the stack.
            Assert.IsType<IntStackValue>(new ShortStackValue(-3).ToStack());
        }

        [Fact]
        public void ConvOvfChecksTheRange()
        {
            var big = new DoubleStackValue(300.5);
            // 300.5 lies outside byte's range of 0 to 255.
            Assert.Throws<OverflowException>(() => big.Conv_ovf(typeof(byte), false));
            // The value is truncated toward zero before the check, so 255.9 becomes 255 and is
            // still in range.
            Assert.Equal((byte)255, new DoubleStackValue(255.9).Conv_ovf(typeof(byte), false));
            Assert.Throws<OverflowException>(() => new DoubleStackValue(double.NaN).Conv_ovf(typeof(int), false));
            // With the second argument true, -1.0 still cannot become an sbyte.
            Assert.Throws<OverflowException>(() => new DoubleStackValue(-1).Conv_ovf(typeof(sbyte), true));
            // float is not accepted as a target, which is reported as an argument error rather
            // than an overflow.
            Assert.Throws<ArgumentException>(() => big.Conv_ovf(typeof(float), false));
            Assert.Throws<OverflowException>(() => new FloatStackValue(1e10f).Conv_ovf(typeof(int), false));
            var minusOne = new IntStackValue(-1);
            // Read as unsigned, -1 is the bit pattern 0xFFFFFFFF and fits a uint; read as signed,
            // it is below uint's range and throws.
            Assert.Equal(uint.MaxValue, minusOne.Conv_ovf(typeof(uint), true));
            Assert.Throws<OverflowException>(() => minusOne.Conv_ovf(typeof(uint), false));
            Assert.Equal((short)-1, new ShortStackValue(-1).Conv_ovf(typeof(short), false));
        }
    }
}
