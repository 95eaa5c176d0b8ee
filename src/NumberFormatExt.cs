/*
 * Describes a number layout as one source string plus sections that index into it, and writes
 * booleans, integers and doubles into a TextBuilder with it. Each write picks one section. NaN and
 * the infinities (doubles only) and a valid Zero section replace all other output. Otherwise
 * Positive or Negative supplies the sign, prefix, digits and suffix. Integers go through the ulong
 * path, which shifts the decimal point by OrderDivision and rounds in integer arithmetic, while
 * doubles use Math.Pow and Math.Round. Prefix and suffix are unescaped as they are written, and
 * digits come from FormatParser.HexDigits.
 */
using System;

using Rock.Text;

#pragma warning disable

/// <summary>
/// Custom format for formatting numbers.<para/>
/// Most of the properties are taken straight from C#, but there are some import restrictions<para/>
/// 1) Negative cannot contain any formatting part.<para/>
/// 2) PositiveInfinity, NegativeInfinity and NaN cannot contain any formatting parts.<para/>
/// 3) Hexadecimal strings must be upper case (see <see cref="FormatParser.HexDigits"/>)
/// </summary>
public struct NumberFormatExt
{
	/// <summary>
	/// A piece of String given by start and length; Length -1 marks it absent, while Length 0 is
	/// present but empty.
	/// </summary>
	public struct Section
	{
		public int StartIndex;
		public int Length;

		public bool IsValid => Length >= 0;

		public static readonly Section Invalid = new Section { StartIndex = -1, Length = -1 };
	}

	/// <summary>
	/// Layout for one sign: optional prefix and suffix, the NumberFormat for its digits, and flags
	/// for writing digits and a leading '-'.
	/// </summary>
	public struct FormatSection
	{
		public Section Prefix;
		public Section Suffix;
		public NumberFormat Format;
		public Flags Flags;

		public bool WriteValue => (Flags & Flags.WriteValue) != 0;
		public bool WriteNegativeSign => (Flags & Flags.WriteNegativeSign) != 0;
	}

	[Flags]
	public enum Flags
	{
		WriteValue = 1 << 0,
		WriteNegativeSign = 1 << 1,
	}
	//****************************************
	// Internal data
	//****************************************

	public string String;

	//****************************************
	// Public data
	//****************************************

	public FormatSection Positive;
	/// <summary>
	/// Used for negative numbers and for false; a '-' is written only when both WriteValue and
	/// WriteNegativeSign are set.
	/// </summary>
	public FormatSection Negative;

	/// <summary>
	/// Whole-number replacements, written without unescaping: Zero is used by both numeric paths
	/// when the rounded value is zero; the other three are used only by the double path, which
	/// falls back to fixed text when they are invalid.
	/// </summary>
	public Section Zero;
	public Section PositiveInfinity;
	public Section NegativeInfinity;
	public Section NaN;

	//****************************************
	// Public functions
	//****************************************

	public StringSpan GetSection(Section section)
	{
		// Does not test IsValid, so callers check the section first; Invalid would give a start of
		// -1.
		return new StringSpan(String, section.StartIndex, section.Length);
	}

	public StringSpan GetSection(Section section, StringSpan defaultValue)
	{
		return section.IsValid ? new StringSpan(String, section.StartIndex, section.Length) : defaultValue;
	}
}

/// <summary>
/// Class for writing formatted number values.
/// </summary>
public static class NumberWriter
{
	//****************************************
	// Public functions
	//****************************************

	public static void Append(TextBuilder output, bool value, ref NumberFormatExt extFormat)
	{
		// true takes Positive and false takes Negative; the Zero section is never used for
		// booleans.
		var section = value ? extFormat.Positive : extFormat.Negative;

		if (section.Prefix.IsValid)
			AppendEscaped(output, extFormat.GetSection(section.Prefix));

		if (section.WriteValue)
			Append(output, value ? "true" : "false");

		if (section.Suffix.IsValid)
			AppendEscaped(output, extFormat.GetSection(section.Suffix));
	}

	public static void Append(TextBuilder output, char c)
	{
		output.Append(c);
	}

