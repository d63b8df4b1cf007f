using System;
using System.Linq;
using System.Threading.Tasks;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels.AppLogs;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Infrastructure.LogModels.Factories;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Infrastructure.LogSources.Factories;

namespace Example
{
	/// <summary>
	/// Opens each given log file (.log, .log.N, .logx, .zip) the way the log window does and prints
	/// its logs: for an application log each entry and the first error.
	/// </summary>
	internal static class Program
	{
		private static async Task<int> Main( string[] args )
		{
			if( args.Length == 0 )
			{
				Console.Error.WriteLine( "usage: Example <log file> [<log file> ...]" );
				return 2;
			}

			using( MultiLogModel multiLogModel = new MultiLogModel( new LogModelFactory() ) )
			{
				foreach( string path in args )
				{
					foreach( var logSource in LogSourceFactory.CreateLogSources( path ) )
					{
						multiLogModel.OpenLog( logSource );
					}
				}

				await multiLogModel.WhenInitialized();

				foreach( ILogModel log in multiLogModel.Logs.OrderBy( log => log.DisplayNameFull ) )
				{
					Console.WriteLine( $"== {log.DisplayNameShort}" );
					if( !( log is IAppLogModel appLog ) )
					{
						continue;
					}

					foreach( IAppLogEntryModel entry in appLog.LogEntries )
					{
						Console.WriteLine( $"{entry.Timestamp:yyyy-MM-dd HH:mm:ss,fff} {entry.Level,-5} {entry.Component}: {entry.Message}" );
					}

					Console.WriteLine( appLog.TryFindNextError( SearchDirection.Forward, null, out IAppLogEntryModel error )
						? $"first error: {error.Timestamp:yyyy-MM-dd HH:mm:ss,fff} {error.Message}"
						: "no error" );
				}
			}

			return 0;
		}
	}
}
