/*
 * Read-only view over the reference a GenericStore holds, built by its Reader conversion. It
 * unwraps pooled value types and casts other values, following the same rules as
 * GenericStore.TryGetValue.
 */
using System.Runtime.InteropServices;

/// <summary>
/// Generic data store which can store any non-nullable type
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct GenericStoreReader
{
    #region Members

    private object m_value;

    public bool IsEmpty => m_value == null;
    public System.Type ValueType => (m_value is PoolElement poolElement) ? poolElement.Type : m_value?.GetType();

    #endregion

    #region Construction

    public GenericStoreReader(object value)
    {
        m_value = value;
    }

    #endregion

    public bool TryGetValue<T>(out T value)
    {
        if (Utils<T>.IsValueType)
        {
            // Only an element pooled for exactly T matches, so an int stored here does not read as
            // a long.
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
            return value != null;
        }
    }
}
