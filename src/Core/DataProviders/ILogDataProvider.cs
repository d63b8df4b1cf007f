using System;
using System.IO;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.DataProviders
{
    /// <summary>
    /// Gives read access to a log's data; disposing the provider releases the stream.
    /// </summary>
    public interface ILogDataProvider : IDisposable
    {
        Stream Stream { get; }
        long Length { get; }
    }
}
