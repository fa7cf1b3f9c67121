/*
 * Checks that each vendor's preprocessor refuses that vendor's "bad" test folder. It also checks
 * that the error message is the general interpretation-error label followed by the label for the
 * unclosed block that vendor's folder lacks.
 */
using Xunit;

namespace PreProcessorAddon.Tests
{
    public class ErrorTests
    {
        public ErrorTests()
        {
            // The expected texts are read before the first folder starts the add-on's texts.
            Localizing.InitializeLocalizing();
        }

        /// <summary>
        /// Each bad folder lacks one closing line of its good twin.
        /// </summary>
        [Fact]
        public void BadFoldersAreRejectedWithTheirError()
        {
            // The main file name differs per vendor, matching the name used in each vendor's own
            // tests.
            AssertRejected(new PreProcessor<KUKAInterpreter, KUKASettings>(), "KUKA", "main", Labels.ErrorNoEndForWhile);
            AssertRejected(new PreProcessor<ABBInterpreter, ABBSettings>(), "ABB", "MainModule", Labels.ErrorNoEndForIf);
            AssertRejected(new PreProcessor<YaskawaInterpreter, YaskawaSettings>(), "Yaskawa", "MAIN", Labels.ErrorNoElseOrEndIf);
            AssertRejected(new PreProcessor<FanucInterpreter, FanucSettings>(), "Fanuc", "MAIN", Labels.ErrorNoEndForIf);
            AssertRejected(new PreProcessor<KawasakiInterpreter, KawasakiSettings>(), "Kawasaki", "main", Labels.ErrorNoElseOrEndForIf);
            AssertRejected(new PreProcessor<URInterpreter, URSettings>(), "UR", "main", Labels.ErrorNoEndForSubRoutine);
        }

        private static void AssertRejected(IPreProcessor preProcessor, string vendor, string mainFile, string error)
        {
            // Even on failure, ExecuteProcess gives out a data object, which carries the error
            // text.
            Assert.False(preProcessor.ExecuteProcess(TestData.Folder(vendor, "bad"), mainFile, null, null, out var data));
            // The message is a plain concatenation: the general prefix, then the specific reason.
            Assert.Equal(Labels.ErrorDuringInterpretation + error, data.ErrorMessage);
        }
    }
}
