// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.Common library: only the members this project calls.
using System;
using System.IO;
using System.Reactive.Linq;

namespace Zenlelio.WELVIREL.PiWeb.Common.IO.Watchers
{
	/// <summary>
	/// A <see cref="FileSystemWatcher"/> whose events are offered as an observable sequence. The
	/// file system is not touched before <see cref="Start"/>, which throws as the
	/// FileSystemWatcher does when the watched directory is missing.
	/// </summary>
	public class ReactiveWatcher : IDisposable
	{
		#region Fields

		private readonly WatcherInfo _WatcherInfo;
		private readonly FileSystemWatcher _Watcher;
		private bool _IsDisposed;

		#endregion

		#region Constructor

		public ReactiveWatcher( WatcherInfo watcherInfo )
		{
			_WatcherInfo = watcherInfo ?? throw new ArgumentNullException( nameof(watcherInfo) );

			_Watcher = new FileSystemWatcher
			{
				IncludeSubdirectories = watcherInfo.IncludeSubFolders,
				NotifyFilter = watcherInfo.ChangesFilters
			};

			if( !string.IsNullOrEmpty( watcherInfo.FileFilter ) )
			{
				_Watcher.Filter = watcherInfo.FileFilter;
			}

			if( watcherInfo.BufferKBytes > 0 )
			{
				_Watcher.InternalBufferSize = watcherInfo.BufferKBytes * 1024;
			}
		}

		#endregion

		#region Public

		public bool IsRunning => !_IsDisposed && _Watcher.EnableRaisingEvents;

		public void Start()
		{
			if( _IsDisposed )
			{
				throw new ObjectDisposedException( nameof(ReactiveWatcher) );
			}

			// Assigning the same path again is a no-op; a missing directory throws here.
			_Watcher.Path = _WatcherInfo.WatchPath;

			_Watcher.EnableRaisingEvents = true;
		}

		public void Stop()
		{
			if( !_IsDisposed )
			{
				_Watcher.EnableRaisingEvents = false;
			}
		}

		/// <summary>
		/// Changed, Created, Deleted and Renamed events, plus Error events when
		/// <see cref="WatcherInfo.WatchForError"/> is set. Events arrive only while the watcher runs.
		/// </summary>
		public IObservable<ReactiveWatcherEventArgs> CreateObservableSequence()
		{
			IObservable<ReactiveWatcherEventArgs> changed = Observable.FromEventPattern<FileSystemEventHandler, FileSystemEventArgs>(
				h => _Watcher.Changed += h, h => _Watcher.Changed -= h ).Select( e => new ReactiveWatcherEventArgs() );
			IObservable<ReactiveWatcherEventArgs> created = Observable.FromEventPattern<FileSystemEventHandler, FileSystemEventArgs>(
				h => _Watcher.Created += h, h => _Watcher.Created -= h ).Select( e => new ReactiveWatcherEventArgs() );
			IObservable<ReactiveWatcherEventArgs> deleted = Observable.FromEventPattern<FileSystemEventHandler, FileSystemEventArgs>(
				h => _Watcher.Deleted += h, h => _Watcher.Deleted -= h ).Select( e => new ReactiveWatcherEventArgs() );
			IObservable<ReactiveWatcherEventArgs> renamed = Observable.FromEventPattern<RenamedEventHandler, RenamedEventArgs>(
				h => _Watcher.Renamed += h, h => _Watcher.Renamed -= h ).Select( e => new ReactiveWatcherEventArgs() );

			if( !_WatcherInfo.WatchForError )
			{
				return Observable.Merge( changed, created, deleted, renamed );
			}

			IObservable<ReactiveWatcherEventArgs> errors = Observable.FromEventPattern<ErrorEventHandler, ErrorEventArgs>(
				h => _Watcher.Error += h, h => _Watcher.Error -= h ).Select( e => new ReactiveWatcherEventArgs() );

			return Observable.Merge( changed, created, deleted, renamed, errors );
		}

		public void Dispose()
		{
			if( _IsDisposed )
			{
				return;
			}

			_IsDisposed = true;
			_Watcher.EnableRaisingEvents = false;
			_Watcher.Dispose();
		}

		#endregion
	}
}
