/*
 * Writes a temporary log4net config with a single MemoryAppender at INFO and configures the
 * LogManager wrapper from it. It then subscribes to OnLog while an action logs, and checks both
 * the raised events and what the appender stored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lanlarel.Logging;
using log4net.Appender;
using log4net.Core;
using Xunit;

namespace PreProcessorAddon.Tests
{
    public class LoggingTests
    {
        /// <summary>
        /// Configures log4net at level INFO with a memory appender and collects what OnLog raises
        /// while the action runs.
        /// </summary>
        private static List<LogEventArgs> Logged(Action<ILog> action)
        {
            // A GUID in the name keeps each config file apart from the others.
            var config = Path.Combine(Path.GetTempPath(), "ppa" + Guid.NewGuid().ToString("N") + ".config");
            File.WriteAllText(config, "<log4net><appender name=\"mem\" type=\"log4net.Appender.MemoryAppender\" />" +
                "<root><level value=\"INFO\" /><appender-ref ref=\"mem\" /></root></log4net>");
            LogManager.ConfigureFromConfig(new FileInfo(config));
            var events = new List<LogEventArgs>();
            EventHandler<LogEventArgs> handler = (sender, e) => events.Add(e);
            LogManager.OnLog += handler;
            try
            {
                action(LogManager.GetLog<LoggingTests>());
            }
            finally
            {
                // Unsubscribed in finally so that later tests do not collect these events.
                LogManager.OnLog -= handler;
            }
            return events;
        }

        [Fact]
        public void ConfiguredLogWritesAndRaisesOnLog()
        {
            var events = Logged(log =>
            {
                log.AddCustomProperty("robot", "R1");
                // The message is formatted with 12 before it is raised and stored.
                log.Info("{0} points read", 12);
            });
            Assert.Equal(Level.Info, events.Single().Level);
            Assert.Equal("12 points read", events.Single().Message.ToString());
            // The appender is found through log4net's repository for the wrapper's assembly.
            var appender = log4net.LogManager.GetRepository(typeof(LogManager).Assembly).GetAppenders().OfType<MemoryAppender>().Single();
            var written = appender.GetEvents().Last();
            Assert.Equal("12 points read", written.RenderedMessage);
            // The custom property added earlier is attached to the stored event.
            Assert.Equal("R1", written.Properties["robot"]);
        }

        [Fact]
        public void DisabledLevelAndEmptyEntriesAreDropped()
        {
            var error = new InvalidOperationException("broken");
            var events = Logged(log =>
            {
                Assert.False(log.IsDebugEnabled);
                Assert.True(log.IsInfoEnabled);
                // Debug is below INFO and is dropped. The empty and null messages are dropped as
                // well, which leaves only the exception entry, as Single asserts below.
                log.Debug("hidden");
                log.Warn("");
                log.Error((string)null);
                log.Error(error);
            });
            Assert.Same(error, events.Single().Exception);
            Assert.Equal(Level.Error, events.Single().Level);
        }
    }
}
