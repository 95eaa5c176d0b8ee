/*
 * A ring-buffer queue: elements live in m_elements starting at m_head and wrap past the end, and
 * m_size counts them, so logical position p sits at (m_head + p) % Length. Enqueue writes at the
 * tail and, when the array is full, doubles it while unwrapping the contents to start at index 0.
 * Dequeue reads and clears the head slot and advances the head modulo the length. Cleared slots
 * hold default, so removed elements keep no references in the array.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public struct ArrayQueue<T>: IReadOnlyList<T>
{
	T[] m_elements;
	int m_head;
	int m_size;
    
    public int HeadIndex => m_head;
    public int TailIndex => (m_head + m_size) % m_elements.Length;

    public int Count => m_size;
    public int Capacity => m_elements.Length;

    public T Front
    {
	    get
	    {
		    if (m_size <= 0)
			    throw new InvalidOperationException("Queue is empty");

		    return m_elements[m_head];
	    }
    }    

    public T Back
    {
	    get
	    {
		    if (m_size <= 0)
			    throw new InvalidOperationException("Queue is empty");
            
		    return m_elements[(m_head + m_size - 1) % m_elements.Length];
	    }
    }

    public ref T this[int position] {
	    get
	    {
		    if (position >= m_size)
			    throw new InvalidOperationException("Invalid position, position must be smaller than Count");
            
		    return ref m_elements[(m_head + position) % m_elements.Length];
	    }
    }

    public T[] Elements => m_elements;

	public ArrayQueue(int capacity)
	{
		m_elements = new T[capacity];
		m_head = 0;
		m_size = 0;
	}

	public void Clear()
	{
		Clear(m_size);
		m_head = 0;
		m_size = 0;
	}

	private void Clear(int count)
	{
		// Clears count slots from the head and splits the clear at the array end when they wrap.
		// For example, length 8, head 6 and count 4 clear slots 6..7 and then 0..1.
		if (m_head + count <= m_elements.Length)
		{
			Array.Clear(m_elements, m_head, count);
		}
		else
		{
			Array.Clear(m_elements, m_head, m_elements.Length - m_head);
			Array.Clear(m_elements, 0, m_head + count - m_elements.Length);
		}
	}

	public void Enqueue(T element)
	{
		if (m_size == m_elements.Length)
		{
			// Growth doubles the length, with a floor of 4 so a zero-capacity queue can grow. When
			// the head is not 0, the two wrapped runs are copied in order: with length 4 and head
			// 2, slots 2,3 move to 0,1 and slots 0,1 move to 2,3, after which the head becomes 0.
			var newArray = new T[Math.Max(m_elements.Length * 2, 4)];
			if (m_head == 0)
			{
				//no copy loop required
				Array.Copy(m_elements, 0, newArray, 0, m_elements.Length);
			}
			else
			{
				Array.Copy(m_elements, m_head, newArray, 0, m_elements.Length - m_head);
				Array.Copy(m_elements, 0, newArray, m_elements.Length - m_head, m_head);
				m_head = 0;
			}
            
			m_elements = newArray;		
		}

		m_elements[TailIndex] = element;
		++m_size;
	}

	public T Dequeue()
	{
		if (m_size <= 0)
			throw new InvalidOperationException("Queue is empty");
        
		var element = m_elements[m_head];
		m_elements[m_head] = default;
		--m_size;

        m_head = (m_head + 1) % m_elements.Length;
		
		return element;
	}

	public void Dequeue(int count)
	{
		if (count > m_size)
			throw new InvalidOperationException("Not enough elements");
        
		Clear(count);
		m_size -= count;

        m_head = (m_head + count) % m_elements.Length;
	}

	public bool TryDequeue(out T result)
	{
		if (m_size > 0)
		{
			result = Dequeue();
			return true;
		}

		result = default;
		return false;
	}

	public ArrayQueueEnumerator<T> GetEnumerator()
	{
		return new ArrayQueueEnumerator<T>(this);
	}

	T IReadOnlyList<T>.this[int index] => this[index];
	
	IEnumerator<T> IEnumerable<T>.GetEnumerator() => GetEnumerator();
	IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
