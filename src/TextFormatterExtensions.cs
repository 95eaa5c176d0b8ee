using System;
using System.Collections.Generic;

/// <summary>
/// Extension class for providing methods for ITextFormatter to query formattable types etc.
/// </summary>
public static class TextFormatterExtensions
{
	// Cached information about the types ITextFormatter interfaces
	static Dictionary<Type, Type[]> m_types = new Dictionary<Type, Type[]>();

	/// <summary>
	/// Query all the TextFormattable types this formatter supports.
	/// </summary>
	public static ArrayReader<Type> GetFormattedTypes(this ITextFormatter formatter)
	{
		var type = formatter.GetType();
		// Caches per concrete formatter type; the dictionary is not locked, so concurrent first
		// calls may race.
		if (!m_types.TryGetValue(type, out var types))
		{
			types = CreateFormattedTypeList(formatter);
			m_types[type] = types;
		}

		return types;
	}

	/// <summary>
	/// See whether this formatter can format the specified value type.
	/// </summary>
	public static bool CanFormat(this ITextFormatter formatter, Type valueType)
	{
		return formatter.TryGetFormattedType(valueType, out _);
	}

	/// <summary>
	/// Try to get the supported value type of this formatter that the specific type can be compatible with.
	/// </summary>
	public static Type GetFormattedType(this ITextFormatter formatter, Type valueType)
	{
		return formatter.TryGetFormattedType(valueType, out var type) ? type : null;
	}

	/// <summary>
	/// Try to get the supported value type of this formatter that the specific type can be compatible with.
	/// </summary>
	public static bool TryGetFormattedType(this ITextFormatter formatter, Type valueType, out Type formattedType)
	{
		var types = formatter.GetFormattedTypes();
		foreach (var type in types)
		{
			// Returns the first compatible type in interface order, so a more general match listed
			// earlier wins.
			if (valueType.Is(type))
			{
				formattedType = type;
				return true;
			}
		}

		formattedType = null;
		return false;
	}

	/// <summary>
	/// Find all types implementing ITextFormatter and add them to a list
	/// </summary>
	private static Type[] CreateFormattedTypeList(ITextFormatter formatter)
	{
		var types = new List<Type>();
		var interfaces = formatter.GetType().GetInterfaces();

		foreach (var iface in interfaces)
		{
			// Collects T from every closed ITextFormatter<T> the formatter type implements.
			if (iface.IsGenericType && !iface.IsGenericTypeDefinition)
			{
				if (iface.GetGenericTypeDefinition() == typeof(ITextFormatter<>))
				{
					types.Add(iface.GetGenericArguments()[0]);
				}
			}
		}

		return types.ToArray();
	}
}
