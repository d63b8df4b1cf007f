using System;
using log4net.Core;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels.AppLogs;
using Zenlelio.WELVIREL.PiWeb.UI.Mvvm;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.UI.ViewModels
{
	/// <summary>
	/// One row of the application log grid. Message follows the model, which grows while
	/// continuation lines arrive.
	/// </summary>
	public class AppLogEntryViewModel : ViewModelBase<IAppLogEntryModel>
	{
		public AppLogEntryViewModel(IAppLogEntryModel model) : base(model)
		{
			if (model == null)
				throw new ArgumentNullException(nameof(model));

			model.MessageChanged += (sender, e) => RaisePropertyChanged(nameof(Message));
		}

		public DateTime Timestamp => Model.Timestamp;

		/// <summary>
		/// The format the grid shows and the search matches the timestamp in.
		/// </summary>
		internal const string DefaultTimestampFormat = "yyyy-MM-dd HH:mm:ss,fff";

		public string TimestampFormat => DefaultTimestampFormat;

		public string Process => Model.Process;

		public Level Level => Model.Level;

		public string Component => Model.Component;

		public string Message => Model.Message;

		public string UserHostAddress => Model.UserHostAddress;

		public string Username => Model.Username;

		public string ServiceType => Model.ServiceType;

		public string ProcessID => Model.ProcessID;

		public string CorrelationID => Model.CorrelationID;

		public string AutoImporterID => Model.AutoImporterID;
	}
}
