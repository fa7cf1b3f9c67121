using System.Collections.Generic;
using VisualComponents.Create3D;

namespace PreProcessorAddon
{
    /// <summary>
    /// One robot language: Interpret reads a program folder into RobotProgramData, the Set methods
    /// fill the host's statements from the parsed ones.
    /// </summary>
    public interface IRobotLanguageInterpreter
    {
        IRobotLanguageSettings Settings { set; }

        RobotProgramData RobotProgramData { get; }

        bool Interpret(string folderPath, string mainFile, string folderConfigPath, string configFile);

        void SetMotionStatements(Statement statement, IStatement item, IRobot SelectedRobot, Dictionary<string, string> ToolAndBasesName, List<string> BasesInUse, List<string> ToolsInUse);

        void SetToolStatement(Statement statement, IStatement item, IRobot SelectedRobot, Dictionary<string, string> ToolAndBasesName, List<string> ToolsInUse);

        void SetBaseStatement(Statement statement, IStatement item, IRobot SelectedRobot, Dictionary<string, string> ToolAndBasesName, List<string> BasesInUse);
    }
}
