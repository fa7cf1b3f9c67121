/*
 * Supplies a robot-language settings list of two entries, each a boolean-typed Setting, built
 * fresh on every read of the Settings property.
 */
using System;
using System.Collections.Generic;
using VisualComponents.UX.Shared;
using VisualComponents.Create3D;
using System.ComponentModel.Composition;

namespace PreProcessorAddon
{
    public class KawasakiSettings : IRobotLanguageSettings
    {
        public List<ISetting> Settings
        {
            get
            {
                // A new list and new Setting objects are made on each get, so edits a caller makes
                // to the returned list are not kept for the next read.
                return new List<ISetting>
                {
                    new Setting { Description = "TestModul", Name = "Modul", Type = false.GetType() },
                    new Setting { Description = "Test1", Name = "SettingName1", Type = false.GetType() },
                };
            }
        }
    }
}
