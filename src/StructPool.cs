/*
 * Reuses class boxes that hold struct values. Get takes a box from the stack kept for its T, or
 * makes a new one. Return clears the box and pushes it back for the next Get.
 */
using System;

/// <summary>
/// Provides object pools for struct values.
/// </summary>
public static class StructPool
{
    #region Get

    /// <summary>
    /// Gets previously used or creates new value box.
    /// </summary>
    public static Element<T> Get<T>(T data) where T : struct
    {
        return Element<T>.Get(data);
    }

    #endregion

    #region Nested types

    public abstract class Element
    {
        #region Members

        public abstract Type Type { get; }

        #endregion

        public abstract void Return();
    }

    public class Element<T> : Element
    {
        #region Static

        /// <summary>
        /// There is one pool per closed T, shared by every caller of Get&lt;T&gt;.
        /// </summary>
        private static ArrayStack<Element<T>> m_instances = new ArrayStack<Element<T>>(16);

        public static Element<T> Get(T data)
        {
            var element = (m_instances.Count > 0) ? m_instances.Pop() : new Element<T>();
            element.Data = data;
            return element;
        }

        #endregion

        #region Members

        public T Data;

        public override Type Type => typeof(T);

        #endregion

        public override void Return()
        {
            // Clearing Data lets anything it referred to be collected while the box waits in the
            // pool.
            Data = default;
            m_instances.Push(this);
        }
    }

    #endregion
}
