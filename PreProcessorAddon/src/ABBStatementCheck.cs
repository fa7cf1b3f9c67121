/*
 * Classifies one line of robot program text as a StatementType by testing prefixes and substrings
 * in a fixed order and returning the first match, or IStatement when nothing matches. The one
 * static method keeps no state, so it can be called on any line in any order. Matching is
 * case-sensitive and the line is not trimmed, so leading spaces make every StartsWith test fail.
 * Only the Contains and EndsWith tests still work on such a line.
 */
using System;
using VisualComponents.Create3D;

namespace PreProcessorAddon
{
    public class ABBStatementCheck
    {
        /// <summary>
        /// analyzing the statement line and returning the type inside the StatementType enum
        /// </summary>
        /// <param name="Line"></param>
        /// <returns></returns>
        public static StatementType GetStatementType(string Line)
        {
            // Default result when no branch matches; a null Line throws on the first StartsWith
            // call.
            var type = StatementType.IStatement;
            if (Line.StartsWith("IF"))
            {
                type = StatementType.IIfStatement;
            }
            else if (Line.StartsWith("PERS"))
            {
                // Checked early, so a PERS line that also holds a base or tool pattern is
                // classified here, not by the later Contains tests.
                type = StatementType.IDefPointsToolObjects;
            }
            else if (Line.StartsWith("ELSE"))
            {
                type = StatementType.IElseStatement;
            }
            else if (Line.StartsWith("ENDIF"))
            {
                // ENDIF does not start with ELSE, so the ELSE test above never takes these lines.
                type = StatementType.IEndIfStatement;
            }
            else if (Line.StartsWith("WHILE"))
            {
                type = StatementType.IWhileStatement;
            }
            else if (Line.StartsWith("ENDWHILE"))
            {
                type = StatementType.IEndWhileStatement;
            }
            else if (Line.StartsWith("WaitDI di"))
            {
                type = StatementType.IWaitDigitalInputStatement;
            }
            else if (Line.StartsWith("!"))
            {
                type = StatementType.ICommentStatement;
            }
            else if (Line.StartsWith("MoveJ "))
            {
                type = StatementType.IJointMotionStatement;
            }
            else if (Line.StartsWith("MoveL "))
            {
                type = StatementType.ILinearMotionStatement;
            }
            else if (Line.StartsWith("Break;"))
            {
                // Needs the exact text Break; with the semicolon directly after it.
                type = StatementType.IBreakStatement;
            }
            else if (Line.StartsWith("WaitTime"))
            {
                type = StatementType.IDelayStatement;
            }
            else if (Line.StartsWith("Stop"))
            {
                type = StatementType.IHaltStatement;
            }
            else if (Line.StartsWith("MoveL"))
            {
                // Only reached by lines that begin with MoveL without a following space, because
                // the "MoveL " branch above takes all the others.
                type = StatementType.IPathStatement;
            }
            else if (Line.StartsWith("RETURN"))
            {
                type = StatementType.IReturnStatement;
            }
            else if (Line.Contains(":=[FALSE,TRUE,\"\",[["))
            {
                // Tested before the general := branch, so a line with this pattern counts as a
                // base setting rather than a property assignment.
                type = StatementType.ISetBaseStatement;
            }
            else if (Line.StartsWith("SetDO do"))
            {
                type = StatementType.ISetDigitalOutputStatement;
            }
            else if (Line.Contains(":=[TRUE,[["))
            {
                // Also ahead of the general := test, so a line with this tool pattern is not
                // classified as a property assignment.
                type = StatementType.ISetToolStatement;
            }
            else if (Line.StartsWith("TPWrite"))
            {
                type = StatementType.IPrintStatement;
            }
            else if (Line.StartsWith("ENDPROC"))
            {
                type = StatementType.IEndStatement;
            }
            else if (Line.Contains(":="))
            {
                // Catches every remaining assignment that the base and tool patterns above did not
                // match.
                type = StatementType.ISetPropertyStatement;
            }
            else if (Line.EndsWith(";"))
            {
                // Last resort: any other line ending in a semicolon is a call; a trailing space or
                // text after the semicolon sends it to the default.
                type = StatementType.ICallStatement;
            }

            return type;
        }
    }
}
