using System;
using System.Collections.Generic;

/// <summary>
/// Compares through T's own IComparable&lt;T&gt;.
/// </summary>
public class ComparableComparer<T> : IComparer<T> where T : IComparable<T>
{
    public static readonly ComparableComparer<T> Instance = new ComparableComparer<T>();

    public int Compare(T x, T y) => x.CompareTo(y);
}
