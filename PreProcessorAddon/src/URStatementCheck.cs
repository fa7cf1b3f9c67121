/*
 * Classifies one line of robot script text into a StatementType by testing its start, or for the
 * last checks its content, against a fixed chain of patterns. The first match wins, so the order
 * of the checks decides overlapping cases. Lines that match nothing, and set_, modbus_ and popup(
 * lines, fall back to IStatement.
 */
using System;
using System.Linq;

namespace PreProcessorAddon
{
    public class URStatementCheck
	{
		public static StatementType GetStatementType(string Line)
        {
			var retValue = StatementType.IStatement;

			// Matching ignores case and surrounding whitespace. A null Line throws here.
			Line = Line.Trim().ToLower();

			if (Line.StartsWith("if"))
			{
				retValue = StatementType.IIfStatement;
			}
			else if (Line.StartsWith("else"))
			{
				retValue = StatementType.IElseStatement;
			}
			else if (Line.StartsWith("end"))
			{
				retValue = StatementType.IEndStatement;
			}
			else if (Line.StartsWith("elif"))
			{
				retValue = StatementType.IElseIfStatement;
			}
			else if (Line.StartsWith("thread "))
			{
				retValue = StatementType.IThreadStatement;
			}
			else if (Line.StartsWith("sync()"))
			{
				retValue = StatementType.ISynchStatement;
			}
			else if (Line.StartsWith("set_configurable_digital_out"))
			{
				retValue = StatementType.ISetDigitalOutputStatement;
			}
			else if (Line.StartsWith("set_"))
			{
				retValue = StatementType.IStatement;
			}
			else if (Line.StartsWith("modbus_"))
			{
				retValue = StatementType.IStatement;
			}
			else if (Line.StartsWith("popup("))
			{
				retValue = StatementType.IStatement;
			}
			else if (Line.StartsWith("$"))
			{
				retValue = StatementType.ICommentStatement;
			}
			else if (
				(
					Line.StartsWith("while get_configurable_digital_in(") ||
					Line.StartsWith("while not get_configurable_digital_in(")
				) &&
				(
					Line.EndsWith("):")
				)
				)
			{
				retValue = StatementType.IWaitDigitalInputStatement;
			}
			else if (Line.StartsWith("while"))
			{
				retValue = StatementType.IWhileStatement;
			}
			else if (Line.StartsWith("movej("))
			{
				retValue = StatementType.IJointMotionStatement;
			}
			else if (Line.StartsWith("movel("))
			{
				retValue = StatementType.ILinearMotionStatement;
			}
			else if (Line.StartsWith("break"))
			{
				retValue = StatementType.IBreakStatement;
			}
			else if (Line.StartsWith("sleep("))
			{
				retValue = StatementType.IDelayStatement;
			}
			else if (Line.StartsWith("halt"))
			{
				retValue = StatementType.IHaltStatement;
			}
			else if (Line.StartsWith("global "))
			{
				retValue = StatementType.ISetPropertyStatement;
			}
			else if (Line.StartsWith("def "))
			{
				retValue = StatementType.IProgDef;
			}
			else if (Line.StartsWith("return"))
			{
				retValue = StatementType.IReturnStatement;
			}
			else if (Line.StartsWith("textmsg("))
			{
				retValue = StatementType.IPrintStatement;
			}
			else if(Line.StartsWith("#"))
            {
				retValue = StatementType.ICommentStatement;
			}
			else if (Line.StartsWith("run "))
			{
				retValue = StatementType.IRunStatement;
			}
			else if (Line.Contains("="))
			{
				retValue = StatementType.ISetPropertyStatement;
			}
			else if (Line.Contains("()"))
			{
				retValue = StatementType.ICallStatement;
			}

			return retValue;
		}
	}
}
