using System;
using System.IO;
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
	/// its logs: for an application log each entry and the first error. A file that cannot be
	/// opened gets one line on the error output and a non-zero exit code.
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

			int exitCode = 0;
			using( MultiLogModel multiLogModel = new MultiLogModel( new LogModelFactory() ) )
			{
				foreach( string path in args )
				{
					// As the window: by the full path, and a file that cannot be opened is reported
					// without stopping the others.
					try
					{
						foreach( var logSource in LogSourceFactory.CreateLogSources( Path.GetFullPath( path ) ) )
						{
							multiLogModel.OpenLog( logSource );
						}
					}
					catch( Exception ex )
					{
						Console.Error.WriteLine( $"{path}: cannot be opened: {ex.GetBaseException().Message}" );
						exitCode = 1;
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

			return exitCode;
		}
	}
}
