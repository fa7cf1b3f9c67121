using Lanlarel.Localize;
using System;

namespace PreProcessorAddon
{
    /// <summary>
    /// Plain data holder for one setting; Type names the value's type, for example typeof(Boolean)
    /// in KUKASettings.
    /// </summary>
    public class Setting : ISetting
    {

        #region Properties

        /// <summary>
        /// Name of variable
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Description of variable for tooltip
        /// </summary>
        public string Description { get; set; } 

        /// <summary>
        /// Data Type
        /// </summary>
        public Type Type { get; set; }

     

        #endregion Properties
    }
}
