/*
 * Picks a view model for a log model by its runtime type: app logs get an AppLogViewModel, and
 * upload logs get an UploadLogViewModel that also receives the optional reupload callback given at
 * construction. Null arguments and any other model type are rejected with exceptions.
 */
using System;
using System.Collections.Generic;
using Zenlelio.WELVIREL.PiWeb.Common.Logging.Import;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels.AppLogs;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels.UploadLogs;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.UI.ViewModels
{
	public class LogViewModelFactory : ILogViewModelFactory
	{
		private readonly Func<IEnumerable<UploadLogEntry>, System.Threading.Tasks.Task> _ReuploadRequested;

		/// <summary>
		/// The callback may be left null; it is passed on unchanged to every upload log view model.
		/// </summary>
		public LogViewModelFactory(Func<IEnumerable<UploadLogEntry>, System.Threading.Tasks.Task> reuploadRequested = null)
		{
			_ReuploadRequested = reuploadRequested;
		}

		public ILogViewModel CreateViewModel(ILogModel logModel, LogSettingsModel logSettingsModel)
		{
			if (logModel == null)
			{
				throw new ArgumentNullException(nameof(logModel));
			}
			if (logSettingsModel == null)
			{
				throw new ArgumentNullException(nameof(logSettingsModel));
			}

			// The app-log check runs first, so a model implementing both interfaces becomes an app
			// log view model.
			if (logModel is IAppLogModel appLogModel)
			{
				return new AppLogViewModel(appLogModel, logSettingsModel);
			}

			if (logModel is Core.LogModels.UploadLogs.IUploadLogModel uploadLogModel)
			{
				return new UploadLogViewModel(uploadLogModel, logSettingsModel, _ReuploadRequested);
			}

			throw new ArgumentException($"Unexpected type of parameter: {logModel.GetType()}.", nameof(logModel));
		}
	}
}
