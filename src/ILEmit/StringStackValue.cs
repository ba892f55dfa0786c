/*
 * Holds a string reference on the evaluation stack and reports TypeCode.String.
 */
using System;

namespace ILEmit
{
    public sealed class StringStackValue : StackValue
    {
        private string value;

        public StringStackValue(string value)
        {
            this.value = value;
        }

        public override TypeCode CalcTypeCode()
        {
            return TypeCode.String;
        }

        public override void SetValue(object value)
        {
            // Null stays null, because Convert.ToString would turn a null object into an empty
            // string.
            this.value = value == null ? null : Convert.ToString(value);
        }

        /// <summary>
        /// Returns the stored string itself, which can be null.
        /// </summary>
        public override string ToString()
        {
            return this.value;
        }
    }
}
