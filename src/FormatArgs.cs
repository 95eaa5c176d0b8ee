/*
 * Holds a parsed format specifier: the raw text plus padding, pad character, decimal places,
 * number base and thousands separation. It compares against strings by raw text.
 */
using System;

public ref struct FormatArgs
{
    public ReadOnlySpan<char> Raw;
    
    public uint Padding;
    public char PadChar;
    public uint DecimalPlaces, Base;
    
    public bool ThousandSeparation;
    
    /// <summary>
    /// A Base of 0 means unset and reads as 10.
    /// </summary>
    public uint BaseOrDefault => Base > 0 ? Base : 10;
    
    public bool Equals(string str, StringComparison comparison) => this.Raw.Equals(str, comparison);
    
    /// <summary>
    /// A ref struct can never be boxed, so no object can equal it.
    /// </summary>
    public override bool Equals(object obj) => false;
    
    public override unsafe int GetHashCode()
    {
        fixed (char* p = Raw)
            return HashCode.Combine(StringHelper.GetHashCode(p, Raw.Length), Padding, DecimalPlaces, Base, ThousandSeparation);
    }
    
    public static bool operator ==(FormatArgs arg, string str) => arg.Equals(str, StringComparison.Ordinal);
    public static bool operator !=(FormatArgs arg, string str) => !arg.Equals(str, StringComparison.Ordinal);
    public static bool operator ==(string str, FormatArgs arg) => arg.Equals(str, StringComparison.Ordinal);
    public static bool operator !=(string str, FormatArgs arg) => !arg.Equals(str, StringComparison.Ordinal);
}
