/*
 * Wraps a licensing library object that checks and changes a licence file at a fixed path under
 * the common documents folder. A read key is passed along on every opening. All three methods
 * share one static library instance and one static status field, so concurrent calls would work on
 * the same state. CheckLicence configures the registration settings and then checks one module.
 * CheckForModuleAndCreateExtension adds a module when it is absent, and ShowLicViewer opens the
 * viewer. The two check methods call Quit on every return path, including caught exceptions, and
 * return true only when the final status is valid.
 */
using System;
using System.IO;

namespace PreProcessorAddon
{
    public static class LicenceHelper
    {
        #region StdData
        // Licence File & Read Key
        private static string sLicPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + @"\LANLAREL\" + "PreProcessorAddon.lic ";
        private static string sReadKey = "<LICENSE_READ_KEY>";

        /// <summary>
        /// Created once for the class; each method prepares it again instead of relying on an
        /// earlier call.
        /// </summary>
        private static LicProtector.LicProtectorEXE510 lic = new LicProtector.LicProtectorEXE510();
        #endregion

        /// <summary>
        /// Last status returned by the library; every call overwrites it, so it is read only within
        /// the method that set it.
        /// </summary>
        private static LicProtector.LPStatusEXE510 result;

        public static bool CheckForModuleAndCreateExtension(string modulID, string moduleName, string tag)
        {
            try
            {
                // An invalid status here ends the method before any module is looked up or added.
                result = lic.PrepareAdvanced(sLicPath, sReadKey);
                if (result != LicProtector.LPStatusEXE510.lpValid)
                {
                    //Cancel importing
                    lic.Quit();
                    return false;
                }
                else
                {
                    //Addmodul
                    if (!lic.ExistsModule(modulID))
                        result = lic.AddModule(modulID, moduleName, 4, 1, true, DateTime.MinValue, 7, DateTime.MinValue, tag, true, 0, 1, 2, 1);
                }
            }
            catch (System.Exception e)
            {
                // A library exception shows the stack trace, and the method returns false instead
                // of letting the exception propagate.
                VisualComponents.UX.Shared.VcMessageBox.Show(e.StackTrace, true);
                lic.Quit();
                return false;
            }

            // At this point result is either the valid preparation status, when the module already
            // existed, or the status returned by AddModule.
            if (result != LicProtector.LPStatusEXE510.lpValid)
            {
                //Cancel importing
                lic.Quit();
                return false;
            }
            else
            {
                lic.Quit();
                return true;
            }
        }

        public static bool CheckLicence(string modulID, string moduleName)
        {
            // Reset first, so that a status left in the shared field by an earlier call cannot
            // count for this one.
            result = LicProtector.LPStatusEXE510.lpInvalidLicence;
            string sConfigInfo = String.Empty;

            try
            {
                lic.SetOpenShareMode(0);
                lic.ShowWAStartPage = true;
                lic.SecurityLevel = 1;
                lic.SetLanguage("0");
                lic.SetRegisterLanguages("1;2;3;4;6;7;8;9;10;11;12;13;14");
                lic.CheckSysdateChanged = true;
                lic.UseMAPI = true;
                lic.SetRegisterSettings(@"C:\Program Files (x86)\Licence Protector 5\EasyGo\registration images\registration-image3.jpg", true, true,
                                       "Example Vendor GmbH", moduleName + " - Preprozessor", true, true, "support@vendor.example", "", false,
                                       "+49 000/0000000", false, "+49 000/0000001", "Your registration information is sent to our Activation Center. Please allow 1 to 2 business days to send an unlock key.",
                                       0, "https://www.vendor.example/products/3d-simulation-software/", "http://www.helpserver.biz/onlinehelp/lp/easygo/3.0/activationhelp/index.html", "",
                                       1, 1, "support@vendor.example", false);

                // Checks the licence file and the given module in one call; sConfigInfo is passed
                // by reference, but it is not read afterwards.
                result = lic.PrepareAndCheck(sLicPath, sReadKey, modulID, "", false, false, ref sConfigInfo);
            }
            catch (System.Exception e)
            {
                VisualComponents.UX.Shared.VcMessageBox.Show(e.StackTrace, true);
                lic.Quit();
                return false;
            }

            if (result != LicProtector.LPStatusEXE510.lpValid)
            {
                //Cancel importing
                lic.Quit();
                return false;
            }
            else
            {
                lic.Quit();
                return true;
            }
        }

        public static void ShowLicViewer()
        {
            // The status of this preparation is not checked before the viewer is shown.
            lic.PrepareAdvanced(sLicPath, sReadKey);
            lic.SetLicViewerButton(3,0);
            lic.ShowLicViewer();
            lic.Quit();
        }
    }
}
