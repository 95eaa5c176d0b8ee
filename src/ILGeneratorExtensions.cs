/*
 * Emits IL that reads through chains of fields, properties and parameterless methods, loads and
 * stores fields for delegates, and converts between the type on the stack and the type the next
 * instruction needs. The member-access methods pass along a ref Type that tracks what is on the
 * stack. Value-type fields and struct receivers stay as addresses (by-ref types), so later
 * accesses act in place. The field load and store helpers expect argument 0 unused, the owner in
 * argument 1 and, for stores, the value in argument 2.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Reflection.Emit;
using static System.Reflection.Emit.OpCodes;

public static class ILGeneratorExtensions
{
    public static TDelegate ToDelegate<TDelegate>(this DynamicMethod method) where TDelegate : Delegate
        => (TDelegate)method.CreateDelegate(typeof(TDelegate));
    
    /// <summary>
    /// A reference unboxed into a value type leaves the value, or its address in the box when
    /// asAddress is set, as a field access or call on the struct needs.
    /// </summary>
    public static ILGenerator EmitCast(this ILGenerator gen, Type actualType, Type requiredType, bool asAddress = false)
    {
        // If the stack holds an address, the required type becomes by-ref too, so an address that
        // already matches passes with no instruction.
        if (actualType.IsByRef && !requiredType.IsByRef)
            requiredType = requiredType.MakeByRefType();
        
        if (actualType != requiredType)
        {
            if (actualType.IsValueType)
            {
                // A value type needed as a different type is boxed first and then cast, for
                // example an int needed as object.
                gen.Emit(Box, actualType);
                gen.Emit(Castclass, requiredType);
            }
            else if (requiredType.IsValueType)
            {
                gen.Emit(asAddress ? Unbox : Unbox_Any, requiredType);
            }
            else if (!actualType.Is(requiredType))
            {
                gen.Emit(Castclass, requiredType);
            }
        }
        
        return gen;
    }

    public static ILGenerator EmitStore<TType>(this ILGenerator gen)
    {
        // Stind_Ref stores a reference through an address that lies below the value on the stack.
        // Value types need Stobj with their type token.
        if (!typeof(TType).IsValueType)
            gen.Emit(Stind_Ref);
        else
            gen.Emit(Stobj, typeof(TType));
        return gen;
    }
    
    /// <summary>
    /// When useLdObj is false, a value type stays as its address, which suits a following field
    /// access or call.
    /// </summary>
    public static ILGenerator EmitLoad<TType>(this ILGenerator gen, bool useLdObj)
    {
        if (!typeof(TType).IsValueType)
            gen.Emit(Ldind_Ref);
        else if(useLdObj)
            gen.Emit(Ldobj, typeof(TType));
        return gen;
    }

    public static ILGenerator EmitMemberAccess(this ILGenerator gen, ArrayReader<MemberInfo> members, Type initialTypeOnStack, Type finalTypeOnStack)
    {
        var currentTypeOnStack = initialTypeOnStack;
        EmitMemberAccess(gen, members, ref currentTypeOnStack);
        
        // An address left by a value-type field is dereferenced with Ldobj unless the caller asked
        // for a by-ref result.
        if (currentTypeOnStack.IsByRef && !finalTypeOnStack.IsByRef)
        {
            currentTypeOnStack = currentTypeOnStack.GetElementType();
            gen.Emit(Ldobj, currentTypeOnStack);
        }
        
        EmitCast(gen, currentTypeOnStack, finalTypeOnStack);
        return gen;
    }
    
    public static ILGenerator EmitMemberAccess(this ILGenerator gen, ArrayReader<MemberInfo> members, ref Type currentTypeOnStack)
    {
        // Each member starts from the type the previous one left. For a.b.c where b is a struct
        // field, Ldflda leaves b's address, so c is read from b in place.
        foreach (var member in members)
            gen.EmitMemberAccess(member, ref currentTypeOnStack);
        
        return gen;
    }
    
    /// Emits code to do access, place thing on stack and sets type of thing on stack.
    public static ILGenerator EmitMemberAccess(this ILGenerator gen, MemberInfo member, ref Type currentTypeOnStack)
    {
        switch (member)
        {
            case FieldInfo field:
                gen.EmitMemberAccess(field, ref currentTypeOnStack);
                break;
            case MethodInfo method:
                gen.EmitMemberAccess(method, ref currentTypeOnStack);
                break;
            case PropertyInfo prop:
                // A property is read through its getter, non-public ones included, so the method
                // rules below apply to it.
                gen.EmitMemberAccess(prop.GetGetMethod(true), ref currentTypeOnStack);
                break;
            default:
                throw new ArgumentException("Unsupported member access: " + member, nameof(member));
        }
        
        return gen;
    }
    
    /// Emits code to do access, place thing on stack and sets type of thing on stack.
    public static ILGenerator EmitMemberAccess(this ILGenerator gen, FieldInfo field, ref Type currentTypeOnStack)
    {
        if (field.IsStatic)
            throw new ArgumentException("Unsupported member access (field cannot be static): " + field, nameof(field));
        
        // Only a struct value on the stack is spilled to a local. An address or a reference passes
        // through unchanged.
        EmitStructAddress(gen, ref currentTypeOnStack);
        gen.EmitCast(currentTypeOnStack, field.DeclaringType, true);
        
        // A value-type field is loaded by address so a further member can act on it without a
        // copy. The type becomes FieldType& to record that.
        if (field.FieldType.IsValueType)
        {
            gen.Emit(Ldflda, field);
            currentTypeOnStack = field.FieldType.MakeByRefType();
        }
        else
        {
            gen.Emit(Ldfld, field);
            currentTypeOnStack = field.FieldType;
        }
        
        return gen;
    }
    
    /// Emits code to do access, place thing on stack and sets type of thing on stack.
    public static ILGenerator EmitMemberAccess(this ILGenerator gen, MethodInfo method, ref Type currentTypeOnStack)
    {
        if (method == null)
            throw new ArgumentException("Unsupported member access (method cannot be null): " + method, nameof(method));
        if (method.IsStatic)
            throw new ArgumentException("Unsupported member access (method cannot be static): " + method, nameof(method));
        if (method.ReturnType == typeof(void))
            throw new ArgumentException("Unsupported member access (method must have return type): " + method, nameof(method));
        if (method.GetParameters().Length != 0)
            throw new ArgumentException("Unsupported member access (method must have no arguments): " + method, nameof(method));

        // Struct methods are called with Call on the receiver's address. Reference types use
        // Callvirt, which dispatches virtually and checks for null.
        var callType = method.DeclaringType.IsValueType ? Call : Callvirt;

        if (method.DeclaringType.IsValueType)
            EmitStructAddress(gen, ref currentTypeOnStack);
        gen.EmitCast(currentTypeOnStack, method.DeclaringType, true);
        gen.Emit(callType, method);
        // The result is a value, not an address, so a struct returned here is spilled by
        // EmitStructAddress if another member follows.
        currentTypeOnStack = method.ReturnType;
        
        return gen;
    }
    
    /// A struct value left by a property or method is kept in a local, whose address the next
    /// field or call on the struct needs.
    private static void EmitStructAddress(ILGenerator gen, ref Type currentTypeOnStack)
    {
        if (!currentTypeOnStack.IsValueType)
            return;
        var local = gen.DeclareLocal(currentTypeOnStack);
        gen.Emit(Stloc, local);
        gen.Emit(Ldloca, local);
        currentTypeOnStack = currentTypeOnStack.MakeByRefType();
    }
    
    public static ILGenerator EmitFieldLoad(this ILGenerator gen, FieldInfo field)
    {
        gen.Emit(field.IsStatic ? Ldsfld : Ldfld, field);
        return gen;
    }
    
    public static ILGenerator EmitFieldLoad<TType, TMember>(this ILGenerator gen, FieldInfo field)
    {
        if (field.IsStatic)
        {
            // Static fields skip the owner check, and only the field type is checked against
            // TMember.
            ThrowIf_ArgumentException(!field.ValidateField(null, typeof(TMember)),
                                      "Field does not match: static TMember FIELD",
                                      nameof(field));

            gen.Emit(Ldsfld, field);
            gen.EmitCast(field.FieldType, typeof(TMember));
        }
        else
        {
            ThrowIf_ArgumentException(!field.ValidateField(typeof(TType), typeof(TMember)),
                                      "Field does not match: TMember TType::FIELD",
                                      nameof(field));

            if (typeof(TType).IsValueType)
                gen.Emit(Ldarga_S, (byte)1);
            else
                gen.Emit(Ldarg_1);

            // With asAddress set, an owner arriving as object is unboxed to its address when the
            // field is declared on a struct.
            gen.EmitCast(typeof(TType), field.DeclaringType, true);

            gen.Emit(Ldfld, field);
            gen.EmitCast(field.FieldType, typeof(TMember));
        }

        return gen;
    }

    public static ILGenerator EmitFieldStore<TType, TMember>(this ILGenerator gen, FieldInfo field)
    {
        if (field.IsStatic)
        {
            ThrowIf_ArgumentException(!field.ValidateField(null, typeof(TMember)),
                                      "Field does not match: static TMember FIELD",
                                      nameof(field));
            
            // Argument 2 holds the new value. Argument 1 is not read for a static field.
            gen.Emit(Ldarg_2);
            gen.EmitCast(typeof(TMember), field.FieldType);
            gen.Emit(Stsfld, field);
        }
        else
        {
            ThrowIf_ArgumentException(!field.ValidateField(typeof(TType), typeof(TMember)),
                                      "Field does not match: TMember TType::FIELD",
                                      nameof(field));
            
            if (typeof(TType).IsValueType)
                gen.Emit(Ldarga_S, (byte)1);
            else
                gen.Emit(Ldarg_1);

            gen.EmitCast(typeof(TType), field.DeclaringType, true);

            // The value is pushed after the owner because Stfld expects the object or address
            // beneath the value.
            gen.Emit(Ldarg_2);
            gen.EmitCast(typeof(TMember), field.FieldType);
            
            gen.Emit(Stfld, field);
        }

        return gen;
    }

    [DebuggerStepThrough, DebuggerHidden]
    private static void ThrowIf_ArgumentException(bool condition, string message, string argumentName = null)
    {
        if (condition)
            throw new ArgumentException(message, argumentName);
    }

    private static bool ValidateField(this FieldInfo field, Type instType, Type fieldType)
        => field.DeclaringType.ValidateType(instType) && field.FieldType.ValidateType(fieldType);

    /// <summary>
    /// A null type means no constraint, which is how the static-field path skips the owner check.
    /// </summary>
    private static bool ValidateType(this Type type, Type castableToOrFrom)
        => castableToOrFrom == null || type.Is(castableToOrFrom) || castableToOrFrom.Is(type);
}
