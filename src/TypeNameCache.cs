using System;


using Object = UnityEngine.Object;

/// <summary>
/// Generic class for cache the name of a type <typeparamref name="T"/>.
/// </summary>
/// <typeparam name="T"></typeparam>
public static class TypeNameCache<T>
{
	/// <summary>
	/// Computed once per T on first access and reused afterwards.
	/// </summary>
	public static readonly string Name = typeof(T).Name;
	public static readonly string FullName = typeof(T).FullName;
	public static readonly string FriendlyName = TypeExtensions.CreateFriendlyName(typeof(T));
}
