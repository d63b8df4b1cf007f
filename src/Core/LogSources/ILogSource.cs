/*
 * Common contract for a log source: display names, a file path, an optional watcher and a data
 * provider, with equality against other sources.
 */
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.Configuration;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.DataProviders;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.Watchers;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogSources
{
    // ReSharper disable once PossibleInterfaceMemberAmbiguity
    public interface ILogSource : System.IEquatable<ILogSource>
    {
        string DisplayNameShort { get; }
        string DisplayNameFull { get; }
        string FilePath { get; }

        /// <summary>
        /// Try pattern, so callers check the bool before using the watcher.
        /// </summary>
        bool TryGetWatcher( out ILogWatcher watcher );

        ILogDataProvider GetLogDataProvider();
    }
}
