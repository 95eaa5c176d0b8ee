/*
 * Span helpers built on IndexOf: the membership and position tests map IndexOf's -1 to false, and
 * Reverse wraps the span in a reverse enumerator.
 */
using System;

public static class SpanExtensions
{
    public static ReadOnlySpanReverseEnumerator<T> Reverse<T>(this ReadOnlySpan<T> span)
    {
        return new ReadOnlySpanReverseEnumerator<T>(span);
    }

    public static bool Contains<T>(this ReadOnlySpan<T> span, T value) where T : IEquatable<T>
    {
        return span.IndexOf(value) >= 0;
    }

    public static bool TryGetIndexOf<T>(this ReadOnlySpan<T> span, T value, out int index) where T : IEquatable<T>
    {
        index = span.IndexOf(value);
        return index >= 0;
    }
}
