/*
 * Reads the front of a Queue through its enumerator without dequeuing it.
 */
using System.Collections.Generic;

public static class QueueExtensions
{
    public static T First<T>(this Queue<T> queue)
    {
        var enumerator = queue.GetEnumerator();
        enumerator.MoveNext();
        return enumerator.Current;
    }

    public static T FirstOrDefault<T>(this Queue<T> queue, T defaultElement = default)
    {
        var enumerator = queue.GetEnumerator();
        // An empty queue yields defaultElement, which is default(T) when the argument is omitted.
        if (!enumerator.MoveNext())
        {
            return defaultElement;
        }

        return enumerator.Current;
    }
}
