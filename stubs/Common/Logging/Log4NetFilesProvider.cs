// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.Common library: only the members this project calls.
using System.Linq;
using log4net;
using log4net.Appender;
using log4net.Repository;

namespace Zenlelio.WELVIREL.PiWeb.Common.Logging
{
	/// <summary>
	/// Finds the log files of the running log4net configuration.
	/// </summary>
	public static class Log4NetFilesProvider
	{
		#region Public

		/// <summary>
		/// The file of the first configured <see cref="FileAppender"/> (rolling file appenders
		/// included), searching all log4net repositories; false when there is none.
		/// </summary>
		public static bool TryGetFirstLogFile( out string filePath )
		{
			foreach( ILoggerRepository repository in LogManager.GetAllRepositories() )
			{
				FileAppender appender = repository.GetAppenders()
					.OfType<FileAppender>()
					.FirstOrDefault( a => !string.IsNullOrEmpty( a.File ) );

				if( appender != null )
				{
					filePath = appender.File;
					return true;
				}
			}

			filePath = null;
			return false;
		}

		#endregion
	}
}
