/// <summary>
/// Helper class for text parsing.
/// </summary>
public static class TextHelper
{
	public static unsafe bool EqualsOrdinal(char* a, char* b, int length)
	{
		var _a = a;
		var _b = b;

		// Compares five 32-bit words (ten chars) per pass, then finishes char by char.
		while (length >= 10)
		{
			// Compar words
			if (*(int*)(_a + 0) != *(int*)(_b + 0))
				return false;

			if (*(int*)(_a + 2) != *(int*)(_b + 2))
				return false;

			if (*(int*)(_a + 4) != *(int*)(_b + 4))
				return false;

			if (*(int*)(_a + 6) != *(int*)(_b + 6))
				return false;

			if (*(int*)(_a + 8) != *(int*)(_b + 8))
				return false;

			_a += 10;
			_b += 10;
			length -= 10;
		}

		while (length > 0 && *_a == *_b)
		{
			++_a;
			++_b;
			--length;
		}

		return length <= 0;
	}
}
