namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Infrastructure.DataProviders
{
   using System;
   using System.IO;
   using Core.DataProviders;

   /// <summary>
   /// Stands for a log file that does not exist yet: an empty stream of length 0.
   /// </summary>
   public class EmptyFileLogDataProvider : ILogDataProvider
   {
      protected bool IsDisposed;

      public EmptyFileLogDataProvider()
      {
         Stream = new MemoryStream( new byte[0], false );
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

      public long Length => 0;

      public void Dispose()
      {
         Dispose( true );
         GC.SuppressFinalize( this );
      }
   }
}
