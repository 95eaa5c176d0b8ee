/*
 * Collects array utilities in two styles. Some methods return a new array sized exactly to the
 * result and leave the input untouched. Others treat an array plus a separate ref count as a
 * growable list whose live part is the first count slots. The list-style methods grow storage
 * through EnsureCapacity, which takes its new size from CalculateCapacity, and they clear vacated
 * slots so no stale values remain past the count. RemoveColumn and RemoveRow treat a flat array as
 * a row-major grid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using Object = UnityEngine.Object;

public static class ArrayHelper
{
    public static T[] Append<T>(this T[] elements, T[] append)
    {
        var targetArray = new T[elements.Length + append.Length];
        Array.Copy(elements, targetArray, elements.Length);
        Array.Copy(append, 0, targetArray, targetArray.Length - append.Length, append.Length);
        return targetArray;
    }
        
    public static T[] Append<T>(this T[] elements, T append)
    {
        var targetArray = new T[elements.Length + 1];
        Array.Copy(elements, targetArray, elements.Length);
        targetArray[elements.Length] = append;
        return targetArray;
    }

    public static T[] AppendTo<T>(this T[] me, T[] appendTo)
    {
        return Append(appendTo, me);
    }

    public static T[] Prepend<T>(this T[] me, T prepend)
    {
        var targetArray = new T[me.Length + 1];
        targetArray[0] = prepend;
        Array.Copy(me, 0, targetArray, 1, me.Length);
        return targetArray;
    }
        
    public static T[] Repeat<T>(T item, int count)
    {
        var arr = new T[count];
        arr.Fill(item);
        return arr;
    }

    /// <summary>
    /// Replaces every occurrence at or after startIndex. Each search resumes one past the last
    /// replacement, so a replacement equal to item is not visited again.
    /// </summary>
    public static void Replace<T>(this T[] array, T item, T replacement, int startIndex)
    {
        while (array.TryGetIndexOf(item, startIndex, out startIndex))
        {
            array[startIndex] = replacement;
            startIndex++;
        }
    }

    public static void Fill<T>(this T[] array, T item)
    {
        Fill(array, item, 0);
    }

    public static void Fill<T>(this T[] array, T item, int startIndex)
    {
        while (startIndex < array.Length)
        {
            array[startIndex] = item;
            startIndex++;
        }
    }

    public static bool TryGetIndexOf<T>(this T[] array, T item, out int index)
    {
        index = Array.IndexOf(array, item);
        return index >= 0;
    }
    
    public static bool TryGetIndexOf<T>(this T[] array, T item, int startIndex, out int index)
    {
        index = Array.IndexOf(array, item, startIndex);
        return index >= 0;
    }
    
    public static ref T Last<T>(this T[] array)
    {
        return ref array[array.Length - 1];
    }

    public static void Clear<T>(this T[] array)
    {
        Array.Clear(array, 0, array.Length);
    }

    public static void Clear<T>(this T[] array, int count)
    {
        Array.Clear(array, 0, count);
    }


    public static T[] Except<T>(this T[] array, int exceptIndex)
    {
        var copy = new T[array.Length - 1];

        // The two copies take the elements before and after exceptIndex; for length 5 and
        // exceptIndex 2, indexes 0-1 go to 0-1 and indexes 3-4 go to 2-3.
        if (exceptIndex > 0)
        {
            Array.Copy(array, copy, exceptIndex);
        }

        if (exceptIndex < array.Length - 1)
        {
            Array.Copy(array, exceptIndex + 1, copy, exceptIndex, array.Length - exceptIndex - 1); 
        }

        return copy;
    }

    public static T[] CloneArray<T>(this T[] array)
    {
        if (array == null)
        {
            return null;
        }

        return (T[]) array.Clone();
    }

    public static T[] Range<T>(this T[] data, int index, int length)
    {
        var result = new T[length];
        Array.Copy(data, index, result, 0, length);
        return result;
    }

    public static void CloneTo<T>(this ArrayReader<T> array, ref T[] target)
    {
        Array.Resize(ref target, array.Count);
        array.CopyTo(0, target, 0, target.Length);
    }

    public static void CloneTo<T>(this T[] array, ref T[] target)
    {
        Array.Resize(ref target, array.Length);
        Array.Copy(array, target, array.Length);
    }

    /// <summary>
    /// Because T is a UnityEngine.Object, these checks use its overloaded equality operators rather
    /// than a plain reference comparison.
    /// </summary>
    public static T[] CreateNotNull<T>(T item, T item2) where T : Object
    {
        if (item != null && item2 != null)
        {
            return new T[] {item, item2};
        }

        if (item != null)
        {
            return new T[] {item};
        }

        if (item2 != null)
        {
            return new T[] {item2};
        }

        return EmptyArray<T>.Value;
    }

    public static T[] OrEmpty<T>(this T[] array)
    {
        return array ?? EmptyArray<T>.Value;
    }

    public static bool Contains<T>(this T[] array, T item)
    {
        return Array.IndexOf(array, item) >= 0;
    }

    public static T At<T>(this T[] array, int index, T defaultElement = default)
    {
        if (index < 0 || index >= array.Length)
        {
            return defaultElement;
        }

        return array[index];
    }

    public static int GetSafeLength<T>(this T[] array)
    {
        return array?.Length ?? 0; 
    }

    public static bool EqualsElements<T>(this T[] array, T[] otherArray, IEqualityComparer<T> comparer = null)
    {
        // Compares nullable lengths, so a null array against a non-null one counts as unequal;
        // getting past this check with array null means both arrays are null.
        if (array?.Length != otherArray?.Length)
        {
            return false;
        }

        if (array == null)
        {
            return true;
        }
            
        comparer = comparer ?? EqualityComparer<T>.Default;
            
        for (int i = 0; i < array.Length; i++)
        {
            if (!comparer.Equals(array[i], otherArray[i]))
            {
                return false;
            }
        }

        return true;
    }

    public static ArrayEnumerator<T> GetArrayEnumerator<T>(this T[] array)
    {
        return new ArrayEnumerator<T>(array, array.Length);
    }
    
    public static ArrayReverseEnumerator<T> Reverse<T>(this T[] array)
    {
        return new ArrayReverseEnumerator<T>(array);
    }

    public static ArrayReverseEnumerator<T> Reverse<T>(this T[] array, int startIndex)
    {
        return new ArrayReverseEnumerator<T>(array, startIndex);
    }

    public static FilteredEnumeration<ArrayEnumerator<T>, T> Filtered<T>(this T[] array, Func<T, bool> filter)
    {
        return new FilteredEnumeration<ArrayEnumerator<T>, T>(array.GetArrayEnumerator(), filter);
    }
    
    /// <summary>
    /// Returns the input instance itself when every element passes, and allocates only once the
    /// first rejected element is found.
    /// </summary>
    public static T[] Filter<T>(this T[] array, Func<T, bool> predicate)
    {
        for (int i = 0; i < array.Length; i++)
        {
            if (!predicate(array[i]))
            {
                int passedIndex = i;
                
                // Sized for exactly one rejection, then trimmed. For [1, 2, 3, 4] keeping even
                // numbers, 1 fails at i = 0, 2 and 4 are copied to slots 0 and 1, and the array is
                // resized to length 2.
                T[] newArray = new T[array.Length - 1];

                if (i > 0)
                {
                    Array.Copy(array, newArray, i);
                }

                for (int j = i + 1; j < array.Length; j++)
                {
                    if (predicate(array[j]))
                    {
                        newArray[passedIndex] = array[j];
                        passedIndex++;
                    }
                }

                if (newArray.Length != passedIndex)
                {
                    Array.Resize(ref newArray, passedIndex);
                }

                return newArray;
            }
        }

        return array;
    }

    public static TResult[] Select<T, TResult>(this T[] array, Func<T, TResult> selector)
    {
        var result = new TResult[array.Length];

        for (int i = 0; i < result.Length; i++)
        {
            result[i] = selector(array[i]);
        }

        return result;
    }
    
    /// <summary>
    /// Copies the overlapping prefix, then clears any tail of destination beyond source.Length, so
    /// destination matches source up to its own length.
    /// </summary>
    public static void CopyToAndClear<T>(this T[] source, T[] destination)
    {
        Array.Copy(source, destination, Math.Min(source.Length, destination.Length));
            
        if (destination.Length > source.Length)
        {
            Array.Clear(destination, source.Length, destination.Length - source.Length);
        }
    }

    /// <summary>
    /// Grows the array when it is full, writes the item at slot count, then increments count.
    /// </summary>
    public static void Add<T>(ref T[] array, ref int count, T item)
    {
        EnsureCapacity(ref array, count + 1);
        array[count] = item;
        count++;
    }
    
    /// <summary>
    /// Requires index &lt;= count; the elements from index to count - 1 shift up one slot before
    /// the item is written.
    /// </summary>
    public static void Insert<T>(ref T[] array, ref int count, int index, T item)
    {
        if (count == array.Length)
        {
            EnsureCapacity(ref array, count + 1);
        }
        if (index < count)
        {
            Array.Copy(array, index, array, index + 1, count - index);
        }
        array[index] = item;
        count++;
    }

    /// <summary>
    /// Always allocates an array one longer, so the caller's variable is replaced even when there
    /// was room.
    /// </summary>
    public static void Insert<T>(ref T[] array, int index, T item)
    {
        var insertedArray = new T[array.Length + 1];

        if (index > 0)
        {
            Array.Copy(array, insertedArray, index);
        }

        insertedArray[index] = item;
        
        if (index < array.Length)
        {
            Array.Copy(array, index, insertedArray, index + 1, array.Length - index);
        }

        array = insertedArray;
    }
    
    /// <summary>
    /// Moves one element and shifts the elements between the two indexes to close the gap. For [a,
    /// b, c, d], moving 0 to 2 gives [b, c, a, d], and moving 2 to 0 gives [c, a, b, d].
    /// </summary>
    public static void Move<T>(T[] array, int sourceIndex, int targetIndex)
    {
        if (targetIndex > sourceIndex)
        {
            T foundElement = array[sourceIndex];
            Array.Copy(array, sourceIndex + 1, array, sourceIndex, targetIndex - sourceIndex );
            array[targetIndex] = foundElement;
        }
        else if (sourceIndex > targetIndex)
        {
            T foundElement = array[sourceIndex];
            Array.Copy(array, targetIndex, array, targetIndex + 1, sourceIndex - targetIndex );
            array[targetIndex] = foundElement;
        }
    }

    public static void EnsureCapacity<T>(ref T[] array, int minimumCapacity)
    {
        if (array.Length < minimumCapacity)
        {
            Array.Resize(ref array, CalculateCapacity(array.Length, minimumCapacity));
        }
    }

    /// <summary>
    /// Doubles the current size, starting at 4 for an empty array, caps it at 0x7fefffff, and never
    /// returns less than minimumCapacity. For a size of 4 and a minimum of 5 the result is 8; for 4
    /// and 20 it is 20.
    /// </summary>
    public static int CalculateCapacity(int arraySize, int minimumCapacity)
    {
        var newSize = arraySize == 0 
            ? 4 
            : arraySize * 2;

        if (newSize > 0x7fefffff)
        {
            newSize = 0x7fefffff;
        }

        if (newSize < minimumCapacity)
        {
            newSize = minimumCapacity;
        }

        return newSize;
    }

    /// <summary>
    /// Removes elements from an array.
    /// </summary>
    public static int Remove<T>(T[] array, ref int size, HashSet<T> elementToRemove)
    {
        // Skips the leading run of kept elements, which stay where they are; if no element is in
        // the set, nothing moves and 0 is returned.
        var index = 0;
        while (index < size && !elementToRemove.Contains(array[index]))
        {
            index++;
        }

        if (index >= size)
        {
            return 0;
        }
        
        // Compacts the rest in place: index is the next write slot and current is the next read
        // slot, so kept elements keep their order. For [a, b, c, d] removing {b}, c and d move to
        // slots 1 and 2, slot 3 is cleared, size becomes 3 and 1 is returned.
        var current = index + 1;
        while (current < size)
        {
            while (current < size && elementToRemove.Contains(array[current]))
            {
                current++;
            }

            if (current < size)
            {
                array[index++] = array[current++];
            }
        }

        Array.Clear(array, index, size - index);
        var taken = size - index;
        size = index;
        return taken;
    }

    public static void RemoveAt<T>(ref T[] array, int index)
    {
        RemoveAt(ref array, index, 1);
    }

    /// <summary>
    /// Allocates a new array removeCount shorter and copies the parts before and after the removed
    /// run into it.
    /// </summary>
    public static void RemoveAt<T>(ref T[] array, int index, int removeCount)
    {
        int newArrayLength = array.Length - removeCount;
        var newArray = new T[newArrayLength];

        if (index > 0)
        {
            Array.Copy(array, newArray, index);                
        }

        int diff = array.Length - index - removeCount;

        if (diff > 0)
        {
            Array.Copy(array, index + removeCount, newArray, index, diff);
        }

        array = newArray;
    }

    public static void RemoveAt<T>(
        this T[] array,
        ref int count,
        int index)
    {
        RemoveAt(array, ref count, index, 1);
    }

    public static void RemoveAt<T>(
        this T[] array,
        ref int count,
        int index,
        int removeCount)
    {
        // diff is the number of live elements after the removed run. For count 5, index 1 and
        // removeCount 2, diff is 2, so slots 3-4 move to 1-2 and slots 3-4 are then cleared.
        int diff = count - index - removeCount;

        if (diff > 0)
        {
            Array.Copy(array, index + removeCount, array, index, diff);
        }

        Array.Clear(array, index + diff, removeCount);
        count -= removeCount;
    }

    /// <summary>
    /// Fills the gap with the last live element instead of shifting, so removal takes constant time
    /// but does not keep the order.
    /// </summary>
    public static void RemoveAtSwapBack<T>(
        this T[] array,
        ref int count,
        int index)
    {
        var swapBackIndex = count - 1;

        if (index != swapBackIndex)
        {
            array[index] = array[swapBackIndex];
        }

        array[swapBackIndex] = default(T);

        count -= 1;
    }

    /// <summary>
    /// Expects a row-major grid where cell (col, row) sits at row * width + col. The copy walks the
    /// kept columns, and newIndex is each column's position in the narrower grid.
    /// </summary>
    public static T[] RemoveColumn<T>(this T[] array, int x, int width, int height)
    {
        var newArray = new T[(width - 1) * height];

        var newIndex = 0;

        for (var col = 0; col < width; col++)
        {
            if (col == x)
            {
                continue;
            }

            for (var row = 0; row < height; row++)
            {
                var newExpandedIndex = row * (width - 1) + newIndex;

                var originalCellIndex = row * width + col;
                    
                newArray[newExpandedIndex] = array[originalCellIndex];
            }

            newIndex++;
        }

        return newArray;
    }

    /// <summary>
    /// In a row-major layout each row is a contiguous block of width cells, so the rows before y
    /// and the rows after y are copied as two blocks.
    /// </summary>
    public static T[] RemoveRow<T>(this T[] array, int y, int width, int height)
    {
        var newArray = new T[width * (height - 1)];

        if (y > 0)
        {
            Array.Copy(array, 0, newArray, 0, width * y);
        }

        if (y < height - 1)
        {
            Array.Copy(array, width * (y + 1), newArray, width * y, width * (height - y - 1));
        }

        return newArray;
    }
}
