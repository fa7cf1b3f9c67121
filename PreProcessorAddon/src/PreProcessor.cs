/*
 * Runs a robot-language interpreter type over a program folder and its configuration, with a
 * settings type created on first use. Each ExecuteProcess call builds a new interpreter and passes
 * it the shared settings; the Interpreter property keeps its own separate lazily created instance.
 */
using Lanlarel.Localize;
using System.ComponentModel.Composition;

namespace PreProcessorAddon
{
    public class PreProcessor<RobotLanguageInterpreter,RobotLanguageSettings> : IPreProcessor where RobotLanguageInterpreter : class, IRobotLanguageInterpreter,new()
                                                                                             where RobotLanguageSettings : class,IRobotLanguageSettings,new()
    {
        #region Properties

        public string Name { get; set; }
        public string ModulID { get; set; }

        public string NameExt { get; set; }
        public string Tag { get; set; }

        IRobotLanguageSettings settings = null;

        public IRobotLanguageSettings Settings
        {
            get
            {
                // Made once on first read, so every interpreter built by ExecuteProcess shares one
                // settings object.
                if (settings==null) settings = new RobotLanguageSettings();
                return settings;
            }
        }

        RobotLanguageInterpreter interpreter = null;

        public IRobotLanguageInterpreter Interpreter
        {
            get
            {
                if (interpreter == null)
                {
                    interpreter = new RobotLanguageInterpreter();
                }
                return interpreter;
            }
        }

        #     endregion Properties

        public bool ExecuteProcess(string folderPath, string mainFile, string folderConfigPath, string configFile,out RobotProgramData robotProgramData)
        {
            var instance = new RobotLanguageInterpreter()
            {
                Settings = Settings
            };
            // Taken before Interpret runs, so the caller gets the object the interpreter holds at
            // that moment.
            robotProgramData = instance.RobotProgramData;
            return instance.Interpret(folderPath, mainFile, folderConfigPath, configFile);
        }

    }
}
