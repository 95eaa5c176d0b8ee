/*
 * Wraps a formattable value in a readonly struct so it can travel as ISubformat, IFormattableValue
 * or IConvertible, with Write forwarding to the wrapped Data. The implicit conversion lets a plain
 * T be passed wherever this wrapper is expected.
 */
using System;
using System.Text;

public readonly struct Subformat<T> : ISubformat, IFormattableValue, IConvertible where T : IFormattableValue
{
	public readonly T Data;

	/// <summary>
	/// Runs once per closed T before the first static access or explicit constructor call;
	/// default(Subformat&lt;T&gt;) does not trigger it.
	/// </summary>
	static Subformat()
	{
		Subformat.Writer<Subformat<T>>.Init();
	}

	/// <summary>
	/// T arrives by reference to avoid a copy at the call, then is copied into Data.
	/// </summary>
	public Subformat(in T data)
	{
		Data = data;
	}

	public void Write(FormatArgs args, StringBuilder result)
	{
		Data.Write(args, result);
	}

	public static implicit operator Subformat<T>(in T data)
	{
		return new Subformat<T>(in data);
	}

	#region IConvertible
#pragma warning disable

	/// <summary>
	/// Reports Object; every other IConvertible member below throws NotSupportedException, so
	/// conversions through Convert fail.
	/// </summary>
	TypeCode IConvertible.GetTypeCode()
	{
		return TypeCode.Object;
	}

	object IConvertible.ToType(Type conversionType, IFormatProvider provider)
	{
		throw new NotSupportedException();
	}

	bool IConvertible.ToBoolean(IFormatProvider provider)
	{
		throw new NotSupportedException();
	}

	byte IConvertible.ToByte(IFormatProvider provider)
	{
		throw new NotSupportedException();
	}

	char IConvertible.ToChar(IFormatProvider provider)
	{
		throw new NotSupportedException();
	}

	DateTime IConvertible.ToDateTime(IFormatProvider provider)
	{
		throw new NotSupportedException();
	}

	decimal IConvertible.ToDecimal(IFormatProvider provider)
	{
		throw new NotSupportedException();
	}

	double IConvertible.ToDouble(IFormatProvider provider)
	{
		throw new NotSupportedException();
	}

	short IConvertible.ToInt16(IFormatProvider provider)
	{
		throw new NotSupportedException();
	}

	int IConvertible.ToInt32(IFormatProvider provider)
	{
		throw new NotSupportedException();
	}

	long IConvertible.ToInt64(IFormatProvider provider)
	{
		throw new NotSupportedException();
	}

	sbyte IConvertible.ToSByte(IFormatProvider provider)
	{
		throw new NotSupportedException();
	}

	float IConvertible.ToSingle(IFormatProvider provider)
	{
		throw new NotSupportedException();
	}

	string IConvertible.ToString(IFormatProvider provider)
	{
		throw new NotSupportedException();
	}

	ushort IConvertible.ToUInt16(IFormatProvider provider)
	{
		throw new NotSupportedException();
	}

	uint IConvertible.ToUInt32(IFormatProvider provider)
	{
		throw new NotSupportedException();
	}

	ulong IConvertible.ToUInt64(IFormatProvider provider)
	{
		throw new NotSupportedException();
	}

#pragma warning restore
	#endregion
}
