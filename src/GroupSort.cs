using System;
using System.Collections.Generic;

/// <summary>
/// Index of the groups of equal elements in an array. BuildGroups finds the groups, and Sort
/// moves each group's elements together, keeping their input order within the group.
/// </summary>
public struct GroupSort<T> : IClearable
{
    private readonly Dictionary<T, int> m_keyToGroupIndex;
    private Group<T>[] m_groups;
    private int m_groupCount;
    private int[] m_elementToFinalIndex;
    private T[] m_sortBuffer;
    private int m_elementCount;

    /// <summary>
    /// Elements covered by the last BuildGroups; 0 after Clear.
    /// </summary>
    public int ElementCount => m_elementCount;

    public ArraySlice<Group<T>> Groups => new ArraySlice<Group<T>>(m_groups, 0, m_groupCount);

    public GroupSort(int capacity, IEqualityComparer<T> comparer)
    {
        m_keyToGroupIndex = new Dictionary<T, int>(capacity, comparer);
        m_groups = new Group<T>[capacity];
        m_groupCount = 0;
        m_elementToFinalIndex = EmptyArray<int>.Value;
        m_sortBuffer = EmptyArray<T>.Value;
        m_elementCount = 0;
    }

    public void BuildGroups(T[] data, int count)
    {
        // GroupAlgorithm needs the dictionary empty.
        m_keyToGroupIndex.Clear();
        m_groupCount = GroupAlgorithm.BuildFinalOrder(new ArraySlice<T>(data, 0, count), m_keyToGroupIndex, ref m_groups, ref m_elementToFinalIndex);
        m_elementCount = count;
    }

    /// <summary>
    /// Reorders the elements of the last BuildGroups in place, each to its final index.
    /// </summary>
    public void Sort(T[] data)
    {
        ArrayHelper.EnsureCapacity(ref m_sortBuffer, m_elementCount);
        Array.Copy(data, m_sortBuffer, m_elementCount);

        for (int i = 0; i < m_elementCount; i++)
        {
            data[m_elementToFinalIndex[i]] = m_sortBuffer[i];
        }

        Array.Clear(m_sortBuffer, 0, m_elementCount);
    }

    public void Clear()
    {
        m_keyToGroupIndex.Clear();
        Array.Clear(m_groups, 0, m_groupCount);
        m_groupCount = 0;
        m_elementCount = 0;
    }
}
