using System;

/// <summary>
/// A formattable value that can be passed where an IConvertible is expected.
/// </summary>
public interface ISubformat : IFormattableValue, IConvertible
{
}
