/*
 * Two tests change process-wide state and restore it in finally blocks. The first points
 * XDG_CONFIG_HOME at the test folder so the settings repository writes there. It then checks
 * default column visibilities, the change events, and that a saved change survives loading into a
 * new LogSettingsModel. The second shows that LogSourceFactory finds a log source only when
 * log4net has a file appender configured. The shared "GlobalState" collection keeps xUnit from
 * running these tests in parallel with each other.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using log4net.Repository;
using Xunit;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels.AppLogs;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogSources;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogSources.LogEntryFormats;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Infrastructure.Configuration;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Infrastructure.LogSources.Factories;
using static Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Tests.Logs;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Tests
{
	/// <summary>
	/// Tests that change process-wide state (XDG_CONFIG_HOME, the log4net configuration).
	/// </summary>
	[Collection( "GlobalState" )]
	public class GlobalStateTests : TempFolderTest
	{
		#region Tests

		/// <summary>Defaults, change events, and a saved change loaded back from the user settings folder.</summary>
		[Fact]
		public void SavesAndLoadsColumnVisibilities()
		{
			// The old value is kept so finally can put it back even after a failed assert.
			// Restoring null removes the variable again.
			string configHome = Environment.GetEnvironmentVariable( "XDG_CONFIG_HOME" );
			Environment.SetEnvironmentVariable( "XDG_CONFIG_HOME", _Folder );
			try
			{
				LogSettingsModel settings = new LogSettingsModel( new LogViewerConfigRepository() );
				List<string> raised = new List<string>();
				// Each handler appends a tag, so the list records which events fired and in what
				// order.
				settings.ClientSettingsChanged += ( sender, args ) => raised.Add( "Client" );
				settings.ServerSettingsChanged += ( sender, args ) => raised.Add( "Server" );
				settings.AutoImporterSettingsChanged += ( sender, args ) => raised.Add( "AutoImporter" );
				settings.UploadSettingsChanged += ( sender, args ) => raised.Add( "Upload" );

				foreach( ApplicationLogType type in Enum.GetValues<ApplicationLogType>() )
				{
					// The defaults mark exactly the format's own columns as visible. The
					// dictionary still holds every LogEntryColumnType, so columns the format lacks
					// are present with false.
					Dictionary<LogEntryColumnType, bool> visibilities = settings.GetRequiredVisibilityDictionary( Format( type ) );
					Assert.Equal( Format( type ).Columns.Select( c => c.ColumnType ).OrderBy( c => c ), visibilities.Where( v => v.Value ).Select( v => v.Key ).OrderBy( c => c ) );
					Assert.Equal( Enum.GetValues<LogEntryColumnType>().Length, visibilities.Count );
					// A copy with Component switched off is passed, rather than changing the
					// dictionary that was returned.
					settings.SetRequiredVisibilityDictionary( new Dictionary<LogEntryColumnType, bool>( visibilities ) { [LogEntryColumnType.Component] = false }, Format( type ) );
				}

				// All upload columns start visible. Both sides are in ascending enum order, so
				// they can be compared as sequences.
				Assert.Equal( Enum.GetValues<UploadLogEntryColumnType>(), settings.UploadLogColumnVisibilities.Where( v => v.Value ).Select( v => v.Key ).OrderBy( c => c ) );
				settings.UploadLogColumnVisibilities = new Dictionary<UploadLogEntryColumnType, bool>( settings.UploadLogColumnVisibilities ) { [UploadLogEntryColumnType.Summary] = false };
				settings.SaveCurrentConfig();
				// A fresh model reads the saved file, so the later asserts check what was
				// persisted rather than what is held in memory.
				LogSettingsModel loaded = new LogSettingsModel( new LogViewerConfigRepository() );

				// There is one tag per change, in the order the changes were made. Neither saving
				// nor constructing the second model adds any to this instance's list.
				Assert.Equal( new[] { "Client", "Server", "AutoImporter", "Upload" }, raised );
				// The search covers all subfolders, because the file may sit below the folder
				// named by XDG_CONFIG_HOME. Exactly one Configuration.json may exist.
				Assert.Single( Directory.GetFiles( _Folder, "Configuration.json", SearchOption.AllDirectories ) );
				foreach( ApplicationLogType type in Enum.GetValues<ApplicationLogType>() )
				{
					// Component was switched off for every type, while Message, which was never
					// changed, stays visible.
					Assert.False( loaded.GetRequiredVisibilityDictionary( Format( type ) )[LogEntryColumnType.Component] );
					Assert.True( loaded.GetRequiredVisibilityDictionary( Format( type ) )[LogEntryColumnType.Message] );
				}

				// Only Summary was switched off; State keeps its default.
				Assert.False( loaded.UploadLogColumnVisibilities[UploadLogEntryColumnType.Summary] );
				Assert.True( loaded.UploadLogColumnVisibilities[UploadLogEntryColumnType.State] );
			}
			finally
			{
				Environment.SetEnvironmentVariable( "XDG_CONFIG_HOME", configHome );
			}
		}

		/// <summary>Without a file appender there is no source; with one, its file becomes the source.</summary>
		[Fact]
		public void CreatesTheSourceOfTheConfiguredLogFile()
		{
			// If there is no entry assembly, the test assembly is used to pick the log4net
			// repository.
			ILoggerRepository repository = LogManager.GetRepository( Assembly.GetEntryAssembly() ?? typeof( GlobalStateTests ).Assembly );
			// The file exists with one client-format line before the appender is configured.
			// AppendToFile keeps that line instead of truncating the file.
			string path = Write( "PiWeb.log", Line( WellKnownLogEntryFormats.ClientFormat, 0, "INFO", "configured" ) );
			try
			{
				// Resetting every repository removes appenders left by other code. With none, the
				// factory reports false, a null source and exactly one error message.
				ResetLog4Net();
				Assert.False( LogSourceFactory.TryCreateConfigurationBasedLogSource( out ILogSource none, out IEnumerable<string> errors ) );
				Assert.Null( none );
				Assert.Equal( new[] { "No log4Net configuration found." }, errors );

				// ActivateOptions applies the File, AppendToFile and Layout settings before the
				// appender is used. Configure then attaches the appender to the repository.
				FileAppender appender = new FileAppender { File = path, AppendToFile = true, Layout = new PatternLayout( "%message%newline" ) };
				appender.ActivateOptions();
				BasicConfigurator.Configure( repository, appender );

				// The source must point at the appender's file, and be an application log source
				// using the very ClientFormat instance.
				Assert.True( LogSourceFactory.TryCreateConfigurationBasedLogSource( out ILogSource source, out IEnumerable<string> noErrors ) );
				Assert.Empty( noErrors );
				Assert.Equal( path, source.FilePath );
				Assert.Same( WellKnownLogEntryFormats.ClientFormat, Assert.IsAssignableFrom<IAppLogSource>( source ).LogEntryFormat );
			}
			finally
			{
				// The appender configured here does not remain for later tests.
				ResetLog4Net();
			}
		}

		#endregion

		#region Implementation

		/// <summary>
		/// Every repository is reset, not only the one used above.
		/// </summary>
		private static void ResetLog4Net()
		{
			foreach( ILoggerRepository repository in LogManager.GetAllRepositories() )
			{
				repository.ResetConfiguration();
			}
		}

		#endregion
	}
}
