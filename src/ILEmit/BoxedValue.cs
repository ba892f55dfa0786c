using System;

namespace ILEmit
{
    /// <summary>
    /// A holder of one value. A value class overrides Value() or CalcTypeCode() (at least one of them);
    /// every conversion it does not override reaches its value through the members it does: Single and
    /// Double through ToDouble(), so fractions truncate as the C# cast does; String through Convert on
    /// Value(); every other type through ToInt64(), so narrowing keeps the low bits.
    /// </summary>
    public abstract class BoxedValue
    {
        /// <summary>
        /// The held value, boxed in its own type (the one CalcTypeCode() names).
        /// </summary>
        public virtual object Value()
        {
            switch (this.CalcTypeCode())
            {
                case TypeCode.Boolean:
                    return this.ToBoolean();
                case TypeCode.Char:
                    return this.ToChar();
                case TypeCode.SByte:
                    return this.ToSByte();
                case TypeCode.Byte:
                    return this.ToByte();
                case TypeCode.Int16:
                    return this.ToInt16();
                case TypeCode.UInt16:
                    return this.ToUInt16();
                case TypeCode.Int32:
                    return this.ToInt32();
                case TypeCode.UInt32:
                    return this.ToUInt32();
                case TypeCode.Int64:
                    return this.ToInt64();
                case TypeCode.UInt64:
                    return this.ToUInt64();
                case TypeCode.Single:
                    return this.ToSingle();
                case TypeCode.Double:
                    return this.ToDouble();
                case TypeCode.String:
                    return this.ToString();
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// The type code of the held value; by default read from Value().
        /// </summary>
        public virtual TypeCode CalcTypeCode()
        {
            object value = this.Value();
            return value == null ? TypeCode.Empty : Type.GetTypeCode(value.GetType());
        }

        /// <summary>
        /// Only a holder that overrides this can be assigned; the others are replaced, not changed.
        /// </summary>
        public virtual void SetValue(object value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The holder that goes onto the evaluation stack for this value.
        /// </summary>
        public abstract StackValue ToStack();

        /// <summary>
        /// A separate holder with the same value.
        /// </summary>
        public virtual BoxedValue Clone()
        {
            return (BoxedValue)this.MemberwiseClone();
        }

        public virtual bool ToBoolean()
        {
            switch (this.Route())
            {
                case TypeCode.Double:
                    return this.ToDouble() != 0;
                case TypeCode.String:
                    return Convert.ToBoolean(this.Value());
                default:
                    return this.ToInt64() != 0;
            }
        }

        public virtual char ToChar()
        {
            switch (this.Route())
            {
                case TypeCode.Double:
                    return (char)(ushort)this.ToDouble();
                case TypeCode.String:
                    return Convert.ToChar(this.Value());
                default:
                    return (char)this.ToInt64();
            }
        }

        public virtual sbyte ToSByte()
        {
            switch (this.Route())
            {
                case TypeCode.Double:
                    return (sbyte)this.ToDouble();
                case TypeCode.String:
                    return Convert.ToSByte(this.Value());
                default:
                    return (sbyte)this.ToInt64();
            }
        }

        public virtual byte ToByte()
        {
            switch (this.Route())
            {
                case TypeCode.Double:
                    return (byte)this.ToDouble();
                case TypeCode.String:
                    return Convert.ToByte(this.Value());
                default:
                    return (byte)this.ToInt64();
            }
        }

        public virtual short ToInt16()
        {
            switch (this.Route())
            {
                case TypeCode.Double:
                    return (short)this.ToDouble();
                case TypeCode.String:
                    return Convert.ToInt16(this.Value());
                default:
                    return (short)this.ToInt64();
            }
        }

        public virtual ushort ToUInt16()
        {
            switch (this.Route())
            {
                case TypeCode.Double:
                    return (ushort)this.ToDouble();
                case TypeCode.String:
                    return Convert.ToUInt16(this.Value());
                default:
                    return (ushort)this.ToInt64();
            }
        }

        public virtual int ToInt32()
        {
            switch (this.Route())
            {
                case TypeCode.Double:
                    return (int)this.ToDouble();
                case TypeCode.String:
                    return Convert.ToInt32(this.Value());
                default:
                    return (int)this.ToInt64();
            }
        }

        public virtual uint ToUInt32()
        {
            switch (this.Route())
            {
                case TypeCode.Double:
                    return (uint)this.ToDouble();
                case TypeCode.String:
                    return Convert.ToUInt32(this.Value());
                default:
                    return (uint)this.ToInt64();
            }
        }

        public virtual long ToInt64()
        {
            if (this.Route() == TypeCode.Double)
            {
                return (long)this.ToDouble();
            }
            return Convert.ToInt64(this.Value());
        }

        public virtual ulong ToUInt64()
        {
            switch (this.Route())
            {
                case TypeCode.Double:
                    return (ulong)this.ToDouble();
                case TypeCode.String:
                    return Convert.ToUInt64(this.Value());
                default:
                    return (ulong)this.ToInt64();
            }
        }

        public virtual float ToSingle()
        {
            switch (this.Route())
            {
                case TypeCode.Double:
                    return (float)this.ToDouble();
                case TypeCode.String:
                    return Convert.ToSingle(this.Value());
                default:
                    return this.ToInt64();
            }
        }

        public virtual double ToDouble()
        {
            if (this.Route() == TypeCode.Int64)
            {
                return this.ToInt64();
            }
            return Convert.ToDouble(this.Value());
        }

        /// <summary>
        /// The conversion is chosen by pointer width so the integer matches the native size.
        /// </summary>
        public virtual IntPtr ToIntPtr()
        {
            if (IntPtr.Size == 4)
            {
                return new IntPtr(this.ToInt32());
            }
            return new IntPtr(this.ToInt64());
        }

        public virtual UIntPtr ToUIntPtr()
        {
            if (IntPtr.Size == 4)
            {
                return new UIntPtr(this.ToUInt32());
            }
            return new UIntPtr(this.ToUInt64());
        }

        public override string ToString()
        {
            return Convert.ToString(this.Value());
        }

        /// <summary>
        /// Checked conversion to an integer type (or IntPtr/UIntPtr, Single, Double): a value out of
        /// range throws OverflowException. With un the value is read as unsigned of its own width.
        /// </summary>
        public virtual object Conv_ovf(Type type, bool un)
        {
            if (this.Route() == TypeCode.Double)
            {
                return new DoubleStackValue(this.ToDouble()).Conv_ovf(type, un);
            }
            decimal value = this.ToInt64();
            if (un)
            {
                switch (this.CalcTypeCode())
                {
                    case TypeCode.SByte:
                        value = this.ToByte();
                        break;
                    case TypeCode.Int16:
                        value = this.ToUInt16();
                        break;
                    case TypeCode.Int32:
                        value = this.ToUInt32();
                        break;
                    default:
                        value = this.ToUInt64();
                        break;
                }
            }
            if (type == typeof(IntPtr))
            {
                return new IntPtr(checked((long)value));
            }
            if (type == typeof(UIntPtr))
            {
                return new UIntPtr(checked((ulong)value));
            }
            return Convert.ChangeType(value, type);
        }

        /// <summary>
        /// Which member the default conversions go through: Double (ToDouble), String (Convert on
        /// Value()) or Int64 (ToInt64).
        /// </summary>
        private TypeCode Route()
        {
            switch (this.CalcTypeCode())
            {
                case TypeCode.Single:
                case TypeCode.Double:
                    return TypeCode.Double;
                case TypeCode.String:
                    return TypeCode.String;
                default:
                    return TypeCode.Int64;
            }
        }
    }
}
