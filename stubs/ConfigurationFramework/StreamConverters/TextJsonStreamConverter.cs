// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.ConfigurationFramework library: only the members this project calls.
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Zenlelio.WELVIREL.PiWeb.ConfigurationFramework.StreamConverters
{
	/// <summary>
	/// The document as indented UTF-8 JSON text. The streams are left open.
	/// </summary>
	public class TextJsonStreamConverter : IStreamConverter
	{
		#region Public

		/// <summary>
		/// Throws a <see cref="JsonException"/> for invalid or empty text.
		/// </summary>
		public JToken Read( Stream stream )
		{
			if( stream == null )
			{
				throw new ArgumentNullException( nameof(stream) );
			}

			using( StreamReader reader = new StreamReader( stream, Encoding.UTF8, true, 4096, true ) )
			using( JsonTextReader jsonReader = new JsonTextReader( reader ) { DateParseHandling = DateParseHandling.None } )
			{
				return JToken.ReadFrom( jsonReader );
			}
		}

		public void Write( Stream stream, JToken token )
		{
			if( stream == null )
			{
				throw new ArgumentNullException( nameof(stream) );
			}

			if( token == null )
			{
				throw new ArgumentNullException( nameof(token) );
			}

			using( StreamWriter writer = new StreamWriter( stream, new UTF8Encoding( false ), 4096, true ) )
			using( JsonTextWriter jsonWriter = new JsonTextWriter( writer ) { Formatting = Formatting.Indented } )
			{
				token.WriteTo( jsonWriter );
			}
		}

		#endregion
	}
}
