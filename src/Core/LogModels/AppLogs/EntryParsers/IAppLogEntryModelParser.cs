/*
 * Contract for turning log text lines into entry models, one line at a time.
 */
namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels.AppLogs.EntryParsers
{
    public interface IAppLogEntryModelParser
    {
        bool IsNewEntry( string line );

        IAppLogEntryModel ParseNew( string line );

        void AppendMessage( IAppLogEntryModel logEntry, string line );
    }
}
