// Stand-in for the AvalonEdit package, which no registry here serves: only the members this project calls.
namespace ICSharpCode.AvalonEdit.Highlighting
{
	/// <summary>
	/// The resolver that HighlightingLoader.Load is given; the stand-in loader resolves nothing.
	/// </summary>
	public class HighlightingManager
	{
		#region Properties

		public static HighlightingManager Instance { get; } = new HighlightingManager();

		#endregion
	}
}
