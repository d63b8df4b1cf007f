/*
 * Read-only view of one application log entry: a timestamp, a log4net Level, string fields for
 * origin and context, and a message that can still grow.
 */
using System;
using log4net.Core;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels.AppLogs
{
    public interface IAppLogEntryModel
    {
        /// <summary>
        /// Message is the only member with a mutator, AppendMessage, and this is the entry's only
        /// event.
        /// </summary>
        event EventHandler MessageChanged;

        DateTime Timestamp { get; }
        string Process { get; }
        Level Level { get; }
        string Component { get; }
        string Message { get; }
        string UserHostAddress { get; }
        string ServiceType { get; }
        string Username { get; }
        string AutoImporterID { get; }
        string ProcessID { get; }
        string CorrelationID { get; }

        void AppendMessage( string message );
    }
}
