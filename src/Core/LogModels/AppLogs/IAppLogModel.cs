/*
 * Contract for an application log that holds an immutable list of entry models and reports changes
 * to it through separate events for clearing, adding, removing and updating entries, and for the
 * end of an update batch. It also exposes the entry format and the columns available for display,
 * and it is disposable.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogSources.LogEntryFormats;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels.AppLogs
{
    public interface IAppLogModel : ILogModel, IDisposable
    {
        event EventHandler LogEntryModelsCleared;
        event EventHandler<IAppLogEntryModel> LogEntryModelRemoved;
        event EventHandler<IAppLogEntryModel> LogEntryModelAdded;
        event EventHandler<IAppLogEntryModel> LogEntryModelUpdated;
        event EventHandler UpdateLogEntriesCompleted;

        IImmutableList<IAppLogEntryModel> LogEntries { get; }
        LogEntryFormat LogEntryFormat { get; }
        IEnumerable<LogEntryColumnType> AvailableColumns { get; }

        /// <summary>
        /// Try-pattern lookup: the bool tells whether an error entry was found starting from
        /// startEntry in the given SearchDirection.
        /// </summary>
        bool TryFindNextError( SearchDirection searchDirection, IAppLogEntryModel startEntry, out IAppLogEntryModel errorEntry );

        void Clear();
    }

    /// <summary>
    /// Direction used by TryFindNextError.
    /// </summary>
    public enum SearchDirection
    {
        Forward,
        Backward
    }
}
