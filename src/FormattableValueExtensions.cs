/*
 * Extension helpers that write an IFormattableValue into a StringBuilder, either directly or after
 * wrapping it with AsSubformat. Both ConcatValue overloads end in the value's own Write call and
 * pass the default FormatArgs when none is given.
 */
using System.Text;

public static class FormattableValueExtensions
{
    ///<summary>Creates subformat from formattable value</summary>
    public static Subformat<T> AsSubformat<T>(this T formattableValue) where T : IFormattableValue => new Subformat<T>(formattableValue);

    ///<summary>Writes subformat to stringbuilder</summary>
    public static void ConcatValue<T>(this StringBuilder builder, Subformat<T> argument, FormatArgs args = default) where T : IFormattableValue
    {
        T data = argument.Data;
        data.Write(args, builder);
    }

    ///<summary>Writes formattable value to stringbuilder</summary>
    public static void ConcatValue<T>(this StringBuilder builder, T argument, FormatArgs args = default) where T : IFormattableValue
    {
        argument.Write(args, builder);
    }
}
