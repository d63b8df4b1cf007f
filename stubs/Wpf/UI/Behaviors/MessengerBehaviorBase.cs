// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.UI library: only the members this project calls.
using System;
using System.Windows;
using Zenlelio.WELVIREL.PiWeb.UI.Messaging;

namespace Zenlelio.WELVIREL.PiWeb.UI.Behaviors
{
	/// <summary>
	/// A behavior that listens to a messenger while it is attached to an element.
	/// </summary>
	public abstract class MessengerBehaviorBase<T> where T : DependencyObject
	{
		#region Properties

		/// <summary>
		/// Null means the subclass uses Messenger.Default. Typed as the class, not IMessenger, so that
		/// "Messenger.Default" in a subclass still names the static property.
		/// </summary>
		public Messenger Messenger { get; set; }

		private T AssociatedObject { get; set; }

		#endregion

		#region Public

		public void Attach( T element )
		{
			if( element == null )
			{
				throw new ArgumentNullException( nameof(element) );
			}
			if( AssociatedObject != null )
			{
				throw new InvalidOperationException( "The behavior is already attached." );
			}

			AssociatedObject = element;
			Register( Messenger );
		}

		public void Detach()
		{
			if( AssociatedObject == null )
			{
				return;
			}

			Unregister( Messenger );
			AssociatedObject = null;
		}

		#endregion

		#region Implementation

		protected abstract void Register( IMessenger messenger );

		protected abstract void Unregister( IMessenger messenger );

		#endregion
	}
}
