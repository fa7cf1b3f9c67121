namespace PreProcessorAddon
{
    /// <summary>
    /// Marker for the add-on's own RobotLanguageSettings types; nothing is called through it.
    /// </summary>
    public interface IRobotLanguageSettings
    {
    }
}
