/*
 * Holds a double on the evaluation stack and converts it on request. The ToX methods use unchecked
 * casts that truncate toward zero, so 3.7 becomes 3 and -3.7 becomes -3. Conv_ovf uses checked
 * casts instead, and throws OverflowException when the value is NaN or out of range for the
 * target.
 */
using System;

namespace ILEmit
{
    public sealed class DoubleStackValue : StackValue
    {
        private double value;

        public DoubleStackValue(double value)
        {
            this.value = value;
        }

        public override TypeCode CalcTypeCode()
        {
            return TypeCode.Double;
        }

        public override long ToInt64()
        {
            return (long)this.value;
        }

        public override char ToChar()
        {
            // The cast goes through ushort, so the result is the truncated value taken as a UTF-16
            // code unit: 65.9 gives 65.
            return (char)(ushort)this.value;
        }

        public override byte ToByte()
        {
            return (byte)this.value;
        }

        public override ulong ToUInt64()
        {
            return (ulong)this.value;
        }

        public override double ToDouble()
        {
            return this.value;
        }

        public override IntPtr ToIntPtr()
        {
            // With 4-byte pointers the value is truncated through int, and otherwise through long.
            return new IntPtr(IntPtr.Size == 4 ? (int)this.value : (long)this.value);
        }

        public override object Conv_ovf(Type type, bool un)
        {
            if (type == typeof(IntPtr))
            {
                return new IntPtr(checked((long)this.value));
            }
            if (type == typeof(UIntPtr))
            {
                return new UIntPtr(checked((ulong)this.value));
            }

            // Only SByte and Int16 consult un. For them the value must first fit in uint, so -1.0
            // throws, and 200.0 passes that step but then fails the sbyte range. Any unlisted
            // target throws ArgumentException.
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.SByte:
                    return un ? checked((sbyte)(uint)this.value) : checked((sbyte)this.value);
                case TypeCode.Byte:
                    return checked((byte)this.value);
                case TypeCode.Int16:
                    return un ? checked((short)(uint)this.value) : checked((short)this.value);
                case TypeCode.UInt16:
                    return checked((ushort)this.value);
                case TypeCode.Int32:
                    return checked((int)this.value);
                case TypeCode.UInt32:
                    return checked((uint)this.value);
                case TypeCode.Int64:
                    return checked((long)this.value);
                case TypeCode.UInt64:
                    return checked((ulong)this.value);
                case TypeCode.Double:
                    return this.value;
                default:
                    throw new ArgumentException();
            }
        }
    }
}
