/*
 * Extension helpers for Dictionary and IDictionary. They cover default-falling lookups, get-or-add
 * of values, building new dictionaries or arrays from existing ones, and removing the first
 * enumerated entry. For IDictionary there are also pair-based Contains, Remove and CopyTo. The
 * key-set tests on Dictionary wrap it in a DictionaryReader and defer to the reader overloads,
 * which loop over a struct enumerator. The methods keep no state of their own, and the copying
 * helpers leave their inputs unchanged.
 */
namespace System.Collections.Generic
{
	public static class DictionaryExtensions
	{
		/// <summary>
		/// A call on a Dictionary variable binds to these overloads rather than the IDictionary
		/// ones below, as the more specific match.
		/// </summary>
		public static TValue GetValueOrDefault<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue)
		{
			if (!dictionary.TryGetValue(key, out var result))
			{
				return defaultValue;
			}
			return result;
		}

		public static TValue GetValueOrDefault<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key) => dictionary.TryGetValue(key, out TValue result) ? result : default;

		/// <summary>
		/// Groups values by key: the first value for a key creates and stores its list, and later
		/// values append, so {a:[1]} plus Add(a,2) gives {a:[1,2]}.
		/// </summary>
		public static void Add<TKey, TValue>(this Dictionary<TKey, List<TValue>> dictionary, TKey key, TValue value)
		{
			if (!dictionary.TryGetValue(key, out var list))
			{
				list = new List<TValue>();
				dictionary.Add(key, list);
			}
			list.Add(value);
		}

		public static DictionaryEnumerable<TKey, TValue> ToDictionaryEnumerable<TKey, TValue>(this IEnumerable<KeyValuePair<TKey, TValue>> enumerable) => new DictionaryEnumerable<TKey, TValue>(enumerable);

		/// <summary>
		/// Null maps to DictionaryReader.Empty and anything else is converted to a reader, so
		/// callers can read a possibly null dictionary without a check.
		/// </summary>
		public static DictionaryReader<TKey, TValue> OrEmpty<TKey, TValue>(this Dictionary<TKey, TValue> dictionary) => dictionary != null ? (DictionaryReader<TKey, TValue>)dictionary : DictionaryReader<TKey, TValue>.Empty;

		public static T[] ToArray<TKey, TValue, T>(this Dictionary<TKey, TValue> dictionary, Func<KeyValuePair<TKey, TValue>, T> selector)
		{
			T[] array = new T[dictionary.Count];
			int index = 0;
			foreach (KeyValuePair<TKey, TValue> item in dictionary)
			{
				array[index++] = selector(item);
			}
			return array;
		}

		/// <summary>
		/// Copies first and then overwrites with second, so on a shared key second wins: {a:1,b:2}
		/// merged with {b:3,c:4} gives {a:1,b:3,c:4}. Either argument may be null.
		/// </summary>
		public static Dictionary<TKey, TValue> Merge<TKey, TValue>(this Dictionary<TKey, TValue> first, Dictionary<TKey, TValue> second)
		{
			if (first == null && second == null)
			{
				return new Dictionary<TKey, TValue>();
			}
			if (first == null)
			{
				return new Dictionary<TKey, TValue>(second);
			}
			Dictionary<TKey, TValue> dictionary = new Dictionary<TKey, TValue>(first);
			if (second != null)
			{
				foreach (KeyValuePair<TKey, TValue> item in second)
				{
					dictionary[item.Key] = item.Value;
				}
			}
			return dictionary;
		}

		/// <summary>
		/// Matches only when the key is present and the stored value equals item.Value under
		/// EqualityComparer&lt;TValue&gt;.Default, so {a:1} contains (a,1) but not (a,2).
		/// </summary>
		public static bool Contains<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, KeyValuePair<TKey, TValue> item)
		{
			return dictionary.TryGetValue(item.Key, out var value) && EqualityComparer<TValue>.Default.Equals(item.Value, value);
		}

		/// <summary>
		/// Removes the key only when its stored value also matches, by the same rule as Contains.
		/// </summary>
		public static bool Remove<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, KeyValuePair<TKey, TValue> item)
		{
			if (dictionary.TryGetValue(item.Key, out var value) && EqualityComparer<TValue>.Default.Equals(item.Value, value))
			{
				dictionary.Remove(item.Key);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Writes in enumeration order from arrayIndex, so the array needs room for Count items
		/// from there.
		/// </summary>
		public static void CopyTo<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, KeyValuePair<TKey, TValue>[] array, int arrayIndex)
		{
			foreach (KeyValuePair<TKey, TValue> item in dictionary)
			{
				array[arrayIndex] = item;
				arrayIndex++;
			}
		}

		public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue)
		{
			if (!dictionary.TryGetValue(key, out var value))
			{
				return defaultValue;
			}
			return value;
		}

		public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
		{
			// Relies on TryGetValue leaving default in the out value on a miss, which becomes the
			// result.
			dictionary.TryGetValue(key, out var value);
			return value;
		}

		/// <summary>
		/// Stores the new instance, so later calls with the same key return that same object.
		/// </summary>
		public static TValue GetOrCreate<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key) where TValue : class, new()
		{
			if (!dictionary.TryGetValue(key, out var value))
			{
				value = new TValue();
				dictionary.Add(key, value);
			}
			return value;
		}

		/// <summary>
		/// Assigns through the indexer, so a later item with a repeated key replaces the earlier
		/// one instead of throwing. A null source gives an empty dictionary.
		/// </summary>
		public static Dictionary<TKey, TElement> ToDictionaryOverwrite<TSource, TKey, TElement>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, Func<TSource, TElement> elementSelector, IEqualityComparer<TKey> comparer = null)
		{
			Dictionary<TKey, TElement> dictionary = new Dictionary<TKey, TElement>(comparer);
			if (source == null)
			{
				return dictionary;
			}
			foreach (TSource item in source)
			{
				dictionary[keySelector(item)] = elementSelector(item);
			}
			return dictionary;
		}

		public static Dictionary<TKey, TValue> Clone<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, int extraSpace = 0)
		{
			// Reserves extraSpace slots beyond the copied entries so that many later adds fit
			// without resizing.
			Dictionary<TKey, TValue> clone = new Dictionary<TKey, TValue>(dictionary.Count + extraSpace);
			foreach (KeyValuePair<TKey, TValue> item in dictionary)
			{
				clone.Add(item.Key, item.Value);
			}
			return clone;
		}

		public static Dictionary<TKey, TValue> CloneAndAdd<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue value)
		{
			// Reserves the one slot the added entry needs. Add throws if the key already exists,
			// and the source is left untouched.
			Dictionary<TKey, TValue> clone = dictionary.Clone(1);
			clone.Add(key, value);
			return clone;
		}

		/// <summary>
		/// Takes whichever entry enumeration yields first. An empty dictionary gives false with
		/// both outs set to default.
		/// </summary>
		public static bool RemoveFirst<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, out TKey key, out TValue value)
		{
			using Dictionary<TKey, TValue>.Enumerator enumerator = dictionary.GetEnumerator();
			if (enumerator.MoveNext())
			{
				KeyValuePair<TKey, TValue> current = enumerator.Current;
				key = current.Key;
				value = current.Value;
				// Removing after reading Current is fine because MoveNext is not called again on
				// this enumerator.
				dictionary.Remove(current.Key);
				return true;
			}
			key = default;
			value = default;
			return false;
		}

		/// <summary>
		/// The struct constraint avoids boxing. The enumerator arrives as a copy, so the caller's
		/// variable is not advanced.
		/// </summary>
		public static bool ContainsAnyKey<TKey, TValue, TEnumerator>(this Dictionary<TKey, TValue> dictionary, TEnumerator enumerator) where TEnumerator : struct, IEnumerator<TKey> => new DictionaryReader<TKey, TValue>(dictionary).ContainsAnyKey<TKey, TValue, TEnumerator>(enumerator);

		public static bool ContainsAllKeys<TKey, TValue, TEnumerator>(this Dictionary<TKey, TValue> dictionary, TEnumerator enumerator) where TEnumerator : struct, IEnumerator<TKey> => new DictionaryReader<TKey, TValue>(dictionary).ContainsAllKeys<TKey, TValue, TEnumerator>(enumerator);

		/// <summary>
		/// Stops at the first key found; an enumerator with no items gives false.
		/// </summary>
		public static bool ContainsAnyKey<TKey, TValue, TEnumerator>(this DictionaryReader<TKey, TValue> dictionary, TEnumerator enumerator) where TEnumerator : struct, IEnumerator<TKey>
		{
			while (enumerator.MoveNext())
			{
				if (dictionary.Contains(enumerator.Current))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Stops at the first missing key; an enumerator with no items gives true.
		/// </summary>
		public static bool ContainsAllKeys<TKey, TValue, TEnumerator>(this DictionaryReader<TKey, TValue> dictionary, TEnumerator enumerator) where TEnumerator : struct, IEnumerator<TKey>
		{
			while (enumerator.MoveNext())
			{
				if (!dictionary.Contains(enumerator.Current))
				{
					return false;
				}
			}
			return true;
		}
	}
}
