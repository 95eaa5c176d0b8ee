using System;
using System.Reflection;
using System.Reflection.Emit;

// ReSharper disable once CheckNamespace
namespace System
{
	/// <summary>
	/// Provides an extension function for making a delegate out of a reflected
	/// method.
	/// </summary>
	public static class MethodInfoExtensions
	{
		/// <summary>
		/// Creates a delegate which points to the given MethodInfo instance.
		/// </summary>
		/// <typeparam name="TDelegate">
		/// The type of the delegate, which the method must conform to.
		/// </typeparam>
		/// <param name="methodInfo">The MethodInfo.</param>
		/// <returns>The delegate.</returns>
		public static TDelegate ToDelegate<TDelegate>(
			this MethodInfo methodInfo)
		{
			// CreateDelegate throws ArgumentException when the method's signature cannot bind to
			// TDelegate.
			object d =
				Delegate.CreateDelegate(typeof(TDelegate), methodInfo);
			return (TDelegate)d;
		}

		/// <summary>
		/// Creates a delegate which points to the given MethodInfo with a
		/// specific instance of an object speciied for it to point to.
		/// </summary>
		/// <typeparam name="TDelegate">The type of the delegate.</typeparam>
		/// <param name="methodInfo">The method info.</param>
		/// <param name="instance">The instance of the object.</param>
		/// <returns>The delegate.</returns>
		public static TDelegate ToDelegate<TDelegate>(
			this MethodInfo methodInfo, object instance)
		{
			// Binds the delegate to the given instance, so the delegate's parameters exclude the
			// method's target.
			object d = Delegate.CreateDelegate(
				typeof(TDelegate), instance, methodInfo);
			return (TDelegate)d;
		}

		/// <summary>
		/// Creates an Action delegate from the given MethodInfo instance. The
		/// method must take an instance of T as the first argument, and return
		/// void.
		/// </summary>
		/// <typeparam name="T">
		/// The type of the object to apply the result to.
		/// </typeparam>
		/// <param name="methodInfo">The MethodInfo.</param>
		/// <returns>The delegate.</returns>
		public static Action<T> ToAction<T>(this MethodInfo methodInfo) where T : class
		{
			return GetterSetterHelper.CreateAction<T>(methodInfo);
		}

		/// <summary>
		/// Creates a Func delegate from the given MethodInfo instance. The
		/// method must take an instance of T as the first argument, and return
		/// an instance of TReturn.
		/// </summary>
		/// <typeparam name="T">
		/// The type of the object to apply the result to.
		/// </typeparam>
		/// <typeparam name="TArg">
		/// The type of the argument.
		/// </typeparam>
		/// <typeparam name="TReturn">
		/// The return type of the lambda.
		/// </typeparam>
		/// <param name="methodInfo">The MethodInfo.</param>
		/// <returns>The delegate.</returns>
		public static Func<T, TArg, TReturn> ToFunc<T, TArg, TReturn>(
			this MethodInfo methodInfo) where T : class
		{
			return GetterSetterHelper.CreateFunc<T, TArg, TReturn>(methodInfo);
		}

		/// <summary>
		/// Converts an instance getter method to a delegate.
		/// </summary>
		/// <typeparam name="T">The context type for the getter.</typeparam>
		/// <typeparam name="TValue">The value type.</typeparam>
		/// <param name="methodInfo">The method.</param>
		/// <returns>The getter delegate.</returns>
		public static Func<T, TValue> ToGetter<T, TValue>(
			this MethodInfo methodInfo) where T : class
		{
			return GetterSetterHelper.CreateGetter<T, TValue>(methodInfo);
		}

		/// <summary>
		/// Converts an instance setter method into a delegate.
		/// </summary>
		/// <typeparam name="T">The context type for the setter.</typeparam>
		/// <typeparam name="TValue">The value type.</typeparam>
		/// <param name="methodInfo">The method.</param>
		/// <returns>The action delegate.</returns>
		public static Action<T, TValue> ToSetter<T, TValue>(
			this MethodInfo methodInfo) where T : class
		{
			return GetterSetterHelper.CreateSetter<T, TValue>(methodInfo);
		}

		/// <summary>
		/// This will convert method info into a dynamic method and wrap the
		/// output in a boxed (TValue == object) Func delegate for access.
		/// </summary>
		/// <typeparam name="T">The type.</typeparam>
		/// <typeparam name="TValue">The value type.</typeparam>
		/// <param name="methodInfo">The method.</param>
		/// <returns>The getter delegate.</returns>
		public static Func<T, TValue> ToGetterBoxed<T, TValue>(
			this MethodInfo methodInfo) where T : class
		{
			var name =
				methodInfo.DeclaringType.FullName + "."
				+ methodInfo.Name;
			var type = typeof(T);
			// The leading object parameter takes the delegate's bound target. Creating the
			// delegate with a null target leaves the signature as (T) -> TValue. The final true
			// skips visibility checks, so non-public members are reachable.
			var dynamicMethod =
				new DynamicMethod(
					name,
					typeof(TValue),
					new[] { typeof(object), typeof(T) }, true);
			var il = dynamicMethod.GetILGenerator();
			// Argument 1 is the T value; argument 0 is the unused null target.
			il.Emit(OpCodes.Ldarg_1);

			il.EmitMemberAccess(methodInfo, ref type);
			il.EmitCast(type, typeof(TValue));
			il.Emit(OpCodes.Ret);

			return (Func<T, TValue>)dynamicMethod.CreateDelegate(
				typeof(Func<T, TValue>), null);
		}

