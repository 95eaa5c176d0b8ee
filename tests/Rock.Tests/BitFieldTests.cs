/*
 * Checks the fixed-width bit fields and SmallBitFieldBuffer against values worked out by hand. It
 * covers single bits, the masks from SingleBit and Lowest, operators and their in-place forms,
 * set-bit counts and equality. It then packs values of chosen widths into a buffer and reads them
 * back in the order they were written.
 */
using System;
using Xunit;

namespace Rock.Tests
{
    public class BitFieldTests
    {
        [Fact]
        public void BitField16And32_ReadAndWriteBits()
        {
            var small = new BitField16();
            small[3] = true;
            small.SetBit(15);
            Assert.True(small.GetBit(3) && small[15] && !small[4]);
            // Indices past bit 15 read as false and the write to bit 20 is dropped: after bit 3 is
            // cleared, Bits is only 0x8000. SingleBit(16) likewise gives Empty.
            Assert.False(small[20]);
            small[20] = true;
            small.ClearBit(3);
            Assert.Equal((ushort)0x8000, small.Bits);
            Assert.Equal(BitField16.SingleBit(15), small);
            Assert.Equal(BitField16.Empty, BitField16.SingleBit(16));
            Assert.Equal((ushort)31, BitField16.Lowest(5).Bits);
            Assert.True(BitField16.Lowest(16).IsFull);
            Assert.True((small & ~small).IsEmpty);
            Assert.Equal(BitField16.Full, small | ~small);
            Assert.Equal(1, (small ^ BitField16.Empty).CountBitsSet);
            small.BitwiseNot();
            // BitwiseNot flips the bits in place, so one set bit becomes 15 of 16.
            Assert.Equal(15, small.CountBitsSet);

            var field = new BitField32();
            field.SetBit(31);
            field[0] = true;
            Assert.True(field.GetBit(31) && field[31] && field.GetBit(0));
            Assert.Equal(0x80000001u, field.Bits);
            field.ClearBit(31);
            field[0] = false;
            Assert.True(field.IsEmpty);
            Assert.Equal(7u, BitField32.Lowest(3).Bits);
            Assert.Equal(BitField32.Full, BitField32.Lowest(32));
            // A count above the width clamps to all 32 bits.
            Assert.Equal(BitField32.Full, BitField32.Lowest(40));
            Assert.True((~BitField32.Empty).IsFull);
            Assert.Equal(new BitField32(6u), new BitField32(3u) ^ new BitField32(5u));
            Assert.Equal(new BitField32(1u), new BitField32(3u) & new BitField32(5u));
            var combined = new BitField32(3u);
            combined.BitwiseOr(new BitField32(4u));
            // In place: 3 | 4 = 7, then 7 & 6 = 6, then 6 ^ 2 = 4.
            combined.BitwiseAnd(new BitField32(6u));
            combined.BitwiseXor(new BitField32(2u));
            Assert.Equal(4u, combined.Bits);
            Assert.True(new BitField32(true) == BitField32.Full);
            Assert.True(new BitField32(4u).Equals((object)combined));
            Assert.Equal(new BitField32(4u).GetHashCode(), combined.GetHashCode());
            Assert.NotEqual(new BitField32(4u), new BitField32(5u));
        }

