/*
 * Yields its value once: the first MoveNext returns true and clears the ready flag, and later
 * calls return false until Reset. A default instance yields nothing.
 */
using System.Collections;
using System.Collections.Generic;

public struct SingleValueEnumerator<T> : IEnumerator<T>
{
	public T Value
	{
		readonly get => m_value;
		set => m_value = value;
	}

	public SingleValueEnumerator(T value)
	{
		m_value = value;
		m_ready = true;
	}

	T IEnumerator<T>.Current => Value;

	object IEnumerator.Current => Value;

	bool IEnumerator.MoveNext()
	{
		bool ready = m_ready;
		m_ready = false;
		return ready;
	}

	void IEnumerator.Reset()
	{
		m_ready = true;
	}

	void System.IDisposable.Dispose()
	{ }

	private T m_value;
	private bool m_ready;
}
