/*
 * Enumerates an array backwards from startIndex down to 0. The index starts one past startIndex
 * because MoveNext decrements before it tests, so a 3-element array starts at 3 and yields indices
 * 2, 1 and 0. Reset is not supported.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public struct ArrayReverseEnumerator<T>: IEnumerator<T>, IEnumerable<T>
{
	private T[] m_array;
	private int m_index;

	public T Current => m_array[m_index];

	public ArrayReverseEnumerator(T[] array)
	: this(array, array.Length-1)
	{
		
	}

	public ArrayReverseEnumerator(T[] array, int startIndex)
	{
		m_array = array;
		m_index = startIndex + 1;
	}

	public bool MoveNext()
	{
		return --m_index >= 0;
	}

	public ArrayReverseEnumerator<T> GetEnumerator()
	{
		return this;
	}

	object IEnumerator.Current => Current;
	void IEnumerator.Reset() => throw new NotSupportedException();
	void IDisposable.Dispose() {}
	
	IEnumerator<T> IEnumerable<T>.GetEnumerator() => GetEnumerator();
	IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
