/*
 * An index-addressed store over a public array that grows on write: setting or reserving index i
 * makes sure the array holds at least i+1 slots. Reads past the end can go through
 * GetValueOrDefault to get a fallback. Enumeration covers every slot up to the array length,
 * including unset slots that hold default.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class ArrayStore<T>: IEnumerable<T>, IClearable
{
    public T[] Data;

    public int Length => Data.Length;

    public T this[int index]
    {
        get => Data[index];
        set
        {
            Reserve(index+1);
            Data[index] = value;
        }
    }

    public ArrayStore()
    {
	    Data = EmptyArray<T>.Value;
    }

    public ArrayStore(T[] data)
    {
        Data = data;
    }

    public ArrayStore(int capacity){
        Data = new T[capacity];
    }

    public ArrayStore(Dictionary<int, T> values, int capacity = 0)
    {
        Data = capacity > 0 ? new T[capacity] : EmptyArray<T>.Value;

        foreach (var pair in values)
        {
            Add(pair.Key, pair.Value);
        }
    }

    public void Add(int index, T item)
    {
        this[index] = item;
    }

    /// <summary>
    /// The ref goes stale if a later write or Reserve replaces Data.
    /// </summary>
    public ref T GetOrAdd(int index)
    {
        Reserve(index + 1);
        return ref Data[index];
    }

    public void Clear(){
        Array.Clear(Data, 0, Data.Length);
    }

    public void Clear(int index, int count)
    {
        Array.Clear(Data, index, count);
    }

    public void CopyFrom(T[] data)
    {
        Reserve(data.Length);
        Array.Copy(data, Data, data.Length);
        // Zeroes the slots past the copied data so that nothing from before the copy remains.
        Array.Clear(Data, data.Length, Data.Length - data.Length);
    }

    public void Reserve(int capacity)
    {
        // Grows to the larger of the request and double the current length. Length 4 reserving 10
        // gives 10, and length 8 reserving 9 gives 16.
        if (Data.Length < capacity)
            Array.Resize(ref Data, Math.Max(capacity, Data.Length*2));
    }

    public void Resize(int newSize)
    {
        Array.Resize(ref Data, newSize);
    }

    public T GetValueOrDefault(int index, T defaultValue = default)
    {
        if (Data.Length <= index)
            return defaultValue;
        
        return Data[index];
    }

    public ArrayEnumerator<T> GetEnumerator()
    {
        return new ArrayEnumerator<T>(Data, Data.Length);
    }

    IEnumerator<T> IEnumerable<T>.GetEnumerator() => GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
