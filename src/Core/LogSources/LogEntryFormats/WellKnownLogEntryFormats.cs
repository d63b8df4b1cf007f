using System;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogSources.LogEntryFormats {
	/// <summary>
	/// A collection of format descriptions of all formats the LogViewer knows.
	/// </summary>
	public static class WellKnownLogEntryFormats {
		#region Static fields

		/// <summary>
		/// The client's logger format.
		/// </summary>
		private static readonly Lazy<LogEntryFormat> LazyClientFormat = new Lazy<LogEntryFormat>( () =>
			new LogEntryFormat( new[] {
				new LogEntryColumn( LogEntryColumnType.Process, 1, 14 ),
				new LogEntryColumn( LogEntryColumnType.Timestamp, 17, 39 ),
				new LogEntryColumn( LogEntryColumnType.Level, 42, 46 ),
				new LogEntryColumn( LogEntryColumnType.Component, 48, 73 ),
				new LogEntryColumn( LogEntryColumnType.Message, 74, int.MaxValue ),
			}, 2 ) );

		/// <summary>
		/// The PiWebAPI's logger format.
		/// </summary>
		private static readonly Lazy<LogEntryFormat> LazyServerFormat = new Lazy<LogEntryFormat>( () =>
			new LogEntryFormat( new[] {
				new LogEntryColumn( LogEntryColumnType.UserHostAddress, 0, 25 ),
				new LogEntryColumn( LogEntryColumnType.Username, 28, 34 ),
				new LogEntryColumn( LogEntryColumnType.ServiceType, 38, 40 ),
				new LogEntryColumn( LogEntryColumnType.Process, 44, 73 ),
				new LogEntryColumn( LogEntryColumnType.ProcessID, 77, 82 ),
				new LogEntryColumn( LogEntryColumnType.CorrelationID, 83, 89 ),
				new LogEntryColumn( LogEntryColumnType.Timestamp, 92, 114 ),
				new LogEntryColumn( LogEntryColumnType.Level, 117, 121 ),
				new LogEntryColumn( LogEntryColumnType.Component, 123, 148 ),
				new LogEntryColumn( LogEntryColumnType.Message, 150, int.MaxValue ),
			}, 7 ) );

		/// <summary>
		/// The AutoImporter's logger format.
		/// </summary>
		private static readonly Lazy<LogEntryFormat> LazyAutoImporterFormat = new Lazy<LogEntryFormat>( () =>
			new LogEntryFormat( new[] {
				new LogEntryColumn( LogEntryColumnType.AutoImporterID, 1, 30 ),
				new LogEntryColumn( LogEntryColumnType.Process, 34, 46 ),
				new LogEntryColumn( LogEntryColumnType.Timestamp, 49, 71 ),
				new LogEntryColumn( LogEntryColumnType.Level, 74, 78 ),
				new LogEntryColumn( LogEntryColumnType.Component, 80, 105 ),
				new LogEntryColumn( LogEntryColumnType.Message, 107, int.MaxValue ),
			}, 3 ) );
		#endregion

		#region Properties

		/// <summary>
		/// The client's logger format.
		/// </summary>
		public static LogEntryFormat ClientFormat => LazyClientFormat.Value;

		/// <summary>
		/// The server's logger format.
		/// </summary>
		public static LogEntryFormat ServerFormat => LazyServerFormat.Value;

		/// <summary>
		/// The AutoImporter's logger format.
		/// </summary>
		public static LogEntryFormat AutoImporterFormat => LazyAutoImporterFormat.Value;
		#endregion
	}
}
