namespace PreProcessorAddon
{
    /// <summary>
    /// Value types kept by the view model's variable dictionaries; String is the default case.
    /// </summary>
    public enum DataTypeEnum
    {
        Bool,
        Int,
        Double,
        String
    }
}
