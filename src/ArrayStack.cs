/*
 * A LIFO stack over an array whose first Count slots hold the elements, with the top at Count-1.
 * Push doubles the array when it is full, starting at 4 from an empty array, and Pop clears the
 * vacated slot. Peek and Pop do no empty check, so callers must ensure Count > 0.
 */
using System;

public struct ArrayStack<T>
{
	private T[] m_elements;
	private int m_size;
    
    public int Count => m_size;
    public int Capacity => m_elements.Length;
    
    public T[] Elements => m_elements;

	public ArrayStack(int capacity)
	{
		m_elements = new T[capacity];
		m_size = 0;
	}

	public void Clear()
	{
		Array.Clear(m_elements, 0, m_size);
		m_size = 0;
	}

	public T Peek()
	{
		return m_elements[m_size-1];
	}

	public void Push(T element)
	{
		if (m_size == m_elements.Length)
		{
            Array.Resize(ref m_elements, Math.Max(4, m_elements.Length*2));
		}

		m_elements[m_size] = element;
		++m_size;
	}

	public T Pop()
	{
		--m_size;
		var element = m_elements[m_size];
		m_elements[m_size] = default;
		return element;
	}
}
