/*
 * Stores key/value pairs in two parallel arrays kept in insertion order and finds keys by linear
 * search. Lookups go through TryGetIndex, whose index addresses both arrays at once. The ref
 * indexer appends a default value for an unknown key through Append, which grows both arrays
 * together. ArrayDictionaryEnumerator walks the pairs by index through the Keys and Values spans,
 * and ArrayDictionaryReader wraps a dictionary to offer lookups that never insert.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

public class ArrayDictionary<TKey, TValue> : IEnumerable<(TKey key, TValue value)>
{
    /// <summary>
    /// Parallel to m_keys: slot i of each array holds one pair, and only the first m_count slots
    /// are live; the rest is spare capacity.
    /// </summary>
    private TValue[] m_values;
    private TKey[] m_keys;
    private int m_count;
    private IEqualityComparer<TKey> m_comparer;

    /// <summary>
    /// Writable view over the live values, so callers can change values in place; it covers only
    /// the first m_count slots.
    /// </summary>
    public Span<TValue> Values => new Span<TValue>(m_values, 0, m_count);
    public ReadOnlySpan<TKey> Keys => new ReadOnlySpan<TKey>(m_keys, 0, m_count);
    public int Count => m_count;
    public IEqualityComparer<TKey> Comparer => m_comparer;

    public ArrayDictionary() : this(0)
    {
    }

    public ArrayDictionary(int capacity) : this(capacity, null)
    {
    }

    public ArrayDictionary(IEqualityComparer<TKey> comparer) : this(0, comparer)
    {
    }

    public ArrayDictionary(int capacity, IEqualityComparer<TKey> comparer)
    {
        m_count = 0;

        // A capacity of 0 starts with the shared EmptyArray values instead of allocating, and
        // Append grows the arrays from there.
        if (capacity == 0)
        {
            m_values = EmptyArray<TValue>.Value;
            m_keys = EmptyArray<TKey>.Value;
        }
        else
        {
            m_values = new TValue[capacity];
            m_keys = new TKey[capacity];
        }

        // With a null comparer, TryGetIndex falls back to Array.IndexOf, which uses the default
        // equality of TKey.
        m_comparer = comparer;
    }

    /// <summary>
    /// Returns a reference into the value array so callers can read or assign in place, and a
    /// missing key is first appended with default(TValue). The reference points into the array
    /// current at the call, so it should not be kept across another insertion, which may replace
    /// the arrays when they grow.
    /// </summary>
    public ref TValue this[TKey key]
    {
        get
        {
            if (TryGetIndex(key, out var index))
            {
                return ref m_values[index];
            }

            Append(key, default);
            return ref m_values[m_count - 1];
        }
    }

    public bool TryGetValue(TKey key, out TValue value)
    {
        if (TryGetIndex(key, out var index))
        {
            value = m_values[index];
            return true;
        }

        value = default(TValue);
        return false;
    }

    public ArrayDictionaryEnumerator<TKey, TValue> GetEnumerator()
    {
        return new ArrayDictionaryEnumerator<TKey, TValue>(this);
    }

    public void Clear()
    {
        // Only the live slots are cleared, releasing any references held there; the arrays keep
        // their size for reuse.
        Array.Clear(this.m_keys, 0, m_count);
        Array.Clear(this.m_values, 0, m_count);
        m_count = 0;
    }

    public bool Contains(TKey key)
    {
        return TryGetIndex(key, out _);
    }

    IEnumerator<(TKey, TValue)> IEnumerable<(TKey key, TValue value)>.GetEnumerator()
    {
        return GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <summary>
    /// Scans the live keys from index 0, so the cost grows with Count and the first matching slot
    /// wins; on a miss, index is -1.
    /// </summary>
    public bool TryGetIndex(TKey key, out int index)
    {
        if (m_comparer == null)
        {
            index = Array.IndexOf(m_keys, key, 0, m_count);
            return index >= 0;
        }

        var comparer = m_comparer;
        var keys = m_keys;

        for (int i = 0; i < m_count; i++)
        {
            if (comparer.Equals(keys[i], key))
            {
                index = i;
                return true;
            }
        }

        index = -1;
        return false;
    }

    private void Append(TKey key, TValue value)
    {
        // Both arrays grow to the same capacity, which keeps slot indexes aligned before the new
        // pair is written at m_count.
        ArrayHelper.EnsureCapacity(ref m_values, m_count + 1);
        ArrayHelper.EnsureCapacity(ref m_keys, m_count + 1);
        m_keys[m_count] = key;
        m_values[m_count] = value;
        m_count++;
    }
}

/// <summary>
/// Index-based enumerator that starts at -1; each Current reads the live spans, and MoveNext reads
/// Count again on every call.
/// </summary>
public struct ArrayDictionaryEnumerator<TKey, TValue> : IEnumerator<(TKey key, TValue value)>
{
    private ArrayDictionary<TKey, TValue> m_dictionary;
    private int m_current;

    public (TKey key, TValue value) Current => (m_dictionary.Keys[m_current], m_dictionary.Values[m_current]);

    object IEnumerator.Current => Current;

    public ArrayDictionaryEnumerator(ArrayDictionary<TKey, TValue> dictionary)
    {
        m_dictionary = dictionary;
        m_current = -1;
    }

    public bool MoveNext()
    {
        m_current++;
        return m_current < m_dictionary.Count;
    }

    void IEnumerator.Reset()
    {
        m_current = -1;
    }

    void IDisposable.Dispose()
    {
    }
}


public struct ArrayDictionaryReader<TKey, TValue>
{
    private readonly ArrayDictionary<TKey, TValue> m_dictionary;

    public ReadOnlySpan<TKey> Keys => m_dictionary.Keys;
    public ReadOnlySpan<TValue> Values => m_dictionary.Values;

    public int Count => m_dictionary.Count;

    /// <summary>
    /// Unlike the dictionary's ref indexer, a missing key yields default(TValue) and nothing is
    /// added.
    /// </summary>
    public TValue this[TKey key]
    {
        get
        {
            if (!m_dictionary.TryGetValue(key, out var value))
            {
                return default;
            }

            return value;
        }
    }

    public ArrayDictionaryReader(ArrayDictionary<TKey, TValue> dictionary)
    {
        m_dictionary = dictionary;
    }

    public bool TryGetValue(TKey key, out TValue value)
    {
        return m_dictionary.TryGetValue(key, out value);
    }

    public bool TryGetIndex(TKey key, out int index)
    {
        return m_dictionary.TryGetIndex(key, out index);
    }

    /// <summary>
    /// Lets an ArrayDictionary be passed wherever a reader is expected, which exposes lookups
    /// without the inserting indexer.
    /// </summary>
    public static implicit operator ArrayDictionaryReader<TKey, TValue>(ArrayDictionary<TKey, TValue> dictionary)
    {
        return new ArrayDictionaryReader<TKey, TValue>(dictionary);
    }
}
