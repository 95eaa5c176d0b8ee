/*
 * Computes string hash codes over raw char pointers using two interleaved running hashes. One
 * version hashes the chars as they are, and the other lowers each char first so case is ignored.
 */
using System;

public static partial class StringHelper
{
    #region GetHashCode

    /// <summary>
    /// Gets hash code using string.GetHashCode algorithm.
    /// </summary>
    public static unsafe int GetHashCode(char* chPtr, int length)
    {
        int hash1 = 5381;
        int hash2 = hash1;
        int c;
        char* ptr = chPtr;
        // Even indexes feed hash1 and odd ones feed hash2; with length 3, chars 0 and 2 go to
        // hash1 and char 1 goes to hash2.
        for (; length > 0; length -= 2)
        {
            c = *ptr;
            // The + binds tighter than ^, so this computes hash1 * 33 xor c.
            hash1 = (hash1 << 5) + hash1 ^ c;
            if (length == 1)
            {
                break;
            }

            c = ptr[1];
            hash2 = (hash2 << 5) + hash2 ^ c;
            ptr += 2;
        }
        return hash1 + hash2 * 1566083941;
    }

    /// <summary>
    /// Gets case insensitive (OrdinalIgnoreCase) hash code using string.GetHashCode algorithm.
    /// </summary>
    public static unsafe int GetHashCodeOrdinalIgnoreCase(char* chPtr, int length)
    {
        int hash1 = 5381;
        int hash2 = hash1;
        int c;
        char* ptr = chPtr;
        for (; length > 0; length -= 2)
        {
            // Lowering first makes 'A' and 'a' hash the same.
            c = char.ToLowerInvariant(*ptr);
            hash1 = (hash1 << 5) + hash1 ^ c;
            if (length == 1)
            {
                break;
            }

            c = char.ToLowerInvariant(ptr[1]);
            hash2 = (hash2 << 5) + hash2 ^ c;
            ptr += 2;
        }
        return hash1 + hash2 * 1566083941;
    }

    #endregion
}
