/*
 * Gives a struct IClearable a using scope that clears it in place on exit.
 */
using System;
using System.Runtime.InteropServices;

public static class ClearableExtensions
{
    public static ClearableToken<T> Temporary<T>(this ref T clearable)
        where T : struct, IClearable
        => new ClearableToken<T>(ref clearable);
    
    public ref struct ClearableToken<T>
        where T : struct, IClearable
    {
        private Span<T> m_clearable;
        
        public ClearableToken(ref T clearable)
        {
            // A one-element span over the caller's variable keeps a reference to it, so Clear acts
            // on the original struct and not on a copy.
            m_clearable = MemoryMarshal.CreateSpan(ref clearable, 1);
        }
        
        public void Dispose()
        {
            m_clearable[0].Clear();
        }
    }
}
