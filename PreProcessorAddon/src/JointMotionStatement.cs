using System.Collections.Generic;

namespace PreProcessorAddon
{
    /// <summary>
    /// saves the date from the move joint statement
    /// </summary>
    public class JointMotionStatement
    {
        /// <summary>
        /// name of the point
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// the points of the statement
        /// </summary>
        public List<Point> Points { get; set; }

        /// <summary>
        /// the statements behind the move joint statement
        /// </summary>
        public List<Statement> InnerStatements { get; set; } = new List<Statement>();
    }
}
