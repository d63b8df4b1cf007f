using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogSources;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogSources.LogEntryFormats;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Infrastructure.LogSources.AppLogs;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Infrastructure.LogSources.UploadLogs;
using static System.Environment;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Infrastructure.LogSources.Factories
{
	/// <summary>
	/// Offers factory methods to create log sources.
	/// </summary>
	public static class LogSourceFactory
	{
		#region Log Source Creation

		/// <summary>
		/// Creates log sources for the specified file path.
		/// </summary>
		/// <param name="filePath">The file path.</param>
		/// <returns>
		/// The created log sources.
		/// </returns>
		/// <exception cref="ArgumentNullException">filePath</exception>
		public static IEnumerable<ILogSource> CreateLogSources(string filePath)
		{
			if (filePath == null)
			{
				throw new ArgumentNullException(nameof(filePath));
			}

			// Unexpected files yield an empty sequence rather than an error, so callers can feed
			// arbitrary paths.
			switch (FilePathClassifier.Classify(filePath))
			{
				case LogFileType.ApplicationFile:
					return new[] { CreateAppLogSource(filePath, Encoding.UTF8) };

				case LogFileType.UploadLogFile:
					return new[] { CreateUploadLogSource(filePath) };

				case LogFileType.ZipFile:
					// The archive is read eagerly here, so a missing or corrupt zip throws from
					// this call.
					return GetZipLogSources(filePath);

				default:
					return Enumerable.Empty<ILogSource>();
			}
		}

		/// <summary>
		/// Tries to create a log source based on the log4net configuration.
		/// </summary>
		/// <param name="logSource">The created log source.</param>
		/// <param name="errorTexts">The error texts if the result is false, else an empty enumerable.</param>
		/// <returns>true, if a log source has been created else false.</returns>
		public static bool TryCreateConfigurationBasedLogSource(out ILogSource logSource, out IEnumerable<string> errorTexts)
		{
			if (!Zenlelio.WELVIREL.PiWeb.Common.Logging.Log4NetFilesProvider.TryGetFirstLogFile(out var filePath))
			{
				errorTexts = new List<string>
				{
					"No log4Net configuration found.",
				};

				logSource = null;
				return false;
			}

			// Any file type is accepted, so a configured zip path can still succeed if it holds
			// exactly one log.
			var logSources = CreateLogSources(filePath).ToList();
			// Zero sources (an unrecognised or empty archive) also lands here, giving a message
			// with an empty list.
			if (logSources.Count != 1)
			{
				var multipleLogSources = "Multiple log sources are not supported " + string.Join(", ", logSources.Select(ls => ls.DisplayNameShort));
				errorTexts = new List<string>
				{
					multipleLogSources,
				};

				logSource = null;
				return false;
			}

			logSource = logSources[0];
			errorTexts = Enumerable.Empty<string>();
			return true;
		}
		#endregion Log Source Creation

		#region Build App Log Sources

		/// <summary>
		/// Creates an app log service for the specified log source type.
		/// </summary>
		/// <param name="logSourceType">The log source type.</param>
		/// <returns>The created app log source.</returns>
		/// <exception cref="ArgumentException">If the <see cref="WellKnownLogSourceType" /> is unknown.</exception>
		public static IAppLogSource CreateAppLogSource(WellKnownLogSourceType logSourceType)
		{
			string filePath;
			// Client format is the default; only the auto importer client overrides it.
			var logEntryFormat = WellKnownLogEntryFormats.ClientFormat;
			switch (logSourceType)
			{
				case WellKnownLogSourceType.AutoImporterClient:
					// Paths are built by concatenation with a leading backslash because
					// GetFolderPath returns no trailing separator.
					filePath = GetFolderPath(SpecialFolder.LocalApplicationData) + @"\Zenlelio\PiWeb\AutoImporter.log";
					logEntryFormat = WellKnownLogEntryFormats.AutoImporterFormat;
					break;

				case WellKnownLogSourceType.AutoImporterService:
					filePath = GetFolderPath(SpecialFolder.CommonApplicationData) + @"\Zenlelio\PiWeb\AutoImporterService.log";
					break;

				case WellKnownLogSourceType.Cmm:
					filePath = GetFolderPath(SpecialFolder.LocalApplicationData) + @"\Zenlelio\PiWeb\PiWeb-Cmm.log";
					break;

				default:
					throw new ArgumentException($"Unknown value for {nameof(logSourceType)}: {logSourceType}.");
			}

			return new FileAppLogSource(filePath, logEntryFormat, Encoding.UTF8);
		}

		/// <summary>
		/// Creates an app log source for the specified file path.
		/// </summary>
		/// <param name="filePath">The file path.</param>
		/// <param name="encoding">The encoding.</param>
		/// <returns>The created app log source.</returns>
		private static ILogSource CreateAppLogSource(string filePath, Encoding encoding)
		{
			// The format is detected from the file contents at creation, so the file must be
			// readable now.
			var logEntryFormat = LogEntryFormat.Detect(filePath);
			return new FileAppLogSource(filePath, logEntryFormat, encoding);
		}

		#endregion Build App Log Sources

		#region Build Upload Log Sources

		/// <summary>
		/// Creates an upload log source for the specified file path.
		/// </summary>
		/// <param name="filePath">The file path.</param>
		/// <returns>The created upload log source.</returns>
		private static IUploadLogSource CreateUploadLogSource(string filePath)
		{
			if (filePath == null)
			{
				throw new ArgumentNullException(nameof(filePath));
			}

			// Missing files are reported as errors instead of being ignored.
			return new FileUploadLogSource(filePath, Core.LogModels.UploadLogs.MissingFileBehavior.Error);
		}

		#endregion Build Upload Log Sources

		#region Get Zip Log Sources

		/// <summary>
		/// Gets the zip log sources for the specified zip file.
		/// </summary>
		/// <param name="zipFilePath">The zip file path.</param>
		/// <returns>All log sources of the zip file.</returns>
		private static IEnumerable<ILogSource> GetZipLogSources(string zipFilePath)
		{
			var logSources = new List<ILogSource>();

			using (var archive = ZipFile.OpenRead(zipFilePath))
			{
				foreach (var entry in archive.Entries)
				{
					// Entries are classified by their path inside the archive, so nested folders
					// still match; nested zips and other entries are skipped.
					var logFileType = FilePathClassifier.Classify(entry.FullName);
					switch (logFileType)
					{
						case LogFileType.ApplicationFile:
							// The entry stream is opened only to detect the format and closed
							// before the source is kept; the source reopens the archive by path
							// later.
							using (var stream = entry.Open())
							{
								// The combined path serves only as a name for detection, e.g.
								// "C:\a.zip\logs\x.log".
								var logEntryFormat = LogEntryFormat.Detect(stream, Path.Combine(zipFilePath, entry.FullName));
								logSources.Add(new ZippedFileAppLogSource(zipFilePath, entry.FullName, logEntryFormat, Encoding.UTF8));
							}

							break;

						case LogFileType.UploadLogFile:
							logSources.Add(new ZippedFileUploadLogSource(zipFilePath, entry.FullName));
							break;
					}
				}
			}

			// Returned as a filled list, so enumerating it again does not reopen the archive.
			return logSources;
		}

		#endregion Get Zip Log Sources
	}
}
