/*
 * A lazily translated text. Each instance holds a key, an optional LCID and optional format
 * arguments, and resolves them through one shared LocalizeService every time ToString runs or the
 * value is converted to string. Static members manage the process-wide state. Init stores the
 * Input hooks, initializes LocalizePhraseInitializer, records whether a language file was given,
 * sets the fallback and extends the already cached dictionaries. Other static members reset the
 * cache, list supported languages, read language files or add translations directly to a
 * language's dictionary.
 */
using System.Collections.Generic;

namespace Lanlarel.Localize
{
    public class LocalizedString
    {
        private readonly short lcid = -1;          // if not set, takes the languageInfo of the thread 
        private readonly string key;
        private readonly object[] placeholderValues;

        /// <summary>
        /// Read by LocalizeService.Translate; only Init sets it.
        /// </summary>
        internal static bool IsLanguageFilenameSet { get; private set; } = false;

        /// <summary>
        /// Shared by all instances and static methods, so Reset and AddOrChangeTranslation affect
        /// every later ToString.
        /// </summary>
        private static readonly LocalizeService localizeService = new LocalizeService();

        public static void Init(string assemblyName, string namespaceName, System.Func<ILocalizedPhrase> resolveLocalizePhrase,
            System.Func<IList<ILocalizedPhrase>, short, short, IList<ILocalizedPhrase>> overwritePhrases, string languageFilename = null, short? fallbackLcid = null)
        {
            Input.ResolveLocalizedPhrase = resolveLocalizePhrase;
            Input.OverwritePhrases = overwritePhrases;
            // Runs before ExtendDictionaries below, which rebuilds each cached language through
            // LocalizePhraseInitializer.
            LocalizePhraseInitializer.Init(assemblyName, namespaceName, languageFilename);
            IsLanguageFilenameSet = !string.IsNullOrEmpty(languageFilename);
            if (fallbackLcid != null)
            {
                // An invalid fallback is logged by TrySetFallback, and any earlier fallback stays
                // in effect.
                localizeService.TrySetFallback((short)fallbackLcid);
            }
            localizeService.ExtendDictionaries();
        }

        /// <summary>
        /// Only parses the file; nothing read here enters the translation cache. sourceLcid
        /// defaults to the key-source LCID.
        /// </summary>
        public static IList<ILocalizedPhrase> ReadLanguageFile(string filePath, short targetLcid, bool fileHasHeader = true, short sourceLcid = Globals.CONSTDEFAULTKEYSOURCELCID)
        {
            return LocalizedPhraseCsvReader.Read(filePath, sourceLcid, targetLcid, fileHasHeader);
        }

        public static void Reset()
        {
            localizeService.Clear();
        }

        public static IList<int> GetSupportedLCIDS()
        {
            return LocalizePhraseInitializer.SupportedLCIDs();
        }

        public static IList<string> GetSupportedLanguages()
        {
            return LocalizePhraseInitializer.SupportedLanguages();
        }

        public static void AddOrChangeTranslation(short lcid, string key, string translation)
        {
            // Loads the language first if it is not cached, then sets or overwrites the key. Reset
            // discards the change.
            localizeService.GetLocalizedDictionary(lcid).AddOrChangeTranslation(key, translation);
        }

        public static void AddOrChangeTranslation(short lcid, ITranslation translation)
        {
            AddOrChangeTranslation(lcid, translation.SourcePhrase, translation.TargetPhrase);
        }

        public static void AddOrChangeTranslations(short lcid, IEnumerable<ITranslation> translations)
        {
            var localizedDict = localizeService.GetLocalizedDictionary(lcid);
            foreach (var translation in translations)
            {
                localizedDict.AddOrChangeTranslation(translation.SourcePhrase, translation.TargetPhrase);
            }
        }

        public LocalizedString(string key)
        {
            this.key = key;
        }

        public LocalizedString(short lcid, string key)
        {
            this.key = key;
            this.lcid = lcid;
        }

        public LocalizedString(string key, params object[] placeholderValues) : this(key)
        {
            // Copies the arguments so later changes to the caller's array slots do not alter the
            // formatted output.
            this.placeholderValues = new object[placeholderValues.Length];
            for (var i = 0; i < placeholderValues.Length; i++)
            {
                this.placeholderValues[i] = placeholderValues[i];
            }
        }

        public LocalizedString(short lcid, string key, params object[] placeholderValues) : this(key, placeholderValues)
        {
            // Assigned after the chained constructors, which leave lcid at -1.
            this.lcid = lcid;
        }

        public override string ToString()
        {
            // Translation happens on every call, so the result follows the thread culture and any
            // later changes to the translations.
            var value = localizeService.Translate(lcid, key);
            if (placeholderValues != null)
            {
                // Placeholders in the translated text are filled, e.g. "{0} files" with 3 gives "3
                // files". A missing key's "--key--" text is formatted as well.
                value = string.Format(value, placeholderValues);
            }
            return value;
        }

        public static implicit operator string(LocalizedString locString)
        {
            return locString.ToString();
        }
    }
}
