
/*
 * Classifies one line of a FANUC program listing as a StatementType by matching fixed text
 * prefixes after the leading line number is trimmed off. The checks run in the order written and
 * the first match wins, so a line that matches none of them stays a plain IStatement.
 */
namespace PreProcessorAddon
{
    public class FANUCStatementCheck
    {
        public static StatementType GetStatementType(string Line)
        {
            StatementType result = StatementType.IStatement;
            // Drops the line number before the ':', as in "   4:  IF ...", so the prefixes below
            // start at the colon.
            Line = Line.TrimStart('0', '1', '2', '3', '4', '5', '6', '7', '8', '9');
            if (Line.StartsWith(":  IF"))
            {
                result = StatementType.IIfStatement;
            }
            else if (Line.StartsWith(":  ENDIF"))
            {
                result = StatementType.IEndIfStatement;
            }
            else if (Line.StartsWith(":  WHILE ("))
            {
                result = StatementType.IWhileStatement;
            }
            else if (Line.StartsWith(":  ENDWHILE"))
            {
                result = StatementType.IEndWhileStatement;
            }
            else if (Line.StartsWith(":  WAIT DI"))
            {
                result = StatementType.IWaitDigitalInputStatement;
            }
            else if (Line.StartsWith(":  !"))
            {
                result = StatementType.ICommentStatement;
            }
            else if (Line.StartsWith(":J"))
            {
                result = StatementType.IJointMotionStatement;
            }
            else if (Line.StartsWith(":L"))
            {
                result = StatementType.ILinearMotionStatement;
            }
            else if (Line.StartsWith(":  UTOOL_NUM"))
            {
                result = StatementType.IMNToolStatement;
            }
            else if (Line.StartsWith(":  ELSE"))
            {
                result = StatementType.IElseStatement;
            }
            else if (Line.StartsWith(":  ABORT ;"))
            {
                result = StatementType.IBreakStatement;
            }
            else if (Line.StartsWith(":  CALL"))
            {
                result = StatementType.ICallStatement;
            }
            else if (Line.StartsWith(":  WAIT"))
            {
                result = StatementType.IDelayStatement;
            }
            else if (Line.StartsWith(":  PAUSE ;"))
            {
                result = StatementType.IHaltStatement;
            }
            else if (Line.StartsWith(":  UFRAME_NUM"))
            {
                result = StatementType.IMNBaseStatement;
            }
            else if (Line.StartsWith(":  DO["))
            {
                result = StatementType.ISetDigitalOutputStatement;
            }
            else if (Line.StartsWith(":  MESSAGE"))
            {
                result = StatementType.IPrintStatement;
            }
            else if (Line.StartsWith(": $"))
            {
                result = StatementType.ISetPropertyStatement;
            }
            else if (Line.StartsWith("/END"))
            {
                result = StatementType.IEndStatement;
            }
            else if (Line.StartsWith("/PROG"))
            {
                result = StatementType.IProgDef;
            }
            else if (Line.StartsWith("/POS"))
            {
                result = StatementType.IStartPosDef;
            }
            return result;
        }
    }
}
