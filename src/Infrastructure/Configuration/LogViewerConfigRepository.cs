/*
 * Loads, creates and saves the log viewer configuration through one ConfigurationStorage built in
 * the constructor. That storage uses LogViewerConfigUpgradeHandler and gets a per-user versioned
 * JSON file and a machine-wide JSON file as locations. Load and save failures come back as a false
 * result or an error log entry rather than a ConfigException. CreateDefaultConfig builds a
 * configuration without touching storage, deriving column visibility from the columns each
 * well-known log entry format defines.
 */
using Zenlelio.WELVIREL.PiWeb.ConfigurationFramework;
using Zenlelio.WELVIREL.PiWeb.ConfigurationFramework.ConfigurationLocations;
using Zenlelio.WELVIREL.PiWeb.ConfigurationFramework.Exceptions;
using Zenlelio.WELVIREL.PiWeb.ConfigurationFramework.StreamConverters;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.Configuration;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogSources;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogSources.LogEntryFormats;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Zenlelio.WELVIREL.PiWeb.Common.Environment;
using log4net;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Infrastructure.Configuration {
	/// <inheritdoc />
	public class LogViewerConfigRepository : ILogViewerConfigRepository {
		private static readonly ILog Log = LogManager.GetLogger( "LogViewerConfigContext" );
		private readonly IConfigurationStorage _ConfigurationStorage;

		public LogViewerConfigRepository() {
			// Create the storage
			_ConfigurationStorage = new ConfigurationStorage( new LogViewerConfigUpgradeHandler() );

			// Add Locations
			AddDefaultLocations( _ConfigurationStorage );
		}

		/// <inheritdoc />
		public bool TryLoadConfig( out LogViewerConfig logViewerConfig ) {
			Log.Debug( "Loading configuration..." );

			// A ConfigException becomes a false result with a null config, so a caller can fall
			// back to a default instead of catching exceptions.
			try {
				logViewerConfig = _ConfigurationStorage.LoadConfiguration<LogViewerConfig>();
				// A storage that yields null also counts as a failed load.
				return logViewerConfig != null;
			}

			catch( ConfigException ) {
				logViewerConfig = null;
				return false;
			}
		}

		public static LogViewerConfig CreateDefaultConfig() {
			Log.Debug( "Creating default configuration..." );

			var config = new LogViewerConfig();

			// Create dictionaries
			var clientDictionary = CreateApplicationColumnVisibilitiesAllInvisible();
			// Starting with every column type set to false keeps any type absent from a format
			// hidden, and gives every enum member a key, so later indexing by column type finds an
			// entry.
			var serverDictionary = CreateApplicationColumnVisibilitiesAllInvisible();
			var autoImporterDictionary = CreateApplicationColumnVisibilitiesAllInvisible();

			// Set elements to true that are configured in LogEntryColumn
			foreach( LogEntryColumn column in WellKnownLogEntryFormats.ClientFormat.Columns ) {
				// For example, the client format defines Process, Timestamp, Level, Component and
				// Message, so only these five become true here, while Username or CorrelationID
				// stay false.
				clientDictionary[ column.ColumnType ] = true;
			}

			foreach( LogEntryColumn column in WellKnownLogEntryFormats.ServerFormat.Columns ) {
				serverDictionary[ column.ColumnType ] = true;
			}

			foreach( LogEntryColumn column in WellKnownLogEntryFormats.AutoImporterFormat.Columns ) {
				autoImporterDictionary[ column.ColumnType ] = true;
			}

			// Create the column visibility dictionary
			var columnVisibilitiesDictionary = new Dictionary<ApplicationLogType, Dictionary<LogEntryColumnType, bool>> {
				{ ApplicationLogType.Client, clientDictionary },
				{ ApplicationLogType.Server, serverDictionary },
				{ ApplicationLogType.AutoImporter, autoImporterDictionary }
			};

			// Set the created dictionary as config value
			config.ColumnVisibilities = columnVisibilitiesDictionary;
			// Upload columns do not depend on a log format, so every UploadLogEntryColumnType
			// starts visible.
			config.UploadColumnVisibilities = CreateUploadColumnVisibilitiesAllVisible();

			return config;
		}

		/// <inheritdoc />
		public void TrySaveConfig( LogViewerConfig logViewerConfig ) {
			// A ConfigException is only logged together with the storage's location description,
			// so the caller gets no signal that the save failed.
			try {
				_ConfigurationStorage.SaveConfiguration( logViewerConfig );
			}

			catch( ConfigException exception ) {
				Log.Error( "Unable to save import configuration to: " + _ConfigurationStorage.GetLocationDescription(), exception );
			}
		}


		private static Dictionary<LogEntryColumnType, bool> CreateApplicationColumnVisibilitiesAllInvisible() {
			var dictionary = new Dictionary<LogEntryColumnType, bool>();

			// Enum.GetValues returns every declared member, so a column type added to the enum
			// gets an entry without changing this method.
			foreach( LogEntryColumnType columnType in Enum.GetValues( typeof( LogEntryColumnType ) ) ) {
				dictionary[ columnType ] = false;
			}

			return dictionary;
		}

		private static Dictionary<UploadLogEntryColumnType, bool> CreateUploadColumnVisibilitiesAllVisible() {
			var dictionary = new Dictionary<UploadLogEntryColumnType, bool>();

			foreach (UploadLogEntryColumnType columnType in Enum.GetValues(typeof(UploadLogEntryColumnType))) {
				dictionary[columnType] = true;
			}

			return dictionary;
		}

		private static void AddDefaultLocations( IConfigurationStorage storage ) {
			// AppData
			string appDataDir = Directories.PiWebBaseDirectory;

			// User app data directory (Personal)
			string userDocumentDir = Directories.PiWebUserSettingsDir;

			// Version-dependent config
			Version version = Assembly.GetAssembly( typeof( LogViewerConfigRepository ) ).GetName().Version;

			// The per-user file sits under PiWebUserSettingsDir and is versioned with this
			// assembly's version, while the machine file sits under PiWebBaseDirectory. The user
			// location is added first.
			var userConfiguration = new VersionedFileConfigurationLocation( userDocumentDir, version, "LogViewer\\Configuration.json", new TextJsonStreamConverter() );
			storage.AddLocation( userConfiguration );

			// Machine config
			var machineConfiguration = new FileConfigurationLocation( Path.Combine( appDataDir, "LogViewerConfiguration.json" ), new TextJsonStreamConverter() );
			storage.AddLocation( machineConfiguration );
		}
	}
}
