// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.UI library: only the members this project calls.
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Zenlelio.WELVIREL.PiWeb.UI.Commanding
{
	/// <summary>
	/// A command running an asynchronous action; it cannot execute again until the running one ends.
	/// </summary>
	public class AsyncCommand<T> : ICommand
	{
		#region Fields

		private readonly Func<T, Task> _Execute;
		private readonly Func<T, bool> _CanExecute;
		private bool _IsExecuting;

		#endregion

		#region Constructors

		public AsyncCommand( Func<T, Task> execute, Func<T, bool> canExecute = null )
		{
			_Execute = execute ?? throw new ArgumentNullException( nameof(execute) );
			_CanExecute = canExecute;
		}

		#endregion

		#region Events

		public event EventHandler CanExecuteChanged
		{
			add => CommandManager.RequerySuggested += value;
			remove => CommandManager.RequerySuggested -= value;
		}

		#endregion

		#region Public

		public bool CanExecute( object parameter )
		{
			return !_IsExecuting && ( _CanExecute == null || _CanExecute( Cast( parameter ) ) );
		}

		public async void Execute( object parameter )
		{
			if( _IsExecuting )
			{
				return;
			}

			_IsExecuting = true;
			CommandManager.InvalidateRequerySuggested();
			try
			{
				await _Execute( Cast( parameter ) );
			}
			finally
			{
				_IsExecuting = false;
				CommandManager.InvalidateRequerySuggested();
			}
		}

		#endregion

		#region Implementation

		private static T Cast( object parameter )
		{
			return parameter == null ? default(T) : (T)parameter;
		}

		#endregion
	}
}
