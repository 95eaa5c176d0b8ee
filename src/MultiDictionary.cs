/*
 * Keeps several values per key: each key's values form a singly linked list threaded through one
 * shared Element array, and a Dictionary maps each key to that list's first index, last index and
 * count. Slots released by Remove are chained into a free list through the same Next field. Add
 * takes slots from that list first, then from the unused tail of the array, which doubles when
 * full. Enumeration walks the dictionary entries and wraps each one as a ValueList, which follows
 * Next links from FirstIndex until EndOfList. ValueList and the enumerators keep the array
 * reference they were built with, so an Add that grows the array leaves them holding the old one.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public class
    MultiDictionary<TKey, TValue>
    : IEnumerable<MultiDictionary<TKey, TValue>.ValueList>
{
    /// <summary>
    /// Zero is a valid index, so a -1 can represent the
    /// end of the list.
    /// </summary>
    public const int EndOfList = -1;
    
    // ========================================================== Inner structures

    [StructLayout(LayoutKind.Sequential)]
    public struct Element
    {
        public TValue Value;
        /// <summary>
        /// For a slot in use, the index of the next value of the same key, or EndOfList at the
        /// tail. For a freed slot, the index of the next free slot.
        /// </summary>
        public int Next;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct KeyInfo
    {
        /// <summary>
        /// A key added without values, or emptied while being kept, has EndOfList in both indices
        /// and a Count of zero.
        /// </summary>
        public int FirstIndex;
        public int LastIndex;
        public int Count;
    }

    public struct ValueList : IEnumerable<TValue>
    {
        public readonly TKey Key;
        Element[] m_elements;
        KeyInfo m_info;
        public int Count => m_info.Count;

        /// <summary>
        /// The KeyInfo is copied, so Count and the start of the walk stay as they were when the
        /// list was made.
        /// </summary>
        public ValueList(TKey key, Element[] elements, KeyInfo info)
        {
            this.Key = key;
            m_elements = elements;
            m_info = info;
        }

        public TValue[] ToArray()
        {
            TValue[] values = new TValue[m_info.Count];
            CopyTo(values);
            return values;
        }

        /// <summary>
        /// Writes from array index 0 in list order, so the array must hold at least Count items.
        /// </summary>
        public void CopyTo(TValue[] array)
        {
            int arrayIndex = 0;
            foreach (var value in this)
                array[arrayIndex++] = value;
        }

        public ValueEnumerator GetEnumerator()
            => new ValueEnumerator(m_elements, m_info.FirstIndex);
        IEnumerator<TValue> IEnumerable<TValue>.GetEnumerator()
            => GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            => GetEnumerator();
    }

    public struct ValueEnumerator : IEnumerator<TValue>
    {
        Element[] m_elements;
        int m_index;
        int m_nextIndex;
        public TValue Current => m_elements[m_index].Value;
        object System.Collections.IEnumerator.Current => Current;

        public ValueEnumerator(Element[] elements, int firstIndex)
        {
            m_elements = elements;
            m_index = EndOfList;
            m_nextIndex = firstIndex;
        }

        /// <summary>
        /// The following index is read one step ahead. For a list 3 → 7 → end: the first call sets
        /// index 3 and next 7, the second sets index 7 and next EndOfList, and the third returns
        /// false.
        /// </summary>
        public bool MoveNext()
        {
            if (m_nextIndex != EndOfList)
            {
                m_index = m_nextIndex;
                m_nextIndex = m_elements[m_index].Next;
                return true;
            }
            return false;
        }

        void IDisposable.Dispose()
        { }
        void System.Collections.IEnumerator.Reset()
        { throw new NotSupportedException(); }
    }

    public struct Enumerator
        : IEnumerator<ValueList>
    {
        Dictionary<TKey, KeyInfo>.Enumerator m_enumerator;
        Element[] m_elements;
        public ValueList Current
            => new ValueList(m_enumerator.Current.Key, m_elements, m_enumerator.Current.Value);
        object System.Collections.IEnumerator.Current => Current;


        /// <summary>
        /// Pairs the dictionary's enumerator with the element array, so each Current builds a
        /// ValueList from the entry's KeyInfo without copying any values.
        /// </summary>
        public Enumerator(MultiDictionary<TKey, TValue> multiDictionary)
        {
            m_enumerator = multiDictionary.m_keyLookup.GetEnumerator();
            m_elements = multiDictionary.m_elements;
        }

        public bool MoveNext()
            => m_enumerator.MoveNext();


        void IDisposable.Dispose()
        {
            m_enumerator.Dispose();
        }
        void System.Collections.IEnumerator.Reset()
        {
            // The boxed copy is reset, then stored back.
            System.Collections.IEnumerator enumerator = m_enumerator;
            enumerator.Reset();
            m_enumerator = (Dictionary<TKey, KeyInfo>.Enumerator)enumerator;
        }
    }

    /// <summary>
    /// Gives lookup, counts and enumeration but no Add or Remove. The implicit conversion lets a
    /// MultiDictionary be passed wherever a Reader is expected.
    /// </summary>
    public struct Reader : IEnumerable<ValueList>
    {
        MultiDictionary<TKey, TValue> m_multiDictionary;
        public int KeyCount => m_multiDictionary.KeyCount;
        public int Count => m_multiDictionary.Count;

        public
            Reader(
                MultiDictionary<TKey, TValue> multidictionary
            )
        {
            m_multiDictionary = multidictionary;
        }

        public bool TryGetValues(
            TKey key,
            out ValueList list
        )
            => m_multiDictionary.TryGetValues(key, out list);

        public Enumerator GetEnumerator()
            => m_multiDictionary.GetEnumerator();
        System.Collections.IEnumerator
            System.Collections.IEnumerable.GetEnumerator()
            => GetEnumerator();
        IEnumerator<ValueList>
            IEnumerable<ValueList>.GetEnumerator()
            => GetEnumerator();


        public static implicit operator Reader(
            MultiDictionary<TKey, TValue> dictionary
        )
            => new Reader(dictionary);
    }
    
    // ==================================================================== Meat
    // Structure
    Dictionary<TKey, KeyInfo> m_keyLookup;
    /// <summary>
    /// Every slot below m_firstUnusedSlot is either in exactly one key's list or in the free list.
    /// Slots at or above it have never been handed out.
    /// </summary>
    Element[] m_elements;
    int m_firstUnusedSlot;
    /// <summary>
    /// Head of the chain of freed slots, linked through Element.Next.
    /// </summary>
    int m_freeList = EndOfList;

    // Nice-to-have functions
    int m_count;
    public int KeyCount => m_keyLookup.Count;
    /// <summary>
    /// Number of values, not keys
    /// </summary>
    public int Count => m_count;
    public Reader Data => new Reader(this);


    public
        MultiDictionary(
            int keyCapacity = 0,
            int valueCapacity = 0,
            IEqualityComparer<TKey> comparer = null
        )
    {
        m_keyLookup = new Dictionary<TKey, KeyInfo>(keyCapacity, comparer);
        
        m_elements = valueCapacity > 0 ? new Element[valueCapacity]
            : EmptyArray<Element>.Value;
    }


    /// <summary>
    /// Registers the key with an empty list. Returns false when the key already exists, and its
    /// values stay untouched.
    /// </summary>
    public bool Add(TKey key)
        => m_keyLookup.TryAdd(key, new KeyInfo
        {
            FirstIndex = EndOfList,
            LastIndex = EndOfList,
            Count = 0,
        });

    /// <summary>
    /// Appends the value at the key's tail and returns true only when the key was new, not whether
    /// the value was stored.
    /// </summary>
    public bool Add(TKey key, TValue value)
    {
        bool neededAdd
            = !m_keyLookup.TryGetValue(key, out KeyInfo info);

        // The slot is taken before any array write, because PopFreeList may replace m_elements
        // with a larger array.
        int index = PopFreeList();

        // A negative FirstIndex covers keys that exist with no values, from Add(key) or from a
        // removal that kept the empty key.
        if (neededAdd || info.FirstIndex < 0)
        {
            info.FirstIndex = index;
            info.Count = 1;
        }
        else
        {
            m_elements[info.LastIndex].Next = index;
            info.Count++;
        }
        
        m_elements[index] = new Element
        {
            Value = value,
            Next = EndOfList,
        };

        info.LastIndex = index;
        // KeyInfo is a struct held by value in the dictionary, so the changed copy has to be
        // written back.
        m_keyLookup[key] = info;
        m_count++;
        return neededAdd;
    }

    public void Clear()
    {
        // Only slots below m_firstUnusedSlot were ever written, so clearing that range drops every
        // stored value while keeping the array's capacity.
        Array.Clear(m_elements, 0, m_firstUnusedSlot);
        m_keyLookup.Clear();
        m_freeList = EndOfList;
        m_firstUnusedSlot = 0;
        m_count = 0;
    }

    public bool TryGetValues(TKey key, out ValueList list)
    {
        if (m_keyLookup.TryGetValue(key, out KeyInfo info))
        {
            list = new ValueList(key, m_elements, info);
            return true;
        }
        list = default(ValueList);
        return false;
    }

    /// <summary>
    /// Drops the key and returns each of its slots to the free list. The values are appended to
    /// removedValues in list order when it is not null.
    /// </summary>
    public bool Remove(
        TKey key,
        List<TValue> removedValues
    )
    {
        if (m_keyLookup.Remove(key, out KeyInfo info))
        {
            int index = info.FirstIndex;
            for (; index >= 0;)
            {
                var element = m_elements[index];
                removedValues?.Add(element.Value);
                
                m_count--;
                
                // Next is read before PushFreeList overwrites the slot with the free-list link.
                int nextIndex = element.Next;
                PushFreeList(index);
                index = nextIndex;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Unlinks only the first value equal to the given one. With removeEmptyKey false, the key
    /// remains with an empty list.
    /// </summary>
    public bool Remove(
        TKey key,
        TValue value,
        IEqualityComparer<TValue> valueComparer = null,
        bool removeEmptyKey = true)
    {
        // Keys with no values return false without walking.
        if (m_keyLookup.TryGetValue(key, out KeyInfo info) && info.Count > 0)
        {
            if (valueComparer == null)
                valueComparer = EqualityComparer<TValue>.Default;

            int previousIndex = EndOfList;
            int index = info.FirstIndex;
            while (index != EndOfList)
            {
                Element element = m_elements[index];
                if (valueComparer.Equals(element.Value, value))
                {
                    info.Count--;
                    m_count--;
                    if (previousIndex == EndOfList)
                        info.FirstIndex = element.Next;
                    else
                        m_elements[previousIndex].Next = element.Next;

                    // Removing the tail makes the previous slot the new tail. With no previous
                    // slot this stores EndOfList.
                    if (element.Next == EndOfList)
                        info.LastIndex = previousIndex;

                    // When the last value goes, FirstIndex becomes element.Next and LastIndex
                    // becomes previousIndex, both EndOfList, so the kept key matches the empty
                    // state that Add(key) creates.
                    PushFreeList(index);
                    if (info.Count == 0 & removeEmptyKey)
                        m_keyLookup.Remove(key);
                    else
                        m_keyLookup[key] = info;
                    return true;
                }
                previousIndex = index;
                index = element.Next;
            }
        }
        return false;
    }


    int PopFreeList()
    {
        // A freed slot is reused before the array grows any further.
        if (m_freeList >= 0)
        {
            int result = m_freeList;
            m_freeList = m_elements[m_freeList].Next;
            return result;
        }
        // Growth doubles the array, with a minimum of 4: lengths go 0 → 4 → 8 → 16.
        if (m_firstUnusedSlot >= m_elements.Length)
            Array.Resize(
                ref m_elements,
                Math.Max(4, m_elements.Length * 2)
            );
        return m_firstUnusedSlot++;
    }

    void PushFreeList(int index)
    {
        // The value is reset to default so the slot no longer holds a reference, and the slot
        // becomes the new free-list head.
        m_elements[index] = new Element { Value = default(TValue), Next = m_freeList };
        m_freeList = index;
    }

    public Enumerator GetEnumerator()
        => new Enumerator(this);
    System.Collections.IEnumerator
        System.Collections.IEnumerable.GetEnumerator()
        => GetEnumerator();
    IEnumerator<ValueList>
        IEnumerable<ValueList>.GetEnumerator()
        => GetEnumerator();
}
