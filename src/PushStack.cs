using System;

/// <summary>
/// An array that grows with each new element and can be resized back to an earlier size.
/// </summary>
/// <remarks>
/// <para>
/// This is used for "scripting" macros that can reference previously generated data within the
/// macro context (e.g. insert a constant whose value is generated within the macro). This works
/// because macros are lists of serialized method calls that are executed in order, similary to how
/// instructions in <see cref="IL{TState}"/> are executed, so they can refer to any previous values
/// until a macro "call" ends.
/// </para>
/// <para>
/// To use <see cref="PushStack{T}"/>, call <see cref="Reserve"/> with the expected maximum size
/// you want to accommodate, so the macro can prealocate the memory and reuse it between
/// invocations. Next, acquire a token with <see cref="GetToken"/>, wrap the call of macro
/// methods in a <c>using</c> block with this token: the size of the stack will be reset to before
/// called methods (and thus any values they generated) after the block.
/// </para>
/// </remarks>
public class PushStack<T>
{
	/// <summary>
	/// The raw backing array of <typeparamref name="T"/> values.
	/// Should not be modified unless the modification retains data stored within.
	/// </summary>
	public T[] Data => m_array;

	/// <summary>
	/// The amount of valid data stored within the stack.
	/// </summary>
	public int Count => m_count;

	/// <summary>
	/// Constructs a <see cref="PushStack{T}"/> with a fixed initial capacity size.
	/// </summary>
	public PushStack(int initialCapacity)
	{
		m_array = new T[initialCapacity];
		m_count = 0;
	}

	/// <summary>
	/// Makes sure that this instance of <see cref="PushStack{T}"/> can hold at least
	/// a <paramref name="capacity"/> amount of values.
	/// </summary>
	public void Reserve(int capacity)
	{
		if (m_array.Length < capacity)
		{
			// Capacity at least doubles, which keeps repeated single pushes at amortized constant
			// cost.
			Array.Resize(ref m_array, Math.Max(m_array.Length * 2, capacity));
		}
	}

	/// <returns>
	/// The token can be disposed to pop all the values that were <see cref="Push"/>ed after
	/// it is created.
	/// </returns>
	public Token GetToken()
	{
		return new Token(this, m_count);
	}

	public Token Push(T element)
	{
		Reserve(m_count + 1);
		m_array[m_count] = element;
		// The token records the count before this push, so disposing it removes this element and
		// everything pushed after it.
		return new Token(this, m_count++);
	}

	/// <summary>
	/// Reduce the size of this instance of <see cref="PushStack{T}"/> to a given <paramref name="count"/>.
	/// </summary>
	public void Reduce(int count)
	{
		// Vacated slots are cleared so references held there can be collected. The count must not
		// exceed the current Count.
		Array.Clear(m_array, count, m_count - count);
		m_count = count;
	}

	protected Token OnPush(int elementCount)
	{
		int originalCount = m_count;
		// Derived types write elementCount values into Data themselves, and they must reserve
		// capacity first.
		m_count += elementCount;
		return new Token(this, originalCount);
	}

	/// <summary>
	/// A disposable token to wrap a scope that <see cref="Push"/>ed data within.
	/// </summary>
	public struct Token : IDisposable
	{
		private PushStack<T> m_stack;
		private int m_originalCount;

		public Token(PushStack<T> stack, int originalCount)
		{
			m_stack = stack;
			m_originalCount = originalCount;
		}

		public void Dispose()
		{
			// Tokens have to be disposed in reverse order of creation. Disposing the same token
			// twice goes through a null stack.
			m_stack.Reduce(m_originalCount);
			m_stack = null;
		}
	}

	private T[] m_array;
	protected int m_count;
}
