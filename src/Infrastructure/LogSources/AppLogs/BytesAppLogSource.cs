/*
 * Serves an in-memory byte array as an application log source. Each GetLogDataProvider call wraps
 * the same array in a new BytesLogDataProvider, and no watcher is offered. Equality is identity of
 * the byte array: two sources built from the same array instance are equal even if their names or
 * formats differ, while equal contents held in different arrays are not.
 */
namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Infrastructure.LogSources.AppLogs
{
   using System;
   using System.Text;
   using Core.DataProviders;
   using Core.LogSources;
   using Core.LogSources.LogEntryFormats;
   using Core.Watchers;
   using Zenlelio.WELVIREL.PiWeb.Common.IO;
   using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Infrastructure.DataProviders;

   public class BytesAppLogSource : IAppLogSource
   {
      private readonly byte[] _Bytes;
      /// <summary>
      /// Stays empty unless a file path is passed to the constructor; in that case the normalized
      /// path is stored.
      /// </summary>
      public string FilePath { get; } = string.Empty;

      public BytesAppLogSource( byte[] bytes, LogEntryFormat logEntryFormat, Encoding encoding, string displayNameShort, string displayNameFull, string filePath = null )
      {
         _Bytes = bytes ?? throw new ArgumentNullException( nameof( bytes ) );
         DisplayNameShort = displayNameShort ?? throw new ArgumentNullException( nameof( displayNameShort ) );
         DisplayNameFull = displayNameFull ?? throw new ArgumentNullException( nameof( displayNameFull ) );
         LogEntryFormat = logEntryFormat ?? throw new ArgumentNullException( nameof( logEntryFormat ) );
         Encoding = encoding ?? throw new ArgumentNullException( nameof( encoding ) );
         if ( filePath != null )
         {
            FilePath = filePath.NormalizePath();
         }
      }

      public override bool Equals( object obj )
      {
         return Equals( obj as BytesAppLogSource );
      }

      public override int GetHashCode()
      {
         // Arrays do not override GetHashCode, so this is the array's reference-based hash, which
         // matches the reference comparison in Equals.
         return _Bytes.GetHashCode();
      }

      public static bool operator ==( BytesAppLogSource left, BytesAppLogSource right )
      {
         // The static object.Equals handles null on either side and otherwise calls the Equals
         // override.
         return Equals( left, right );
      }

      public static bool operator !=( BytesAppLogSource left, BytesAppLogSource right )
      {
         return !Equals( left, right );
      }

      //--------------------------------------------------------------------------
      public string DisplayNameShort { get; }
      public string DisplayNameFull { get; }

      public bool TryGetWatcher( out ILogWatcher watcher )
      {
         // Returns false with a null watcher, so callers get no change notifications for this
         // source.
         watcher = null;
         return false;
      }

      public ILogDataProvider GetLogDataProvider()
      {
         return new BytesLogDataProvider( _Bytes );
      }

      public LogEntryFormat LogEntryFormat { get; }
      public Encoding Encoding { get; }

      public bool Equals( ILogSource other )
      {
         return Equals( other as BytesAppLogSource );
      }

      public bool Equals( BytesAppLogSource other )
      {
         if ( other == null )
            return false;
         if ( ReferenceEquals( this, other ) )
            return true;
         if ( ReferenceEquals( _Bytes, other._Bytes ) )
            return true;
         return false;
      }
   }
}
