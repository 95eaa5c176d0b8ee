/*
 * Fixed-size bit sets of 16, 32, 128 and 256 bits, held in one ushort, one uint, or two or four
 * ulong words, plus a 64-bit variant that here has only constructors. Each set has mutating
 * methods that combine another set into this one word by word, and operators that return a new
 * set. Equality compares the words, and the hash mixes them so that equal sets hash alike. The
 * bool constructors give all-zero or all-one fields, and the 16- and 32-bit sets add per-bit
 * access, bit counting and Lowest masks.
 */
using System;
using System.Diagnostics.CodeAnalysis;

public struct BitField128: IBitField<BitField128>, IEquatable<BitField128>
{
    public ulong Bits0;
    public ulong Bits1;

    /// <summary>
    /// Counts the set bits in each word and adds the counts, so a full field gives 128.
    /// </summary>
    public int CountBitsSet => Utils.NumberOfSetBits(Bits0) + Utils.NumberOfSetBits(Bits1);

    public BitField128(ulong bits0, ulong bits1)
    {
        Bits0 = bits0;
        Bits1 = bits1;
    }

    /// <summary>
    /// true sets every bit of both words, and false assigns default, which clears them.
    /// </summary>
    public BitField128(bool value)
    {
        if (value)
        {
            Bits0 = ulong.MaxValue;
            Bits1 = ulong.MaxValue;
        }
        else
        {
            this = default;
        }
    }

    public override bool Equals(object obj)
    {
        return obj is BitField128 field && Equals(field);
    }

    public bool Equals(BitField128 other)
    {
        return Bits0 == other.Bits0 && Bits1 == other.Bits1;
    }

    /// <summary>
    /// Starts from a seed and multiplies in each word's hash in turn, so the order of the words
    /// matters, and equal fields always produce the same hash.
    /// </summary>
    public override int GetHashCode()
    {
        var hashCode = -1173361182;
        hashCode = hashCode * -1521134295 + Bits0.GetHashCode();
        hashCode = hashCode * -1521134295 + Bits1.GetHashCode();
        return hashCode;
    }

    public void Clear()
    {
        // Assigning default zeroes both words in place.
        this = default;
    }
    
    /// <summary>
    /// The argument is passed by readonly reference to avoid copying the 16-byte struct. This field
    /// is changed in place.
    /// </summary>
    public void BitwiseOr(in BitField128 right)
    {
        Bits0 |= right.Bits0;
        Bits1 |= right.Bits1;
    }

    public void BitwiseAnd(in BitField128 right)
    {
        Bits0 &= right.Bits0;
        Bits1 &= right.Bits1;
    }

    public void BitwiseXor(in BitField128 right)
    {
        Bits0 ^= right.Bits0;
        Bits1 ^= right.Bits1;
    }
    
    public void BitwiseNot()
    {
        Bits0 = ~Bits0;
        Bits1 = ~Bits1;
    }
    
    /// <summary>
    /// Unlike the Bitwise methods, the operators leave both operands unchanged and return a new
    /// field.
    /// </summary>
    public static BitField128 operator ~(in BitField128 right)
    {
        return new BitField128(~right.Bits0, ~right.Bits1);
    }
    
    public static BitField128 operator &(in BitField128 left, in BitField128 right)
    {
        return new BitField128(left.Bits0 & right.Bits0, left.Bits1 & right.Bits1);
    }

    public static BitField128 operator |(in BitField128 left, in BitField128 right)
    {
        return new BitField128(left.Bits0 | right.Bits0, left.Bits1 | right.Bits1);
    }

    public static BitField128 operator ^(in BitField128 left, in BitField128 right)
    {
        return new BitField128(left.Bits0 ^ right.Bits0, left.Bits1 ^ right.Bits1);
    }

    public static bool operator ==(in BitField128 left, in BitField128 right)
    {
        return left.Equals(right);
    }

    public static bool operator !=(in BitField128 left, in BitField128 right)
    {
        return !(left == right);
    }

    /// <summary>
    /// Empty is all zeros; Full uses the bool constructor to set every bit.
    /// </summary>
    public static readonly BitField128 Empty = new BitField128();
    public static readonly BitField128 Full = new BitField128(true);
}
public struct BitField16: IBitField<BitField16>, IEquatable<BitField16>
{
    public ushort Bits;
    
