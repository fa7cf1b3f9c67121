using VisualComponents.Create3D;

namespace PreProcessorAddon
{
    /// <summary>
    /// All values are held as text and are not parsed here. Type is a type name string, not a
    /// System.Type.
    /// </summary>
    public class Variable : IVariable
    {
        /// <summary>
        /// name of this variable
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// type of the property like double or string
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// value to be set on this variable
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// folderpath of this variable
        /// </summary>
        public string FolderPath { get; set; }

        /// <summary>
        /// is this variable defined in the main file
        /// </summary>
        public bool IsMain { get; set; }

        /// <summary>
        /// does the target needs to be global
        /// </summary>
        public bool TargetIsGlobal { get; set; }

        /// <summary>
        /// does the value needs to be global
        /// </summary>
        public bool ValueIsGlobal { get; set; }

        /// <summary>
        /// the routine where this variable gets defined
        /// </summary>
        public string RoutineName { get; set; }
    }
}
