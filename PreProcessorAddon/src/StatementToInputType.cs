/*
 * Maps each StatementType value to the matching statement interface type of the host API through
 * one switch. Any value without its own case gets the base IStatement type.
 */
using System;
using VisualComponents.Create3D;

namespace PreProcessorAddon
{
    public class StatementToInputType
    {
        public static Type GetInputType(StatementType input)
        {
            switch (input)
            {
                case StatementType.IBreakStatement:
                    return typeof(IBreakStatement);

                case StatementType.ICallStatement:
                    return typeof(ICallStatement);

                case StatementType.ICommentStatement:
                    return typeof(ICommentStatement);

                // ABBStatementCheck never returns IContinueStatement, so this case serves other
                // callers only.
                case StatementType.IContinueStatement:
                    return typeof(IContinueStatement);

                case StatementType.IDelayStatement:
                    return typeof(IDelayStatement);

                case StatementType.IHaltStatement:
                    return typeof(IHaltStatement);

                case StatementType.IIfStatement:
                    return typeof(IIfStatement);

                case StatementType.IJointMotionStatement:
                    return typeof(IJointMotionStatement);

                case StatementType.ILinearMotionStatement:
                    return typeof(ILinearMotionStatement);

                // ABBStatementCheck returns this type for a line that starts with MoveL without a
                // following space.
                case StatementType.IPathStatement:
                    return typeof(IPathStatement);

                case StatementType.IPrintStatement:
                    return typeof(IPrintStatement);

                case StatementType.IReturnStatement:
                    return typeof(IReturnStatement);

                case StatementType.ISetBaseStatement:
                    return typeof(ISetBaseStatement);

                case StatementType.ISetDigitalOutputStatement:
                    return typeof(ISetDigitalOutputStatement);

                case StatementType.ISetPropertyStatement:
                    return typeof(ISetPropertyStatement);

                case StatementType.ISetToolStatement:
                    return typeof(ISetToolStatement);

                case StatementType.IWaitDigitalInputStatement:
                    return typeof(IWaitDigitalInputStatement);

                case StatementType.IWhileStatement:
                    return typeof(IWhileStatement);

                default:
                    // ABBStatementCheck results IDefPointsToolObjects, IElseStatement,
                    // IEndIfStatement, IEndWhileStatement, IEndStatement and IStatement all land
                    // here.
                    return typeof(IStatement);
            }
        }
    }
}
