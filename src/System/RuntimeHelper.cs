namespace System
{
	/// <summary>
	/// Helpers for inspecting the target of a delegate.
	/// </summary>
	public static class RuntimeHelper
	{
		public static readonly string AnonymousMethodInstanceType = "<>c";
		public static readonly string ClosureTypeName = "DisplayClass";

		public static bool IsAnonymousMethod(this Delegate handler)
		{
			// Lambdas that capture nothing live on the compiler's "<>c" class; closures are not
			// counted.
			return handler.Target != null && handler.Target.GetType().Name.StartsWith(AnonymousMethodInstanceType, StringComparison.OrdinalIgnoreCase) && !handler.IsClosure();
		}

		public static bool IsClosure(this Delegate handler)
		{
			if (handler.Target == null)
			{
				return false;
			}
			Type type = handler.Target.GetType();
			// Both conditions must hold, matched case-insensitively: the name starts with "<>c"
			// and contains "DisplayClass".
			return type.Name.StartsWith(AnonymousMethodInstanceType, StringComparison.OrdinalIgnoreCase) && type.Name.Contains(ClosureTypeName);
		}
	}
}
