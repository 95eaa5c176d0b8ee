using System;
using System.Collections.Generic;

/// <summary>
/// Equality comparer for enum keys, for dictionaries keyed by an enum.
/// </summary>
public class EnumComparer<TEnum> : IEqualityComparer<TEnum> where TEnum : struct, Enum
{
    public static readonly EnumComparer<TEnum> Default = new EnumComparer<TEnum>();

    public bool Equals(TEnum x, TEnum y) => EqualityComparer<TEnum>.Default.Equals(x, y);

    public int GetHashCode(TEnum obj) => EqualityComparer<TEnum>.Default.GetHashCode(obj);
}
