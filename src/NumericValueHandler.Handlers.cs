/*
 * Fills the handler registry once, before any static member of NumericValueHandler is used, with
 * one entry for each of twelve primitive types.
 */
using System;
using System.Collections.Generic;

public abstract partial class NumericValueHandler
{
    static NumericValueHandler()
    {
        var handlers = new Dictionary<Type, NumericValueHandler>();
        // FromNumeric narrows through the As accessors with a plain cast, so 300 read as sbyte
        // wraps to 44. ToNumeric relies on the implicit conversions to NumericValue.
        handlers.Add(typeof(sbyte), new NumericValueHandler<sbyte>(x => (sbyte)x.AsInt, x => x));
        handlers.Add(typeof(byte), new NumericValueHandler<byte>(x => (byte)x.AsUInt, x => x));
        handlers.Add(typeof(short), new NumericValueHandler<short>(x => (short)x.AsInt, x => x));
        handlers.Add(typeof(ushort), new NumericValueHandler<ushort>(x => (ushort)x.AsUInt, x => x));
        handlers.Add(typeof(int), new NumericValueHandler<int>(x => x.AsInt, x => x));
        handlers.Add(typeof(uint), new NumericValueHandler<uint>(x => x.AsUInt, x => x));
        handlers.Add(typeof(long), new NumericValueHandler<long>(x => x.AsInt64, x => x));
        handlers.Add(typeof(ulong), new NumericValueHandler<ulong>(x => x.AsUInt64, x => x));
        handlers.Add(typeof(float), new NumericValueHandler<float>(x => (float)x.AsFloat, x => x));
        handlers.Add(typeof(double), new NumericValueHandler<double>(x => x.AsDouble, x => x));
        handlers.Add(typeof(char), new NumericValueHandler<char>(x => x.AsChar, x => x));
        handlers.Add(typeof(bool), new NumericValueHandler<bool>(x => x.AsBool, x => x));
        // The field is assigned only after all entries are added.
        Handlers = handlers;
    }
}
