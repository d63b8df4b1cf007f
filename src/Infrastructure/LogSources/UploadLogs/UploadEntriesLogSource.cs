/*
 * Wraps an in-memory sequence of upload log entries as a log source, so the viewer can read them
 * through a new UploadEntriesDataProvider. Such a source has no file path and never offers a
 * watcher.
 */
using System;
using System.Collections.Generic;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.DataProviders;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogSources;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.Watchers;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Infrastructure.DataProviders;
using Zenlelio.WELVIREL.PiWeb.Common.Logging.Import;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Infrastructure.LogSources.UploadLogs
{
	public sealed class UploadEntriesLogSource : IUploadLogSource, IEquatable<UploadEntriesLogSource>
	{
		/// <summary>
		/// Kept as given and never enumerated here; only the data provider reads it.
		/// </summary>
		private readonly IEnumerable<UploadLogEntry> _Entries;

		public UploadEntriesLogSource(IEnumerable<UploadLogEntry> entries, string displayNameShort, string displayNameFull)
		{
			_Entries = entries ?? throw new ArgumentNullException(nameof(entries));
			DisplayNameShort = displayNameShort ?? throw new ArgumentNullException(nameof(displayNameShort));
			DisplayNameFull = displayNameFull ?? throw new ArgumentNullException(nameof(displayNameFull));
			// The entries come from memory rather than a file, so there is no path to report.
			FilePath = string.Empty;
		}

		/// <summary>
		/// Equality goes only by the entries' sequence reference, as FilePath is always empty.
		/// Display names are not compared.
		/// </summary>
		public bool Equals(UploadEntriesLogSource other)
		{
			if (other == null)
				return false;

			if (ReferenceEquals(this, other))
				return true;

			return ReferenceEquals(_Entries, other._Entries);
		}

		public bool Equals(ILogSource other)
		{
			// Null, or any other ILogSource type, becomes null through the cast and so compares
			// unequal.
			return Equals(other as UploadEntriesLogSource);
		}

		public string DisplayNameShort { get; }
		public string DisplayNameFull { get; }
		public string FilePath { get; }

		public bool TryGetWatcher(out ILogWatcher watcher)
		{
			// An in-memory sequence has nothing to watch, so callers always get null and false.
			watcher = null;
			return false;
		}

		public ILogDataProvider GetLogDataProvider()
		{
			// Each call builds a new provider over the same stored sequence reference.
			return new UploadEntriesDataProvider(_Entries);
		}
	}
}
