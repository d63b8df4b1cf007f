/*
 * Reads the whole stream as text and deserializes it with Json.NET as a sequence of UploadLogEntry
 * objects, which it wraps in an UploadLog.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Zenlelio.WELVIREL.PiWeb.Common.Logging.Import;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels.UploadLogs.Readers
{
	public class UploadEntriesLogReader : IUploadLogReader
	{
		#region Public

		public IUploadLog Read( Stream stream )
		{
			using( StreamReader streamReader = new StreamReader( stream ) )
			{
				return new UploadLog( JsonConvert.DeserializeObject<IEnumerable<UploadLogEntry>>( streamReader.ReadToEnd() ) );
			}
		}

		#endregion
	}
}
