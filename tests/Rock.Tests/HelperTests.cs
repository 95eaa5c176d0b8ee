/*
 * Tests the small runtime helpers, one area per test: bit and flag packing, raw casts and name
 * formatting, variable-length integers in raw memory, the single-value stores and struct pool,
 * TimeOffset arithmetic, restoring scopes, delegate and exception extensions, and
 * NativeDelegateCache. Tests that hand out native function pointers keep the source delegates
 * alive with GC.KeepAlive until the last call through them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Rock.Runtime;
using Xunit;

namespace Rock.Tests
{
    public class HelperTests
    {
        /// <summary>
        /// Serves both to marshal managed delegates into function pointers and to wrap native
        /// pointers back into callable delegates.
        /// </summary>
        public delegate int IntFunc(int value);

        /// <summary>
        /// Counts Dispose calls so the test can see DisposeSafe dispose an object only once.
        /// </summary>
        private class Counter : IDisposable
        {
            public int Count;

            public void Dispose() => Count++;
        }

        [Fact]
        public void Utils_BitsFlagsCastsAndNames()
        {
            int value = 0;
            Utils.SetBit(ref value, 3, true);
            Assert.True(value == 8 && Utils.GetBit(value, 3) && !Utils.GetBit(value, 2));
            Utils.SetBit(ref value, 3, false);
            Assert.Equal(0, value);
            ulong wide = 0;
            Utils.SetBit(ref wide, 63, true);
            Assert.True(wide == 1UL << 63 && Utils.GetBit(wide, 63));
            Utils.SetBit(ref wide, 63, false);
            Assert.Equal(0UL, wide);

            Assert.Equal(8, Utils.NumberOfSetBits(0xF0F0UL));
            Assert.Equal(64, Utils.NumberOfSetBits(ulong.MaxValue));
            // GetIndexOfSetBit gives the position of the n-th set bit, counted from 0. 0b1010 has
            // bits 1 and 3 set, so asking for a third one gives -1.
            Assert.Equal(new[] { 1, 3, -1 }, new uint[] { 0, 1, 2 }.Select(n => Utils.GetIndexOfSetBit(0b1010, n)));

            // The value is shifted left past the flag bits. 5 << 1 | 1 = 11. With two flags, 5 <<
            // 2 = 20, the first flag adds 2 and the second would add 1, giving 22.
            Assert.Equal(11u, Utils.PackFlag(5, true));
            Assert.Equal((5u, true), Utils.UnpackFlag(11));
            Assert.Equal(22u, Utils.PackFlags(5, true, false));
            Assert.Equal((5u, true, false), Utils.UnpackFlags(22));

            // The float's IEEE 754 bits are reinterpreted as an int, and 1.0 encodes as
            // 0x3F800000. Casting a 4-byte int to an 8-byte long throws ArgumentException.
            Assert.Equal(0x3F800000, Utils.Cast<float, int>(1f));
            Assert.Throws<ArgumentException>(() => Utils.Cast<int, long>(1));

            // Null references and empty nullables count as null; an int 0 does not.
            Assert.True(Utils.IsNull((int?)null));
            Assert.False(Utils.IsNull((int?)3));
            Assert.True(Utils.IsNull((string)null));
            Assert.False(Utils.IsNull("a"));
            Assert.False(Utils.IsNull(0));

            var counter = new Counter();
            var reference = counter;
            // The first call disposes the object and sets the reference to null, so the second
            // call finds nothing and Count stays 1.
            Utils.DisposeSafe(ref reference);
            Utils.DisposeSafe(ref reference);
            Assert.Null(reference);
            Assert.Equal(1, counter.Count);

            // The m_, k and _ prefixes are dropped, and the camel-case words are split and
            // capitalised.
            Assert.Equal("Max Health", Utils.NicifyName("m_maxHealth"));
            Assert.Equal("Max Health", Utils.NicifyName("kMaxHealth"));
            Assert.Equal("Name", Utils.NicifyName("_name"));
        }

        [Fact]
        public unsafe void PointerUtils_RoundTripsVariants()
        {
            var buffer = new byte[5];
            fixed (byte* pointer = buffer)
            {
                var data = (IntPtr)pointer;
                // Each byte carries 7 bits, so 127 fits in one byte, 128 and 300 need two, and
                // uint.MaxValue's 32 bits need five, which the 5-byte buffer fits.
                foreach (var (value, length) in new[] { (0u, 1), (127u, 1), (128u, 2), (300u, 2), (uint.MaxValue, 5) })
                {
                    Assert.Equal(length, PointerUtils.WriteUIntVariant(value, data));
                    Assert.True(PointerUtils.TryReadUIntVariant(data, 5, out var read, out var count));
                    Assert.Equal((value, length), (read, count));
                }

                // 300 is 0b100101100. Its low 7 bits, 0x2C, plus the continuation bit 0x80 give
                // 0xAC, and then 300 >> 7 = 2.
                PointerUtils.WriteUIntVariant(300, data);
                Assert.Equal(new byte[] { 0xAC, 0x02 }, buffer.Take(2));
                // With only one byte available, the continuation bit asks for more, so the read
                // fails after counting 1 byte.
                Assert.False(PointerUtils.TryReadUIntVariant(data, 1, out _, out var partial));
                Assert.Equal(1, partial);
            }

            // 0x1234 passes a 4-byte check but fails the default one, so the default alignment is
            // larger than 4.
            Assert.True(new IntPtr(0x1230).IsAligned());
            Assert.False(new IntPtr(0x1234).IsAligned());
            Assert.True(new IntPtr(0x1234).IsAligned(4));
        }

        [Fact]
        public void ValueStores_KeepOneValue()
        {
            var store = new GenericStore();
            store.SetValue(5);
            // The reader is taken before the value changes and still reports 6, so it reads the
            // store's current value rather than a copy.
            GenericStoreReader reader = store.Reader;
            store.SetValue(6);
            Assert.True(store.TryGetValue(out int number) && number == 6);
            Assert.True(reader.TryGetValue(out number) && number == 6);
            Assert.False(store.TryGetValue(out long _));
            Assert.False(reader.TryGetValue(out string _));
            Assert.Equal(typeof(int), reader.ValueType);

            store.Clear();
            Assert.True(store.IsEmpty);
            // After store is cleared, the reader taken from it reports the value set through the
            // new store other.
            var other = new GenericStore();
            other.SetValue(7);
            Assert.True(reader.TryGetValue(out number) && number == 7);

            other.SetValue("text");
            Assert.Equal(typeof(string), other.ValueType);
            Assert.True(other.TryGetValue(out string text) && text == "text");
            Assert.False(other.TryGetValue(out Exception _));
            // Setting a null reference empties the store instead of holding null.
            other.SetValue<string>(null);
            Assert.True(other.IsEmpty);
            Assert.False(other.TryGetValue(out text));

            var structs = new StructStore();
            structs.SetValue(1.5);
            StructStoreReader structReader = structs.Reader;
            structs.SetValue(2.5);
            Assert.True(structReader.TryGetValue(out double real) && real == 2.5);
            Assert.False(structs.TryGetValue(out float _));
            Assert.Equal(typeof(double), structs.ValueType);
            // Setting an int replaces both the double and the stored type, so reading a double
            // then fails.
            structs.SetValue(3);
            Assert.Equal(typeof(int), structs.ValueType);
            Assert.False(structs.TryGetValue(out real));
            structs.Clear();
            Assert.True(structs.IsEmpty && structs.ValueType == null);

            // Return resets Data to 0, and the next Get hands back the same element carrying the
            // new value.
            var element = StructPool.Get((byte)3);
            Assert.Equal(((byte)3, typeof(byte)), (element.Data, element.Type));
            element.Return();
            Assert.Equal(0, element.Data);
            Assert.Same(element, StructPool.Get((byte)4));
            Assert.Equal(4, element.Data);
        }

        [Fact]
        public void TimeOffset_ConvertsAndCompares()
        {
            // Frequency is Stopwatch ticks per second, so that many ticks make one second. The int
            // and double FromMilliseconds overloads agree.
            var second = TimeOffset.FromStopwatchTicks(TimeOffset.Frequency);
            Assert.Equal(1.0, second.Seconds);
            Assert.Equal(1000.0, second.Milliseconds);
            Assert.Equal(second, TimeOffset.FromSeconds(1));
            Assert.Equal(second, TimeOffset.FromMilliseconds(1000));
            Assert.Equal(second, TimeOffset.FromMilliseconds(1000.0));
            Assert.Equal(0.25, TimeOffset.FromMilliseconds(250.0).Seconds, 6);

            var half = TimeOffset.FromSeconds(0.5);
            Assert.Equal(1.5, (second + half).Seconds, 6);
            Assert.Equal(0.5, (second - half).Seconds, 6);
            Assert.True(half < second && second > half && half <= TimeOffset.FromSeconds(0.5) && second >= half);
            Assert.True(half != second && half.Equals((object)TimeOffset.FromSeconds(0.5)));
            Assert.Equal(half.GetHashCode(), TimeOffset.FromSeconds(0.5).GetHashCode());
            Assert.Equal(-1, half.CompareTo(second));
            Assert.Equal("0.5s", half.ToString());

            // start lies ten seconds in the past, so the first Interval(1) succeeds and moves
            // start to about now. The second call then fails, and Elapsed is under a second.
            var start = TimeOffset.Now - TimeOffset.FromSeconds(10);
            Assert.True(start.Interval(1));
            Assert.False(start.Interval(1));
            Assert.True(start.Elapsed < second);
        }

        [Fact]
        public void Scopes_RestoreOnDispose()
        {
            var scoped = new Scoped<int>(1);
            // Each Set returns a handle whose disposal restores the value it replaced, so nested
            // scopes unwind 3, 2, 1.
            using (scoped.Set(2))
            {
                using (scoped.Set(3))
                    Assert.Equal(3, (int)scoped);
                Assert.Equal(2, (int)scoped);
            }
            Assert.Equal(1, scoped.Value);

            int calls = 0;
            // The action runs on the first Dispose only.
            var block = new UsingBlock(() => calls++);
            block.Dispose();
            block.Dispose();
            Assert.Equal(1, calls);
        }

        /// <summary>
        /// UnmanagedCallersOnly lets the test take Triple's address as an unmanaged function
        /// pointer.
        /// </summary>
        [UnmanagedCallersOnly]
        private static int Triple(int x) => x * 3;

        [Fact]
        public unsafe void SmallHelpers()
        {
            // TryInvoke returns the given fallback when the delegate is null and the delegate's
            // result otherwise.
            Assert.Equal(5, ((Func<int>)null).TryInvoke(5));
            Assert.Equal(3, ((Func<int>)(() => 3)).TryInvoke());
            Assert.Equal(-1, ((Func<int, int>)null).TryInvoke(2, -1));
            Assert.Equal(4, ((Func<int, int>)(x => x * 2)).TryInvoke(2));
            Assert.Equal(5, ((Func<int, int, int>)((x, y) => x + y)).TryInvoke(2, 3));

            object text = "s";
            Assert.True(text.TryCast(out string cast) && cast == "s");
            Assert.False(text.TryCast(out Exception _));
            Assert.False(((object)null).TryCast(out string _));

            var error = new Exception("outer", new InvalidOperationException("inner"));
            Assert.Equal(new[] { "outer", "inner" }, error.InnerExceptionsAndSelf().Select(e => e.Message));
            Assert.Empty(((Exception)null).InnerExceptionsAndSelf());

            // A lambda that captures a local is a closure, and one capturing nothing is an
            // anonymous method. A static method group, or one bound to a string, is neither.
            int captured = 1;
            Func<int> closure = () => captured;
            Func<int> lambda = () => 1;
            Assert.True(closure.IsClosure());
            Assert.False(closure.IsAnonymousMethod());
            Assert.False(lambda.IsClosure());
            Assert.True(lambda.IsAnonymousMethod());
            Assert.False(((Func<int, int>)Math.Abs).IsAnonymousMethod());
            Assert.False(((Func<string>)"a".ToUpper).IsAnonymousMethod());

            Comparison<int> descending = (x, y) => y.CompareTo(x);
            // A Comparison converts implicitly into FunctorComparer, which List.Sort accepts; this
            // one sorts in descending order.
            FunctorComparer<int> comparer = descending;
            var numbers = new List<int> { 1, 3, 2 };
            numbers.Sort(comparer);
            Assert.Equal(new[] { 3, 2, 1 }, numbers);

            IntFunc doubler = x => x * 2, negate = x => -x;
            // Pointers from GetFunctionPointerForDelegate stay valid only while their delegate
            // lives, hence the KeepAlive calls at the end.
            IntPtr doublerPointer = Marshal.GetFunctionPointerForDelegate(doubler);
            IntPtr negatePointer = Marshal.GetFunctionPointerForDelegate(negate);
            IntPtr triplePointer = (IntPtr)(delegate* unmanaged<int, int>)&Triple;
            // The static Get wraps a native pointer in an IntFunc and returns the same delegate
            // for the same pointer. The instance cache also caches per pointer and keeps different
            // pointers apart.
            var tripler = NativeDelegateCache<IntFunc>.Get(triplePointer);
            Assert.Equal(12, tripler(4));
            Assert.Same(tripler, NativeDelegateCache<IntFunc>.Get(triplePointer));
            Assert.Equal(8, NativeDelegateCache<IntFunc>.Get(doublerPointer)(4));
            var cache = new NativeDelegateCache<IntFunc>();
            var first = cache.GetDelegate(doublerPointer);
            Assert.Same(first, cache.GetDelegate(doublerPointer));
            var second = cache.GetDelegate(negatePointer);
            Assert.NotSame(first, second);
            Assert.Equal(-4, second(4));
            GC.KeepAlive(doubler);
            GC.KeepAlive(negate);
        }

        [Fact]
        public void NativeDelegateCache_Get_ReadsTheVtableSlot()
        {
            IntFunc doubler = x => x * 2;
            // Builds a fake native object. The instance's first pointer-sized word points at a
            // two-slot vtable whose slot 0 is zero and slot 1 holds the doubler pointer, so
            // Get(instance, 1) must follow the vtable and pick slot 1.
            IntPtr vtable = Marshal.AllocHGlobal(IntPtr.Size * 2);
            IntPtr instance = Marshal.AllocHGlobal(IntPtr.Size);
            try
            {
                Marshal.WriteIntPtr(vtable, 0, IntPtr.Zero);
                Marshal.WriteIntPtr(vtable, IntPtr.Size, Marshal.GetFunctionPointerForDelegate(doubler));
                Marshal.WriteIntPtr(instance, vtable);

                Assert.Equal(42, NativeDelegateCache<IntFunc>.Get(instance, 1)(21));
            }
            finally
            {
                // Frees both blocks even when the assertion fails, and keeps doubler alive until
                // its pointer is no longer used.
                Marshal.FreeHGlobal(instance);
                Marshal.FreeHGlobal(vtable);
                GC.KeepAlive(doubler);
            }
        }
    }
}
