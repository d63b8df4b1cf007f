/*
 * Disposable watcher that can be started and stopped and signals LogChanged.
 */
using System;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.Watchers
{
    public interface ILogWatcher : IDisposable
    {
        event EventHandler LogChanged;

        bool IsRunning { get; }

        void Start();

        void Stop();
    }
}
