namespace System.Collections.Generic
{
	/// <summary>
	/// Read-only view of an array. It shares the array, so it sees later writes to it.
	/// </summary>
	public struct ArrayReader<T>
	{
		private readonly T[] m_array;

		public int Count => m_array.Length;

		public T this[int index] => m_array[index];

		public ArrayReader(T[] array)
		{
			m_array = array;
		}

		public void CopyTo(int sourceIndex, T[] destination, int destinationIndex, int length)
		{
			Array.Copy(m_array, sourceIndex, destination, destinationIndex, length);
		}

		public ReadOnlySpan<T> AsSpan() => m_array;

		public int IndexOf(T item, int startIndex, int count) => Array.IndexOf(m_array, item, startIndex, count);

		public bool Contains(T item) => Array.IndexOf(m_array, item) >= 0;

		public Enumerator GetEnumerator() => new Enumerator(m_array);

		/// <summary>
		/// Shares the array without copying; array covariance lets TDerived[] be read as T[].
		/// </summary>
		public static ArrayReader<T> CreateFrom<TDerived>(ArrayReader<TDerived> reader) where TDerived : class, T
		{
			return new ArrayReader<T>((T[])(object)reader.m_array);
		}

		public static implicit operator ArrayReader<T>(T[] array)
		{
			return new ArrayReader<T>(array);
		}

		public struct Enumerator : IEnumerator<T>
		{
			private readonly T[] m_array;
			private int m_index;

			public T Current => m_array[m_index];

			public Enumerator(T[] array)
			{
				m_array = array;
				m_index = -1;
			}

			public bool MoveNext()
			{
				return ++m_index < m_array.Length;
			}

			object IEnumerator.Current => Current;
			void IEnumerator.Reset() => m_index = -1;
			void IDisposable.Dispose() {}
		}
	}
}
