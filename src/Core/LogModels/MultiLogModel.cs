/*
 * Holds a set of log models, each built by the injected factory from a log source, and disposes
 * them when they are closed. The constructors open models for any initial sources. OpenLog adds
 * one model later and raises OpeningLog, CloseLog disposes and drops one model, and Dispose
 * disposes every model still held. WhenInitialized waits for all held models to finish
 * initializing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogSources;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels
{
    public class MultiLogModel : IMultiLogModel
    {
        #region Fields

        private readonly ILogModelFactory _LogModelFactory;
        /// <summary>
        /// A HashSet, so a model instance the factory returns twice is held only once; Logs hands
        /// out this same set rather than a copy.
        /// </summary>
        private readonly HashSet<ILogModel> _Logs = new HashSet<ILogModel>();

        /// <summary>
        /// Determines whether the object is disposed
        /// See http://stackoverflow.com/questions/538060/proper-use-of-the-idisposable-interface
        /// </summary>
        protected bool IsDisposed;

        #endregion
        #region Constructors

        public MultiLogModel(ILogModelFactory logModelFactory)
            : this(logModelFactory, Enumerable.Empty<ILogSource>())
        {
        }

        public MultiLogModel(ILogModelFactory logModelFactory, ILogSource initialLogSource)
            : this(logModelFactory, new[] { initialLogSource })
        {
            if (initialLogSource == null)
            {
                throw new ArgumentNullException("initialLogSource");
            }
        }

        public MultiLogModel(ILogModelFactory logModelFactory, IEnumerable<ILogSource> initialLogSources)
        {
            _LogModelFactory = logModelFactory ?? throw new ArgumentNullException("logModelFactory");
            if (initialLogSources == null)
            {
                throw new ArgumentNullException("initialLogSources");
            }

            OpenInitialLogs(initialLogSources);
        }

        #endregion
        #region Events

        public event EventHandler<LogEventArgs> OpeningLog;

        #endregion
        #region Properties

        public IEnumerable<ILogModel> Logs
        {
            get { return _Logs; }
        }

        #endregion
        #region Methods
        /// <summary>
        /// Runs its work once, guarded by IsDisposed; with disposing false it only sets the flag
        /// and leaves the models untouched.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (IsDisposed)
            {
                return;
            }

            if (disposing)
            {
                // Iterates over a copy because removing from the set while enumerating it directly
                // would throw.
                foreach (var log in _Logs.ToArray())
                {
                    log.Dispose();
                    _Logs.Remove(log);
                }
            }

            IsDisposed = true;
        }
        private void OpenInitialLogs(IEnumerable<ILogSource> logSources)
        {
            foreach (var logSource in logSources)
            {
                var log = _LogModelFactory.CreateLogModel(logSource);
                _Logs.Add(log);
            }
        }

        /// <inheritdoc />
        public async Task WhenInitialized()
        {
            // Snapshots the models present at call time; with no models the returned task
            // completes at once.
            await Task.WhenAll(_Logs.Select(log => log.WhenInitialized()));
        }

        /// <inheritdoc />
        public void OpenLog(ILogSource logSource)
        {
            if (logSource == null)
            {
                throw new ArgumentNullException("logSource");
            }

            var log = _LogModelFactory.CreateLogModel(logSource);
            _Logs.Add(log);

            // Raised after the model is in the set, so handlers already see it in Logs.
            OpeningLog?.Invoke(this, new LogEventArgs(log));
        }

        /// <inheritdoc />
        public void CloseLog(ILogModel log)
        {
            if (log == null)
            {
                throw new ArgumentNullException("log");
            }

            // A model this instance does not hold, or one already closed, is neither disposed nor
            // changed.
            if (!_Logs.Contains(log))
            {
                return;
            }

            log.Dispose();
            _Logs.Remove(log);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
