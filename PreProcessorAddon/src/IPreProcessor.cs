namespace PreProcessorAddon
{
    /// <summary>
    /// A robot language as the view model offers it: its names, licence module and interpreter.
    /// </summary>
    public interface IPreProcessor
    {
        string Name { get; }
        string ModulID { get; }
        string Tag { get; }
        IRobotLanguageInterpreter Interpreter { get; }

        bool ExecuteProcess(string folderPath, string mainFile, string folderConfigPath, string configFile, out RobotProgramData robotProgramData);
    }
}
