/*
 * Turns file-system notifications for one file into a LogChanged event. The underlying
 * ReactiveWatcher is built lazily on first access, which happens in Start. Building it also
 * subscribes to its event sequence, sampled every 500 ms, so bursts of writes produce at most one
 * LogChanged per interval. Stop and Dispose touch the watcher only if it has already been created,
 * so they never create one.
 */
using System;
using System.IO;
using System.Reactive.Linq;
using Zenlelio.WELVIREL.PiWeb.Common.IO.Watchers;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.Watchers;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Infrastructure.Watchers
{
   #region Class FileLogWatcher

   public class FileLogWatcher : ILogWatcher
   {
      public event EventHandler LogChanged;

      #region Constructor

      public FileLogWatcher(string filePath)
      {
         _FilePath = filePath ?? throw new ArgumentNullException(nameof(filePath));
         _ReactiveWatcher = new Lazy<ReactiveWatcher>(CreateWatcher);
      }

      #endregion

      #region Watchers

      private ReactiveWatcher CreateWatcher()
      {
         FileInfo fileInfo = new FileInfo(_FilePath);
         // Watches the file's parent directory without subfolders, filtered to the file name, so
         // only name, size, write-time and creation-time changes to that one file are reported.
         ReactiveWatcher watcher = new ReactiveWatcher(new WatcherInfo
                                                       {
                                                          BufferKBytes = 64,
                                                          MonitorPathInterval = 100,
                                                          IncludeSubFolders = false,
                                                          WatchPath = fileInfo.DirectoryName,
                                                          ChangesFilters = NotifyFilters.FileName | NotifyFilters.Size | NotifyFilters.LastWrite | NotifyFilters.CreationTime,
                                                          FileFilter = fileInfo.Name,
                                                          WatchForError = true
                                                       });

         // Sample forwards only the latest notification in each 500 ms window and skips windows
         // that had none. The subscription is kept so that Dispose can end it.
         _FileWatcherSubscriptions = watcher.CreateObservableSequence().Sample(TimeSpan.FromMilliseconds(500)).Subscribe(OnFileChanged);

         return watcher;
      }

      private void OnFileChanged(ReactiveWatcherEventArgs reactiveWatcherEventArgs)
      {
         LogChanged?.Invoke(this, EventArgs.Empty);
      }

      #endregion

      #region Implementation of IDisposable

      protected virtual void Dispose(bool disposing)
      {
         if (IsDisposed)
            return;

         IsDisposed = true;

         // The subscription is released first, cutting off LogChanged before the watcher is
         // stopped and disposed.
         _FileWatcherSubscriptions?.Dispose();

         if (_ReactiveWatcher == null)
            return;

         if (IsRunning)
         {
            Log.Info("Stopping log file watcher.");
            _ReactiveWatcher.Value.Stop();
         }

         if (_ReactiveWatcher.IsValueCreated)
            _ReactiveWatcher.Value.Dispose();
      }

      #endregion

      #region Member

      private static readonly log4net.ILog Log = log4net.LogManager.GetLogger("Logging.Common");

      private readonly string _FilePath;
      private readonly Lazy<ReactiveWatcher> _ReactiveWatcher;
      private IDisposable _FileWatcherSubscriptions;
      protected bool IsDisposed;

      /// <summary>
      /// Checks IsValueCreated first, so reading this property never forces the watcher into
      /// existence.
      /// </summary>
      public bool IsRunning => _ReactiveWatcher.IsValueCreated && _ReactiveWatcher.Value.IsRunning;

      #endregion

      #region Start/Stop

      public void Start()
      {
         Log.Info("Starting file watcher on " + _FilePath + ".");
         // On the first call, reading Value creates the watcher together with its subscription.
         _ReactiveWatcher.Value.Start();
      }


      public void Stop()
      {
         if (IsRunning)
         {
            Log.Info("Stopping file watcher on " + _FilePath + ".");
            _ReactiveWatcher.Value.Stop();
         }
      }

      #endregion

      #region Implementation of IDisposable

      /// <inheritdoc />
      public void Dispose()
      {
         Dispose(true);
         GC.SuppressFinalize(this);
      }

      #endregion
   }

   #endregion
}
