/*
 * Splits character spans on any of a set of delimiter characters without allocating substrings.
 * SplitEnumerator skips leading delimiters on each MoveNext, so runs of delimiters produce no
 * empty parts, and it can be used directly in foreach. The two-part and three-part overloads fill
 * their ref spans in order and return false once the text runs out, leaving the remaining spans
 * untouched.
 */
using System;

public static class StringSplitExtension
{
    public static SplitEnumerator Split(this string text, ReadOnlySpan<char> delimiters)
    {
        return Split(text.AsSpan(), delimiters);
    }

    public static SplitEnumerator Split(this ReadOnlySpan<char> text, ReadOnlySpan<char> delimiters)
    {
        return new SplitEnumerator(text, delimiters);
    }

    public static bool Split(this ReadOnlySpan<char> text, ReadOnlySpan<char> delimiters, ref ReadOnlySpan<char> first, ref ReadOnlySpan<char> second)
    {
        var enumerator = Split(text, delimiters);
        // When only one part exists, first is set but the result is false.
        return TryMoveNext(ref enumerator, ref first) && TryMoveNext(ref enumerator, ref second);
    }

    public static bool Split(this ReadOnlySpan<char> text, ReadOnlySpan<char> delimiters, ref ReadOnlySpan<char> first, ref ReadOnlySpan<char> second, ref ReadOnlySpan<char> third)
    {
        var enumerator = Split(text, delimiters);
        return TryMoveNext(ref enumerator, ref first) && TryMoveNext(ref enumerator, ref second) && TryMoveNext(ref enumerator, ref third);
    }

    private static bool TryMoveNext(ref SplitEnumerator enumerator, ref ReadOnlySpan<char> current)
    {
        if (enumerator.MoveNext())
        {
            current = enumerator.Current;
            return true;
        }

        return false;
    }

    public ref struct SplitEnumerator
    {
        private ReadOnlySpan<char> m_text;
        private ReadOnlySpan<char> m_delimiters;
        private ReadOnlySpan<char> m_current;

        public ReadOnlySpan<char> Current => m_current;

        public SplitEnumerator(ReadOnlySpan<char> text, ReadOnlySpan<char> delimiters)
        {
            m_text = text;
            m_delimiters = delimiters;
            m_current = default;
        }

        public bool MoveNext()
        {
            var remaining = m_text.TrimStart(m_delimiters);
            var delimiterIndex = remaining.IndexOfAny(m_delimiters);
            if (delimiterIndex < 0)
            {
                m_text = ReadOnlySpan<char>.Empty;
                m_current = remaining;
                // Trailing delimiters leave an empty remainder, which ends enumeration; for
                // example, "a,,b," split on ',' yields "a" and then "b".
                return m_current.Length > 0;
            }

            m_current = remaining.Slice(0, delimiterIndex);
            m_text = remaining.Slice(delimiterIndex + 1);
            return true;
        }

        /// <summary>
        /// Returning a copy lets the struct be used in foreach.
        /// </summary>
        public SplitEnumerator GetEnumerator() => this;
    }
}
