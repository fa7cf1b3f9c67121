namespace PreProcessorAddon
{
    /// <summary>
    /// Marker for the add-on's own Point types; nothing is called through it.
    /// </summary>
    public interface IPoint
    {
    }
}