	public static void Append(TextBuilder output, string text, int startIndex, int characterCount)
	{
		output.Append(text, startIndex, characterCount);
	}

	public static void Append(TextBuilder output, StringSpan part)
	{
		Append(output, part.String, part.Index, part.Count);
	}

	/// <summary>
	/// A count of zero or less writes nothing, which the padding code relies on when the digits
	/// already fill PadCount.
	/// </summary>
	public static void Append(TextBuilder output, char c, int repeatCount)
	{
		for (int i = 0; i < repeatCount; ++i)
			Append(output, c);
	}

	public static void Append(TextBuilder output, string text)
	{
		Append(output, text, 0, text.Length);
	}

	/// <summary>
	/// A backslash makes the next character literal, so a doubled backslash writes one backslash; a
	/// backslash at the very end of the span is dropped.
	/// </summary>
	public static void AppendEscaped(TextBuilder output, StringSpan text)
	{
		int l = text.Index + text.Count;
		for (int i = text.Index; i < l; ++i)
		{
			char c = text.String[i];
			if (c == '\\')
			{
				++i;
				if (i >= l)
					return;
				c = text.String[i];
			}

			Append(output, c);
		}
	}

	public static void Append(TextBuilder output, long value, ref NumberFormatExt format)
	{
		// Builds the magnitude without negating long.MinValue directly: -1 - value gives
		// long.MaxValue, +1 wraps under default unchecked arithmetic, and the ulong cast yields
		// 2^63.
		ulong absVal = (ulong)(value < 0 ? (-1 - value) + 1 : value);
		Append(output, absVal, value < 0, ref format);
	}

	public static void Append(TextBuilder output, ulong value, ref NumberFormatExt extFormat)
	{
		Append(output, value, false, ref extFormat);
	}

