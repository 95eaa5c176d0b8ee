public interface IPair<TKey, TValue>
{
    TKey Key { get; }
    TValue Value { get; }
}
