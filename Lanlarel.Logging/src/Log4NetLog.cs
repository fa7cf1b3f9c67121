/*
 * Adapts a log4net ILogger to the ILog interface: each level method passes the repository's own
 * Level object, an optional message and an optional exception to one private Log helper. Formatted
 * overloads wrap the pattern and arguments in a SystemStringFormat with the current culture, so an
 * object rather than a finished string is passed on. Each event that is actually written is then
 * announced through LogManager.RaiseEvent, so OnLog subscribers see the same level, message and
 * exception.
 */
using System;
using System.Globalization;
using log4net;
using log4net.Core;
using log4net.Util;

namespace Lanlarel.Logging
{
	/// <summary>
	/// Logger for log4net.
	/// </summary>
	public sealed class Log4NetLog : ILog
	{
		private readonly ILogger logger;
		private readonly Level levelDebug;
		private readonly Level levelInfo;
		private readonly Level levelWarn;
		private readonly Level levelError;
		private readonly Level levelFatal;
		private readonly EventHandler<LogEventArgs> onLog;

		public Log4NetLog(ILogger logger, EventHandler<LogEventArgs> onLog)
		{
			this.logger = logger;
			this.onLog = onLog;
			var levelMap = logger.Repository.LevelMap;
			// Levels come from the repository's level map rather than the static Level constants,
			// so a repository that redefines a level by name is honoured; LookupWithDefault adds
			// and returns the given constant when that name is not mapped.
			this.levelDebug = levelMap.LookupWithDefault(Level.Debug);
			this.levelInfo = levelMap.LookupWithDefault(Level.Info);
			this.levelWarn = levelMap.LookupWithDefault(Level.Warn);
			this.levelError = levelMap.LookupWithDefault(Level.Error);
			this.levelFatal = levelMap.LookupWithDefault(Level.Fatal);
		}

		/// <summary>
		/// Tests the same mapped level object that Log checks first, so this answers exactly the
		/// question Log asks before writing.
		/// </summary>
		public bool IsDebugEnabled { get { return logger.IsEnabledFor(levelDebug); } }

		public bool IsInfoEnabled { get { return logger.IsEnabledFor(levelInfo); } }

		public bool IsWarnEnabled { get { return logger.IsEnabledFor(levelWarn); } }

		public bool IsErrorEnabled { get { return logger.IsEnabledFor(levelError); } }

		public bool IsFatalEnabled { get { return logger.IsEnabledFor(levelFatal); } }

		public string Name { get { return this.logger.Name; } }

		#region Debug

		/// <summary>Log a Debug message and exception</summary>
		/// <param name="ex">the exception to log, including its stack trace</param>
		/// <remarks>Pass the <see cref="Exception"/> instance that is going to be logged. This will cause the <see cref="Exception"/> stack trace to be logged.</remarks>
		public void Debug(Exception ex)
		{
			// Log keeps an empty message when an exception is present, so the exception is still
			// written; with a null exception this call is silently dropped.
			Log(logger, levelDebug, string.Empty, ex);
		}

		public void Debug(string message)
		{
			Log(logger, levelDebug, message);
		}

		public void Debug(Exception ex, string message)
		{
			Log(logger, levelDebug, message, ex);
		}

		public void Debug(string formatMessage, params object[] formatMessageArgs)
		{
			// A SystemStringFormat is not a string, so Log's empty-message check never drops it,
			// even when the format is empty.
			Log(logger, levelDebug, new SystemStringFormat(CultureInfo.CurrentCulture, formatMessage, formatMessageArgs));
		}

		public void Debug(Exception ex, string formatMessage, params object[] formatMessageArgs)
		{
			Log(logger, levelDebug, new SystemStringFormat(CultureInfo.CurrentCulture, formatMessage, formatMessageArgs), ex);
		}

		#endregion
		#region Info

		public void Info(Exception ex)
		{
			Log(logger, levelInfo, string.Empty, ex);
		}

		public void Info(string message)
		{
			Log(logger, levelInfo, message);
		}

		public void Info(Exception ex, string message)
		{
			Log(logger, levelInfo, message, ex);
		}

