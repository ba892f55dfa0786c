/*
 * Holds a long on the evaluation stack. Narrowing conversions keep only the low bits, and Clone
 * returns a new instance with the same value.
 */
using System;

namespace ILEmit
{
    public sealed class LongStackValue : StackValue
    {
        private long value;

        public LongStackValue(long value)
        {
            this.value = value;
        }

        public override TypeCode CalcTypeCode()
        {
            return TypeCode.Int64;
        }

        public override BoxedValue Clone()
        {
            return new LongStackValue(this.value);
        }

        public override bool ToBoolean()
        {
            // The unsigned cast makes every nonzero value true, negatives included.
            return (ulong)this.value > 0UL;
        }

        public override char ToChar()
        {
            return (char)(ushort)this.value;
        }

        public override sbyte ToSByte()
        {
            return (sbyte)this.value;
        }

        public override short ToInt16()
        {
            // Keeps the low 16 bits, so 65537 becomes 1.
            return (short)this.value;
        }

        public override long ToInt64()
        {
            return this.value;
        }

        public override ushort ToUInt16()
        {
            return (ushort)this.value;
        }

        public override uint ToUInt32()
        {
            return (uint)this.value;
        }

        public override ulong ToUInt64()
        {
            return (ulong)this.value;
        }

        public override float ToSingle()
        {
            // Large values round to the nearest float, so 16777217 becomes 16777216.
            return this.value;
        }
    }
}
