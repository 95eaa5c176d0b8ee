using System;

/// <summary>
/// Serializable wrapper around an array.
/// </summary>
[Serializable]
public struct SerializableArray<T>
{
	public T[] Data;

	public SerializableArray(T[] data)
	{
		Data = data;
	}
}
