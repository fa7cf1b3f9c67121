/*
 * Classifies one program line into a StatementType. A single static method runs the line through a
 * fixed chain of prefix and content tests, and the first test that matches sets the result, so the
 * order of the branches is part of the behaviour. The class holds no state, and a null line throws
 * at the first ToLower call.
 */
using System;
using System.Linq;

namespace PreProcessorAddon
{
    /// <summary>
    /// Has no fields; GetStatementType is the only member and is static.
    /// </summary>
    public class KUKAStatementCheck
    {
        /// <summary>
        /// Only the control keywords, "when" and "interrupt" ignore case. Unmatched lines stay
        /// IStatement.
        /// </summary>
        public static StatementType GetStatementType(string Line)
        {
            // This is the fallback when no branch matches. An empty string ends here because every
            // prefix test, the "END" equality, the "when" split and the '=' test all fail for it.
            StatementType type = StatementType.IStatement;

            // A line such as "IF $IN[1] THEN" is caught here before any later test runs.
            if (Line.ToLower().StartsWith("if")) type = StatementType.IIfStatement;

            else if (Line.ToLower().StartsWith("else")) type = StatementType.IElseStatement;

            else if (Line.ToLower().StartsWith("endif")) type = StatementType.IEndIfStatement;

            else if (Line.ToLower().StartsWith("while")) type = StatementType.IWhileStatement;

            else if (Line.ToLower().StartsWith("endwhile")) type = StatementType.IEndWhileStatement;

            else if (Line.StartsWith("WAIT FOR $IN[")) type = StatementType.IWaitDigitalInputStatement;

            else if (Line.StartsWith(";FOLD PTP") || Line.StartsWith(";FOLD SPTP")) type = StatementType.IJointMotionStatement;

            else if (Line.StartsWith(";FOLD LIN") || Line.StartsWith(";FOLD SLIN")) type = StatementType.ILinearMotionStatement;

            else if (Line.StartsWith(";FOLD TRIGGER") || Line.StartsWith("TRIGGER")) type = StatementType.ITriggerStatement;

            else if (Line.StartsWith(";ENDFOLD")) type = StatementType.IEndFoldStatement;

            else if (Line.StartsWith("EXIT")) type = StatementType.IBreakStatement;

            else if (Line.StartsWith("WAIT SEC")) type = StatementType.IDelayStatement;

            else if (Line.StartsWith("HALT")) type = StatementType.IHaltStatement;

            else if (Line.StartsWith("FOLD LIN")) type = StatementType.IPathStatement;

            else if (Line.StartsWith("RETURN")) type = StatementType.IReturnStatement;

            else if (Line.StartsWith("BASE_DATA")) type = StatementType.ISetBaseStatement;

            else if (Line.StartsWith(";FOLD OUT")) type = StatementType.ISetDigitalOutputStatement;

            else if (Line.StartsWith("TOOL_DATA")) type = StatementType.ISetToolStatement;

            else if (Line.StartsWith("DEF")) type = StatementType.ISubRoutineStatement;

            else if (Line == "END") type = StatementType.IEndStatement;

            else if (Line.StartsWith("CONTINUE")) type = StatementType.IContinueStatement;

            else if (Line.StartsWith("REPEAT")) type = StatementType.IRepeatStatement;

            else if (Line.StartsWith("UNTIL")) type = StatementType.IUntilStatement;

            else if (!Line.StartsWith(";") && Line.ToLower().Split(' ').Contains("when")) type = StatementType.IWHENStatement;

            else if (Line.ToLower().StartsWith("interrupt")) type = StatementType.IInterrupt;

            else if (Line.EndsWith("()")) type = StatementType.ICallStatement;

            else if (Line.StartsWith(";FOLD SCIRC") || Line.StartsWith("CIRC") || Line.StartsWith("SCIRC") || Line.StartsWith(";FOLD CIRC") || Line.StartsWith("SPLINE") || Line.StartsWith(";FOLD SPLINE")) //For Circ und Spline Movements
            {
                // These circular and spline forms must be tested before the generic ";FOLD" and
                // ";" branches below. Otherwise ";FOLD SCIRC ..." would be classed as
                // IFoldStatement.
                type = StatementType.IUnhandeledStatement;
            }

            else if(Line.StartsWith(";FOLD")) type = StatementType.IFoldStatement;

            else if (Line.StartsWith(";")) type = StatementType.ICommentStatement;

            else if (!Line.Contains("Unhandled statement") && Line.Contains('=')) type = StatementType.ISetPropertyStatement;

            // Example: "wait sec 1" misses the case-sensitive "WAIT SEC" test, has no '=', and so
            // returns IStatement. "$OUT[2]=TRUE" passes every earlier test and is returned as
            // ISetPropertyStatement.
            return type;
        }
    }
}
