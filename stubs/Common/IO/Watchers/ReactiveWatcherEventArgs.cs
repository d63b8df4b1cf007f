// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.Common library: only the members this project calls.
using System;
using System.IO;

namespace Zenlelio.WELVIREL.PiWeb.Common.IO.Watchers
{
	/// <summary>
	/// One file system change, or one watcher error, reported by a <see cref="ReactiveWatcher"/>.
	/// </summary>
	public class ReactiveWatcherEventArgs : EventArgs
	{
		#region Constructors

		public ReactiveWatcherEventArgs( FileSystemEventArgs args )
		{
			if( args == null )
			{
				throw new ArgumentNullException( nameof(args) );
			}

			this.ChangeType = args.ChangeType;
			this.FullPath = args.FullPath;
		}

		public ReactiveWatcherEventArgs( Exception error )
		{
			this.Error = error ?? throw new ArgumentNullException( nameof(error) );
		}

		#endregion

		#region Properties

		/// <summary>
		/// The kind of change; 0 for an error.
		/// </summary>
		public WatcherChangeTypes ChangeType { get; }

		/// <summary>
		/// The changed file; null for an error.
		/// </summary>
		public string FullPath { get; }

		/// <summary>
		/// The watcher error; null for a change.
		/// </summary>
		public Exception Error { get; }

		#endregion
	}
}
