using System;
using System.Collections.Generic;
using System.Diagnostics;
namespace Rock.Collections.Internals
{
	/// <summary>
	/// Binds debugger to Items property in <see cref="System.Collections.ICollection"/>
	/// </summary>
	public sealed class CollectionDebugView<T>
	{
		/// <summary>
		/// Never null; the constructor rejects null.
		/// </summary>
		private readonly ICollection<T> m_collection;

		/// <summary>
		/// Initializes a new instance of the <see cref="CollectionDebugView{T}" /> class.
		/// </summary>
		/// <param name="collection">The collection.</param>
		/// <exception cref="ArgumentNullException"></exception>
		public CollectionDebugView(ICollection<T> collection)
		{
			// Rejecting null here means the Items getter never has to handle a missing collection.
			if (collection == null)
			{
				throw new ArgumentNullException(nameof(collection));
			}
			m_collection = collection;
		}

		/// <summary>
		/// Gets *copy* of collection items.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
		public T[] Items
		{
			get
			{
				// The array is sized from Count before copying. If the collection grows between
				// the two calls, CopyTo throws. An empty collection yields an empty array.
				var result = new T[m_collection.Count];
				m_collection.CopyTo(result, 0);
				return result;
			}
		}
	}

	/// <summary>
	/// Binds debugger to Items property in <see cref="System.Collections.IDictionary"/>
	/// </summary>
	public sealed class DictionaryDebugView<K, V>
	{
		private readonly IDictionary<K, V> m_dict;

		/// <summary>
		/// Initializes a new instance of the <see cref="DictionaryDebugView{K, V}" /> class.
		/// </summary>
		/// <param name="dictionary">The dictionary.</param>
		/// <exception cref="ArgumentNullException">Dictionary is null.</exception>
		public DictionaryDebugView(IDictionary<K, V> dictionary)
		{
			if (dictionary == null)
			{
				throw new ArgumentNullException(nameof(dictionary));
			}
			m_dict = dictionary;
		}

		/// <summary>
		/// Gets the *copy* of dictionary items.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
		public KeyValuePair<K, V>[] Items
		{
			get
			{
				var result = new KeyValuePair<K, V>[m_dict.Count];
				// Each call returns a fresh snapshot, so edits made in the debugger window do not
				// reach the dictionary.
				m_dict.CopyTo(result, 0);
				return result;
			}
		}
	}

	/// <summary>
	/// Binds debugger to Items property in <see cref="Dictionary{K,V}.KeyCollection"/>
	/// </summary>
	public sealed class KeyCollectionDebugView<TKey, TValue>
	{
		/// <summary>
		/// TValue is unused. It keeps the same two type parameters as the dictionary whose key
		/// collection this view binds to.
		/// </summary>
		private readonly ICollection<TKey> m_collection;

		/// <summary>Initializes a new instance of the <see cref="KeyCollectionDebugView{TKey, TValue}"/> class.</summary>
		/// <param name="collection">The collection.</param>
		/// <exception cref="ArgumentNullException">Dictionary is null.</exception>
		public KeyCollectionDebugView(ICollection<TKey> collection)
		{
			if (collection == null)
			{
				throw new ArgumentNullException(nameof(collection));
			}
			m_collection = collection;
		}

		/// <summary>Gets *copy* of dictionary keys.</summary>
		[DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
		public TKey[] Items
		{
			get
			{
				var result = new TKey[m_collection.Count];
				m_collection.CopyTo(result, 0);
				return result;
			}
		}
	}

	/// <summary>
	/// Binds debugger to Items property in <see cref="Dictionary{K,V}.ValueCollection"/>
	/// </summary>
	public sealed class ValueCollectionDebugView<TKey, TValue>
	{
		/// <summary>
		/// TKey is unused. It keeps the same two type parameters as the dictionary whose value
		/// collection this view binds to.
		/// </summary>
		private readonly ICollection<TValue> m_collection;

		/// <summary>Initializes a new instance of the <see cref="ValueCollectionDebugView{TKey, TValue}"/> class.</summary>
		/// <param name="collection">The collection.</param>
		/// <exception cref="ArgumentNullException">Dictionary is null.</exception>
		public ValueCollectionDebugView(ICollection<TValue> collection)
		{
			if (collection == null)
			{
				throw new ArgumentNullException(nameof(collection));
			}
			m_collection = collection;
		}

		/// <summary>Gets *copy* of dictionary values.</summary>
		[DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
		public TValue[] Items
		{
			get
			{
				var result = new TValue[m_collection.Count];
				m_collection.CopyTo(result, 0);
				return result;
			}
		}
	}
}
