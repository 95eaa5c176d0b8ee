/*
 * Encodes and decodes an unsigned 32-bit value as a variable-length integer with seven bits per
 * byte, low bits first. The high bit of each byte marks that more bytes follow.
 */
using System;

/// <summary>
/// Provides helper methods for writing data into block of memory
/// </summary>
public static class PointerUtils
{
    #region Write

    /// <summary>
    /// The buffer needs room for up to five bytes; for example, 300 is written as 0xAC then 0x02
    /// and the method returns 2.
    /// </summary>
    public static unsafe int WriteUIntVariant(uint value, IntPtr buffer)
    {
        int bytesWritten = 0;
        byte* dataPtr = (byte*)buffer;

        while (value >= 128)
        {
            dataPtr[bytesWritten++] = (byte)(value | 128);
            value >>= 7;
        }

        dataPtr[bytesWritten++] = (byte)value;
        return bytesWritten;
    }

    #endregion

    #region Read

    public static unsafe bool TryReadUIntVariant(IntPtr data, int dataLength, out uint value, out int bytesRead)
    {
        // Reading stops after five bytes at most; false means no end byte was found within the
        // limit.
        if (dataLength > 5)
        {
            dataLength = 5;
        }

        value = 0;
        bytesRead = 0;

        while (bytesRead < dataLength)
        {
            byte b = ((byte*)data)[bytesRead];

            value |= (uint)((b & 127) << (bytesRead * 7));
            bytesRead++;

            if ((b & 128) == 0)
            {
                return true;
            }
        }

        return false;
    }

    #endregion
}
