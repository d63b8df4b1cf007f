// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.Common library: only the members this project calls.
using System;
using System.Globalization;
using System.Text;

namespace Zenlelio.WELVIREL.PiWeb.Common.Strings
{
	/// <summary>
	/// Makes text safe for RTF, which is read as 8-bit text.
	/// </summary>
	public static class UnicodeTools
	{
		#region Public

		/// <summary>
		/// Each char above 127 becomes \uN? with N its UTF-16 code unit as a signed 16-bit number,
		/// e.g. "ä" gives \u228? and U+FFFD gives \u-3?.
		/// </summary>
		public static string ReplaceUnicodeWithCodePointEscapes( string text )
		{
			if( text == null )
			{
				throw new ArgumentNullException( nameof(text) );
			}

			var result = new StringBuilder( text.Length );
			foreach( char c in text )
			{
				if( c > 127 )
				{
					result.Append( "\\u" ).Append( unchecked( (short)c ).ToString( CultureInfo.InvariantCulture ) ).Append( '?' );
				}
				else
				{
					result.Append( c );
				}
			}

			return result.ToString();
		}

		#endregion
	}
}