    public bool IsEmpty => Bits == 0;
    public bool IsFull => Bits == ushort.MaxValue;

    public int CountBitsSet => Utils.NumberOfSetBits(Bits);
    public bool this[int index]
    {
        // Valid indexes are 0 to 15. The ushort is widened to int before the shift, so indexes 16
        // to 31 read as false.
        get => (Bits >> index & 1) != 0;
        set
        {
            // The mask is built as an int and then cast to ushort, so setting or clearing index 16
            // to 31 leaves the 16 bits unchanged.
            if (value)
                Bits |=  (ushort)(1 << index);
            else
                Bits &= (ushort)~(1 << index);
        }
    }
    
    public BitField16(ushort bits)
    {
        Bits = bits;
    }
    
    public BitField16(bool value)
    {
        Bits = value ? ushort.MaxValue : (ushort)0;
    }

    /// <summary>
    /// Performs the same bit test as the getter, using a mask instead of shifting Bits.
    /// </summary>
    public bool GetBit(int bitIndex)
    {
        return (Bits & (1 << bitIndex)) != 0;
    }

    public void SetBit(int bitIndex)
    {
        Bits |=  (ushort)(1 << bitIndex);
    }
    
    public void ClearBit(int bitIndex)
    {
        Bits &= (ushort)~(1 << bitIndex);
    }
    
    public override bool Equals(object obj)
    {
        return obj is BitField16 field && Equals(field);
    }

    public bool Equals(BitField16 other)
    {
        return Bits == other.Bits;
    }

    public override int GetHashCode()
    {
        // Offsets the value's hash by a constant, so equal Bits give equal hashes.
        return -943821695 + Bits.GetHashCode();
    }

    public void BitwiseOr(in BitField16 right)
    {
        Bits |= right.Bits;
    }

    public void BitwiseAnd(in BitField16 right)
    {
        Bits &= right.Bits;
    }

    public void BitwiseXor(in BitField16 right)
    {
        Bits ^= right.Bits;
    }
    
    public void BitwiseNot()
    {
        Bits = (ushort)~Bits;
    }

    /// <summary>
    /// Builds a mask of the lowest bitCount bits. For example, 3 gives (1&lt;&lt;3)-1, which is
    /// binary 111 or 7, and 0 gives an empty field. A bitCount of 16 or more returns Full.
    /// </summary>
    public static BitField16 Lowest(int bitCount)
    {
        if (bitCount < 16)
            return new BitField16((ushort)((1 << bitCount) - 1));
        return Full;
    }

    /// <summary>
    /// Sets only the bit at bitIndex. Indexes 16 to 31 give an empty field because of the ushort
    /// cast.
    /// </summary>
    public static BitField16 SingleBit(int bitIndex)
    {
        return new BitField16((ushort)(1 << bitIndex));
    }
    
    /// <summary>
    /// These operators take their operands by value, since the struct is only two bytes.
    /// </summary>
    public static BitField16 operator ~(BitField16 right)
    {
        return new BitField16((ushort)~right.Bits);
    }
    
    public static BitField16 operator &(BitField16 left, BitField16 right)
    {
        return new BitField16((ushort)(left.Bits & right.Bits));
    }

    public static BitField16 operator |(BitField16 left, BitField16 right)
    {
        return new BitField16((ushort)(left.Bits | right.Bits));
    }

    public static BitField16 operator ^(BitField16 left, BitField16 right)
    {
        return new BitField16((ushort)(left.Bits ^ right.Bits));
    }

    public static bool operator ==(BitField16 left, BitField16 right)
    {
        return left.Equals(right);
    }

    public static bool operator !=(BitField16 left, BitField16 right)
    {
        return !(left == right);
    }

