/*
 * Describes an application log stored as one entry inside a zip archive, identified by the pair of
 * archive path and inner entry path. FilePath holds the normalized archive path, which the watcher
 * observes, while each GetLogDataProvider call opens the archive anew and returns a
 * ZippedFileLogDataProvider for the entry. Equality and hashing compare both paths ordinally
 * without regard to case. The same entry named in another casing therefore counts as the same
 * source, while two different entries of one archive do not.
 */
namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Infrastructure.LogSources.AppLogs
{
   using System;
   using System.Collections.Generic;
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

   public class ZippedFileAppLogSource : IAppLogSource
   {
      /// <summary>
      /// Passed unchanged to the data provider as the entry name to look up in the archive. Unlike
      /// FilePath, it is not normalized.
      /// </summary>
      private readonly string _InnerFilePath;

      public ZippedFileAppLogSource( string zipFilePath, string innerFilePath, LogEntryFormat logEntryFormat, Encoding encoding, string displayNameShort, string displayNameFull )
      {
         FilePath = zipFilePath.NormalizePath();
         _InnerFilePath = innerFilePath ?? throw new ArgumentNullException( nameof( innerFilePath ) );

         LogEntryFormat = logEntryFormat ?? throw new ArgumentNullException( nameof( logEntryFormat ) );
         Encoding = encoding ?? throw new ArgumentNullException( nameof( encoding ) );

         DisplayNameShort = displayNameShort ?? throw new ArgumentNullException( nameof( displayNameShort ) );
         DisplayNameFull = displayNameFull ?? throw new ArgumentNullException( nameof( displayNameFull ) );
      }

      public ZippedFileAppLogSource( string zipFilePath, string innerFilePath, LogEntryFormat logEntryFormat, Encoding encoding )
      {
         FilePath = zipFilePath.NormalizePath();
         _InnerFilePath = innerFilePath ?? throw new ArgumentNullException( nameof( innerFilePath ) );
         LogEntryFormat = logEntryFormat ?? throw new ArgumentNullException( nameof( logEntryFormat ) );
         Encoding = encoding ?? throw new ArgumentNullException( nameof( encoding ) );

         // For C:\Logs\logs.zip and app.log, the full name is C:\Logs\logs.zip\app.log and the
         // short name is app.log.
         DisplayNameFull = Path.Combine( FilePath, innerFilePath );
         DisplayNameShort = Path.GetFileName( DisplayNameFull );
      }

      public override bool Equals( object obj )
      {
         return Equals( obj as ZippedFileAppLogSource );
      }

      public override int GetHashCode()
      {
         StringComparer comparer = StringComparer.OrdinalIgnoreCase;
         // Mixes the hashes of both paths, each taken with the same case-insensitive comparer that
         // Equals uses, so equal sources hash alike.
         return ( unchecked( -391094005 * -1521134295 ) + comparer.GetHashCode( _InnerFilePath ) ) * -1521134295 + comparer.GetHashCode( FilePath );
      }

      public static bool operator ==( ZippedFileAppLogSource source1, ZippedFileAppLogSource source2 )
      {
         // The default comparer returns true when both operands are null and false when only one
         // is, before it reaches the typed Equals.
         return EqualityComparer<ZippedFileAppLogSource>.Default.Equals( source1, source2 );
      }

      public static bool operator !=( ZippedFileAppLogSource source1, ZippedFileAppLogSource source2 )
      {
         return !( source1 == source2 );
      }

      public bool Equals( ILogSource other )
      {
         return Equals( other as ZippedFileAppLogSource );
      }

      //--------------------------------------------------------------------------

      public string DisplayNameShort { get; }
      public string DisplayNameFull { get; }

      public string FilePath { get; }

      public bool TryGetWatcher( out ILogWatcher watcher )
      {
         // The watcher is given the archive path, not the entry, so it observes the zip file as a
         // whole.
         watcher = new FileLogWatcher( FilePath );
         return true;
      }

      public ILogDataProvider GetLogDataProvider()
      {
         // Unlike FileAppLogSource, the factory is used here without setting FileShare.
         RetryingFileStreamFactory fileStreamFactory = new RetryingFileStreamFactory();
         return new ZippedFileLogDataProvider( FilePath, _InnerFilePath, fileStreamFactory );
      }

      public LogEntryFormat LogEntryFormat { get; }
      public Encoding Encoding { get; }

      public bool Equals( ZippedFileAppLogSource other )
      {
         if ( other == null )
            return false;
         if ( ReferenceEquals( this, other ) )
            return true;
         return string.Equals( _InnerFilePath, other._InnerFilePath, StringComparison.OrdinalIgnoreCase ) &&
                string.Equals( FilePath, other.FilePath, StringComparison.OrdinalIgnoreCase );
      }
   }
}
