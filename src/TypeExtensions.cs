/*
 * Reflection helpers over Type: assignability tests, lookups of public and non-public members by
 * name, walks up the base chain, and delegate creation from methods matched against a delegate's
 * Invoke signature. They also detect generic bases and interfaces, read attributes and produce
 * readable type names. GetFriendlyName caches CreateFriendlyName results in a static dictionary,
 * and GetTypeNameAlias maps built-in types to C# keywords. The base-chain walks stop at object, so
 * members declared on object itself are not searched.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

public static class TypeExtensions
{
    /// <summary>
    /// Filled lazily by GetFriendlyName and never cleared, so each Type's name is computed once.
    /// </summary>
    private static readonly Dictionary<Type, string> m_friendlyNameCache = new Dictionary<Type, string>();
    /// <summary>
    /// Maps built-in types to their C# keywords; any other type falls back to Type.Name in
    /// GetTypeNameAlias.
    /// </summary>
    private static readonly Dictionary<Type, string> m_aliases = new Dictionary<Type, string>()
    {
        { typeof(byte), "byte" },
        { typeof(sbyte), "sbyte" },
        { typeof(short), "short" },
        { typeof(ushort), "ushort" },
        { typeof(int), "int" },
        { typeof(uint), "uint" },
        { typeof(long), "long" },
        { typeof(ulong), "ulong" },
        { typeof(float), "float" },
        { typeof(double), "double" },
        { typeof(decimal), "decimal" },
        { typeof(object), "object" },
        { typeof(bool), "bool" },
        { typeof(char), "char" },
        { typeof(string), "string" },
        { typeof(void), "void" },
    };

    /// <summary>
    /// Tests assignability from type to T, so typeof(string).Is&lt;object&gt;() is true while
    /// typeof(object).Is&lt;string&gt;() is false.
    /// </summary>
    public static bool Is<T>(this Type type)
    {
        return typeof(T).IsAssignableFrom(type);
    }

    public static bool Is(this Type type, Type compareType)
    {
        return compareType.IsAssignableFrom(type);
    }

    public static IEnumerable<(FieldInfo Info, T Value)> GetConstants<T>(this Type type)
    {
        // Requiring IsLiteral and not IsInitOnly selects const fields, and FlattenHierarchy adds
        // public and protected constants from base classes. FieldType must equal T exactly, so an
        // int constant is not returned for T = long.
        var fieldInfos = type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy)
            .Where(fi => fi.IsLiteral && !fi.IsInitOnly && fi.FieldType == typeof(T));

        return fieldInfos.Select(x => (x, (T)x.GetRawConstantValue()));
    }

    public static FieldInfo GetInstanceField(this Type type, string fieldName)
    {
        return type.GetField(fieldName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
    }

    public static FieldInfo[] GetInstanceFields(this Type type, bool includeInherited)
    {
        // With includeInherited, private fields of base classes are also returned, which GetFields
        // alone does not return.
        var flags = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public;
        if (includeInherited)
        {
            return type.GetFieldsInherited(flags);
        }
        else
        {
            return type.GetFields(flags);
        }
    }

    public static FieldInfo[] GetFieldsInherited(this Type type, BindingFlags flags)
    {
        var result = EmptyArray<FieldInfo>.Value;
        // Stops at object, so passing an interface type, whose BaseType is null, will throw.
        // Results are ordered from the derived type towards the base; each level lists only the
        // fields it declares, so inherited ones appear once.
        while (type != typeof(object))
        {
            var fields = type.GetFields(flags | BindingFlags.DeclaredOnly);
            if (fields.Length > 0)
            {
                result = result.Length > 0 ? ArrayHelper.Append(result, fields) : fields;
            }
            type = type.BaseType;
        }
        return result;
    }

    public static FieldInfo GetInstanceFieldInherited(this Type type, string fieldName)
    {
        FieldInfo fieldInfo = null;

        // Returns the first match found walking up from the type, so a derived field hides a
        // same-named base field; the result is null when nothing matches below object.
        while (fieldInfo == null && type != typeof(object))
        {
            fieldInfo = type.GetField(fieldName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            type = type.BaseType;
        }

        return fieldInfo;
    }

    public static MethodInfo GetInstanceMethodInherited(this Type type, string methodName)
    {
        MethodInfo methodInfo = null;

        // Walking up reaches private methods of base classes, and GetMethod throws
        // AmbiguousMatchException when overloads share the name.
        while (methodInfo == null && type != typeof(object))
        {
            methodInfo = type.GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            type = type.BaseType;
        }

        return methodInfo;
    }

    public static FieldInfo GetStaticField(this Type type, string fieldName)
    {
        return type.GetField(fieldName, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public);
    }

    public static PropertyInfo GetInstanceProperty(this Type type, string propertyName)
    {
        return type.GetProperty(propertyName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
    }

    public static PropertyInfo GetStaticProperty(this Type type, string propertyName)
    {
        return type.GetProperty(propertyName, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public);
    }

    public static MethodInfo GetInstanceMethod(this Type type, string methodName)
    {
        return type.GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
    }

    public static MethodInfo GetStaticMethod(this Type type, string methodName)
    {
        return type.GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public);
    }

    public static TDelegate GetInstanceMethod<TDelegate>(this Type type, string methodName)
    {
        // Unlike the overload that takes an instance, this lookup drops the first Invoke
        // parameter, leaving it for the target object.
        var invokeMethod = typeof(TDelegate).GetMethod("Invoke");
        return type.GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public, null, invokeMethod.GetParameterTypesExceptFirst(), null).ToDelegate<TDelegate>();
    }

    public static TDelegate GetInstanceMethod<TDelegate>(this Type type, string methodName, object instance)
    {
        var invokeMethod = typeof(TDelegate).GetMethod("Invoke");
        // With an instance supplied, every Invoke parameter must match the method's parameters,
        // and the delegate is bound to that instance.
        return type.GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public, null, invokeMethod.GetParameterTypes(), null).ToDelegate<TDelegate>(instance);
    }

    public static TDelegate GetStaticMethod<TDelegate>(this Type type, string methodName)
    {
        var invokeMethod = typeof(TDelegate).GetMethod("Invoke");
        // Overloads are resolved by the Invoke parameter types alone; the return type is not part
        // of the lookup.
        return type.GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public, null, invokeMethod.GetParameterTypes(), null).ToDelegate<TDelegate>();
    }

    public static TDelegate FindMethod<TDelegate>(this Type type, BindingFlags flags)
    {
        TDelegate result = default;
        // Scans all methods for a signature match and throws on a second match, so at most one
        // method may fit TDelegate; with no match it returns default (null).
        foreach (var methodInfo in type.GetMethods(flags))
        {
            if (methodInfo.MatchesSignature<TDelegate>())
            {
                if (result != null)
                {
                    throw new InvalidOperationException($"Ambiguous signature match: {methodInfo.Name}, {((Delegate)(object)result).Method.Name}");
                }
                result = methodInfo.ToDelegate<TDelegate>();
            }
        }
        return result;
    }

    public static string GetTypeNameAlias(this Type type)
    {
        return m_aliases.TryGetValue(type, out var alias) ? alias : type.Name;
    }

    public static bool IsNullable(this Type type)
    {
        // Checks IsValueType first, so reference types are rejected early; typeof(int?) gives
        // true, while typeof(int) and typeof(string) give false.
        return type.IsValueType && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>);
    }

    public static string GetFriendlyName(this Type t)
    {
        // Uses check-then-add on the shared cache, so each closed generic type gets its own entry.
        if (!m_friendlyNameCache.TryGetValue(t, out var result))
        {
            result = t.CreateFriendlyName();
            m_friendlyNameCache[t] = result;
        }

        return result;
    }

    public static string CreateFriendlyName(this Type t)
    {
        var baseName = t.Name;
        if (t.IsGenericType)
        {
            // Generic names carry a backtick and arity, as in List`1. The suffix is cut and the
            // arguments are appended recursively, so List<int> becomes List<Int32>, without
            // keyword aliases.
            var genIndex = t.Name.IndexOf('`');
            // A type nested in a generic type reports IsGenericType without a backtick in its own
            // name, so it keeps its plain name.
            if (genIndex >= 0)
            {
                baseName = t.Name.Substring(0, genIndex);

                var args = t.GetGenericArguments();

                baseName += "<" + args.Select(s => s.CreateFriendlyName()).Aggregate((a, b) => a + ", " + b) + ">";
            }
        }

        // A generic parameter reports its generic type as DeclaringType, and is named alone.
        if (t.IsNested && !t.IsGenericParameter)
        {
            // The declaring chain is prepended with '+', as in Outer+Inner, matching reflection's
            // separator for nested names.
            baseName = t.DeclaringType.CreateFriendlyName() + "+" + baseName;
        }

        return baseName;
    }

    public static bool IsGenericType(this Type type, Type genericTypeDefinitionToTest, out Type[] args)
    {
        // Checks the type itself and then each base class, but not interfaces. An interface is
        // checked on its own and then stops, because its BaseType is null.
        while (type != null && type != typeof(object))
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == genericTypeDefinitionToTest)
            {
                args = type.GetGenericArguments();
                return true;
            }

            type = type.BaseType;
        }

        args = null;
        return false;
    }

    public static bool IsGenericType(this Type type, Type genericTypeDefinitionToTest, out Type arg0)
    {
        if (IsGenericType(type, genericTypeDefinitionToTest, out Type[] args))
        {
            // Requires a definition with at least one type parameter, otherwise args[0] throws;
            // the next overload needs two.
            arg0 = args[0];
            return true;
        }

        arg0 = null;
        return false;
    }

    public static bool IsGenericType(this Type type, Type genericTypeDefinitionToTest, out Type arg0, out Type arg1)
    {
        if (IsGenericType(type, genericTypeDefinitionToTest, out Type[] args))
        {
            arg0 = args[0];
            arg1 = args[1];
            return true;
        }

        arg0 = null;
        arg1 = null;
        return false;
    }

    /// <summary>
    /// Checks if T attribute is valid for this member or returns null
    /// </summary>
    /// <param name="type">Type to check for attributes</param>
    /// <typeparam name="T">The attribute type to check</typeparam>
    /// <returns>T attribute or null</returns>
    public static T GetAttribute<T>(this Type type) where T : Attribute
    {
        // Attribute.GetCustomAttribute also considers inherited attributes and throws
        // AmbiguousMatchException when more than one T is applied.
        return (T)Attribute.GetCustomAttribute(type, typeof(T));
    }

    /// <summary>
    /// Holds one shared default per attribute type, created the first time
    /// DefaultAttribute&lt;T&gt; is used.
    /// </summary>
    private static class DefaultAttribute<T> where T : Attribute, new()
    {
        public static readonly T DefaultInstance = new T();
    }

    /// <summary>
    /// Checks if T attribute is valid for this member, creates new default instance if attribute not set
    /// </summary>
    /// <param name="type">Type to check for attributes</param>
    /// <typeparam name="T">The attribute type to check</typeparam>
    /// <returns>T attribute</returns>
    public static T GetAttributeOrDefault<T>(this Type type) where T : Attribute, new()
    {
        var attribute = (T)Attribute.GetCustomAttribute(type, typeof(T));
        if (attribute == null)
        {
            // The fallback is the same shared instance for every call, so any change a caller
            // makes to it affects later calls.
            attribute = DefaultAttribute<T>.DefaultInstance;
        }
        return attribute;
    }

    public static bool TryGetDefaultConstructor(this Type type, out ConstructorInfo constructor)
    {
        constructor = type.GetConstructor(Type.EmptyTypes);
        return constructor != null;
    }

    public static bool HasDefaultConstructor(this Type type)
    {
        return type.GetConstructor(Type.EmptyTypes) != null;
    }

    public static bool HasGenericBaseClass(this Type type, Type genericBaseTypeDefinition, out Type concreteGenericBaseType)
    {
        // Starts at the base class, so unlike IsGenericType the type itself never matches. Passing
        // an interface or object reaches a null BaseType and throws.
        type = type.BaseType;
        while (type != typeof(object))
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == genericBaseTypeDefinition)
            {
                concreteGenericBaseType = type;
                return true;
            }
            type = type.BaseType;
        }

        concreteGenericBaseType = null;
        return false;
    }

    public static bool ImplementsGenericInterface(this Type type, Type genericInterfaceTypeDefinition, out Type implementedType)
    {
        // The interface type itself can be the match, since GetInterfaces does not list the type
        // it is called on.
        if (type.IsInterface && type.IsGenericType)
        {
            var interfaceTypeDefinition = type.GetGenericTypeDefinition();
            if (genericInterfaceTypeDefinition == interfaceTypeDefinition)
            {
                implementedType = type;
                return true;
            }
        }

        // GetInterfaces includes inherited interfaces. When several constructions of the same
        // definition are implemented, such as IEnumerable<int> and IEnumerable<string>, whichever
        // GetInterfaces lists first is returned.
        foreach (var it in type.GetInterfaces())
        {
            if (it.IsGenericType)
            {
                var interfaceTypeDefinition = it.GetGenericTypeDefinition();
                if (genericInterfaceTypeDefinition == interfaceTypeDefinition)
                {
                    implementedType = it;
                    return true;
                }
            }
        }

        implementedType = null;
        return false;
    }
}
