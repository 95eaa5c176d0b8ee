/*
 * Read-only view over the pooled element a StructStore holds. It yields the value only when the
 * element was pooled for exactly T. It shares the element, so later in-place sets of the same T
 * show through it.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// Storage for generic value type
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct StructStoreReader
{
    #region Members

    private PoolElement m_value;

    public bool IsEmpty => m_value == null;
    public Type ValueType => (m_value != null) ? m_value.Type : null;

    #endregion

    #region Construction

    public StructStoreReader(PoolElement value)
    {
        m_value = value;
    }

    #endregion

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
}
