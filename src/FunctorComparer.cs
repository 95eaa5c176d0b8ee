/*
 * Adapts a Comparison delegate to IComparer by forwarding Compare to it, and the implicit operator
 * wraps any Comparison value in a new comparer.
 */
using System;
using System.Collections.Generic;

public class FunctorComparer<T> : IComparer<T>
{
    public readonly Comparison<T> Comparison;

    public FunctorComparer(Comparison<T> comparison)
    {
        Comparison = comparison;
    }

    public int Compare(T x, T y) => Comparison(x, y);

    public static implicit operator FunctorComparer<T>(Comparison<T> comparison) => new FunctorComparer<T>(comparison);
}
