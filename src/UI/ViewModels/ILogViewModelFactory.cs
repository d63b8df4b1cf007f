/*
 * Factory that builds an ILogViewModel from a log model and a settings model.
 */
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels.AppLogs;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.UI.ViewModels
{
    public interface ILogViewModelFactory
    {
        ILogViewModel CreateViewModel( ILogModel logModel, LogSettingsModel logSettingsModel );
    }
}
