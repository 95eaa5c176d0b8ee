/*
 * Provides a struct enumerator over a window of an array, plus extension methods for ArrayReader,
 * ArraySlice and ArrayList. ArrayEnumerator keeps an index that starts one before the window and
 * an exclusive end index, and it returns itself from GetEnumerator so it can drive a foreach
 * directly. The ArrayList extensions work on the first Count elements of the list's Data, and
 * InsertSorted combines BinarySearch with Insert so a sorted list stays sorted.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public struct ArrayEnumerator<T> : IEnumerator<T>, IEnumerable<T>
{
    private T[] m_array;
    private int m_index;
    /// <summary>
    /// This is an exclusive end index, not a length: the three-argument constructor stores index +
    /// count.
    /// </summary>
    private int m_count;

    public T Current => m_array[m_index];
    
    public ArrayEnumerator(T[] array) : this(array, array.Length)
    {
    }
    
    public ArrayEnumerator(T[] array, int count)
    {
        m_array = array;
        m_index = -1;
        m_count = count;
    }

    /// <summary>
    /// Enumerates array[index] through array[index + count - 1]; for index 2 and count 3, MoveNext
    /// yields positions 2, 3 and 4 and returns false at 5.
    /// </summary>
    public ArrayEnumerator(T[] array, int index, int count)
    {
        m_array = array;
        m_index = index - 1;
        m_count = index + count;
    }
        
    public bool MoveNext()
    {
        m_index++;
        return m_index < m_count;
    }

    /// <summary>
    /// Returns a copy of the struct, so a foreach over it advances the copy and leaves this
    /// instance's position unchanged.
    /// </summary>
    public ArrayEnumerator<T> GetEnumerator()
    {
        return this;
    }

    object IEnumerator.Current => Current;

    void IEnumerator.Reset()
    {
        throw new NotSupportedException();
    }

    void IDisposable.Dispose()
    {
    }

    IEnumerator<T> IEnumerable<T>.GetEnumerator() => GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}


public static class ArrayExtensions
{
    public static ArrayReader<TBase> As<T, TBase>(this ArrayReader<T> reader) where T : class, TBase
    {
        return ArrayReader<TBase>.CreateFrom(reader);
    }

    public static ArraySlice<TBase> As<T, TBase>(this ArraySlice<T> slice) where T : class, TBase
    {
        return ArraySlice<TBase>.CreateFrom(slice);
    }

    /// <summary>
    /// Returns true when every element is null, and also when the reader is empty.
    /// </summary>
    public static bool IsEmptyOrDefault<T>(this ArrayReader<T> reader) where T : class
    {
        for (int i = 0; i < reader.Count; i++)
        {
            if (reader[i] != null)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Compares each element with all later ones through IndexOf, so the cost is quadratic in
    /// Count.
    /// </summary>
    public static bool IsDistinct<T>(this ArrayReader<T> array)
    {
        for (int i = 0; i < array.Count - 1; i++)
        {
            int index = array.IndexOf(array[i], i + 1, array.Count - 1 - i);
            
            if (index >= 0)
            {
                return false;
            }

        }

        return true;
    }

    public static bool Intersects<T>(this ArrayReader<T> array, ArrayReader<T> otherArray)
    {
        using(var enumerator = array.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                var item = enumerator.Current;
                
                if (otherArray.Contains(item))
                {
                    return true;
                }
            }
        }
        
        return false;
    }

    public static Span<T> AsSpan<T>(this ArrayList<T> arrayList)
    {
        return new Span<T>(arrayList.Data, 0, arrayList.Count);
    }
    
    public static ReadOnlySpan<T> AsReadOnlySpan<T>(this ArrayList<T> arrayList)
    {
        return new ReadOnlySpan<T>(arrayList.Data, 0, arrayList.Count);
    }
    
    public static ArrayReverseEnumerator<T> ReverseReader<T>(this ArrayList<T> arrayList)
    {
        return ArrayHelper.Reverse(arrayList.Data, arrayList.Count - 1);
    }

    /// <summary>
    /// The result follows Array.BinarySearch: the index of a match, or the bitwise complement of
    /// the insertion point when the item is absent. The list must already be sorted by the same
    /// comparer.
    /// </summary>
    public static int BinarySearch<T>(this ref ArrayList<T> arrayList, T item, IComparer<T> comparer)
    {
        return Array.BinarySearch(arrayList.Data, 0, arrayList.Count, item, comparer);
    }

    public static void AddRange<T, TEnumerator>(this ref ArrayList<T> arrayList, IEnumerator<T> enumerator) where TEnumerator : struct, IEnumerator<T>
    {
        while (enumerator.MoveNext())
        {
            arrayList.Add(enumerator.Current);
        }
    }


    /// <summary>
    /// For [1, 3, 5] and item 4, the search returns ~2, so the item is inserted at 2, giving [1, 3,
    /// 4, 5]. An equal item found at index i is inserted at i, ahead of that match.
    /// </summary>
    public static void InsertSorted<T>(this ref ArrayList<T> arrayList, T item, IComparer<T> comparer)
    {
        var index = arrayList.BinarySearch(item, comparer);

        if (index < 0)
        {
            arrayList.Insert(~index, item);
            return;
        }

        arrayList.Insert(index, item);
    }

    public static void InsertSorted<T>(this ref ArrayList<T> arrayList, T item) where T : IComparable<T>
    {
        InsertSorted(ref arrayList, item, ComparableComparer<T>.Instance);
    }
}
