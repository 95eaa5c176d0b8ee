/*
 * Extension helpers for HashSet and HashSetReader. They read or remove the first enumerated item,
 * toggle membership, compare sets, copy into a reusable buffer and test membership over struct
 * enumerators. The HashSet overloads of ContainsAny and ContainsAll wrap the set in a
 * HashSetReader and defer to the reader versions. Intersect hands off to
 * HashSetIntersectEnumerator.Create.
 */
namespace System.Collections.Generic
{
	public static class HashsetExtensions
	{
		public static T FirstOrDefault<T>(this HashSet<T> hashset)
		{
			using HashSet<T>.Enumerator enumerator = hashset.GetEnumerator();
			if (enumerator.MoveNext())
			{
				return enumerator.Current;
			}
			return default(T);
		}

		public static T FirstOrDefault<T>(this HashSetReader<T> hashset)
		{
			using HashSet<T>.Enumerator enumerator = hashset.GetEnumerator();
			if (enumerator.MoveNext())
			{
				return enumerator.Current;
			}
			return default(T);
		}

		public static bool RemoveFirst<T>(this HashSet<T> hashset, out T item)
		{
			using HashSet<T>.Enumerator enumerator = hashset.GetEnumerator();
			if (enumerator.MoveNext())
			{
				item = enumerator.Current;
				hashset.Remove(item);
				return true;
			}
			item = default(T);
			return false;
		}

		/// <summary>
		/// Unlike the overload above, this one assumes the set holds at least one item, since the
		/// MoveNext result is not checked.
		/// </summary>
		public static T RemoveFirst<T>(this HashSet<T> hashset)
		{
			using HashSet<T>.Enumerator enumerator = hashset.GetEnumerator();
			enumerator.MoveNext();
			T current = enumerator.Current;
			hashset.Remove(current);
			return current;
		}

		/// <summary>
		/// Adds when add is true and removes otherwise. The result tells whether the set changed,
		/// so adding an item already present returns false.
		/// </summary>
		public static bool Set<T>(this HashSet<T> hashset, T value, bool add) => !add ? hashset.Remove(value) : hashset.Add(value);

		/// <summary>
		/// The same reference, including both null, counts as equal. Otherwise the sets need equal
		/// counts and every item of a found in b, using b's comparer.
		/// </summary>
		public static bool EqualsHashset<T>(this HashSet<T> a, HashSet<T> b)
		{
			if (a == b)
			{
				return true;
			}
			if (a == null || b == null)
			{
				return false;
			}
			if (a.Count != b.Count)
			{
				return false;
			}
			foreach (T item in a)
			{
				if (!b.Contains(item))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// tmpArray is replaced only when too small, and the ref lets the caller keep the grown
		/// buffer for reuse. The slice covers just the first Count slots, since later slots may
		/// hold items from earlier calls.
		/// </summary>
		public static ArraySlice<T> CopyTo<T>(this HashSet<T> hashset, ref T[] tmpArray)
		{
			if (tmpArray.Length < hashset.Count)
			{
				tmpArray = new T[ArrayHelper.CalculateCapacity(tmpArray.Length, hashset.Count)];
			}
			hashset.CopyTo(tmpArray);
			return new ArraySlice<T>(tmpArray, 0, hashset.Count);
		}

		public static bool ContainsAny<T, TEnumerator>(this HashSet<T> hashset, TEnumerator enumerator) where TEnumerator : struct, IEnumerator<T> => new HashSetReader<T>(hashset).ContainsAny<T, TEnumerator>(enumerator);

		public static bool ContainsAll<T, TEnumerator>(this HashSet<T> hashset, TEnumerator enumerator) where TEnumerator : struct, IEnumerator<T> => new HashSetReader<T>(hashset).ContainsAll<T, TEnumerator>(enumerator);

		public static bool ContainsAny<T, TEnumerator>(this HashSetReader<T> hashset, TEnumerator enumerator) where TEnumerator : struct, IEnumerator<T>
		{
			while (enumerator.MoveNext())
			{
				if (hashset.Contains(enumerator.Current))
				{
					return true;
				}
			}
			return false;
		}

		public static bool ContainsAll<T, TEnumerator>(this HashSetReader<T> hashset, TEnumerator enumerator) where TEnumerator : struct, IEnumerator<T>
		{
			while (enumerator.MoveNext())
			{
				if (!hashset.Contains(enumerator.Current))
				{
					return false;
				}
			}
			return true;
		}

		public static HashSetIntersectEnumerator<T> Intersect<T>(this HashSetReader<T> hashSet, HashSetReader<T> otherHashSet) => HashSetIntersectEnumerator<T>.Create(hashSet, otherHashSet);
	}
}
