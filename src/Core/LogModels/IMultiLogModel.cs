/*
 * Contract for a collection of open logs: open one from a source, close a model, await
 * initialization, and observe OpeningLog.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogSources;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels
{
    public interface IMultiLogModel : IDisposable
    {
        event EventHandler<LogEventArgs> OpeningLog;

        IEnumerable<ILogModel> Logs { get; }

        Task WhenInitialized();

        void OpenLog( ILogSource logSource );

        void CloseLog( ILogModel log );
    }
}
