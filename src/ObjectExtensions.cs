/// <summary>
/// Tries an as-cast, returning false for null or mismatched input.
/// </summary>
public static class ObjectExtensions
{
    public static bool TryCast<TIn, TOut>(this TIn obj, out TOut result) where TIn : class where TOut : class
    {
        result = obj as TOut;
        return result != null;
    }
}
