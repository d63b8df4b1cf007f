// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.Common library: only the members this project calls.
using System.IO;

namespace Zenlelio.WELVIREL.PiWeb.Common.IO.Watchers
{
	/// <summary>
	/// Settings for a <see cref="ReactiveWatcher"/>.
	/// </summary>
	public class WatcherInfo
	{
		#region Properties

		/// <summary>
		/// Size of the watcher's internal buffer in KB; values of 0 or less keep the default.
		/// </summary>
		public int BufferKBytes { get; set; }

		/// <summary>
		/// Interval in ms for checking the watched path. Stored only; this stand-in does not poll.
		/// </summary>
		public int MonitorPathInterval { get; set; }

		public bool IncludeSubFolders { get; set; }

		/// <summary>
		/// The directory to watch.
		/// </summary>
		public string WatchPath { get; set; }

		public NotifyFilters ChangesFilters { get; set; } = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite;

		/// <summary>
		/// File name filter such as "*.log" or "app.log"; null or empty watches all files.
		/// </summary>
		public string FileFilter { get; set; }

		/// <summary>
		/// When true, watcher errors (e.g. buffer overflow) are reported in the sequence as well.
		/// </summary>
		public bool WatchForError { get; set; }

		#endregion
	}
}
