/*
 * Runs end-to-end scenarios through MultiLogModel and LogModelFactory, opening files written into
 * _Folder with the statically imported Logs helpers. It covers application logs in three formats,
 * JSON upload logs (.logx), zip archives, files that grow while open, error search and clearing,
 * logs held in memory, and writing import files. Each model is disposed by a using declaration,
 * and sample lines, times and upload entries come from the Line, Time and Upload helpers.
 * Descriptions of several logs are sorted ordinally, so the asserts do not depend on the order in
 * which logs finish loading.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using log4net.Core;
using Xunit;
using Zenlelio.WELVIREL.PiWeb.Common.Logging.Import;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels.AppLogs;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels.AppLogs.EntryParsers;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels.UploadLogs;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogSources;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogSources.LogEntryFormats;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Infrastructure.LogModels.Factories;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Infrastructure.LogSources.AppLogs;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Infrastructure.LogSources.UploadLogs;
using LogTextReader = Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels.AppLogs.TextReaders.TextReader;
using static Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Tests.Logs;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Tests
{
	public class LogTests : TempFolderTest
	{
		#region Tests

		/// <summary>Each format is detected and parsed; lines without a timestamp or a known level join the message.</summary>
		[Theory]
		[InlineData( ApplicationLogType.Client, "PiWeb.log" )]
		[InlineData( ApplicationLogType.Server, "PiWebServer.log.3" )]
		[InlineData( ApplicationLogType.AutoImporter, "AutoImporter.log" )]
		public async Task ReadsAnApplicationLog( ApplicationLogType type, string fileName )
		{
			LogEntryFormat format = Format( type );
			// The line is laid out in the format's shape, but its level NOPE is not known, so it
			// must not start an entry.
			string unknownLevel = Line( format, 1, "NOPE", "detail" );
			// The file name for Server carries a rotation number. "  at step 2" has no timestamp
			// and belongs to the first entry.
			string path = Write( fileName, Line( format, 0, "INFO", "started" ), "  at step 2", unknownLevel, Line( format, 2, "ERROR", " failed  " ) );
			using MultiLogModel multiLogModel = new MultiLogModel( new LogModelFactory() );

			IAppLogModel log = (IAppLogModel)( await Open( multiLogModel, path ) ).Single();

			Assert.Same( format, log.LogEntryFormat );
			// LevelColumnIndex must point at the Level column within the format's columns.
			Assert.Equal( LogEntryColumnType.Level, format.Columns.ElementAt( format.LevelColumnIndex ).ColumnType );
			// Continuation lines join the message with NL, and the NOPE line joins it whole. "
			// failed  " keeps its spaces, so the message is not trimmed.
			Assert.Equal( new[] { "started" + NL + "  at step 2" + NL + unknownLevel, " failed  " }, log.LogEntries.Select( e => e.Message ) );
			Assert.Equal( new[] { Level.Info, Level.Error }, log.LogEntries.Select( e => e.Level ) );
			// Only two timestamps appear, because the line with time 1 became message text.
			Assert.Equal( new[] { Time( 0 ), Time( 2 ) }, log.LogEntries.Select( e => e.Timestamp ) );
			// Every other available column of the second entry must hold the helper's text for
			// that column. Value maps each column to the matching entry property.
			foreach( LogEntryColumnType column in log.AvailableColumns.Except( new[] { LogEntryColumnType.Timestamp, LogEntryColumnType.Level, LogEntryColumnType.Message } ) )
			{
				Assert.Equal( Text( column ), Value( log.LogEntries[1], column ) );
			}
		}

		[Fact]
		public async Task ReadsAnUploadLogAndHandlesAMissingFile()
		{
			string path = Path.Combine( _Folder, "upload.logx" );
			// Each upload entry carries the upload minute, a state and file names.
			File.WriteAllText( path, UploadLogJson( Upload( 1, UploadFileEntryState.Success, "a.txt" ), Upload( 2, UploadFileEntryState.Error, "b.txt" ) ) );
			string missing = Path.Combine( _Folder, "missing.logx" );
			using MultiLogModel multiLogModel = new MultiLogModel( new LogModelFactory() );
			using MultiLogModel missingModel = new MultiLogModel( new LogModelFactory() );
			using MultiLogModel emptyModel = new MultiLogModel( new LogModelFactory() );

			IUploadLogModel log = (IUploadLogModel)( await Open( multiLogModel, path ) ).Single();

			Assert.Equal( new[] { UploadFileEntryState.Success, UploadFileEntryState.Error }, log.LogEntries.Select( e => e.UploadState ) );
			// The import data bytes decode to the minute and file name stored for that entry, here
			// "2:b.txt".
			Assert.Equal( "2:b.txt", Encoding.UTF8.GetString( log.LogEntries[1].ImportData.Single().Data ) );
			// Opened the default way, a missing file faults with FileNotFoundException. Separate
			// models keep that failure away from the other logs.
			await Assert.ThrowsAsync<FileNotFoundException>( () => Open( missingModel, missing ) );
			// With MissingFileBehavior.EmptyLog the same missing path loads as a log with no
			// entries.
			emptyModel.OpenLog( new FileUploadLogSource( missing, MissingFileBehavior.EmptyLog ) );
			await emptyModel.WhenInitialized();
			Assert.Empty( ( (IUploadLogModel)emptyModel.Logs.Single() ).LogEntries );
		}

		[Fact]
		public async Task ReadsTheLogsOfAZipArchive()
		{
			string zip = Path.Combine( _Folder, "logs.zip" );
			using( ZipArchive archive = ZipFile.Open( zip, ZipArchiveMode.Create ) )
			{
				// "\n  more\n" adds a continuation line and ends the file with a line break.
				AddEntry( archive, "PiWeb.log", Line( WellKnownLogEntryFormats.ClientFormat, 0, "INFO", "client" ) + "\n  more\n" );
				// Entries in subfolders and names with a rotation number are read too.
				AddEntry( archive, "sub/Server.log.1", Line( WellKnownLogEntryFormats.ServerFormat, 1, "WARN", "server" ) + "\n" );
				AddEntry( archive, "upload.logx", UploadLogJson( Upload( 1 ) ) );
				AddEntry( archive, "sub/old.logx", UploadLogJson( Upload( 2 ), Upload( 3 ) ) );
				// The text file is skipped, which is why only four descriptions are expected.
				AddEntry( archive, "readme.txt", "not a log" );
			}

			using MultiLogModel multiLogModel = new MultiLogModel( new LogModelFactory() );

			ILogModel[] logs = await Open( multiLogModel, zip );

			// For the client log, the file's "\n" break between lines becomes NL in the message.
			// The second archive upload log is described as "2|3", its minutes in order.
			Assert.Equal( new[] { "Log: client" + NL + "  more", "Log: server", "Upload: 1", "Upload: 2|3" }, logs.Select( Describe ).OrderBy( d => d, StringComparer.Ordinal ) );
		}

		/// <summary>Appended lines arrive through the watcher (a line still being written waits); past the maximum the oldest entries leave; an upload log is read again, and a failed reread is reported.</summary>
		[Fact]
		public async Task FollowsAGrowingLog()
		{
			LogEntryFormat format = WellKnownLogEntryFormats.ClientFormat;
			string path = Write( "grow.log", Line( format, 0, "INFO", "0" ) );
			// Four entries, with messages "1" to "4".
			string bounded = Write( "bounded.log", Enumerable.Range( 1, 4 ).Select( i => Line( format, i, "INFO", i.ToString() ) ).ToArray() );
			using MultiLogModel multiLogModel = new MultiLogModel( new LogModelFactory() );
			using AppLogModel boundedLog = new AppLogModel( new FileAppLogSource( bounded, format, Encoding.UTF8 ), new AppLogEntryModelParser( format ), new LogTextReader( Encoding.UTF8 ), 3 );
			ConcurrentQueue<string> removed = new ConcurrentQueue<string>();
			// Removed entries are recorded in the order they leave.
			boundedLog.LogEntryModelRemoved += ( sender, entry ) => removed.Enqueue( entry.Message );

			IAppLogModel log = (IAppLogModel)( await Open( multiLogModel, path ) ).Single();
			// The text ends with "  cont" and no line break, so that line is still incomplete.
			// Three entries appear first.
			File.AppendAllText( path, Line( format, 1, "INFO", "1" ) + "\r\n" + Line( format, 2, "INFO", "2" ) + "\r\n  cont" );
			await WaitUntil( () => log.LogEntries.Count == 3 );
			File.AppendAllText( path, "inued\r\n" );
			// Once the line is completed, the last message reads "2", NL, "  continued". The
			// unfinished fragment was not kept as "  cont".
			await WaitUntil( () => log.LogEntries.Last().Message == "2" + NL + "  continued" );

			await boundedLog.WhenInitialized();
			Assert.Equal( new[] { "2", "3", "4" }, boundedLog.LogEntries.Select( e => e.Message ) );
			File.AppendAllLines( bounded, new[] { Line( format, 5, "INFO", "5" ), Line( format, 6, "INFO", "6" ) } );
			// Appending 5 and 6 to the capped log pushes out the two oldest, leaving "4", "5",
			// "6".
			await WaitUntil( () => boundedLog.LogEntries.Select( e => e.Message ).SequenceEqual( new[] { "4", "5", "6" } ) );
			// Only the removals after subscription appear: "2" and then "3".
			Assert.Equal( new[] { "2", "3" }, removed );

			string upload = Path.Combine( _Folder, "upload.logx" );
			File.WriteAllText( upload, UploadLogJson( Upload( 1 ) ) );
			using MultiLogModel uploadModel = new MultiLogModel( new LogModelFactory() );
			IUploadLogModel uploadLog = (IUploadLogModel)( await Open( uploadModel, upload ) ).Single();
			string failure = null;
			uploadLog.UpdateLogEntriesFailed += ( sender, message ) => failure = message;
			// An upload log is rewritten whole, and the model reads it again to two entries.
			File.WriteAllText( upload, UploadLogJson( Upload( 1 ), Upload( 2 ) ) );
			await WaitUntil( () => uploadLog.LogEntries.Count == 2 );
			// Content that is not an upload log raises UpdateLogEntriesFailed with a message
			// instead of changing the entries.
			File.WriteAllText( upload, "not an upload log" );
			await WaitUntil( () => failure != null );
		}

		/// <summary>Searches for errors both ways from a start entry (null: the first), then clears the log.</summary>
		[Fact]
		public async Task FindsErrorsAndClears()
		{
			LogEntryFormat format = WellKnownLogEntryFormats.ClientFormat;
			// The entries are ERROR, INFO, ERROR and WARN, so only indexes 0 and 2 count as
			// errors.
			string path = Write( "errors.log", Line( format, 0, "ERROR", "a" ), Line( format, 1, "INFO", "b" ), Line( format, 2, "ERROR", "c" ), Line( format, 3, "WARN", "d" ) );
			using MultiLogModel multiLogModel = new MultiLogModel( new LogModelFactory() );
			IAppLogModel log = (IAppLogModel)( await Open( multiLogModel, path ) ).Single();
			// The list is captured before Clear so the asserts can name entries by index.
			var entries = log.LogEntries;
			bool cleared = false;
			log.LogEntryModelsCleared += ( sender, args ) => cleared = true;

			// A null start means the search begins at the first entry, which is itself an error
			// and is returned.
			Assert.True( log.TryFindNextError( SearchDirection.Forward, null, out IAppLogEntryModel first ) );
			Assert.Same( entries[0], first );
			// A given start entry is excluded, so from entry 0 the next error is entry 2.
			Assert.True( log.TryFindNextError( SearchDirection.Forward, entries[0], out IAppLogEntryModel next ) );
			Assert.Same( entries[2], next );
			// After entry 2 only a WARN follows, so there is no result.
			Assert.False( log.TryFindNextError( SearchDirection.Forward, entries[2], out _ ) );
			Assert.True( log.TryFindNextError( SearchDirection.Backward, entries[3], out IAppLogEntryModel previous ) );
			Assert.Same( entries[2], previous );
			// Before entry 0 there is nothing to find.
			Assert.False( log.TryFindNextError( SearchDirection.Backward, entries[0], out _ ) );

			// Clear raises LogEntryModelsCleared and empties the entries.
			log.Clear();

			Assert.True( cleared );
			Assert.Empty( log.LogEntries );
		}

		[Fact]
		public async Task ReadsLogsHeldInMemory()
		{
			byte[] appLog = Encoding.UTF8.GetBytes( Line( WellKnownLogEntryFormats.AutoImporterFormat, 0, "DEBUG", "memory" ) + "\n" );
			byte[] uploadLog = Encoding.UTF8.GetBytes( UploadLogJson( Upload( 1 ), Upload( 2 ) ) );
			using MultiLogModel multiLogModel = new MultiLogModel( new LogModelFactory() );
			// Application and upload logs can be read from byte arrays, without any file.
			multiLogModel.OpenLog( new BytesAppLogSource( appLog, WellKnownLogEntryFormats.AutoImporterFormat, Encoding.UTF8, "app", "app" ) );
			multiLogModel.OpenLog( new BytesUploadLogSource( uploadLog, "bytes", "bytes" ) );
			// A source built from upload entries already in memory.
			multiLogModel.OpenLog( new UploadEntriesLogSource( new[] { Upload( 3 ) }, "entries", "entries" ) );

			await multiLogModel.WhenInitialized();

			// Two entry sources with different entries and names are not equal.
			Assert.False( new UploadEntriesLogSource( new[] { Upload( 4 ) }, "a", "a" ).Equals( new UploadEntriesLogSource( new[] { Upload( 5 ) }, "b", "b" ) ) );
			Assert.Equal( new[] { "Log: memory", "Upload: 1|2", "Upload: 3" }, multiLogModel.Logs.Select( Describe ).OrderBy( d => d, StringComparer.Ordinal ) );
		}

		/// <summary>Writes the chosen entries' import files, numbering name clashes; a missing folder faults the task.</summary>
		[Fact]
		public async Task WritesImportFiles()
		{
			string path = Path.Combine( _Folder, "upload.logx" );
			File.WriteAllText( path, UploadLogJson( Upload( 1, UploadFileEntryState.Success, "a.txt" ), Upload( 2, UploadFileEntryState.Error, "a.txt", "b.bin" ), Upload( 3, UploadFileEntryState.Success, "c.txt" ) ) );
			string target = Directory.CreateDirectory( Path.Combine( _Folder, "out" ) ).FullName;
			using MultiLogModel multiLogModel = new MultiLogModel( new LogModelFactory() );
			IUploadLogModel log = (IUploadLogModel)( await Open( multiLogModel, path ) ).Single();

			// Only the first two upload entries are written, so c.txt from the third never
			// appears.
			await log.WriteImportFilesAsync( log.LogEntries.Take( 2 ), target );

			// Both written entries hold an a.txt. The one from the first entry keeps its name and
			// the later one becomes "a (1).txt". Each file holds the minute and file name of its
			// entry.
			Assert.Equal( new[] { "a (1).txt:2:a.txt", "a.txt:1:a.txt", "b.bin:2:b.bin" },
				Directory.GetFiles( target ).Select( f => Path.GetFileName( f ) + ":" + File.ReadAllText( f ) ).OrderBy( f => f, StringComparer.Ordinal ) );
			// A target folder that does not exist faults the returned task with
			// DirectoryNotFoundException.
			await Assert.ThrowsAsync<DirectoryNotFoundException>( () => log.WriteImportFilesAsync( log.LogEntries, Path.Combine( _Folder, "missing" ) ) );
		}

		#endregion

		#region Implementation

		/// <summary>
		/// The using declaration disposes the writer when the method returns, flushing the text
		/// into the entry. A ZipArchive in Create mode allows only one entry to be open for writing
		/// at a time, so this must happen before the next entry is created.
		/// </summary>
		private static void AddEntry( ZipArchive archive, string name, string text )
		{
			using StreamWriter writer = new StreamWriter( archive.CreateEntry( name ).Open() );
			writer.Write( text );
		}

		/// <summary>
		/// An application log is described by its messages and an upload log by its upload minutes,
		/// each joined with "|". Any other log gives null.
		/// </summary>
		private static string Describe( ILogModel log ) => log switch
		{
			IAppLogModel appLog => "Log: " + string.Join( "|", appLog.LogEntries.Select( e => e.Message ) ),
			IUploadLogModel uploadLog => "Upload: " + string.Join( "|", uploadLog.LogEntries.Select( e => e.UploadTime.Minute ) ),
			_ => null
		};

		/// <summary>
		/// Any column not named here falls to the last arm and returns AutoImporterID.
		/// </summary>
		private static string Value( IAppLogEntryModel entry, LogEntryColumnType column ) => column switch
		{
			LogEntryColumnType.Process => entry.Process,
			LogEntryColumnType.Component => entry.Component,
			LogEntryColumnType.UserHostAddress => entry.UserHostAddress,
			LogEntryColumnType.Username => entry.Username,
			LogEntryColumnType.ServiceType => entry.ServiceType,
			LogEntryColumnType.ProcessID => entry.ProcessID,
			LogEntryColumnType.CorrelationID => entry.CorrelationID,
			_ => entry.AutoImporterID
		};

		#endregion
	}
}
