/*
 * Holds a value that can be swapped for the length of a scope and then put back. Set returns a
 * Scope whose Dispose restores the earlier value.
 */
using System;

public class Scoped<T>
{
    public T Value;

    public Scoped() { }
    public Scoped(T defaultValue)
    {
        Value = defaultValue;
    }

    /// <summary>
    /// When disposed, restores all previous values. Must be used as locals (can break Unity serialization)
    /// </summary>
    public struct Scope : IDisposable
    {
        private Scoped<T> m_token;
        public readonly T ValueToRestore;

        public Scoped<T> Token => m_token;

        public Scope(Scoped<T> token, T valueToRestore)
        {
            m_token = token;
            ValueToRestore = valueToRestore;
        }

        public void Dispose()
        {
            m_token.Value = ValueToRestore;
            // Because the token is cleared here, a second Dispose throws NullReferenceException.
            m_token = null;
        }
    }

    public Scope Set(T value)
    {
        try
        {
            // The Scope captures the old value before the finally block overwrites it. With Value
            // 1, code inside using (Set(2)) sees 2, and disposing restores 1.
            return new Scope(this, Value);
        }
        finally
        {
            Value = value;
        }
    }

    #region Conversions

    public static implicit operator T(Scoped<T> token) => token.Value;

    #endregion
}
