// Stand-in for the Visual Components host API (VisualComponents.Create3D): the program, routines and statements, only the members the add-on calls, keeping what is set.
using System;
using System.Collections.Generic;
using System.Linq;

namespace VisualComponents.Create3D
{
    public interface IStatement
    {
    }

    public interface IStatementScope
    {
        IReadOnlyList<IStatement> Statements { get; }
        IStatement AddStatement(Type type);
    }

    public interface IRoutine : IStatementScope
    {
        string Name { get; set; }
        IReadOnlyList<IProperty> Properties { get; }
        IProperty CreateProperty(Type type, PropertyConstraintType constraint, string name);
        void Clear();
    }

    public interface IProgram
    {
        IRoutine MainRoutine { get; }
        IReadOnlyList<IRoutine> Routines { get; }
        IRoutine AddRoutine(string name);
        void RemoveRoutine(IRoutine routine);
    }

    public interface IStatementPosition : IVisualObject
    {
        void SetJoints(IEnumerable<double> j);
        void SetExternalJoints(IEnumerable<double> j);
    }

    public interface IPositionStatement : IStatement
    {
        IReadOnlyList<IStatementPosition> Positions { get; }
        IRobotFrame Base { get; set; }
        IRobotFrame Tool { get; set; }
        void SetJoints(IEnumerable<double> j);
    }

    public interface IJointMotionStatement : IPositionStatement
    {
        int Configuration { get; set; }
        double JointSpeed { get; set; }
        double JointForce { get; set; }
        double AccuracyValue { get; set; }
    }

    public interface ILinearMotionStatement : IPositionStatement
    {
        double MaxSpeed { get; set; }
        double Acceleration { get; set; }
        double Deceleration { get; set; }
        double AccuracyValue { get; set; }
    }

    public interface IIfStatement : IStatement
    {
        string Condition { get; set; }
        IStatementScope ThenScope { get; }
        IStatementScope ElseScope { get; }
    }

    public interface IWhileStatement : IStatement, IStatementScope
    {
        string Condition { get; set; }
    }

    public interface ICallStatement : IStatement
    {
        IRoutine CallRoutine { get; set; }
    }

    public interface ICommentStatement : IStatement
    {
        string Comment { get; set; }
    }

    public interface IDelayStatement : IStatement
    {
        double Delay { get; set; }
    }

    public interface ISetDigitalOutputStatement : IStatement
    {
        int OutputPort { get; set; }
        bool OutputValue { get; set; }
    }

    public interface IWaitDigitalInputStatement : IStatement
    {
        int InputPort { get; set; }
        bool InputValue { get; set; }
    }

    public interface ISetPropertyStatement : IStatement
    {
        string TargetPropertyName { get; set; }
        string TargetValueExpression { get; set; }
    }

    public interface IPrintStatement : IStatement
    {
        string Message { get; set; }
    }

    public interface ISetToolStatement : IStatement
    {
        IRobotFrame Tool { get; set; }
        Matrix Position { get; set; }
        bool IsRelative { get; set; }
    }

    public interface ISetBaseStatement : IStatement
    {
        IRobotFrame Base { get; set; }
        Matrix Position { get; set; }
        bool IsRelative { get; set; }
    }

    public interface IBreakStatement : IStatement
    {
    }

    public interface IContinueStatement : IStatement
    {
    }

    public interface IHaltStatement : IStatement
    {
    }

    public interface IReturnStatement : IStatement
    {
    }

    public interface IPathStatement : IStatement
    {
    }

    /// <summary>
    /// Routines holds the sub-routines only, not MainRoutine.
    /// </summary>
    public class SimProgram : IProgram
    {
        private readonly List<IRoutine> routines = new List<IRoutine>();

        public IRoutine MainRoutine { get; } = new SimRoutine("Main");
        public IReadOnlyList<IRoutine> Routines => routines;

        public IRoutine AddRoutine(string name)
        {
            var routine = new SimRoutine(name);
            routines.Add(routine);
            return routine;
        }

        public void RemoveRoutine(IRoutine routine)
        {
            routines.Remove(routine);
        }
    }

    /// <summary>
    /// AddStatement appends a new statement implementing the given interface (typeof(IStatement)
    /// gives a plain SimStatement) and returns it; any other type throws ArgumentException.
    /// </summary>
    public class SimStatementScope : IStatementScope
    {
        private static readonly Dictionary<Type, Func<IStatement>> factories = new Dictionary<Type, Func<IStatement>>
        {
            { typeof(IStatement), () => new SimStatement() },
            { typeof(IJointMotionStatement), () => new SimJointMotionStatement() },
            { typeof(ILinearMotionStatement), () => new SimLinearMotionStatement() },
            { typeof(IIfStatement), () => new SimIfStatement() },
            { typeof(IWhileStatement), () => new SimWhileStatement() },
            { typeof(ICallStatement), () => new SimCallStatement() },
            { typeof(ICommentStatement), () => new SimCommentStatement() },
            { typeof(IDelayStatement), () => new SimDelayStatement() },
            { typeof(ISetDigitalOutputStatement), () => new SimSetDigitalOutputStatement() },
            { typeof(IWaitDigitalInputStatement), () => new SimWaitDigitalInputStatement() },
            { typeof(ISetPropertyStatement), () => new SimSetPropertyStatement() },
            { typeof(IPrintStatement), () => new SimPrintStatement() },
            { typeof(ISetToolStatement), () => new SimSetToolStatement() },
            { typeof(ISetBaseStatement), () => new SimSetBaseStatement() },
            { typeof(IBreakStatement), () => new SimBreakStatement() },
            { typeof(IContinueStatement), () => new SimContinueStatement() },
            { typeof(IHaltStatement), () => new SimHaltStatement() },
            { typeof(IReturnStatement), () => new SimReturnStatement() },
            { typeof(IPathStatement), () => new SimPathStatement() }
        };