		/// <summary>
		/// Gets the type of the nth parameter of the method.
		/// </summary>
		/// <param name="methodInfo">The method information.</param>
		/// <param name="parameterIndex">Index of the parameter.</param>
		/// <returns>The parameter type.</returns>
		public static Type GetParameterType(
			this MethodInfo methodInfo, int parameterIndex)
		{
			var pars = methodInfo.GetParameters();
			// An index at or past the end returns null instead of throwing. For example, index 2
			// on a two-parameter method gives null. A negative index still throws.
			if (parameterIndex >= pars.Length)
			{
				return null;
			}
			return pars[parameterIndex].ParameterType;
		}

		/// <summary>
		/// Returns an array of types representing the types of the parameters.
		/// This does not include the first (this) argument.
		/// </summary>
		/// <param name="parameters">The parameters to get the types of.</param>
		/// <returns>
		/// An array of types for each parameter in the array.
		/// </returns>
		public static Type[] GetParameterTypes(this ParameterInfo[] parameters)
		{
			// A parameterless method yields an empty array.
			var paramTypes = new Type[parameters.Length];
			for (var i = 0; i < paramTypes.Length; ++i)
			{
				paramTypes[i] = parameters[i].ParameterType;
			}
			return paramTypes;
		}

		/// <summary>
		/// Gets the types of the declared parameters of the method.
		/// </summary>
		/// <param name="methodInfo">The method to fetch the parameters of.</param>
		/// <returns>An array of types.</returns>
		public static Type[] GetParameterTypes(this MethodInfo methodInfo)
		{
			return methodInfo.GetParameters().GetParameterTypes();
		}

		/// <summary>
		/// Gets parameter types excluding the first parameter. This is useful for
		/// extension methods, where the first parameter is always the extended
		/// type.
		/// </summary>
		/// <param name="methodInfo">The method information.</param>
		/// <returns>The type array.</returns>
		public static Type[] GetParameterTypesExceptFirst(
			this MethodInfo methodInfo)
		{
			var parameters = methodInfo.GetParameters();
			// The method must have at least one parameter; with zero the array length is -1 and
			// allocation throws. Example: (this string s, int n) gives [int].
			var paramTypes = new Type[parameters.Length - 1];
			for (var i = 0; i < paramTypes.Length; ++i)
			{
				paramTypes[i] = parameters[i + 1].ParameterType;
			}
			return paramTypes;
		}

		/// <summary>
		/// Gets the parameter types including the type of object.
		/// </summary>
		/// <param name="methodInfo">The method information.</param>
		/// <returns>The array of types.</returns>
		public static Type[] GetParameterTypesIncludingThis(
			this MethodInfo methodInfo)
		{
			var parameters = methodInfo.GetParameters();
			// Example: instance Foo.Bar(int, string) gives [Foo, int, string], while a static
			// Bar(int, string) gives [int, string].
			var paramTypes =
				new Type[parameters.Length + (methodInfo.IsStatic ? 0 : 1)];
			var i = 0;
			var j = 0;
			if (!methodInfo.IsStatic)
			{
				// ReflectedType is the type the MethodInfo was obtained through, which can be a
				// derived type rather than the declaring one.
				paramTypes[0] = methodInfo.ReflectedType;
				j = 1;
			}
			// j indexes the result and i indexes the parameters. They differ by one when the this
			// slot is filled.
			for (; j < paramTypes.Length; ++i, ++j)
			{
				paramTypes[j] = parameters[i].ParameterType;
			}
			return paramTypes;
		}

		/// <summary>
		/// Checks if the method matches the signature of the delegate passed
		/// in.
		/// </summary>
		/// <typeparam name="TDelegate">The delegate type.</typeparam>
		/// <param name="methodInfo">The method.</param>
		/// <returns>Whether or not the method info matches the signature of the
		/// delegate.</returns>
		public static bool MatchesSignature<TDelegate>(
			this MethodInfo methodInfo)
		{
			var invokeMethodInfo = typeof(TDelegate).GetMethod("Invoke");
			var returnType = methodInfo.ReturnType;
			// Types are compared exactly, with no variance. A method returning string does not
			// match a delegate returning object.
			if (returnType != invokeMethodInfo.ReturnType)
			{
				return false;
			}

			// ok, now check parameters... first, parameter count;
			var outerParamTypes = methodInfo.GetParameterTypesIncludingThis();
			var innerParamTypes = invokeMethodInfo.GetParameterTypes();
			if (outerParamTypes.Length != innerParamTypes.Length)
			{
				return false;
			}

			for (var i = 0; i < outerParamTypes.Length; i++)
			{
				if (outerParamTypes[i] != innerParamTypes[i])
				{
					return false;
				}
			}
			return true;
		}
	}
}