    public static readonly BitField16 Empty = new BitField16();
    /// <summary>
    /// Full sets all 16 bits directly rather than through the bool constructor.
    /// </summary>
    public static readonly BitField16 Full = new BitField16(ushort.MaxValue);
}
/// <summary>
/// A 256-bit set held in four ulong words; every method applies the same operation to Bits0 through
/// Bits3 in turn.
/// </summary>
public struct BitField256 : IBitField<BitField256>, IEquatable<BitField256>
{
    public ulong Bits0;
    public ulong Bits1;
    public ulong Bits2;
    public ulong Bits3;

    /// <summary>
    /// Adds the per-word counts, reaching 256 for a full field.
    /// </summary>
    public int CountBitsSet => Utils.NumberOfSetBits(Bits0) + Utils.NumberOfSetBits(Bits1) + Utils.NumberOfSetBits(Bits2) + Utils.NumberOfSetBits(Bits3);

    public BitField256(ulong bits0, ulong bits1, ulong bits2, ulong bits3)
    {
        Bits0 = bits0;
        Bits1 = bits1;
        Bits2 = bits2;
        Bits3 = bits3;
    }

    public BitField256(bool value)
    {
        if (value)
        {
            Bits0 = ulong.MaxValue;
            Bits1 = ulong.MaxValue;
            Bits2 = ulong.MaxValue;
            Bits3 = ulong.MaxValue;
        }
        else
        {
            this = default;
        }
    }

    public override bool Equals(object obj)
    {
        return obj is BitField256 field && Equals(field);
    }

    public bool Equals(BitField256 other)
    {
        return Bits0 == other.Bits0 &&
               Bits1 == other.Bits1 &&
               Bits2 == other.Bits2 &&
               Bits3 == other.Bits3;
    }

    /// <summary>
    /// Uses the same seeded multiply-add as the 128-bit field, extended over four words in order.
    /// </summary>
    public override int GetHashCode()
    {
        var hashCode = -1173361182;
        hashCode = hashCode * -1521134295 + Bits0.GetHashCode();
        hashCode = hashCode * -1521134295 + Bits1.GetHashCode();
        hashCode = hashCode * -1521134295 + Bits2.GetHashCode();
        hashCode = hashCode * -1521134295 + Bits3.GetHashCode();
        return hashCode;
    }

    public void BitwiseOr(in BitField256 right)
    {
        Bits0 |= right.Bits0;
        Bits1 |= right.Bits1;
        Bits2 |= right.Bits2;
        Bits3 |= right.Bits3;
    }

    public void BitwiseAnd(in BitField256 right)
    {
        Bits0 &= right.Bits0;
        Bits1 &= right.Bits1;
        Bits2 &= right.Bits2;
        Bits3 &= right.Bits3;
    }

    public void BitwiseXor(in BitField256 right)
    {
        Bits0 ^= right.Bits0;
        Bits1 ^= right.Bits1;
        Bits2 ^= right.Bits2;
        Bits3 ^= right.Bits3;
    }
    
    public void BitwiseNot()
    {
        Bits0 = ~Bits0;
        Bits1 = ~Bits1;
        Bits2 = ~Bits2;
        Bits3 = ~Bits3;
    }

    /// <summary>
    /// Passed by readonly reference to avoid copying the 32-byte struct.
    /// </summary>
    public static BitField256 operator ~(in BitField256 right)
    {
        return new BitField256(~right.Bits0, ~right.Bits1, ~right.Bits2, ~right.Bits3);
    }
    
    public static BitField256 operator &(in BitField256 left, in BitField256 right)
    {
        return new BitField256(left.Bits0 & right.Bits0, left.Bits1 & right.Bits1, left.Bits2 & right.Bits2, left.Bits3 & right.Bits3);
    }

    public static BitField256 operator |(in BitField256 left, in BitField256 right)
    {
        return new BitField256(left.Bits0 | right.Bits0, left.Bits1 | right.Bits1, left.Bits2 | right.Bits2, left.Bits3 | right.Bits3);
    }

    public static BitField256 operator ^(in BitField256 left, in BitField256 right)
    {
        return new BitField256(left.Bits0 ^ right.Bits0, left.Bits1 ^ right.Bits1, left.Bits2 ^ right.Bits2, left.Bits3 ^ right.Bits3);
    }

    public static bool operator ==(in BitField256 left, in BitField256 right)
    {
        return left.Equals(right);
    }

