/// <summary>
/// Helper class for text parsing.
/// </summary>
public static class TextHelper
{
	/// <summary>
	/// Compares length characters, returning true for a length of 0 or less.
	/// </summary>
	public static unsafe bool EqualsOrdinal(char* a, char* b, int length)
	{
		// Checks ten characters per round as five 32-bit reads of two chars each, then one char at
		// a time: 13 chars take one block and 3 single steps.
		while (length >= 10)
		{
			// Compar words
			if (*(int*)(a + 0) != *(int*)(b + 0))
				return false;

			if (*(int*)(a + 2) != *(int*)(b + 2))
				return false;

			if (*(int*)(a + 4) != *(int*)(b + 4))
				return false;

			if (*(int*)(a + 6) != *(int*)(b + 6))
				return false;

			if (*(int*)(a + 8) != *(int*)(b + 8))
				return false;

			a += 10;
			b += 10;
			length -= 10;
		}

		while (length > 0 && *a == *b)
		{
			++a;
			++b;
			--length;
		}

		return length <= 0;
	}
}
