/*
 * Every statement kind an interpreter can give a parsed line, as a plain enum with no explicit
 * values: IStatement, listed first, is 0 and is what an unset StatementType field holds, and each
 * later member counts up by one in the order shown.
 */
namespace PreProcessorAddon
{
    /// <summary>
    /// Kind of an imported statement. Values named after a Create3D statement interface are mapped
    /// to it by StatementToInputType; the others only steer the interpreters.
    /// </summary>
    public enum StatementType
    {
        IStatement,
        /// <summary>
        /// After IStatement the members run in ordinal alphabetical order, so IWHENStatement sorts
        /// before IWaitDigitalInputStatement. Inserting a member shifts the number of every member
        /// after it, which matters wherever these values are stored or compared as integers.
        /// </summary>
        IBreakStatement,
        ICallStatement,
        ICommentStatement,
        IContinueStatement,
        IDefPointsToolObjects,
        IDelayStatement,
        IElseIfStatement,
        IElseStatement,
        IEndFoldStatement,
        IEndIfStatement,
        IEndStatement,
        IEndWhileIf,
        IEndWhileStatement,
        IFoldStatement,
        IHaltStatement,
        IHomeStatement,
        IIfStatement,
        IInterrupt,
        IJointMotionStatement,
        ILinearMotionStatement,
        IMNBaseStatement,
        IMNToolStatement,
        IPathStatement,
        IPosDef,
        IPrintStatement,
        IProgDef,
        IRepeatStatement,
        IReturnStatement,
        IRunStatement,
        ISetBaseStatement,
        ISetDigitalOutputStatement,
        ISetPropertyStatement,
        ISetToolStatement,
        IStartOfMotionStatement,
        IStartPosDef,
        ISubRoutineStatement,
        ISynchStatement,
        IThreadStatement,
        IToolActivate,
        ITriggerStatement,
        IUnhandeledStatement,
        IUntilStatement,
        IWHENStatement,
        IWaitDigitalInputStatement,
        IWhileStatement
    }
}
