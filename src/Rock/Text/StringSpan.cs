/*
 * Value type naming a range of an existing string by String, Index and Count, so the characters
 * are not copied. Equality, hashing and the string operators compare only that range with ordinal
 * rules. IndexOf and Substring work relative to Index, and a null string converts to Empty.
 */
using System;
using System.Collections.Generic;

namespace Rock.Text
{
	[System.Diagnostics.DebuggerDisplay("{DebugValue}")]
	public struct StringSpan : IEquatable<StringSpan>, ITextEnumerator
	{
		public StringSpan(string str) : this(str, 0, str.Length) { }
		public StringSpan(string str, int index, int count)
		{
			String = str;
			Index = index;
			Count = count;
		}

		private string DebugValue => ToString();

		public readonly string String;
		public readonly int Index;
		public readonly int Count;

		int ITextEnumerator.Length => Count;

		/// <summary>
		/// A negative Count is treated as empty here, in ToString and in hashing.
		/// </summary>
		public bool IsEmpty => Count <= 0;

    public ReadOnlySpan<char> Span => String.AsSpan(Index, Count);

    public char this[int index] => String[Index + index];

    #region Equals

    /// <summary>
    /// Counts are compared first so CompareOrdinal sees equal-length ranges; spans over different
    /// strings or offsets can still be equal.
    /// </summary>
    public bool Equals(StringSpan other) { return Count == other.Count && string.CompareOrdinal(String, Index, other.String, other.Index, Count) == 0; }
    public bool Equals(StringSpan other, StringComparison comparison) { return Count == other.Count && string.Compare(String, Index, other.String, other.Index, Count, comparison) == 0; }
    public override bool Equals(object obj) { return obj is StringSpan && Equals((StringSpan)obj); }

    #endregion

    #region Hash Code

    public override unsafe int GetHashCode()
		{
			// Every empty span hashes to 0, in line with Equals treating zero-length ranges as
			// equal.
			if (Count > 0)
      {
        // The string is pinned so the pointer to the character at Index stays valid while hashing.
        fixed (char* cp = String)
        {
          return StringHelper.GetHashCode(cp + Index, Count);
        }
      }

			return 0;
		}

		public unsafe int GetHashCodeOrdinalIgnoreCase()
    {
      if (Count > 0)
      {
        fixed (char* cp = String)
        {
          return StringHelper.GetHashCodeOrdinalIgnoreCase(cp + Index, Count);
        }
      }

      return 0;
    }

    #endregion

    public override string ToString() { return Count > 0 ? String.Substring(Index, Count) : string.Empty; }

    public void CopyTo(int sourceIndex, char[] destination, int destinationIndex, int length) { String.CopyTo(sourceIndex + Index, destination, destinationIndex, length); }
    public int IndexOf(char character)
    {
      // String.IndexOf searches to the end of the whole string, so a hit past the span maps to -1.
      // Example: span "bc" of "abcab" (Index 1, Count 2) finds 'a' at 3, giving 2, not below
      // Count, so -1.
      var result = String.IndexOf(character, Index) - Index;
      return result >= 0 && result < Count ? result : -1;
    }
    /// <summary>
    /// The length is clamped at zero; startIndex is not checked against Count.
    /// </summary>
    public StringSpan Substring(int startIndex) { return new StringSpan(String, Index + startIndex, Math.Max(0, Count - startIndex)); }
    public StringSpan Substring(int startIndex, int length) { return new StringSpan(String, Index + startIndex, Math.Max(0, Math.Min(Count - startIndex, length))); }

    public static readonly StringSpan Empty = new StringSpan(string.Empty, 0, 0);

    #region Operators

    public static implicit operator StringSpan(string str) { return str != null ? new StringSpan(str, 0, str.Length) : Empty; }

    public static bool operator ==(StringSpan a, StringSpan b) { return a.Equals(b); }
    public static bool operator !=(StringSpan a, StringSpan b) { return !(a == b); }
    /// <summary>
    /// A null string never equals a span, not even an empty one.
    /// </summary>
    public static bool operator ==(StringSpan a, string b) { return b != null && a.Count == b.Length && string.CompareOrdinal(a.String, a.Index, b, 0, a.Count) == 0; }
    public static bool operator !=(StringSpan a, string b) { return !(a == b); }
    public static bool operator ==(string a, StringSpan b) { return b == a; }
    public static bool operator !=(string a, StringSpan b) { return b != a; }

    #endregion
  }
}
