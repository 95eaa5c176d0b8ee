/// <summary>
/// A collection that can be emptied in place.
/// </summary>
public interface IClearable
{
    void Clear();
}
