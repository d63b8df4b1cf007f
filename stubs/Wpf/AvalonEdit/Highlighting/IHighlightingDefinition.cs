// Stand-in for the AvalonEdit package, which no registry here serves: only the members this project calls.
namespace ICSharpCode.AvalonEdit.Highlighting
{
	/// <summary>
	/// A named syntax highlighting.
	/// </summary>
	public interface IHighlightingDefinition
	{
		#region Properties

		string Name { get; }

		#endregion
	}
}
