/// <summary>
/// Character helpers that test for ASCII-style whitespace and convert between bytes and lowercase
/// hex digits in both directions.
/// </summary>
public static class CharExtensions
{
    public const char NoBreakSpace = '\u00A0', NextLine = '\u0085';
    
    /// <summary>
    /// Besides ASCII space and tab through carriage return (9 to 13), also accepts the two
    /// constants above, no-break space and next line.
    /// </summary>
    public static bool IsWhiteSpaceASCII(this char c)
    {
        return c == 32 || c >= 9 && c <= 13 || c == NoBreakSpace || c == NextLine;
    }
    
    public static void ByteToHex(byte b, out char hi, out char lo)
    {
        // Splits the byte into high and low nibbles, each 0 to 15. For 0xAF (175), d1 is 10 and d0
        // is 15, which gives 'a' and 'f'.
        var d1 = b / 16;
        var d0 = b % 16;
        hi = (char)(d1 > 9 ? 'a' + d1 - 10 : '0' + d1);
        lo = (char)(d0 > 9 ? 'a' + d0 - 10 : '0' + d0);
    }
    
    public static bool IsHexDigit(this char c) => c >= '0' && c <= '9' || c >= 'a' && c <= 'f' || c >= 'A' && c <= 'F';
    
    /// <summary>
    /// Any non-hex character yields 0, which looks the same as '0'. TryParseHexDigit reports that
    /// case through its return value instead.
    /// </summary>
    public static int HexToNumber(this char c)
    {
        int value;
        if (c >= '0' && c <= '9') value = c - '0';
        else if (c >= 'a' && c <= 'f') value = c - 'a' + 10;
        else if (c >= 'A' && c <= 'F') value = c - 'A' + 10;
        else value = 0;
        return value;
    }
    
    public static bool TryParseHexDigit(this char c, out byte value)
    {
        if (c >= '0' && c <= '9') { value = (byte)(c - '0'); return true; }
        if (c >= 'a' && c <= 'f') { value = (byte)(c - 'a' + 10); return true; }
        if (c >= 'A' && c <= 'F') { value = (byte)(c - 'A' + 10); return true; }
        value = 0;
        return false;
    }
}
