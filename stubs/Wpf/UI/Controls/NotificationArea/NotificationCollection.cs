// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.UI library: only the members this project calls.
using System;
using System.Collections.ObjectModel;
using System.Windows.Threading;

namespace Zenlelio.WELVIREL.PiWeb.UI.Controls.NotificationArea
{
	/// <summary>
	/// The notifications of a view. Error and Info may be called from any thread; the notification is
	/// added on the dispatcher of the thread that created the collection.
	/// </summary>
	public class NotificationCollection : ObservableCollection<Notification>
	{
		#region Fields

		private static readonly TimeSpan AutomaticCloseDelay = TimeSpan.FromSeconds( 5 );
		private readonly Dispatcher _Dispatcher = Dispatcher.CurrentDispatcher;

		#endregion

		#region Public

		public void Error( string message, bool isClosable, bool closesAutomatically = false )
		{
			Show( new Notification { Message = message, IsError = true, IsClosable = isClosable, ClosesAutomatically = closesAutomatically } );
		}

		public void Info( string message, bool isClosable, bool closesAutomatically = false )
		{
			Show( new Notification { Message = message, IsError = false, IsClosable = isClosable, ClosesAutomatically = closesAutomatically } );
		}

		#endregion

		#region Implementation

		private void Show( Notification notification )
		{
			if( !_Dispatcher.CheckAccess() )
			{
				_Dispatcher.BeginInvoke( new Action( () => Show( notification ) ) );
				return;
			}

			Add( notification );
			if( notification.ClosesAutomatically )
			{
				// This constructor starts the timer.
				new DispatcherTimer( AutomaticCloseDelay, DispatcherPriority.Normal, ( sender, e ) =>
				{
					( (DispatcherTimer)sender ).Stop();
					Remove( notification );
				}, _Dispatcher );
			}
		}

		#endregion
	}
}
