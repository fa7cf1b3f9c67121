/*
 * Holds a linear move's name, its points and its nested statements; the nested list starts out
 * empty.
 */
using System.Collections.Generic;

namespace PreProcessorAddon
{
    public class LinearMotionStatement
    {
        public string Name { get; set; }

        public List<Point> Points { get; set; }

        public List<Statement> InnerStatements { get; set; } = new List<Statement>();
    }
}
