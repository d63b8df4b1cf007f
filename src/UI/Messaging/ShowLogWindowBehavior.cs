/*
 * Listens on a messenger for ShowLogWindowMessage and shows one log viewer window per log source.
 * An existing window from its LogWindowCache is brought forward again; otherwise a new one is
 * built with its model, view model and settings. The returned task completes when the window
 * closes, giving true only if DialogResult is true. Closing also disposes the view model and its
 * model.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Zenlelio.WELVIREL.PiWeb.UI.Behaviors;
using Zenlelio.WELVIREL.PiWeb.UI.Messaging;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels.AppLogs;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Infrastructure.Configuration;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Infrastructure.LogModels.Factories;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.UI.ViewModels;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.UI.Views;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.UI.Messaging
{
	public class ShowLogWindowBehavior : MessengerBehaviorBase<FrameworkElement>
	{
		private readonly LogWindowCache _LogWindowCache;

		public ShowLogWindowBehavior()
		{
			this._LogWindowCache = new LogWindowCache();
		}

		protected override void Register(IMessenger messenger)
		{
			// A null messenger falls back to Messenger.Default, and Unregister does the same, so
			// both use the same messenger.
			if (messenger == null)
				messenger = Messenger.Default;

			messenger.Register<ShowLogWindowMessage, bool>(this, this.ShowWindow);
		}

		protected override void Unregister(IMessenger messenger)
		{
			if (messenger == null)
				messenger = Messenger.Default;

			messenger.Unregister<ShowLogWindowMessage, bool>(this, this.ShowWindow);
		}

		private Task<bool> ShowWindow(ShowLogWindowMessage message)
		{
			TaskCompletionSource<bool> taskCompletionSource;
			Window window;

			// A cached window is only activated and restored from minimized; it is not rebuilt.
			if (this._LogWindowCache.TryGetLogWindow(message.LogSource, out window))
			{
				if (!window.IsActive)
					window.Activate();
				if (window.WindowState == WindowState.Minimized)
					window.WindowState = WindowState.Normal;
			}
			else
			{
				var multiLogModel = new MultiLogModel(new LogModelFactory(), message.LogSource);
				var viewModelFactory = new LogViewModelFactory(message.ReuploadRequested);
				var logSettingsModel = new LogSettingsModel(new LogViewerConfigRepository());
				var viewModel = new LogViewerViewModel(multiLogModel, viewModelFactory, logSettingsModel, false);
				window = new LogViewerWindow { DataContext = viewModel };
				this._LogWindowCache.AddLogWindow(message.LogSource, window);
			}

			taskCompletionSource = new TaskCompletionSource<bool>();
			// Each call adds its own handler and completion source, so every caller's task
			// completes when the window closes.
			window.Closed += OnWindowClosed;
			// Only a newly built window is not yet loaded and needs showing.
			if (!window.IsLoaded)
			{
				if (message.IsModal)
				{
#pragma warning disable CC0022 // Should dispose object
					// ShowDialog returns only after the window has closed, so a modal caller's
					// task is already complete at that point.
					window.ShowDialog();
#pragma warning restore CC0022 // Should dispose object
				}
				else
					window.Show();
			}
			else
			{
				if (!window.IsActive)
					window.Activate();
				if (window.WindowState == WindowState.Minimized)
					window.WindowState = WindowState.Normal;
			}

			message.Handled = true;
			return taskCompletionSource.Task;

			void OnWindowClosed(object sender, EventArgs e)
			{
				((Window)sender).Closed -= OnWindowClosed;
				if (window.DataContext is LogViewerViewModel viewModel)
				{
					viewModel.Dispose();
					viewModel.Model.Dispose();
				}

				// A null DialogResult, as for a window opened with Show, gives false, just as
				// false does.
				taskCompletionSource.SetResult(window.DialogResult == true);
			}
		}
	}
}
