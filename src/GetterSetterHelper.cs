/*
 * Turns MethodInfos into delegates typed on a base class T, even when the method belongs to a
 * subtype known only at runtime. Each static helper builds, through reflection, a Factory closed
 * over the method's ReflectedType and then calls it. The factory binds a delegate typed on that
 * runtime type and wraps it in a lambda that casts the T argument down. Value-type runtime types
 * are rejected.
 */
using System;
using System.Reflection;

public static class GetterSetterHelper
{
    public abstract class Factory<T, TValue> where T : class
    {
        protected static readonly Factory<T, T, TValue> _unused;

        public static Factory<T, TValue> Create(Type runtimeType)
        {
            if (runtimeType.IsValueType)
                throw new NotSupportedException("Creating getter/setter for boxed struct is not supported");
            // MakeGenericType must satisfy TRuntime : class, T, so a runtimeType that does not
            // derive from T throws here. For example, T = Animal and runtimeType = Dog gives
            // Factory<Dog, Animal, TValue>.
            return (Factory<T, TValue>)Activator.CreateInstance(typeof(Factory<,,>).MakeGenericType(runtimeType, typeof(T), typeof(TValue)));
        }

        public abstract Action<T> CreateAction(MethodInfo method);
        
        public abstract Func<T, TValue, TReturn> CreateFunc<TReturn>(MethodInfo method);
        
        public abstract Func<T, TValue> CreateGetter(MethodInfo method);
        
        public abstract Action<T, TValue> CreateSetter(MethodInfo method);
    }

    public class Factory<TRuntime, T, TValue> : Factory<T, TValue> where T : class where TRuntime : class, T
    {
        public override Action<T> CreateAction(MethodInfo method)
        {
            var rtFn = (Action<TRuntime>)Delegate.CreateDelegate(typeof(Action<TRuntime>), method);
            // The cast to TRuntime throws InvalidCastException if the target is some other subtype
            // of T.
            return target => rtFn((TRuntime)target);
        }

        public override Func<T, TValue, TReturn> CreateFunc<TReturn>(MethodInfo method)
        {
            var rtFn = (Func<TRuntime, TValue, TReturn>)Delegate.CreateDelegate(typeof(Func<TRuntime, TValue, TReturn>), method);
            return (target, value) => rtFn((TRuntime)target, value);
        }

        public override Func<T, TValue> CreateGetter(MethodInfo method)
        {
            var rtGetter = (Func<TRuntime, TValue>)Delegate.CreateDelegate(typeof(Func<TRuntime, TValue>), method);
            return target => rtGetter((TRuntime) target);
        }

        public override Action<T, TValue> CreateSetter(MethodInfo method)
        {
            var runtimeFn = (Action<TRuntime, TValue>)Delegate.CreateDelegate(typeof(Action<TRuntime, TValue>), method);
            return (target, value) => runtimeFn((TRuntime) target, value);
        }
    }

    public static Action<T> CreateAction<T>(MethodInfo methodInfo) where T : class
    {
        // ReflectedType, the type the MethodInfo was obtained from, becomes TRuntime. TValue is
        // object because an Action takes no value argument.
        var factory = Factory<T, object>.Create(methodInfo.ReflectedType);
        return factory.CreateAction(methodInfo);
    }

    public static Func<T, TArg, TReturn> CreateFunc<T, TArg, TReturn>(MethodInfo methodInfo) where T : class
    {
        var factory = Factory<T, TArg>.Create(methodInfo.ReflectedType);
        return factory.CreateFunc<TReturn>(methodInfo);
    }

    public static Func<T, TValue> CreateGetter<T, TValue>(MethodInfo methodInfo) where T : class
    {
        var factory = Factory<T, TValue>.Create(methodInfo.ReflectedType);
        return factory.CreateGetter(methodInfo);
    }

    public static Action<T, TValue> CreateSetter<T, TValue>(MethodInfo methodInfo) where T : class
    {
        var factory = Factory<T, TValue>.Create(methodInfo.ReflectedType);
        return factory.CreateSetter(methodInfo);
    }
}
