using System.Text;

/// <summary>
/// A value that writes itself into a StringBuilder.
/// </summary>
public interface IFormattableValue
{
    void Write(FormatArgs args, StringBuilder result);
}
