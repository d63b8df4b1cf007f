/*
 * Column kinds for the two log views: application entry fields and upload entry fields.
 */
namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogSources.LogEntryFormats
{
    /// <summary>
    /// Each value matches a property of IAppLogEntryModel by name.
    /// </summary>
    public enum LogEntryColumnType
    {
        Timestamp,
        Process,
        Level,
        Component,
        UserHostAddress,
        Username,
        ServiceType,
        ProcessID,
        CorrelationID,
        AutoImporterID,
        Message
    }

    public enum UploadLogEntryColumnType
    {
        State,
        ClientName,
        ImportFileNames,
        TargetPath,
        UploadTime,
        Summary
    }
}
