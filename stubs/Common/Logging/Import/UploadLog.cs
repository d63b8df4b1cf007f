// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.Common library: only the members this project calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;

namespace Zenlelio.WELVIREL.PiWeb.Common.Logging.Import
{
	/// <summary>
	/// An upload log (.logx file). This stand-in stores it as the Newtonsoft JSON of an UploadLog,
	/// {"RecentlyUploaded":[ entries ]}, which is what JsonConvert.SerializeObject( new UploadLog( entries ) )
	/// writes.
	/// </summary>
	public class UploadLog : IUploadLog
	{
		#region Constructor

		/// <summary>
		/// A log with a copy of the entries; null gives an empty log.
		/// </summary>
		public UploadLog( IEnumerable<UploadLogEntry> recentlyUploaded )
		{
			this.RecentlyUploaded = ( recentlyUploaded ?? Enumerable.Empty<UploadLogEntry>() ).ToList().AsReadOnly();
		}

		#endregion

		#region Properties

		public IEnumerable<UploadLogEntry> RecentlyUploaded { get; }

		#endregion

		#region Public

		/// <summary>
		/// Reads a log saved as the JSON of an UploadLog, from the current position to the end; the
		/// stream is left open. An empty stream is an empty log.
		/// </summary>
		public static UploadLog ReadFrom( Stream stream )
		{
			if( stream == null )
			{
				throw new ArgumentNullException( nameof(stream) );
			}

			using( StreamReader reader = new StreamReader( stream, Encoding.UTF8, true, 4096, true ) )
			{
				return JsonConvert.DeserializeObject<UploadLog>( reader.ReadToEnd() ) ?? new UploadLog( null );
			}
		}

		#endregion
	}
}
