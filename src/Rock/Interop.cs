using System;
using System.Collections.Generic;
using System.Reflection;

namespace Rock
{
	public static class Interop
	{
		private static class ListItems<T>
		{
			/// <summary>
			/// Made once per T; reads List&lt;T&gt;'s private backing array.
			/// </summary>
			public static readonly Func<List<T>, T[]> Getter = typeof(List<T>).GetField("_items", BindingFlags.Instance | BindingFlags.NonPublic).ToGetter<List<T>, T[]>();
		}

		/// <summary>
		/// The list's backing array; it may be longer than Count, and a later growth replaces it.
		/// </summary>
		public static T[] GetInternalArray<T>(List<T> list)
		{
			return ListItems<T>.Getter(list);
		}

		/// <summary>
		/// Copies charCount chars from source to destination.
		/// </summary>
		public static unsafe void wstrcpy(char* destination, char* source, int charCount)
		{
			Buffer.MemoryCopy(source, destination, charCount * sizeof(char), charCount * sizeof(char));
		}
	}
}
