// Stand-in for the Visual Components host API (VisualComponents.Create3D): the application services the add-on resolves through IoC, interfaces only.
using System;

namespace VisualComponents.Create3D
{
    public interface IApplication
    {
        event EventHandler MainWindowShown;
    }

    public interface IContext
    {
        string Id { get; }
    }

    public interface IApplicationContext
    {
        event EventHandler ContextChanged;
        IContext Current { get; }
    }

    public class ActiveRobotChangeEventArgs : EventArgs
    {
        public ActiveRobotChangeEventArgs(IRobot currentRobot)
        {
            CurrentRobot = currentRobot;
        }

        public IRobot CurrentRobot { get; }
    }

    public interface ITeachContext
    {
        event EventHandler<ActiveRobotChangeEventArgs> ActiveRobotChanged;
    }

    public interface IRenderService
    {
        void RequestRender();
    }

    public interface IMessageService
    {
        void ClearMessages();
    }
}
