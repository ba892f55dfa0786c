/*
 * Holds an int on the evaluation stack. Widening to long keeps the sign, while unsigned
 * conversions reinterpret the bits.
 */
using System;

namespace ILEmit
{
    public sealed class IntStackValue : StackValue
    {
        private int value;

        public IntStackValue(int value)
        {
            this.value = value;
        }

        public override TypeCode CalcTypeCode()
        {
            return TypeCode.Int32;
        }

        public override short ToInt16()
        {
            return (short)this.value;
        }

        public override long ToInt64()
        {
            return this.value;
        }

        public override uint ToUInt32()
        {
            // -1 becomes 4294967295.
            return (uint)this.value;
        }

        public override float ToSingle()
        {
            return this.value;
        }

        public override UIntPtr ToUIntPtr()
        {
            // The conversion goes through uint, so -1 gives a pointer of 0xFFFFFFFF rather than a
            // sign-extended 64-bit value.
            return new UIntPtr((uint)this.value);
        }
    }
}
