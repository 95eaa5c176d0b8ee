/*
 * Checks the library's enumerators, its span and array reversal helpers and its queue lookups.
 * Each test enumerates them into lists or arrays and compares the results with expected sequences.
 * No state is shared between tests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Rock.Tests
{
    public class EnumeratorTests
    {
        [Fact]
        public void ReadOnlySpanReverse_YieldsLastFirst()
        {
            var result = new List<int>();
            // GetReverse walks the span from its last element to its first, and the loop collects
            // items in the order they are visited.
            foreach (var item in new ReadOnlySpan<int>(new[] { 1, 2, 3 }).GetReverse())
                result.Add(item);

            Assert.Equal(new[] { 3, 2, 1 }, result);
            // The empty span must yield no items, so reaching the loop body fails the test.
            foreach (var item in SpanExtensions.Reverse(ReadOnlySpan<int>.Empty))
                Assert.Fail("an empty span yields nothing");
        }

        [Fact]
        public void ArrayEnumerators_VisitTheirRange()
        {
            var array = new[] { 0, 1, 2, 3, 4, 5 };
            // Start 2 with count 3 covers indexes 2, 3 and 4, while a lone second argument of 2
            // yields only the first two items.
            Assert.Equal(new[] { 2, 3, 4 }, new ArrayEnumerator<int>(array, 2, 3).ToArray());
            Assert.Equal(new[] { 0, 1 }, new ArrayEnumerator<int>(array, 2).ToArray());
            // After one MoveNext the enumerator stands on index 0, and GetEnumerator continues
            // from there, so enumeration yields 1 through 5.
            var started = new ArrayEnumerator<int>(array);
            started.MoveNext();
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, started.GetEnumerator().ToArray());

            Assert.Equal(new[] { 5, 4, 3, 2, 1, 0 }, array.Reverse().ToArray());
            // Reverse(1) starts at index 1 and runs down to 0.
            Assert.Equal(new[] { 1, 0 }, array.Reverse(1).ToArray());
            Assert.Empty(new int[0].Reverse());

            var data = new[] { "a", "b", "c", "d" };
            // A count of 10 over four items is clamped to 4.
            var result = new ArrayResult<string>(data, 10);
            Assert.Equal(4, result.Count);
            result = new ArrayResult<string>(data, 2);
            Assert.Equal(new[] { "a", "b" }, result.ToArray());
            // Dispose nulls only the first Count slots of the shared array, leaving c and d in
            // place, and drops Data.
            result.Dispose();
            Assert.Equal(new[] { null, null, "c", "d" }, data);
            Assert.Null(result.Data);

            // The end bound is exclusive: 2 to 5 yields 2, 3 and 4, and equal bounds yield
            // nothing.
            Assert.Equal(new[] { 2, 3, 4 }, new RangeEnumerator(2, 5).ToArray());
            Assert.Empty(new RangeEnumerator(5, 5));
        }

        [Fact]
        public void SmallEnumerators_AndQueueFirst()
        {
            IEnumerator<int> single = new SingleValueEnumerator<int>(7);
            Assert.True(single.MoveNext());
            Assert.Equal(7, single.Current);
            Assert.False(single.MoveNext());
            // Reset rewinds, so the single value can be read again.
            single.Reset();
            Assert.True(single.MoveNext());

            IEnumerable<int> list = new ReadonlyListEnumerator<int>(new[] { 1, 2 });
            Assert.Equal(new[] { 1, 2 }, list);
            // A second enumeration yields the same items, so each enumeration starts fresh.
            Assert.Equal(new[] { 1, 2 }, list);

            // With true, index 0 maps to the last array slot, so writing 9 replaces the 3, and
            // index 2 reads the original 1.
            var reversed = new ReversedArray<int>(new[] { 1, 2, 3 }, true);
            reversed[0] = 9;
            Assert.Equal((9, 1), (reversed[0], reversed[2]));
            Assert.Equal(2, new ReversedArray<int>(new[] { 1, 2, 3 }, false)[1]);

            var queue = new Queue<int>();
            // On an empty queue First gives the default 0 instead of throwing, while
            // FirstOrDefault gives the supplied fallback.
            Assert.Equal(0, queue.First());
            Assert.Equal(-1, queue.FirstOrDefault(-1));
            queue.Enqueue(4);
            queue.Enqueue(5);
            Assert.Equal(4, queue.First());
            Assert.Equal(4, queue.FirstOrDefault(-1));
        }

        [Fact]
        public void Filtered_YieldsOnlyPassingItems()
        {
            var result = new List<int>();
            foreach (var item in new[] { 1, 2, 3, 4, 5 }.Filtered(x => x % 2 == 1))
                result.Add(item);

            Assert.Equal(new[] { 1, 3, 5 }, result);
        }
    }
}
