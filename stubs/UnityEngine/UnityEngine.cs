// Stand-in for Unity's engine assembly (UnityEngine.dll), which is not on this machine.
// It holds only what the library in src/ calls; it is not the engine.
namespace UnityEngine
{
    /// <summary>
    /// Base class of engine objects; here a plain class.
    /// </summary>
    public class Object
    {
    }

    /// <summary>
    /// Marks a non-public field that the engine serializes.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public sealed class SerializeField : System.Attribute
    {
    }
}

namespace Unity.Collections.LowLevel.Unsafe
{
    public static class UnsafeUtility
    {
        /// <summary>
        /// Reinterprets a reference as a reference of another type.
        /// </summary>
        public static ref TTo As<TFrom, TTo>(ref TFrom from)
        {
            return ref System.Runtime.CompilerServices.Unsafe.As<TFrom, TTo>(ref from);
        }
    }
}
