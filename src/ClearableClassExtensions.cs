/// <summary>
/// Wraps a reference-type IClearable in a disposable token, so a using block clears it on exit. The
/// token holds the same reference, not a copy.
/// </summary>
public static class ClearableClassExtensions
{
    public static ClearableToken<T> Temporary<T>(this T clearable) where T : class, IClearable
        => new ClearableToken<T>(clearable);
    
    public struct ClearableToken<T> : System.IDisposable
        where T : class, IClearable
    {
        private T m_clearable;
        
        public ClearableToken(T clearable)
        {
            m_clearable = clearable;
        }
        
        public void Dispose()
        {
            m_clearable.Clear();
        }
    }
}
