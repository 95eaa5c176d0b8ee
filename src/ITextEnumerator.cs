/// <summary>
/// Read access to a run of characters, implemented by the text views.
/// </summary>
public interface ITextEnumerator
{
    int Length { get; }

    char this[int index] { get; }

    void CopyTo(int sourceIndex, char[] destination, int destinationIndex, int length);
}
