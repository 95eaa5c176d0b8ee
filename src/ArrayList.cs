/*
 * A growable list kept as a public array plus a count, where only the first Count slots are live.
 * Add, AddSlot and Insert pass Data and Count by reference to ArrayHelper so that growth can
 * replace the array, and the removal methods pass Count by reference. Reads return refs into Data
 * or convert to an ArraySlice view over the live range. Because this is a struct, a copy shares
 * the array but keeps its own Count, so only one variable should be mutated.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

public struct ArrayList<T> : IEnumerable<T>, IClearable
{
    public static readonly ArrayList<T> Empty = new ArrayList<T>()
    {
        Data = EmptyArray<T>.Value
    };

    public T[] Data;
    public int Count;

    /// <summary>
    /// Returns a reference into Data. The index is checked only against the array length, so
    /// callers must keep it below Count.
    /// </summary>
    public ref T this[int index]
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => ref Data[index];
    }

    public ArraySlice<T> Reader => this;
    
    public ArrayList(int capacity)
    {
        Data = capacity > 0 ? new T[capacity] : EmptyArray<T>.Value;
        Count = 0;
    }

    public void Add(T element)
    {
        ArrayHelper.Add(ref Data, ref Count, element);
    }

    /// <summary>
    /// Count is raised before capacity is ensured, so the slot at Count-1 is already counted when
    /// it is returned. The ref points into the current array and goes stale if a later growth
    /// replaces Data.
    /// </summary>
    public ref T AddSlot()
    {
        ArrayHelper.EnsureCapacity(ref Data, ++Count);
        return ref Data[Count - 1];
    }

    public void RemoveAt(int index)
    {
        ArrayHelper.RemoveAt(Data, ref Count, index);
    }

    public void RemoveAt(int index, int count)
    {
        ArrayHelper.RemoveAt(Data, ref Count, index, count);
    }

    public void RemoveAtSwapBack(int index)
    {
        ArrayHelper.RemoveAtSwapBack(Data, ref Count, index);
    }

    public int IndexOf(T element)
    {
        return Array.IndexOf(Data, element, 0, Count);
    }

    public bool Contains(T element)
    {
        return IndexOf(element) >= 0;
    }
    
    public void Clear()
    {
        // Only the live range is zeroed, so those slots drop their references. Capacity is kept.
        Array.Clear(Data, 0, Count);
        Count = 0;
    }

    public void Insert(int index, T item)
    {
        ArrayHelper.Insert(ref Data, ref Count, index, item);
    }

    public void Sort(IComparer<T> comparer)
    {
        Array.Sort(Data, 0, Count, comparer);
    }

    public void Sort()
    {
        Array.Sort(Data, 0, Count);
    }

    public ArraySlice<T>.Enumerator GetEnumerator()
    {
        // The enumerator captures Data and Count now, so elements added later are not seen.
        return new ArraySlice<T>.Enumerator(Data, 0, Count);
    }

    IEnumerator<T> IEnumerable<T>.GetEnumerator() => GetEnumerator();
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

    public static implicit operator ArraySlice<T>(ArrayList<T> list)
    {
        return new ArraySlice<T>(list.Data, 0, list.Count);
    }
}
