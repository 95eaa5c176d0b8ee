/*
 * Expands {name} and {name:format} placeholders in one pass over format, copying each literal run
 * before a '{' and passing the name and format spans to the argument provider, which writes into
 * output. A doubled '{' writes one '{', and a '}' outside a placeholder is copied as is. Every '{'
 * must be closed by '}', or indexing past the end throws IndexOutOfRangeException.
 */
using Rock.Text;

#pragma warning disable

/// <summary>
/// Class for writing formatted text.
/// </summary>
public static class TextBuilderExtensions
{
	public static void AppendFormat<TArgumentProvider>(this TextBuilder output, string format, TArgumentProvider argumentProvider) where TArgumentProvider : IArgumentProvider
	{
		int startOfUncopied = 0;

		for (int index = 0; index < format.Length; ++index)
		{
			if (format[index] == '{')
			{
				if (startOfUncopied < index)
					output.Append(format, startOfUncopied, index - startOfUncopied);

				// Steps past the '{' so the name or a second '{' is examined.
				++index;

				if (format[index] == '{')
				{
					// Append single '{'
					output.Append('{');
				}
				else
				{
					// Extract argument

					int nameStart = index;
					int nameLen = 0;

					// The name runs up to the first ':' or '}'.
					while (format[index] != ':' && format[index] != '}')
					{
						++index;
						++nameLen;
					}

					var argumentName = new StringSpan(format, nameStart, nameLen);

					bool hasFormat = (format[index] == ':');
					int formatBegin = index + 1;
					while (format[index] != '}')
						++index;

					// Without a ':' the format span is empty; otherwise it covers everything up to
					// the closing '}'.
					StringSpan argFormat = new StringSpan(format, formatBegin, hasFormat ? index - formatBegin : 0);

					argumentProvider.WriteArgument(argumentName, output, argFormat);
				}

				// Literal copying resumes after the '}' or after the second '{'.
				startOfUncopied = index + 1;
			}
		}

		// Append remains of format
		if (startOfUncopied < format.Length)
			output.Append(format, startOfUncopied, format.Length - startOfUncopied);
	}
}
