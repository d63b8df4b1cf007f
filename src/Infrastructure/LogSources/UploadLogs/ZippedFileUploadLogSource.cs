/*
 * Represents an upload log stored as one entry inside a zip archive, identified by the archive
 * path plus the entry path. Both parts take part in equality and hashing, compared ordinally
 * without regard to case. Data is read through a ZippedFileLogDataProvider built fresh on each
 * request. The watcher is placed on the archive file itself rather than on the entry.
 */
using System;
using System.Collections.Generic;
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
   public class ZippedFileUploadLogSource : IUploadLogSource, IEquatable<ZippedFileUploadLogSource>
   {
      /// <summary>
      /// Path of the entry within the archive. Unlike FilePath, it is stored as given, without
      /// normalization.
      /// </summary>
      private readonly string _InnerFilePath;

      #region Constructor

      public ZippedFileUploadLogSource(string zipFilePath, string innerFilePath, string displayNameShort, string displayNameFull)
      {
         FilePath = zipFilePath.NormalizePath();
         _InnerFilePath = innerFilePath ?? throw new ArgumentNullException(nameof(innerFilePath));
         DisplayNameShort = displayNameShort ?? throw new ArgumentNullException(nameof(displayNameShort));
         DisplayNameFull = displayNameFull ?? throw new ArgumentNullException(nameof(displayNameFull));
      }

      public ZippedFileUploadLogSource(string zipFilePath, string innerFilePath)
      {
         FilePath = zipFilePath.NormalizePath();
         _InnerFilePath = innerFilePath ?? throw new ArgumentNullException(nameof(innerFilePath));
         // Path.Combine joins the two paths, so an entry named upload.log gives a full name made
         // of the archive path, a separator and upload.log. The short name is then upload.log.
         DisplayNameFull = Path.Combine(FilePath, innerFilePath);
         DisplayNameShort = Path.GetFileName(DisplayNameFull);
      }

      #endregion

      #region Equality

      /// <inheritdoc />
      public override bool Equals(object obj)
      {
         return Equals(obj as ZippedFileUploadLogSource);
      }

      /// <inheritdoc />
      public override int GetHashCode()
      {
         // Folds the case-insensitive hash of the entry path, then that of the archive path, into
         // a fixed seed. Sources equal under Equals, which ignores case on both paths, therefore
         // also hash equal, and swapping the two paths generally changes the hash.
         return ((unchecked(-391094005 * -1521134295) + StringComparer.OrdinalIgnoreCase.GetHashCode(_InnerFilePath)) * -1521134295) + StringComparer.OrdinalIgnoreCase.GetHashCode(FilePath);
      }

      public static bool operator ==(ZippedFileUploadLogSource source1, ZippedFileUploadLogSource source2)
      {
         // EqualityComparer.Default treats two nulls as equal and calls
         // Equals(ZippedFileUploadLogSource) for a non-null left operand.
         return EqualityComparer<ZippedFileUploadLogSource>.Default.Equals(source1, source2);
      }

      public static bool operator !=(ZippedFileUploadLogSource source1, ZippedFileUploadLogSource source2)
      {
         return !(source1 == source2);
      }

      /// <inheritdoc />
      public bool Equals(ZippedFileUploadLogSource other)
      {
         if (other == null)
            return false;

         if (ReferenceEquals(this, other))
            return true;

         return string.Equals(_InnerFilePath, other._InnerFilePath, StringComparison.OrdinalIgnoreCase) && string.Equals(FilePath, other.FilePath, StringComparison.OrdinalIgnoreCase);
      }

      /// <inheritdoc />
      public bool Equals(Core.LogSources.ILogSource other)
      {
         return Equals(other as ZippedFileUploadLogSource);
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
         return new ZippedFileLogDataProvider(FilePath, _InnerFilePath, fileStreamFactory);
      }

      #endregion
   }
}
