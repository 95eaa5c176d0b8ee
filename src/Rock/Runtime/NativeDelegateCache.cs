using System;
using System.Runtime.InteropServices;

namespace Rock.Runtime
{
	/// <summary>
	/// A Struct which wraps a unmanaged method to a delegate. This is often much faster than using MarshalAs attributes
	/// All you need to do is create the delegate for the native method and store it in a static NativeDelegateCache<TDelegateYourDelegateType>
	/// usage:
	/// public delegate int GetDebugDataDelegate(int type, ref int count, int size, out IntPtr list);
	/// public static NativeDelegateCache<GetDebugDataDelegate> GetDebugData = new NativeDelegateCache<GetDebugDataDelegate>();
	/// public static int GetDebugData(int type, ref int count, int size, out IntPtr list) =>             GetDebugData.GetDelegate(_nativelib.GetFunctionPointerForDelegate("GetDebugData"))(type,   ref count, size, out list);
	/// Note: if using this for calling unmanaged functions, ensure that the pinvoke attribute is "ExactSpelling = true" in order for GetFunctionPointerForDelegate to retrieve
	/// the correct unmanaged function address
	/// </summary>
	/// <typeparam name="TDelegate"></typeparam>
	public partial struct NativeDelegateCache<TDelegate> where TDelegate : class
	{
		/// <summary>
		/// Holds the one cached address/delegate pair. It is null until the first GetDelegate call.
		/// </summary>
		private Item m_item;

		/// <summary>
		/// Its fields are readonly, so an address and its delegate are always replaced together and
		/// never mixed.
		/// </summary>
		private class Item
		{
			/// <summary>
			/// 函式指針的位置
			/// </summary>
			public readonly IntPtr Address;
			/// <summary>
			/// 生成的委託
			/// </summary>
			public readonly TDelegate Delegate;

			public Item(IntPtr addr)
			{
				Address = addr;
				// Marshal.GetDelegateForFunctionPointer throws ArgumentException if TDelegate is
				// not a non-generic delegate type.
				Delegate = Marshal.GetDelegateForFunctionPointer(addr, typeof(TDelegate)) as TDelegate;
			}
		}
		/// <summary>
		/// Shared by the static Get overloads. Not readonly, so their calls keep its cache rather than
		/// a copy's.
		/// </summary>
		private static NativeDelegateCache<TDelegate> m_instance = new NativeDelegateCache<TDelegate>();

		/// <summary>
		/// 通过函数指针获得委托对象
		/// </summary>
		/// <param name="nativeFunctionPointer">函数指针</param>
		/// <returns>返回的委托</returns>
		public static TDelegate Get(IntPtr nativeFunctionPointer)
		{
			return m_instance.GetDelegate(nativeFunctionPointer);
		}
		/// <summary>
		/// 通过虚表位置获得委托对象
		/// </summary>
		/// <param name="instance">函数所在实例</param>
		/// <param name="methodOffset">函数虚表位置</param>
		/// <returns>返回的委托</returns>
		public static TDelegate Get(IntPtr instance, int methodOffset)
		{
			return m_instance.GetDelegate(instance, methodOffset);
		}
		/// <summary>
		/// get the delegate for a given native function pointer
		/// </summary>
		/// <param name="nativeFunctionPointer"></param>
		/// <returns>The delegate.</returns>
		public TDelegate GetDelegate(IntPtr nativeFunctionPointer)
		{
			// Read the field once into a local. The check and the return then use the same Item
			// even if another call replaces m_item in between.
			Item item = m_item;
			// Only the most recent pointer is cached. Calling with a different address rebuilds
			// the delegate and evicts the previous one.
			if (item == null || item.Address != nativeFunctionPointer)
			{
				item = new Item(nativeFunctionPointer);
				m_item = item;
			}
			return item.Delegate;
		}
		/// <summary>
		/// get the delegate for the function in slot methodOffset of the vtable that instance points to
		/// </summary>
		public TDelegate GetDelegate(IntPtr instance, int methodOffset)
		{
			IntPtr vtable = Marshal.ReadIntPtr(instance);
			return GetDelegate(Marshal.ReadIntPtr(vtable, methodOffset * IntPtr.Size));
		}
	}
}
