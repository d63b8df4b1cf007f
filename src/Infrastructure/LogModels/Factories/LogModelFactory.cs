/*
 * Turns a log source into a log model by checking which interface it implements at runtime. App
 * log sources get a parser built from their entry format, a text reader built from their encoding,
 * and a shared cap on entries. Upload log sources get a reader chosen by their concrete type. Any
 * other source is rejected.
 */
using System;
using Zenlelio.WELVIREL.PiWeb.Common.CommandLine;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels.AppLogs;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels.AppLogs.EntryParsers;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels.AppLogs.TextReaders;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels.UploadLogs;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels.UploadLogs.Readers;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogSources;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Infrastructure.LogSources.UploadLogs;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Infrastructure.LogModels.Factories
{
	/// <summary>
	/// Implements the <see cref="ILogModelFactory" /> to create log models.
	/// </summary>
	public class LogModelFactory : ILogModelFactory
	{
		#region ILogModelFactory Members

		/// <summary>
		/// Creates a log model.
		/// </summary>
		/// <param name="logSource">The log source.</param>
		/// <returns>The created log model.</returns>
		/// <exception cref="ArgumentException">If the specific <see cref="ILogSource" /> instance is unknown.</exception>
		public ILogModel CreateLogModel(ILogSource logSource)
		{
			if (logSource == null)
			{
				throw new ArgumentNullException(nameof(logSource));
			}

			// This check comes first, so a source that implements both interfaces becomes an app
			// log model.
			if (logSource is IAppLogSource appLogSource)
			{
				var appLogEntryModelParser = new AppLogEntryModelParser(appLogSource.LogEntryFormat);
				var textReader = new TextReader(appLogSource.Encoding);
				return new AppLogModel(appLogSource, appLogEntryModelParser, textReader, MaxNumberOfEntries);
			}

			if (logSource is IUploadLogSource uploadLogSource)
			{
				return new UploadLogModel(uploadLogSource, GetUploadReader(uploadLogSource));
			}

			// The message names the runtime type so the unsupported source can be identified.
			throw new ArgumentException($"Unknown {nameof(ILogSource)}: {logSource.GetType()}.");
		}

		#endregion ILogModelFactory Members

		#region Private Methods

		/// <summary>
		/// Computed once, when the type is initialized: an "admin" command-line parameter lifts the
		/// cap to int.MaxValue; otherwise it is 10000 entries.
		/// </summary>
		private static readonly int MaxNumberOfEntries = new CommandLineParameters(System.Environment.CommandLine).Contains("admin") ? int.MaxValue : 10000;
		private IUploadLogReader GetUploadReader(IUploadLogSource uploadLogSource)
		{
			// The `is` check also matches subclasses of UploadEntriesLogSource; every other upload
			// source falls back to UploadLogReader.
			if (uploadLogSource is UploadEntriesLogSource)
			{
				return new UploadEntriesLogReader();
			}

			return new UploadLogReader();
		}
		#endregion Private Methods
	}
}
