/*
 * Turns a sequence of upload log entries into JSON text and serves it as an in-memory UTF-8
 * stream, so the entries can be read like any other log data.
 */
namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Infrastructure.DataProviders
{
   using System;
   using System.Collections.Generic;
   using System.IO;
   using System.Text;
   using Core.DataProviders;
   using Newtonsoft.Json;
   using Zenlelio.WELVIREL.PiWeb.Common.Logging.Import;

   public class UploadEntriesDataProvider : ILogDataProvider
   {
      protected bool IsDisposed;

      public UploadEntriesDataProvider( IEnumerable<UploadLogEntry> entries )
      {
         // Null input throws ArgumentException. An empty sequence is allowed and serializes to
         // "[]", which gives a Length of 2.
         if ( entries == null )
            throw new ArgumentException( nameof( entries ) );

         string jsonText = JsonConvert.SerializeObject( entries );

         Stream = new MemoryStream( Encoding.UTF8.GetBytes( jsonText ?? "" ) );
         // The content is fixed once built, so the length is stored here instead of being read
         // from the stream each time.
         Length = Stream.Length;
      }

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

      public Stream Stream { get; }

      public long Length { get; }
   }
}
