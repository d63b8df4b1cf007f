/*
 * Enumerations classifying log sources: three well-known source types and four file kinds,
 * including Unexpected.
 */
namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Infrastructure.LogSources.Factories
{
    public enum WellKnownLogSourceType
    {
        AutoImporterClient,
        AutoImporterService,
        Cmm
    }

    public enum LogFileType
    {
        Unexpected,
        ApplicationFile,
        UploadLogFile,
        ZipFile
    }
}
