/*
 * Keeps a capped, immutable list of application log entries parsed from a log source. The
 * constructor starts a background read that parses only the trailing lines needed for the last
 * maxNumberOfEntries entries. If the source supplies a watcher, each change notification runs
 * UpdateLog on the thread pool. UpdateLog appends the newly read lines through a builder and
 * raises add, remove and update events per line. _SyncRoot serializes the initial read, updates
 * and Clear, while readers take the current list reference without locking.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using log4net;
using log4net.Core;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.DataProviders;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels.AppLogs.EntryParsers;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels.AppLogs.TextReaders;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogSources;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogSources.LogEntryFormats;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.Watchers;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels.AppLogs
{
	public class AppLogModel : IAppLogModel
	{
		#region Fields

		private static readonly ILog Log = LogManager.GetLogger( "Logging.Common" );

		private readonly IAppLogSource _AppLogSource;

		private readonly IAppLogEntryModelParser _AppLogEntryModelParser;

		private readonly ITextReader _TextReader;

		private readonly ILogWatcher _LogWatcher;

		/// <summary>
		/// Cap on the list length. AddLogLine evicts the oldest entries to keep to it, and the
		/// initial read selects only enough trailing lines for this many entries.
		/// </summary>
		private readonly int _MaxNumberOfEntries;

		private readonly Task _InitializationTask;

		private readonly object _SyncRoot = new object();

		/// <summary>
		/// Entry that continuation lines are appended to; it carries over between reads, so a
		/// continuation line in a later update extends the last earlier entry.
		/// </summary>
		private IAppLogEntryModel _LastCreatedLogEntryModel;

		/// <summary>
		/// Replaced as a whole and never changed in place, so LogEntries and TryFindNextError read
		/// a consistent snapshot without the lock.
		/// </summary>
		private ImmutableList<IAppLogEntryModel> _LogEntries;

		protected bool IsDisposed;

		#endregion

		#region Events

		public event EventHandler LogEntryModelsCleared;

		public event EventHandler<IAppLogEntryModel> LogEntryModelRemoved;

		public event EventHandler<IAppLogEntryModel> LogEntryModelAdded;

		public event EventHandler<IAppLogEntryModel> LogEntryModelUpdated;

		public event EventHandler UpdateLogEntriesCompleted;

		public event EventHandler<string> UpdateLogEntriesFailed;

		#endregion

		#region Public

		public AppLogModel( IAppLogSource appLogSource, IAppLogEntryModelParser appLogEntryModelParser,
			ITextReader textReader, int maxNumberOfEntries )
		{
			_AppLogSource = appLogSource ?? throw new ArgumentNullException( nameof(appLogSource) );
			_AppLogEntryModelParser = appLogEntryModelParser ?? throw new ArgumentNullException( nameof(appLogEntryModelParser) );
			_TextReader = textReader ?? throw new ArgumentNullException( nameof(textReader) );
			_MaxNumberOfEntries = maxNumberOfEntries;

			this.SourcePath = appLogSource.FilePath ?? string.Empty;
			_LogEntries = ImmutableList<IAppLogEntryModel>.Empty;

			if( _AppLogSource.TryGetWatcher( out _LogWatcher ) )
			{
				_LogWatcher.LogChanged += LogWatcherOnLogChanged;
			}
			else
			{
				_LogWatcher = null;
			}

			// The constructor returns before any log data is read; WhenInitialized or
			// IsInitialized tells when LogEntries holds the initial entries.
			_InitializationTask = Task.Run( () => { this.ReadLogInitially(); } );
		}

		public string SourcePath { get; }

		public LogEntryFormat LogEntryFormat => _AppLogSource.LogEntryFormat;

		public IEnumerable<LogEntryColumnType> AvailableColumns =>
			_AppLogSource.LogEntryFormat.Columns.Select( c => c.ColumnType );

		public string DisplayNameShort => _AppLogSource.DisplayNameShort;

		public string DisplayNameFull => _AppLogSource.DisplayNameFull;

		public bool IsSourceUpdateable => _LogWatcher != null;

		public IImmutableList<IAppLogEntryModel> LogEntries => _LogEntries;

		public bool TryFindNextError( SearchDirection searchDirection, IAppLogEntryModel startEntry,
			out IAppLogEntryModel errorEntry )
		{
			// Local copy, so an update or Clear that swaps _LogEntries during the search cannot
			// change the count or indexes used here.
			ImmutableList<IAppLogEntryModel> logEntries = _LogEntries;
			errorEntry = null;
			if( logEntries.Count == 0 )
			{
				return false;
			}

			// A null startEntry, like one that is not in the list, yields -1. A downward search then
			// begins at the first entry, and an upward one finds nothing.
			int startIndex = startEntry == null ? -1 : logEntries.IndexOf( startEntry );
			if( searchDirection == SearchDirection.Forward )
			{
				// Example: a startEntry at index 3 makes the search begin at index 4; the start
				// entry itself is never returned.
				for( int i = ++startIndex; i < logEntries.Count; i++ )
				{
					if( logEntries[i].Level == Level.Error )
					{
						errorEntry = logEntries[i];
						return true;
					}
				}
			}
			else
			{
				for( int i = --startIndex; i >= 0; i-- )
				{
					if( logEntries[i].Level == Level.Error )
					{
						errorEntry = logEntries[i];
						return true;
					}
				}
			}

			return false;
		}

		public bool IsInitialized() => _InitializationTask.IsCompleted;

		public Task WhenInitialized() => _InitializationTask;

		public void Clear()
		{
			// Swaps in the empty list under the lock, so a running update cannot restore the old
			// entries, and subscribers are told only after the swap.
			lock( _SyncRoot )
			{
				Interlocked.Exchange( ref _LogEntries, ImmutableList<IAppLogEntryModel>.Empty );
			}
			this.LogEntryModelsCleared?.Invoke( this, EventArgs.Empty );
		}

		public void Dispose()
		{
			this.Dispose( true );
			GC.SuppressFinalize( this );
		}

		#endregion

		#region Implementation

		private void AddLogLine( ImmutableList<IAppLogEntryModel>.Builder builder, string line )
		{
			// A line starts a new entry when the parser says so, or when no entry exists yet, so a
			// leading continuation line still becomes its own entry.
			if( _AppLogEntryModelParser.IsNewEntry( line ) || _LastCreatedLogEntryModel == null )
			{
				IAppLogEntryModel newEntry = _AppLogEntryModelParser.ParseNew( line );
				_LastCreatedLogEntryModel = newEntry;
				// Evicts from the front until there is room: with a cap of 3 and 3 entries, one is
				// removed and the new one restores 3. These events fire while UpdateLog holds the
				// lock.
				while( builder.Count >= Math.Max( 0, _MaxNumberOfEntries ) )
				{
					IAppLogEntryModel removedEntry = builder[0];
					builder.RemoveAt( 0 );

					LogEntryModelRemoved?.Invoke( this, removedEntry );
				}

				builder.Add( newEntry );
				LogEntryModelAdded?.Invoke( this, newEntry );
				return;
			}

			_AppLogEntryModelParser.AppendMessage( _LastCreatedLogEntryModel, line );
			LogEntryModelUpdated?.Invoke( this, _LastCreatedLogEntryModel );
		}

		private void CreateInitialLogEntries( IEnumerable<string> lines )
		{
			// Materialized because the lines are walked twice, once backward to count and once
			// forward to parse.
			List<string> allLines = lines.ToList();
			int numberOfLastLinesForMaxNumberOfEntries = GetNumberOfLastLinesForMaxNumberOfEntries( allLines );
			IEnumerable<string> lastLines = allLines.Skip( Math.Max( 0, allLines.Count - numberOfLastLinesForMaxNumberOfEntries ) );
			List<IAppLogEntryModel> entries = new List<IAppLogEntryModel>();
			// No events and no cap check here: the cap comes from the line selection, whose first
			// line starts an entry unless the log holds fewer entries than the cap.
			foreach( string line in lastLines )
			{
				if( _AppLogEntryModelParser.IsNewEntry( line ) || _LastCreatedLogEntryModel == null )
				{
					_LastCreatedLogEntryModel = _AppLogEntryModelParser.ParseNew( line );
					entries.Add( _LastCreatedLogEntryModel );
					continue;
				}

				_AppLogEntryModelParser.AppendMessage( _LastCreatedLogEntryModel, line );
			}

			_LogEntries = ImmutableList.CreateRange( entries );
		}

		private int GetNumberOfLastLinesForMaxNumberOfEntries( IReadOnlyList<string> lines )
		{
			int entryCount = 0;
			int lineCount = 0;
			// Counts lines from the end until the cap's number of entry-start lines has been seen.
			// Example: a cap of 2 and lines E1, c, E2, c, c give 5; a cap of 1 gives 3 (c, c, E2).
			for( int i = lines.Count - 1; i >= 0 && entryCount < _MaxNumberOfEntries; i-- )
			{
				lineCount++;
				if( _AppLogEntryModelParser.IsNewEntry( lines[i] ) )
				{
					entryCount++;
				}
			}

			return lineCount;
		}

		private void LogWatcherOnLogChanged( object sender, EventArgs e )
		{
			// Each notification starts its own thread-pool update; overlapping updates wait for
			// each other on _SyncRoot.
			Task.Run( () => { this.UpdateLog(); } );
		}

		private void UpdateLog()
		{
			try
			{
				lock( _SyncRoot )
				{
					_LogEntries = this.AddNewLogLines( _LogEntries );
				}

				// Completion and failure are raised outside the lock; on failure _LogEntries keeps
				// its old value because the assignment never runs.
				UpdateLogEntriesCompleted?.Invoke( this, new EventArgs() );
			}
			catch( Exception e )
			{
				Log.Error( e );
				this.UpdateLogEntriesFailed?.Invoke( this, e.Message );
			}
		}

		private ImmutableList<IAppLogEntryModel> AddNewLogLines( ImmutableList<IAppLogEntryModel> original )
		{
			ImmutableList<IAppLogEntryModel>.Builder builder = ImmutableList.CreateBuilder<IAppLogEntryModel>();
			// Works on a copy, so the shared list stays untouched until UpdateLog assigns the
			// result.
			builder.AddRange( original );
			using( ILogDataProvider logDataProvider = _AppLogSource.GetLogDataProvider() )
			{
				Stream stream = logDataProvider.Stream;
				if( !stream.CanSeek )
				{
					stream = new ReadSeekableStream( stream, 1024, true );
				}

				foreach( string line in _TextReader.ReadNewLines( stream, logDataProvider.Length ) )
				{
					AddLogLine( builder, line );
				}

				return builder.ToImmutable();
			}
		}

		protected virtual void Dispose( bool disposing )
		{
			if( this.IsDisposed )
			{
				return;
			}

			if( disposing && _LogWatcher != null )
			{
				_LogWatcher.LogChanged -= LogWatcherOnLogChanged;
				_LogWatcher.Stop();
				_LogWatcher.Dispose();
			}

			this.IsDisposed = true;
		}

		private void ReadLogInitially()
		{
			lock( _SyncRoot )
			{
				// Started inside the lock before reading, so an update triggered by an early
				// change waits until the initial list is in place.
				_LogWatcher?.Start();

				using( ILogDataProvider logDataProvider = _AppLogSource.GetLogDataProvider() )
				{
					Stream stream = logDataProvider.Stream;
					if( !stream.CanSeek )
					{
						stream = new ReadSeekableStream( stream, 1024, true );
					}

					IEnumerable<string> lines = _TextReader.ReadNewLines( stream, logDataProvider.Length );
					// CreateInitialLogEntries materializes the lines with ToList, so reading
					// finishes before the data provider is disposed.
					CreateInitialLogEntries( lines );
				}
			}
		}

		private List<LogEntryColumnType> IdentifyAvailableColumns()
		{
			List<LogEntryColumnType> columnTypes = new List<LogEntryColumnType>();
			foreach( LogEntryColumn logEntryColumn in _AppLogSource.LogEntryFormat.Columns )
			{
				columnTypes.Add( logEntryColumn.ColumnType );
			}

			return columnTypes;
		}

		#endregion
	}
}
