/*
 * Keeps a flat list of elements and builds a grouped view of them on demand. Add and the indexer
 * setter clear the group sorter. Reading Groups rebuilds the sorter only when it holds no elements
 * while data exists, calling BuildGroups before Sort on the backing array. The view pairs the
 * sorter's groups with that same backing array.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Data structure to group elements together in sorts
/// </summary>
public struct Grouping<T> : IClearable, IEnumerable<T>
{
    private ArrayList<T> m_data;
    private GroupSort<T> m_groups;

    public GroupView<T, T> Groups => GetGroups();

    public int ElementCount => m_data.Count;

    public T this[int elementIndex]
    {
        get => m_data[elementIndex];
        set
        {
            m_data[elementIndex] = value;
            InvalidateGroups();
        }
    }

    public Grouping(int defaultCapacity, int defaultGroupCapacity, IEqualityComparer<T> comparer = null)
    {
        m_data = new ArrayList<T>(defaultCapacity);
        m_groups = new GroupSort<T>(defaultGroupCapacity, comparer);
    }

    public void Add(T element)
    {
        InvalidateGroups();
        m_data.Add(element);
    }

    public void Clear()
    {
        m_data.Clear();
        m_groups.Clear();
    }

    public ArraySlice<T>.Enumerator GetEnumerator()
    {
        return m_data.GetEnumerator();
    }

    private GroupView<T, T> GetGroups()
    {
        // An empty sorter marks the groups as stale; with no data, nothing is built.
        if (m_groups.ElementCount == 0 && m_data.Count > 0)
        {
            m_groups.BuildGroups(m_data.Data, m_data.Count);
            m_groups.Sort(m_data.Data);
        }

        return new GroupView<T, T>(m_groups.Groups, m_data.Data);
    }

    /// <summary>
    /// Clearing only when the sorter holds elements avoids repeated clears during a run of Add
    /// calls.
    /// </summary>
    private void InvalidateGroups()
    {
        if (m_groups.ElementCount > 0)
        {
            m_groups.Clear();
        }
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
