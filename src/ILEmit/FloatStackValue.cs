/*
 * Holds a float on the evaluation stack. Its conversions are plain unchecked casts that truncate
 * toward zero, and Value boxes the float unchanged.
 */
using System;

namespace ILEmit
{
    public sealed class FloatStackValue : StackValue
    {
        private float value;

        public FloatStackValue(float value)
        {
            this.value = value;
        }

        public override object Value()
        {
            return this.value;
        }

        public override bool ToBoolean()
        {
            // Any nonzero value gives true, while 0.0 and -0.0 give false.
            return Convert.ToBoolean(this.value);
        }

        public override sbyte ToSByte()
        {
            return (sbyte)this.value;
        }

        public override int ToInt32()
        {
            return (int)this.value;
        }

        public override long ToInt64()
        {
            return (long)this.value;
        }

        public override byte ToByte()
        {
            return (byte)this.value;
        }

        public override float ToSingle()
        {
            return this.value;
        }

        public override IntPtr ToIntPtr()
        {
            // The int path is taken when pointers are 4 bytes, so there the value is truncated to
            // int width.
            if (IntPtr.Size == 4)
            {
                return new IntPtr((int)this.value);
            }
            return new IntPtr((long)this.value);
        }
    }
}
