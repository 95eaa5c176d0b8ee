/*
 * A read-only view of count elements starting at start within an ArrayReader, with indexing,
 * copying, searching and enumeration expressed relative to the slice. A slice comes from a whole
 * array by implicit conversion, from an ArrayList's live range, or from a derived-type slice
 * through CreateFrom. It holds no data of its own and copies elements out only in ToArray and
 * CopyTo.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public struct ArraySlice<T> : IReadOnlyCollection<T>
{
	private readonly ArrayReader<T> m_array;
	private readonly int m_start;
	private readonly int m_count;

	public int Count => m_count;
	/// <summary>
	/// The index is not checked against the slice count; only the reader's own bounds apply.
	/// </summary>
	public T this[int index] => m_array[m_start + index];

    public static ArraySlice<T> Empty => new ArraySlice<T>(EmptyArray<T>.Value, 0, 0);

    public ArraySlice(ArrayReader<T> collection, int start, int count)
	{
		m_array = collection;
		m_start = start;
		m_count = count;
	}

	public T At(int index, T defaultValue = default)
	{
		// Indexes at or past Count return defaultValue instead of reading beyond the slice.
		if (index >= m_count)
			return defaultValue;

		return this[index];
	}

	public void CopyTo(T[] destinationArray, int destinationIndex)
	{
		if (m_count > 0)
			m_array.CopyTo(m_start, destinationArray, destinationIndex, m_count);
	}

	public void CopyTo(int sourceIndex, T[] destinationArray, int destinationIndex, int length)
	{
		if (length > 0)
			m_array.CopyTo(m_start + sourceIndex, destinationArray, destinationIndex, length);
	}

	public T[] ToArray()
	{
		var array = new T[m_count];
		CopyTo(array, 0);
		return array;
	}

	public ReadOnlySpan<T> AsSpan()
	{
		return m_array.AsSpan().Slice(m_start, m_count);
	}

	public bool Contains(T element)
	{
		return IndexOf(element) >= 0;
	}

	public int IndexOf(T element)
	{
		// Converts the reader's absolute index into one relative to the slice. With start 5, a hit
		// at 7 gives 2, and a miss reported as -1 gives -6, which Math.Max lifts back to -1.
		return Math.Max(-1, m_array.IndexOf(element, m_start, m_count) - m_start);
	}

    public Enumerator GetEnumerator()
	{
		return new Enumerator(m_array, m_start, m_count);
	}

	IEnumerator<T> IEnumerable<T>.GetEnumerator() => GetEnumerator();
	IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	
    public struct Enumerator : IEnumerator<T>
	{
		private readonly ArrayReader<T> m_collection;
		private int m_index;
		private int m_end;

		public Enumerator(ArrayReader<T> collection, int start, int count)
		{
			m_collection = collection;
			m_index = start - 1;
			m_end = start + count;
		}

		public T Current => m_collection[m_index];
        void IDisposable.Dispose() {}
        object IEnumerator.Current => Current;
        public bool MoveNext()
		{
			m_index++;
			return m_index < m_end;
        }

		void IEnumerator.Reset() => throw new NotSupportedException();
	}


    /// <summary>
    /// Reuses the reader of a slice whose elements are a reference type derived from T as a reader
    /// of T, keeping the same start and count.
    /// </summary>
    public static ArraySlice<T> CreateFrom<TDerived>(ArraySlice<TDerived> slice) where TDerived: class, T
    {
        return new ArraySlice<T>(ArrayReader<T>.CreateFrom<TDerived>(slice.m_array), slice.m_start, slice.m_count);
    }

    public static implicit operator ArraySlice<T>(T[] collection)
    {
        return new ArraySlice<T>(collection, 0, collection.Length);
    }
}
