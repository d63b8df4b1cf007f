// Stand-in for the gong-wpf-dragdrop package, which no registry here serves: only the members this project calls.
using System;
using System.Windows;

namespace GongSolutions.Wpf.DragDrop
{
	/// <summary>
	/// The drop info of one drag event: its data object, and no effect until the target sets one.
	/// </summary>
	public class DropInfo : IDropInfo
	{
		#region Constructors

		public DropInfo( DragEventArgs e )
		{
			if( e == null )
			{
				throw new ArgumentNullException( nameof(e) );
			}

			Data = e.Data;
			Effects = DragDropEffects.None;
		}

		#endregion

		#region Properties

		public object Data { get; }

		public DragDropEffects Effects { get; set; }

		#endregion
	}
}
