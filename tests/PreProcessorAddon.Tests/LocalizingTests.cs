/*
 * InitializeLocalizing keeps a German UI culture, whether specific or neutral, and loads German
 * labels; a French UI culture is replaced by en-US with English labels. The saved UI culture is
 * restored at the end.
 */
using System.Globalization;
using System.Threading;
using Lanlarel.Localize;
using Xunit;

namespace PreProcessorAddon.Tests
{
    public class LocalizingTests
    {
        [Fact]
        public void GermanUiCultureIsKeptAndReadsGermanTable()
        {
            var saved = Thread.CurrentThread.CurrentUICulture;
            try
            {
                foreach (var german in new[] { "de-DE", "de" })
                {
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(german);
                    // Clears the static tables so that each culture loads its own.
                    LocalizedString.Reset();
                    Localizing.InitializeLocalizing();
                    Assert.Equal(german, Thread.CurrentThread.CurrentUICulture.Name);
                    Assert.Equal("Roboterprogramm importieren", Labels.ImportRobotProgram);
                }
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr-FR");
                Localizing.InitializeLocalizing();
                // No Reset here, yet the English labels replace the German ones loaded just
                // before.
                Assert.Equal("en-US", Thread.CurrentThread.CurrentUICulture.Name);
                Assert.Equal("Import robot program", Labels.ImportRobotProgram);
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = saved;
            }
        }
    }
}
