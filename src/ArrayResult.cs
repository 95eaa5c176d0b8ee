/*
 * Pairs an array with a count of valid leading entries, clamped to the array length; a count of 10
 * on an 8-slot array gives 8. Dispose zeroes those entries and resets this variable to default,
 * while other copies still hold the array.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public struct ArrayResult<T> : IDisposable, IEnumerable<T>
{
    public T[] Data;
    public int Count;

    public T this[int index] => Data[index];

    public ArrayResult(T[] data, int count)
    {
        Data = data;
        Count = Math.Min(count, Data.Length);
    }

    public void Dispose()
    {
        Array.Clear(Data, 0, Count);
        this = default;
    }

    public ArrayEnumerator<T> GetEnumerator() => new ArrayEnumerator<T>(Data, Count);

    IEnumerator<T> IEnumerable<T>.GetEnumerator() => GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
