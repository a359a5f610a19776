/*
 * Covers the CSV and TAB line codecs, ImportData reading from an in-memory UTF-8 stream, and
 * LineImportFormatter. The formatter tests feed one CSV line with no header and check how each
 * kind of value is parsed and written onto Item, including dotted property paths. Bad input is
 * expected to raise HuxleyApplicationException, with a different code for codec faults and for
 * value or property faults.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Huxley.Services.ImportExport;
using Huxley.Services.ImportExport.Import;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport;
using Xunit;

namespace Huxley.Services.ImportExport.Tests
{
    /// <summary>
    /// Line codecs, the import file reader and the formatter.
    /// </summary>
    public class ReadingTests
    {
        private static ImportData Open(string text, IDataFormatProvider provider, bool hasHeader)
        {
            return new ImportData(new MemoryStream(Encoding.UTF8.GetBytes(text)), provider, hasHeader);
        }

        [Fact]
        public void CsvQuotesOnlyAValueHoldingAComma()
        {
            var csv = new CSVFormatProvider();

            // A quoted field may hold a comma. A trailing comma yields a final empty field.
            Assert.Equal(new[] { "a", "b,c", "" }, csv.DecodeLine("a,\"b,c\","));
            // Only "b,c" is quoted on output, and every encoded line ends with CRLF, even an empty
            // one.
            Assert.Equal("a,\"b,c\",\r\n", csv.EncodeLine(new List<string> { "a", "b,c", "" }));
        }

        [Fact]
        public void CsvGivesNoFieldsForNoInputAndTheGenericFaultForBadInput()
        {
            var csv = new CSVFormatProvider();

            Assert.Empty(csv.DecodeLine(null));
            Assert.Empty(csv.DecodeLine(""));
            Assert.Equal("\r\n", csv.EncodeLine(new List<string>()));
            // Both a null value and an unclosed quote fail with GenericFaultMessage, not with a
            // framework exception.
            var badValue = Assert.Throws<HuxleyApplicationException>(() => csv.EncodeLine(new List<string> { "a", null }));
            var openQuote = Assert.Throws<HuxleyApplicationException>(() => csv.DecodeLine("\"a,b"));
            Assert.Equal(ExceptionCodes.GenericFaultMessage, badValue.Code);
            Assert.Equal(ExceptionCodes.GenericFaultMessage, openQuote.Code);
        }

        [Fact]
        public void TabSplitsOnEveryTabAndIsPickedByType()
        {
            var providers = new IDataFormatProvider[] { new CSVFormatProvider(), new TABFormatProvider() };
            // The provider is chosen by its Type string, in the same way Program picks it from its
            // first argument.
            var tab = providers.Single(p => p.Type == "TAB");

            // Tab is the only separator here, so the comma stays inside the field and the trailing
            // tab yields an empty field.
            Assert.Equal(new[] { "a", "b,c", "" }, tab.DecodeLine("a\tb,c\t"));
            Assert.Equal("a\tb,c\r\n", tab.EncodeLine(new List<string> { "a", "b,c" }));
            Assert.Empty(tab.DecodeLine(""));
        }

        [Fact]
        public void HuxleyFileHasItsFlagLineConsumedBeforeTheHeader()
        {
            // With the first line recognised as a flag, GetHeader returns the second line. The
            // blank line is still a record, with no fields, and the final line needs no line
            // ending.
            using (var data = Open("{} v1\r\nName,Price\r\nWidget,1.5\r\n\r\nLast,2", new CSVFormatProvider(), true))
            {
                Assert.True(data.IsHuxleyFormat);
                Assert.Equal(new[] { "Name", "Price" }, data.GetHeader().Fields);
                var first = data.GetNextRecord();
                Assert.Equal(new[] { "Widget", "1.5" }, first.Fields);
                Assert.Equal("Widget,1.5", first.Line);
                Assert.Empty(data.GetNextRecord().Fields);
                Assert.Equal("Last,2", data.GetNextRecord().Line);
                Assert.True(data.EndOfData);
                // Once EndOfData is true, a further read returns null instead of throwing.
                Assert.Null(data.GetNextRecord());
            }
        }

        [Fact]
        public void PlainFileIsReadFromItsFirstLine()
        {
            // Lines may end with LF alone. Without a header, the first line is read as an ordinary
            // record.
            using (var withHeader = Open("Name\nA", new CSVFormatProvider(), true))
            using (var withoutHeader = Open("Name\nA", new TABFormatProvider(), false))
            {
                Assert.False(withHeader.IsHuxleyFormat);
                Assert.Equal("Name", withHeader.GetHeader().Line);
                Assert.Equal("A", withHeader.GetNextRecord().Line);
                Assert.Equal("Name", withoutHeader.GetNextRecord().Line);
            }
        }

        [Fact]
        public void ClosedImportDataThrows()
        {
            var data = Open("a\nb", new CSVFormatProvider(), false);
            // After Close, both reading and the EndOfData check throw ObjectDisposedException.
            data.Close();

            Assert.Throws<ObjectDisposedException>(() => data.GetNextRecord());
            Assert.Throws<ObjectDisposedException>(() => data.EndOfData);
        }

        [Fact]
        public void FormatterMapsEachColumnOntoItsProperty()
        {
            // Child and Lines are created up front because dotted paths are written into existing
            // objects; "Lines.Price" reaches the first list item.
            var item = new Item { Child = new Item(), Lines = new List<Item> { new Item() } };
            var formatter = new LineImportFormatter<Item>();
            var mappings = ImportServiceTests.Map("Name", "Inactive", "Account", "Price", "Weight", "Date", "Day", "Child.Name", "Lines.Price");

            // "N" parses as false and the quoted "1,234.50" as 1234.50, so thousands separators
            // are accepted.
            using (var data = Open("Widget,N,12,\"1,234.50\",0.5,2026-01-31,Friday,Nut,3", new CSVFormatProvider(), false))
            {
                formatter.SetEntity(item, formatter.GetNextRecord(data), mappings);
            }

            Assert.Equal("Widget", item.Name);
            Assert.False(item.Inactive);
            Assert.Equal(12, item.Account);
            Assert.Equal(1234.50m, item.Price);
            Assert.Equal(0.5, item.Weight);
            Assert.Equal(new DateTime(2026, 1, 31), item.Date);
            Assert.Equal(DayOfWeek.Friday, item.Day);
            Assert.Equal("Nut", item.Child.Name);
            Assert.Equal(3m, item.Lines[0].Price);
        }

        [Fact]
        public void FormatterKeepsValueForEmptyColumnAndWarnsOnBadValueOrProperty()
        {
            var formatter = new LineImportFormatter<Item>();
            // Lines is empty, so the later "Lines.Price" mapping has no item to write into.
            var item = new Item { Name = "Kept", Lines = new List<Item>() };
            Func<string, string, Item> set = (property, value) => formatter.SetEntity(item, new[] { new Record(new[] { value }) },
                new[] { new PropertyMapping { Property = property, ColumnNumber = 0 } });

            set("Name", "");
            set("Inactive", "x");

            Assert.Equal("Kept", item.Name);
            Assert.True(item.Inactive);
            // An unparsable number, an unknown property, a null Child and an empty Lines list all
            // throw with the Warning code.
            foreach (var bad in new[] { new[] { "Account", "twelve" }, new[] { "Colour", "red" },
                new[] { "Child.Name", "Nut" }, new[] { "Lines.Price", "3" } })
            {
                var e = Assert.Throws<HuxleyApplicationException>(() => set(bad[0], bad[1]));
                Assert.Equal(ExceptionCodes.Warning, e.Code);
            }
        }

        [Fact]
        public void ParseEnumTakesADefinedNumberOrAnExactNameElseTheDefault()
        {
            // A number counts only if the enum defines it, so "9" falls back to the default. A
            // name must match exactly after trimming, so "friday" also gives the default.
            Assert.Equal(DayOfWeek.Wednesday, DayFormatter.Parse("3"));
            Assert.Equal(DayOfWeek.Friday, DayFormatter.Parse(" Friday "));
            Assert.Equal(DayOfWeek.Sunday, DayFormatter.Parse("friday"));
            Assert.Equal(DayOfWeek.Sunday, DayFormatter.Parse("9"));
        }

        /// <summary>
        /// The subclass exists only to reach ParseEnum, which only derived types can call.
        /// </summary>
        private class DayFormatter : LineImportFormatter<Item>
        {
            public static DayOfWeek Parse(string value)
            {
                return ParseEnum(value, DayOfWeek.Sunday);
            }
        }
    }
}
