/*
 * Exercises the collection types and helpers one fact at a time: weighted draws, a dictionary
 * whose indexer adds missing keys, id reuse, a wrapping queue, a growable stack and store, a
 * multi-value dictionary, and token-scoped stacks. It also covers extension methods over the
 * standard collections, hash sets, spans and debug views. Within a fact each call acts on the
 * state left by the calls before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rock.Collections.Internals;
using Xunit;

namespace Rock.Tests
{
    public class CollectionTests
    {
        [Fact]
        public void WeightedVariations_RemoveDrawsFromAddedEntries()
        {
            var variations = new WeightedVariations(new WeightedVariation[8]);
            variations.Add(10, 1);
            variations.Add(11, 2);
            variations.Add(12, 3);

            // The weights 1, 2 and 3 total 6. A draw of 0.99 picks 12, the last entry added, and
            // each removal takes that entry's weight off the total: 6, then 3, then 2, then 0. A
            // draw of 0 picks the first entry left.
            Assert.Equal(12, variations.Remove(0.99f));
            Assert.Equal((2, 3f), (variations.Count, variations.TotalWeight));
            Assert.Equal(10, variations.Remove(0f));
            Assert.Equal((1, 2f), (variations.Count, variations.TotalWeight));
            Assert.Equal(11, variations.Remove(0f));
            Assert.Equal((0, 0f), (variations.Count, variations.TotalWeight));

            var full = new WeightedVariations(new WeightedVariation[2]);
            full.Add(1, 1);
            full.Add(2, 1);
            // The two-slot array sets the capacity, and removing one entry frees a slot for the
            // third Add.
            full.Remove(0f);
            full.Add(3, 1);
            Assert.Equal(2, full.Count);
        }

        [Fact]
        public void ArrayDictionary_AddsOnReadAndKeepsOrder()
        {
            var dictionary = new ArrayDictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            dictionary["b"] = 2;
            dictionary["a"] = 1;
            // The case-insensitive comparer makes B find b, so += reads 2 and writes 12, and the
            // key keeps its first spelling. Enumeration keeps insertion order.
            dictionary["B"] += 10;
            ArrayDictionaryReader<string, int> reader = dictionary;

            Assert.Equal(new[] { ("b", 12), ("a", 1) }, dictionary.ToArray());
            Assert.True(dictionary.TryGetValue("A", out var value) && value == 1);
            Assert.False(dictionary.TryGetValue("c", out _));
            // A read through the reader returns the default without adding a key, so the count
            // stays 2. The dictionary's own indexer adds c with 0, which raises the count to 3;
            // the reader shares that storage and sees the later Clear.
            Assert.Equal(0, reader["c"]);
            Assert.Equal(2, reader.Count);
            Assert.Equal(0, dictionary["c"]);
            Assert.Equal(3, dictionary.Count);

            dictionary.Clear();
            Assert.False(dictionary.Contains("a"));
            Assert.Equal(0, reader.Count);
        }

        [Fact]
        public void ArrayIndex_ReusesMostRecentlyRemovedIds()
        {
            var index = new ArrayIndex<string>(1);
            Assert.Equal(0, index.Add("a"));
            Assert.Equal(1, index.Add("b"));
            Assert.Equal(2, index.Add("c"));
            // Ids count up from 0. Removed ids are handed out again newest first: after 0 and then
            // 2 are freed, the next adds get 2, then 0, then the new id 3. A freed id reads null.
            index.Remove(0);
            index.Remove(2);
            Assert.Equal(1, index.Count);
            Assert.Null(index.Get(2));

            Assert.Equal(2, index.Add("d"));
            Assert.Equal(0, index.Add("e"));
            Assert.Equal(3, index.Add("f"));
            Assert.Equal(4, index.Count);

            index.Clear();
            Assert.Equal(0, index.Count);
            Assert.Equal(0, index.Add("g"));
        }

        [Fact]
        public void ArrayQueue_KeepsOrderAcrossWrapAndGrowth()
        {
            var queue = new ArrayQueue<int>(4);
            Assert.Throws<InvalidOperationException>(() => queue.Dequeue());
            Assert.Throws<InvalidOperationException>(() => queue.Front);
            Assert.Throws<InvalidOperationException>(() => queue.Back);
            Assert.False(queue.TryDequeue(out _));

            for (int i = 1; i <= 4; i++)
                queue.Enqueue(i);
            Assert.Equal(1, queue.Dequeue());
            // Dequeue(2) drops 2 and 3 at once. With the head at slot 3, 5 and 6 wrap into slots 0
            // and 1 and leave the tail at 2; slot 2, which held 3, was zeroed when 3 was removed.
            queue.Dequeue(2);
            queue.Enqueue(5);
            queue.Enqueue(6);
            Assert.Equal((3, 2), (queue.HeadIndex, queue.TailIndex));
            Assert.Equal(new[] { 4, 5, 6 }, queue.ToArray());
            Assert.Equal(0, queue.Elements[2]);

            queue.Enqueue(7);
            // 7 fills the last free slot. 8 finds all four slots in use, so capacity doubles to 8
            // and the items are laid out from slot 0 in queue order, giving head 0 and tail 5.
            queue.Enqueue(8);
            Assert.Equal((8, 0, 5), (queue.Capacity, queue.HeadIndex, queue.TailIndex));
            Assert.Equal((4, 8), (queue.Front, queue.Back));
            Assert.Equal(6, queue[2]);
            Assert.True(queue.TryDequeue(out var first) && first == 4);
            // Asking for five of four items throws and leaves all four in the queue.
            Assert.Throws<InvalidOperationException>(() => queue.Dequeue(5));
            Assert.Equal(new[] { 5, 6, 7, 8 }, queue.ToArray());
        }

        [Fact]
        public void ArrayStackAndStore_GrowAsNeeded()
        {
            var stack = new ArrayStack<string>(0);
            for (int i = 0; i < 5; i++)
                stack.Push(i.ToString());
            Assert.Equal((5, 8), (stack.Count, stack.Capacity));
            Assert.Equal("4", stack.Peek());
            Assert.Equal("4", stack.Pop());
            Assert.Equal("3", stack.Pop());
            // Each Pop clears its slot, so slot 3, which held "3", reads null.
            Assert.Null(stack.Elements[3]);
            Assert.Equal(3, stack.Count);

            var store = new ArrayStore<int>(2);
            // Writing index 5 grows the store to length 6, but reading past the length throws;
            // GetValueOrDefault returns the fallback there instead.
            store[5] = 7;
            Assert.Equal(6, store.Length);
            Assert.Throws<IndexOutOfRangeException>(() => store[6]);
            Assert.Equal(-1, store.GetValueOrDefault(6, -1));
            Assert.Equal(7, store.GetValueOrDefault(5));
            // GetOrAdd grows the store to 14 and returns a reference to the element, so the
            // assignment stores 3 in place.
            store.GetOrAdd(13) = 3;
            Assert.Equal((14, 3), (store.Length, store[13]));

            store.CopyFrom(new[] { 1, 2 });
            // After CopyFrom the 7 and 3 written earlier are gone, and Resize(1) keeps only the
            // first element.
            Assert.Equal(new[] { 1, 2 }, store.Where(x => x != 0));
            store.Resize(1);
            Assert.Equal(new[] { 1 }, store.ToArray());
        }

        [Fact]
        public void MultiDictionary_KeepsValuesPerKey()
        {
            var dictionary = new MultiDictionary<string, int>();
            dictionary.Add("a", 1);
            dictionary.Add("b", 2);
            // Add returns true only when the key is new, and a value-less Add creates the key with
            // an empty list. Count counts the values 1, 2 and 3, while KeyCount counts the keys a,
            // b and c.
            Assert.False(dictionary.Add("a", 3));
            Assert.True(dictionary.Add("c"));
            Assert.False(dictionary.Add("c"));
            Assert.Equal((3, 3), (dictionary.Count, dictionary.KeyCount));

            MultiDictionary<string, int>.Reader reader = dictionary;
            Assert.True(reader.TryGetValues("a", out var values));
            Assert.Equal(new[] { 1, 3 }, values.ToArray());
            // A key with no values still reports true, with an empty list; only an absent key
            // reports false.
            Assert.True(reader.TryGetValues("c", out var empty) && empty.Count == 0);
            Assert.False(reader.TryGetValues("x", out _));

            Assert.True(dictionary.Remove("a", 3));
            // With removeEmptyKey false, b stays as a key with an empty list, so removing 2 again
            // fails. By default, removing a's last value drops the key too.
            Assert.True(dictionary.Remove("b", 2, removeEmptyKey: false));
            Assert.False(dictionary.Remove("b", 2));
            Assert.True(dictionary.Data.TryGetValues("b", out var emptied) && emptied.Count == 0);
            Assert.True(dictionary.Remove("a", 1));
            Assert.False(dictionary.Data.TryGetValues("a", out _));

            dictionary.Add("b", 4);
            dictionary.Add("b", 5);
            dictionary.Add("b", 6);
            dictionary.Add("d", 7);
            var removed = new List<int>();
            // Removing by key passes its values to the list in order and drops the key. 7 under d
            // is then the only value, and c and d are the two keys left.
            Assert.True(dictionary.Remove("b", removed));
            Assert.Equal(new[] { 4, 5, 6 }, removed);
            Assert.Equal((1, 2), (dictionary.Count, reader.KeyCount));
            Assert.Equal(new[] { "c:", "d:7" }, reader.Select(list => list.Key + ":" + string.Join(",", list)).OrderBy(x => x));

            dictionary.Add("e", 8);
            dictionary.Add("e", 9);
            Assert.True(dictionary.Data.TryGetValues("e", out var reused));
            // A key added after these removals holds only its own values, with none left over from
            // the lists of removed keys.
            Assert.Equal(new[] { 8, 9 }, reused.ToArray());
        }

        [Fact]
        public void PushStackAndTextStack_TokensPopBack()
        {
            var stack = new PushStack<int>(1);
            stack.Push(1);
            using (stack.GetToken())
            {
                stack.Push(2);
                // The token from Push restores the count from before 3 was pushed, so disposing it
                // also removes 4; the outer token then restores the count of 1.
                using (stack.Push(3))
                    stack.Push(4);
                Assert.Equal(2, stack.Count);
            }
            Assert.Equal(1, stack.Count);
            stack.Reserve(10);
            Assert.Equal(1, stack.Data[0]);
            // Reserve keeps the live item, and slot 1, which held 2, reads 0.
            Assert.Equal(0, stack.Data[1]);

            var text = new TextStack(2);
            using (text.Push("abc", out var first))
            {
                text.Push(new Rock.Text.StringSpan("xyz", 1, 2), out var second);
                Assert.Equal("abc", first.ToString());
                Assert.Equal("yz", second.ToString());
                // Each pushed piece comes back as a span over the stack's buffer, and Count is in
                // characters: 3 for abc plus 2 for yz. Disposing the first token removes both
                // pieces.
                Assert.Same(text.Data, second.Array);
                Assert.Equal(5, text.Count);
            }
            Assert.Equal(0, text.Count);
        }

        [Fact]
        public void CollectionExtensions_AddClearAndCompare()
        {
            ICollection<int> collection = new List<int>();
            collection.AddRange(1, 2);
            collection.AddRange(new[] { 3 });
            collection.AddRange(new[] { 4 }.GetArrayEnumerator());
            Assert.Equal(new[] { 1, 2, 3, 4 }, collection);
            // Temporary throws on this collection of four items; the calls below apply it to an
            // empty list. On dispose it empties the list, zeroes the array, empties the ArrayList
            // and zeroes the ArrayStore.
            Assert.Throws<InvalidOperationException>(() => collection.Temporary());
            Assert.True(collection.SetEquals(new HashSet<int> { 4, 3, 2, 1 }));
            Assert.False(collection.SetEquals(new HashSet<int> { 1, 2, 3, 5 }));
            // Wrap(-2) moves the start back by two, so the item at index 2 comes first.
            Assert.Equal(new[] { 3, 4, 1, 2 }, ((IList<int>)collection).Wrap(-2));

            var scratch = new List<int>();
            using (scratch.Temporary())
                scratch.Add(1);
            Assert.Empty(scratch);
            var array = new[] { 1, 2 };
            using (array.Temporary()) { }
            Assert.Equal(new[] { 0, 0 }, array);

            var stack = new Stack<int>(new[] { 1 });
            // Called through the class because an instance method of the same name would be chosen
            // over an extension method.
            Assert.True(CollectionExtensions.TryPop(stack, out var popped) && popped == 1);
            Assert.False(CollectionExtensions.TryPop(stack, out _));
            var queue = new Queue<int>(new[] { 2 });
            Assert.True(CollectionExtensions.TryDequeue(queue, out var dequeued) && dequeued == 2);
            Assert.False(CollectionExtensions.TryDequeue(queue, out _));

            var list = new ArrayList<int>(2);
            using (list.Temporary())
                list.Add(1);
            Assert.Equal(0, list.Count);
            var store = new ArrayStore<int>(new[] { 1, 2 });
            using (store.Temporary()) { }
            Assert.Equal(new[] { 0, 0 }, store.Data);
        }

        [Fact]
        public void EnumerableAndEnumeratorExtensions()
        {
            IEnumerable<string> words = new List<string> { "a", "b" };
            Assert.Equal("a, b", words.JoinString());
            Assert.Equal("a-b", new[] { "a", "b" }.JoinString("-"));
            // An empty sequence or array gives defaultStr. JoinString with no separator uses a
            // comma and a space.
            Assert.Equal("none", Enumerable.Empty<string>().JoinStringOrDefault(defaultStr: "none"));
            Assert.Equal("none", new string[0].JoinStringOrDefault(defaultStr: "none"));
            Assert.True(words.HasUniqueElements());
            Assert.False(new[] { "a", "A" }.HasUniqueElements(StringComparer.OrdinalIgnoreCase));
            var seen = new List<string>();
            words.Foreach(seen.Add);
            Assert.Equal(words, seen);

            Assert.True(new[] { 1, 2, 2 }.IsSorted(Comparer<int>.Default));
            // Equal neighbours count as sorted unless requireUniqueCompareValues is set, and
            // reverse checks for descending order.
            Assert.False(new[] { 1, 2, 2 }.IsSorted(Comparer<int>.Default, requireUniqueCompareValues: true));
            Assert.True(new[] { 3, 2, 1 }.IsSorted(Comparer<int>.Default, reverse: true));
            Assert.False(new[] { 3, 2, 1 }.IsSorted(Comparer<int>.Default));

            Assert.True(new[] { "a", "b" }.EqualsEnumerator(new[] { "A", "B" }.GetArrayEnumerator(), StringComparer.OrdinalIgnoreCase));
            Assert.False(new[] { "a" }.EqualsEnumerator(new[] { "a", "b" }.GetArrayEnumerator()));
            EqualityComparison<int> sameParity = (x, y) => x % 2 == y % 2;
            // sameParity treats 1 and 3, and 2 and 4, as equal. A shorter sequence does not match,
            // and a null comparison is accepted.
            Assert.True(EnumeratorExtensions.EqualsEnumerator(new[] { 1, 2 }.GetArrayEnumerator(), new[] { 3, 4 }.GetArrayEnumerator(), sameParity));
            Assert.False(EnumeratorExtensions.EqualsEnumerator(new[] { 1, 2 }.GetArrayEnumerator(), new[] { 1 }.GetArrayEnumerator(), sameParity));
            Assert.True(EnumeratorExtensions.EqualsEnumerator(new[] { 1 }.GetArrayEnumerator(), new[] { 1 }.GetArrayEnumerator(), (EqualityComparison<int>)null));
        }

        [Fact]
        public void DictionaryExtensions_ReadMergeAndCopy()
        {
            var dictionary = new Dictionary<string, int> { ["a"] = 1, ["b"] = 2 };
            Assert.Equal(-1, DictionaryExtensions.GetValueOrDefault(dictionary, "x", -1));
            Assert.Equal(0, DictionaryExtensions.GetValueOrDefault(dictionary, "x"));

            var lists = new Dictionary<string, List<int>>();
            // This Add appends to the list stored under the key and creates the list on first use.
            lists.Add("k", 1);
            lists.Add("k", 2);
            Assert.Equal(new[] { 1, 2 }, lists["k"]);

            // Merge builds a new dictionary in which the right-hand value wins for a shared key,
            // and the source keeps its 2. Merging null with null gives an empty result, and
            // merging into null returns a new dictionary rather than the argument.
            var merged = dictionary.Merge(new Dictionary<string, int> { ["b"] = 3 });
            Assert.Equal(new[] { 1, 3 }, new[] { merged["a"], merged["b"] });
            Assert.Equal(2, dictionary["b"]);
            Assert.Empty(((Dictionary<string, int>)null).Merge(null));
            Assert.NotSame(dictionary, DictionaryExtensions.Merge(null, dictionary));
            Assert.Equal(new[] { "a1", "b2" }, dictionary.ToArray(pair => pair.Key + pair.Value));

            IDictionary<string, int> asInterface = dictionary.Clone();
            Assert.True(asInterface.Contains(new KeyValuePair<string, int>("a", 1)));
            // The pair forms of Contains and Remove match the value as well as the key, so
            // removing a with 2 fails. CopyTo then writes the one pair left, b, at index 1.
            Assert.False(asInterface.Remove(new KeyValuePair<string, int>("a", 2)));
            Assert.True(asInterface.Remove(new KeyValuePair<string, int>("a", 1)));
            var pairs = new KeyValuePair<string, int>[2];
            asInterface.CopyTo(pairs, 1);
            Assert.Equal("b", pairs[1].Key);

            var created = new Dictionary<int, List<int>>();
            Assert.Same(created.GetOrCreate(1), created.GetOrCreate(1));
            var overwritten = new[] { "a", "bb", "cc" }.ToDictionaryOverwrite(s => s.Length, s => s);
            // Later items win on a repeated key: bb and cc both have length 2, so cc is kept. A
            // null source gives an empty dictionary.
            Assert.Equal("cc", overwritten[2]);
            Assert.Empty(((string[])null).ToDictionaryOverwrite(s => s, s => s));

            var added = dictionary.CloneAndAdd("c", 3);
            Assert.Equal((3, 2), (added.Count, dictionary.Count));
            Assert.Throws<ArgumentException>(() => dictionary.CloneAndAdd("a", 3));
            // CloneAndAdd leaves the source at two pairs and throws on an existing key.
            // RemoveFirst takes the first pair enumerated, a with 1, and returns false on an empty
            // dictionary.
            Assert.True(added.RemoveFirst(out var key, out var value));
            Assert.Equal(("a", 1), (key, value));
            Assert.False(added.ContainsKey("a"));
            Assert.False(new Dictionary<int, int>().RemoveFirst(out _, out _));

            Assert.Equal(dictionary, dictionary.Where(pair => pair.Value > 0).ToDictionaryEnumerable());
        }

        [Fact]
        public void HashsetExtensions_ReadAndEditSets()
        {
            var set = new HashSet<int> { 7 };
            Assert.Equal(7, set.FirstOrDefault());
            Assert.Equal(7, new HashSetReader<int>(set).FirstOrDefault());
            Assert.Equal(0, new HashSet<int>().FirstOrDefault());
            // Set adds or removes the item according to its flag and returns true only when
            // membership changed.
            Assert.True(set.Set(8, true));
            Assert.False(set.Set(8, true));
            Assert.True(set.Set(8, false));
            Assert.True(set.RemoveFirst(out var item) && item == 7);
            Assert.False(set.RemoveFirst(out _));
            set.Add(9);
            Assert.Equal(9, set.RemoveFirst());
            Assert.Empty(set);

            Assert.True(((HashSet<int>)null).EqualsHashset(null));
            Assert.False(new HashSet<int> { 1 }.EqualsHashset(null));
            Assert.True(new HashSet<int> { 1, 2 }.EqualsHashset(new HashSet<int> { 2, 1 }));

            var buffer = new int[1];
            var copied = new HashSet<int> { 1, 2, 3 }.CopyTo(ref buffer);
            // CopyTo grows the one-slot buffer to hold the three items and returns the copied
            // items; set order is unspecified, hence the sort.
            Assert.Equal(3, buffer.Length);
            Assert.Equal(new[] { 1, 2, 3 }, copied.ToArray().OrderBy(x => x));

            var numbers = new HashSet<int> { 1, 2 };
            Assert.True(numbers.ContainsAny(new[] { 5, 2 }.GetArrayEnumerator()));
            Assert.False(numbers.ContainsAny(new int[0].GetArrayEnumerator()));
            Assert.False(numbers.ContainsAll(new[] { 1, 5 }.GetArrayEnumerator()));
            // ContainsAny on an empty input is false, and ContainsAll is true because nothing is
            // missing.
            Assert.True(numbers.ContainsAll(new int[0].GetArrayEnumerator()));

            // A null side sets no limit, so the other set comes back whole; with both sides null,
            // nothing is yielded.
            Assert.Equal(new[] { 1, 2 }, HashSetIntersectEnumerator<int>.Create(null, numbers).OrderBy(x => x));
            Assert.Equal(new[] { 1, 2 }, HashSetIntersectEnumerator<int>.Create(numbers, null).OrderBy(x => x));
            Assert.Empty(HashSetIntersectEnumerator<int>.Create(null, null));
        }

        [Fact]
        public void DebugViews_CopyItemsAndRejectNull()
        {
            var dictionary = new Dictionary<string, int> { ["a"] = 1 };
            Assert.Equal(new[] { 1, 2 }, new CollectionDebugView<int>(new List<int> { 1, 2 }).Items);
            Assert.Equal(dictionary, new DictionaryDebugView<string, int>(dictionary).Items);
            Assert.Equal(new[] { "a" }, new KeyCollectionDebugView<string, int>(dictionary.Keys).Items);
            Assert.Equal(new[] { 1 }, new ValueCollectionDebugView<string, int>(dictionary.Values).Items);

            Assert.Throws<ArgumentNullException>(() => new CollectionDebugView<int>(null));
            Assert.Throws<ArgumentNullException>(() => new DictionaryDebugView<string, int>(null));
            Assert.Throws<ArgumentNullException>(() => new KeyCollectionDebugView<string, int>(null));
            Assert.Throws<ArgumentNullException>(() => new ValueCollectionDebugView<string, int>(null));
        }

        [Fact]
        public void SpanExtensions_FindValues()
        {
            ReadOnlySpan<int> span = new[] { 4, 5 };
            Assert.True(SpanExtensions.Contains(span, 5));
            Assert.False(SpanExtensions.Contains(span, 6));
            Assert.True(span.TryGetIndexOf(5, out var index) && index == 1);
            Assert.False(span.TryGetIndexOf(6, out index));
            Assert.Equal(-1, index);
        }

        [Fact]
        public void ListAsSpan_ReadsAndWritesTheItems()
        {
            var list = new List<int> { 1, 2, 3 };

            var span = list.AsSpan();
            span[1] = 20;

            // The span's length is the list's Count of 3, and writing through it changes the list.
            Assert.Equal(3, span.Length);
            Assert.Equal(new[] { 1, 20, 3 }, list);
        }

        [Fact]
        public void HashSetReader_Intersect()
        {
            var set = new HashSetReader<int>(new HashSet<int> { 1, 2, 3, 4 });

            var result = set.Intersect(new HashSet<int> { 3, 4, 5 }).ToList();

            result.Sort();
            Assert.Equal(new[] { 3, 4 }, result);
        }

        [Fact]
        public void DictionaryReader_OrEmptyAndContainsKeys()
        {
            Dictionary<string, int> missing = null;
            var dictionary = new Dictionary<string, int> { ["a"] = 1, ["b"] = 2 };

            // OrEmpty can be called on a null dictionary, and then it gives an empty reader.
            Assert.Equal(0, missing.OrEmpty().Count);
            Assert.True(dictionary.OrEmpty().TryGetValue("b", out var value) && value == 2);
            Assert.True(dictionary.ContainsAnyKey(new[] { "x", "a" }.GetArrayEnumerator()));
            // ContainsAnyKey needs one key present and ContainsAllKeys needs every key, so the
            // missing x fails only the second.
            Assert.False(dictionary.ContainsAllKeys(new[] { "x", "a" }.GetArrayEnumerator()));
            Assert.True(dictionary.ContainsAllKeys(new[] { "b", "a" }.GetArrayEnumerator()));
        }
    }
}
