/*
 * Lazily yields an exception and then each inner exception in turn, outermost first, stopping at
 * the first null.
 */
using System;
using System.Collections.Generic;

public static class ExceptionExtensions
{
    public static IEnumerable<Exception> InnerExceptionsAndSelf(this Exception ex)
    {
        while (ex != null)
        {
            yield return ex;
            ex = ex.InnerException;
        }
    }
}
