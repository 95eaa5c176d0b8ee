/*
 * Wraps any sequence of key/value pairs in a struct that stores no pairs and forwards each
 * enumeration to the wrapped sequence, so nothing checks the keys for duplicates.
 */
namespace System.Collections.Generic
{
	/// <summary>
	/// A sequence of key/value pairs, enumerated as given.
	/// </summary>
	public struct DictionaryEnumerable<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
	{
		private readonly IEnumerable<KeyValuePair<TKey, TValue>> m_enumerable;

		public DictionaryEnumerable(IEnumerable<KeyValuePair<TKey, TValue>> enumerable)
		{
			m_enumerable = enumerable;
		}

		public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => m_enumerable.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
