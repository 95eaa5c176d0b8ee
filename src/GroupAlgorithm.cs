using System.Collections.Generic;

public static class GroupAlgorithm
{
    /// <summary>
    /// Keys are numbered in order of first appearance, and the offsets form a prefix sum. For
    /// example, keys A,B,A give group A with offset 0 and size 2, and group B with offset 2 and
    /// size 1.
    /// </summary>
    public static int BuildGroups<TKey>(ArraySlice<TKey> keys, Dictionary<TKey, int> resultKeyToGroupIndex, ref Group<TKey>[] resultGroups, ref int[] elementToGroupIndex)
    {
        // The dictionary is not cleared here. Leftover entries would give indices beyond this
        // call's groups, so callers must pass it empty.
        var groupCount = CalculateGroupMapping(keys, resultKeyToGroupIndex, ref resultGroups, ref elementToGroupIndex);

        // Set group offsets
        var offset = 0;
        for (var d = 0; d < groupCount; d++)
        {
            ref var grp = ref resultGroups[d];
            grp.Offset = offset;

            // When losing the grouping, the offset is set to the last group's size offset + size
            offset += grp.Size;
        }

        return groupCount;
    }

    /// <summary>
    /// Re-organize groups to final sorted array, where group offset is first and group size is second
    /// and to have elementToFinalIndex offsets, where the next element being added has the same offset
    /// </summary>
    public static int BuildFinalOrder<TKey>(ArraySlice<TKey> keys, Dictionary<TKey, int> resultKeyToGroupIndex, ref Group<TKey>[] resultGroups, ref int[] elementToFinalIndex)
    {
        // The same array is used for the group index and the final index. Each slot is read before
        // it is overwritten, so reuse is valid.
        return BuildFinalOrder(keys, resultKeyToGroupIndex, ref resultGroups, ref elementToFinalIndex, ref elementToFinalIndex);
    }

    public static int BuildFinalOrder<TKey>(ArraySlice<TKey> keys, Dictionary<TKey, int> resultKeyToGroupIndex, ref Group<TKey>[] resultGroups, ref int[] elementToFinalIndex, ref int[] elementToGroupIndex)
    {
        var groupCount = CalculateGroupMapping(keys, resultKeyToGroupIndex, ref resultGroups, ref elementToGroupIndex);

        // Set group offsets
        var offset = 0;
        for (var d = 0; d < groupCount; d++)
        {
            ref var grp = ref resultGroups[d];
            grp.Offset = offset;

            // When losing the grouping, the offset is set to the last group's size offset + size
            offset += grp.Size;

            // Clear size for re-use of counter
            grp.Size = 0;
        }

        ArrayHelper.EnsureCapacity(ref elementToFinalIndex, keys.Count);

        // Set element offsets - this converts groups size back to size per group and keeps the counters
        for (var e = 0; e < keys.Count; e++)
        {
            var groupIndex = elementToGroupIndex[e];
            ref var grp = ref resultGroups[groupIndex];
            // A stable placement, so elements keep their input order within a group. For A,B,A the
            // final indices are 0, 2, 1.
            elementToFinalIndex[e] = grp.Offset + grp.Size;
            grp.Size++;
        }

        return groupCount;
    }

    /// <summary>
    /// Calculate the groupedElements indices from element to final indices
    /// </summary>
    public static void CalculateElements(int[] elementToFinalIndex, int[] groupedElements, int elementCount)
    {
        for (var i = 0; i < elementCount; i++)
        {
            // Inverts the permutation: groupedElements lists the element indices in group order.
            groupedElements[elementToFinalIndex[i]] = i;
        }
    }

    private static int CalculateGroupMapping<TKey>(ArraySlice<TKey> keys, Dictionary<TKey, int> resultKeyToGroupIndex, ref Group<TKey>[] resultGroups, ref int[] elementToGroupIndex)
    {
        // The array is only grown, so entries past keys.Count may hold stale values.
        ArrayHelper.EnsureCapacity(ref elementToGroupIndex, keys.Count);
        var groupCount = 0;

        for (var i = 0; i < keys.Count; i++)
        {
            var key = keys[i];
            if (!resultKeyToGroupIndex.TryGetValue(key, out var groupIndex))
            {
                groupIndex = groupCount++;
                resultKeyToGroupIndex[key] = groupIndex;

                // Increase group array size to groupCount
                ArrayHelper.EnsureCapacity(ref resultGroups, groupCount);

                // For every new group, add a size of 1 and set the key
                resultGroups[groupIndex] = new Group<TKey>() { Key = key };
            }

            // Set element group index
            elementToGroupIndex[i] = groupIndex;

            // Count group size
            resultGroups[groupIndex].Size++;
        }

        return groupCount;
    }
}
