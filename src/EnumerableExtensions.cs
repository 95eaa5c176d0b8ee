/*
 * String-joining helpers with a fallback for empty input, plus a uniqueness check and a
 * per-element action over any sequence.
 */
using System.Collections.Generic;
using System.Linq;

public static class EnumerableExtensions
{
    public static string JoinString(this IEnumerable<string> enumerable, string joinBy = ", ")
                                => string.Join(joinBy, enumerable);
    
    /// <summary>
    /// DefaultIfEmpty turns an empty sequence into the single element defaultStr, so the result is
    /// defaultStr rather than an empty string.
    /// </summary>
    public static string JoinStringOrDefault(this IEnumerable<string> enumerable, string joinBy = ", ", string defaultStr = "")
                                => string.Join(joinBy, enumerable.DefaultIfEmpty(defaultStr));
    
    public static string JoinString(this string[] strings, string joinBy = ", ")
                                               => string.Join(joinBy, strings);
    
    public static string JoinStringOrDefault(this string[] strings, string joinBy = ", ", string defaultStr = "")
                                               => strings.Length == 0 ? defaultStr : string.Join(joinBy, strings);

    public static bool HasUniqueElements<T>(this IEnumerable<T> enumerable, IEqualityComparer<T> comparer = null)
    {
        var set = new HashSet<T>(comparer ?? EqualityComparer<T>.Default);
        
        // Each element is added to the set. The first Add that returns false marks a duplicate and
        // ends the scan early.
        foreach (var e in enumerable)
            if(!set.Add(e))
                return false;

        return true;
    }
    
    public static void Foreach<T>(this IEnumerable<T> enumerable, System.Action<T> action)
    {
        foreach (var e in enumerable)
            action(e);
    }
}
