/*
 * Wraps an in-memory byte array as an upload log source. The bytes are handed to a
 * BytesLogDataProvider on each request, and no watcher is offered. Equality is tied to the
 * identity of the array, not to its contents.
 */
using System;
using Zenlelio.WELVIREL.PiWeb.Common.IO;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogSources;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Infrastructure.DataProviders;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Infrastructure.LogSources.UploadLogs
{
   public class BytesUploadLogSource : IUploadLogSource, IEquatable<BytesUploadLogSource>
   {
      /// <summary>
      /// Stays empty unless a file path is passed to the constructor, so callers get an empty
      /// string rather than null when no file backs the bytes.
      /// </summary>
      public string FilePath { get; } = string.Empty;

      public BytesUploadLogSource(byte[] bytes, string displayNameShort, string displayNameFull, string filePath = null)
      {
         _Bytes = bytes ?? throw new ArgumentNullException(nameof(bytes));
         DisplayNameShort = displayNameShort ?? throw new ArgumentNullException(nameof(displayNameShort));
         DisplayNameFull = displayNameFull ?? throw new ArgumentNullException(nameof(displayNameFull));

         if (filePath != null)
            FilePath = filePath.NormalizePath();
      }

      #region Equality

      /// <inheritdoc />
      public override bool Equals(object obj)
      {
         return Equals(obj as BytesUploadLogSource);
      }

      /// <inheritdoc />
      public override int GetHashCode()
      {
         // Arrays hash by reference, so two sources built over separate arrays with identical
         // contents usually hash differently. This matches Equals below.
         return _Bytes.GetHashCode();
      }

      public static bool operator ==(BytesUploadLogSource left, BytesUploadLogSource right)
      {
         return Equals(left, right);
      }

      public static bool operator !=(BytesUploadLogSource left, BytesUploadLogSource right)
      {
         return !Equals(left, right);
      }

      /// <inheritdoc />
      public bool Equals(BytesUploadLogSource other)
      {
         if (other == null)
            return false;

         if (ReferenceEquals(this, other))
            return true;

         // Array == compares references, so this is true only when both sources share the same
         // array instance.
         return _Bytes == other._Bytes;
      }

      #endregion

      #region Member

      private readonly byte[] _Bytes;

      public string DisplayNameShort { get; }
      public string DisplayNameFull { get; }

      public bool TryGetWatcher(out Core.Watchers.ILogWatcher watcher)
      {
         // In-memory bytes have no file to observe, so the method reports false and returns a null
         // watcher.
         watcher = null;
         return false;
      }

      /// <inheritdoc />
      public Core.DataProviders.ILogDataProvider GetLogDataProvider()
      {
         return new BytesLogDataProvider(_Bytes);
      }

      /// <inheritdoc />
      public bool Equals(Core.LogSources.ILogSource other)
      {
         return Equals(other as BytesUploadLogSource);
      }

      #endregion
   }
}
