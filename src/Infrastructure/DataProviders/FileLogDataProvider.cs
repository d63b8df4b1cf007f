/*
 * Opens a log file for reading and exposes the open stream and its length. The stream is created
 * in the constructor, either directly or through an IFileStreamFactory, and is disposed with the
 * provider.
 */
namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Infrastructure.DataProviders
{
   using System;
   using System.IO;
   using Core.DataProviders;
   using Zenlelio.WELVIREL.PiWeb.Common.IO.Streams;

   public class FileLogDataProvider : ILogDataProvider
   {
      protected bool IsDisposed;

      public FileLogDataProvider( string logFilePath )
      {
         FilePath = logFilePath ?? throw new ArgumentNullException( nameof( logFilePath ) );
         // FileShare.ReadWrite lets the file be opened while another process still has it open for
         // writing.
         Stream = new FileStream( FilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite );
      }

      public FileLogDataProvider( string logFilePath, IFileStreamFactory fileStreamFactory )
      {
         if ( fileStreamFactory == null )
            throw new ArgumentNullException( nameof( fileStreamFactory ) );

         FilePath = logFilePath ?? throw new ArgumentNullException( nameof( logFilePath ) );
         Stream = fileStreamFactory.CreateStream( FilePath );
      }

      public string FilePath { get; }
      public Stream Stream { get; }

      /// <summary>
      /// Read from the stream on each call, so it follows the current file size; it is -1 when no
      /// stream is held.
      /// </summary>
      public long Length => Stream?.Length ?? -1;

      protected virtual void Dispose( bool disposing )
      {
         if ( IsDisposed )
            return;
         if ( disposing )
            Stream?.Dispose();
         IsDisposed = true;
      }

      public void Dispose()
      {
         Dispose( true );
         GC.SuppressFinalize( this );
      }
   }
}
