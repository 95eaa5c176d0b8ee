/*
 * Tests pointer alignment by masking the low bits. For example, align 16 checks that the low four
 * bits are zero.
 */
using System;

public static class IntPtrExtensions 
{
    public static bool IsAligned(this IntPtr ptr, int align = 16) => (ptr.ToInt64() & (align - 1)) == 0;
}
