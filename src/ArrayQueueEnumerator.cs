/*
 * Walks an ArrayQueue by logical position from the front. The index starts at -1 so that the first
 * MoveNext lands on 0. It holds a copy of the queue struct, which shares the array but fixes head
 * and size at creation, and it returns itself from GetEnumerator so foreach can use it directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public struct ArrayQueueEnumerator<T>: IEnumerator<T>, IEnumerable<T>
{
	private ArrayQueue<T> m_queue;
	private int m_index;

	public T Current => m_queue[m_index];

	public ArrayQueueEnumerator(ArrayQueue<T> queue)
	{
		m_queue = queue;
		m_index = -1;
	}

	public bool MoveNext()
	{
		m_index++;
		return m_index < m_queue.Count;
	}

	public void Reset()
	{
		m_index = -1;
	}

	public ArrayQueueEnumerator<T> GetEnumerator()
	{
		return this;
	}

	object IEnumerator.Current => Current;
	void IDisposable.Dispose() {}

	IEnumerator<T> IEnumerable<T>.GetEnumerator() => GetEnumerator();
	IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
