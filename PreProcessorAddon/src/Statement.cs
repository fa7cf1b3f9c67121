/*
 * Holds one program statement as a mutable node: a StatementType, optional scalar fields, and
 * child statement lists that let statements nest into a tree.
 */
using System.Collections.Generic;
using VisualComponents.Create3D;

namespace PreProcessorAddon
{
    public class Statement
    {
        /// <summary>
        /// Every list property starts as an empty list rather than null, so callers can add to it
        /// at once; a setter can still replace it with null.
        /// </summary>
        public List<Statement> InnerStatements { get; set; } = new List<Statement>();


        public List<IProperty> Properties { get; set; } = new List<IProperty>();
        public List<Point> Points { get; set; } = new List<Point>();

        public List<Statement> ThenStatements { get; set; } = new List<Statement>();
        public List<Statement> ElseStatements { get; set; } = new List<Statement>();

        public Statement() { }

        public Statement(StatementType type)
        {
            StatementType = type;
        }

        /// <summary>
        /// The parameterless constructor leaves this at the enum's default zero value.
        /// </summary>
        public StatementType StatementType { get; set; }

        public string Instruction { get; set; }

        public bool Condition { get; set; }

        public int Port { get; set; }

        public string Target { get; set; }

        public string Value { get; set; }

        public string FolderPath { get; set; }

        public string Origin { get; set; }

        public bool HasTool { get; set; }

        public string ActiveTool { get; set; }

        public bool IsHomePoint { get; set; }

        public string TypeOfValue { get; set; }

        public string RoutineName { get; set; }
    }
}
