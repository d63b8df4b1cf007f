/*
 * Contract that turns a stream into an IUploadLog in one call.
 */
using System.IO;
using Zenlelio.WELVIREL.PiWeb.Common.Logging.Import;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels.UploadLogs.Readers
{
    public interface IUploadLogReader
    {
        IUploadLog Read( Stream stream );
    }
}
