/*
 * Wraps a caller-supplied byte array in a MemoryStream so it can be read through the
 * ILogDataProvider interface; disposing the provider disposes that stream once.
 */
namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Infrastructure.DataProviders
{
   using System;
   using System.IO;
   using Core.DataProviders;

   public class BytesLogDataProvider : ILogDataProvider
   {
      protected bool IsDisposed;

      public BytesLogDataProvider( byte[] bytes )
      {
         // A null array is rejected here rather than failing later when the stream is read.
         if ( bytes == null )
             throw new ArgumentNullException( nameof( bytes ) );
         Stream = new MemoryStream( bytes );
      }

      protected virtual void Dispose( bool disposing )
      {
         if ( IsDisposed )
            return;
         if ( disposing )
            Stream?.Dispose();
         IsDisposed = true;
      }

      public Stream Stream { get; }

      public long Length => Stream.Length;

      public void Dispose()
      {
         Dispose( true );
         GC.SuppressFinalize( this );
      }
   }
}
