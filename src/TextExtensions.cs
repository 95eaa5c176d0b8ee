/*
 * Parses signed integers and decimals from any struct ITextEnumerator by indexing characters,
 * without allocating strings. Input may have a leading '-', then digits, and for decimals one '.'
 * or ',' separator; '+', spaces and exponents are rejected. Empty input or a lone '-' fails.
 */
using System;

/// <summary>
/// A set of extensions for reading values from simple strings without any heap allocations.
/// </summary>
public static class TextExtensions
{
	#region Int32
	public static bool TryParseInt32<T>(this T input, out int result) where T : struct, ITextEnumerator
	{
		// The 32-bit parse reuses the 64-bit one and then range-checks the result.
		bool parsed = TryParseInt64(input, out long value);
		// Values outside int fail rather than wrap.
		result = (int)value;
		return parsed && value >= int.MinValue && value <= int.MaxValue;
	}

	public static bool TryParseInt64<T>(this T input, out long result) where T : struct, ITextEnumerator
	{
		result = 0;

		int i = 0;
		int len = input.Length;

		if (len == 0)
			return false;

		char c = input[0];
		bool isNegative = false;
		if (c == '-')
		{
			isNegative = true;
			++i;

			if (i >= len)
				return false;
		}

		while (true)
		{
			if (i >= len)
			{
				if (isNegative)
				{
					result = -result;
					// long.MinValue is accepted: 9223372036854775808 wraps to long.MinValue under
					// default unchecked arithmetic, negating it leaves it unchanged, and the test
					// passes.
					return result <= 0;
				}
				else
				{
					return result >= 0;
				}
			}

			// Read next char
			c = input[i++];

			if (c < '0' || c > '9')
				return false;

			// Check overflow by looking at sign bit
			if (result > 922337203685477580 || result < 0)
				return false;

			// 922337203685477580 is long.MaxValue / 10, so any larger value would overflow here;
			// one more digit can still wrap below zero, which the sign test at the end or on the
			// next digit rejects.
			result = result * 10 + (c - '0');
		}
	}
	#endregion

	#region Float
	public static bool TryParseFloat<T>(this T text, out float result) where T : struct, ITextEnumerator
	{
		// The value is narrowed to float with no range check, so success is decided by the double
		// parse alone.
		bool parsed = TryParseDouble(text, out var value);
		result = (float)value;
		return parsed;
	}

	public static bool TryParseDouble<T>(this T input, out double result) where T : struct, ITextEnumerator
	{
		result = 0;

		int i = 0;
		int len = input.Length;

		if (len == 0)
			return false;

		char c = input[0];
		double sign = 1;
		if (c == '-')
		{
			sign = -1;
			++i;

			if (i >= len)
				return false;
		}

		while ((c = input[i++]) >= '0' && c <= '9')
		{
			// Read next char
			result = (result * 10) + (c - '0');

			if (i >= len)
			{// End of text?
				result = sign * result;
				return true;
			}
		}

		// Comma?
		if (c != '.' && c != ',')
			return false;

		// Each fraction digit adds at one tenth of the previous place: ".5" gives 0.5, and "1."
		// with no digits gives 1.
		double placeValue = 0.1d;
		while (i < len)
		{
			c = input[i++];

			if (c < '0' || c > '9')
				return false;

			result += (c - '0') * placeValue;
			placeValue *= 0.1;
		}

		result = sign * result;
		return true;
	}
	#endregion
}
