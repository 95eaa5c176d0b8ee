/*
 * Copies text onto the top of a character push stack and returns a CharSpan view over the copied
 * characters in Data, together with the token from OnPush. Reserve must run before the copy, and
 * the view is built before OnPush while m_count still marks the old top.
 */
using System;
using System.Runtime.CompilerServices;

public class TextStack : PushStack<char>
{
	//****************************************
	// Public functions
	//****************************************

	public TextStack(int initialCapacity)
		: base(initialCapacity)
	{
	}

	public PushStack<char>.Token Push(string str, out CharSpan text)
	{
		Reserve(m_count + str.Length);
		str.CopyTo(0, Data, m_count, str.Length);

		text = new CharSpan(Data, m_count, str.Length);
		return OnPush(str.Length);
	}

	public PushStack<char>.Token Push<T>(T str, out CharSpan text) where T : ITextEnumerator
	{
		Reserve(m_count + str.Length);
		str.CopyTo(0, Data, m_count, str.Length);

		text = new CharSpan(Data, m_count, str.Length);
		return OnPush(str.Length);
	}
}
