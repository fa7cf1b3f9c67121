namespace PreProcessorAddon
{
    /// <summary>
    /// Which part of an IF block a search looks for.
    /// </summary>
    public enum IfEnum
    {
        Else,
        ElseIf,
        End
    }
}
