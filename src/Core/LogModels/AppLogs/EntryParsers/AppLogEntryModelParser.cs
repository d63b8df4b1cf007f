using System;
using System.Globalization;
using System.Linq;
using log4net.Core;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogSources.LogEntryFormats;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels.AppLogs.EntryParsers
{
	/// <summary>
	/// Cuts a line into the columns of a fixed-column format. StartIndex and EndIndex are inclusive
	/// character positions; the message runs to the end of the line.
	/// </summary>
	public class AppLogEntryModelParser : IAppLogEntryModelParser
	{
		#region Fields

		private static readonly Level[] KnownLevels =
		{
			Level.Trace, Level.Debug, Level.Info, Level.Notice, Level.Warn, Level.Error, Level.Severe, Level.Critical,
			Level.Alert, Level.Fatal, Level.Emergency
		};

		private readonly LogEntryFormat _LogEntryFormat;

		private readonly LogEntryColumn _TimestampColumn;

		private readonly LogEntryColumn _LevelColumn;

		#endregion

		#region Public

		public AppLogEntryModelParser( LogEntryFormat logEntryFormat )
		{
			_LogEntryFormat = logEntryFormat ?? throw new ArgumentNullException( nameof(logEntryFormat) );
			_TimestampColumn = logEntryFormat.Columns.FirstOrDefault( c => c.ColumnType == LogEntryColumnType.Timestamp );
			_LevelColumn = logEntryFormat.Columns.FirstOrDefault( c => c.ColumnType == LogEntryColumnType.Level );
		}

		/// <summary>
		/// A line starts an entry when its timestamp column holds a timestamp of the format and its
		/// level column a known level; any other line continues the previous message.
		/// </summary>
		public bool IsNewEntry( string line )
		{
			return line != null && _TimestampColumn != null && TryParseTimestamp( GetColumnText( line, _TimestampColumn ), out _ ) &&
			       ( _LevelColumn == null || ParseLevel( GetColumnText( line, _LevelColumn ) ) != null );
		}

		public IAppLogEntryModel ParseNew( string line )
		{
			if( line == null )
			{
				throw new ArgumentNullException( nameof(line) );
			}

			AppLogEntryModel entry = new AppLogEntryModel { Level = Level.Info };
			foreach( LogEntryColumn column in _LogEntryFormat.Columns )
			{
				string text = GetColumnText( line, column );
				switch( column.ColumnType )
				{
					case LogEntryColumnType.Timestamp:
						TryParseTimestamp( text, out DateTime timestamp );
						entry.Timestamp = timestamp;
						break;
					case LogEntryColumnType.Level:
						entry.Level = ParseLevel( text ) ?? Level.Info;
						break;
					case LogEntryColumnType.Process:
						entry.Process = text;
						break;
					case LogEntryColumnType.Component:
						entry.Component = text;
						break;
					case LogEntryColumnType.UserHostAddress:
						entry.UserHostAddress = text;
						break;
					case LogEntryColumnType.Username:
						entry.Username = text;
						break;
					case LogEntryColumnType.ServiceType:
						entry.ServiceType = text;
						break;
					case LogEntryColumnType.ProcessID:
						entry.ProcessID = text;
						break;
					case LogEntryColumnType.CorrelationID:
						entry.CorrelationID = text;
						break;
					case LogEntryColumnType.AutoImporterID:
						entry.AutoImporterID = text;
						break;
					case LogEntryColumnType.Message:
						entry.Message = text;
						break;
				}
			}

			return entry;
		}

		public void AppendMessage( IAppLogEntryModel logEntry, string line )
		{
			if( logEntry == null )
			{
				throw new ArgumentNullException( nameof(logEntry) );
			}

			logEntry.AppendMessage( line );
		}

		#endregion

		#region Implementation

		private static string GetColumnText( string line, LogEntryColumn column )
		{
			if( column.StartIndex >= line.Length )
			{
				return string.Empty;
			}

			// The message column ends at int.MaxValue, which stands for the end of the line.
			int length = (int)Math.Min( (long)column.EndIndex - column.StartIndex + 1, line.Length - column.StartIndex );
			string text = line.Substring( column.StartIndex, length );
			return column.ColumnType == LogEntryColumnType.Message ? text : text.Trim();
		}

		private bool TryParseTimestamp( string text, out DateTime timestamp )
		{
			return DateTime.TryParseExact( text, _LogEntryFormat.TimestampFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out timestamp );
		}

		private static Level ParseLevel( string text )
		{
			return KnownLevels.FirstOrDefault( level => string.Equals( level.Name, text, StringComparison.OrdinalIgnoreCase ) );
		}

		#endregion
	}
}
