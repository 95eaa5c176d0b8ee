using System;
using System.Runtime.InteropServices;

/// <summary>
/// Struct data store which can store any managed value type. Struct values are stored in object pool to avoid boxing.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct StructStore
{
    #region Members

    /// <summary>
    /// Always a pooled wrapper, or null when empty.
    /// </summary>
    private PoolElement m_value;

    public bool IsEmpty => m_value == null;
    public Type ValueType => (m_value != null) ? m_value.Type : null;
    public StructStoreReader Reader => this;

    /// <summary>
    /// Sets the stored value to default
    /// </summary>
    public void Clear()
    {
        if (m_value != null)
        {
            m_value.Return();
            m_value = null;
        }
    }

    #endregion

    public void SetValue<T>(T value)
    {
        // Reuses the wrapper when the type is the same, so nothing is allocated.
        if (m_value is PoolElement<T> element)
        {
            element.Value = value;
        }
        else
        {
            if (m_value != null)
            {
                // Returns the old wrapper before taking one for the new type.
                m_value.Return();
            }
            m_value = PoolElement<T>.Obtain(value);
        }
    }

    public bool TryGetValue<T>(out T value)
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

    #region Conversions

    /// <summary>
    /// The reader shares the wrapper, so it is invalid once the store is cleared or changes type.
    /// </summary>
    public static implicit operator StructStoreReader(StructStore store) => new StructStoreReader(store.m_value);

    #endregion
}
