// Stand-in for LumenWorks.Framework.IO.Csv: a small working CSV reader with only the members Lanlarel.Localize calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace LumenWorks.Framework.IO.Csv
{
    /// <summary>
    /// Forward-only reader of delimited records. Empty lines and lines starting with the comment
    /// character are skipped; a quoted field may contain the delimiter and line breaks. The first
    /// record (headers, or the first data record) is read on first use, so FieldCount and
    /// GetFieldHeaders() are known before ReadNextRecord() is called. Disposing the reader
    /// disposes the underlying TextReader.
    /// </summary>
    public class CsvReader : IDisposable
    {
        public const char DefaultCommentCharacter = '#';

        private readonly bool hasHeaders;
        private readonly char delimiter;
        private readonly char quote;
        private readonly char escape;
        private readonly char comment;
        private readonly ValueTrimmingOptions trimmingOptions;

        // Lines given back after a parse error, to be read again before the underlying reader.
        private readonly List<RawLine> pushedBack = new List<RawLine>();

        private TextReader reader;
        private long lineNumber;
        private bool initialized;
        private int fieldCount;
        private string[] headers = new string[0];
        private string[] firstRecord;
        private string[] current;

        public CsvReader(TextReader reader, bool hasHeaders, char delimiter, char quote, char escape, char comment,
            ValueTrimmingOptions trimmingOptions)
        {
            if (reader == null)
            {
                throw new ArgumentNullException(nameof(reader));
            }

            this.reader = reader;
            this.hasHeaders = hasHeaders;
            this.delimiter = delimiter;
            this.quote = quote;
            this.escape = escape;
            this.comment = comment;
            this.trimmingOptions = trimmingOptions;
        }

        public ParseErrorAction DefaultParseErrorAction { get; set; } = ParseErrorAction.ThrowException;

        public MissingFieldAction MissingFieldAction { get; set; } = MissingFieldAction.ParseError;

        /// <summary>
        /// Number of fields per record, taken from the header record or from the first record;
        /// 0 for an empty input.
        /// </summary>
        public int FieldCount
        {
            get
            {
                EnsureInitialized();
                return fieldCount;
            }
        }

        /// <summary>
        /// Field values of the current record.
        /// </summary>
        public string this[int field]
        {
            get
            {
                if (current == null)
                {
                    throw new InvalidOperationException("There is no current record; call ReadNextRecord first.");
                }

                if (field < 0 || field >= current.Length)
                {
                    throw new ArgumentOutOfRangeException(nameof(field), field,
                        "The field index must be between 0 and " + (current.Length - 1) + ".");
                }

                return current[field];
            }
        }

        /// <summary>
        /// A copy of the header names; empty when the reader has no headers.
        /// </summary>
        public string[] GetFieldHeaders()
        {
            EnsureInitialized();
            return (string[])headers.Clone();
        }

        public bool ReadNextRecord()
        {
            EnsureInitialized();

            if (firstRecord != null)
            {
                current = firstRecord;
                firstRecord = null;
                return true;
            }

            current = ReadRecord(true);
            return current != null;
        }

        public void Dispose()
        {
            if (reader != null)
            {
                reader.Dispose();
                reader = null;
            }

            current = null;
            firstRecord = null;
        }

        private void EnsureInitialized()
        {
            if (reader == null)
            {
                throw new ObjectDisposedException(nameof(CsvReader));
            }

            if (initialized)
            {
                return;
            }

            initialized = true;
            var record = ReadRecord(false);
            if (record == null)
            {
                return;
            }

            fieldCount = record.Length;
            if (hasHeaders)
            {
                headers = record;
            }
            else
            {
                firstRecord = record;
            }
        }

        /// <summary>
        /// Reads the next record, or null at the end of the input. With fitToFieldCount the record
        /// is padded per MissingFieldAction; a record with too many fields is a parse error.
        /// </summary>
        private string[] ReadRecord(bool fitToFieldCount)
        {
            while (true)
            {
                var first = NextLine();
                if (first == null)
                {
                    return null;
                }

                if (first.Text.Length == 0 || first.Text[0] == comment)
                {
                    continue;
                }

                var lines = new List<RawLine> { first };
                string error;
                var fields = ParseFields(lines, out error);
                var dropWholeRecord = false;

                if (error == null && fitToFieldCount)
                {
                    error = FitToFieldCount(fields);
                    dropWholeRecord = true;
                }

                if (error == null)
                {
                    return fields.ToArray();
                }

                if (DefaultParseErrorAction == ParseErrorAction.ThrowException)
                {
                    throw new MalformedCsvException(error, first.Number);
                }

                // AdvanceToNextLine: a well-formed record with the wrong field count is dropped
                // whole; after a quoting error only its first line is dropped and the lines read
                // past it are parsed again.
                if (!dropWholeRecord)
                {
                    pushedBack.InsertRange(0, lines.GetRange(1, lines.Count - 1));
                }
            }
        }

        /// <summary>
        /// Splits the record starting on lines[0] into fields, appending to lines any further
        /// lines a quoted field spans. Returns null and sets error when the record is malformed.
        /// </summary>
        private List<string> ParseFields(List<RawLine> lines, out string error)
        {
            var fields = new List<string>();
            var value = new StringBuilder();
            var text = lines[0].Text;
            var pos = 0;

            while (true)
            {
                var start = pos;
                pos = SkipBlanks(text, pos);

                if (pos < text.Length && text[pos] == quote)
                {
                    value.Clear();
                    pos++;

                    while (true)
                    {
                        if (pos >= text.Length)
                        {
                            var next = NextLine();
                            if (next == null)
                            {
                                error = "A quoted field is not terminated.";
                                return null;
                            }

                            value.Append(lines[lines.Count - 1].Terminator);
                            lines.Add(next);
                            text = next.Text;
                            pos = 0;
                            continue;
                        }

                        var c = text[pos];
                        var hasNext = pos + 1 < text.Length;

                        if (c == escape && escape != quote && hasNext && text[pos + 1] == quote)
                        {
                            value.Append(quote);
                            pos += 2;
                        }
                        else if (c == quote && escape == quote && hasNext && text[pos + 1] == quote)
                        {
                            value.Append(quote);
                            pos += 2;
                        }
                        else if (c == quote)
                        {
                            pos++;
                            break;
                        }
                        else
                        {
                            value.Append(c);
                            pos++;
                        }
                    }

                    pos = SkipBlanks(text, pos);
                    if (pos < text.Length && text[pos] != delimiter)
                    {
                        error = "Unexpected character '" + text[pos] + "' after the closing quote of field "
                            + fields.Count + ".";
                        return null;
                    }

                    fields.Add(Trim(value.ToString(), true));
                }
                else
                {
                    var end = text.IndexOf(delimiter, start);
                    if (end < 0)
                    {
                        end = text.Length;
                    }

                    fields.Add(Trim(text.Substring(start, end - start), false));
                    pos = end;
                }

                if (pos >= text.Length)
                {
                    error = null;
                    return fields;
                }

                // Step over the delimiter; a delimiter at the end of the line leaves an empty
                // last field.
                pos++;
            }
        }

        private string FitToFieldCount(List<string> fields)
        {
            if (fields.Count > fieldCount)
            {
                return "The record has " + fields.Count + " fields, but " + fieldCount + " are expected.";
            }

            if (fields.Count < fieldCount)
            {
                if (MissingFieldAction == MissingFieldAction.ParseError)
                {
                    return "The record has " + fields.Count + " fields, but " + fieldCount + " are expected.";
                }

                var filler = MissingFieldAction == MissingFieldAction.ReplaceByEmpty ? string.Empty : null;
                while (fields.Count < fieldCount)
                {
                    fields.Add(filler);
                }
            }

            return null;
        }

        private string Trim(string value, bool quoted)
        {
            var trim = trimmingOptions == ValueTrimmingOptions.All
                || (quoted && trimmingOptions == ValueTrimmingOptions.QuotedOnly)
                || (!quoted && trimmingOptions == ValueTrimmingOptions.UnquotedOnly);

            return trim ? value.Trim() : value;
        }

        private int SkipBlanks(string text, int pos)
        {
            while (pos < text.Length && (text[pos] == ' ' || text[pos] == '\t') && text[pos] != delimiter)
            {
                pos++;
            }

            return pos;
        }

        private RawLine NextLine()
        {
            if (pushedBack.Count > 0)
            {
                var line = pushedBack[0];
                pushedBack.RemoveAt(0);
                return line;
            }

            var builder = new StringBuilder();
            int c;
            while ((c = reader.Read()) != -1)
            {
                if (c == '\n')
                {
                    return new RawLine(builder.ToString(), "\n", ++lineNumber);
                }

                if (c == '\r')
                {
                    if (reader.Peek() == '\n')
                    {
                        reader.Read();
                        return new RawLine(builder.ToString(), "\r\n", ++lineNumber);
                    }

                    return new RawLine(builder.ToString(), "\r", ++lineNumber);
                }

                builder.Append((char)c);
            }

            return builder.Length == 0 ? null : new RawLine(builder.ToString(), string.Empty, ++lineNumber);
        }

        /// <summary>
        /// One input line without its line break, the line break itself (kept for quoted fields
        /// that span lines) and its one-based number.
        /// </summary>
        private class RawLine
        {
            public RawLine(string text, string terminator, long number)
            {
                Text = text;
                Terminator = terminator;
                Number = number;
            }

            public string Text { get; }

            public string Terminator { get; }

            public long Number { get; }
        }
    }
}
