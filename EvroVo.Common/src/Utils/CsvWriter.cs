using System.IO;

namespace EvroVo.Common.Utils
{
    /// <summary>
    /// Writes CSV records field by field. A field holding the delimiter, a quote or a line break
    /// is quoted, its quotes doubled. Each field goes to the writer at once; NextRecord ends the line.
    /// </summary>
    public class CsvWriter
    {
        private readonly TextWriter writer;
        private readonly string delimiter;
        private bool recordStarted;

        public CsvWriter(TextWriter writer)
            : this(writer, ",")
        {
        }

        public CsvWriter(TextWriter writer, string delimiter)
        {
            this.writer = writer;
            this.delimiter = delimiter;
        }

        public void WriteField(string field)
        {
            if (recordStarted)
            {
                writer.Write(delimiter);
            }
            recordStarted = true;
            field = field ?? string.Empty;
            if (field.Contains(delimiter) || field.IndexOfAny(new[] { '"', '\r', '\n' }) >= 0)
            {
                field = "\"" + field.Replace("\"", "\"\"") + "\"";
            }
            writer.Write(field);
        }

        public void NextRecord()
        {
            writer.WriteLine();
            recordStarted = false;
        }
    }
}
