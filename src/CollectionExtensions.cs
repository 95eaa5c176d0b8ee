/*
 * Extension helpers for collections: bulk adds from arrays, read-only lists or struct enumerators;
 * using-scoped tokens that clear a collection or array on dispose; an order-insensitive equality
 * test; pops and dequeues that do not throw; and a span view of a List. The struct-enumerator
 * overload is generic over the enumerator type, so it takes the enumerator by value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

public static class CollectionExtensions
{
    public static void AddRange<T, TEnumerator>(this ICollection<T> collection, TEnumerator enumerator)
        where TEnumerator : struct, IEnumerator<T>
    {
        // The enumerator is a by-value copy, so the caller's own enumerator does not advance.
        while (enumerator.MoveNext())
            collection.Add(enumerator.Current);
    }
    
    public static void AddRange<T>(this ICollection<T> collection, params T[] items)
    {
        foreach (var item in items)
            collection.Add(item);
    }
    
    public static void AddRange<T>(this ICollection<T> collection, IReadOnlyList<T> items)
    {
        for (int i = 0, count = items.Count; i < count; ++i)
            collection.Add(items[i]);
    }
    
    public static ClearArrayToken<T> Temporary<T>(this T[] array) => new ClearArrayToken<T>(array);

    public static ClearToken<T> Temporary<T>(this ICollection<T> collection)
    {
        // Requiring an empty collection means the Clear at dispose removes only what was added
        // inside the using block.
        if (collection.Count > 0)
            throw new InvalidOperationException("Collection used in Temporary() extension method is not empty");
        return new ClearToken<T>(collection);
    }

    public static bool SetEquals<T>(this ICollection<T> collection, ICollection<T> otherCollection)
    {
        // The same instance is equal at once. Otherwise equal counts, plus every element of
        // otherCollection being found in collection, decide the result. For example, {1,2} against
        // {2,1} is true.
        if (ReferenceEquals(collection, otherCollection))
            return true;
        if (collection.Count != otherCollection.Count)
            return false;
        foreach (var e in otherCollection)
            if (!collection.Contains(e))
                return false;
        return true;
    }
    
    public struct ClearToken<T> : IDisposable
    {
        public readonly ICollection<T> Collection;
        
        public ClearToken(ICollection<T> collection)
        {
            Collection = collection;
        }
        
        public void Dispose()
        {
            Collection.Clear();
        }
    }
    
    public struct ClearArrayToken<T> : IDisposable
    {
        public T[] Collection;
        
        public ClearArrayToken(T[] collection)
        {
            Collection = collection;
        }
        
        public void Dispose()
        {
            // Resets every slot to default(T) but keeps the array and its length.
            Array.Clear(Collection, 0, Collection.Length);
        }
    }

    public static WrapEnumerator<T> Wrap<T>(this IList<T> list, int startIndex)
        => new WrapEnumerator<T>(list, startIndex);
    
    public static bool TryPop<T>(this Stack<T> stack, out T item)
    {
        // The Count check stands in for the InvalidOperationException that Pop throws on an empty
        // stack.
        if (stack.Count > 0)
        {
            item = stack.Pop();
            return true;
        }
        item = default;
        return false;
    }
    
    public static bool TryDequeue<T>(this Queue<T> queue, out T item)
    {
        if (queue.Count > 0)
        {
            item = queue.Dequeue();
            return true;
        }
        item = default;
        return false;
    }
    
    public static Span<T> AsSpan<T>(this List<T> list) => Rock.Interop.GetInternalArray(list).AsSpan(0, list.Count);
}
