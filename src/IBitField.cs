/// <summary>
/// Marks the fixed-size bit field structs; T is the implementing type.
/// </summary>
public interface IBitField<T>
{
}
