// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.UI library: only the members this project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Zenlelio.WELVIREL.PiWeb.UI.Messaging
{
	/// <summary>
	/// Keeps the registrations in order. A message reaches every registration whose message type is the
	/// message's type or one of its base types or interfaces.
	/// </summary>
	public class Messenger : IMessenger
	{
		#region Fields

		private readonly List<Registration> _Registrations = new List<Registration>();

		#endregion

		#region Properties

		public static IMessenger Default { get; } = new Messenger();

		#endregion

		#region Public

		public void Register<TMessage>( object recipient, Action<TMessage> action )
		{
			if( action == null )
			{
				throw new ArgumentNullException( nameof(action) );
			}

			Add( new Registration( recipient, typeof(TMessage), null, action, new Action<object>( message => action( (TMessage)message ) ) ) );
		}

		public void Unregister<TMessage>( object recipient, Action<TMessage> action )
		{
			Remove( recipient, typeof(TMessage), null, action );
		}

		public void Send<TMessage>( TMessage message )
		{
			foreach( Registration registration in Find( message, null ) )
			{
				( (Action<object>)registration.Invoker )( message );
			}
		}

		public void Register<TMessage, TResult>( object recipient, Func<TMessage, Task<TResult>> handler ) where TMessage : IHandleableAsyncMessage<TResult>
		{
			if( handler == null )
			{
				throw new ArgumentNullException( nameof(handler) );
			}

			Add( new Registration( recipient, typeof(TMessage), typeof(TResult), handler, new Func<object, Task<TResult>>( message => handler( (TMessage)message ) ) ) );
		}

		public void Unregister<TMessage, TResult>( object recipient, Func<TMessage, Task<TResult>> handler ) where TMessage : IHandleableAsyncMessage<TResult>
		{
			Remove( recipient, typeof(TMessage), typeof(TResult), handler );
		}

		public Task<TResult> Send<TMessage, TResult>( TMessage message ) where TMessage : IHandleableAsyncMessage<TResult>
		{
			foreach( Registration registration in Find( message, typeof(TResult) ) )
			{
				Task<TResult> task = ( (Func<object, Task<TResult>>)registration.Invoker )( message );
				if( message.Handled )
				{
					return task;
				}
			}

			return Task.FromResult( default(TResult) );
		}

		#endregion

		#region Implementation

		private void Add( Registration registration )
		{
			lock( _Registrations )
			{
				_Registrations.Add( registration );
			}
		}

		private void Remove( object recipient, Type messageType, Type resultType, Delegate original )
		{
			lock( _Registrations )
			{
				_Registrations.RemoveAll( registration => ReferenceEquals( registration.Recipient, recipient )
					&& registration.MessageType == messageType
					&& registration.ResultType == resultType
					&& Equals( registration.Original, original ) );
			}
		}

		/// <summary>
		/// A snapshot, so handlers may register or unregister while a message is delivered.
		/// </summary>
		private List<Registration> Find( object message, Type resultType )
		{
			if( message == null )
			{
				return new List<Registration>();
			}

			lock( _Registrations )
			{
				return _Registrations
					.Where( registration => registration.ResultType == resultType && registration.MessageType.IsInstanceOfType( message ) )
					.ToList();
			}
		}

		#endregion

		#region Class Registration

		private sealed class Registration
		{
			public Registration( object recipient, Type messageType, Type resultType, Delegate original, Delegate invoker )
			{
				Recipient = recipient;
				MessageType = messageType;
				ResultType = resultType;
				Original = original;
				Invoker = invoker;
			}

			public object Recipient { get; }

			public Type MessageType { get; }

			/// <summary>
			/// Null for a plain action, the result type for an asynchronous handler.
			/// </summary>
			public Type ResultType { get; }

			public Delegate Original { get; }

			public Delegate Invoker { get; }
		}

		#endregion
	}
}
