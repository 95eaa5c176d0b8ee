using System.Collections.Generic;

/// <summary>
/// Delegate form of an equality comparer, as Comparison is of IComparer.
/// </summary>
public delegate bool EqualityComparison<T>(T x, T y);

public static class EqualityComparisonDefault<T>
{
    /// <summary>
    /// Equality by EqualityComparer&lt;T&gt;.Default.
    /// </summary>
    public static readonly EqualityComparison<T> Value = EqualityComparer<T>.Default.Equals;
}
