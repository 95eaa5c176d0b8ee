/*
 * Subformat that appends a slice of a string, given as the string, a start index and a count, to a
 * result builder. Like the StringBuilder subformat, it registers its writer with Subformat from
 * its static constructor and throws NotSupportedException from every IConvertible conversion.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Rock.Text;

/// <summary>
/// Appends part of a string
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public readonly struct SubformatStringSpan : ISubformat
{
    #region Members

    public readonly StringSpan Data;

    #endregion

    static SubformatStringSpan()
    {
        // Registering here means that after the first explicit construction, Subformat.GetWriter
        // returns a writer for this type.
        Subformat.Writer<SubformatStringSpan>.Init();
    }

    public SubformatStringSpan(StringSpan data)
    {
        Data = data;
    }

    /// <summary>
    /// Builds the StringSpan from the three parts; for example, ("hello", 1, 3) appends "ell".
    /// </summary>
    public SubformatStringSpan(string str, int index, int count) : this(new StringSpan(str, index, count))
    {
    }

    public void Write(FormatArgs args, StringBuilder result)
    {
        // StringBuilder.Append throws ArgumentOutOfRangeException when Index and Count reach past
        // the end of String. args is not used.
        result.Append(Data.String, Data.Index, Data.Count);
    }

    #region IConvertable

    /// <summary>
    /// Reports Object, so conversion code treats this as a non-primitive type.
    /// </summary>
    TypeCode IConvertible.GetTypeCode() => TypeCode.Object;
    object IConvertible.ToType(Type conversionType, IFormatProvider provider) => throw new NotSupportedException();

    bool IConvertible.ToBoolean(IFormatProvider provider) => throw new NotSupportedException();
    byte IConvertible.ToByte(IFormatProvider provider) => throw new NotSupportedException();
    char IConvertible.ToChar(IFormatProvider provider) => throw new NotSupportedException();
    DateTime IConvertible.ToDateTime(IFormatProvider provider) => throw new NotSupportedException();
    decimal IConvertible.ToDecimal(IFormatProvider provider) => throw new NotSupportedException();
    double IConvertible.ToDouble(IFormatProvider provider) => throw new NotSupportedException();
    short IConvertible.ToInt16(IFormatProvider provider) => throw new NotSupportedException();
    int IConvertible.ToInt32(IFormatProvider provider) => throw new NotSupportedException();
    long IConvertible.ToInt64(IFormatProvider provider) => throw new NotSupportedException();
    sbyte IConvertible.ToSByte(IFormatProvider provider) => throw new NotSupportedException();
    float IConvertible.ToSingle(IFormatProvider provider) => throw new NotSupportedException();
    string IConvertible.ToString(IFormatProvider provider) => throw new NotSupportedException();
    ushort IConvertible.ToUInt16(IFormatProvider provider) => throw new NotSupportedException();
    uint IConvertible.ToUInt32(IFormatProvider provider) => throw new NotSupportedException();
    ulong IConvertible.ToUInt64(IFormatProvider provider) => throw new NotSupportedException();

    #endregion
}
