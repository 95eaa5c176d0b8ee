/*
 * Wraps a List by reference and forwards count, indexing and enumeration, so later changes to the
 * list show through; Empty is one shared empty list per T.
 */
namespace System.Collections.Generic
{
	/// <summary>
	/// Read-only view of a List.
	/// </summary>
	public struct ListReader<T>
	{
		public static readonly ListReader<T> Empty = new ListReader<T>(new List<T>());

		private readonly List<T> m_list;

		public int Count => m_list.Count;

		public T this[int index] => m_list[index];

		public ListReader(List<T> list)
		{
			m_list = list;
		}

		public List<T>.Enumerator GetEnumerator() => m_list.GetEnumerator();

		public static implicit operator ListReader<T>(List<T> list)
		{
			return new ListReader<T>(list);
		}
	}
}
