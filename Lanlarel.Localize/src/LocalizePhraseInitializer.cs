/*
 * Builds per-language key-to-text dictionaries from semicolon-separated tables embedded as
 * manifest resources in an assembly. Init stores the assembly, resource namespace and optional
 * single file name in static fields that every other method reads, and picks the source LCID
 * stamped on each phrase. InitializeDictionary and ExtendDictionary read one language through
 * LocalizedPhraseCsvReader. They then pass the rows through the optional Input.OverwritePhrases
 * hook before folding them into a dictionary. SupportedLCIDs and SupportedLanguages read only the
 * header row of the single multi-column file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Lanlarel.Logging;

namespace Lanlarel.Localize
{
    internal class LocalizePhraseInitializer
    {
        /// <summary>
        /// Null means one resource per culture name; otherwise it is the name of the one table
        /// whose header row lists the languages.
        /// </summary>
        private static string languageFilenameIntern;
        /// <summary>
        /// Null when Init found no loaded assembly of that name; ReadTranslationsFromFile then
        /// falls back to the executing assembly, while the Supported methods log and return an
        /// empty list.
        /// </summary>
        private static Assembly assemblyIntern;
        private static string namespaceNameIntern;
        /// <summary>
        /// Stays 0 when a language file name is given; set to 1033 for per-culture files.
        /// </summary>
        private static short sourceLcid = Globals.CONSTDEFAULTKEYSOURCELCID;

        private static readonly ILog log = LogManager.GetLog<LocalizePhraseInitializer>();

        /// <summary>
        /// Calling again overwrites all static settings. For example, Init("App", "App.Texts",
        /// "Phrases") makes every read use the resource "App.Texts.Phrases.csv".
        /// </summary>
        internal static void Init(string assemblyName, string namespaceName, string languageFilename = null)
        {
            // Only assemblies already loaded into the current AppDomain are searched, so the
            // target assembly must be loaded before Init.
            assemblyIntern = GetAssemblyByName(assemblyName);
            namespaceNameIntern = namespaceName;
            // The resource name is built as namespace + "." + file + ".csv", so a trailing dot is
            // ensured.
            if (!namespaceNameIntern.EndsWith("."))
            {
                namespaceNameIntern += ".";
            }

            // Null and empty both select per-culture files, where each resource holds exactly two
            // columns and no header.
            if (string.IsNullOrEmpty(languageFilename))
            {
                sourceLcid = Globals.CONSTDEFAULTSOURCELCID;
                languageFilenameIntern = null;
                return;
            }
            sourceLcid = Globals.CONSTDEFAULTKEYSOURCELCID;
            languageFilenameIntern = languageFilename;
        }

        private static Assembly GetAssemblyByName(string name)
        {
            // SingleOrDefault throws if two loaded assemblies share the name; null if none is
            // loaded.
            return AppDomain.CurrentDomain.GetAssemblies()
                .SingleOrDefault(assembly => assembly.GetName().Name == name);
        }

        /// <summary>
        /// A missing resource or an unmatched language column yields an empty dictionary, not an
        /// exception, because the reader path logs and returns an empty list.
        /// </summary>
        internal static IDictionary<string, string> InitializeDictionary(short lcid)
        {
            var localizedPhrases = ReadTranslationsFromFile(lcid);
            return ReplacePhrasesFromExternRepository(lcid, localizedPhrases);
        }

        /// <summary>
        /// Both the LocalizedString flag and the stored file name must be set; otherwise this
        /// throws rather than guessing languages from per-culture resources.
        /// </summary>
        internal static IList<int> SupportedLCIDs()
        {
            // Only the single multi-column table has a header listing languages.
            if (!LocalizedString.IsLanguageFilenameSet || languageFilenameIntern == null)
            {
                throw new NotImplementedException("SupportedLCIDS only works for .csv with LCID header");
            }

            string resourceName = namespaceNameIntern + languageFilenameIntern + ".csv";

            // The null-conditional call turns a missing assembly into a null stream, which takes
            // the logged empty-result branch below.
            using (var stream = assemblyIntern?.GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                {
                    log.Fatal("Could not get the csv-stream from '" + resourceName + "' to read supported languages");
                    return new List<int>();
                }

                using (var reader = new StreamReader(stream))
                {
                    return LocalizedPhraseCsvReader.ReadHeaderLCIDs(reader);
                }
            }
        }

        internal static IList<string> SupportedLanguages()
        {
            if (!LocalizedString.IsLanguageFilenameSet || languageFilenameIntern == null)
            {
                throw new NotImplementedException("SupportedLanguages only works for .csv with Language Header");
            }

            string resourceName = namespaceNameIntern + languageFilenameIntern + ".csv";

            using (var stream = assemblyIntern?.GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                {
                    log.Fatal("Could not get the csv-stream from '" + resourceName + "' to read supported languages");
                    return new List<string>();
                }

                using (var reader = new StreamReader(stream))
                {
                    return LocalizedPhraseCsvReader.ReadHeaderLanguageIdentifiers(reader);
                }
            }
        }

        /// <summary>
        /// File rows come first and existing entries are added after them, so in the built
        /// dictionary existing entries win for equal keys.
        /// </summary>
        internal static IDictionary<string, string> ExtendDictionary(short lcid, LocalizeDictionary existingDict)
        {
            var localizedPhrases = ReadTranslationsFromFile(lcid);

            // Each existing entry is re-stamped with the current source LCID and the requested
            // lcid, so the hook sees them like freshly read rows.
            foreach (var translation in existingDict.GetTranslations())
            {
                var localizedPhrase = LocalizedPhraseCsvReader.CreateLocalizedPhrase();
                localizedPhrase.SourceLcid = sourceLcid;
                localizedPhrase.TargetLcid = lcid;
                localizedPhrase.SourcePhrase = translation.SourcePhrase;
                localizedPhrase.TargetPhrase = translation.TargetPhrase;

                localizedPhrases.Add(localizedPhrase);
            }

            return ReplacePhrasesFromExternRepository(lcid, localizedPhrases);
        }

        private static IList<ILocalizedPhrase> ReadTranslationsFromFile(short lcid)
        {
            // Assigning here is persistent, so later calls keep using this assembly until Init
            // runs again.
            if (assemblyIntern == null)
            {
                // Without Init, resources are looked up in this library's own assembly.
                assemblyIntern = Assembly.GetExecutingAssembly();
            }

            // E.g. lcid 1031 without a file name reads "<namespace>de-DE.csv".
            var languageFilename = languageFilenameIntern ?? new CultureInfo(lcid).Name;

            string resourceName = namespaceNameIntern + languageFilename + ".csv";
            IList<ILocalizedPhrase> localizedPhrases = new List<ILocalizedPhrase>();

            using (var stream = assemblyIntern.GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                {
                    log.Fatal("Could not get the csv-stream from '" + resourceName + "'");
                    return localizedPhrases;
                }

                // Only a missing language column is caught; a wrong field count or an unparseable
                // header culture propagates to the caller.
                try
                {
                    using (var reader = new StreamReader(stream))
                    {
                        // Header parsing follows LocalizedString.IsLanguageFilenameSet, so a
                        // multi-column file is read by header and a per-culture file by fixed
                        // columns 0 and 1.
                        localizedPhrases = LocalizedPhraseCsvReader.Read(reader, sourceLcid, lcid,
                            LocalizedString.IsLanguageFilenameSet);
                    }
                }
                catch (LanguageNotFoundException ex)
                {
                    log.Error(ex);
                }
            }
            
            return localizedPhrases;
        }

        private static IDictionary<string, string> ReplacePhrasesFromExternRepository(short lcid,
            IList<ILocalizedPhrase> csvPhrases)
        {
            // Rows without a key cannot be dictionary keys.
            IList<ILocalizedPhrase> localizedPhrases = csvPhrases.Where(x => x.SourcePhrase != null).ToList();

            // The hook gets the filtered rows with both LCIDs, and its returned list fully
            // replaces them, so it can add, drop or change rows.
            if (Input.OverwritePhrases != null)
            {
                // replace from external repository
                localizedPhrases = Input.OverwritePhrases(localizedPhrases, sourceLcid, lcid);
            }
            
            // For example, rows ("Hello","Hallo") then ("Hello","Servus") end as "Hello" mapped to
            // "Servus", and a null target is kept as a null value.
            var dict = new Dictionary<string, string>();
            // Filtered again because the external hook may return rows with null keys.
            foreach (var localizedPhrase in localizedPhrases.Where(x => x.SourcePhrase != null))
            {
                // Later rows override earlier ones with the same key.
                dict[localizedPhrase.SourcePhrase] = localizedPhrase.TargetPhrase;
            }

            return dict;
        }
    }
}
