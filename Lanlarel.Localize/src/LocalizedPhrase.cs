/*
 * Reads semicolon-separated CSV translation files into ILocalizedPhrase lists, and reads the
 * language identifiers named in a file's header row. Column 0 holds the source phrase. With a
 * header, the target column is chosen by exact LCID or culture name, then by two-letter ISO
 * language; if neither matches, LanguageNotFoundException is thrown. Without a header the file
 * must have exactly two columns. Phrase objects come from the factory in Input when one is
 * registered, otherwise LocalizedPhrase is used. The header helpers skip the first column and
 * convert each remaining header between numeric LCIDs and culture names.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Lanlarel.Logging;
using LumenWorks.Framework.IO.Csv;

namespace Lanlarel.Localize
{
    /// <summary>
    /// Default phrase implementation; the reader never sets Id.
    /// </summary>
    internal class LocalizedPhrase : ILocalizedPhrase
    {
        public string Id {get; set; }
        public short SourceLcid { get; set; }
        public string SourcePhrase { get; set; }
        public short TargetLcid { get; set; }
        public string TargetPhrase { get; set; }
    }

    internal class LocalizedPhraseCsvReader
    {
        internal static IList<ILocalizedPhrase> Read(string filePath, short sourceLcid, short targetLcid,
            bool fileHasHeader)
        {
            // StreamReader uses its default encoding detection, and the file is closed when
            // parsing returns.
            using (var stream = new StreamReader(filePath))
            {
                return Read(stream, sourceLcid, targetLcid, fileHasHeader);
            }
        }

        internal static IList<ILocalizedPhrase> Read(TextReader reader, short sourceLcid, short targetLcid,
            bool fileHasHeader)
        {
            var localizedPhrases = new List<ILocalizedPhrase>();

            // Delimiter ';', quote and escape '"', and only quoted values are trimmed.
            using (var csv = new CsvReader(reader, fileHasHeader, ';', '"', '"', CsvReader.DefaultCommentCharacter,
                ValueTrimmingOptions.QuotedOnly))
            {
                // Malformed lines are skipped, and short rows yield null for missing fields
                // instead of throwing.
                csv.DefaultParseErrorAction = ParseErrorAction.AdvanceToNextLine;
                csv.MissingFieldAction = MissingFieldAction.ReplaceByNull;

                var sourcePhraseColumn = 0;
                var targetPhraseColumn = 1;
                var fieldCount = csv.FieldCount;

                if (fileHasHeader)
                {
                    var headers = csv.GetFieldHeaders();

                    // Throws for a targetLcid that has no culture, before any header is examined.
                    var cultureInfo = new CultureInfo(targetLcid);
                    var targetCultureName = cultureInfo.Name;

                    var columnFoundByLcid = false;
                    // try to find the correct column by lcid
                    for (var i = 1; i < headers.Length; i++)
                    {
                        // Column 0 is the source, so the search starts at 1. A header matches as
                        // the decimal LCID or the exact culture name, e.g. a target of fr-FR
                        // matches a header "fr-FR" or its LCID in decimal.
                        var header = headers[i];
                        if (header == targetLcid.ToString() || header == targetCultureName)
                        {
                            targetPhraseColumn = i;
                            columnFoundByLcid = true;
                            break;
                        }
                    }

                    if (!columnFoundByLcid)
                    {
                        // if not found correct lcid, try to find the two-letter-isoname of the target language
                        for (var i = 1; i < headers.Length; i++)
                        {
                            var header = headers[i];
                            // Each header is read as an LCID if numeric, otherwise as a culture
                            // name; a header with no culture may throw from the constructor.
                            var culture = int.TryParse(header, out var extractedLcid)
                                ? new CultureInfo(extractedLcid)
                                : new CultureInfo(header);

                            // The first header sharing the target's two-letter language wins, e.g.
                            // a request for fr-CA takes an fr-FR column, and the substitution is
                            // logged.
                            if (culture.TwoLetterISOLanguageName == cultureInfo.TwoLetterISOLanguageName)
                            {
                                targetPhraseColumn = i;

                                var textForLog =
                                    $"Using language '{culture.Name}' as nearest language to the requested language '{cultureInfo.Name}'";
                                LogManager.GetLog<LocalizedPhraseCsvReader>().Info(textForLog);

                                columnFoundByLcid = true;
                                break;
                            }
                        }
                    }

                    if (!columnFoundByLcid)
                    {
                        throw new LanguageNotFoundException(
                            $"TargetLcid {targetLcid} or {targetCultureName} could not be found in the header row of the translation source file.");
                    }
                }
                else if (fieldCount != 2)
                {
                    // Headerless files use columns 0 and 1, so exactly two fields are required.
                    throw new Exception("The fieldcount must be 2, but is " + fieldCount);
                }

                while (csv.ReadNextRecord())
                {
                    // Every record becomes a phrase carrying the caller's LCIDs; fields absent
                    // from a short row are null.
                    var phrase = CreateLocalizedPhrase();
                    phrase.SourceLcid = sourceLcid;
                    phrase.TargetLcid = targetLcid;
                    phrase.SourcePhrase = csv[sourcePhraseColumn];
                    phrase.TargetPhrase = csv[targetPhraseColumn];
                    localizedPhrases.Add(phrase);
                }
            }

            return localizedPhrases;
        }

        internal static ILocalizedPhrase CreateLocalizedPhrase()
        {
            // Without a registered factory the default LocalizedPhrase class is used.
            if (Input.ResolveLocalizedPhrase == null)
            {
                return new LocalizedPhrase();
            }

            return Input.ResolveLocalizedPhrase();
        }

        /// <summary>
        /// Skips the source column and turns each header into an LCID, parsing numbers directly and
        /// looking names up as cultures.
        /// </summary>
        internal static IList<int> ReadHeaderLCIDs(TextReader reader)
        {
            var lcids = new List<int>();
            var headers = ReadHeaders(reader);

            for (var i = 1; i < headers.Length; i++)
            {
                if (int.TryParse(headers[i], out var lcid))
                {
                    lcids.Add(lcid);
                }
                else
                {
                    lcids.Add(new CultureInfo(headers[i]).LCID);
                }
            }

            return lcids;
        }

        /// <summary>
        /// Returns culture names: numeric headers are converted through CultureInfo and other
        /// headers are passed through unchanged.
        /// </summary>
        internal static IList<string> ReadHeaderLanguageIdentifiers(TextReader reader)
        {
            var results = new List<string>();
            var headers = ReadHeaders(reader);

            for (var i = 1; i < headers.Length; i++)
            {
                if (int.TryParse(headers[i], out var lcid))
                {
                    results.Add(new CultureInfo(lcid).Name);
                }
                else
                {
                    results.Add(headers[i]);
                }
            }

            return results;
        }

        /// <summary>
        /// Uses the same CSV format as Read and returns only the header row.
        /// </summary>
        internal static string[] ReadHeaders(TextReader reader)
        {
            using (var csv = new CsvReader(reader, true, ';', '"', '"', CsvReader.DefaultCommentCharacter,
                ValueTrimmingOptions.QuotedOnly))
            {
                return csv.GetFieldHeaders();
            }
        }
    }
}
