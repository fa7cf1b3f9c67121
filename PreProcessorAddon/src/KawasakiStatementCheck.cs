/*
 * Maps one line of robot program text to a StatementType by testing it against a fixed chain of
 * prefix and substring rules. The first rule that matches decides the type, and any line that
 * matches no rule falls back to a generic statement. No state is kept between calls.
 */
using System;
using System.Linq;
using System.Windows.Controls;

namespace PreProcessorAddon
{
    public class KawasakiStatementCheck
    {
        /// <summary>
        /// Line must not be null, since StartsWith is called on it directly; leading spaces are not
        /// trimmed, so an indented line can only match the Contains rules or the default.
        /// </summary>
        public static StatementType GetStatementType(string Line)
        {
            // Default for lines no rule matches, including the empty string.
            StatementType type = StatementType.IStatement;

            // Order matters because StartsWith is case-sensitive and the first hit wins. For
            // example, "ENDIF" is tested before "END", so "ENDIF" gives IEndIfStatement while a
            // bare "END" gives IEndWhileIf. The two Contains rules only apply when no earlier
            // prefix matched. ".PROGRAM", ".END" and ".JOINTS" come before the catch-all "." rule.
            // "speed" and "accuracy" must be lowercase to match.
            if (Line.StartsWith("IF")) type = StatementType.IIfStatement;

            else if (Line.StartsWith("ELSE")) type = StatementType.IElseStatement;

            else if (Line.StartsWith("ENDIF")) type = StatementType.IEndIfStatement;

            else if (Line.StartsWith("WHILE")) type = StatementType.IWhileStatement;

            else if (Line.StartsWith("END")) type = StatementType.IEndWhileIf;

            else if (Line.StartsWith("SWAIT")) type = StatementType.IWaitDigitalInputStatement;

            else if (Line.StartsWith(";")) type = StatementType.ICommentStatement;

            else if (Line.StartsWith("JMOVE")) type = StatementType.IJointMotionStatement;

            else if (Line.StartsWith("LMOVE")) type = StatementType.ILinearMotionStatement;

            else if (Line.StartsWith("speed") || Line.StartsWith("accuracy")) type = StatementType.IStartOfMotionStatement;

            else if (Line.StartsWith("BREAK")) type = StatementType.IBreakStatement;

            else if (Line.StartsWith("CALL")) type = StatementType.ICallStatement;

            else if (Line.StartsWith("DELAY")) type = StatementType.IDelayStatement;

            else if (Line.StartsWith("HALT")) type = StatementType.IHaltStatement;

            else if (Line.StartsWith("RETURN")) type = StatementType.IReturnStatement;

            else if (Line.Contains(":=[FALSE,TRUE,"))type = StatementType.ISetBaseStatement;

            else if (Line.StartsWith("SIGNAL")) type = StatementType.ISetDigitalOutputStatement;

            else if (Line.Contains(":=[TRUE,[[")) type = StatementType.ISetToolStatement;

            else if (Line.StartsWith("PRINT")) type = StatementType.IPrintStatement;

            else if (Line.StartsWith("POINT")) type = StatementType.IDefPointsToolObjects;

            else if (Line.StartsWith("HOME")) type = StatementType.IHomeStatement;

            else if (Line.StartsWith(".PROGRAM")) type = StatementType.IProgDef;

            else if (Line.StartsWith(".END")) type = StatementType.IEndStatement;

            else if (Line.StartsWith(".JOINTS")) type = StatementType.IStartPosDef;

            else if (Line.StartsWith("TOOL ")) type = StatementType.IToolActivate;

            else if (Line.StartsWith("#p")) type = StatementType.IPosDef;

            else if (Line.StartsWith(".")) type = StatementType.ISetPropertyStatement;

            return type;
        }
    }
}
