/*
 * Exercises the Rock.Text helpers through independent xUnit facts that share no state: span types
 * and their equality and hashing, an unsafe ordinal comparison, number parsing from spans, string,
 * split and char extensions, and enum name caching. Each fact builds its inputs inline and checks
 * exact results, so these expected values are behaviour that library changes must keep.
 */
using System;
using System.Collections.Generic;
using Rock.Text;
using Xunit;

namespace Rock.Tests
{
    public class TextTests
    {
        /// <summary>
        /// Private enum gives GetName a type used only by this test.
        /// </summary>
        private enum Color { Red, Green }

        [Fact]
        public void CharSpanAndStringSpan_CompareTheirSliceOnly()
        {
            // The span covers indices 1 to 11, dropping both 'x' characters, so the equality,
            // hashing and Substring checks that follow see only "hello world".
            var chars = new CharSpan("xhello worldx".ToCharArray(), 1, 11);
            Assert.Equal("hello world", chars.ToString());
            Assert.Equal("world", chars.Substring(6, 5).ToString());
            Assert.True(chars.Substring(0, 5) == "hello");
            Assert.True("hello" != chars);
            // An empty span does not equal a null string but does equal "", so null and empty stay
            // distinct.
            Assert.False(CharSpan.Empty == (string)null);
            Assert.True(CharSpan.Empty == "");
            // Converting a char[] gives a span over the whole array; equal text in different
            // arrays must compare equal and hash alike.
            CharSpan other = "hello world".ToCharArray();
            Assert.True(chars == other);
            Assert.Equal(chars.GetHashCode(), other.GetHashCode());
            // Substring(0, 10) drops the final 'd', so the lengths differ and Equals is false.
            Assert.False(chars.Equals(chars.Substring(0, 10)));

            // Start 1 and length 5 over "[hello, world]" select "hello"; IndexOf is relative to
            // the slice, and ',' and '[' lie outside it, so they are not found.
            var text = new StringSpan("[hello, world]", 1, 5);
            Assert.Equal("hello", text.ToString());
            Assert.True(text == "hello");
            Assert.False(text == (string)null);
            Assert.False(StringSpan.Empty == (string)null);
            Assert.True(text == new StringSpan("hello"));
            Assert.Equal(new StringSpan("hello").GetHashCode(), text.GetHashCode());
            // A CharSpan and a StringSpan holding the same text must produce the same hash.
            Assert.Equal(chars.Substring(0, 5).GetHashCode(), text.GetHashCode());
            Assert.Equal(1, text.IndexOf('e'));
            Assert.Equal(-1, text.IndexOf(','));
            Assert.Equal(-1, text.IndexOf('['));
            Assert.Equal("llo", text.Substring(2).ToString());
            // Substring clamps to the slice: start 3 with length 10 on five characters gives "lo",
            // start 9 gives empty, and start 5 with length 3 gives "".
            Assert.Equal("lo", text.Substring(3, 10).ToString());
            Assert.True(text.Substring(9).IsEmpty);
            Assert.Equal("", text.Substring(5, 3).ToString());

            var upper = new StringSpan("HELLO");
            // The ordinal comparer treats case as significant in both Equals and GetHashCode,
            // while the ignore-case comparer must hash "hello" and "HELLO" alike, as hash-based
            // collections require of equal keys.
            Assert.False(StringSpanComparer.Ordinal.Equals(text, upper));
            Assert.NotEqual(StringSpanComparer.Ordinal.GetHashCode(text), StringSpanComparer.Ordinal.GetHashCode(upper));
            Assert.True(StringSpanComparer.OrdinalIgnoreCase.Equals(text, upper));
            Assert.Equal(StringSpanComparer.OrdinalIgnoreCase.GetHashCode(text), StringSpanComparer.OrdinalIgnoreCase.GetHashCode(upper));
        }

