/*
 * Static entry point that hands out Log4NetLog wrappers over log4net loggers named for a type,
 * loads log4net XML configuration, and hosts the OnLog event each wrapper raises after writing an
 * event.
 */
using System;
using System.IO;
using System.Reflection;
using log4net.Config;
using log4net.Core;

namespace Lanlarel.Logging
{
	public class LogManager
	{
		public static ILog GetLog<T>()
		{
			return GetLogIntern(typeof(T));
		}

		public static ILog GetLog(Type t)
		{
			return GetLogIntern(t);
		}

		public static event EventHandler<LogEventArgs> OnLog;

		private static ILog GetLogIntern(Type t)
		{
			var log4Netlogger = LoggerManager.GetLogger(Assembly.GetCallingAssembly(), t);
			return new Log4NetLog(log4Netlogger, OnLog);
		}

		public static void ConfigureFromConfig()
		{
		    XmlConfigurator.Configure();
		}

		public static void ConfigureFromConfig(FileInfo configFile)
		{
		    XmlConfigurator.Configure(configFile);
		}

		internal static void RaiseEvent(object sender, LogEventArgs logEventArgs)
		{
			// With no subscribers nothing is called.
			OnLog?.Invoke(sender, logEventArgs);
		}
	}
}
