using System;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels {
	using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogSources;

	/// <summary>
	/// Event argument for logging events.
	/// </summary>
	public class LogEventArgs : EventArgs {
		#region Constructor

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <exception cref="ArgumentNullException">
		/// Thrown, when logModel is NULL.
		/// </exception>
		public LogEventArgs( ILogModel logModel ) {
			// Handlers can rely on LogModel never being null.
			LogModel = logModel ?? throw new ArgumentNullException( nameof( logModel ) );
		}
		#endregion

		#region Properties

		/// <summary>
		/// The calling model.
		/// </summary>
		public ILogModel LogModel {
			get;
		}
		#endregion
	}
}
