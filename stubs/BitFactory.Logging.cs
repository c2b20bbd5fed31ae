// Replacement for the BitFactory.Logging library, which no registry here serves: only the members
// that RtdStockClient calls.
namespace BitFactory.Logging
{
    using System;
    using System.IO;

    /// <summary>
    /// Writes log entries at three levels.
    /// </summary>
    public abstract class Logger
    {
        /// <summary>
        /// Logs a debug entry.
        /// </summary>
        public void LogDebug(string message)
        {
            Write("DEBUG", message);
        }

        /// <summary>
        /// Logs an info entry.
        /// </summary>
        public void LogInfo(string message)
        {
            Write("INFO", message);
        }

        /// <summary>
        /// Logs an error entry.
        /// </summary>
        public void LogError(string message)
        {
            Write("ERROR", message);
        }

        /// <summary>
        /// Writes one entry.
        /// </summary>
        protected abstract void Write(string level, string message);
    }

    /// <summary>
    /// A logger that drops every entry.
    /// </summary>
    public class NullLogger : Logger
    {
        /// <inheritdoc/>
        protected override void Write(string level, string message)
        {
        }
    }

    /// <summary>
    /// The application's logger: appends to RtdStockClient.log in the working directory.
    /// </summary>
    public class ConfigLogger : Logger
    {
        /// <summary>
        /// Gets the one instance.
        /// </summary>
        public static ConfigLogger Instance { get; } = new ConfigLogger();

        /// <inheritdoc/>
        protected override void Write(string level, string message)
        {
            lock (this)
            {
                File.AppendAllText("RtdStockClient.log", DateTime.Now.ToString("s") + " " + level + " " + message + Environment.NewLine);
            }
        }
    }
}
