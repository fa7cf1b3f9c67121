/*
 * Carries a written event's level, message and exception to OnLog subscribers.
 */
using System;
using log4net.Core;

namespace Lanlarel.Logging
{
    public class LogEventArgs : EventArgs
    {
        public object Message { get; set; }
        public Exception Exception { get; set; }
        public Level Level { get; set; }
    }
}
