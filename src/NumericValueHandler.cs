/*
 * Maps a primitive type to a handler that converts between NumericValue and that type, either
 * typed through NumericValueHandler<T> or untyped through Box and Unbox.
 */
using System;
using System.Collections.Generic;

public abstract partial class NumericValueHandler
{
    #region Static

    public static readonly Dictionary<Type, NumericValueHandler> Handlers;

    public static NumericValueHandler<T> GetHandler<T>()
    {
        Handlers.TryGetValue(typeof(T), out NumericValueHandler handlerOfT);
        // An unregistered T finds nothing, and casting that null returns null rather than
        // throwing.
        return (NumericValueHandler<T>)handlerOfT;
    }

    #endregion

    #region Members

    public abstract Type Type { get; }
    public abstract object Box(NumericValue value);
    public abstract NumericValue Unbox(object value);

    #endregion
}

public class NumericValueHandler<T> : NumericValueHandler
{
    public readonly Func<NumericValue, T> FromNumeric;
    public readonly Func<T, NumericValue> ToNumeric;

    public sealed override Type Type => typeof(T);

    public NumericValueHandler(Func<NumericValue, T> fromNumeric, Func<T, NumericValue> toNumeric) : base()
    {
        FromNumeric = fromNumeric;
        ToNumeric = toNumeric;
    }

    public sealed override object Box(NumericValue value) => FromNumeric(value);
    /// <summary>
    /// Unboxing needs the exact type, so a boxed int passed to the long handler throws
    /// InvalidCastException.
    /// </summary>
    public sealed override NumericValue Unbox(object value) => ToNumeric((T)value);
}
