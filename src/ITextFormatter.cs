/// <summary>
/// A text formatter; TextFormatterExtensions lists the T of each ITextFormatter&lt;T&gt; it implements.
/// </summary>
public interface ITextFormatter
{
}

public interface ITextFormatter<T> : ITextFormatter
{
}