    public static bool operator !=(in BitField256 left, in BitField256 right)
    {
        return !(left == right);
    }

    public static readonly BitField256 Empty = new BitField256();
    public static readonly BitField256 Full = new BitField256(true);
}
/// <summary>
/// A 32-bit set held in one uint, with per-bit access for indexes 0 to 31.
/// </summary>
public struct BitField32: IBitField<BitField32>, IEquatable<BitField32>
{
    public uint Bits;

    public bool IsEmpty => Bits == 0;
    public bool IsFull => Bits == uint.MaxValue;
    
    public int CountBitsSet => Utils.NumberOfSetBits(Bits);
    
    public bool this[int index]
    {
        // A shift on a uint uses only the low five bits of its count, so index 32 reads bit 0
        // again. Keep indexes within 0 to 31.
        get => (Bits >> index & 1u) != 0;
        set
        {
            if (value)
                Bits |= (1u << index);
            else
                Bits &= ~(1u << index);
        }
    }
    
    public BitField32(uint bits)
    {
        Bits = bits;
    }

    public BitField32(bool value)
    {
        Bits = value ? uint.MaxValue : 0;
    }

    public bool GetBit(int bitIndex)
    {
        // The mask is an int, so bit 31 becomes a negative value. When it is combined with the
        // uint Bits, both widen to long and only bit 31 can still match, so the result is still
        // correct.
        return ((Bits & (1 << bitIndex)) != 0);
    }

    public void SetBit(int bitIndex)
    {
        Bits |= (1u << bitIndex);
    }

    public void ClearBit(int bitIndex)
    {
        Bits &= ~(1u << bitIndex);
    }
    
    public override bool Equals(object obj)
    {
        return obj is BitField32 field && Equals(field);
    }

    public bool Equals(BitField32 other)
    {
        return Bits == other.Bits;
    }

    public override int GetHashCode()
    {
        return -943821695 + Bits.GetHashCode();
    }

    public void BitwiseOr(in BitField32 right)
    {
        Bits |= right.Bits;
    }

    public void BitwiseAnd(in BitField32 right)
    {
        Bits &= right.Bits;
    }

    public void BitwiseXor(in BitField32 right)
    {
        Bits ^= right.Bits;
    }
    
    public void BitwiseNot()
    {
        Bits = ~Bits;
    }

    /// <summary>
    /// Create a field with the lowest bitCount bits set.
    /// </summary>
    public static BitField32 Lowest(int bitCount)
    {
        // This check is needed because 1u << 32 acts as 1u << 0, which would give 0 instead of all
        // ones. For bitCount 5 the mask is 31, which is binary 11111.
        if (bitCount < 32)
            return new BitField32((1u << bitCount) - 1);
        return Full;
    }

    /// <summary>
    /// The operators return a new field, while the Bitwise methods change this one.
    /// </summary>
    public static BitField32 operator ~(BitField32 right)
    {
        return new BitField32(~right.Bits);
    }
    
    public static BitField32 operator &(BitField32 left, BitField32 right)
    {
        return new BitField32(left.Bits & right.Bits);
    }

    public static BitField32 operator |(BitField32 left, BitField32 right)
    {
        return new BitField32(left.Bits | right.Bits);
    }

    public static BitField32 operator ^(BitField32 left, BitField32 right)
    {
        return new BitField32(left.Bits ^ right.Bits);
    }

    public static bool operator ==(BitField32 left, BitField32 right)
    {
        return left.Equals(right);
    }

    public static bool operator !=(BitField32 left, BitField32 right)
    {
        return !(left == right);
    }

    public static readonly BitField32 Empty = new BitField32();
    public static readonly BitField32 Full = new BitField32(uint.MaxValue);
}
/// <summary>
/// 64 bits in one ulong, with indices from 0 to 63.
/// </summary>
public struct BitField64: IBitField<BitField64>
{
    /// <summary>
    /// Holds all 64 bits; the bool constructor gives all zeros or all ones.
    /// </summary>
    public ulong Bits;

    public BitField64(ulong bits)
    {
        Bits = bits;
    }

    public BitField64(bool value)
    {
        Bits = value ? ulong.MaxValue : 0;
    }
}
