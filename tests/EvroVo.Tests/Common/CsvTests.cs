/*
 * Writes two records through CsvWriter into a string and reads them back with CsvReader, checking
 * that every field, each record's field count and the end of input come back as written. The
 * fields include embedded commas, doubled quotes, CRLF and LF line breaks and an empty value.
 */
using System.IO;
using EvroVo.Common.Utils;
using Xunit;

namespace EvroVo.Tests.Common
{
    public class CsvTests
    {
        [Fact]
        public void FieldsWithQuotesCommasAndLineBreaksReadBackAsWritten()
        {
            var records = new[]
            {
                new[] { "plain", "a,b", "say \"hi\"" },
                new[] { "two\r\nlines", "", "end\n" }
            };
            var text = new StringWriter();
            var writer = new CsvWriter(text, ",");
            foreach (var record in records)
            {
                foreach (var field in record)
                {
                    writer.WriteField(field);
                }
                writer.NextRecord();
            }

            var reader = new CsvReader(new StringReader(text.ToString()), ",");
            foreach (var record in records)
            {
                Assert.True(reader.Read());
                // FieldsCount must match, so a line break inside a quoted field must not split the
                // record in two.
                Assert.Equal(record.Length, reader.FieldsCount);
                for (var i = 0; i < record.Length; i++)
                {
                    Assert.Equal(record[i], reader[i]);
                }
            }
            Assert.False(reader.Read());
        }
    }
}
