/*
 * Counts through integers without allocating when foreach uses the struct type directly; the
 * interface paths box it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// Enumerates through integer range and does not allocation.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct RangeEnumerator : IEnumerator<int>, IEnumerable<int>
{
    #region Members

    private int m_index;
    private int m_count;

    public int Current => m_index;

    object IEnumerator.Current => Current;

    #endregion

    #region Construction

    public RangeEnumerator(int start, int count)
    {
        // The index starts one below, so the first MoveNext lands on start.
        m_index = start - 1;
        m_count = count;
    }

    #endregion

    public bool MoveNext()
    {
        // The index itself is compared with m_count, so (2, 5) yields 2, 3 and 4.
        return ++m_index < m_count;
    }

    void IEnumerator.Reset()
    {
        throw new NotSupportedException();
    }

    void IDisposable.Dispose()
    {
        //Nothing to do
    }

    #region IEnumerable<int>

    public RangeEnumerator GetEnumerator()
    {
        // This returns a copy, so enumerating it does not advance this instance.
        return this;
    }

    IEnumerator<int> IEnumerable<int>.GetEnumerator()
    {
        return GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    #endregion
}
