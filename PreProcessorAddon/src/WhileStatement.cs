namespace PreProcessorAddon
{
    /// <summary>
    /// Saving the data of a while
    /// </summary>
    public class WhileStatement
    {
        /// <summary>
        /// while condition
        /// </summary>
        public string Condition { get; set; }
    }
}
