using System;
using System.Diagnostics;

/// <summary>
/// A <see langword="readonly"/> substring (view) of a string.
/// </summary>
[DebuggerDisplay("{DebugValue}")]
public struct CharSpan : IEquatable<CharSpan>, ITextEnumerator
{
	/// <summary>
	/// An empty substring.
	/// </summary>
	public static readonly CharSpan Empty = new CharSpan(EmptyArray<char>.Value, 0, 0);

	/// <summary>
	/// The text referenced by this instance.
	/// </summary>
	public readonly char[] Array;

	/// <summary>
	/// The start index of this sub string.
	/// </summary>
	public readonly int Index;

	/// <summary>
	/// The number of characters this sub string spans.
	/// </summary>
	public readonly int Length;

	int ITextEnumerator.Length => this.Length;

	/// <summary>
	/// Accesses the character a the specified position.
	/// </summary>
	public char this[int index] { get => Array[Index + index]; set => Array[Index + index] = value; }

	private string DebugValue => ToString();

	/// <summary>
	/// Creates a sub string.
	/// </summary>
	public CharSpan(char[] str) : this(str, 0, str.Length)
	{
	}

	/// <summary>
	/// Creates a sub string.
	/// </summary>
	/// <param name="str">The string the sub string is part of.</param>
	/// <param name="index">The start index of the sub string in <paramref name="str"/>.</param>
	/// <param name="count">The number of characters the sub string spans.</param>
	public CharSpan(char[] str, int index, int count)
	{
		Array = str;
		Index = index;
		Length = count;
	}

	/// <summary>
	/// Creats a sub string of a sub string.
	/// </summary>
	/// <param name="offset">The distance from this sub strings start to the new sub strings start.</param>
	public CharSpan Substring(int offset, int length)
	{
		return new CharSpan(this.Array, this.Index + offset, length);
	}

	public void CopyTo(int sourceIndex, char[] destination, int destinationIndex, int length)
	{
		System.Array.Copy(Array, sourceIndex + Index, destination, destinationIndex, length);
	}

	public unsafe bool Equals(CharSpan other)
	{
		if (Length != other.Length)
			return false;

		if (Length == 0)
			return true;

		// Pinning is skipped for empty spans above because taking the address of the element at
		// Index would throw when Index equals the array length.
		fixed (char* a = &Array[Index])
		fixed (char* b = &other.Array[other.Index])
			return TextHelper.EqualsOrdinal(a, b, Length);
	}

	public override bool Equals(object obj)
	{
		return obj is CharSpan span && Equals(span);
	}

	/// <summary>
	/// Hashes only the viewed range, so two spans over different arrays with equal text get equal
	/// hashes, matching Equals.
	/// </summary>
	public override unsafe int GetHashCode()
	{
		if (Length > 0)
		{
			fixed (char* p = Array)
				return StringHelper.GetHashCode(p + Index, Length);
		}
		else
		{
			return 0;
		}
	}

	public override string ToString()
	{
		if (Length > 0)
		{
			return new string(Array, Index, Length);
		}
		else
		{
			return string.Empty;
		}
	}

	/// <summary>
	/// A null array converts to Empty rather than a span with a null Array, so Length and ToString
	/// stay usable.
	/// </summary>
	public static implicit operator CharSpan(char[] str)
	{
		if (str != null)
			return new CharSpan(str, 0, str.Length);
		return CharSpan.Empty;
	}

#pragma warning disable

	public static bool operator ==(CharSpan a, CharSpan b)
	{
		return a.Equals(b);
	}

	public static bool operator !=(CharSpan a, CharSpan b)
	{
		return !(a == b);
	}

	public static unsafe bool operator ==(CharSpan a, string b)
	{
		// A null string never equals a span, not even an empty one.
		if (b == null || a.Length != b.Length)
			return false;

		if (a.Length == 0)
			return true;

		fixed (char* pA = &a.Array[a.Index])
		fixed (char* pB = b)
			return TextHelper.EqualsOrdinal(pA, pB, a.Length);
	}

	public static bool operator !=(CharSpan a, string b)
	{
		return !(a == b);
	}

	public static bool operator ==(string a, CharSpan b)
	{
		return b == a;
	}

	public static bool operator !=(string a, CharSpan b)
	{
		return b != a;
	}
}
