using System.Collections.Generic;

namespace PreProcessorAddon
{
    /// <summary>
    /// The main routine of a read program: its name, statement tree and variables.
    /// </summary>
    public class RoutineData
    {
        public string Header { get; set; }

        public List<Statement> Statements { get; private set; } = new List<Statement>();

        public List<Variable> Variables { get; private set; } = new List<Variable>();

        public void FillStatements(List<Statement> statements)
        {
            Statements = statements;
        }

        public void FillVariables(List<Variable> variables)
        {
            Variables = variables;
        }
    }
}
