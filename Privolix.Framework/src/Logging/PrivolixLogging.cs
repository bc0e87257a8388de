using System;
using System.Diagnostics;

namespace Privolix.Framework.Logging
{
    #region enum LoggingDetail

    /// <summary>
    /// How much detail a logged message carries.
    /// </summary>
    public enum LoggingDetail
    {
        /// <summary>
        /// Progress messages such as a merged download.
        /// </summary>
        Medium
    }

    #endregion enum LoggingDetail

    #region class PrivolixLogging

    /// <summary>
    /// Writes the framework's and its programs' messages to the event log under one source.
    /// FrameworkController.Logging hands its calls on to this class.
    /// </summary>
    public static class PrivolixLogging
    {
        #region class definition
        /// <summary>
        /// Event log source the entries are written under.
        /// </summary>
        private static string m_EventLogSource = FrameworkConstants.FrameworkProductName;
        #endregion class definition

        #region static methods
        /// <summary>
        /// Sets the event log source used for every later entry.
        /// </summary>
        /// <param name="source">Name of the source</param>
        public static void SetEventLogSource(string source)
        {
            m_EventLogSource = source;
        }

        /// <summary>
        /// Logs an informational message.
        /// </summary>
        /// <param name="message">Message to log</param>
        public static void LogMessage(string message)
        {
            LogMessage(message, LoggingDetail.Medium);
        }

        /// <summary>
        /// Logs an informational message with its level of detail.
        /// </summary>
        /// <param name="message">Message to log</param>
        /// <param name="detail">Level of detail</param>
        public static void LogMessage(string message, LoggingDetail detail)
        {
            WriteEntry(message, EventLogEntryType.Information);
        }

        /// <summary>
        /// Logs an error with the exception that caused it.
        /// </summary>
        /// <param name="message">Message to log</param>
        /// <param name="exception">Exception caught</param>
        public static void LogException(string message, Exception exception)
        {
            WriteEntry(message + Environment.NewLine + exception, EventLogEntryType.Error);
        }

        /// <summary>
        /// Writes one entry. A log that can't be written never stops the caller.
        /// </summary>
        private static void WriteEntry(string text, EventLogEntryType type)
        {
            Trace.WriteLine(text, m_EventLogSource);
            try
            {
                EventLog.WriteEntry(m_EventLogSource, text, type);
            }
            catch (Exception)
            {
            }
        }
        #endregion static methods
    }

    #endregion class PrivolixLogging
}
