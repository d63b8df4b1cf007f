// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.ConfigurationFramework library: only the members this project calls.
using System;
using Newtonsoft.Json.Linq;

namespace Zenlelio.WELVIREL.PiWeb.ConfigurationFramework.UpgradeHandler
{
	/// <summary>
	/// Helpers for upgrade handlers. The version lives in the document's top-level "Version"
	/// property, as a string such as "1.0.0.0".
	/// </summary>
	public static class UpgradeHelper
	{
		#region Fields

		public const string VersionPropertyName = "Version";

		#endregion

		#region Public

		/// <summary>
		/// The stored version; null when the document is not an object or has no parsable version.
		/// </summary>
		public static Version ReadVersion( JToken jToken )
		{
			if( jToken == null )
			{
				throw new ArgumentNullException( nameof(jToken) );
			}

			JToken value = ( jToken as JObject )?.GetValue( VersionPropertyName, StringComparison.OrdinalIgnoreCase );
			if( !( value is JValue jValue ) || jValue.Value == null )
			{
				return null;
			}

			return Version.TryParse( jValue.Value.ToString(), out Version version ) ? version : null;
		}

		#endregion
	}
}
