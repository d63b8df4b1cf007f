/*
 * Keeps the recently uploaded entries of an upload log as an immutable list that is replaced whole
 * on every read. The constructor starts a background initial read. If the source has a watcher,
 * each change rereads the entire log, raising ReadingLog before and LogRead after, or
 * UpdateLogEntriesFailed with the error message. Both reads are serialized on _SyncRoot. The model
 * also selects entries by upload time and writes the import data backups of given entries as files
 * into a directory on the thread pool.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using log4net;
using Zenlelio.WELVIREL.PiWeb.Common.Collections;
using Zenlelio.WELVIREL.PiWeb.Common.Logging.Import;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.DataProviders;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels.UploadLogs.Readers;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogSources;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.Watchers;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels.UploadLogs
{
	class UploadLogModel : IUploadLogModel
	{
		#region Fields

		private static readonly ILog Log = LogManager.GetLogger( "Logging.Common" );
		private readonly IUploadLogReader _UploadLogReader;
		private readonly Task _InitializationTask;

		private readonly ILogWatcher _LogWatcher;
		private readonly object _SyncRoot = new object();
		private readonly IUploadLogSource _UploadLogSource;
		/// <summary>
		/// GetLogEntriesAddedAfter treats First and Last as the earliest and latest upload times,
		/// so it relies on this list being in ascending UploadTime order.
		/// </summary>
		private ImmutableList<UploadLogEntry> _LogEntries;
		protected bool IsDisposed;

		#endregion

		#region Events

		public event EventHandler<LogEventArgs> ReadingLog;

		public event EventHandler<LogEventArgs> LogRead;

		public event EventHandler<string> UpdateLogEntriesFailed;

		#endregion

		#region Public

		public UploadLogModel( IUploadLogSource uploadLogSource, IUploadLogReader uploadLogReader )
		{
			_UploadLogSource = uploadLogSource ?? throw new ArgumentNullException( nameof(uploadLogSource) );
			_UploadLogReader = uploadLogReader ?? throw new ArgumentNullException( nameof(uploadLogReader) );

			this.SourcePath = uploadLogSource.FilePath;
			_LogEntries = ImmutableList<UploadLogEntry>.Empty;

			if( _UploadLogSource.TryGetWatcher( out _LogWatcher ) )
			{
				_LogWatcher.LogChanged += LogWatcher_LogChanged;
			}
			else
			{
				_LogWatcher = null;
			}

			// ReadLogInitially has no catch, so a failure of the initial read surfaces only
			// through the task returned by WhenInitialized, not through UpdateLogEntriesFailed.
			_InitializationTask = Task.Run( ReadLogInitially );
		}

		public IImmutableList<UploadLogEntry> LogEntries => _LogEntries;

		public string SourcePath { get; }

		public string DisplayNameShort => _UploadLogSource.DisplayNameShort;

		public string DisplayNameFull => _UploadLogSource.DisplayNameFull;

		public bool IsSourceUpdateable => _LogWatcher != null;

		public bool IsInitialized() => _InitializationTask.IsCompleted;

		public Task WhenInitialized() => _InitializationTask;

		public IReadOnlyList<UploadLogEntry> GetLogEntriesAddedAfter( DateTime lastUploadTime )
		{
			if( _LogEntries.Count == 0 )
			{
				return new ReadOnlyList<UploadLogEntry>();
			}

			if( lastUploadTime > _LogEntries.Last().UploadTime )
			{
				return new ReadOnlyList<UploadLogEntry>();
			}

			// A time before the first entry returns the list itself, uncopied.
			if( lastUploadTime < _LogEntries.First().UploadTime )
			{
				return _LogEntries;
			}

			// Entries at exactly lastUploadTime count as not added after it. Example: times 10:00,
			// 11:00, 12:00 and 11:30 give index 1 and return only 12:00; 12:00 gives index 2 and
			// an empty range.
			int index = _LogEntries.FindLastIndex( entry => entry.UploadTime <= lastUploadTime );
			return _LogEntries.GetRange( index + 1, _LogEntries.Count - index - 1 );
		}

		public Task WriteImportFilesAsync( IEnumerable<UploadLogEntry> uploadLogEntries, string directoryPath )
		{
			if( uploadLogEntries == null )
			{
				throw new ArgumentNullException( nameof(uploadLogEntries) );
			}

			if( directoryPath == null )
			{
				throw new ArgumentNullException( nameof(directoryPath) );
			}

			// Arguments are checked before the async part starts, so a null throws at the call
			// rather than inside the returned task.
			return InternalWriteImportFilesAsync( uploadLogEntries, directoryPath );
		}

		public void Dispose()
		{
			this.Dispose( true );
			GC.SuppressFinalize( this );
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Rereads inside the watcher's event call itself, unlike AppLogModel, which hands updates
		/// to the thread pool.
		/// </summary>
		private void LogWatcher_LogChanged( object sender, EventArgs e )
		{
			try
			{
				this.ReadingLog?.Invoke( this, new LogEventArgs( this ) );

				// Serialized with the initial read, so its older result cannot overwrite this one.
				lock( _SyncRoot )
				{
					_LogEntries = this.ReadLog();
				}

				this.LogRead?.Invoke( this, new LogEventArgs( this ) );
			}
			catch( Exception exc )
			{
				Log.Error( exc + Environment.NewLine + exc.InnerException?.Message );
				this.UpdateLogEntriesFailed?.Invoke( this, exc.Message );
			}
		}

		#endregion

		#region Implementation

		private ImmutableList<UploadLogEntry> ReadLog()
		{
			using( ILogDataProvider logDataProvider = _UploadLogSource.GetLogDataProvider() )
			{
				Stream stream = logDataProvider.Stream;
				// Seekable streams are parsed directly; others are first copied to a temporary
				// file through TempFileStreamAdapter.
				if( stream.CanSeek )
				{
					Log.Info( "Reading log from stream." );
					return this.ReadLogFromStream( stream );
				}

				Log.Info( $"Copy upload log file '{_UploadLogSource.DisplayNameFull}' to temporary files ..." );
				using( TempFileStreamAdapter tempFileStreamAdapter = new TempFileStreamAdapter( stream ) )
				{
					Log.Info( $"Log file copied to '{tempFileStreamAdapter.TempFilePath}'." );
					// Releases the source once the copy exists, before parsing; the outer using
					// disposes the provider again on exit.
					logDataProvider.Dispose();

					Log.Info( "Reading log from stream." );
					return this.ReadLogFromStream( tempFileStreamAdapter.Stream );
				}
			}
		}

		private static void WriteImportFiles( IEnumerable<UploadLogEntry> uploadLogEntries, string directoryPath )
		{
			if( !Directory.Exists( directoryPath ) )
			{
				throw new DirectoryNotFoundException( $"Unable to find directory {directoryPath}." );
			}

			foreach( ImportDataBackup importDataBackup in uploadLogEntries.SelectMany( entry => entry.ImportData ) )
			{
				string fileName = Path.GetFileName( importDataBackup.Filename );
				// A backup with no usable file name is written under the fixed name unkown.
				if( string.IsNullOrEmpty( fileName ) )
				{
					fileName = "unkown";
				}

				int number = 0;
				string filePath;
				// Picks the first free name: if data.csv exists, number becomes 1 and data (1).csv
				// is tried, then data (2).csv, and so on.
				for( filePath = Path.Combine( directoryPath, fileName ); File.Exists( filePath );
				     filePath = Path.Combine( directoryPath,
					     $"{Path.GetFileNameWithoutExtension( fileName )} ({number}){Path.GetExtension( fileName )}" ) )
				{
					number++;
				}

				File.WriteAllBytes( filePath, importDataBackup.Data );
			}
		}

		#endregion

		#region Protected

		private ImmutableList<UploadLogEntry> ReadLogFromStream( Stream stream )
		{
			// Only the RecentlyUploaded entries of the parsed log are kept.
			return ImmutableList.CreateRange( _UploadLogReader.Read( stream ).RecentlyUploaded );
		}

		protected virtual void Dispose( bool disposing )
		{
			if( this.IsDisposed )
			{
				return;
			}

			if( disposing && _LogWatcher != null )
			{
				_LogWatcher.LogChanged -= LogWatcher_LogChanged;
				_LogWatcher.Stop();
				_LogWatcher.Dispose();
			}

			this.IsDisposed = true;
		}

		#endregion

		#region private

		private void ReadLogInitially()
		{
			lock( _SyncRoot )
			{
				// Started inside the lock before the read, so a change handler arriving early
				// blocks until the initial list is assigned and then rereads.
				_LogWatcher?.Start();

				_LogEntries = this.ReadLog();
			}
		}

		#endregion

		#region Async Helper

		private static async Task InternalWriteImportFilesAsync( IEnumerable<UploadLogEntry> uploadLogEntries, string directoryPath )
		{
			await Task.Run( () => { WriteImportFiles( uploadLogEntries, directoryPath ); } );
		}

		#endregion
	}
}
