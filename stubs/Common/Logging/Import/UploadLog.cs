// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.Common library: only the members this project calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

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
		/// Reads a log saved as JSON, from the current position to the end; the stream is left
		/// open. An empty stream or a JSON null is an empty log, and a bare array of entries is
		/// accepted as well. Invalid JSON throws a <see cref="JsonException"/>.
		/// </summary>
		public static UploadLog ReadFrom( Stream stream )
		{
			if( stream == null )
			{
				throw new ArgumentNullException( nameof(stream) );
			}

			string text;
			using( StreamReader reader = new StreamReader( stream, Encoding.UTF8, true, 4096, true ) )
			{
				text = reader.ReadToEnd();
			}

			if( string.IsNullOrWhiteSpace( text ) )
			{
				return new UploadLog( null );
			}

			// Dates stay strings until ToObject, so date-like text in string properties is kept as is.
			JToken token;
			using( JsonTextReader jsonReader = new JsonTextReader( new StringReader( text ) ) { DateParseHandling = DateParseHandling.None } )
			{
				token = JToken.ReadFrom( jsonReader );
			}

			if( token is JObject document )
			{
				token = document.GetValue( nameof(RecentlyUploaded), StringComparison.OrdinalIgnoreCase );
			}

			if( token == null || token.Type == JTokenType.Null )
			{
				return new UploadLog( null );
			}

			return new UploadLog( token.ToObject<List<UploadLogEntry>>() );
		}

		#endregion
	}
}
