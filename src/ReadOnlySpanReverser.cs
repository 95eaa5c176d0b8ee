using System;

/// <summary>
/// Helper to reverse <see cref="ReadOnlySpan{T}"/>.
/// </summary>
public static class ReadOnlySpanReverser
{
	public static ReadOnlySpanReverseEnumerator<T> GetReverse<T>(this ReadOnlySpan<T> span)
	{
		return new ReadOnlySpanReverseEnumerator<T>(span);
	}
}
