using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogSources;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels
{
    public interface ILogModelFactory
    {
        /// <summary>
        /// Creates the log model that matches the kind of source.
        /// </summary>
        ILogModel CreateLogModel( ILogSource logSource );
    }
}
