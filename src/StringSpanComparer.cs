/*
 * Equality comparer for StringSpan keys that uses ordinal or ordinal case-insensitive comparison
 * according to IgnoreCase. The two shared instances cover both modes. Hashing switches on the same
 * flag, which keeps hash codes consistent with the equality test.
 */
using System;
using System.Collections.Generic;

public class StringSpanComparer : IEqualityComparer<Rock.Text.StringSpan>
{
	public static readonly StringSpanComparer Ordinal = new StringSpanComparer(false);
	public static readonly StringSpanComparer OrdinalIgnoreCase = new StringSpanComparer(true);

	public readonly bool IgnoreCase;

	public StringSpanComparer(bool ignoreCase)
	{
		this.IgnoreCase = ignoreCase;
	}

	public bool Equals(Rock.Text.StringSpan x, Rock.Text.StringSpan y)
	{
		return x.Equals(y, IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
	}

	public int GetHashCode(Rock.Text.StringSpan obj)
	{
		if (IgnoreCase)
		{
			return obj.GetHashCodeOrdinalIgnoreCase();
		}
		else
		{
			return obj.GetHashCode();
		}
	}
}
