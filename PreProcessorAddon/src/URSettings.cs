/*
 * Exposes two boolean settings, each with a name and description, to a host through the
 * IRobotLanguageSettings interface.
 */
using Lanlarel;
using System;
using System.Collections.Generic;

namespace PreProcessorAddon
{
    public class URSettings : IRobotLanguageSettings
	{
		/// <summary>
		/// The expression body builds a fresh list on every read, so changes made to a returned
		/// list are not kept.
		/// </summary>
		public List<ISetting> Settings => new List<ISetting>()
		{
			new Setting()
			{
				Description = "TestModul",
				Name = "Modul",
				Type = (new bool()).GetType()
			},
			new Setting()
			{
				Description = "Test1",
				Name = "SettingName1",
				Type = (new bool()).GetType()
			}
		};
	}
}
