/*
 * Writes values into a 64-bit field one after another, starting at the lowest bit, with
 * BitPosition advancing by each value's width. Reads must use the same order and widths as the
 * writes. Writes only OR bits in, so they assume the target bits are still zero.
 */
using System;

/// <summary>
/// Packs small values into a single <see cref="BitField64"/>.
/// </summary>
public struct SmallBitFieldBuffer
{
	/// <summary>
	/// The size of <see cref="BitField"/> that <see cref="SmallBitFieldBuffer"/> uses.
	/// </summary>
	public const int Size = 8;

	public BitField64 BitField;
	public int BitPosition;

	public SmallBitFieldBuffer(ulong bits)
	{
		BitField = new BitField64(bits);
		BitPosition = 0;
	}

	public SmallBitFieldBuffer(bool value)
	{
		BitField = new BitField64(value);
		BitPosition = 0;
	}

	public void Write(bool value)
	{
		if (value)
		{
			BitField.Bits |= 1uL << BitPosition;
		}

		BitPosition += 1;
	}

	public void WriteUNorm(float value, int bitCount)
	{
		ulong mask = (1uL << bitCount) - 1;
		// The value is scaled by the largest code and rounded half to even. Example: 0.5 in 3 bits
		// gives 3.5, stored as 4 and read back as 4/7 ≈ 0.571.
		BitField.Bits |= ((ulong)Math.Round((double)value * mask) & mask) << BitPosition;
		BitPosition += bitCount;
	}

	public void WriteSNorm(float value, int bitCount)
	{
		// Maps -1..1 onto 0..1 before storing.
		WriteUNorm((value * 0.5f) + 0.5f, bitCount);
	}

	public void Write(int value, int bitCount)
	{
		ulong mask = (1uL << bitCount) - 1;
		BitField.Bits |= (((ulong)value) & mask) << BitPosition;
		BitPosition += bitCount;
	}

	public void WriteChecked(int value, int bitCount)
	{
		uint mask = (uint)((1uL << bitCount) - 1);
		// Casting to uint turns negative values into huge ones, so they fail too. Example: 3 bits
		// allow 0 to 7, and both 8 and -1 throw.
		if ((uint)value > mask)
		{
			throw new ArgumentException(
				$"Cannot write {value} as {bitCount} bits, maximum allowed value is {mask}",
				nameof(value));
		}
		BitField.Bits |= (((ulong)value) & mask) << BitPosition;
		BitPosition += bitCount;
	}

	public bool Read()
	{
		bool value = (BitField.Bits >> BitPosition & 1uL) != 0;
		BitPosition += 1;
		return value;
	}

	public float ReadUNorm(int bitCount)
	{
		ulong mask = (1uL << bitCount) - 1;
		ulong bits = BitField.Bits >> BitPosition & mask;
		BitPosition += bitCount;
		return (float)((double)bits / mask);
	}

	public float ReadSNorm(int bitCount)
	{
		return (ReadUNorm(bitCount) * 2) - 1;
	}

	public int Read(int bitCount)
	{
		ulong mask = (1uL << bitCount) - 1;
		int value = (int)(BitField.Bits >> BitPosition & mask);
		BitPosition += bitCount;
		return value;
	}
}