	public static void Append(TextBuilder output, ulong value, bool isNegative, ref NumberFormatExt extFormat)
	{
		// The first pick supplies the Format that drives scaling; a negative flag with value 0
		// still counts as positive.
		var section = isNegative && value != 0 ? extFormat.Negative : extFormat.Positive;

		ulong decimalPart = 0;
		ulong decimalDivider = 1;

		if (section.WriteValue)
		{
			int bse = section.Format.Base;
			int orderDivision = section.Format.OrderDivision;
			int numDecimals = section.Format.MaxDecimalDigits;

			if (bse == 10 && orderDivision > 0)
			{
				// Example: value 12345, OrderDivision 2, MaxDecimalDigits 1 gives pow 10, so the
				// value is rounded to 12350.
				if (numDecimals < orderDivision)
				{// Round value so that it contains no more decimals than NumDecimals.
					ulong pow = 1;
					for (int i = numDecimals; i < orderDivision; ++i)
						pow *= (uint)bse;

					// Adding half of pow and then truncating to a multiple of pow rounds half up:
					// 12345 becomes 12350.
					value = (value + (pow / 2)) / pow * pow;
				}

				// Calculate number of decimals. Keep them in 'decimalPart'
				for (int i = 0; i < orderDivision; ++i)
					decimalDivider *= (uint)bse;

				// decimalPart keeps the OrderDivision lowest digits as an integer: 12350 with
				// divider 100 leaves 50 here and 123 as the integer part.
				decimalPart = value % decimalDivider;

				// Extract integer part
				value /= decimalDivider;
			}
			else if (orderDivision < 0)
			{// Move decimal point to the right.
				// A negative OrderDivision multiplies instead, in any base: -3 in base 10 turns 42
				// into 42000.
				for (int i = 0; i < -orderDivision; ++i)
					value *= (uint)bse;
			}

			// Chosen again because rounding can reach zero: value 4 with OrderDivision 2 and no
			// decimals becomes (4+50)/100*100 = 0, so Positive is used and no "-0" appears.
			section = isNegative && (value != 0 || decimalPart != 0) ? extFormat.Negative : extFormat.Positive;
		}

		// The Zero text replaces the sign, prefix and suffix as well.
		if (value == 0 && decimalPart == 0 && extFormat.Zero.IsValid)
		{// Value is zero and we have a section for zeros specifically - use that instead of positive/negative
			Append(output, extFormat.GetSection(extFormat.Zero));
			return;
		}

		// The sign goes before the prefix.
		if (section.WriteValue && section.WriteNegativeSign)
			Append(output, '-');

		if (section.Prefix.IsValid)
			AppendEscaped(output, extFormat.GetSection(section.Prefix));

		if (section.WriteValue)
		{
			var f = section.Format;
			// int.MaxValue never divides a real digit count, so GroupSize 0 writes no separators.
			int groupSize = f.GroupSize == 0 ? int.MaxValue : f.GroupSize;

			// A zero integer part counts 0 digits and prints no digit apart from padding: 50 with
			// OrderDivision 2 and MaxDecimalDigits 1 prints ".5".
			int numDigits = CalculateNumDigits(value, ref f);

			// Separators needed between digits: 7 digits in groups of 3 need (7-1)/3 = 2.
			int totalGroups = (numDigits - 1) / groupSize;
			// Pads to PadCount including separators: PadCount 5 and value 42 without grouping
			// writes 3 pad characters.
			Append(output, f.PadChar, f.PadCount - numDigits - (totalGroups * f.GroupSeparator.Length));

			ulong pow = 1;
			// pow becomes Base^(numDigits-1), for example 100 for 123, so the first division
			// yields the leading digit.
			for (int i = 0; i < numDigits - 1; ++i)
				pow *= (uint)f.Base;

			while (numDigits > 0)
			{
				ulong digit = value / pow;
				// Each digit is below Base and indexes HexDigits directly; 255 in base 16 writes
				// "FF".
				Append(output, FormatParser.HexDigits[digit]);

				value -= digit * pow;

				pow /= (uint)f.Base;

				--numDigits;

				if (numDigits > 0)
				{
					// A separator follows a digit when the remaining digit count is a multiple of
					// the group size, so 1234567 becomes 1,234,567.
					if (numDigits % groupSize == 0)
						Append(output, f.GroupSeparator);
				}
			}

			// Fraction digits are written only for a nonzero remainder; otherwise MinDecimalDigits
			// zeros follow the point.
			if (decimalPart > 0 && f.MaxDecimalDigits > 0)
			{
				Append(output, f.DecimalPoint);

				int i = 0;
				// One division turns Base^OrderDivision into the place value of the first fraction
				// digit: 100 becomes 10, so 50 gives '5'.
				decimalDivider /= (uint)f.Base;

				// Stops once MinDecimalDigits are written and either the remainder is 0 or
				// MaxDecimalDigits is reached; with MinDecimalDigits 2 the example gives 123.50.
				while (i < f.MinDecimalDigits || (i < f.MaxDecimalDigits && decimalPart > 0))
				{
					ulong digit = decimalPart / decimalDivider;
					Append(output, FormatParser.HexDigits[digit]);
					decimalPart -= digit * decimalDivider;

					// Holding the divider at 1 makes padding digits past the stored precision come
					// out as 0 instead of dividing by zero.
					if (decimalDivider > 1)
						decimalDivider /= (uint)f.Base;

					++i;
				}
			}
			else if (f.MinDecimalDigits > 0)
			{
				Append(output, f.DecimalPoint);
				Append(output, '0', f.MinDecimalDigits);
			}
		}

		if (section.Suffix.IsValid)
			AppendEscaped(output, extFormat.GetSection(section.Suffix));
	}

	#region ToString()

