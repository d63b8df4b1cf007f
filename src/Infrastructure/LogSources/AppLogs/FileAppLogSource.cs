/*
 * Describes an application log stored as a plain file on disk and identified by its normalized
 * path. Each GetLogDataProvider call hands out a new FileLogDataProvider opened through a
 * RetryingFileStreamFactory, and each TryGetWatcher call hands out a new FileLogWatcher; callers
 * own and dispose both. Equality and hashing compare the normalized path ordinally without regard
 * to case, so sources for one file given with differently cased paths count as the same.
 */
namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Infrastructure.LogSources.AppLogs
{
   using System;
   using System.IO;
   using System.Text;
   using Core.DataProviders;
   using Core.LogSources;
   using Core.LogSources.LogEntryFormats;
   using Core.Watchers;
   using Zenlelio.WELVIREL.PiWeb.Common.IO;
   using Zenlelio.WELVIREL.PiWeb.Common.IO.Streams;
   using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Infrastructure.DataProviders;
   using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Infrastructure.Watchers;

   public class FileAppLogSource : IAppLogSource
   {
      //--------------------------------------------------------------------------
      public FileAppLogSource( string filePath, LogEntryFormat logEntryFormat, Encoding encoding, string displayNameShort, string displayNameFull )
      {
         FilePath = filePath.NormalizePath();

         DisplayNameShort = displayNameShort ?? throw new ArgumentNullException( nameof( displayNameShort ) );
         DisplayNameFull = displayNameFull ?? throw new ArgumentNullException( nameof( displayNameFull ) );
         LogEntryFormat = logEntryFormat ?? throw new ArgumentNullException( nameof( logEntryFormat ) );
         Encoding = encoding ?? throw new ArgumentNullException( nameof( encoding ) );
      }
      public FileAppLogSource( string filePath, LogEntryFormat logEntryFormat, Encoding encoding )
      {
         if ( filePath == null )
            throw new ArgumentNullException( nameof( filePath ) );
         FilePath = filePath.NormalizePath();
         // Display names come from the path. For C:\Logs\app.log the short name is app.log and the
         // full name is the whole normalized path.
         DisplayNameShort = Path.GetFileName( FilePath );
         DisplayNameFull = FilePath;

         LogEntryFormat = logEntryFormat ?? throw new ArgumentNullException( nameof( logEntryFormat ) );
         Encoding = encoding ?? throw new ArgumentNullException( nameof( encoding ) );
      }

      public override bool Equals( object obj )
      {
         return Equals( obj as FileAppLogSource );
      }

      public override int GetHashCode()
      {
         // Uses the same case-insensitive ordinal comparer as Equals, so equal sources always hash
         // alike, for example in dictionaries keyed by source.
         return StringComparer.OrdinalIgnoreCase.GetHashCode( FilePath );
      }

      public static bool operator ==( FileAppLogSource left, FileAppLogSource right )
      {
         // object.Equals covers null operands and then dispatches to the Equals override.
         return Equals( left, right );
      }

      public static bool operator !=( FileAppLogSource left, FileAppLogSource right )
      {
         return !Equals( left, right );
      }


      //--------------------------------------------------------------------------

      public string DisplayNameShort { get; }
      public string DisplayNameFull { get; }

      public string FilePath { get; }

      public bool TryGetWatcher( out ILogWatcher watcher )
      {
         watcher = new FileLogWatcher( FilePath );
         // Always succeeds. The watcher targets the same normalized path that the data provider
         // reads.
         return true;
      }

      public ILogDataProvider GetLogDataProvider()
      {
         // FileShare.ReadWrite allows the log to be read while the writing application still has
         // it open.
         RetryingFileStreamFactory fileStreamFactory = new RetryingFileStreamFactory { FileShare = FileShare.ReadWrite };
         return new FileLogDataProvider( FilePath, fileStreamFactory );
      }

      public LogEntryFormat LogEntryFormat { get; }
      public Encoding Encoding { get; }

      public bool Equals( ILogSource other )
      {
         return Equals( other as FileAppLogSource );
      }

      public bool Equals( FileAppLogSource other )
      {
         if ( other == null )
            return false;
         if ( ReferenceEquals( this, other ) )
            return true;
         return string.Equals( FilePath, other.FilePath, StringComparison.OrdinalIgnoreCase );
      }
   }
}
