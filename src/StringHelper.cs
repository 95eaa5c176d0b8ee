using System;
using System.Reflection;
using System.Runtime.CompilerServices;

public static partial class StringHelper
{
    #region Static

    /// <summary>
    /// Makes a string of the given length, with an internal runtime allocator if one is found.
    /// </summary>
    public static readonly Func<int, string> AllocateString;
    /// <summary>
    /// Offset in ints from the first char back to the length field.
    /// </summary>
    private static readonly int m_intLengthOffset;

    static StringHelper()
    {
        AllocateString = FindAllocator();
        m_intLengthOffset = FindLengthOffset();
    }

    #endregion

    /// <summary>
    /// Sets string length.
    /// </summary>
    public static unsafe void SetStringLength(char* firstChar, int length)
    {
        ((int*)firstChar)[m_intLengthOffset] = length;
    }

    #region Initialization

    /// <summary>
    /// Tests each candidate with two lengths so only a method that really makes strings of that
    /// length is accepted.
    /// </summary>
    private static Func<int, string> FindAllocator()
    {
        var flags = BindingFlags.Static | BindingFlags.NonPublic;
        foreach (var method in typeof(string).GetMethods(flags))
        {
            if (!method.MatchesSignature<Func<int, string>>())
            {
                continue;
            }

            try
            {
                var func = method.ToDelegate<Func<int, string>>();
                if (func(37).Length == 37 && func(38).Length == 38)
                {
                    return func;
                }
            }
            catch
            {
                // Ignored
            }
        }

        //Fallback method
        return x => new string('\0', x);
    }

    /// <summary>
    /// Finds offset of string length from string pointer
    /// </summary>
    private static unsafe int FindLengthOffset()
    {
        string str1 = new string('\0', 37);
        string str2 = new string('\0', 38);

        fixed (char* chPtr1 = str1)
        {
            fixed (char* chPtr2 = str2)
            {
                int* offset1 = (int*)chPtr1;
                int* offset2 = (int*)chPtr2;

                // Scans the ints in the string header before the chars, past the first, for one
                // field holding 37 in the first string and 38 in the second.
                for (int i = 1; i < RuntimeHelpers.OffsetToStringData / 4; i++)
                {
                    if (offset1[-i] == 37 && offset2[-i] == 38)
                    {
                        return -i;
                    }
                }
            }
        }

        // Zero means no offset was found, and SetStringLength would then overwrite the first two
        // chars.
        return 0;
    }

    #endregion
}
