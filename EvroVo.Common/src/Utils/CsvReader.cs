/*
 * Splits text from a TextReader into records of string fields, one record per Read call; after a
 * true return, FieldsCount and the indexer give that record's fields. A quote switches into a
 * quoted state where delimiters and line breaks are kept as text. The end of the last quoted part
 * is remembered, so a delimiter is never matched across it. Outside quotes, a line break or the
 * end of the text ends the record.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace EvroVo.Common.Utils
{
    /// <summary>
    /// Reads CSV records one at a time. A quoted field may hold the delimiter, line breaks and
    /// doubled quotes (read as one quote).
    /// </summary>
    public class CsvReader : ICsvReader
    {
        private readonly TextReader reader;
        private readonly string delimiter;
        /// <summary>
        /// Reused for every record: Read clears it first, so values must be read out before the
        /// next call.
        /// </summary>
        private readonly List<string> fields = new List<string>();

        public CsvReader(TextReader reader, string delimiter)
        {
            this.reader = reader;
            this.delimiter = delimiter;
        }

        public string this[int index]
        {
            get { return fields[index]; }
        }

        public int FieldsCount
        {
            get { return fields.Count; }
        }

        /// <summary>
        /// Reads the next record; false at the end of the text.
        /// </summary>
        public bool Read()
        {
            fields.Clear();
            // At the end of the text no record is made, so a trailing line break adds no empty
            // record.
            if (reader.Peek() < 0)
            {
                return false;
            }
            var field = new StringBuilder();
            var quoted = false;
            // Characters read inside quotes never end the field.
            var quotedLength = 0;
            while (true)
            {
                var c = reader.Read();
                if (c < 0)
                {
                    break;
                }
                var ch = (char)c;
                if (quoted)
                {
                    if (ch != '"')
                    {
                        field.Append(ch);
                    }
                    else if (reader.Peek() == '"')
                    {
                        // The second quote of a pair is consumed here so it does not close the
                        // section.
                        field.Append((char)reader.Read());
                    }
                    else
                    {
                        quoted = false;
                        quotedLength = field.Length;
                    }
                }
                else if (ch == '"')
                {
                    // A quote opens a quoted section anywhere in a field, not only at its start;
                    // the quote characters are not kept.
                    quoted = true;
                }
                else if (ch == '\r' || ch == '\n')
                {
                    // A CR LF pair is consumed as one break, so it does not start an empty record.
                    if (ch == '\r' && reader.Peek() == '\n')
                    {
                        reader.Read();
                    }
                    break;
                }
                else
                {
                    field.Append(ch);
                    // With delimiter ",", the quoted text "a," leaves quotedLength 2; a following
                    // comma makes the length 3, 3 - 1 >= 2 holds, and "a," is stored.
                    if (field.Length - delimiter.Length >= quotedLength && EndsWithDelimiter(field))
                    {
                        field.Length -= delimiter.Length;
                        fields.Add(field.ToString());
                        field.Clear();
                        quotedLength = 0;
                    }
                }
            }
            // The last field is always added, so an empty line gives one empty field and "a,"
            // gives two.
            fields.Add(field.ToString());
            return true;
        }

        private bool EndsWithDelimiter(StringBuilder field)
        {
            if (field.Length < delimiter.Length)
            {
                return false;
            }
            for (var i = 0; i < delimiter.Length; i++)
            {
                if (field[field.Length - delimiter.Length + i] != delimiter[i])
                {
                    return false;
                }
            }
            return true;
        }
    }
}
