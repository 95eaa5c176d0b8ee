/*
 * Checks the text formatting library: number writing under custom format strings, format section
 * parsing, the growable TextBuilder, placeholder expansion, formattable-value wrappers, formatter
 * type discovery and the NumericValue union. Number tests go through the Format helper. It parses
 * a format string from NumberFormat.Default into a NumberFormatExt and passes it by ref to a
 * NumberWriter.Append overload, which writes into a fresh TextBuilder. Private helper types act as
 * an argument provider, a formattable value and a formatter, so each test can observe exactly what
 * the library passes or discovers.
 */
using System;
using System.Linq;
using System.Text;
using Rock.Text;
using Xunit;

namespace Rock.Tests
{
    public class FormatTests
    {
        /// <summary>
        /// Shared shape of the NumberWriter.Append overloads for long, ulong, bool and double, so
        /// one helper can drive each of them.
        /// </summary>
        private delegate void Writer<T>(TextBuilder output, T value, ref NumberFormatExt format);

        /// <summary>
        /// Parses the format into sections, writes the value with the parsed format and returns the
        /// text; capacity 64 is only a starting size.
        /// </summary>
        private static string Format<T>(Writer<T> writer, string format, T value)
        {
            var numberFormat = NumberFormat.Default;
            FormatParser.ParseFormat(format, ref numberFormat, out var parsed);
            var output = new TextBuilder(64);
            writer(output, value, ref parsed);
            return output.ToString();
        }

        /// <summary>
        /// Echoes each placeholder's name and format inside angle brackets, so a test can see
        /// exactly how AppendFormat split the placeholder.
        /// </summary>
        private struct Provider : IArgumentProvider
        {
            public void WriteArgument(StringSpan argumentName, TextBuilder output, StringSpan format)
                => output.Append("<" + argumentName + "|" + format + ">");
        }

        /// <summary>
        /// Writes whole units, a dot and the remainder with no padding, so 1205 cents prints as
        /// 12.5.
        /// </summary>
        private struct Money : IFormattableValue
        {
            public int Cents;

            public void Write(FormatArgs args, StringBuilder result) => result.Append(Cents / 100).Append('.').Append(Cents % 100);
        }

        /// <summary>
        /// The empty body is enough because the tests only inspect which ITextFormatter&lt;T&gt;
        /// interfaces the class lists: int and string.
        /// </summary>
        private class Formatter : ITextFormatter<int>, ITextFormatter<string>
        {
        }

        [Fact]
        public void NumberWriter_WritesIntegers()
        {
            Writer<long> writeLong = NumberWriter.Append;
            // Zeros pad to four digits; a comma between digit placeholders turns on thousands
            // grouping, while a trailing comma alone gives none.
            Assert.Equal("0042", Format(writeLong, "0000", 42));
            Assert.Equal("1,234,567", Format(writeLong, "0,000", 1234567));
            Assert.Equal("1234567", Format(writeLong, "0,", 1234567));
            Assert.Equal("7.00", Format(writeLong, "0.00", 7));
            // Digits after the last comma group are expected as decimals: 1234567 under 0,000,##
            // comes out as 12,345.67.
            Assert.Equal("12,345.67", Format(writeLong, "0,000,##", 1234567));
            Assert.Equal("-5", Format(writeLong, "0", -5));
            // Semicolons split sections: the second is used for negatives without adding a minus
            // sign, and the third is used for zero.
            Assert.Equal("(5)", Format(writeLong, "0;(0)", -5));
            Assert.Equal("zero", Format(writeLong, "0;-0;zero", 0));
            // A backslash makes the next format character print literally.
            Assert.Equal("#7 0k", Format(writeLong, @"\#0 \0k", 7));
            // long.MinValue has no positive counterpart in long, yet the test expects its full
            // magnitude with grouping.
            Assert.Equal("-9,223,372,036,854,775,808", Format(writeLong, "0", long.MinValue));
            Assert.Equal("1.3 T", Format(writeLong, "0,000,############.# T", 1260000000000));

            Writer<ulong> writeULong = NumberWriter.Append;
            // A trailing X writes hexadecimal, here padded to four digits.
            Assert.Equal("00FF", Format(writeULong, "0000X", 255UL));
            Assert.Equal("18446744073709551615", Format(writeULong, "0,", ulong.MaxValue));

            Writer<bool> writeBool = NumberWriter.Append;
            // Booleans print as true or false unless sections are given, and false then takes the
            // second section.
            Assert.Equal("true", Format(writeBool, "0", true));
            Assert.Equal("false", Format(writeBool, "0", false));
            Assert.Equal("no", Format(writeBool, "yes;no", false));
        }