        protected readonly List<IStatement> statements = new List<IStatement>();

        public IReadOnlyList<IStatement> Statements => statements;

        public IStatement AddStatement(Type type)
        {
            if (type == null || !factories.TryGetValue(type, out var create))
            {
                throw new ArgumentException("No stand-in statement for type " + type, nameof(type));
            }
            var statement = create();
            statements.Add(statement);
            return statement;
        }
    }

    public class SimRoutine : SimStatementScope, IRoutine
    {
        private readonly List<IProperty> properties = new List<IProperty>();

        public SimRoutine(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
        public IReadOnlyList<IProperty> Properties => properties;

        /// <summary>
        /// The constraint argument is ignored and the property is built from type and name only,
        /// whereas the host creates the property with the constraint it is given.
        /// </summary>
        public IProperty CreateProperty(Type type, PropertyConstraintType constraint, string name)
        {
            var property = new SimProperty(type, name);
            properties.Add(property);
            return property;
        }

        /// <summary>
        /// Removes the statements; the properties stay.
        /// </summary>
        public void Clear()
        {
            statements.Clear();
        }

        internal void RemoveProperty(IProperty property)
        {
            properties.Remove(property);
        }
    }

    public class SimStatement : IStatement
    {
    }

    /// <summary>
    /// The joints and external joints set on it are read back through Joints and ExternalJoints,
    /// empty until set.
    /// </summary>
    public class SimStatementPosition : IStatementPosition
    {
        public Matrix TransformationInReference { get; set; } = new Matrix();
        public double[] Joints { get; private set; } = new double[0];
        public double[] ExternalJoints { get; private set; } = new double[0];

        public void SetJoints(IEnumerable<double> j)
        {
            Joints = j.ToArray();
        }

        public void SetExternalJoints(IEnumerable<double> j)
        {
            ExternalJoints = j.ToArray();
        }
    }

    /// <summary>
    /// One position; SetJoints sets that position's joints. Base and Tool are null until set.
    /// </summary>
    public abstract class SimPositionStatement : SimStatement, IPositionStatement
    {
        public IReadOnlyList<IStatementPosition> Positions { get; } = new IStatementPosition[] { new SimStatementPosition() };
        public IRobotFrame Base { get; set; }
        public IRobotFrame Tool { get; set; }

        public void SetJoints(IEnumerable<double> j)
        {
            Positions[0].SetJoints(j);
        }
    }

    public class SimJointMotionStatement : SimPositionStatement, IJointMotionStatement
    {
        public int Configuration { get; set; }
        public double JointSpeed { get; set; }
        public double JointForce { get; set; }
        public double AccuracyValue { get; set; }
    }

    public class SimLinearMotionStatement : SimPositionStatement, ILinearMotionStatement
    {
        public double MaxSpeed { get; set; }
        public double Acceleration { get; set; }
        public double Deceleration { get; set; }
        public double AccuracyValue { get; set; }
    }

    public class SimIfStatement : SimStatement, IIfStatement
    {
        public string Condition { get; set; }
        public IStatementScope ThenScope { get; } = new SimStatementScope();
        public IStatementScope ElseScope { get; } = new SimStatementScope();
    }

    public class SimWhileStatement : SimStatementScope, IWhileStatement
    {
        public string Condition { get; set; }
    }

    public class SimCallStatement : SimStatement, ICallStatement
    {
        public IRoutine CallRoutine { get; set; }
    }

    public class SimCommentStatement : SimStatement, ICommentStatement
    {
        public string Comment { get; set; }
    }

    public class SimDelayStatement : SimStatement, IDelayStatement
    {
        public double Delay { get; set; }
    }

    public class SimSetDigitalOutputStatement : SimStatement, ISetDigitalOutputStatement
    {
        public int OutputPort { get; set; }
        public bool OutputValue { get; set; }
    }

    public class SimWaitDigitalInputStatement : SimStatement, IWaitDigitalInputStatement
    {
        public int InputPort { get; set; }
        public bool InputValue { get; set; }
    }

    public class SimSetPropertyStatement : SimStatement, ISetPropertyStatement
    {
        public string TargetPropertyName { get; set; }
        public string TargetValueExpression { get; set; }
    }

    public class SimPrintStatement : SimStatement, IPrintStatement
    {
        public string Message { get; set; }
    }

    public class SimSetToolStatement : SimStatement, ISetToolStatement
    {
        public IRobotFrame Tool { get; set; }
        public Matrix Position { get; set; } = new Matrix();
        public bool IsRelative { get; set; }
    }

    public class SimSetBaseStatement : SimStatement, ISetBaseStatement
    {
        public IRobotFrame Base { get; set; }
        public Matrix Position { get; set; } = new Matrix();
        public bool IsRelative { get; set; }
    }

    public class SimBreakStatement : SimStatement, IBreakStatement
    {
    }

    public class SimContinueStatement : SimStatement, IContinueStatement
    {
    }

    public class SimHaltStatement : SimStatement, IHaltStatement
    {
    }

    public class SimReturnStatement : SimStatement, IReturnStatement
    {
    }

    public class SimPathStatement : SimStatement, IPathStatement
    {
    }
}
