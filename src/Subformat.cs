/*
 * Caches one writer delegate per subformat type. Writer<T>.Init does nothing itself, but calling
 * it forces the static constructor that installs the delegate; until then GetWriter returns null.
 */
using System.Text;

public static class Subformat
{
    #region Nested types

    public delegate void WriterDelegate<TSubformat>(in TSubformat subformat, FormatArgs format, StringBuilder result);

    private static class GenericWriter<T>
    {
        public static WriterDelegate<T> Writer;
    }

    public static class Writer<T> where T : ISubformat
    {
        static Writer()
        {
            GenericWriter<T>.Writer = (in T data, FormatArgs args, StringBuilder result) => data.Write(args, result);
        }

        public static void Init()
        {

        }
    }

    #endregion

    public static WriterDelegate<T> GetWriter<T>()
    {
        return GenericWriter<T>.Writer;
    }
}
