using System;

public static partial class StringHelper
{
    #region GetHashCode

    /// <summary>
    /// Gets hash code using string.GetHashCode algorithm.
    /// </summary>
    public static unsafe int GetHashCode(char* chPtr, int length)
    {
        // Two interleaved hash chains, one over even and one over odd chars, combined at the end.
        int num1 = 5381;
        int num2 = num1;
        int num3;
        char* numPtr = chPtr;
        for (; length > 0; length -= 2)
        {
            num3 = *numPtr;
            num1 = (num1 << 5) + num1 ^ num3;
            if (length == 1)
            {
                break;
            }

            num3 = numPtr[1];
            num2 = (num2 << 5) + num2 ^ num3;
            numPtr += 2;
        }
        // Example: an empty input skips the loop and returns 5381 + 5381 * 1566083941, with int
        // overflow.
        return num1 + num2 * 1566083941;
    }

    /// <summary>
    /// Gets case insensitive (OrdinalIgnoreCase) hash code using string.GetHashCode algorithm.
    /// </summary>
    public static unsafe int GetHashCodeOrdinalIgnoreCase(char* chPtr, int length)
    {
        int num1 = 5381;
        int num2 = num1;
        int num3;
        char* numPtr = chPtr;
        for (; length > 0; length -= 2)
        {
            // Each char is lowercased first so case variants give the same hash.
            num3 = char.ToLowerInvariant(*numPtr);
            num1 = (num1 << 5) + num1 ^ num3;
            if (length == 1)
            {
                break;
            }

            num3 = char.ToLowerInvariant(numPtr[1]);
            num2 = (num2 << 5) + num2 ^ num3;
            numPtr += 2;
        }
        return num1 + num2 * 1566083941;
    }

    #endregion
}
