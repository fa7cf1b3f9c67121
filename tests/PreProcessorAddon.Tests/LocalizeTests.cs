/*
 * Drives the static LocalizedString and Module tables. Reset clears them; Register or Init loads
 * the CSV tables named by the assembly and namespace below; turning a LocalizedString into a
 * string looks its key up for an LCID or, when format arguments are given, for the current UI
 * culture. Each test calls Reset first, because the state is shared and tests run one after
 * another. A key with no text comes back wrapped as "--key--" for a target language and unchanged
 * for the source LCID 1033.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Lanlarel.Localize;
using Xunit;

namespace PreProcessorAddon.Tests
{
    /// <summary>
    /// Tables/de-DE.csv is a headerless per-culture file, Tables/Multi.csv one table with the header
    /// "Key;de-AT;1031;fr-CA;fr-FR" whose "Only German" row has no French text.
    /// </summary>
    public class LocalizeTests
    {
        private const string Assembly = "PreProcessorAddon.Tests";
        private const string Namespace = "PreProcessorAddon.Tests.Tables";

        /// <summary>
        /// Converting the LocalizedString to string performs the lookup through its implicit
        /// conversion.
        /// </summary>
        private static string Translate(short lcid, string key) => new LocalizedString(lcid, key);

        /// <summary>
        /// A bare ILocalizedPhrase that the factory hook creates, so the test can see that the
        /// hook's type was used.
        /// </summary>
        private class Phrase : ILocalizedPhrase
        {
            public short SourceLcid { get; set; }
            public short TargetLcid { get; set; }
            public string SourcePhrase { get; set; }
            public string TargetPhrase { get; set; }
        }

        [Fact]
        public void PerCultureFilesTranslateByLcidOrUiCulture()
        {
            LocalizedString.Reset();
            // The hooks build the phrases and may add rows; per-culture files have source LCID 1033.
            Module.Register(Assembly, Namespace, () => new Phrase(), (phrases, source, target) => phrases
                .Concat(new[] { new Phrase { SourcePhrase = "Hook", TargetPhrase = phrases[0].GetType().Name + source + ">" + target } }).ToList());
            // The hook's appended row "Hook" holds the phrase type name, the source LCID and the
            // target LCID. This gives "Phrase1033>1031" for a German lookup, which shows that both
            // hooks ran.
            Assert.Equal("Phrase1033>1031", Translate(1031, "Hook"));
            // Registering again without hooks gives plain lookups from the German per-culture
            // file.
            Module.Register(Assembly, Namespace, null, null);
            Assert.Equal("Speichern", Translate(1031, "Save"));
            Assert.Equal("--Missing--", Translate(1031, "Missing"));
            Assert.Equal("Missing", Translate(1033, "Missing"));
            // Headerless per-culture files give no list of LCIDs, and the call throws.
            Assert.Throws<NotImplementedException>(() => LocalizedString.GetSupportedLCIDS());

            var saved = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
                // The key is translated first and then formatted with 3 under the German UI
                // culture.
                Assert.Equal("3 Dateien gelesen", (string)new LocalizedString("{0} files read", 3));
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = saved;
            }
        }

        [Fact]
        public void HeaderTableFindsColumnByLcidNameOrNearestLanguage()
        {
            // An exact LCID or name wins over an earlier column of the same language.
            LocalizedString.Reset();
            LocalizedString.Init(Assembly, Namespace, null, null, "Multi");
            // Columns map to LCIDs in header order: de-AT is 3079, the numeric column 1031 is
            // reported as de-DE, fr-CA is 3084 and fr-FR is 1036.
            Assert.Equal(new[] { 3079, 1031, 3084, 1036 }, LocalizedString.GetSupportedLCIDS());
            Assert.Equal(new[] { "de-AT", "de-DE", "fr-CA", "fr-FR" }, LocalizedString.GetSupportedLanguages());
            // 1031 matches its own column, not the earlier de-AT column.
            Assert.Equal("Speichern", Translate(1031, "Save"));
            // 1036 matches fr-FR exactly, not the earlier fr-CA column.
            Assert.Equal("Enregistrer", Translate(1036, "Save"));
            Assert.Equal("Sichern", Translate(2055, "Save"));   // de-CH takes the first German column
        }

        [Fact]
        public void MissingLanguageGivesEmptyTableUntilFallbackIsSet()
        {
            // ru-RU is not in the header; as its own fallback nothing else is looked up.
            LocalizedString.Reset();
            // The last argument sets LCID 1049 as the fallback.
            LocalizedString.Init(Assembly, Namespace, null, null, "Multi", 1049);
            Assert.Equal("--Save--", Translate(1049, "Save"));
            Assert.Empty(Module.GetTranslations(1049));
            // The empty French cell has nothing to fall back to, because ru-RU has no column.
            Assert.Equal("--Only German--", Translate(1036, "Only German"));

            // Init runs again without Reset and replaces the fallback with German.
            LocalizedString.Init(Assembly, Namespace, null, null, "Multi", 1031);
            Assert.Equal("Speichern", Translate(1049, "Save"));
            // With German as fallback, the empty French cell takes the German text.
            Assert.Equal("Nur Deutsch", Translate(1036, "Only German"));
            Assert.Equal("--Missing--", Translate(1031, "Missing"));
            // The fallback applies at lookup only; GetTranslations without it still reports a null
            // French cell.
            Assert.Null(Module.GetTranslations(1036).Single(x => x.SourcePhrase == "Only German").TargetPhrase);
            // Passing true with 1031 fills the gaps from German and keeps French text where it
            // exists.
            var withFallback = Module.GetTranslations(1036, true, 1031).ToDictionary(x => x.SourcePhrase, x => x.TargetPhrase);
            Assert.Equal("Nur Deutsch", withFallback["Only German"]);
            Assert.Equal("Enregistrer", withFallback["Save"]);
        }

        [Fact]
        public void RuntimeTranslationsLayerOverFilesAndSurviveInit()
        {
            LocalizedString.Reset();
            Module.Register(Assembly, Namespace, null, null);
            // The runtime text is added before the tables are registered again.
            LocalizedString.AddOrChangeTranslation(1031, "Delete", "Entfernen");
            // Reads only the French column of the table file copied beside the test binaries.
            var french = LocalizedString.ReadLanguageFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Tables", "Multi.csv"), 1036);
            LocalizedString.AddOrChangeTranslations(1036, french);
            Module.Register(Assembly, Namespace, null, null);

            // The runtime layer wins over the file and survives the second Register.
            Assert.Equal("Entfernen", Translate(1031, "Delete"));
            Assert.Equal("Speichern", Translate(1031, "Save"));
            Assert.Equal("Enregistrer", Translate(1036, "Save"));
            // GetTranslations reports the file's text, not the runtime override.
            Assert.Equal("Löschen", Module.GetTranslations(1031).Single(x => x.SourcePhrase == "Delete").TargetPhrase);
        }
    }
}