        [Fact]
        public void NumberWriter_WritesDoubles()
        {
            Writer<double> writeDouble = NumberWriter.Append;
            // 0.00## keeps at least two and at most four decimals, so 3.14159 rounds to 3.1416 and
            // 2.5 pads to 2.50.
            Assert.Equal("3.1416", Format(writeDouble, "0.00##", 3.14159));
            Assert.Equal("2.50", Format(writeDouble, "0.00##", 2.5));
            // Even without a comma, the test expects 1234.5 to be grouped as 1,234.5.
            Assert.Equal("1,234.5", Format(writeDouble, "0.#", 1234.5));
            Assert.Equal("-0.5", Format(writeDouble, "0.#", -0.5));
            Assert.Equal("[0.5]", Format(writeDouble, "0.#;[0.#]", -0.5));
            Assert.Equal("1,234.56", Format(writeDouble, "0,000,##.##", 123456.0));
            Assert.Equal("FF", Format(writeDouble, "0,X", 255.0));
            // 0.01 shows as 0 at one decimal, and the test expects the zero section for it.
            Assert.Equal("zero", Format(writeDouble, "0.#;-0.#;zero", 0.01));
            Assert.Equal("NaN", Format(writeDouble, "0", double.NaN));
            Assert.Equal("Infinity", Format(writeDouble, "0", double.PositiveInfinity));
            Assert.Equal("-Infinity", Format(writeDouble, "0", double.NegativeInfinity));
            // The six sections are positive, negative, zero, positive infinity, negative infinity
            // and NaN, and NaN takes the last.
            Assert.Equal("none", Format(writeDouble, "0;-0;0;inf;-inf;none", double.NaN));
        }

        [Fact]
        public void FormatParser_SplitsAndParsesSections()
        {
            // The escaped semicolon does not split, so the positive section a\;b spans 0 to 4 and
            // the negative c starts at 5; absent sections are invalid.
            FormatParser.GetSections(@"a\;b;c", out var positive, out var negative, out var zero, out _, out _, out var nan);
            Assert.Equal((0, 4), (positive.StartIndex, positive.Length));
            Assert.Equal((5, 1), (negative.StartIndex, negative.Length));
            Assert.False(zero.IsValid);
            Assert.False(nan.IsValid);

            var numberFormat = NumberFormat.Default;
            // Text before the digit placeholders becomes the prefix and text after them the
            // suffix; 0.0# needs at least one decimal and allows two.
            Assert.True(FormatParser.ParseSection("ab0.0#cd", ref numberFormat, out var prefix, out var suffix));
            Assert.Equal(("ab", "cd"), (prefix.ToString(), suffix.ToString()));
            Assert.Equal((1, 2), (numberFormat.MinDecimalDigits, numberFormat.MaxDecimalDigits));
            // A section with no digit placeholder returns false and keeps all of its text as the
            // prefix.
            Assert.False(FormatParser.ParseSection("text", ref numberFormat, out prefix, out suffix));
            Assert.Equal("text", prefix.ToString());

            Assert.True(FormatParser.TryParseUInt(new StringSpan("x123y", 1, 4), out var number));
            Assert.Equal(123, number);
            // A failed parse still sets the output to 0.
            Assert.False(FormatParser.TryParseUInt("y", out number));
            Assert.Equal(0, number);
        }

        [Fact]
        public void TextBuilder_ClearIndexerAndBadRanges()
        {
            var builder = new TextBuilder(8);
            builder.Append("abc");
            builder[1] = 'X';
            Assert.Equal("aXc", builder.ToString());
            // The indexer is bounded by Length, not Capacity, so index 3 of abc throws even with
            // room for 8.
            Assert.Throws<ArgumentOutOfRangeException>(() => builder[3] = 'd');
            // Appends take a start and a count, and a range running past the source or starting
            // below 0 throws InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => builder.Append("abc", 2, 2));
            Assert.Throws<InvalidOperationException>(() => builder.Append(new[] { 'a' }, -1, 1));
            Assert.Throws<InvalidOperationException>(() => builder.AppendStringBuilder(new StringBuilder("a"), 0, 2));

            // Clear empties the text but keeps the allocated capacity.
            builder.Clear();
            Assert.Equal("", builder.ToString());
            Assert.Equal(8, builder.Capacity);
        }

