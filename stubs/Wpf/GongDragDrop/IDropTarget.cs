// Stand-in for the gong-wpf-dragdrop package, which no registry here serves: only the members this project calls.
namespace GongSolutions.Wpf.DragDrop
{
	/// <summary>
	/// Handles drags over and drops on an element marked with DragDrop.IsDropTarget.
	/// </summary>
	public interface IDropTarget
	{
		#region Public

		void DragOver( IDropInfo dropInfo );

		void Drop( IDropInfo dropInfo );

		#endregion
	}
}