        [Fact]
        public void BitField128And256_CombineWords()
        {
            // Each field is two 64-bit words, combined word by word: 0b1100 & 0b1010 = 0b1000 and
            // 1 & 0 = 0. a has three bits set, two in the first word and one in the second.
            var a = new BitField128(0b1100, 1);
            var b = new BitField128(0b1010, 0);
            Assert.Equal(new BitField128(0b1000, 0), a & b);
            Assert.Equal(new BitField128(0b1110, 1), a | b);
            Assert.Equal(new BitField128(0b0110, 1), a ^ b);
            Assert.Equal(BitField128.Full, a | ~a);
            Assert.Equal(3, a.CountBitsSet);
            Assert.Equal(128, BitField128.Full.CountBitsSet);
            a.BitwiseOr(b);
            // (0b1110, 1) masked by (all ones, 0) keeps only the first word. The xor with 0b0010
            // then clears that bit, leaving (0b1100, 0), and inverting it sets 128 - 2 = 126 bits.
            a.BitwiseAnd(new BitField128(ulong.MaxValue, 0));
            a.BitwiseXor(new BitField128(0b0010, 0));
            Assert.Equal(new BitField128(0b1100, 0), a);
            a.BitwiseNot();
            Assert.Equal(126, a.CountBitsSet);
            a.Clear();
            Assert.True(a == BitField128.Empty);
            Assert.True(a != BitField128.Full);
            Assert.Equal(new BitField128(1, 2).GetHashCode(), new BitField128(1, 2).GetHashCode());
            // Word order matters: the same two words swapped make an unequal field.
            Assert.False(new BitField128(1, 2).Equals((object)new BitField128(2, 1)));

            var c = new BitField256(1, 2, 4, 8);
            var d = new BitField256(1, 0, 4, 0);
            Assert.Equal(d, c & d);
            Assert.Equal(c, c | d);
            Assert.Equal(new BitField256(0, 2, 0, 8), c ^ d);
            Assert.Equal(BitField256.Full, ~BitField256.Empty);
            Assert.Equal(256, BitField256.Full.CountBitsSet);
            // The xor with d gives (0, 2, 0, 8), the or sets 1 in the first word, and the mask
            // keeps all three values. (1, 2, 0, 8) has three bits set, so its inverse has 253.
            c.BitwiseXor(d);
            c.BitwiseOr(new BitField256(1, 0, 0, 0));
            c.BitwiseAnd(new BitField256(1, 2, 0, ulong.MaxValue));
            Assert.Equal(new BitField256(1, 2, 0, 8), c);
            c.BitwiseNot();
            Assert.Equal(253, c.CountBitsSet);
            Assert.True(new BitField256(false) == BitField256.Empty);
            Assert.True(c != BitField256.Full);
            Assert.Equal(new BitField256(1, 2, 3, 4).GetHashCode(), new BitField256(1, 2, 3, 4).GetHashCode());
        }

        [Fact]
        public void SmallBitFieldBuffer_ReadsBackWhatWasWritten()
        {
            var writer = new SmallBitFieldBuffer(false);
            writer.Write(true);
            writer.Write(false);
            writer.Write(5, 3);
            writer.Write(-1, 2);
            writer.WriteUNorm(0.5f, 4);
            writer.WriteSNorm(-1f, 4);
            // The widths add up to 1 + 1 + 3 + 2 + 4 + 4 + 3 = 18. The two WriteChecked calls that
            // throw, 8 needing four bits and -1 being negative, therefore leave the position
            // unchanged.
            writer.WriteChecked(7, 3);
            Assert.Throws<ArgumentException>(() => writer.WriteChecked(8, 3));
            Assert.Throws<ArgumentException>(() => writer.WriteChecked(-1, 3));
            Assert.Equal(18, writer.BitPosition);

            var reader = new SmallBitFieldBuffer(writer.BitField.Bits);
            Assert.True(reader.Read());
            Assert.False(reader.Read());
            Assert.Equal(5, reader.Read(3));
            // Only the low two bits of -1 were kept, and they read back as 3.
            Assert.Equal(3, reader.Read(2));
            // Four bits give 15 steps; 0.5 comes back as 8 / 15, about 0.5333, checked to five
            // decimals.
            Assert.Equal(8f / 15f, reader.ReadUNorm(4), 5);
            Assert.Equal(-1f, reader.ReadSNorm(4));
            Assert.Equal(7, reader.Read(3));

            var wide = new SmallBitFieldBuffer(false);
            wide.WriteChecked(5, 32);
            Assert.Equal(5, new SmallBitFieldBuffer(wide.BitField.Bits).Read(32));

            var bytes = new SmallBitFieldBuffer(0x0102UL);
            Assert.Equal(8, bytes.AsSpan().Length);
            Span<byte> first = bytes.AsSpan(2);
            // AsSpan(n) views the first n bytes in memory order. On little-endian machines the low
            // byte comes first, on big-endian ones the high bytes do, and writing through the span
            // changes Bits.
            Assert.Equal(BitConverter.IsLittleEndian ? new byte[] { 2, 1 } : new byte[] { 0, 0 }, first.ToArray());
            first[0] = 3;
            Assert.Equal(BitConverter.IsLittleEndian ? 0x0103UL : 0x0300000000000102UL, bytes.BitField.Bits);
            Assert.Throws<ArgumentException>(() => bytes.AsSpan(9));
            Assert.True(new SmallBitFieldBuffer(true).BitField.Bits == ulong.MaxValue);
        }
    }
}
