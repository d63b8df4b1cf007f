namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Infrastructure.DataProviders
{
   /// <summary>
   /// Stands for a log file that does not exist yet: an empty stream of length 0.
   /// </summary>
   public class EmptyFileLogDataProvider : BytesLogDataProvider
   {
      public EmptyFileLogDataProvider()
         : base( new byte[0] )
      {
      }
   }
}
