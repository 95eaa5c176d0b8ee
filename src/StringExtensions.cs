/*
 * String utilities for whitespace tests, line counting, newline normalization, lenient integer
 * parsing, prefix and delimiter trimming, title casing and edit distance. Each method works only
 * on its arguments, with no shared state.
 */
using System;

public static class StringExtensions
{
    public static bool IsNullOrWhiteSpace(this string text)
    {
        if (text == null)
        {
            return true;
        }

        for (var i = 0; i < text.Length; ++i)
        {
            if (!char.IsWhiteSpace(text[i]))
            {
                return false;
            }
        }
        
        return true;
    }

    public static int GetLineCount(this string str)
    {
        // Counts lines as newline characters plus one, so an empty string has 0 lines, "a" has 1
        // and "a\n" has 2.
        if (str == string.Empty)
        {
            return 0;
        }

        var lineCount = 1;
        for (var i = 0; i < str.Length; ++i)
        {
            if (str[i] == '\n')
            {
                lineCount++;
            }
        }

        return lineCount;
    }

    public static string OrEmpty(this string str)
    {
        return str ?? string.Empty;
    }

    public static string NormalizeNewLine(this string str, string newLine = "\r\n")
    {
        // Collapsing CRLF to LF first stops an existing CRLF from becoming CR CR LF when LF is
        // expanded.
        str = str.Replace("\r\n", "\n");
        if (newLine != "\n")
        {
            str = str.Replace("\n", newLine);
        }
        return str;
    }

    /// <summary>
    /// Reads an optional sign and then leading digits, stopping at the first non-digit. For
    /// example, "-42x" from index 0 gives -42, and a start index past the end, or no digits, gives
    /// 0.
    /// </summary>
    public static int FastParseInt(this string str, int startIndex)
    {
        if (startIndex >= str.Length)
        {
            return 0;
        }

        var num = 0;
        var mul = 1;
        var firstChar = str[startIndex];

        if (firstChar == '-')
        {
            mul = -1;
            startIndex++;
        }
        else if (firstChar == '+')
        {
            startIndex++;
        }

        for (var i = startIndex; i < str.Length; i++)
        {
            var digitChar = str[i];
            if (digitChar < '0' || digitChar > '9')
            {
                break;
            }

            num *= 10;
            num += digitChar - '0';
        }

        return num * mul;
    }

    public static bool Contains(this string str, string text, StringComparison comparison)
    {
        return str.IndexOf(text, comparison) >= 0;
    }

    public static string GetFirstPart(this string text, char delimiter)
    {
        var index = text.IndexOf(delimiter);
        if (index < 0)
        {
            return text;
        }

        return text.Substring(0, index);
    }

    public static string RemovePrefix(this string text, string prefix, StringComparison comparison = StringComparison.CurrentCulture)
    {
        // The default comparison is culture-sensitive, so culture rules can affect whether the
        // prefix matches.
        if (!text.StartsWith(prefix, comparison))
        {
            return text;
        }

        return text.Substring(prefix.Length);
    }

    public static unsafe string ToTitleCase(this string text)
    {
        // The copy is changed in place through a pointer, which leaves the input string unchanged.
        var result = string.Copy(text);
        fixed (char* chars = result)
        {
            var capitalize = true;
            for (var i = 0; i < result.Length; i++)
            {
                if (capitalize)
                {
                    chars[i] = char.ToUpperInvariant(chars[i]);
                }

                // Capitalizes the first character and every character that follows whitespace, so
                // "hello  big world" becomes "Hello  Big World"; other letters keep their case.
                capitalize = char.IsWhiteSpace(chars[i]);
            }
        }

        return result;
    }

    /// <summary>
    /// Computes edit distance with a full (n+1)×(m+1) table, where each cell takes the cheapest of
    /// delete, insert or substitute; kitten to sitting gives 3.
    /// </summary>
    public static int ComputeLevenshteinDistance(this string str, string otherString)
    {
        // Null counts as empty, so the distance is the other string's length.
        if (string.IsNullOrEmpty(str))
        {
            if (string.IsNullOrEmpty(otherString))
            {
                return 0;
            }
            return otherString.Length;
        }

        if (string.IsNullOrEmpty(otherString))
        {
            return str.Length;
        }

        var n = str.Length;
        var m = otherString.Length;
        var distance = new int[n + 1, m + 1];

        // initialize the distance matrix

        for (var i = 0; i <= n; i++)
            distance[i, 0] = i;

        for (var j = 1; j <= m; j++)
            distance[0, j] = j;

        // fill in the distance matrix
        for (var i = 1; i <= n; i++)
        {
            for (var j = 1; j <= m; j++)
            {
                var cost = otherString[j - 1] == str[i - 1] ? 0 : 1;
                var x = distance[i - 1, j] + 1;
                var y = distance[i, j - 1] + 1;
                var z = distance[i - 1, j - 1] + cost;

                distance[i, j] = Math.Min(Math.Min(x, y), z);
            }
        }

        return distance[n, m];
    }
}
