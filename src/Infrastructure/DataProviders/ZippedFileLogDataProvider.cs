/*
 * Reads one entry of a zip archive as a log stream. Each constructor opens the archive, either by
 * path or from a stream given by an IFileStreamFactory, and then Init finds the entry, opens it
 * and sets Stream and Length. Any failure during construction disposes whatever was opened so far
 * and rethrows. Dispose releases the entry stream, the archive and the archive stream, in that
 * order.
 */
namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Infrastructure.DataProviders
{
   using System;
   using System.IO;
   using System.IO.Compression;
   using System.Text;
   using Core.DataProviders;
   using Zenlelio.WELVIREL.PiWeb.Common.IO.Streams;

   public class ZippedFileLogDataProvider : ILogDataProvider
   {
      private readonly Stream _ArchiveStream;
      private readonly ZipArchive _Archive;
      protected bool IsDisposed;

      public ZippedFileLogDataProvider( string zipFilePath, string entryPath )
      {
         try
         {
            ZipFilePath = zipFilePath ?? throw new ArgumentNullException( nameof( zipFilePath ) );
            EntryPath = entryPath ?? throw new ArgumentNullException( nameof( entryPath ) );
            _Archive = ZipFile.OpenRead( zipFilePath );
            Init();
         }
         catch ( Exception )
         {
            Dispose();
            throw;
         }
      }

      public ZippedFileLogDataProvider( string zipFilePath, string entryPath, IFileStreamFactory fileStreamFactory )
      {
         try
         {
            ZipFilePath = zipFilePath ?? throw new ArgumentNullException( nameof( zipFilePath ) );
            EntryPath = entryPath ?? throw new ArgumentNullException( nameof( entryPath ) );
            // The factory's stream is kept so it can still be closed if building the archive or
            // opening the entry fails. The archive is created with leaveOpen false, so disposing
            // the archive also closes this stream.
            _ArchiveStream = fileStreamFactory.CreateStream( zipFilePath );
            _Archive = new ZipArchive( _ArchiveStream, ZipArchiveMode.Read, false, Encoding.UTF8 );
            Init();
         }
         catch ( Exception )
         {
            Dispose();
            throw;
         }
      }

      public string ZipFilePath { get; }
      public string EntryPath { get; }

      private void Init()
      {
         ZipArchiveEntry entry = _Archive.GetEntry( EntryPath );
         // A missing entry is reported as an IOException naming both paths. The constructor's
         // catch then disposes the archive before rethrowing.
         if ( entry == null )
            throw new IOException( $"Cannot find entry '{EntryPath}' in archive '{ZipFilePath}'." );

         Stream = entry.Open();
         Length = entry.Length;
      }

      protected virtual void Dispose( bool disposing )
      {
         if ( IsDisposed )
            return;
         if ( disposing )
         {
            Stream?.Dispose();
            _Archive?.Dispose();
            _ArchiveStream?.Dispose();
         }
         IsDisposed = true;
      }

      public Stream Stream { get; private set; }

      public long Length { get; private set; }

      public void Dispose()
      {
         Dispose( true );
         GC.SuppressFinalize( this );
      }
   }
}
