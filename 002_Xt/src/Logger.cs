/*
 * Appends timestamped trace entries to a trace.log file in the folder of the per-user
 * roaming-and-local configuration file. The static constructor finds and creates that folder and
 * opens the listener once. Each public method picks a TraceEventType and passes its message to
 * Log, which writes under a lock so entries from different threads don't interleave. If setup
 * fails, every call returns without writing.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;

namespace Xt
{
    /// <summary>
    /// Provides logging operations.
    /// </summary>
    public sealed class Logger
    {
        #region Fields
        private const string LOG_NAME = "trace.log";
        private static readonly bool initialized = false;
        private static readonly object critSec = new object();
        private static readonly TextWriterTraceListener txtWriter;
        #endregion

        #region Constructors
        /// <summary>
        /// Initialize static fields of the <see cref="Logger"/> class.
        /// </summary>
        static Logger()
        {
            try
            {
                // The log sits next to the user's config file, and that folder can be missing on
                // first run, so it is created before the listener opens a file in it.
                var directory = Path.GetDirectoryName(ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal).FilePath);
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                txtWriter = new TextWriterTraceListener(Path.Combine(directory, LOG_NAME));
                // This is set only after the listener exists; any exception above skips it and
                // turns logging off instead of failing type initialization.
                initialized = true;
            }
            catch { }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Logs an error.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="exception">The exception.</param>
        public static void Error(string message, Exception exception)
        {
            // The exception becomes one data line through ToString, which includes its type,
            // message and stack trace.
            Log(TraceEventType.Error, message, new string[] { exception.ToString() });
        }

        /// <summary>
        /// Logs information.
        /// </summary>
        /// <param name="message">The message.</param>
        public static void Information(string message)
        {
            Log(TraceEventType.Information, message, null);
        }

        /// <summary>
        /// Logs information.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="data">The data.</param>
        public static void Information(string message, string[] data)
        {
            Log(TraceEventType.Information, message, data);
        }

        /// <summary>
        /// Logs a warning.
        /// </summary>
        /// <param name="message">The message.</param>
        public static void Warning(string message)
        {
            Log(TraceEventType.Warning, message, null);
        }

        /// <summary>
        /// Logs a warning.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="exception">The exception.</param>
        public static void Warning(string message, Exception exception)
        {
            Log(TraceEventType.Warning, message, new string[] { exception.ToString() });
        }
        #endregion

        #region Helpers
        private static void Log(TraceEventType eventType, string message, string[] data)
        {
            // Returns here when static setup failed, which leaves txtWriter null.
            if (!initialized)
            {
                return;
            }

            lock (critSec)
            {
                // Writes a header such as "<now> Warning: Disk low:", where the trailing colon
                // appears only when data lines follow.
                txtWriter.WriteLine(string.Format("{0} {1}: {2}{3}", DateTime.Now, Enum.GetName(typeof(TraceEventType), eventType), message, data != null ? ":" : string.Empty));
                if (data != null)
                {
                    // Data lines are indented one level under their header, and the level is reset
                    // afterward so the next header starts at the margin.
                    txtWriter.IndentLevel = 1;
                    foreach (var item in data)
                    {
                        txtWriter.WriteLine(item);
                    }
                    txtWriter.IndentLevel = 0;
                }
                // Each entry is flushed at once, so the last lines survive an abrupt exit.
                txtWriter.Flush();
            }
        }
        #endregion
    }
}
