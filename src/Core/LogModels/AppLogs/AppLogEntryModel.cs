/*
 * Holds the fields of one parsed application log entry and lets continuation lines be added to its
 * message, raising MessageChanged after each addition.
 */
using System;
using log4net.Core;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels.AppLogs
{
	public class AppLogEntryModel : IAppLogEntryModel
	{
		#region Events

		public event EventHandler MessageChanged;

		#endregion

		#region Public

		public DateTime Timestamp { get; set; }

		public string Process { get; set; }

		public Level Level { get; set; }

		public string Component { get; set; }

		public string Message { get; set; }

		public string UserHostAddress { get; set; }

		public string Username { get; set; }

		public string ServiceType { get; set; }

		public string ProcessID { get; set; }

		public string CorrelationID { get; set; }

		public string AutoImporterID { get; set; }

		#endregion

		#region Methods

		public void AppendMessage( string message )
		{
			if( message == null )
			{
				throw new ArgumentNullException( nameof(message) );
			}

			// Joins with a line break; a null Message counts as empty here, so the result then
			// begins with the line break.
			Message = Message + Environment.NewLine + message;
			MessageChanged?.Invoke( this, EventArgs.Empty );
		}

		#endregion
	}
}
