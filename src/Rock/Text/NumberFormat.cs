namespace Rock.Text
{
  /// Used for formatting numbers. Provides configurable bases and decimal digit counts as well as padding.
  public struct NumberFormat
  {
		/// The numerical base (f.e 10, 16).
		public int Base;

    /// Specifies how many digits should be displayed after any decimal digit.
    public int MaxDecimalDigits;

    /// Specifies how many digits minimally should be displayed to preserve precision after the decimal point.
    public int MinDecimalDigits;

    /// The total number of digits to display.
    public int PadCount;

    /// The character to use for padding any values.
    public char PadChar;

    /// The decimal point string.
    public string DecimalPoint;

    /// The digit group string.
    public string GroupSeparator;

    /// The number of digits in each group.
    public int GroupSize;

    /// The number of digits to divide to the next group.
    public int OrderDivision;

    /// The default number format.
    public static readonly NumberFormat Default = new NumberFormat
    {
      Base = 10, MaxDecimalDigits = 5, MinDecimalDigits = 0,
			PadCount = 1, PadChar = '0',
      DecimalPoint = ".", GroupSeparator = ",", GroupSize = 3, OrderDivision = 0
    };
  }
}
