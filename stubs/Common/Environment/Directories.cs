// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.Common library: only the members this project calls.
using System.IO;

namespace Zenlelio.WELVIREL.PiWeb.Common.Environment
{
	/// <summary>
	/// Well-known PiWeb directories. They are returned even when they do not exist yet (not created
	/// here); on Linux the user directory is ~/.config/Zenlelio/PiWeb.
	/// </summary>
	public static class Directories
	{
		#region Properties

		/// <summary>
		/// The machine-wide directory: &lt;CommonApplicationData&gt;/Zenlelio/PiWeb.
		/// </summary>
		public static string PiWebBaseDirectory =>
			Path.Combine( System.Environment.GetFolderPath( System.Environment.SpecialFolder.CommonApplicationData, System.Environment.SpecialFolderOption.DoNotVerify ), "Zenlelio", "PiWeb" );

		/// <summary>
		/// The per-user directory: &lt;ApplicationData&gt;/Zenlelio/PiWeb.
		/// </summary>
		public static string PiWebUserSettingsDir =>
			Path.Combine( System.Environment.GetFolderPath( System.Environment.SpecialFolder.ApplicationData, System.Environment.SpecialFolderOption.DoNotVerify ), "Zenlelio", "PiWeb" );

		#endregion
	}
}
