// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.UI library: only the members this project calls.
using System;
using System.Threading.Tasks;

namespace Zenlelio.WELVIREL.PiWeb.UI.Messaging
{
	/// <summary>
	/// Delivers messages from senders to the recipients registered for the message type.
	/// </summary>
	public interface IMessenger
	{
		#region Public

		void Register<TMessage>( object recipient, Action<TMessage> action );

		void Unregister<TMessage>( object recipient, Action<TMessage> action );

		void Send<TMessage>( TMessage message );

		void Register<TMessage, TResult>( object recipient, Func<TMessage, Task<TResult>> handler ) where TMessage : IHandleableAsyncMessage<TResult>;

		void Unregister<TMessage, TResult>( object recipient, Func<TMessage, Task<TResult>> handler ) where TMessage : IHandleableAsyncMessage<TResult>;

		Task<TResult> Send<TMessage, TResult>( TMessage message ) where TMessage : IHandleableAsyncMessage<TResult>;

		#endregion
	}
}
