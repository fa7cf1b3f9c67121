/*
 * Supplies the FANUC language's settings as two boolean entries, "Modul" and "SettingName1", each
 * with a short description.
 */
using System;
using System.Collections.Generic;
namespace PreProcessorAddon
{
    public class FanucSettings : IRobotLanguageSettings
    {
        public List<ISetting> Settings
        {
            get
            {
                // A new list with new Setting objects is built on every read, so changing a
                // returned list or its entries has no effect on later reads.
                return new List<ISetting>
                {
                    new Setting()
                    {
                        Name = "Modul",
                        Description = "TestModul",
                        Type = typeof(bool)
                    },
                    new Setting()
                    {
                        Name = "SettingName1",
                        Description = "Test1",
                        Type = typeof(bool)
                    }
                };
            }
        }
    }
}
