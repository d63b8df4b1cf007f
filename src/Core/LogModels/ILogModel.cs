using System;
using System.Threading.Tasks;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels
{
    /// <summary>
    /// A log opened from one source; it is read in the background until WhenInitialized completes.
    /// </summary>
    public interface ILogModel : IDisposable
    {
        /// <summary>
        /// Raised with the error message when reading changes of the source fails.
        /// </summary>
        event EventHandler<string> UpdateLogEntriesFailed;

        string SourcePath { get; }
        string DisplayNameShort { get; }
        string DisplayNameFull { get; }
        bool IsSourceUpdateable { get; }

        bool IsInitialized();
        Task WhenInitialized();
    }
}
