// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.UI library: only the members this project calls.
namespace Zenlelio.WELVIREL.PiWeb.UI.Messaging
{
	/// <summary>
	/// A message whose handler answers asynchronously and marks it as handled.
	/// </summary>
	public interface IHandleableAsyncMessage<TResult>
	{
		#region Properties

		bool Handled { get; set; }

		#endregion
	}
}
