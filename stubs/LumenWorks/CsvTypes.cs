// Stand-in for LumenWorks.Framework.IO.Csv: the option enums and the parse error exception used by the CsvReader stand-in.
using System;

namespace LumenWorks.Framework.IO.Csv
{
    /// <summary>
    /// Which field values have surrounding white space removed.
    /// </summary>
    public enum ValueTrimmingOptions
    {
        None,
        UnquotedOnly,
        QuotedOnly,
        All
    }

    /// <summary>
    /// What happens when a record cannot be parsed.
    /// </summary>
    public enum ParseErrorAction
    {
        ThrowException,
        AdvanceToNextLine
    }

    /// <summary>
    /// What a record with fewer fields than FieldCount yields for the missing ones.
    /// </summary>
    public enum MissingFieldAction
    {
        ParseError,
        ReplaceByEmpty,
        ReplaceByNull
    }

    /// <summary>
    /// Thrown for a malformed record when the parse error action is ThrowException.
    /// </summary>
    public class MalformedCsvException : Exception
    {
        public MalformedCsvException(string message, long lineNumber)
            : base(message + " (line " + lineNumber + ")")
        {
            LineNumber = lineNumber;
        }

        /// <summary>
        /// One-based number of the line on which the malformed record starts.
        /// </summary>
        public long LineNumber { get; }
    }
}
