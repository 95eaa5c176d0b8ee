namespace System.Collections.Generic
{
	/// <summary>
	/// Read-only view of a HashSet that may be null; check IsNull before reading it.
	/// </summary>
	public struct HashSetReader<T>
	{
		public static readonly HashSetReader<T> Empty = new HashSetReader<T>(new HashSet<T>());

		private readonly HashSet<T> m_hashSet;

		public bool IsNull => m_hashSet == null;

		public int Count => m_hashSet.Count;

		public HashSetReader(HashSet<T> hashSet)
		{
			m_hashSet = hashSet;
		}

		public bool Contains(T item) => m_hashSet.Contains(item);

		public HashSet<T>.Enumerator GetEnumerator() => m_hashSet.GetEnumerator();

		public static implicit operator HashSetReader<T>(HashSet<T> hashSet)
		{
			return new HashSetReader<T>(hashSet);
		}
	}
}
