// Stand-in for the Visual Components host API (VisualComponents.Create3D): the robot, its controller, frames, executor and component, only the members the add-on calls, keeping what is set.
using System;
using System.Collections.Generic;
using System.Linq;

namespace VisualComponents.Create3D
{
    public enum RobotFrameIpoMode
    {
        AxisAbsolute,
        BaseAbsolute,
        ToolAbsolute
    }

    public enum PropertyConstraintType
    {
        Unlimited
    }

    public interface IVisualObject
    {
        Matrix TransformationInReference { get; set; }
    }

    public interface IRobotFrame : IVisualObject
    {
        string Name { get; set; }
        RobotFrameIpoMode IpoMode { get; set; }
    }

    public interface IProperty
    {
        string Name { get; }
        object Value { get; set; }
    }

    public interface IRobot
    {
        string Name { get; }
        IRobotController RobotController { get; }
        IRobotExecutor Executor { get; }
        ISimComponent Component { get; }
    }

    public interface IServoController
    {
        IReadOnlyList<double> ExternalJoints { get; }
        void SetJointValues(IEnumerable<double> values);
    }

    public interface IRobotController : IServoController
    {
        IReadOnlyList<IRobotFrame> Tools { get; }
        IReadOnlyList<IRobotFrame> Bases { get; }
        Matrix ToolCenterPoint { get; }
        IRobotFrame CreateTool(string name);
        IRobotFrame CreateBase(string name);
        void DeleteTool(IRobotFrame tool);
        void DeleteBase(IRobotFrame robotBase);
    }

    public interface IRobotExecutor
    {
        IProgram Program { get; }
        void DeleteProperty(IProperty property);
    }

    public interface ISimComponent
    {
        IReadOnlyList<IProperty> Properties { get; }
        IProperty CreateProperty(Type type, PropertyConstraintType constraint, string name);
        void DeleteProperty(IProperty property);
    }

    /// <summary>
    /// A robot with a fresh controller, executor (with an empty program) and component. All three
    /// can be replaced.
    /// </summary>
    public class SimRobot : IRobot
    {
        public SimRobot(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
        public IRobotController RobotController { get; set; } = new SimRobotController();
        public IRobotExecutor Executor { get; set; } = new SimRobotExecutor();
        public ISimComponent Component { get; set; } = new SimComponent();
    }

    /// <summary>
    /// No kinematics: SetJointValues only keeps the values (read back through JointValues), and
    /// ToolCenterPoint is whatever was set, identity at first.
    /// </summary>
    public class SimRobotController : IRobotController
    {
        private readonly List<IRobotFrame> tools = new List<IRobotFrame>();
        private readonly List<IRobotFrame> bases = new List<IRobotFrame>();

        public SimRobotController(int externalJointCount = 0)
        {
            ExternalJoints = new double[externalJointCount];
        }

        public IReadOnlyList<IRobotFrame> Tools => tools;
        public IReadOnlyList<IRobotFrame> Bases => bases;
        public IReadOnlyList<double> ExternalJoints { get; }
        public Matrix ToolCenterPoint { get; set; } = new Matrix();
        public double[] JointValues { get; private set; } = new double[0];

        public void SetJointValues(IEnumerable<double> values)
        {
            JointValues = values.ToArray();
        }

        public IRobotFrame CreateTool(string name)
        {
            var frame = new SimRobotFrame(name);
            tools.Add(frame);
            return frame;
        }

        public IRobotFrame CreateBase(string name)
        {
            var frame = new SimRobotFrame(name);
            bases.Add(frame);
            return frame;
        }

        public void DeleteTool(IRobotFrame tool)
        {
            tools.Remove(tool);
        }

        public void DeleteBase(IRobotFrame robotBase)
        {
            bases.Remove(robotBase);
        }
    }

    public class SimRobotFrame : IRobotFrame
    {
        public SimRobotFrame(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
        public RobotFrameIpoMode IpoMode { get; set; }
        public Matrix TransformationInReference { get; set; } = new Matrix();
    }

    /// <summary>
    /// DeleteProperty removes the property from whichever routine of the program holds it.
    /// </summary>
    public class SimRobotExecutor : IRobotExecutor
    {
        public IProgram Program { get; set; } = new SimProgram();

        public void DeleteProperty(IProperty property)
        {
            if (Program == null)
            {
                return;
            }
            foreach (var routine in new[] { Program.MainRoutine }.Concat(Program.Routines).OfType<SimRoutine>())
            {
                routine.RemoveProperty(property);
            }
        }
    }

    public class SimComponent : ISimComponent
    {
        private readonly List<IProperty> properties = new List<IProperty>();

        public IReadOnlyList<IProperty> Properties => properties;

        public IProperty CreateProperty(Type type, PropertyConstraintType constraint, string name)
        {
            var property = new SimProperty(type, name);
            properties.Add(property);
            return property;
        }

        public void DeleteProperty(IProperty property)
        {
            properties.Remove(property);
        }
    }

    /// <summary>
    /// Value is kept exactly as set, with no conversion to PropertyType; it is null at first.
    /// </summary>
    public class SimProperty : IProperty
    {
        public SimProperty(Type propertyType, string name)
        {
            PropertyType = propertyType;
            Name = name;
        }

        public string Name { get; }
        public Type PropertyType { get; }
        public object Value { get; set; }
    }
}
