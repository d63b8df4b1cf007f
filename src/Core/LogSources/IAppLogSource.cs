/*
 * Adds to a log source the entry format and text encoding used for application logs, and names
 * three kinds of application log.
 */
using System.Text;
using log4net.Core;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.Configuration;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.DataProviders;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogSources.LogEntryFormats;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.Watchers;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogSources
{
    /// <summary>
    /// Kinds of application that produce a log: client, server or auto importer.
    /// </summary>
    public enum ApplicationLogType
    {
        Client,
        Server,
        AutoImporter
    }

    public interface IAppLogSource : ILogSource
    {
        LogEntryFormat LogEntryFormat { get; }
        Encoding Encoding { get; }
    }
}
