/*
 * Exposes the raw bytes of a SmallBitFieldBuffer as a Span by reinterpreting a reference to its
 * BitField.Bits ulong as a byte reference. Because the buffer is taken by ref, writes through the
 * span change the caller's buffer itself. The public overload limits byteCount to
 * SmallBitFieldBuffer.Size.
 */
using Unity.Collections.LowLevel.Unsafe;
using System;
using System.Runtime.InteropServices;

public static class SmallBitFieldBufferExtensions
{
    public static Span<byte> AsSpan(ref this SmallBitFieldBuffer buffer)
    {
        return buffer.AsSpanUnchecked(SmallBitFieldBuffer.Size);
    }

    public static Span<byte> AsSpan(ref this SmallBitFieldBuffer buffer, int byteCount)
    {
        if (byteCount > SmallBitFieldBuffer.Size)
        {
            throw new ArgumentException($"Maximum {nameof(byteCount)} is {SmallBitFieldBuffer.Size}", nameof(byteCount));
        }

        return buffer.AsSpanUnchecked(byteCount);
    }

    private static Span<byte> AsSpanUnchecked(ref this SmallBitFieldBuffer buffer, int byteCount)
    {
        return MemoryMarshal.CreateSpan(ref UnsafeUtility.As<ulong, byte>(ref buffer.BitField.Bits), byteCount);
    }
}
