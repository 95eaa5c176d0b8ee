/*
 * Reflection helpers for members: they build typed getter or setter accessors from methods or
 * properties, read a member's value type, and format member chains as dotted paths. ToAccessor
 * accepts three shapes: a parameterless method returning TValue as a getter, a void method taking
 * one TValue as a setter, or a non-indexed TValue property with either accessor. Anything else
 * yields the default accessor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

public static class MemberInfoExtensions
{
    public static Accessor<T, TValue> ToAccessor<T, TValue>(this MemberInfo member) where T : class
    {
        if (member.TryCast(out MethodInfo method))
        {
            var methodParameters = method.GetParameters();

            // Types must match exactly, so a method returning a subtype of TValue is not accepted.
            if (method.ReturnType == typeof(TValue) && methodParameters.Length == 0)
            {
                return new Accessor<T, TValue>(method.ToGetter<T, TValue>(), null);
            }

            if (method.ReturnType == typeof(void) && methodParameters.Length == 1 && methodParameters[0].ParameterType == typeof(TValue))
            {
                return new Accessor<T, TValue>(null, method.ToSetter<T, TValue>());
            }
        }
        else if (member.TryCast(out PropertyInfo property) && property.PropertyType == typeof(TValue) && property.GetIndexParameters().Length == 0)
        {
            var getter = property.GetGetMethod(true);
            var setter = property.GetSetMethod(true);
            // GetGetMethod(true) and GetSetMethod(true) include non-public accessors, so a private
            // setter is used too.
            if (getter != null || setter != null)
            {
                var helper = GetterSetterHelper.Factory<T, TValue>.Create(property.ReflectedType);
                return new Accessor<T, TValue>(getter != null ? helper.CreateGetter(getter) : null, setter != null ? helper.CreateSetter(setter) : null);
            }
        }

        return default;
    }

    public static bool IsMemberAccess(this MethodInfo method)
    {
        // Excludes ref returns and any method that takes parameters, so a getter-like method with
        // one optional argument does not count as member access.
        return method.ReturnType != typeof(void) && !method.ReturnType.IsByRef && method.GetParameters().Length == 0;
    }

    public static string GetPathWithType(this IReadOnlyList<MemberInfo> members, string defaultPath = "")
    {
        if (members.Count == 0)
        {
            return defaultPath;
        }

        // Prefixes the first member's declaring type name; for members Bar and Baz where Bar is
        // declared in Foo, this gives Foo.Bar.Baz.
        return members[0].DeclaringType.Name + "." + members.GetPath();
    }

    public static string GetPath(this IReadOnlyList<MemberInfo> members, string defaultPath = "")
    {
        return members.Select(s => s.Name).JoinStringOrDefault(".", defaultPath);
    }

    public static Type GetReturnType(this MemberInfo member)
    {
        if (member.TryCast(out MethodInfo method))
        {
            return method.ReturnType;
        }

        if (member.TryCast(out PropertyInfo property))
        {
            return property.PropertyType;
        }

        if (member.TryCast(out FieldInfo field))
        {
            return field.FieldType;
        }

        throw new NotSupportedException("MemberInfo.GetReturnType required MethodInfo, PropertyInfo or FieldInfo");
    }
}
