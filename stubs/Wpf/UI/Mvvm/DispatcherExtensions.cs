// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.UI library: only the members this project calls.
using System;
using System.Windows.Threading;

namespace Zenlelio.WELVIREL.PiWeb.UI.Mvvm
{
	/// <summary>
	/// Runs an action on a dispatcher's thread: at once when already there, otherwise queued.
	/// </summary>
	public static class DispatcherExtensions
	{
		#region Public

		public static void CheckBeginInvokeOnUI( this Dispatcher dispatcher, Action action, DispatcherPriority priority )
		{
			if( dispatcher == null )
			{
				throw new ArgumentNullException( nameof(dispatcher) );
			}
			if( action == null )
			{
				throw new ArgumentNullException( nameof(action) );
			}

			if( dispatcher.CheckAccess() )
			{
				action();
			}
			else
			{
				dispatcher.BeginInvoke( priority, action );
			}
		}

		#endregion
	}
}
