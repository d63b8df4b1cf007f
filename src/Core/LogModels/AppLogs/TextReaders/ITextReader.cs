/*
 * Contract for reading lines of text from a stream, given the stream's length.
 */
using System.Collections.Generic;
using System.IO;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels.AppLogs.TextReaders
{
    public interface ITextReader
    {
        IEnumerable<string> ReadNewLines( Stream stream, long streamLength );
    }
}
