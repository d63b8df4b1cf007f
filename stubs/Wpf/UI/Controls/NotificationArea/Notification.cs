// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.UI library: only the members this project calls.
namespace Zenlelio.WELVIREL.PiWeb.UI.Controls.NotificationArea
{
	/// <summary>
	/// One message shown in a notification area.
	/// </summary>
	public class Notification
	{
		#region Properties

		public string Message { get; set; }

		public bool IsError { get; set; }

		public bool IsClosable { get; set; }

		public bool ClosesAutomatically { get; set; }

		#endregion
	}
}