		public void Info(string formatMessage, params object[] formatMessageArgs)
		{
			Log(logger, levelInfo, new SystemStringFormat(CultureInfo.CurrentCulture, formatMessage, formatMessageArgs));
		}

		public void Info(Exception ex, string formatMessage, params object[] formatMessageArgs)
		{
			Log(logger, levelInfo, new SystemStringFormat(CultureInfo.CurrentCulture, formatMessage, formatMessageArgs), ex);
		}

		#endregion
		#region Warn

		public void Warn(Exception ex)
		{
			Log(logger, levelWarn, string.Empty, ex);
		}

		public void Warn(string message)
		{
			Log(logger, levelWarn, message);
		}

		public void Warn(Exception ex, string message)
		{
			Log(logger, levelWarn, message, ex);
		}

		public void Warn(string formatMessage, params object[] formatMessageArgs)
		{
			Log(logger, levelWarn, new SystemStringFormat(CultureInfo.CurrentCulture, formatMessage, formatMessageArgs));
		}

		public void Warn(Exception ex, string formatMessage, params object[] formatMessageArgs)
		{
			Log(logger, levelWarn, new SystemStringFormat(CultureInfo.CurrentCulture, formatMessage, formatMessageArgs), ex);
		}

		#endregion
		#region Error

		public void Error(Exception ex)
		{
			Log(logger, levelError, string.Empty, ex);
		}

		public void Error(string message)
		{
			Log(logger, levelError, message);
		}

		public void Error(Exception ex, string message)
		{
			Log(logger, levelError, message, ex);
		}

		public void Error(string formatMessage, params object[] formatMessageArgs)
		{
			Log(logger, levelError, new SystemStringFormat(CultureInfo.CurrentCulture, formatMessage, formatMessageArgs));
		}

		public void Error(Exception ex, string formatMessage, params object[] formatMessageArgs)
		{
			Log(logger, levelError, new SystemStringFormat(CultureInfo.CurrentCulture, formatMessage, formatMessageArgs), ex);
		}

		#endregion
		#region Fatal

		public void Fatal(Exception ex)
		{
			Log(logger, levelFatal, string.Empty, ex);
		}

		public void Fatal(string message)
		{
			Log(logger, levelFatal, message);
		}

		public void Fatal(Exception ex, string message)
		{
			Log(logger, levelFatal, message, ex);
		}

		public void Fatal(string formatMessage, params object[] formatMessageArgs)
		{
			Log(logger, levelFatal, new SystemStringFormat(CultureInfo.CurrentCulture, formatMessage, formatMessageArgs));
		}

		public void Fatal(Exception ex, string formatMessage, params object[] formatMessageArgs)
		{
			Log(logger, levelFatal, new SystemStringFormat(CultureInfo.CurrentCulture, formatMessage, formatMessageArgs), ex);
		}

		#endregion

		public void AddCustomProperty(string key, object value)
		{
			// Goes into log4net's LogicalThreadContext, which all loggers share rather than this
			// instance, so the property is available to events logged later in the same logical
			// call context whichever logger writes them.
			LogicalThreadContext.Properties[key] = value;
		}

		private void Log(ILogger logger, Level level, object message, Exception exception = null)
		{
			// Disabled levels return before any other check, and no OnLog event is raised for
			// them.
			if (logger.IsEnabledFor(level))
			{
				// Example: Info(null) or Info("") with no exception returns here; Info(ex) passes
				// string.Empty but is kept because the exception is set.
				if (exception == null && (message == null || (message is string && message.ToString().Length <= 0)))
				{
					// allow exceptions to have no message 
					// but empty strings are not good
					return;
				}

				if (level == null)
				{
					// protecting against unsupported log levels
					return;
				}

				// typeof(Log4NetLog) marks the stack boundary log4net uses to find the caller's
				// location, so the frames of this wrapper are skipped.
				logger.Log(typeof(Log4NetLog), level, message, exception);
				// Raised only after log4net has accepted the event, synchronously on the logging
				// thread; a subscriber that throws propagates out of the logging call.
				LogManager.RaiseEvent(this, new LogEventArgs
				{
					Level = level,
					Message = message,
					Exception = exception
				});
			}
		}

	}
}
