/*
 * Visits each list element once, starting at a chosen index and wrapping to the front; the struct
 * is its own enumerable, so foreach works on a copy.
 */
using System.Collections;
using System.Collections.Generic;

public struct WrapEnumerator<T> : IEnumerator<T>, IEnumerable<T>
{
    private IList<T> m_collection;
    private int m_index;
    private int m_offset;

    public T Current => m_collection[(m_index + m_offset) % m_collection.Count];

    public WrapEnumerator(IList<T> collection, int startIndex)
    {
        m_collection = collection;
        m_index = -1;
        var count = m_collection.Count;
        // Maps any start index, negative included, into 0..count-1. With count 5 and start -2 the
        // offset is 3, giving the order 3, 4, 0, 1, 2; an empty list throws DivideByZeroException.
        m_offset = ((startIndex % count) + count) % count;
    }

    public bool MoveNext()
    {
        m_index++;
        return m_index < m_collection.Count;
    }

    object IEnumerator.Current => Current;

    void System.IDisposable.Dispose() {}

    void IEnumerator.Reset()
    {
        m_index = -1;
    }

    public WrapEnumerator<T> GetEnumerator() => this;

    IEnumerator<T> IEnumerable<T>.GetEnumerator() => GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
