/// <summary>
/// One shared empty array per element type, so empty results allocate nothing.
/// </summary>
public static class EmptyArray<T>
{
    public static readonly T[] Value = new T[0];
}
