namespace PreProcessorAddon
{
    /// <summary>
    /// Marker for the add-on's own Variable types; nothing is called through it.
    /// </summary>
    public interface IVariable
    {
    }
}