	/// <summary>
	/// Mirrors the integer path in floating point; OrderDivision always scales by powers of ten
	/// here, and fraction digits are always produced in base 10.
	/// </summary>
	public static void Append(TextBuilder output, double value, ref NumberFormatExt extFormat)
	{
		if (double.IsNaN(value))
		{
			Append(output, extFormat.GetSection(extFormat.NaN, "NaN"));
			return;
		}

		var section = value >= 0 ? extFormat.Positive : extFormat.Negative;
		if (section.WriteValue)
		{
			value /= Math.Pow(10, section.Format.OrderDivision);
			// Math.Round throws ArgumentOutOfRangeException unless MaxDecimalDigits is between 0
			// and 15.
			value = Math.Round(value, section.Format.MaxDecimalDigits);
			// Chosen again after rounding: -0.001 with 2 decimals rounds to -0.0, which compares
			// >= 0 and so takes Positive.
			section = value >= 0 ? extFormat.Positive : extFormat.Negative;
		}

		// Infinities are tested after scaling and rounding, with fixed fallback text when their
		// sections are absent.
		if (double.IsPositiveInfinity(value))
		{
			Append(output, extFormat.GetSection(extFormat.PositiveInfinity, "Infinity"));
			return;
		}

		if (double.IsNegativeInfinity(value))
		{
			Append(output, extFormat.GetSection(extFormat.NegativeInfinity, "-Infinity"));
			return;
		}

		if (value == 0 && extFormat.Zero.IsValid)
		{// Value is zero and we have a section for zeros specifically - use that instead of positive/negative
			Append(output, extFormat.GetSection(extFormat.Zero));
			return;
		}

		if (section.WriteValue && section.WriteNegativeSign)
			Append(output, '-');

		if (section.Prefix.IsValid)
			AppendEscaped(output, extFormat.GetSection(section.Prefix));

		if (section.WriteValue)
		{
			value = Math.Abs(value);

			var f = section.Format;

			// Without fraction digits the value is rounded to even: 2.5 writes 2 and 3.5 writes 4.
			bool isFloat = f.MinDecimalDigits > 0 || f.MaxDecimalDigits > 0;
			var workValue = isFloat ? Math.Truncate(value) : Math.Round(value);

			// Write integer part
			int groupSize = f.GroupSize == 0 ? int.MaxValue : f.GroupSize;

			// Values below 1 count 0 digits, so 0.7 writes no integer digit, only padding.
			int numDigits = CalculateNumDigits(workValue, f.Base);

			int totalGroups = (numDigits - 1) / groupSize;
			Append(output, f.PadChar, f.PadCount - numDigits - totalGroups * f.GroupSeparator.Length);
			double pow = Math.Pow(f.Base, numDigits - 1);

			while (numDigits > 0)
			{
				uint digit = (uint)(workValue / pow);
				Append(output, FormatParser.HexDigits[digit]);

				workValue -= digit * pow;

				pow /= (uint)f.Base;

				--numDigits;

				if (numDigits > 0 && numDigits % groupSize == 0)
					Append(output, f.GroupSeparator);
			}

			// Example: 3.14159 with MaxDecimalDigits 2 leaves 0.14, and the loop writes '1' and
			// then '4'.
			double decimalPart = Math.Round(value % 1, f.MaxDecimalDigits);

			if (isFloat)
			{
				// Write decimal part?
				if (decimalPart != 0 || f.MinDecimalDigits > 0)
				{
					Append(output, f.DecimalPoint);

					int i = 0;
					while (i < f.MinDecimalDigits || (i < f.MaxDecimalDigits && decimalPart > 0))
					{
						decimalPart *= 10;
						uint digit = (uint)Math.Round(Math.Truncate(decimalPart));
						Append(output, FormatParser.HexDigits[digit]);

						// Rounding to the remaining places removes floating error, for example
						// turning 0.3999999 into 0.4 before the next digit.
						decimalPart = Math.Round(decimalPart % 1, f.MaxDecimalDigits - i - 1);
						++i;
					}
				}
			}
		}

		if (section.Suffix.IsValid)
			AppendEscaped(output, extFormat.GetSection(section.Suffix));
	}
	#endregion

	//****************************************
	// Internal functions
	//****************************************

	static int CalculateNumDigits(ulong value, ref NumberFormat format)
	{
		// Counts digits by repeated division: 0 has none and 999 in base 10 has 3.
		int numDigits = 0;
		for (; value > 0; value /= (uint)format.Base)
			++numDigits;

		return numDigits;
	}

	/// <summary>
	/// Counts digits in the given base of an already truncated value; values below 1 give 0.
	/// </summary>
	static int CalculateNumDigits(double truncValue, int bse)
	{
		int numDigits = 0;

		// Example: 1000 in base 16 goes to 62.5, 3.9 and 0.24, giving 3 digits.
		while (truncValue >= 1d)
		{
			truncValue /= bse;
			++numDigits;
		}

		return numDigits;
	}
}
