using System;

/// <summary>
/// Enumerates <see cref="ReadOnlySpan{T}"/> in reverse.
/// </summary>
/// <typeparam name="T">The <see langword="type"/> of element in the <see cref="ReadOnlySpan{T}"/>.</typeparam>
public ref struct ReadOnlySpanReverseEnumerator<T>
{
	private readonly ReadOnlySpan<T> m_span;
	private int m_index;

	public T Current => m_span[m_index];

	internal ReadOnlySpanReverseEnumerator(ReadOnlySpan<T> span)
	{
		m_span = span;
		// Starting one past the end lets the first MoveNext land on the last element.
		m_index = span.Length;
	}

	public bool MoveNext()
	{
		return --m_index >= 0;
	}

	public ReadOnlySpanReverseEnumerator<T> GetEnumerator()
	{
		return this;
	}
}
