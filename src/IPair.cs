/// <summary>
/// A key and a value, read-only.
/// </summary>
public interface IPair<TKey, TValue>
{
    TKey Key { get; }
    TValue Value { get; }
}
