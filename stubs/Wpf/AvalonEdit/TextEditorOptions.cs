// Stand-in for the AvalonEdit package, which no registry here serves: only the members this project calls.
namespace ICSharpCode.AvalonEdit
{
	/// <summary>
	/// Editor options; the stand-in editor stores them but does not act on them.
	/// </summary>
	public class TextEditorOptions
	{
		#region Properties

		public bool RequireControlModifierForHyperlinkClick { get; set; } = true;

		public bool EnableRectangularSelection { get; set; } = true;

		#endregion
	}
}
