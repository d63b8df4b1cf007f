// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.Common library: only the members this project calls.
using System;

namespace Zenlelio.WELVIREL.PiWeb.Common.IO.Watchers
{
	/// <summary>
	/// One file system change, or one watcher error, reported by a <see cref="ReactiveWatcher"/>. Its
	/// subscriber only learns that the file changed, so the stand-in carries no details.
	/// </summary>
	public class ReactiveWatcherEventArgs : EventArgs
	{
	}
}
