using System.Text.RegularExpressions;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Infrastructure.LogSources.Factories
{
	/// <summary>
	/// Offers method to classify file paths, whether they are logs or zip files, etc.
	/// </summary>
	public static class FilePathClassifier
	{
		/// <summary>
		/// Classifies the specified file path, depending on matching regex expressions.
		/// </summary>
		/// <param name="filePath">The file path.</param>
		/// <returns>The file type.</returns>
		public static LogFileType Classify(string filePath)
		{
			// Order matters: a path like "a.log.zip" matches the zip pattern too, so checking app
			// logs first decides such cases; ".logx" fails the app pattern because it is anchored
			// at the end.
			if (Regex.IsMatch(filePath, AppLogFilePattern))
			{
				return LogFileType.ApplicationFile;
			}

			// Anchored at the end like the app pattern, so only the file's own extension counts.
			if (Regex.IsMatch(filePath, UploadLogFilePattern))
			{
				return LogFileType.UploadLogFile;
			}

			if (Regex.IsMatch(filePath, ZipFilePattern))
			{
				return LogFileType.ZipFile;
			}

			return LogFileType.Unexpected;
		}

		/// <summary>
		/// regex pattern to detect applog files.
		/// </summary>
		private const string AppLogFilePattern = "\\.log(\\.[0-9]+)?$";

		/// <summary>
		/// regex pattern to detect uploadlog files.
		/// </summary>
		private const string UploadLogFilePattern = "\\.logx$";

		/// <summary>
		/// regex pattern to detect zip Files.
		/// </summary>
		private const string ZipFilePattern = "\\.zip$";
	}
}
