using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogSources.LogEntryFormats {
	/// <summary>
	/// The entire format description of the logger's output. (This means the logger's format rules.)
	/// </summary>
	public class LogEntryFormat {
		#region Constructor

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <exception cref="ArgumentNullException">
		/// Thrown, when columns is NULL.
		/// </exception>
		public LogEntryFormat( IEnumerable<LogEntryColumn> columns,
			int levelColumnIndex ) {
			// Without a format argument, timestamps follow the log4net-style pattern, for example
			// "2020-01-31 13:45:07,123".
			Columns = columns ?? throw new ArgumentNullException( "columns" );
			LevelColumnIndex = levelColumnIndex;
			TimestampFormat = "yyyy-MM-dd HH:mm:ss,fff";
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <exception cref="ArgumentNullException">
		/// Thrown, when columns or timestampFormat is NULL.
		/// </exception>
		public LogEntryFormat( IEnumerable<LogEntryColumn> columns, int levelColumnIndex,
			string timestampFormat ) {
			Columns = columns ?? throw new ArgumentNullException( "columns" );
			TimestampFormat = timestampFormat ?? throw new ArgumentNullException( "timestampFormat" );
			LevelColumnIndex = levelColumnIndex;
		}
		#endregion

		#region Static methods

		/// <summary>
		/// Determines the file format by analysing the beginning of the file.
		/// </summary>
		/// <exception cref="ArgumentNullException">
		/// Thrown, when filePath is NULL.
		/// </exception>
		/// <exception cref="IOException">
		/// Thrown, when something went wrong with the file (not found, locked, etc.).
		/// </exception>
		public static LogEntryFormat Detect( string filePath ) {
			if ( filePath == null ) {
				throw new ArgumentNullException( "filePath" );
			}

			// FileShare.ReadWrite lets the file be read while the logger still has it open for
			// writing.
			using ( var stream = new FileStream( filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite ) ) {
				return Detect( stream, filePath );
			}
		}

		/// <summary>
		/// Determines the file format by analysing the beginning of the stream.
		/// </summary>
		/// <param name="stream">The data stream to evaluate.</param>
		/// <param name="errorDisplayPath">The path to use when constructing a FileFormatException.</param>
		/// <exception cref="ArgumentNullException">
		/// Thrown, when stream is NULL.
		/// </exception>
		public static LogEntryFormat Detect( Stream stream, string errorDisplayPath ) {
			if ( stream == null ) {
				throw new ArgumentNullException( nameof( stream ) );
			}

			string firstLine;
			// leaveOpen is true, so the caller's stream is not closed here, but the reader's
			// buffering may have moved the stream position past the first line.
			using ( var reader = new StreamReader( stream, Encoding.UTF8, true, 1024, true ) ) {
				firstLine = reader.ReadLine();
			}

			// An empty file or an empty first line cannot be classified. Uri needs an absolute
			// path, so a relative errorDisplayPath is taken from the current folder.
			if ( string.IsNullOrEmpty( firstLine ) ) {
				throw new FileFormatException( new Uri( Path.GetFullPath( errorDisplayPath ) ) );
			}

			// Only the server format starts with something other than '[', because its first
			// column begins at index 0.
			if ( firstLine[0] != '[' ) {
				return WellKnownLogEntryFormats.ServerFormat;
			}

			// The client format puts ']' right after its process column, which spans 1 to 14, so
			// the character at index 15 tells it apart from the AutoImporter format.
			return firstLine.Length > 15 && firstLine[15] == ']'
				? WellKnownLogEntryFormats.ClientFormat
				: WellKnownLogEntryFormats.AutoImporterFormat;
		}
		#endregion

		#region Properties

		/// <summary>
		/// The column descriptions.
		/// </summary>
		public IEnumerable<LogEntryColumn> Columns {
			get;
		}

		/// <summary>
		/// The index of the column containing the message level (INFO, WARN, etc.).
		/// </summary>
		public int LevelColumnIndex {
			get;
		}

		/// <summary>
		/// The timestamp format string used by .NET.
		/// </summary>
		public string TimestampFormat {
			get;
		}
		#endregion
	}
}
