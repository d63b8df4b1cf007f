/*
 * Rejects a null stream and leaves all parsing of the upload log to UploadLog.ReadFrom.
 */
using System;
using System.IO;
using Zenlelio.WELVIREL.PiWeb.Common.Logging.Import;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels.UploadLogs.Readers
{
	public class UploadLogReader : IUploadLogReader
	{
		public IUploadLog Read( Stream stream )
		{
			if( stream == null )
			{
				throw new ArgumentNullException( nameof(stream) );
			}

			return UploadLog.ReadFrom( stream );
		}
	}
}
