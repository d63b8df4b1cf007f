/*
 * Provides helpers for log viewer tests. Logs builds fixed-width log lines by placing each
 * column's text at its start index, and builds upload log entries and their JSON. TempFolderTest
 * gives each test instance a fresh folder, writes files into it, opens them through
 * LogSourceFactory into a MultiLogModel, and can poll for a condition. GlobalStateCollection
 * groups tests that must not run in parallel.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xunit;
using Zenlelio.WELVIREL.PiWeb.Common.Logging.Import;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogSources;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogSources.LogEntryFormats;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Infrastructure.LogSources.Factories;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Tests
{
	/// <summary>
	/// Builds log lines and upload entries for the tests.
	/// </summary>
	internal static class Logs
	{
		#region Fields

		/// <summary>
		/// Fixed texts for columns other than Timestamp, Level and Message; Text and Line throw
		/// KeyNotFoundException for any other column type missing here.
		/// </summary>
		private static readonly Dictionary<LogEntryColumnType, string> Texts = new Dictionary<LogEntryColumnType, string>
		{
			{ LogEntryColumnType.Process, "PiWeb.exe" },
			{ LogEntryColumnType.Component, "Startup" },
			{ LogEntryColumnType.UserHostAddress, "localhost" },
			{ LogEntryColumnType.Username, "admin" },
			{ LogEntryColumnType.ServiceType, "svc" },
			{ LogEntryColumnType.ProcessID, "4711" },
			{ LogEntryColumnType.CorrelationID, "c0ffee" },
			{ LogEntryColumnType.AutoImporterID, "importer-1" }
		};

		#endregion

		#region Public

		public static readonly string NL = Environment.NewLine;

		/// <summary>
		/// Any type other than Client or Server falls back to the AutoImporter format.
		/// </summary>
		public static LogEntryFormat Format( ApplicationLogType type ) => type switch
		{
			ApplicationLogType.Client => WellKnownLogEntryFormats.ClientFormat,
			ApplicationLogType.Server => WellKnownLogEntryFormats.ServerFormat,
			_ => WellKnownLogEntryFormats.AutoImporterFormat
		};

		/// <summary>
		/// Fixed date with millisecond 123; second must be 0 to 59, otherwise DateTime throws.
		/// </summary>
		public static DateTime Time( int second ) => new DateTime( 2026, 1, 2, 10, 0, second, 123 );

		public static string Text( LogEntryColumnType type ) => Texts[type];

		/// <summary>
		/// A line of the format: each column's text at its StartIndex, '[' at 0 (client, AutoImporter) and ']' at 15 (client).
		/// </summary>
		public static string Line( LogEntryFormat format, int second, string level, string message )
		{
			// Pairs each column's StartIndex with its text; Timestamp uses the invariant culture
			// so lines match on every machine.
			List<(int, string)> parts = format.Columns.Select( c => ( c.StartIndex, c.ColumnType switch
			{
				LogEntryColumnType.Timestamp => Time( second ).ToString( "yyyy-MM-dd HH:mm:ss,fff", CultureInfo.InvariantCulture ),
				LogEntryColumnType.Level => level,
				LogEntryColumnType.Message => message,
				_ => Texts[c.ColumnType]
			} ) ).ToList();
			if( format != WellKnownLogEntryFormats.ServerFormat )
			{
				// Added after the columns so Build writes the bracket last and overwrites whatever
				// column text sits at position 0.
				parts.Add( ( 0, "[" ) );
			}

			if( format == WellKnownLogEntryFormats.ClientFormat )
			{
				parts.Add( ( 15, "]" ) );
			}

			return Build( parts );
		}

		/// <summary>
		/// Later parts overwrite earlier ones where they overlap, and gaps stay spaces: (0,"ab")
		/// and (3,"c") give "ab c". An empty sequence makes Max throw.
		/// </summary>
		public static string Build( IEnumerable<(int Position, string Text)> parts )
		{
			char[] line = new string( ' ', parts.Max( p => p.Position + p.Text.Length ) ).ToCharArray();
			foreach( (int position, string text) in parts )
			{
				text.CopyTo( 0, line, position, text.Length );
			}

			return new string( line );
		}

		public static UploadLogEntry Upload( int minute, UploadFileEntryState state = UploadFileEntryState.Success, params string[] files )
		{
			return new UploadLogEntry
			{
				UploadTime = new DateTime( 2026, 1, 2, 10, minute, 0 ),
				UploadState = state,
				ImportClientName = "client",
				ImportData = files.Select( f => new ImportDataBackup { Filename = f, Data = Encoding.UTF8.GetBytes( minute + ":" + f ) } ).ToList()
			};
		}

		public static string UploadLogJson( params UploadLogEntry[] entries ) => JsonConvert.SerializeObject( new UploadLog( entries ) );

		#endregion
	}

	/// <summary>
	/// Gives each test its own temp folder and deletes it afterwards; Write makes a log as on Windows (BOM, CRLF).
	/// </summary>
	public abstract class TempFolderTest : IDisposable
	{
		#region Fields

		/// <summary>
		/// A new GUID per instance keeps parallel tests from sharing a folder.
		/// </summary>
		protected readonly string _Folder = Path.Combine( Path.GetTempPath(), Guid.NewGuid().ToString() );

		#endregion

		#region Public

		protected TempFolderTest()
		{
			Directory.CreateDirectory( _Folder );
		}

		public void Dispose()
		{
			// Recursive delete, so files written by the test go with the folder.
			Directory.Delete( _Folder, true );
		}

		#endregion

		#region Implementation

		protected string Write( string name, params string[] lines )
		{
			string path = Path.Combine( _Folder, name );
			// Every line, including the last, ends in CRLF.
			File.WriteAllText( path, string.Concat( lines.Select( l => l + "\r\n" ) ), Encoding.UTF8 );
			return path;
		}

		protected static async Task<ILogModel[]> Open( MultiLogModel multiLogModel, string path )
		{
			// A path can yield several sources; each is opened before waiting so all initialize
			// together.
			foreach( ILogSource source in LogSourceFactory.CreateLogSources( path ) )
			{
				multiLogModel.OpenLog( source );
			}

			await multiLogModel.WhenInitialized();
			return multiLogModel.Logs.ToArray();
		}

		protected static async Task WaitUntil( Func<bool> condition )
		{
			DateTime deadline = DateTime.UtcNow.AddSeconds( 10 );
			// Polls every 50 ms for up to 10 seconds; the final assert fails the test if the
			// condition never became true.
			while( !condition() && DateTime.UtcNow < deadline )
			{
				await Task.Delay( 50 );
			}

			Assert.True( condition() );
		}

		#endregion
	}

	/// <summary>
	/// Tests in this collection run one after another, not alongside each other.
	/// </summary>
	[CollectionDefinition( "GlobalState", DisableParallelization = true )]
	public class GlobalStateCollection
	{
	}
}
