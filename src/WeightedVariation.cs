/*
 * Picks one entry with probability proportional to its weight and removes it from the span by
 * swapping in the last entry.
 */
using System;

public struct WeightedVariation
{
    public int Index;
    public float Weight;

    public WeightedVariation(int index, float weight)
    {
        Index = index;
        Weight = weight;
    }

    public static int Remove(ref Span<WeightedVariation> variations, ref float totalWeight, float normalizedRandomValue)
    {
        var i = 0;
        var cumulativeWeight = 0f;
        // With weights 1 and 3, a total of 4 and a random value of 0.5, the target is 2, so the
        // second entry is chosen and the total drops to 1.
        var targetWeight = normalizedRandomValue * totalWeight;
        while (true)
        {
            var variation = variations[i];
            cumulativeWeight += variation.Weight;

            // Accepting the last entry ensures a pick even when float rounding leaves the cumulative
            // weight just below the target.
            if (cumulativeWeight >= targetWeight || i == variations.Length - 1)
            {
                totalWeight -= variation.Weight;
                variations[i] = variations[^1];
                variations = variations.Slice(0, variations.Length - 1);
                return variation.Index;
            }

            i++;
        }
    }
}
