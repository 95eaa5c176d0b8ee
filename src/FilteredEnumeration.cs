/*
 * Filters an enumerator lazily. Each MoveNext pulls from the inner enumerator until the filter
 * passes an item, buffering nothing, and Current reads the inner enumerator's current item.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Yields only the items the filter passes. Like ArrayEnumerator, it is its own enumerable, and
/// GetEnumerator returns a copy.
/// </summary>
public struct FilteredEnumeration<TEnumerator, T> : IEnumerator<T>, IEnumerable<T>
    where TEnumerator : IEnumerator<T>
{
    private TEnumerator m_enumerator;
    private readonly Func<T, bool> m_filter;

    public T Current => m_enumerator.Current;

    public FilteredEnumeration(TEnumerator enumerator, Func<T, bool> filter)
    {
        m_enumerator = enumerator;
        m_filter = filter;
    }

    public bool MoveNext()
    {
        // Returns false once the inner enumerator is exhausted, even when the filter passed
        // nothing.
        while (m_enumerator.MoveNext())
        {
            if (m_filter(m_enumerator.Current))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Copies the struct: a struct TEnumerator gets its own position in the copy, while a class one
    /// is shared, so both copies then advance it together.
    /// </summary>
    public FilteredEnumeration<TEnumerator, T> GetEnumerator() => this;

    object IEnumerator.Current => Current;
    void IEnumerator.Reset() => throw new NotSupportedException();
    void IDisposable.Dispose() => m_enumerator.Dispose();

    IEnumerator<T> IEnumerable<T>.GetEnumerator() => GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
