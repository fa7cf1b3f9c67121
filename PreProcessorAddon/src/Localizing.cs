/*
 * Sets the UI culture, then initializes LocalizedString. The current thread keeps its culture when
 * its LCID is one of the two listed values; otherwise it is switched to en-US.
 */
using Lanlarel.Localize;
using System.Globalization;
using System.Threading;

namespace PreProcessorAddon
{
    public static class Localizing
    {
        public static void InitializeLocalizing()
        {
            if (Thread.CurrentThread.CurrentUICulture.LCID == 0x0007 || Thread.CurrentThread.CurrentUICulture.LCID == 0x0407)
            {

            }
            else
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(CultureInfo.GetCultureInfo("EN-us").LCID);
            }

            LocalizedString.Init("UX.PreProcessorAddon", "PreProcessorAddon.Localizing.", null, null);
        }
    }
}
