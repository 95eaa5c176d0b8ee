using System;
using System.Collections.Generic;
using Xunit;

namespace Rock.Tests
{
    public class EnumeratorTests
    {
        [Fact]
        public void ReadOnlySpanReverse_YieldsLastFirst()
        {
            var result = new List<int>();
            foreach (var item in new ReadOnlySpan<int>(new[] { 1, 2, 3 }).GetReverse())
                result.Add(item);

            Assert.Equal(new[] { 3, 2, 1 }, result);
            foreach (var item in SpanExtensions.Reverse(ReadOnlySpan<int>.Empty))
                Assert.Fail("an empty span yields nothing");
        }
    }
}
