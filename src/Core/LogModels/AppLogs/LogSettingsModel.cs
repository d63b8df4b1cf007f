using System;
using System.Collections.Generic;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.Configuration;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogSources;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogSources.LogEntryFormats;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Infrastructure.Configuration;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels.AppLogs
{
	/// <summary>
	/// The column visibility settings shared by all tabs of a window. Changes raise the event of
	/// their kind of log; SaveCurrentConfig writes them through the repository.
	/// </summary>
	public class LogSettingsModel
	{
		#region Fields

		private readonly ILogViewerConfigRepository _LogViewerConfigRepository;

		private readonly LogViewerConfig _LogViewerConfig;

		#endregion

		#region Events

		public event EventHandler ClientSettingsChanged;

		public event EventHandler ServerSettingsChanged;

		public event EventHandler AutoImporterSettingsChanged;

		public event EventHandler UploadSettingsChanged;

		#endregion

		#region Public

		/// <summary>
		/// Falls back to the default settings where no config can be loaded.
		/// </summary>
		public LogSettingsModel( ILogViewerConfigRepository logViewerConfigRepository )
		{
			_LogViewerConfigRepository = logViewerConfigRepository ?? throw new ArgumentNullException( nameof(logViewerConfigRepository) );
			if( !_LogViewerConfigRepository.TryLoadConfig( out _LogViewerConfig ) )
			{
				_LogViewerConfig = LogViewerConfigRepository.CreateDefaultConfig();
			}
		}

		public Dictionary<UploadLogEntryColumnType, bool> UploadLogColumnVisibilities
		{
			get => _LogViewerConfig.UploadColumnVisibilities;
			set
			{
				_LogViewerConfig.UploadColumnVisibilities = value;
				UploadSettingsChanged?.Invoke( this, EventArgs.Empty );
			}
		}

		public Dictionary<LogEntryColumnType, bool> GetRequiredVisibilityDictionary( LogEntryFormat logEntryFormat )
		{
			return _LogViewerConfig.ColumnVisibilities[GetApplicationLogType( logEntryFormat )];
		}

		public void SetRequiredVisibilityDictionary( Dictionary<LogEntryColumnType, bool> visibilityDictionary, LogEntryFormat logEntryFormat )
		{
			ApplicationLogType applicationLogType = GetApplicationLogType( logEntryFormat );
			_LogViewerConfig.ColumnVisibilities[applicationLogType] = visibilityDictionary;

			switch( applicationLogType )
			{
				case ApplicationLogType.Client:
					ClientSettingsChanged?.Invoke( this, EventArgs.Empty );
					break;
				case ApplicationLogType.Server:
					ServerSettingsChanged?.Invoke( this, EventArgs.Empty );
					break;
				default:
					AutoImporterSettingsChanged?.Invoke( this, EventArgs.Empty );
					break;
			}
		}

		public void SaveCurrentConfig()
		{
			_LogViewerConfigRepository.TrySaveConfig( _LogViewerConfig );
		}

		#endregion

		#region Implementation

		private static ApplicationLogType GetApplicationLogType( LogEntryFormat logEntryFormat )
		{
			if( logEntryFormat == WellKnownLogEntryFormats.ClientFormat )
			{
				return ApplicationLogType.Client;
			}

			if( logEntryFormat == WellKnownLogEntryFormats.ServerFormat )
			{
				return ApplicationLogType.Server;
			}

			if( logEntryFormat == WellKnownLogEntryFormats.AutoImporterFormat )
			{
				return ApplicationLogType.AutoImporter;
			}

			throw new ArgumentException( "Unknown log entry format.", nameof(logEntryFormat) );
		}

		#endregion
	}
}
