// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.UI library: only the members this project calls.
namespace Zenlelio.WELVIREL.PiWeb.UI.Messaging
{
	/// <summary>
	/// Asks the view to close, with the dialog result to set.
	/// </summary>
	public class CloseViewMessage
	{
		#region Constructors

		public CloseViewMessage( bool? dialogResult )
		{
			DialogResult = dialogResult;
		}

		#endregion

		#region Properties

		public bool? DialogResult { get; }

		#endregion
	}
}
