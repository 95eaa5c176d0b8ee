/*
 * Per-type pools of reusable wrappers that hold a value of T inside a class. GenericStore and
 * StructStore use them to keep structs behind an object reference without boxing them anew.
 */
using System;
using System.Collections.Generic;

public abstract class PoolElement
{
    public abstract Type Type { get; }
    public abstract void Return();
}

/// <summary>
/// Wrapper used by <see cref="GenericStore"/> to avoid boxing of structs by storing them in object pool
/// </summary>
public class PoolElement<T> : PoolElement
{
    #region Static

    /// <summary>
    /// There is one stack per closed T, shared by every caller.
    /// </summary>
    private static readonly Stack<PoolElement<T>> m_pool = new Stack<PoolElement<T>>(16);

    #endregion

    #region Members

    public T Value;
    public override Type Type => typeof(T);

    #endregion

    #region Construction

    public PoolElement(T value)
    {
        Value = value;
    }

    #endregion

    public static PoolElement<T> Obtain(T value)
    {
        if (m_pool.Count > 0)
        {
            var element = m_pool.Pop();
            element.Value = value;
            return element;
        }
        else
        {
            return new PoolElement<T>(value);
        }
    }

    /// <summary>
    /// Value is not reset, so whatever it refers to stays reachable until the element is reused.
    /// </summary>
    public override void Return()
    {
        m_pool.Push(this);
    }
}
