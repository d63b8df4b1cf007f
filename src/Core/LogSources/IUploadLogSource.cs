namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogSources
{
    /// <summary>
    /// Upload log sources hold upload entries of the importer instead of text lines.
    /// </summary>
    public interface IUploadLogSource : ILogSource
    {
    }
}
