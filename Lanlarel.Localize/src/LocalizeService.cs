/*
 * Caches one LocalizeDictionary per LCID and loads each one through LocalizePhraseInitializer the
 * first time that LCID is requested. It translates keys with an optional fallback language.
 * Translate maps a negative LCID to the thread's UI culture, returns the key itself for the
 * default source language when no language file is configured, and retries misses in the fallback.
 * GetTranslationsWithFallback lays a language over its fallback. ExtendDictionaries rebuilds every
 * cached LCID through the initializer, and Clear empties the cache so the next lookup loads again.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Lanlarel.Logging;

namespace Lanlarel.Localize
{
    internal class LocalizeService
    {
        private readonly IDictionary<short, LocalizeDictionary> dict = new Dictionary<short, LocalizeDictionary>();

        private short? fallbackLcid = null;

        private static readonly ILog log = LogManager.GetLog<LocalizeService>();
        /// <summary>
        /// Static, so the empty-dictionary error is logged once per process across all service
        /// instances.
        /// </summary>
        private static bool firstError = true;

        internal bool TrySetFallback(short fallback)
        {
            try
            {
                // Constructing the culture only validates the LCID. An unknown one throws and
                // leaves the previous fallback in place.
                new CultureInfo(fallback);
                fallbackLcid = fallback;
                return true;
            }
            catch (CultureNotFoundException)
            {
                log.Error($"Invalid fallback language. There is no culture for lcid {fallback}.");
                return false;
            }
        }

        internal string Translate(short lcid, string key)
        {
            if (lcid < 0)
            {
                // -1, the LocalizedString default, and any other negative value mean "use the
                // current UI culture".
                lcid = (short) Thread.CurrentThread.CurrentUICulture.LCID;
            }

            // Without a language file, the default source LCID returns the key unchanged and no
            // dictionary is loaded.
            if (!LocalizedString.IsLanguageFilenameSet && lcid == Globals.CONSTDEFAULTSOURCELCID)
            {
                return key;
            }

            // A miss retries once in the fallback. The lcid != fallbackLcid check stops the
            // recursion, so a miss in the fallback itself returns its "--key--" text.
            var value = GetLocalizedDictionary(lcid);
            // if not found and fallback is set, translate into fallback 
            return !value.TryTranslate(key, out var translation) && fallbackLcid != null && lcid != fallbackLcid
                ? Translate((short)fallbackLcid, key)
                : translation;
        }

        internal LocalizeDictionary GetLocalizedDictionary(short lcid)
        {
            if (!dict.TryGetValue(lcid, out var value))
            {
                // An empty entry is stored before loading, so the cache already holds this LCID
                // while the initializer runs.
                dict[lcid] = new LocalizeDictionary(new Dictionary<string, string>());
                var readDict = LocalizePhraseInitializer.InitializeDictionary(lcid);
                value = new LocalizeDictionary(readDict);
                dict[lcid] = value;
                // Only the first empty load in the process is logged, whatever the LCID.
                if (firstError && readDict.Count == 0)
                {
                    log.Error("Found no words for lcid: " + lcid);
                    firstError = false;
                }
            }

            return value;
        }

        internal IEnumerable<ITranslation> GetTranslationsWithFallback(short lcid)
        {
            var localizedValues = GetLocalizedDictionary(lcid).GetTranslations();
            if (fallbackLcid == null || fallbackLcid == lcid)
            {
                return localizedValues;
            }
            var fallbackDict = GetLocalizedDictionary((short)fallbackLcid).GetTranslationsAsDictionary();

            // Entries of the requested language overwrite fallback entries with the same key, and
            // null targets keep the fallback value. For example, fallback {a:A, b:B} with language
            // {a:X, b:null} gives {a:X, b:B}.
            foreach (var localizedValue in localizedValues)
            {
                if (localizedValue.TargetPhrase != null)
                {
                    fallbackDict[localizedValue.SourcePhrase] = localizedValue.TargetPhrase;
                }
            }
            
            return fallbackDict.Select(x => new Translation(x.Key, x.Value));
        }

        internal void ExtendDictionaries()
        {
            // Keys are snapshotted into a list before the loop replaces entries in dict.
            foreach (var lcid in dict.Keys.ToList())
            {
                // Each cached language is rebuilt from ExtendDictionary's result for that LCID and
                // its current dictionary.
                dict[lcid] = new LocalizeDictionary(LocalizePhraseInitializer.ExtendDictionary(lcid, dict[lcid]));
            }
        }

        internal void Clear()
        {
            dict.Clear();
        }
    }
}
