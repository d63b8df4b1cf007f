// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.UI library: only the members this project calls.
namespace Zenlelio.WELVIREL.PiWeb.UI.Messaging
{
	/// <summary>
	/// Asks the view to scroll an item into view and, when FocusItem is set, to focus it.
	/// </summary>
	public class ScrollIntoViewMessage
	{
		#region Constructors

		public ScrollIntoViewMessage( object item )
		{
			Item = item;
		}

		#endregion

		#region Properties

		public object Item { get; }

		public bool FocusItem { get; set; } = true;

		#endregion
	}
}
