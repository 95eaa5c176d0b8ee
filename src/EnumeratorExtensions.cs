/*
 * Checks order and element-wise equality over struct enumerators, which are generic parameters
 * passed by value, so each call advances its own copy. The array overloads get an ArrayEnumerator
 * from the array and forward to the general versions.
 */
using System;
using System.Collections.Generic;

public static class EnumeratorExtensions
{
    public static bool IsSorted<T>(this T[] array, IComparer<T> comparer, bool reverse = false, bool requireUniqueCompareValues = false)
    {
        var ae = array.GetArrayEnumerator<T>();
        return IsSorted<T, ArrayEnumerator<T>>(ae, comparer, reverse, requireUniqueCompareValues);
    }
    
    public static bool EqualsEnumerator<T, TEnumB>(this T[] a, TEnumB b, IEqualityComparer<T> comparer = null) where TEnumB : struct, IEnumerator<T>
    {
        var ae = a.GetArrayEnumerator();
        return EqualsEnumerator<T, ArrayEnumerator<T>, TEnumB>(ae, b, comparer);
    }
    
    public static bool EqualsEnumerator<T, TEnumA, TEnumB>(TEnumA a, TEnumB b, IEqualityComparer<T> comparer = null)
        where TEnumA : struct, IEnumerator<T>
        where TEnumB : struct, IEnumerator<T>
    {
        comparer ??= EqualityComparer<T>.Default;
        // Each step advances both enumerators. If b runs out first or any pair is unequal, the
        // result is false. After a ends, one more element in b also gives false, so {1,2} against
        // {1,2,3} is false.
        while (a.MoveNext())
            if(!b.MoveNext() || !comparer.Equals(a.Current, b.Current))
                return false;
        if (b.MoveNext()) return false;
        return true;
    }
    
    public static bool EqualsEnumerator<T, TEnumA, TEnumB>(TEnumA a, TEnumB b, EqualityComparison<T> comparer = null)
        where TEnumA : struct, IEnumerator<T>
        where TEnumB : struct, IEnumerator<T>
    {
        // Same walk as the IEqualityComparer overload, but using a delegate comparison.
        comparer ??= EqualityComparisonDefault<T>.Value;
        while (a.MoveNext())
            if(!b.MoveNext() || !comparer(a.Current, b.Current))
                return false;
        if (b.MoveNext()) return false;
        return true;
    }
    
    public static bool IsSorted<T, TEnumerator>(TEnumerator enumerator, IComparer<T> comparer, bool reverse = false, bool requireUniqueCompareValues = false)
        where TEnumerator : struct, IEnumerator<T>
    {
        if (!enumerator.MoveNext()) return true;
        
        int reverseMult = reverse ? -1 : 1;
        
        T prev = enumerator.Current;
        while (enumerator.MoveNext())
        {
            var cur = enumerator.Current;
            // Multiplying by -1 flips the sign, so descending order is checked by the same test.
            // For example, prev 3, cur 2, reverse: Compare gives 1, times -1 is -1, so the pair
            // passes.
            var val = comparer.Compare(prev, cur) * reverseMult;
            // Equal neighbours (val 0) pass unless unique compare values are required.
            if (requireUniqueCompareValues ? val >= 0 : val > 0) return false;
            
            prev = cur;
        }
        
        return true;
    }
    
    public static void Dispose<TDisposable>(ref TDisposable enumerator)
        where TDisposable : IDisposable
    {
        enumerator.Dispose();
    }
}
