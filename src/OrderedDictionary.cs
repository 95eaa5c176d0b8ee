/*
 * Keeps pairs in insertion order in an ArrayList and maps each key to its pair's index. Key lookup
 * is therefore a hash lookup, and enumeration, forward or reversed, follows the list. Add and
 * Clear change both structures together.
 */
using System.Collections.Generic;

/// <summary>
/// A dictionary that enumerates its pairs in insertion order.
/// </summary>
public class OrderedDictionary<TKey, TValue>
{
    private ArrayList<KeyValuePair<TKey, TValue>> m_pairs;
    private readonly Dictionary<TKey, int> m_keyToIndex;

    public int Count => m_pairs.Count;

    public TValue this[TKey key] => m_pairs[m_keyToIndex[key]].Value;

    /// <summary>
    /// The same pairs, last added first.
    /// </summary>
    public ArrayReverseEnumerator<KeyValuePair<TKey, TValue>> Reversed => m_pairs.ReverseReader();

    public OrderedDictionary(int capacity, IEqualityComparer<TKey> comparer)
    {
        m_pairs = new ArrayList<KeyValuePair<TKey, TValue>>(capacity);
        m_keyToIndex = new Dictionary<TKey, int>(capacity, comparer);
    }

    public void Add(TKey key, TValue value)
    {
        // The key goes in first, so a duplicate throws before the pair list grows; the stored
        // index is the count before the append.
        m_keyToIndex.Add(key, m_pairs.Count);
        m_pairs.Add(new KeyValuePair<TKey, TValue>(key, value));
    }

    public void Clear()
    {
        m_pairs.Clear();
        m_keyToIndex.Clear();
    }

    public ArraySlice<KeyValuePair<TKey, TValue>>.Enumerator GetEnumerator() => m_pairs.GetEnumerator();
}
