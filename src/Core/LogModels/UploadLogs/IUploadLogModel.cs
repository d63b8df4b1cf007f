/*
 * Internal contract for an upload log: an immutable entry list, events around reading, a query by
 * upload time, and asynchronous writing of import files to a directory.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Threading.Tasks;
using Zenlelio.WELVIREL.PiWeb.Common.Logging.Import;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels.UploadLogs
{
	internal interface IUploadLogModel : ILogModel, IDisposable
    {
        event EventHandler<LogEventArgs> ReadingLog;
        event EventHandler<LogEventArgs> LogRead;

        IImmutableList<UploadLogEntry> LogEntries { get; }

        IReadOnlyList<UploadLogEntry> GetLogEntriesAddedAfter( DateTime lastUploadTime );

        Task WriteImportFilesAsync( IEnumerable<UploadLogEntry> uploadLogEntries, string directoryPath );
    }

    /// <summary>
    /// What to do when a log file is missing: treat it as an error or as an empty log.
    /// </summary>
    public enum MissingFileBehavior
    {
        Error,
        EmptyLog
    }
}
