namespace PreProcessorAddon
{
    /// <summary>
    /// Marker for the add-on's own Setting types; nothing is called through it.
    /// </summary>
    public interface ISetting
    {
    }
}
