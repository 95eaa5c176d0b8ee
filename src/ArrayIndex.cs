/*
 * Hands out integer ids for stored elements and reuses the ids of removed elements from a stack
 * before growing the array, so an id stays valid until it is removed. m_capacity counts the slots
 * handed out since the last Clear, and Count subtracts the free ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class ArrayIndex<T>
{
    private T[] m_data;
    private int m_capacity;
    private Stack<int> m_freeList;

    public int Count => m_capacity - m_freeList.Count;

    public int Capacity => m_capacity;

    public T[] Data => m_data;
    
    public ArrayIndex(int defaultCapacity)
    {
        m_data = new T[defaultCapacity];
        m_freeList = new Stack<int>(defaultCapacity);
    }

    public int Add(T element)
    {
        var slot = GetSlot();
        m_data[slot] = element;
        return slot;
    }

    public void Clear()
    {
        Array.Clear(m_data, 0, m_capacity);
        m_freeList.Clear();
        m_capacity = 0;
    }

    private int GetSlot()
    {
        if (m_freeList.Count > 0)
        {
            return m_freeList.Pop();
        }

        ArrayHelper.EnsureCapacity(ref m_data, m_capacity + 1);
        return m_capacity++;
    }

    /// <summary>
    /// A removed id goes onto the free stack and is the next id Add returns.
    /// </summary>
    public void Remove(int id)
    {
        m_data[id] = default(T);
        m_freeList.Push(id);
    }

    public T Get(int id)
    {
        return m_data[id];
    }
}
