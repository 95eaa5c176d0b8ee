/*
 * Holds one value of any type behind a single object reference. Value types go into a pooled
 * PoolElement<T>, so setting them does not box them anew; other types are stored as they are.
 * Clear gives a pooled element back to its pool, and Reader wraps the same reference for reading.
 */
using System.Runtime.InteropServices;

/// <summary>
/// Generic data store which can store any managed value type.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct GenericStore
{
    #region Members

    private object m_value;

    public bool IsEmpty => m_value == null;
    /// <summary>
    /// A pooled value reports its T, not the wrapper type; an empty store gives null.
    /// </summary>
    public System.Type ValueType => (m_value is PoolElement poolElement) ? poolElement.Type : m_value?.GetType();
    public GenericStoreReader Reader => this;

    /// <summary>
    /// Sets the stored value to default
    /// </summary>
    public void Clear()
    {
        if (m_value is PoolElement poolElement)
        {
            poolElement.Return();
        }
        m_value = null;
    }

    #endregion

    public void SetValue<T>(T value)
    {
        if (Utils<T>.IsValueType)
        {
            // Setting the same value type again overwrites the current element in place, with no
            // pool round trip.
            if (m_value is PoolElement<T> element)
            {
                element.Value = value;
            }
            else
            {
                Clear();
                m_value = PoolElement<T>.Obtain(value);
            }
        }
        else
        {
            Clear();
            m_value = value;
        }
    }

    public bool TryGetValue<T>(out T value)
    {
        if (Utils<T>.IsValueType)
        {
            if (m_value is PoolElement<T> element)
            {
                value = element.Value;
                return true;
            }
            else
            {
                value = default;
                return false;
            }
        }
        else
        {
            value = (m_value is T typedValue) ? typedValue : default;
            // A stored null and a value that is not a T both read as a miss.
            return value != null;
        }
    }

    #region Conversions

    public static implicit operator GenericStoreReader(GenericStore store) => new GenericStoreReader(store.m_value);

    #endregion
}
