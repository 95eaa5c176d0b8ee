/*
 * Holds any built-in numeric, char or bool value in one struct. Type records the source type;
 * floats and doubles sit in the Double field of Number and every other type in its Long field. The
 * As accessors read the value back in the wanted form, and Equals and GetHashCode compare by
 * numeric value across types. The IConvertible members let Convert treat the struct like the
 * primitive it came from. A default instance has a null Type and acts as the integer zero.
 */
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public partial struct NumericValue : IEquatable<NumericValue>, IConvertible
{
    private readonly Number m_value;
    public readonly Type Type;

    /// <summary>
    /// For floating values the cast truncates toward zero, so 2.7 gives 2 and -2.7 gives -2.
    /// </summary>
    public long AsInt64 => IsFloatingPoint == false ? m_value.Long : (long)m_value.Double;
    public ulong AsUInt64 => IsFloatingPoint == false ? (ulong)m_value.Long : (ulong)m_value.Double;
    public bool AsBool => IsFloatingPoint == false ? (m_value.Long != 0) : (m_value.Double != 0.0);
    /// <summary>
    /// A ulong goes through an unsigned cast first, so ulong.MaxValue, stored as -1, reads as about
    /// 1.8e19 rather than -1.
    /// </summary>
    public double AsDouble => IsFloatingPoint == false ? (Type == typeof(ulong) ? (ulong)m_value.Long : (double)m_value.Long) : m_value.Double;

    public Number Raw => m_value;
    public float AsFloat => (float)AsDouble;
    /// <summary>
    /// The plain cast drops the high bits, so a long of 4294967297 reads as 1.
    /// </summary>
    public int AsInt => (int)AsInt64;
    public uint AsUInt => unchecked((uint)AsInt64);
    public char AsChar => (char)AsInt64;

    /// <summary>
    /// Every conversion sets Type, so only a default instance has none.
    /// </summary>
    public bool IsNull => Type == null;
    public bool IsFloatingPoint => (Type == typeof(float) || Type == typeof(double));
    public bool IsNaN => IsFloatingPoint && double.IsNaN(m_value.Double);
    public bool IsPositiveInfinity => IsFloatingPoint && double.IsPositiveInfinity(m_value.Double);
    public bool IsNegativeInfinity => IsFloatingPoint && double.IsNegativeInfinity(m_value.Double);

    public bool IsZero => (IsFloatingPoint == false) ? (m_value.Long == 0) : (m_value.Double == 0.0);
    /// <summary>
    /// Because this is built on AsDouble, a ulong is never negative.
    /// </summary>
    public bool IsNegative => AsDouble < 0;

    /// <summary>
    /// A float or double keeps its type and a ulong is returned as it is. Other integers keep their
    /// Type, and Math.Abs throws OverflowException for long.MinValue.
    /// </summary>
    public NumericValue AbsoluteValue => (Type == typeof(float)) ? new NumericValue(Math.Abs((float)m_value.Double)) : ((Type == typeof(double)) ? new NumericValue(Math.Abs(m_value.Double)) : ((Type == typeof(ulong)) ? this : new NumericValue(Type, Math.Abs(m_value.Long))));

    #region Construction

    private NumericValue(Type type, long value)
    {
        Type = type;
        m_value = new Number() { Long = value };
    }

    private NumericValue(double value)
    {
        Type = typeof(double);
        m_value = new Number() { Double = value };
    }

    private NumericValue(float value)
    {
        Type = typeof(float);
        m_value = new Number() { Double = value };
    }

    #endregion

    /// <summary>
    /// When either side is floating point both are compared as doubles, so the int 1 equals the
    /// double 1.0 whatever the Type, and NaN never equals itself. Integers also compare their sign,
    /// so a ulong above long.MaxValue never equals the negative long with the same bits.
    /// </summary>
    public bool Equals(NumericValue other) => (IsFloatingPoint || other.IsFloatingPoint) ? (AsDouble == other.AsDouble) : (AsInt64 == other.AsInt64 && IsNegative == other.IsNegative);
    public override bool Equals(object obj) => obj is NumericValue && Equals((NumericValue)obj);
    /// <summary>
    /// Hashing through AsDouble puts values that Equals accepts across types, such as int 1 and
    /// double 1.0, on the same hash.
    /// </summary>
    public override int GetHashCode() => AsDouble.GetHashCode();
    /// <summary>
    /// The text the built-in value of Type would give; a default value reads as the integer zero.
    /// </summary>
    public override string ToString() => IsNull ? "0" : Convert.ChangeType(IsFloatingPoint ? m_value.Double : Type == typeof(ulong) ? AsUInt64 : (object)AsInt64, Type).ToString();

    #region IConvertible

    /// <summary>
    /// A default instance, or any Type not listed, yields TypeCode.Empty.
    /// </summary>
    public TypeCode GetTypeCode()
    {
        if (Type == typeof(bool)) return TypeCode.Boolean;

        if (Type == typeof(float)) return TypeCode.Single;
        if (Type == typeof(double)) return TypeCode.Double;

        if (Type == typeof(ulong)) return TypeCode.UInt64;
        if (Type == typeof(long)) return TypeCode.Int64;
        if (Type == typeof(uint)) return TypeCode.UInt32;
        if (Type == typeof(int)) return TypeCode.Int32;
        if (Type == typeof(ushort)) return TypeCode.UInt16;
        if (Type == typeof(short)) return TypeCode.Int16;
        if (Type == typeof(byte)) return TypeCode.Byte;
        if (Type == typeof(sbyte)) return TypeCode.SByte;

        if (Type == typeof(char)) return TypeCode.Char;
        return TypeCode.Empty;
    }

    bool IConvertible.ToBoolean(IFormatProvider provider) => AsBool;
    /// <summary>
    /// These narrowing casts wrap instead of throwing in the default unchecked context, so a value
    /// of 300 gives the byte 44.
    /// </summary>
    byte IConvertible.ToByte(IFormatProvider provider) => (byte)AsUInt;
    char IConvertible.ToChar(IFormatProvider provider) => AsChar;
    DateTime IConvertible.ToDateTime(IFormatProvider provider) => throw new InvalidCastException("Cannot convert NumericValue to DateTime");
    /// <summary>
    /// A NaN, an infinity or an out-of-range double makes the decimal cast throw OverflowException.
    /// </summary>
    decimal IConvertible.ToDecimal(IFormatProvider provider) => IsFloatingPoint ? (decimal)AsDouble : Type == typeof(ulong) ? (decimal)AsUInt64 : AsInt64;
    double IConvertible.ToDouble(IFormatProvider provider) => AsDouble;
    short IConvertible.ToInt16(IFormatProvider provider) => (short)AsInt;
    int IConvertible.ToInt32(IFormatProvider provider) => AsInt;
    long IConvertible.ToInt64(IFormatProvider provider) => AsInt64;
    sbyte IConvertible.ToSByte(IFormatProvider provider) => (sbyte)AsInt;
    float IConvertible.ToSingle(IFormatProvider provider) => AsFloat;
    string IConvertible.ToString(IFormatProvider provider) => ToString();

    /// <summary>
    /// Integers reach Convert.ChangeType as ulong or long, so Convert does the range checks and
    /// uses the provider; for example, a long of 300 converted to byte throws OverflowException.
    /// </summary>
    object IConvertible.ToType(Type conversionType, IFormatProvider provider)
    {
        if (IsFloatingPoint)
        {
            // A float stays a float and a double stays a double, so no precision is lost.
            return Convert.ChangeType(Type == typeof(float) ? AsFloat : (object)AsDouble, conversionType, provider);
        }
        else if (Type == typeof(ulong))
        {
            return Convert.ChangeType(AsUInt64, conversionType, provider);
        }
        else
        {
            return Convert.ChangeType(AsInt64, conversionType, provider);
        }
    }

    ushort IConvertible.ToUInt16(IFormatProvider provider) => (ushort)AsUInt;
    uint IConvertible.ToUInt32(IFormatProvider provider) => AsUInt;
    ulong IConvertible.ToUInt64(IFormatProvider provider) => AsUInt64;

    #endregion
}
