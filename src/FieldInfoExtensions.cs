/*
 * Builds field getter and setter delegates as DynamicMethods whose IL comes from the ILGenerator
 * extensions. Also reports whether a field is serialized: it must be an instance field that is
 * either public without NonSerialized or marked SerializeField.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;

public static class FieldInfoExtensions
{
    public static Accessor<T, TMember> ToAccessor<T, TMember>(this FieldInfo fieldInfo)
        => new Accessor<T, TMember>(ToGetter<T, TMember>(fieldInfo), ToSetter<T, TMember>(fieldInfo));

    public static bool IsSerialized(this FieldInfo field) => !field.IsStatic && ((field.IsPublic && !field.IsNotSerialized) || field.GetCustomAttribute<SerializeField>() != null);

    public static Func<TMember> ToGetter<TMember>(this FieldInfo fieldInfo)
    {
        var method = new DynamicMethod($"{fieldInfo.DeclaringType.FullName}.get_{fieldInfo.Name}", typeof(TMember), Type.EmptyTypes, true);
        var il = method.GetILGenerator();

        il.EmitFieldLoad<object, TMember>(fieldInfo).Emit(OpCodes.Ret);

        return (Func<TMember>)method.CreateDelegate(typeof(Func<TMember>));
    }

    public static Func<T, TMember> ToGetter<T, TMember>(this FieldInfo fieldInfo)
    {
        // The method takes an extra leading object parameter, and the delegate is bound to null.
        // That null fills argument 0, so the field's owner arrives as argument 1, matching the
        // Ldarg_1 or Ldarga_S 1 that EmitFieldLoad emits.
        var method = new DynamicMethod($"{fieldInfo.DeclaringType.FullName}.get_{fieldInfo.Name}", typeof(TMember), new Type[] { typeof(object), typeof(T) }, true);
        var il = method.GetILGenerator();

        il.EmitFieldLoad<T, TMember>(fieldInfo).Emit(OpCodes.Ret);

        return (Func<T, TMember>)method.CreateDelegate(typeof(Func<T, TMember>), null);
    }

    public static Action<T, TMember> ToSetter<T, TMember>(this FieldInfo fieldInfo)
    {
        // Same layout as the getter: a null-bound object slot first, then the owner as argument 1
        // and the new value as argument 2.
        var method = new DynamicMethod($"{fieldInfo.DeclaringType.FullName}.set_{fieldInfo.Name}", null, new Type[] { typeof(object), typeof(T), typeof(TMember) }, true);
        var il = method.GetILGenerator();

        il.EmitFieldStore<T, TMember>(fieldInfo).Emit(OpCodes.Ret);

        return (Action<T, TMember>)method.CreateDelegate(typeof(Action<T, TMember>), null);
    }
}
