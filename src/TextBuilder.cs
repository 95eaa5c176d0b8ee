/*
 * Builds text inside one preallocated string, writing characters through fixed pointers and
 * changing the string's visible length with StringHelper.SetStringLength, with a '\0' after the
 * last character. Capacity is the allocated character count. When an append needs more,
 * EnsureCapacity replaces the struct with a larger one and copies the text, so only the variable
 * the call was made on sees the new string. Struct copies share one string until growth.
 */
using Rock.Text;
using System;

/// <summary>
/// Simplified <see cref="System.Text.StringBuilder"/>. Builds an exact mutable string.
/// </summary>
public struct TextBuilder
{
	//****************************************
	// Public data
	//****************************************

	public readonly string Value;
	public readonly int Capacity;

	//****************************************
	// Public properties
	//****************************************

	public int Length => Value.Length;

	public char this[int index] { get => Value[index]; set => SetChar(index, value); }

	//****************************************
	// Public functions
	//****************************************

	public TextBuilder(int capacity)
	{
		// Clear then sets the visible length to 0 so the builder starts empty.
		Value = StringHelper.AllocateString(capacity);
		Capacity = capacity;

		Clear();
	}

	public override string ToString()
	{
		return Value;
	}

	public unsafe void Append(char value)
	{
		EnsureCapacity(Length + 1);
		int l = Value.Length;

		fixed (char* ptr = Value)
		{
			unchecked
			{
				ptr[l] = value;
				++l;
				ptr[l] = '\0';

				StringHelper.SetStringLength(ptr, l);
			}
		}
	}

	public void Append(string value)
	{
		Append(value, 0, value.Length);
	}

	public unsafe void Append(string value, int startIndex, int count)
	{
		// Out-of-range arguments throw InvalidOperationException rather than
		// ArgumentOutOfRangeException.
		if (startIndex < 0 || count < 0 || startIndex + count > value.Length)
			throw new InvalidOperationException("Invalid startIndex and count");

		EnsureCapacity(Length + count);
		int l = Value.Length;
		int newLen = l + count;

		fixed (char* ptrStr = Value)
		fixed (char* ptrVal = value)
		{
			Rock.Interop.wstrcpy(ptrStr + l, ptrVal + startIndex, count);
			ptrStr[newLen] = '\0';

			StringHelper.SetStringLength(ptrStr, newLen);
		}
	}

	public unsafe void AppendStringBuilder(System.Text.StringBuilder value, int startIndex, int count)
	{
		if (startIndex < 0 || count < 0 || startIndex + count > value.Length)
			throw new InvalidOperationException("Invalid startIndex and count");

		EnsureCapacity(Length + count);
		int l = Value.Length;
		int newLen = l + count;

		fixed (char* ptrStr = Value)
		{
			// StringBuilder is read one character at a time through its indexer, offset so the
			// first copied character lands at the old length.
			for (int i = startIndex; i < startIndex + count; ++i)
			{
				ptrStr[l + i - startIndex] = value[i];
			}
			ptrStr[newLen] = '\0';

			StringHelper.SetStringLength(ptrStr, newLen);
		}
	}

	public unsafe void Append(char[] value, int startIndex, int count)
	{
		if (startIndex < 0 || count < 0 || startIndex + count > value.Length)
			throw new InvalidOperationException("Invalid startIndex and count");

		EnsureCapacity(Length + count);
		int l = Value.Length;
		int newLen = l + count;

		fixed (char* ptrStr = Value)
		{
			// Skipped for count 0 because fixed on an empty array yields a null pointer.
			if (count > 0)
			{
				fixed (char* ptrVal = value)
				{
					Rock.Interop.wstrcpy(ptrStr + l, ptrVal + startIndex, count);
				}
			}

			ptrStr[newLen] = '\0';

			StringHelper.SetStringLength(ptrStr, newLen);
		}
	}

	public unsafe void Clear()
	{
		fixed (char* ptrStr = Value)
		{
			*ptrStr = '\0';
			StringHelper.SetStringLength(ptrStr, 0);
		}
	}

	public void EnsureCapacity(int requiredCapacity)
	{
		if (Capacity < requiredCapacity)
		{
			string checkPoint = Value;
			// Growth takes the largest of 8, double the capacity, and the request: capacity 10
			// needing 11 becomes 20, and capacity 0 becomes 8.
			this = new TextBuilder(Math.Max(8, Math.Max(Capacity * 2, requiredCapacity)));
			// Copies the old text into the new string, since the assignment above started it
			// empty.
			Append(checkPoint);
		}
	}

	//****************************************
	// Private functions
	//****************************************

	private unsafe void SetChar(int index, char value)
	{
		// Bounds are the current length, not the capacity, so only written characters can be
		// changed.
		if (index < 0 || index >= Value.Length)
			throw new ArgumentOutOfRangeException(nameof(index), "Invalid index");

		fixed (char* ptrStr = Value)
			ptrStr[index] = value;
	}
}
