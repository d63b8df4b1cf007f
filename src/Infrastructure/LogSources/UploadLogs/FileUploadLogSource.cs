/*
 * Represents an upload log read from a file on disk. Equality and hashing use the normalized path,
 * compared ordinally without regard to case, so two sources for the same file spelled in different
 * case count as one. Each call to GetLogDataProvider builds a fresh provider over a retrying
 * stream factory. Each call to TryGetWatcher returns a new FileLogWatcher on the same path. The
 * MissingFileBehavior chosen at construction decides whether a missing file yields an empty log.
 */
using System;
using System.IO;
using Zenlelio.WELVIREL.PiWeb.Common.IO;
using Zenlelio.WELVIREL.PiWeb.Common.IO.Streams;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.DataProviders;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels.UploadLogs;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogSources;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Infrastructure.DataProviders;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Infrastructure.Watchers;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Infrastructure.LogSources.UploadLogs
{
   public class FileUploadLogSource : IUploadLogSource, IEquatable<FileUploadLogSource>
   {
      private readonly MissingFileBehavior _MissingFileBehavior;

      #region Constructor

      public FileUploadLogSource(string filePath, string displayNameShort, string displayNameFull, MissingFileBehavior missingFileBehavior = MissingFileBehavior.Error)
      {
         _MissingFileBehavior = missingFileBehavior;
         FilePath = filePath.NormalizePath();
         DisplayNameShort = displayNameShort ?? throw new ArgumentNullException(nameof(displayNameShort));
         DisplayNameFull = displayNameFull ?? throw new ArgumentNullException(nameof(displayNameFull));
      }

      public FileUploadLogSource(string filePath, MissingFileBehavior missingFileBehavior = MissingFileBehavior.Error)
      {
         if (filePath == null)
            throw new ArgumentNullException(nameof(filePath));

         _MissingFileBehavior = missingFileBehavior;

         FilePath = filePath.NormalizePath();
         // For a path ending in upload.log, the short name is upload.log and the full name is the
         // whole normalized path. The ?? fallback applies only if GetFileName returns null.
         DisplayNameShort = Path.GetFileName(FilePath) ?? FilePath;
         DisplayNameFull = FilePath;
      }

      #endregion

      #region Equality

      /// <inheritdoc />
      public override bool Equals(object obj)
      {
         return Equals(obj as FileUploadLogSource);
      }

      /// <inheritdoc />
      public override int GetHashCode()
      {
         // Uses the same case-insensitive ordinal comparer as Equals, so sources that are equal
         // under Equals also hash equal.
         return StringComparer.OrdinalIgnoreCase.GetHashCode(FilePath);
      }

      public static bool operator ==(FileUploadLogSource left, FileUploadLogSource right)
      {
         return Equals(left, right);
      }

      public static bool operator !=(FileUploadLogSource left, FileUploadLogSource right)
      {
         return !Equals(left, right);
      }

      /// <inheritdoc />
      public bool Equals(FileUploadLogSource other)
      {
         if (other == null)
            return false;

         if (ReferenceEquals(this, other))
            return true;

         return string.Equals(FilePath, other.FilePath, StringComparison.OrdinalIgnoreCase);
      }

      #endregion

      #region Member

      public string DisplayNameShort { get; }
      public string DisplayNameFull { get; }
      public string FilePath { get; }

      public bool TryGetWatcher(out Core.Watchers.ILogWatcher watcher)
      {
         watcher = new FileLogWatcher(FilePath);
         return true;
      }

      /// <inheritdoc />
      public Core.DataProviders.ILogDataProvider GetLogDataProvider()
      {
         IFileStreamFactory fileStreamFactory = new RetryingFileStreamFactory();
         // Existence is checked on each call, not at construction, so a file that appears later is
         // picked up by the next provider. With the default Error behavior, a FileLogDataProvider
         // is built even for a missing file.
         if (_MissingFileBehavior == MissingFileBehavior.EmptyLog && !File.Exists(FilePath))
            return new EmptyFileLogDataProvider();

         return new FileLogDataProvider(FilePath, fileStreamFactory);
      }

      /// <inheritdoc />
      public bool Equals(Core.LogSources.ILogSource other)
      {
         return Equals(other as FileUploadLogSource);
      }

      #endregion
   }
}
