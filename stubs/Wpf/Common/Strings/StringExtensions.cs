// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.Common library: only the members this project calls.
using System;

namespace Zenlelio.WELVIREL.PiWeb.Common.Strings
{
	/// <summary>
	/// Null-tolerant string tests.
	/// </summary>
	public static class StringExtensions
	{
		#region Public

		/// <summary>
		/// False for a null text or a null value.
		/// </summary>
		public static bool ContainsIgnoreCase( this string text, string value )
		{
			return text != null && value != null && text.IndexOf( value, StringComparison.OrdinalIgnoreCase ) >= 0;
		}

		public static bool IsNullOrEmpty( this string text )
		{
			return string.IsNullOrEmpty( text );
		}

		#endregion
	}
}
