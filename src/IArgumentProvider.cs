using Rock.Text;

/// <summary>
/// Writes the named arguments of TextBuilderExtensions.AppendFormat; the caller implements it.
/// </summary>
public interface IArgumentProvider
{
    void WriteArgument(StringSpan argumentName, TextBuilder output, StringSpan format);
}
