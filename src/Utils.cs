/*
 * Static helpers for generic null checks, same-size bit reinterpretation, setting, counting and
 * finding bits, packing booleans into the low bits of a uint, dispose-and-clear, and turning field
 * names into labels. Utils<T> caches per-type flags that IsNull reads on each call.
 */
using System;
using System.Buffers.Binary;
using System.Numerics;
using System.Runtime.CompilerServices;
using Unity.Collections.LowLevel.Unsafe;
using UnityEngine;

public static class Utils
{
    /// <summary>
    /// For value types the result can be true only when IsNullable is set; reference types are
    /// compared with null directly.
    /// </summary>
    public static bool IsNull<T>(ref T value) => Utils<T>.IsValueType
        ? Utils<T>.IsNullable && value.Equals(null)
        : value == null;

    public static bool IsNull<T>(T value) => IsNull(ref value);

    public static unsafe TOut Cast<TIn, TOut>(TIn value)
        where TIn : unmanaged
        where TOut : unmanaged
    {
        // The bytes of value are reinterpreted as TOut, so the two sizes must match exactly.
        if (sizeof(TIn) != sizeof(TOut))
            throw new ArgumentException("Size of the types does not match");

        return *(TOut*)&value;
    }

    public static void SetBit(ref int value, int bitIndex, bool bitValue)
    {
        var mask = 1 << bitIndex;
        value = bitValue ? value | mask : value & ~mask;
    }

    public static bool GetBit(int value, int bitIndex) => (value & (1 << bitIndex)) != 0;

    public static void SetBit(ref ulong value, int bitIndex, bool bitValue)
    {
        var mask = 1UL << bitIndex;
        value = bitValue ? value | mask : value & ~mask;
    }

    public static bool GetBit(ulong value, int bitIndex) => (value & (1UL << bitIndex)) != 0;

    public static int NumberOfSetBits(ulong i)
    {
        // Optimized SWAR Pop Count
        i -= (i >> 1) & 0x5555555555555555UL;
        i = (i & 0x3333333333333333UL) + ((i >> 2) & 0x3333333333333333UL);
        // Multiplying the byte counts by 0x0101010101010101 sums all eight into the top byte,
        // which the shift by 56 extracts.
        return (int)((((i + (i >> 4)) & 0x0F0F0F0F0F0F0F0FUL) * 0x0101010101010101UL) >> 56);
    }

    /// <summary>
    /// Finds the zero-based n-th set bit, or returns -1 if too few are set: for value 0b1010 and n
    /// = 1, n becomes 2 and reaches 0 at bit 3.
    /// </summary>
    public static int GetIndexOfSetBit(ulong value, uint n)
    {
        var index = 0;
        n += 1;
        while (value != 0)
        {
            n -= (uint)(value & 1);

            if (n == 0)
                return index;

            value >>= 1;
            index++;
        }

        return -1;
    }

    public static uint PackFlag(uint value, bool flag) => value * 2 + (uint)(flag ? 1 : 0);

    public static (uint, bool) UnpackFlag(uint packedValue) => (packedValue / 2, packedValue % 2 == 1);

    /// <summary>
    /// The first flag lands in bit 1 and the second in bit 0, so PackFlags(5, true, false) is 22;
    /// the top two bits of value are lost.
    /// </summary>
    public static uint PackFlags(uint value, bool flag1, bool flag2) => PackFlag(PackFlag(value, flag1), flag2);

    public static (uint, bool, bool) UnpackFlags(uint packedValue)
    {
        var (value1, flag1) = UnpackFlag(packedValue);
        var (value0, flag0) = UnpackFlag(value1);
        return (value0, flag0, flag1);
    }

    public static void DisposeSafe<T>(ref T disposable)
        where T : class, IDisposable
    {
        if (disposable != null)
        {
            disposable.Dispose();
            disposable = null;
        }
    }

    static char[] m_tmpChars = new char[32];

    /// <summary>
    /// Drops an m_, k-before-uppercase or _ prefix, puts a space before each later uppercase letter
    /// and capitalizes the first, so m_maxSpeed becomes Max Speed.
    /// </summary>
    public static string NicifyName(string fieldName)
    {
        var start = 0;
        if (fieldName.Length >= 2 && fieldName[0] == 'm' && fieldName[1] == '_')
            start = 2;
        else if (fieldName.Length >= 2 && fieldName[0] == 'k' && char.IsUpper(fieldName[1]))
            start = 1;
        else if (fieldName.Length >= 1 && fieldName[0] == '_')
            start = 1;

        var len = fieldName.Length;
        // Twice the length suffices because each character adds at most one space; the buffer is
        // shared by all calls.
        ArrayHelper.EnsureCapacity(ref m_tmpChars, len * 2);
        var tmpCharsCount = 0;
        for (int i = start; i < len; i++)
        {
            var ch = fieldName[i];
            if (tmpCharsCount > 0 && char.IsUpper(ch))
            {
                m_tmpChars[tmpCharsCount] = ' ';
                tmpCharsCount++;
            }

            m_tmpChars[tmpCharsCount] = fieldName[i];
            tmpCharsCount++;
        }

        if (tmpCharsCount > 0)
        {
            m_tmpChars[0] = char.ToUpper(m_tmpChars[0]);
        }

        return new string(m_tmpChars, 0, tmpCharsCount);
    }
}

public static class Utils<T>
{
    public static readonly bool IsValueType = typeof(T).IsValueType;
    public static readonly bool IsNullable = typeof(T).IsNullable();
}
