/*
 * Exercises the array helpers in three styles. Some calls return a new array and leave the source
 * unchanged. Ref calls replace the caller's array. Count-based calls edit a partly filled buffer
 * in place and zero the slots they free. Each step works on the locals left by the calls above it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Rock.Tests
{
    public class ArrayTests
    {
        [Fact]
        public void ArrayHelper_EditsArrays()
        {
            int[] a = { 1, 2, 3 };
            // a stays { 1, 2, 3 } through these calls. Except takes an index and drops the 2 at
            // index 1. Range(1, 2) reads two elements from index 1, and AppendTo puts a after its
            // argument.
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, a.Append(new[] { 4, 5 }));
            Assert.Equal(new[] { 1, 2, 3, 4 }, a.Append(4));
            Assert.Equal(new[] { 9, 1, 2, 3 }, a.AppendTo(new[] { 9 }));
            Assert.Equal(new[] { 0, 1, 2, 3 }, a.Prepend(0));
            Assert.Equal(new[] { 1, 3 }, a.Except(1));
            Assert.Equal(new[] { 2, 3 }, a.Range(1, 2));

            var inserted = a;
            ArrayHelper.Insert(ref inserted, 1, 7);
            Assert.Equal(new[] { 1, 7, 2, 3 }, inserted);
            ArrayHelper.RemoveAt(ref inserted, 0, 2);
            Assert.Equal(new[] { 2, 3 }, inserted);
            ArrayHelper.RemoveAt(ref inserted, 1);
            Assert.Equal(new[] { 2 }, inserted);

            var data = new[] { 1, 2, 3, 0 };
            int count = 3;
            // The spare slot at the end lets this insert shift in place, so count goes from 3 to
            // 4. The next insert, at index 4, finds the array full and has to grow it.
            ArrayHelper.Insert(ref data, ref count, 0, 5);
            Assert.Equal(new[] { 5, 1, 2, 3 }, data);
            ArrayHelper.Insert(ref data, ref count, 4, 6);
            Assert.Equal(5, count);
            Assert.Equal(new[] { 5, 1, 2, 3, 6 }, data.Take(count));
            // Removing two elements from index 1 leaves { 5, 3, 6 } and zeroes the two freed
            // slots, which Take(5) shows past the new count of 3.
            data.RemoveAt(ref count, 1, 2);
            Assert.Equal(new[] { 5, 3, 6, 0, 0 }, data.Take(5));
            data.RemoveAt(ref count, 0);
            Assert.Equal(new[] { 3, 6 }, data.Take(count));

            var moved = new[] { 'a', 'b', 'c', 'd' };
            // Move takes an element out and puts it at the target index, shifting the elements
            // between: a from 0 to 2 turns abcd into bcad, then d from 3 to 1 gives bdca.
            ArrayHelper.Move(moved, 0, 2);
            Assert.Equal("bcad", new string(moved));
            ArrayHelper.Move(moved, 3, 1);
            Assert.Equal("bdca", new string(moved));

            var filled = new[] { 1, 2, 1, 2 };
            // Only the 1 at index 2 becomes 5, and the one at index 0 is left. Fill then zeroes
            // indices 2 and 3.
            filled.Replace(1, 5, 1);
            Assert.Equal(new[] { 1, 2, 5, 2 }, filled);
            filled.Fill(0, 2);
            Assert.Equal(new[] { 1, 2, 0, 0 }, filled);

            var removable = new[] { 1, 2, 3, 4, 5 };
            int size = 5;
            // Returns how many elements matched the set, packs the rest to the front, zeroes the
            // freed tail and shrinks size. A set with no match returns 0.
            Assert.Equal(2, ArrayHelper.Remove(removable, ref size, new HashSet<int> { 2, 4 }));
            Assert.Equal(new[] { 1, 3, 5, 0, 0 }, removable);
            Assert.Equal(3, size);
            Assert.Equal(0, ArrayHelper.Remove(removable, ref size, new HashSet<int> { 9 }));
        }

        [Fact]
        public void ArrayHelper_CompareFilterCopyAndGrids()
        {
            Assert.True(((int[])null).EqualsElements(null));
            Assert.False(new[] { 1 }.EqualsElements(null));
            Assert.False(((int[])null).EqualsElements(new int[0]));
            Assert.True(new[] { "a" }.EqualsElements(new[] { "A" }, StringComparer.OrdinalIgnoreCase));
            Assert.False(new[] { 1, 2 }.EqualsElements(new[] { 1, 3 }));

            var all = new[] { 2, 4 };
            Assert.Same(all, all.Filter(x => x % 2 == 0));
            Assert.Equal(new[] { 1, 3 }, new[] { 1, 2, 3, 4 }.Filter(x => x % 2 == 1));
            Assert.Equal(new[] { "1", "2" }, ArrayHelper.Select(new[] { 1, 2 }, x => x.ToString()));

            var destination = new[] { 9, 9, 9 };
            // A shorter source clears the rest of the destination, and a longer one is cut to the
            // destination's length.
            new[] { 1 }.CopyToAndClear(destination);
            Assert.Equal(new[] { 1, 0, 0 }, destination);
            new[] { 1, 2, 3, 4 }.CopyToAndClear(destination);
            Assert.Equal(new[] { 1, 2, 3 }, destination);

            // Growth starts at 4 from an empty array and doubles 4 to 8 for a need of 5. It takes
            // the requested 10 when doubling 3 to 6 falls short. Doubling 0x3fffffff would give
            // 0x7ffffffe, but the result is capped at 0x7fefffff.
            Assert.Equal(4, ArrayHelper.CalculateCapacity(0, 1));
            Assert.Equal(8, ArrayHelper.CalculateCapacity(4, 5));
            Assert.Equal(10, ArrayHelper.CalculateCapacity(3, 10));
            Assert.Equal(0x7fefffff, ArrayHelper.CalculateCapacity(0x3fffffff, 1));

            // 3 columns, 2 rows.
            int[] grid = { 1, 2, 3, 4, 5, 6 };
            Assert.Equal(new[] { 4, 5, 6 }, grid.RemoveRow(0, 3, 2));
            Assert.Equal(new[] { 1, 2, 3 }, grid.RemoveRow(1, 3, 2));
            Assert.Equal(new[] { 1, 3, 4, 6 }, grid.RemoveColumn(1, 3, 2));
        }

        [Fact]
        public void ArrayList_EditsSortsAndSearches()
        {
            var list = new ArrayList<int>(2);
            list.Add(5);
            list.Add(1);
            list.Add(3);
            list.Insert(0, 4);
            Assert.Equal(new[] { 4, 5, 1, 3 }, list.AsSpan().ToArray());
            Assert.Equal(2, list.IndexOf(1));
            Assert.Equal(-1, list.IndexOf(9));

            list.RemoveAt(1);
            // RemoveAt(1) shifts the list to { 4, 1, 3 }. RemoveAtSwapBack(0) moves the last item,
            // 3, into index 0 instead of shifting, and the freed slot reads 0.
            list.RemoveAtSwapBack(0);
            Assert.Equal(new[] { 3, 1 }, list.AsSpan().ToArray());
            Assert.Equal(0, list.Data[2]);

            // The struct copy shares the array but keeps its own count. copy.Add writes 8 into
            // Data[2] while list.Count stays 2, and the InsertSorted calls below then overwrite
            // that slot.
            var copy = list;
            copy.Add(8);
            Assert.Same(list.Data, copy.Data);
            Assert.Equal((2, 3), (list.Count, copy.Count));

            list.Sort();
            list.InsertSorted(2);
            list.InsertSorted(0);
            Assert.Equal(new[] { 0, 1, 2, 3 }, list.AsReadOnlySpan().ToArray());
            Assert.Equal(2, list.BinarySearch(2, Comparer<int>.Default));
            // A miss returns the bitwise complement of the insertion index; 7 would go after all
            // four items, so the result is ~4.
            Assert.Equal(~4, list.BinarySearch(7, Comparer<int>.Default));
            Assert.Equal(new[] { 3, 2, 1, 0 }, list.ReverseReader().ToArray());

            var descending = Comparer<int>.Create((x, y) => y.CompareTo(x));
            list.Sort(descending);
            // With the comparer the list was sorted by, 5 goes to the front and the second 2 lands
            // beside the first.
            list.InsertSorted(5, descending);
            list.InsertSorted(2, descending);
            Assert.Equal(new[] { 5, 3, 2, 2, 1, 0 }, list.AsSpan().ToArray());
        }

        [Fact]
        public void ArrayReaderAndSlice_ReadAViewOfTheArray()
        {
            // The slice covers indices 5 to 7 of the array. Indexing, At, CopyTo and IndexOf all
            // count from the slice start, and At returns the fallback past the slice's Count.
            var slice = new ArraySlice<int>(new[] { 0, 1, 2, 3, 4, 5, 6, 7 }, 5, 3);
            Assert.Equal(6, slice[1]);
            Assert.Equal(7, slice.At(2, -1));
            Assert.Equal(-1, slice.At(3, -1));
            Assert.Equal(new[] { 5, 6, 7 }, slice.ToArray());
            Assert.Equal(new[] { 5, 6, 7 }, slice.AsSpan().ToArray());
            Assert.Equal(new[] { 5, 6, 7 }, slice.ToList());
            var target = new int[3];
            slice.CopyTo(1, target, 0, 2);
            Assert.Equal(new[] { 6, 7, 0 }, target);
            Assert.Equal(2, slice.IndexOf(7));
            Assert.Equal(-1, slice.IndexOf(1));
            Assert.True(slice.Contains(5));

            ArrayReader<int> reader = new[] { 1, 2, 3 };
            Assert.True(reader.IsDistinct());
            Assert.False(((ArrayReader<int>)new[] { 1, 2, 1 }).IsDistinct());
            Assert.True(reader.Intersects(new[] { 5, 3 }));
            Assert.False(reader.Intersects(new[] { 5, 6 }));
            Assert.True(((ArrayReader<string>)new string[] { null, null }).IsEmptyOrDefault());
            Assert.True(((ArrayReader<string>)new string[0]).IsEmptyOrDefault());
            Assert.False(((ArrayReader<string>)new[] { null, "a" }).IsEmptyOrDefault());

            var strings = new[] { "a", "b" };
            // As reinterprets the array without copying, so the later write to strings[1] shows
            // through objects; the slice form keeps its offset.
            ArrayReader<object> objects = ((ArrayReader<string>)strings).As<string, object>();
            strings[1] = "c";
            Assert.Equal("c", objects[1]);
            ArraySlice<object> objectSlice = new ArraySlice<string>(strings, 1, 1).As<string, object>();
            Assert.Equal(new object[] { "c" }, objectSlice.ToArray());

            var clone = new int[5];
            // clone starts with length 5 yet afterwards equals a three-element array, so CloneTo
            // replaces a destination of another length.
            reader.CloneTo(ref clone);
            Assert.Equal(new[] { 1, 2, 3 }, clone);
        }
    }
}
