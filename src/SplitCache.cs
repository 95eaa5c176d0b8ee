using System.Collections.Generic;

/// <summary>
/// Cache for splitting strings. Keeps a record of the source string and the split result (parts).
/// </summary>
public struct SplitCache
{
	/// <summary>
	/// Shared instance; copies of this struct keep separate caches, so a readonly field copy never
	/// keeps its update.
	/// </summary>
	static public readonly SplitCache NewLineSplit = new SplitCache('\r', '\n');

	//****************************************
	// Interal data
	//****************************************

	// Separators - cannot be modified
	private readonly char[] m_separators;

	// Source string
	private string m_string;

	// Parts
	private string[] m_parts;

	//****************************************
	// Public functions
	//****************************************

	public SplitCache(params char[] separators)
	{
		m_separators = separators;
		m_string = null;
		m_parts = EmptyArray<string>.Value;
	}

	public ArrayReader<string> GetParts(string text)
	{
		UpdateParts(text);
		return m_parts;
	}

	public string GetPart(string text, int index, string defaultValue = null)
	{
		UpdateParts(text);
		return m_parts.At(index, defaultValue);
	}

	//****************************************
	// Internal functions
	//****************************************

	private void UpdateParts(string text)
	{
		// Compares with string equality, so an equal string with a different reference reuses the
		// cached parts.
		if (m_string != text)
		{
			m_string = text;
			// A null text leaves m_parts null.
			m_parts = text?.Split(m_separators, System.StringSplitOptions.RemoveEmptyEntries);
		}
	}
}
