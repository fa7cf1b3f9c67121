/*
 * Declares two Boolean settings, each with a name and description.
 */
using System;
using System.Collections.Generic;

namespace PreProcessorAddon
{
    public class KUKASettings : IRobotLanguageSettings
    {
        /// <summary>
        /// Each read builds a fresh list, so edits are lost.
        /// </summary>
        public List<ISetting> Settings => new List<ISetting>
        {
            new Setting{ Description = "TestModul",Name="Modul",Type = typeof(Boolean)},
            new Setting{ Description = "Test1",Name="SettingName1",Type = typeof(Boolean)}
        };

    }
}
