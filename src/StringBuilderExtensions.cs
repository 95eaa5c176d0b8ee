using System.Text;

public static class StringBuilderExtensions
{
    /// <summary>
    /// Appends the contents of value, with no ToString copy.
    /// </summary>
    public static void AppendStringBuilder(this StringBuilder builder, StringBuilder value)
    {
        builder.Append(value);
    }
}
