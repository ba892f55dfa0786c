/*
 * Holds a short as a boxed value. ToStack widens it to an IntStackValue, because the evaluation
 * stack has no 16-bit slot.
 */
using System;

namespace ILEmit
{
    public sealed class ShortStackValue : BoxedValue
    {
        private short value;

        public ShortStackValue(short value)
        {
            this.value = value;
        }

        public override object Value()
        {
            return this.value;
        }

        public override void SetValue(object value)
        {
            // Convert.ToInt16 throws OverflowException when the input does not fit in a short.
            this.value = Convert.ToInt16(value);
        }

        public override StackValue ToStack()
        {
            return new IntStackValue(ToInt32());
        }

        public override sbyte ToSByte()
        {
            return (sbyte)this.value;
        }

        public override byte ToByte()
        {
            // Keeps the low byte, so -1 becomes 255.
            return (byte)this.value;
        }
    }
}