        [Fact]
        public unsafe void TextHelper_EqualsOrdinal_ComparesPastTheWordLoop()
        {
            // The two strings differ only in their twelfth character, so length 12 must find the
            // difference and length 11 must stop just before it.
            fixed (char* a = "abcdefghijkl", b = "abcdefghijkX", c = "abcdefghijkl")
            {
                Assert.False(TextHelper.EqualsOrdinal(a, b, 12));
                Assert.True(TextHelper.EqualsOrdinal(a, b, 11));
                Assert.True(TextHelper.EqualsOrdinal(a, c, 12));
            }
        }

        [Fact]
        public void TextExtensions_ParseNumbers()
        {
            Assert.True(new StringSpan("-123").TryParseInt32(out var i) && i == -123);
            // Exactly long.MinValue and long.MaxValue parse, one past either bound fails, and a
            // 20-digit value is rejected rather than wrapping.
            Assert.True(new StringSpan("-9223372036854775808").TryParseInt64(out var l) && l == long.MinValue);
            Assert.True(new StringSpan("9223372036854775807").TryParseInt64(out l) && l == long.MaxValue);
            Assert.False(new StringSpan("9223372036854775808").TryParseInt64(out _));
            Assert.False(new StringSpan("-9223372036854775809").TryParseInt64(out _));
            Assert.False(new StringSpan("99999999999999999999").TryParseInt64(out _));
            // Trailing letters, values beyond int range, empty input and a lone sign all return
            // false.
            Assert.False(new StringSpan("12a").TryParseInt32(out _));
            Assert.False(new StringSpan("3000000000").TryParseInt32(out _));
            Assert.False(StringSpan.Empty.TryParseInt32(out _));
            Assert.False(new StringSpan("-").TryParseInt64(out _));
            Assert.True(new CharSpan("42".ToCharArray()).TryParseInt64(out l) && l == 42);

            Assert.True(new StringSpan("-12.25").TryParseDouble(out var d) && d == -12.25);
            // A comma is accepted as the decimal separator, and ".5" is valid with no digits
            // before the point.
            Assert.True(new CharSpan("3,5".ToCharArray()).TryParseDouble(out d) && d == 3.5);
            Assert.True(new StringSpan("7").TryParseFloat(out var f) && f == 7f);
            Assert.True(new StringSpan(".5").TryParseFloat(out f) && f == 0.5f);
            Assert.False(new StringSpan("1.2x").TryParseDouble(out _));
            Assert.False(new StringSpan("1x").TryParseDouble(out _));
            Assert.False(new StringSpan("-").TryParseDouble(out _));
            Assert.False(StringSpan.Empty.TryParseFloat(out _));
        }

        [Fact]
        public void StringExtensions_InspectAndTransform()
        {
            Assert.True(((string)null).IsNullOrWhiteSpace());
            Assert.True(" \t".IsNullOrWhiteSpace());
            Assert.False(" a".IsNullOrWhiteSpace());
            // An empty string counts as zero lines, while "a\nb\n" counts three, so a trailing
            // newline adds an empty final line.
            Assert.Equal(0, "".GetLineCount());
            Assert.Equal(3, "a\nb\n".GetLineCount());
            // The default target is "\r\n", and an existing "\r\n" is not doubled.
            Assert.Equal("a\r\nb\r\nc", "a\nb\r\nc".NormalizeNewLine());
            Assert.Equal("a\nb", "a\r\nb".NormalizeNewLine("\n"));

            // Parsing starts at the given index, accepts a leading sign and stops at the first
            // non-digit, so "x-12ab" from index 1 gives -12; a start past the end gives 0.
            Assert.Equal(-12, "x-12ab".FastParseInt(1));
            Assert.Equal(7, "+7".FastParseInt(0));
            Assert.Equal(0, "5".FastParseInt(3));

            // Called statically to reach the overload that takes a StringComparison.
            Assert.True(StringExtensions.Contains("Hello", "LL", StringComparison.OrdinalIgnoreCase));
            Assert.False(StringExtensions.Contains("Hello", "LL", StringComparison.Ordinal));
            Assert.Equal("a", "a.b.c".GetFirstPart('.'));
            Assert.Equal("abc", "abc".GetFirstPart('.'));
            Assert.Equal("Name", "m_Name".RemovePrefix("M_", StringComparison.OrdinalIgnoreCase));
            Assert.Equal("m_Name", "m_Name".RemovePrefix("x"));

            var original = "hello wORLD";
            // Only the first letter of each word is raised and the other letters keep their case;
            // the original string is left unchanged.
            Assert.Equal("Hello WORLD", original.ToTitleCase());
            Assert.Equal("hello wORLD", original);

            // kitten to sitting needs k→s, e→i and an inserted g, giving 3; null counts as empty,
            // so a distance to empty equals the other string's length.
            Assert.Equal(3, "kitten".ComputeLevenshteinDistance("sitting"));
            Assert.Equal(0, "".ComputeLevenshteinDistance(null));
            Assert.Equal(3, "".ComputeLevenshteinDistance("abc"));
            Assert.Equal(2, "ab".ComputeLevenshteinDistance(""));
        }

