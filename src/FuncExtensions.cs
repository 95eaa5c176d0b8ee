/*
 * Invokes a Func only when it is not null and otherwise returns the given default, for zero, one
 * or two arguments. Exceptions thrown by the delegate itself are not caught.
 */
using System;

public static class FuncExtensions 
{
    public static TResult TryInvoke<TResult>(this Func<TResult> func, TResult defaultValue = default)
    {
        if (func == null) return defaultValue;
        return func();
    }

    public static TResult TryInvoke<T, TResult>(this Func<T, TResult> func, T arg, TResult defaultValue = default)
    {
        if (func == null) return defaultValue;
        return func(arg);
    }

    public static TResult TryInvoke<T1, T2, TResult>(this Func<T1, T2, TResult> func, T1 arg0, T2 arg1, TResult defaultValue = default)
    {
        if (func == null) return defaultValue;
        return func(arg0, arg1);
    }
}
