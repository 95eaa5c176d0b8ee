/*
 * Mutable two-field struct that also exposes its items as Key and Value through IPair.
 */
using System;

[Serializable]
public struct Pair<TItem1, TItem2> : IPair<TItem1, TItem2>
{
    public TItem1 Item1;
    public TItem2 Item2;

    public Pair(TItem1 item1, TItem2 item2)
    {
        Item1 = item1;
        Item2 = item2;
    }

    TItem1 IPair<TItem1, TItem2>.Key => Item1;
    TItem2 IPair<TItem1, TItem2>.Value => Item2;
}