        [Fact]
        public void AppendFormat_WritesPlaceholdersThroughTheProvider()
        {
            var builder = new TextBuilder(64);

            // Names and formats are split at the colon, {x} passes an empty format, and {{ writes
            // one literal brace.
            builder.AppendFormat("a{x}b{y:F2}c{{d", new Provider());

            Assert.Equal("a<x|>b<y|F2>c{d", builder.ToString());
        }

        [Fact]
        public void FormattableValues_WriteThroughWrappers()
        {
            var money = new Money { Cents = 1205 };
            var result = new StringBuilder();
            // Writing the same value directly, through AsSubformat and through a Subformat<Money>
            // wrapper gives 12.5 three times.
            result.ConcatValue(money);
            result.ConcatValue(money.AsSubformat());
            new Subformat<Money>(money).Write(default, result);
            Assert.Equal("12.512.512.5", result.ToString());

            var span = new SubformatStringSpan("hello", 1, 3);
            result.Clear();
            // GetWriter returns a delegate taking the value by in reference; the span writes ell,
            // and money is passed where a Subformat<Money> is expected.
            Subformat.GetWriter<SubformatStringSpan>()(in span, default, result);
            Subformat.GetWriter<Subformat<Money>>()(money, default, result);
            Assert.Equal("ell12.5", result.ToString());

            // Each wrapper reports TypeCode.Object and rejects conversions with
            // NotSupportedException rather than InvalidCastException.
            foreach (IConvertible value in new IConvertible[] { span, money.AsSubformat(), new SubformatStringBuilder(result) })
            {
                Assert.Equal(TypeCode.Object, value.GetTypeCode());
                Assert.Throws<NotSupportedException>(() => value.ToInt32(null));
                Assert.Throws<NotSupportedException>(() => value.ToType(typeof(int), null));
            }
        }

        [Fact]
        public void TextFormatterExtensions_FindFormattedTypes()
        {
            var formatter = new Formatter();

            // Sorting by name makes the check independent of the order in which the interfaces are
            // found.
            Assert.Equal(new[] { typeof(int), typeof(string) }, formatter.GetFormattedTypes().AsSpan().ToArray().OrderBy(t => t.Name));
            Assert.True(formatter.CanFormat(typeof(int)));
            Assert.False(formatter.CanFormat(typeof(long)));
            Assert.Equal(typeof(string), formatter.GetFormattedType(typeof(string)));
            // A type the class does not format gives null here, and CanFormat returns false for
            // it.
            Assert.Null(formatter.GetFormattedType(typeof(double)));
            Assert.True(formatter.TryGetFormattedType(typeof(int), out var type));
            Assert.Equal(typeof(int), type);
        }

