namespace PreProcessorAddon
{
    /// <summary>
    /// Keyword whose length ConditionHelper cuts off a condition line.
    /// </summary>
    public enum ConditionEnum
    {
        While,
        If,
        Elif
    }
}
