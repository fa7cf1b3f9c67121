/*
 * Public entry point. Register forwards configuration to LocalizedString.Init, and GetTranslations
 * lists a language's key/translation pairs. GetTranslations builds its own LocalizeService, so its
 * cache and fallback are separate from the shared instance used by LocalizedString.
 */
using System;
using System.Collections.Generic;

namespace Lanlarel.Localize
{
    public static class Module
    {
        public static void Register(string assemblyName, string namespaceName,
            Func<ILocalizedPhrase> resolveLocalizePhrase,
            Func<IList<ILocalizedPhrase>, short, short, IList<ILocalizedPhrase>> overwritePhrases, string languageFilename = null, short? fallbackLcid = null)
        {
            LocalizedString.Init(assemblyName, namespaceName, resolveLocalizePhrase, overwritePhrases, languageFilename, fallbackLcid);
        }

        public static IEnumerable<ITranslation> GetTranslations(short lcid, bool withFallback = false, short? fallbackLcid = null)
        {
            
            var localizeService = new LocalizeService();
            // The fallback applies only when withFallback is true and fallbackLcid is given;
            // otherwise only the language's own entries are returned.
            if (withFallback && fallbackLcid != null)
            {
                localizeService.TrySetFallback((short)fallbackLcid);
            }

            return localizeService.GetTranslationsWithFallback(lcid);
          
        }
        
        [Obsolete("The parameter 'sourceLcid' is not used")]
        public static IEnumerable<ITranslation> GetTranslations(short targetLcid, short sourceLcid)
        {
            // Forwards only targetLcid, so no fallback is applied.
            return GetTranslations(targetLcid);
        }
    }
}