        [Fact]
        public void NumericValue_ConvertsAndCompares()
        {
            // Implicit conversions keep the source type, and a bool is stored as Boolean with an
            // integer value of 1.
            NumericValue fromByte = (byte)5;
            Assert.Equal((typeof(byte), TypeCode.Byte), (fromByte.Type, fromByte.GetTypeCode()));
            NumericValue fromFloat = 1.5f;
            Assert.Equal((typeof(float), TypeCode.Single, 1.5f), (fromFloat.Type, fromFloat.GetTypeCode(), fromFloat.AsFloat));
            NumericValue fromBool = true;
            Assert.Equal((TypeCode.Boolean, 1L), (fromBool.GetTypeCode(), fromBool.AsInt64));

            // ulong.MaxValue keeps its unsigned reading, so it is not negative and differs from -1
            // even though the bits match.
            NumericValue big = ulong.MaxValue;
            Assert.Equal(ulong.MaxValue, big.AsUInt64);
            Assert.Equal(18446744073709551615d, big.AsDouble);
            Assert.False(big.IsNegative);
            Assert.False(big.Equals((NumericValue)(-1L)));
            // Equality and hashing compare values across types: 5 equals 5UL and 1 equals 1.0,
            // each pair with matching hash codes.
            Assert.True(((NumericValue)5).Equals((NumericValue)5UL));
            Assert.Equal(((NumericValue)5).GetHashCode(), ((NumericValue)5UL).GetHashCode());
            Assert.Equal(new[] { "42", "2.5", "18446744073709551615", "True", "0" },
                new[] { (NumericValue)42, 2.5f, big, fromBool, default }.Select(v => Convert.ToString(v)));

            NumericValue one = 1, oneDouble = 1.0;
            Assert.True(one.Equals(oneDouble));
            Assert.Equal(one.GetHashCode(), oneDouble.GetHashCode());
            // NaN is not equal to itself and is not zero, following floating point rules.
            NumericValue nan = double.NaN;
            Assert.False(nan.Equals(nan));
            Assert.False(nan.IsZero);
            Assert.True(((NumericValue)0.0).IsZero);

            NumericValue negative = -3;
            Assert.True(negative.IsNegative);
            // AbsoluteValue keeps the original type, so -3 as int becomes 3 as int and -2f becomes
            // 2f.
            Assert.Equal((typeof(int), 3L), (negative.AbsoluteValue.Type, negative.AbsoluteValue.AsInt64));
            Assert.Equal((typeof(float), 2f), (((NumericValue)(-2f)).AbsoluteValue.Type, ((NumericValue)(-2f)).AbsoluteValue.AsFloat));

            IConvertible convertible = negative;
            // ToType converts to the requested type, here boxing -3 as a short.
            Assert.Equal((short)-3, convertible.ToType(typeof(short), null));
            Assert.Equal(0.1, ((IConvertible)(NumericValue)0.1).ToType(typeof(double), null));
            // The expected decimals are exact: large integers keep every digit and the double 0.1
            // becomes 0.1m.
            Assert.Equal(new[] { 1234567890123456m, 18446744073709551615m, 2.5m, 0.1m },
                new[] { (NumericValue)1234567890123456L, big, 2.5f, 0.1 }.Select(v => Convert.ToDecimal(v)));
            // Conversions with no numeric meaning throw InvalidCastException.
            Assert.Throws<InvalidCastException>(() => convertible.ToDateTime(null));
            Assert.Throws<InvalidCastException>(() => convertible.ToType(typeof(DateTime), null));
            // The default value is null and reports TypeCode.Empty, and the earlier ToString check
            // shows it prints as 0.
            Assert.True(default(NumericValue).IsNull);
            Assert.Equal(TypeCode.Empty, default(NumericValue).GetTypeCode());

            // A handler converts NumericValue to and from one type; Unbox needs an object boxed as
            // exactly that type, so a boxed int fails, and decimal has no handler.
            var handler = NumericValueHandler.GetHandler<short>();
            Assert.Equal((short)-3, handler.FromNumeric(negative));
            Assert.Equal((short)-3, handler.Box(negative));
            Assert.Equal(typeof(short), handler.Unbox((short)7).Type);
            Assert.Throws<InvalidCastException>(() => handler.Unbox(7));
            Assert.Null(NumericValueHandler.GetHandler<decimal>());
        }

        [Fact]
        public void Subformat_GetWriter_WritesAStringBuilder()
        {
            var subformat = new SubformatStringBuilder(new StringBuilder("abc"));
            var result = new StringBuilder("x");

            // The builder's whole contents are appended after the text that result already holds.
            Subformat.GetWriter<SubformatStringBuilder>()(in subformat, default, result);

            Assert.Equal("xabc", result.ToString());
        }

        [Fact]
        public void TextBuilder_AppendsAndGrows()
        {
            // Starting at capacity 4, the eight appended characters force the builder to grow.
            var builder = new TextBuilder(4);

            builder.Append("ab");
            builder.Append('c');
            // Char array and StringBuilder appends take a start index and a count, giving yz and
            // 234.
            builder.Append(new[] { 'x', 'y', 'z' }, 1, 2);
            builder.AppendStringBuilder(new StringBuilder("12345"), 1, 3);

            Assert.Equal("abcyz234", builder.ToString());
            Assert.Equal(8, builder.Length);
            Assert.True(builder.Capacity >= 8);
        }
    }
}
