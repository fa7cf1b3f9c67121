/*
 * Supplies the robot-language settings as a list of two boolean settings, built anew on every read
 * of Settings.
 */
using System;
using System.Collections.Generic;
using VisualComponents.Create3D;

namespace PreProcessorAddon
{
    public class ABBSettings : IRobotLanguageSettings
    {
        public List<ISetting> Settings => new List<ISetting> { new Setting { Description = "TestModul", Name = "Modul", Type = typeof(bool) }, new Setting { Description = "Test1", Name = "SettingName1", Type = typeof(Boolean)} };
    }
}