        [Fact]
        public void Splitting_SkipsEmptyTokens()
        {
            var tokens = new List<string>();
            // Leading, trailing and doubled separators yield no empty tokens.
            foreach (var token in StringSplitExtension.Split(",,a,,b,", ","))
                tokens.Add(token.ToString());
            Assert.Equal(new[] { "a", "b" }, tokens);

            ReadOnlySpan<char> first = default, second = default, third = default;
            // Returns false when there are fewer non-empty parts than outputs, as with "x y" into
            // three spans; each character of the separator string acts as a separator.
            Assert.True("x y".AsSpan().Split(" ", ref first, ref second));
            Assert.Equal("x|y", first.ToString() + "|" + second.ToString());
            Assert.False("x y".AsSpan().Split(" ", ref first, ref second, ref third));
            Assert.True(" 1;2 3".AsSpan().Split(" ;", ref first, ref second, ref third));
            Assert.Equal("3", third.ToString());
            Assert.False("  ".AsSpan().Split(" ", ref first, ref second));

            // Both ',' and ';' split, and the empty part between ";;" is dropped, so "a,b;;c" has
            // three parts; an out-of-range index returns the supplied default.
            var cache = new SplitCache(',', ';');
            var parts = cache.GetParts("a,b;;c");
            Assert.Equal(3, parts.Count);
            Assert.Equal("c", parts[2]);
            Assert.Equal("b", cache.GetPart("a,b;;c", 1));
            Assert.Equal("none", cache.GetPart("a,b;;c", 3, "none"));
            Assert.Equal("x", cache.GetPart("x", 0));
        }

        [Fact]
        public void CharExtensions_ClassifyAndConvertHex()
        {
            Assert.True('\t'.IsWhiteSpaceASCII());
            Assert.True(CharExtensions.NoBreakSpace.IsWhiteSpaceASCII());
            Assert.False('a'.IsWhiteSpaceASCII());

            // Output is lowercase with the high nibble first: 0xAF gives 'a','f' and 7 gives
            // '0','7'.
            CharExtensions.ByteToHex(0xAF, out var hi, out var lo);
            Assert.Equal(('a', 'f'), (hi, lo));
            CharExtensions.ByteToHex(7, out hi, out lo);
            Assert.Equal(('0', '7'), (hi, lo));

            Assert.True('F'.IsHexDigit());
            Assert.False('g'.IsHexDigit());
            // A non-hex character such as 'z' returns 0, the same as '0'; TryParseHexDigit reports
            // the failure instead.
            Assert.Equal(new[] { 9, 10, 15, 0 }, new[] { '9'.HexToNumber(), 'a'.HexToNumber(), 'F'.HexToNumber(), 'z'.HexToNumber() });
            Assert.True('c'.TryParseHexDigit(out var value) && value == 12);
            Assert.True('C'.TryParseHexDigit(out value) && value == 12);
            Assert.False('x'.TryParseHexDigit(out value));
        }

        [Fact]
        public void EnumNameExtensions_CachesTheName()
        {
            var name = Color.Green.GetName();

            Assert.Equal("Green", name);
            // Assert.Same requires the identical string instance on the second call, not just
            // equal text.
            Assert.Same(name, Color.Green.GetName());
            Assert.Equal("Red", Color.Red.GetName());
        }
    }
}
