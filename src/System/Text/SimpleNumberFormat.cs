/*
 * Holds plain number-formatting settings as a mutable struct, with two shared presets that differ
 * only in their group separator.
 */
namespace System.Text
{
	/// <summary>
	/// Simple settings for formatting numbers.
	/// </summary>
	public struct SimpleNumberFormat
	{
		public int NumberDecimalDigits;
		public int NumberPadding;
		public char PadChar;
		public string NumberGroupSeparator;

		/// <summary>
		/// Stores each argument as given, without range checks, so negative digit or padding counts
		/// are kept.
		/// </summary>
		public SimpleNumberFormat(int numDecimalDigits, int numPadding, char padChar, string groupSeparator)
		{
			NumberDecimalDigits = numDecimalDigits;
			NumberPadding = numPadding;
			PadChar = padChar;
			NumberGroupSeparator = groupSeparator;
		}

		/// <summary>
		/// Default uses an empty group separator, while Invariant below uses a single space.
		/// </summary>
		public static readonly SimpleNumberFormat Default = new SimpleNumberFormat() {
			NumberDecimalDigits = 2,
			NumberGroupSeparator = string.Empty,
			NumberPadding = 0,
			PadChar = ' '
		};

		public static readonly SimpleNumberFormat Invariant = new SimpleNumberFormat() {
			NumberDecimalDigits = 2,
			NumberGroupSeparator = " ",
			NumberPadding = 0,
			PadChar = ' '
		};
	}
}
