using System;

namespace Lanlarel.Logging
{
	/// <summary>
	/// Each member writes only when its level is enabled. An entry with no exception and a null or
	/// empty string message is skipped.
	/// </summary>
	public interface ILog
	{
		/// <summary>
		/// Indicates if debug log level is enabled.
		/// </summary>
		bool IsDebugEnabled { get; }

		/// <summary>
		/// Indicates if info log level is enabled.
		/// </summary>
		bool IsInfoEnabled { get; }

		/// <summary>
		/// Indicates if warn log level is enabled.
		/// </summary>
		bool IsWarnEnabled { get; }

		/// <summary>
		/// Indicates if error log level is enabled.
		/// </summary>
		bool IsErrorEnabled { get; }

		/// <summary>
		/// Indicates if fatal log level is enabled.
		/// </summary>
		bool IsFatalEnabled { get; }

		/// <summary>
		/// Name of the class in which this logger is contained.
		/// </summary>
		string Name { get; }

		#region

		/// <summary>
		/// Log an exception with debug level
		/// </summary>
		void Debug(Exception ex);

		/// <summary>
		/// Log a string with debug level
		/// </summary>
		void Debug(string message);

		/// <summary>
		/// Log an exception with additional data as debug level
		/// </summary>
		void Debug(Exception ex, string message);

		/// <summary>
		/// Log a formatted string with debug level
		/// </summary>
		void Debug(string formatMessage, params object[] formatMessageArgs);

		/// <summary>
		/// Log an exception with a formatted message as debug level. The format is applied only if
		/// debug is enabled.
		/// </summary>
		void Debug(Exception ex, string formatMessage, params object[] formatMessageArgs);

		#endregion
		#region

		/// <summary>
		/// Log an exception with info level. Info, Warn, Error and Fatal take the same overloads as
		/// Debug and follow the same rules for empty messages and deferred formatting.
		/// </summary>
		void Info(Exception ex);

		void Info(string message);

		void Info(Exception ex, string message);

		void Info(string formatMessage, params object[] formatMessageArgs);

		void Info(Exception ex, string formatMessage, params object[] formatMessageArgs);
		#endregion
		#region

		void Warn(Exception ex);

		void Warn(string message);

		void Warn(Exception ex, string message);

		void Warn(string formatMessage, params object[] formatMessageArgs);

		void Warn(Exception ex, string formatMessage, params object[] formatMessageArgs);
		#endregion
		#region

		void Error(Exception ex);

		void Error(string message);

		void Error(Exception ex, string message);

		void Error(string formatMessage, params object[] formatMessageArgs);

		void Error(Exception ex, string formatMessage, params object[] formatMessageArgs);

		#endregion
		#region

		void Fatal(Exception ex);

		void Fatal(string message);

		void Fatal(Exception ex, string message);

		void Fatal(string formatMessage, params object[] formatMessageArgs);

		void Fatal(Exception ex, string formatMessage, params object[] formatMessageArgs);

		/// <summary>
		/// Set a property on the logical thread context. It is visible to every logger on that call
		/// flow, not only this one.
		/// </summary>
		void AddCustomProperty(string key, object value);
		#endregion
	}
}
