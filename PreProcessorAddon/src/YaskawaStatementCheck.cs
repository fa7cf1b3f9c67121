/*
 * Maps one program line to a StatementType by testing fixed prefixes in a set order. The class
 * keeps no state, so its one static method can be called on any line at any time.
 */
namespace PreProcessorAddon
{
    public class YaskawaStatementCheck
    {
        /// <summary>
        /// Classifies a JBI line by its first matching prefix, case-sensitive. ENDIF and ENDWHILE
        /// are tested before END, and an assignment "name=value" only after every keyword whose
        /// line also holds "=". Anything else stays IStatement.
        /// </summary>
        public static StatementType GetStatementType(string Line)
        {
            // A line that matches no test keeps this value, and so does an empty line. A null line
            // throws at the first StartsWith.
            StatementType type = StatementType.IStatement;

            // Only the first matching test counts, so a longer keyword that shares a prefix with
            // an earlier one never gets its own type. A line "ELSEIF x" stops at the ELSE test and
            // gives IElseStatement, and "RETURN" gives IReturnStatement. A bare "IF" with no
            // following space matches nothing and stays IStatement. "TIMER T=0.5" gives
            // IDelayStatement rather than ISetPropertyStatement.
            if (Line.StartsWith("//NAME")) type = StatementType.IProgDef;

            else if (Line.StartsWith("'")) type = StatementType.ICommentStatement;

            else if (Line.StartsWith("MOVJ")) type = StatementType.IJointMotionStatement;

            else if (Line.StartsWith("MOVL")) type = StatementType.ILinearMotionStatement;

            else if (Line.StartsWith("CALL JOB:")) type = StatementType.ICallStatement;

            else if (Line.StartsWith("DOUT OT#(")) type = StatementType.ISetDigitalOutputStatement;

            else if (Line.StartsWith("WAIT IN#(")) type = StatementType.IWaitDigitalInputStatement;

            else if (Line.StartsWith("TIMER T=")) type = StatementType.IDelayStatement;

            else if (Line.StartsWith("MSG")) type = StatementType.IPrintStatement;

            else if (Line.StartsWith("PAUSE")) type = StatementType.IHaltStatement;

            else if (Line.StartsWith("RET")) type = StatementType.IReturnStatement;

            else if (Line.StartsWith("IF ")) type = StatementType.IIfStatement;

            else if (Line.StartsWith("ELSE")) type = StatementType.IElseStatement;

            else if (Line.StartsWith("ENDIF")) type = StatementType.IEndIfStatement;

            else if (Line.StartsWith("WHILE")) type = StatementType.IWhileStatement;

            else if (Line.StartsWith("ENDWHILE")) type = StatementType.IEndWhileStatement;

            else if (Line.StartsWith("END")) type = StatementType.IEndStatement;

            else if (Line.StartsWith("SETTOOL")) type = StatementType.ISetToolStatement;

            else if (Line.StartsWith("MFRAME")) type = StatementType.ISetBaseStatement;

            else if (Line.Contains("=")) type = StatementType.ISetPropertyStatement;

            return type;
        }
    }
}
