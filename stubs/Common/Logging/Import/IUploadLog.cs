// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.Common library: only the members this project calls.
using System.Collections.Generic;

namespace Zenlelio.WELVIREL.PiWeb.Common.Logging.Import
{
	/// <summary>
	/// A list of recent uploads.
	/// </summary>
	public interface IUploadLog
	{
		IEnumerable<UploadLogEntry> RecentlyUploaded { get; }
	}
}
