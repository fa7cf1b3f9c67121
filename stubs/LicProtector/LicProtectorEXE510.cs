// Stand-in for the LicProtector licence client: it always refuses.
using System;

namespace LicProtector
{
    /// <summary>
    /// Licence status answered by the client.
    /// </summary>
    public enum LPStatusEXE510
    {
        lpValid,
        lpInvalidLicence
    }

    /// <summary>
    /// Client of the licence server. This stand-in has no licence server behind it: every check
    /// answers lpInvalidLicence, no module exists, and all settings are ignored.
    /// </summary>
    public class LicProtectorEXE510
    {
        public bool ShowWAStartPage
        {
            set { }
        }

        public int SecurityLevel
        {
            set { }
        }

        public bool CheckSysdateChanged
        {
            set { }
        }

        public bool UseMAPI
        {
            set { }
        }

        public LPStatusEXE510 PrepareAdvanced(string licenceFile, string readKey)
        {
            return LPStatusEXE510.lpInvalidLicence;
        }

        public LPStatusEXE510 PrepareAndCheck(string licenceFile, string readKey, string moduleId, string configInfoIn,
            bool arg5, bool arg6, ref string configInfo)
        {
            return LPStatusEXE510.lpInvalidLicence;
        }

        public bool ExistsModule(string moduleId)
        {
            return false;
        }

        public LPStatusEXE510 AddModule(string moduleId, string moduleName, int arg3, int arg4, bool arg5,
            DateTime date6, int arg7, DateTime date8, string tag, bool arg10, int arg11, int arg12,
            int arg13, int arg14)
        {
            return LPStatusEXE510.lpInvalidLicence;
        }

        public void Quit()
        {
        }

        public void SetOpenShareMode(int mode)
        {
        }

        public void SetLanguage(string language)
        {
        }

        public void SetRegisterLanguages(string languages)
        {
        }

        public void SetRegisterSettings(string imagePath, bool arg2, bool arg3, string vendor, string productName,
            bool arg6, bool arg7, string email, string arg9, bool arg10, string phone, bool arg12, string fax,
            string infoText, int arg15, string productUrl, string helpUrl, string arg18, int arg19, int arg20,
            string email2, bool arg22)
        {
        }

        public void SetLicViewerButton(int button, int mode)
        {
        }

        public void ShowLicViewer()
        {
        }
    }
}
