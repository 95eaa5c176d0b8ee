/*
 * Walks an IReadOnlyList by index as a struct enumerator that starts before the first element, and
 * Reset returns it there. GetEnumerator hands out a copy of the struct, so that copy keeps its own
 * position.
 */
using System.Collections;
using System.Collections.Generic;

public struct ReadonlyListEnumerator<T> : IEnumerator<T>, IEnumerable<T>
{
	private readonly IReadOnlyList<T> m_collection;
	private int m_index;

	public T Current => m_collection[m_index];

	public ReadonlyListEnumerator(IReadOnlyList<T> collection)
	{
		m_collection = collection;
		m_index = -1;
	}

	public bool MoveNext()
	{
		++m_index;
		return m_index < m_collection.Count;
	}

	void System.IDisposable.Dispose()
	{ }

	object IEnumerator.Current => Current;

	void IEnumerator.Reset()
	{
		m_index = -1;
	}

	private ReadonlyListEnumerator<T> GetEnumerator()
	{
		return this;
	}

	IEnumerator<T> IEnumerable<T>.GetEnumerator()
	{
		return GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
}
