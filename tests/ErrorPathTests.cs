/*
 * Checks how the log library handles bad or borderline input: detecting a format from a file whose
 * first line is empty, the index checks of LogEntryColumn, classifying paths, creating sources for
 * a file of no known kind, and filtering upload entries by a cut-off time. Files are written into
 * _Folder from the TempFolderTest base class, and sample entries come from the statically imported
 * Logs helpers.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels.UploadLogs;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogSources.LogEntryFormats;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Infrastructure.LogModels.Factories;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Infrastructure.LogSources.Factories;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Infrastructure.LogSources.UploadLogs;
using static Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Tests.Logs;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Tests
{
	public class ErrorPathTests : TempFolderTest
	{
		#region Tests

		[Theory]
		[InlineData( "" )]
		[InlineData( "\nsecond line\n" )]
		public void DetectRejectsAnEmptyFirstLine( string text )
		{
			// Neither text has a usable first line: "" has no line at all, and the other begins
			// with a line break, so there is no text that could be matched against a format.
			string path = Path.Combine( _Folder, "empty.log" );
			File.WriteAllText( path, text );

			Assert.Throws<FileFormatException>( () => LogEntryFormat.Detect( path ) );
		}

		/// <summary>Negative indexes and an end before the start are rejected; a one-character column is allowed.</summary>
		[Theory]
		[InlineData( -1, 0, typeof( ArgumentOutOfRangeException ) )]
		[InlineData( 0, -1, typeof( ArgumentOutOfRangeException ) )]
		[InlineData( 5, 4, typeof( ArgumentException ) )]
		[InlineData( 5, 5, null )]
		public void LogEntryColumnChecksItsIndexes( int startIndex, int endIndex, Type expected )
		{
			// Record.Exception gives null when the constructor succeeds, so the valid (5, 5) case
			// compares null with null. Assert.Equal on Type needs the exact type, which keeps (5,
			// 4) apart from the negative cases: their ArgumentOutOfRangeException derives from
			// ArgumentException.
			Exception error = Record.Exception( () => new LogEntryColumn( LogEntryColumnType.Level, startIndex, endIndex ) );

			Assert.Equal( expected, error?.GetType() );
		}

		[Theory]
		[InlineData( "PiWeb.log", LogFileType.ApplicationFile )]
		[InlineData( "PiWeb.log.3", LogFileType.ApplicationFile )]
		[InlineData( "upload.logx", LogFileType.UploadLogFile )]
		[InlineData( "logs.zip", LogFileType.ZipFile )]
		[InlineData( "uploads.logx.zip", LogFileType.ZipFile )]
		[InlineData( "old.logx/notes.txt", LogFileType.Unexpected )]
		[InlineData( "notes.txt", LogFileType.Unexpected )]
		public void ClassifiesFilePaths( string fileName, LogFileType expected )
		{
			// No file is created at these paths, so the expected kind comes from the path text
			// alone. "PiWeb.log.3" still counts as an application log. "uploads.logx.zip" is a zip
			// because of its last extension. "old.logx/notes.txt" is unexpected even though a
			// folder in the path ends in .logx.
			Assert.Equal( expected, FilePathClassifier.Classify( Path.Combine( _Folder, fileName ) ) );
		}

		[Fact]
		public void CreatesNoSourceForAnUnexpectedFile()
		{
			// The file exists and holds text, but its .txt name leads to an empty sequence rather
			// than an exception.
			string path = Write( "notes.txt", "not a log" );

			Assert.Empty( LogSourceFactory.CreateLogSources( path ) );
		}

		/// <summary>Only entries uploaded strictly after the given minute are returned.</summary>
		[Theory]
		[InlineData( new int[0], 5, new int[0] )]
		[InlineData( new[] { 10, 20, 30 }, 5, new[] { 10, 20, 30 } )]
		[InlineData( new[] { 10, 20, 30 }, 10, new[] { 20, 30 } )]
		[InlineData( new[] { 10, 20, 30 }, 25, new[] { 30 } )]
		[InlineData( new[] { 10, 20, 30 }, 30, new int[0] )]
		[InlineData( new[] { 10, 20, 30 }, 35, new int[0] )]
		public async Task GetsTheEntriesAddedAfterATime( int[] minutes, int after, int[] expected )
		{
			using IUploadLogModel log = (IUploadLogModel)new LogModelFactory().CreateLogModel( new UploadEntriesLogSource( minutes.Select( m => Upload( m ) ).ToArray(), "entries", "entries" ) );
			// Entries load asynchronously, so the query waits for initialization.
			await log.WhenInitialized();

			// The comparison is strict. With entries at minutes 10, 20 and 30, a cut-off of 10
			// leaves 20 and 30, and a cut-off of 30 leaves nothing. The cut-off is built with the
			// same Upload helper, so only the minute differs.
			Assert.Equal( expected, log.GetLogEntriesAddedAfter( Upload( after ).UploadTime ).Select( e => e.UploadTime.Minute ) );
		}

		#endregion
	}
}
