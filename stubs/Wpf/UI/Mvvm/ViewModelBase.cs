// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.UI library: only the members this project calls.
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Zenlelio.WELVIREL.PiWeb.UI.Messaging;

namespace Zenlelio.WELVIREL.PiWeb.UI.Mvvm
{
	/// <summary>
	/// Base of the view models: property change notification and a messenger of its own.
	/// </summary>
	public abstract class ViewModelBase : INotifyPropertyChanged
	{
		#region Events

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region Properties

		protected IMessenger MessengerInstance { get; } = new Messenger();

		#endregion

		#region Public

		public void RaisePropertyChanged( [CallerMemberName] string propertyName = null )
		{
			PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( propertyName ) );
		}

		#endregion

		#region Implementation

		/// <summary>
		/// Returns false and raises nothing when the new value equals the old one.
		/// </summary>
		protected bool Set<T>( ref T field, T newValue, [CallerMemberName] string propertyName = null )
		{
			if( EqualityComparer<T>.Default.Equals( field, newValue ) )
			{
				return false;
			}

			field = newValue;
			RaisePropertyChanged( propertyName );
			return true;
		}

		#endregion
	}

	/// <summary>
	/// A view model wrapping one model.
	/// </summary>
	public abstract class ViewModelBase<TModel> : ViewModelBase
	{
		#region Constructors

		protected ViewModelBase( TModel model )
		{
			Model = model;
		}

		#endregion

		#region Properties

		public TModel Model { get; }

		#endregion
	}
}
