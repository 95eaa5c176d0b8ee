/// <summary>
/// The groups of a Grouping: each group's key and its elements.
/// </summary>
public struct GroupView<TKey, TElement>
{
    private readonly ArraySlice<Group<TKey>> m_groups;
    private readonly TElement[] m_elements;

    public int Count => m_groups.Count;

    public ArraySlice<TElement> this[int groupIndex]
    {
        get
        {
            var group = m_groups[groupIndex];
            return new ArraySlice<TElement>(m_elements, group.Offset, group.Size);
        }
    }

    public GroupView(ArraySlice<Group<TKey>> groups, TElement[] elements)
    {
        m_groups = groups;
        m_elements = elements;
    }

    public TKey GetKey(int groupIndex) => m_groups[groupIndex].Key;
}
