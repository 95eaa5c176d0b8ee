/*
 * Wraps a Dictionary by reference, without copying it, and exposes only lookups, count and
 * enumeration, so the owner's later changes show through while holders cannot edit it.
 */
namespace System.Collections.Generic
{
	/// <summary>
	/// Read-only view of a Dictionary.
	/// </summary>
	public struct DictionaryReader<TKey, TValue>
	{
		/// <summary>
		/// One dictionary per type argument backs Empty, and no member here can add to it.
		/// </summary>
		public static readonly DictionaryReader<TKey, TValue> Empty = new DictionaryReader<TKey, TValue>(new Dictionary<TKey, TValue>());

		private readonly Dictionary<TKey, TValue> m_dictionary;

		public int Count => m_dictionary.Count;

		public DictionaryReader(Dictionary<TKey, TValue> dictionary)
		{
			m_dictionary = dictionary;
		}

		public bool Contains(TKey key) => m_dictionary.ContainsKey(key);

		public bool TryGetValue(TKey key, out TValue value) => m_dictionary.TryGetValue(key, out value);

		public Dictionary<TKey, TValue>.Enumerator GetEnumerator() => m_dictionary.GetEnumerator();

		public static implicit operator DictionaryReader<TKey, TValue>(Dictionary<TKey, TValue> dictionary)
		{
			return new DictionaryReader<TKey, TValue>(dictionary);
		}
	}
}
