partial struct NumericValue
{
    #region Implicit numeric conversions

    /// <summary>
    /// A float is widened into the double field, but Type stays float, so ToString and ToType give
    /// a float back.
    /// </summary>
    public static implicit operator NumericValue(float value) => new NumericValue(value);
    public static implicit operator NumericValue(double value) => new NumericValue(value);

    public static implicit operator NumericValue(long value) => new NumericValue(typeof(long), value);
    /// <summary>
    /// The bits are kept unchanged: ulong.MaxValue is stored as -1 and reads back through AsUInt64
    /// and AsDouble as the large positive value.
    /// </summary>
    public static implicit operator NumericValue(ulong value) => new NumericValue(typeof(ulong), (long)value);

    public static implicit operator NumericValue(int value) => new NumericValue(typeof(int), value);
    public static implicit operator NumericValue(uint value) => new NumericValue(typeof(uint), value);

    public static implicit operator NumericValue(short value) => new NumericValue(typeof(short), value);
    public static implicit operator NumericValue(ushort value) => new NumericValue(typeof(ushort), value);

    public static implicit operator NumericValue(byte value) => new NumericValue(typeof(byte), value);
    public static implicit operator NumericValue(sbyte value) => new NumericValue(typeof(sbyte), value);

    public static implicit operator NumericValue(char value) => new NumericValue(typeof(char), value);
    /// <summary>
    /// True is stored as 1 and false as 0; Type stays bool, so ToString prints True or False.
    /// </summary>
    public static implicit operator NumericValue(bool value) => new NumericValue(typeof(bool), value ? 1 : 0);

    #endregion
}
