using System.Collections.Generic;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogSources;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogSources.LogEntryFormats;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.Configuration
{
	/// <summary>
	/// The viewer's settings, saved and loaded as JSON: which columns are shown for each kind of log.
	/// </summary>
	public class LogViewerConfig
	{
		#region Properties

		public Dictionary<ApplicationLogType, Dictionary<LogEntryColumnType, bool>> ColumnVisibilities { get; set; }

		public Dictionary<UploadLogEntryColumnType, bool> UploadColumnVisibilities { get; set; }

		#endregion
	}
}
