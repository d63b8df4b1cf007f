/*
 * Loads and saves the viewer configuration; loading reports success through its bool, and saving
 * returns nothing.
 */
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.Configuration;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Infrastructure.Configuration
{
    public interface ILogViewerConfigRepository
    {
        bool TryLoadConfig( out LogViewerConfig logViewerConfig );
        void TrySaveConfig( LogViewerConfig logViewerConfig );
    }
}
