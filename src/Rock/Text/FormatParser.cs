/*
 * Parses a custom number format of up to six semicolon-separated sections (positive, negative,
 * zero, positive infinity, negative infinity, NaN) into a NumberFormatExt. GetSections threads one
 * running index through six FindNextSection calls to cut the range apart. ParseFormat parses only
 * the positive and negative sections, splitting each into a literal prefix, a digit pattern that
 * fills a NumberFormat, and a literal suffix. When there is no negative section, the positive
 * result is reused with the negative-sign flag added.
 */
using System;
using System.Runtime.CompilerServices;

namespace Rock.Text
{
  public static class FormatParser
	{
		/// Find the fist unescaped separator (;) in the given range.
		private static int FindSectionLen(string str, int startIndex, int endIndex)
		{
			for (var i = startIndex; i < endIndex; ++i)
			{
				if (str[i] == ';')
				{
					// A semicolon is a separator at the start of the range or when not preceded by
					// a backslash, so \; stays inside the section; the result is an offset from
					// startIndex.
					if (i == startIndex || str[i - 1] != '\\') return i - startIndex;
				}
			}

			// With no separator the rest of the range is one section; once startIndex has passed
			// endIndex this is zero or negative.
			return endIndex - startIndex;
		}

		private static void FindNextSection(string format, ref int startIndex, int endIndex, out NumberFormatExt.Section result)
		{
			var length = FindSectionLen(format, startIndex, endIndex);
			result.StartIndex = startIndex;
			// Empty or exhausted sections get Length -1.
			result.Length = length > 0 ? length : -1;
			// Example: "0;(0)" gives positive (0,1) and negative (2,3); the index is then 6, so
			// zero gets length 5-6=-1, the index stays at 6, and every later section is -1 too.
			startIndex += length + 1;
		}

		public static void GetSections(StringSpan format, out NumberFormatExt.Section positive, out NumberFormatExt.Section negative, out NumberFormatExt.Section zero, out NumberFormatExt.Section posInf, out NumberFormatExt.Section negInf, out NumberFormatExt.Section nan)
		{
			var i = format.Index;
			var e = format.Index + format.Count;
			FindNextSection(format.String, ref i, e, out positive);
			FindNextSection(format.String, ref i, e, out negative);
			FindNextSection(format.String, ref i, e, out zero);
			FindNextSection(format.String, ref i, e, out posInf);
			FindNextSection(format.String, ref i, e, out negInf);
			FindNextSection(format.String, ref i, e, out nan);
		}

		public static bool ParseSection(StringSpan sectionFormat, ref NumberFormat numberFormat, out StringSpan prefix, out StringSpan suffix)
		{
			var section = new NumberFormatExt.Section
			{
				StartIndex = sectionFormat.Index,
				Length = sectionFormat.Count
			};
			NumberFormatExt.Section prefixSection, suffixSection;
			var result = ParseSection(sectionFormat.String, section, ref numberFormat, out prefixSection, out suffixSection);
			prefix = new StringSpan(sectionFormat.String, prefixSection.StartIndex, prefixSection.Length);
			suffix = new StringSpan(sectionFormat.String, suffixSection.StartIndex, suffixSection.Length);
			return result;
		}

		public static bool ParseSection(string format, NumberFormatExt.Section section, ref NumberFormat numberFormat, out NumberFormatExt.Section prefix, out NumberFormatExt.Section suffix)
		{
			var i = section.StartIndex;
			var e = section.StartIndex + section.Length;
			while (i < e)
			{
				var c = format[i];
				// The prefix ends at the first pattern character; a backslash skips the next
				// character, so an escaped 0 or # stays in the prefix.
				if (c == '0' || c == 'X' || c == '#' || c == '.') break;

				++i;

				if (c == '\\' && i < e)
				{
					++i;
				}
			}

			prefix.StartIndex = section.StartIndex;
			prefix.Length = i - section.StartIndex;

			var hasWriteFlag = false;

			// Read pad count
			numberFormat.PadCount = ReadCharCount('0', format, ref i, e);
			if (numberFormat.PadCount > 0) hasWriteFlag = true;

			// Read grouping
			if (i < e && format[i] == ',')
			{
				++i;
				// GroupSize is only overwritten when a comma follows the pad zeros; otherwise the
				// incoming value is kept.
				numberFormat.GroupSize = ReadCharCount('0', format, ref i, e);
				if (i < e && format[i] == ',')
				{
					++i;
					// After a second comma, a run of # adds its count and otherwise a run of 0
					// subtracts its count; the value is added to the existing OrderDivision.
					var orderDivision = ReadCharCount('#', format, ref i, e);
					if (orderDivision == 0)
					{
						orderDivision = -ReadCharCount('0', format, ref i, e);
					}

					numberFormat.OrderDivision += orderDivision;
				}
			}

			if (i < e && format[i] == 'X')
			{
				++i;
				numberFormat.Base = 16;
				hasWriteFlag = true;
			}
			else if (i < e && format[i] == '.')
			{
				// Read precision
				++i;
				numberFormat.MinDecimalDigits = ReadCharCount('0', format, ref i, e);
				// Zeros after the point are required digits and following # marks add optional
				// ones. Example: "$0,000.00#" gives prefix "$", PadCount 1, GroupSize 3,
				// MinDecimalDigits 2, MaxDecimalDigits 3 and an empty suffix.
				numberFormat.MaxDecimalDigits = numberFormat.MinDecimalDigits + ReadCharCount('#', format, ref i, e);

				hasWriteFlag = true;
			}
			suffix.StartIndex = i;
			suffix.Length = e - i;

			// True only when pad zeros, an X or a decimal point was read; pure literal text
			// returns false.
			return hasWriteFlag;
		}

