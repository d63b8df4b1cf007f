// Stand-in for the gong-wpf-dragdrop package, which no registry here serves: only the members this project calls.
using System.Windows;

namespace GongSolutions.Wpf.DragDrop
{
	/// <summary>
	/// What is dragged over or dropped on a drop target, and the effect the target allows.
	/// </summary>
	public interface IDropInfo
	{
		#region Properties

		object Data { get; }

		DragDropEffects Effects { get; set; }

		#endregion
	}
}
