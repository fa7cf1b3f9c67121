// Stand-in for LumenWorks.Framework.IO.Csv: a small working CSV reader with only the members Lanlarel.Localize calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace LumenWorks.Framework.IO.Csv
{
    public enum ValueTrimmingOptions
    {
        None,
        UnquotedOnly,
        QuotedOnly,
        All
    }

    /// <summary>
    /// The library also has a RaiseEvent action with a ParseError event, which this reader lacks,
    /// so here a bad record can only throw or be skipped.
    /// </summary>
    public enum ParseErrorAction
    {
        ThrowException,
        AdvanceToNextLine
    }

    public enum MissingFieldAction
    {
        ParseError,
        ReplaceByEmpty,
        ReplaceByNull
    }

    public class MalformedCsvException : Exception
    {
        public MalformedCsvException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Forward-only reader of one record per line. Empty lines and lines starting with the comment
    /// character are skipped. Inside quotes the escape character before a quote gives a literal
    /// quote. The first record (headers, or the first data record) is read on first use, so
    /// FieldCount is known before ReadNextRecord() is called.
    /// </summary>
    public class CsvReader : IDisposable
    {
        public const char DefaultCommentCharacter = '#';

        private readonly TextReader reader;
        private readonly bool hasHeaders;
        private readonly char delimiter;
        private readonly char quote;
        private readonly char escape;
        private readonly char comment;
        private readonly ValueTrimmingOptions trimmingOptions;
        private bool started;
        private int fieldCount;
        private string[] headers = new string[0];
        private string[] firstRecord;
        private string[] current;

        public CsvReader(TextReader reader, bool hasHeaders, char delimiter, char quote, char escape, char comment,
            ValueTrimmingOptions trimmingOptions)
        {
            // The reader is not checked for null, so a null reader fails only at the first read,
            // with NullReferenceException. The library's constructor throws ArgumentNullException
            // instead.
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

        public int FieldCount
        {
            get
            {
                Start();
                return fieldCount;
            }
        }

        public string this[int field] => current[field];

        public string[] GetFieldHeaders()
        {
            Start();
            return headers;
        }

        public bool ReadNextRecord()
        {
            Start();
            current = firstRecord ?? ReadRecord();
            firstRecord = null;
            return current != null;
        }

        public void Dispose()
        {
            reader.Dispose();
        }

        private void Start()
        {
            if (started)
            {
                return;
            }
            started = true;
            var first = ReadRecord();
            fieldCount = first?.Length ?? 0;
            if (hasHeaders)
            {
                headers = first ?? headers;
            }
            else
            {
                firstRecord = first;
            }
        }

        /// <summary>
        /// The next record with FieldCount fields once that is known, or null at the end. A
        /// malformed line, or one with the wrong field count, throws or is skipped as
        /// DefaultParseErrorAction says.
        /// </summary>
        private string[] ReadRecord()
        {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                if (line.Length == 0 || line[0] == comment)
                {
                    continue;
                }
                var fields = ParseLine(line);
                if (fields != null && started && fieldCount > 0 && fields.Count != fieldCount)
                {
                    // A short record under ParseError is dropped like a long one. When that
                    // throws, it is a plain MalformedCsvException, where the library throws its
                    // MissingFieldCsvException subclass for missing fields.
                    if (fields.Count > fieldCount || MissingFieldAction == MissingFieldAction.ParseError)
                    {
                        fields = null;
                    }
                    while (fields != null && fields.Count < fieldCount)
                    {
                        fields.Add(MissingFieldAction == MissingFieldAction.ReplaceByNull ? null : "");
                    }
                }
                if (fields != null)
                {
                    return fields.ToArray();
                }
                if (DefaultParseErrorAction == ParseErrorAction.ThrowException)
                {
                    throw new MalformedCsvException("Malformed record: " + line);
                }
            }
            return null;
        }

        /// <summary>
        /// Splits one line at the delimiter; null when a quote is not closed or text follows a
        /// closing quote.
        /// </summary>
        private List<string> ParseLine(string line)
        {
            var fields = new List<string>();
            var pos = 0;
            while (true)
            {
                var start = pos;
                while (pos < line.Length && char.IsWhiteSpace(line[pos]) && line[pos] != delimiter)
                {
                    pos++;
                }
                string value;
                bool quoted = pos < line.Length && line[pos] == quote;
                if (quoted)
                {
                    var text = new StringBuilder();
                    pos++;
                    while (true)
                    {
                        // Reaching the end of the line inside quotes makes the record malformed.
                        // The library by default reads on into the next line, so here a quoted
                        // value cannot hold a line break.
                        if (pos >= line.Length)
                        {
                            return null;
                        }
                        if (line[pos] == escape && pos + 1 < line.Length && line[pos + 1] == quote)
                        {
                            text.Append(quote);
                            pos += 2;
                        }
                        else if (line[pos] == quote)
                        {
                            pos++;
                            break;
                        }
                        else
                        {
                            text.Append(line[pos++]);
                        }
                    }
                    while (pos < line.Length && line[pos] != delimiter)
                    {
                        if (!char.IsWhiteSpace(line[pos++]))
                        {
                            return null;
                        }
                    }
                    value = text.ToString();
                }
                else
                {
                    pos = line.IndexOf(delimiter, start);
                    pos = pos < 0 ? line.Length : pos;
                    value = line.Substring(start, pos - start);
                }
                var trim = trimmingOptions == ValueTrimmingOptions.All
                    || trimmingOptions == (quoted ? ValueTrimmingOptions.QuotedOnly : ValueTrimmingOptions.UnquotedOnly);
                fields.Add(trim ? value.Trim() : value);
                if (pos >= line.Length)
                {
                    return fields;
                }
                pos++;
            }
        }
    }
}
