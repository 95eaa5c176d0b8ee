using System;
using System.Collections.Generic;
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

            Assert.Equal(12, variations.Remove(0.99f));
            Assert.Equal((2, 3f), (variations.Count, variations.TotalWeight));
            Assert.Equal(10, variations.Remove(0f));
            Assert.Equal((1, 2f), (variations.Count, variations.TotalWeight));
            Assert.Equal(11, variations.Remove(0f));
            Assert.Equal((0, 0f), (variations.Count, variations.TotalWeight));

            var full = new WeightedVariations(new WeightedVariation[2]);
            full.Add(1, 1);
            full.Add(2, 1);
            full.Remove(0f);
            full.Add(3, 1);
            Assert.Equal(2, full.Count);
        }
    }
}
