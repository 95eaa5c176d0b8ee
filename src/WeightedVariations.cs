/*
 * Keeps a weighted pool inside caller-provided span storage with a running total and count, so Add
 * appends and Remove draws without replacement through WeightedVariation.Remove.
 */
using System;

public ref struct WeightedVariations
{
    Span<WeightedVariation> m_variations;
    float m_totalWeight;
    int m_count;

    public float TotalWeight => m_totalWeight;
    public int Count => m_count;

    public WeightedVariations(Span<WeightedVariation> storage)
    {
        m_variations = storage;
        m_totalWeight = 0f;
        m_count = 0;
    }

    /// <summary>
    /// Adopts the first validDataCount entries already in storage, summing their weights.
    /// </summary>
    public WeightedVariations(Span<WeightedVariation> storage, int validDataCount) : this(storage)
    {
        for (var i = 0; i < validDataCount; i++)
        {
            m_totalWeight += storage[i].Weight;
            m_count++;
        }
    }

    public void Add(int index, float weight)
    {
        // The storage length bounds the count; indexing past it throws.
        m_variations[m_count] = new WeightedVariation(index, weight);
        m_totalWeight += weight;
        m_count++;
    }

    /// <summary>
    /// Draws from the Count entries added; the freed slot is refilled by the next Add.
    /// </summary>
    public int Remove(float normalizedRandomValue)
    {
        var variations = m_variations.Slice(0, m_count);
        var index = WeightedVariation.Remove(ref variations, ref m_totalWeight, normalizedRandomValue);
        // The slice shrank by one, so its length is the new count.
        m_count = variations.Length;
        return index;
    }
}
