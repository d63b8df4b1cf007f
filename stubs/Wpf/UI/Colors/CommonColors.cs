// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.UI library: only the members this project calls.
using System.Windows.Media;

namespace Zenlelio.WELVIREL.PiWeb.UI.Colors
{
	/// <summary>
	/// The palette colors the log viewer uses for success, warning and error texts.
	/// </summary>
	public static class CommonColors
	{
		#region Properties

		public static Color IconsGreenColor { get; } = Color.FromRgb( 0, 150, 60 );

		public static Color OrangeColor { get; } = Color.FromRgb( 255, 140, 0 );

		public static Color IconsRedHotColor { get; } = Color.FromRgb( 220, 20, 20 );

		#endregion
	}
}