		public static readonly char[] HexDigits = "0123456789ABCDEF".ToCharArray();

		private static void ParseSection(string formatString, NumberFormatExt.Section section, ref NumberFormat defaultFormat, out NumberFormatExt.FormatSection result)
		{
			// Starts from a copy of the default format with WriteValue set; an invalid section
			// keeps that flag and gets invalid prefix and suffix.
			result.Format = defaultFormat;
			result.Flags = NumberFormatExt.Flags.WriteValue;
			if (!section.IsValid)
			{
				result.Prefix = NumberFormatExt.Section.Invalid;
				result.Suffix = NumberFormatExt.Section.Invalid;
				return;
			}

			if (!ParseSection(formatString, section, ref result.Format, out result.Prefix, out result.Suffix))
			{
				// A section without a digit pattern clears every flag, including WriteValue.
				result.Flags = 0;
			}
		}

    public static void ParseFormat(StringSpan format, ref NumberFormat defaultNumberFormat, out NumberFormatExt parsedFormat)
    {
      parsedFormat.String = format.String;
      NumberFormatExt.Section positiveSection, negativeSection;
      GetSections(format, out positiveSection, out negativeSection, out parsedFormat.Zero, out parsedFormat.PositiveInfinity, out parsedFormat.NegativeInfinity, out parsedFormat.NaN);
      ParseSection(format.String, positiveSection, ref defaultNumberFormat, out parsedFormat.Positive);

      if (negativeSection.IsValid)
      {
        ParseSection(format.String, negativeSection, ref defaultNumberFormat, out parsedFormat.Negative);
      }
      else
      {
        // Negative then shares the positive layout, with only the sign flag added.
        parsedFormat.Negative = parsedFormat.Positive;
        parsedFormat.Negative.Flags |= NumberFormatExt.Flags.WriteNegativeSign;
      }
    }

    /// Reads a number if present from the string.
		public static bool TryParseUInt(StringSpan text, out int result)
		{
			result = 0;
			var index = text.Index;
			// Only leading ASCII digits are read, so "42px" returns true with 42; text without a
			// leading digit returns false and result stays 0.
			return ReadUInt(text.String, ref index, text.Index + text.Count, ref result);
		}

		/// Reads an uint if present from the string.
		private static bool ReadUInt(string format, ref int startIndex, int maxIndex, ref int result)
		{
			var val = 0;
			var startLoc = startIndex;
			var c = '\0';
			while (startIndex < maxIndex && (c = format[startIndex]) >= '0' && c <= '9')
			{
				val = val * 10 + (c - '0');
				++startIndex;
			}

			if (startIndex != startLoc)
			{
				result = val;
				return true;
			}

			return false;
		}

		/// Returns true and the number of occurrences of a certain character if present at the index in the format string.
		private static bool ReadCharCount(char character, string format, ref int index, int len, ref int count)
		{
			// count is left unchanged when the character does not occur at index.
			var curr = ReadCharCount(character, format, ref index, len);
			if (curr > 0)
			{
				count = curr;
				return true;
			}

			return false;
		}

		/// Returns the length of a repeated sequence of a character in a string at a certain index. The index will be moved to the character after the sequence.
		private static int ReadCharCount(char character, string format, ref int position, int len)
		{
			var count = 0;
			while (position < len && format[position] == character)
			{
				++count;
				++position;
			}

			return count;
		}
  }
}
