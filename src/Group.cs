/// <summary>
/// One group of equal keys: its elements stand at Offset to Offset + Size - 1 once sorted.
/// </summary>
public struct Group<TKey>
{
    public TKey Key;
    public int Offset;
    public int Size;
}
