// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.Common library: only the members this project calls.
namespace Zenlelio.WELVIREL.PiWeb.Common.Logging.Import
{
	/// <summary>
	/// Outcome of one upload.
	/// </summary>
	public enum UploadFileEntryState
	{
		Success,
		Warning,
		Error
	}
}
