using System.Runtime.InteropServices;

/// <summary>
/// Storage of NumericValue: Long and Double share the same eight bytes.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
public struct Number
{
    [FieldOffset(0)]
    public long Long;

    [FieldOffset(0)]
    public double Double;
}
