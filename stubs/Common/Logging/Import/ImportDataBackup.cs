// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.Common library: only the members this project calls.
namespace Zenlelio.WELVIREL.PiWeb.Common.Logging.Import
{
	/// <summary>
	/// A copy of one uploaded file (JSON: Data as base64).
	/// </summary>
	public class ImportDataBackup
	{
		#region Properties

		public string Filename { get; set; }

		public byte[] Data { get; set; }

		#endregion
	}
}
