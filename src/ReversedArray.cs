/// <summary>
/// utility class to reverse array on access
/// </summary>
public struct ReversedArray<T>
{
	public int Length => m_array.Length;

	public T this[int index]
	{
		// Reversal maps index i to Length-1-i. For example, with Length 5, index 0 reads element
		// 4.
		get => m_array[m_isReversed ? m_array.Length - 1 - index : index];
		set => m_array[m_isReversed ? m_array.Length - 1 - index : index] = value;
	}

	public ReversedArray(T[] array, bool isReversed)
	{
		m_array = array;
		m_isReversed = isReversed;
	}

	private T[] m_array;
	private bool m_isReversed;
}
