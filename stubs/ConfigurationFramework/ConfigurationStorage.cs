// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.ConfigurationFramework library: only the members this project calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Zenlelio.WELVIREL.PiWeb.ConfigurationFramework.ConfigurationLocations;
using Zenlelio.WELVIREL.PiWeb.ConfigurationFramework.Exceptions;
using Zenlelio.WELVIREL.PiWeb.ConfigurationFramework.UpgradeHandler;

namespace Zenlelio.WELVIREL.PiWeb.ConfigurationFramework
{
	/// <summary>
	/// Loads from the first location, in the order added, whose file exists; saves to the first
	/// location added. The saved document is the object's JSON (enums as names) plus a top-level
	/// "Version" property holding the upgrade handler's ExpectedVersion. A loaded document older
	/// than ExpectedVersion is passed to the handler's Upgrade first. Read, parse and write
	/// failures are thrown as <see cref="ConfigException"/>.
	/// </summary>
	public class ConfigurationStorage : IConfigurationStorage
	{
		#region Fields

		private readonly IUpgradeHandler _UpgradeHandler;
		private readonly List<IConfigurationLocation> _Locations = new List<IConfigurationLocation>();
		private readonly JsonSerializer _Serializer = JsonSerializer.Create( new JsonSerializerSettings
		{
			Converters = { new StringEnumConverter() }
		} );

		#endregion

		#region Constructor

		public ConfigurationStorage( IUpgradeHandler upgradeHandler )
		{
			_UpgradeHandler = upgradeHandler ?? throw new ArgumentNullException( nameof(upgradeHandler) );
		}

		#endregion

		#region IConfigurationStorage

		public void AddLocation( IConfigurationLocation location )
		{
			_Locations.Add( location ?? throw new ArgumentNullException( nameof(location) ) );
		}

		/// <summary>
		/// Returns default(T) when no location has a file.
		/// </summary>
		public T LoadConfiguration<T>()
		{
			IConfigurationLocation location = _Locations.FirstOrDefault( l => File.Exists( l.FilePath ) );
			if( location == null )
			{
				return default(T);
			}

			try
			{
				JToken token;
				using( FileStream stream = new FileStream( location.FilePath, FileMode.Open, FileAccess.Read, FileShare.Read ) )
				{
					token = location.StreamConverter.Read( stream );
				}

				Version expectedVersion = _UpgradeHandler.ExpectedVersion;
				Version version = _UpgradeHandler.ReadVersion( token );
				if( expectedVersion != null && ( version == null || version < expectedVersion ) )
				{
					_UpgradeHandler.Upgrade( token );
				}

				return token.ToObject<T>( _Serializer );
			}
			catch( Exception exception ) when( IsConfigFailure( exception ) )
			{
				throw new ConfigException( $"Unable to load the configuration from '{location.FilePath}': {exception.Message}", exception );
			}
		}

		public void SaveConfiguration<T>( T configuration )
		{
			if( configuration == null )
			{
				throw new ArgumentNullException( nameof(configuration) );
			}

			IConfigurationLocation location = _Locations.FirstOrDefault();
			if( location == null )
			{
				throw new ConfigException( "No configuration location to save to." );
			}

			try
			{
				JToken token = JToken.FromObject( configuration, _Serializer );
				if( token is JObject document && _UpgradeHandler.ExpectedVersion != null )
				{
					document[ UpgradeHelper.VersionPropertyName ] = _UpgradeHandler.ExpectedVersion.ToString();
				}

				string directory = Path.GetDirectoryName( location.FilePath );
				if( !string.IsNullOrEmpty( directory ) )
				{
					Directory.CreateDirectory( directory );
				}

				using( FileStream stream = new FileStream( location.FilePath, FileMode.Create, FileAccess.Write, FileShare.None ) )
				{
					location.StreamConverter.Write( stream, token );
				}
			}
			catch( Exception exception ) when( IsConfigFailure( exception ) )
			{
				throw new ConfigException( $"Unable to save the configuration to '{location.FilePath}': {exception.Message}", exception );
			}
		}

		/// <summary>
		/// The location paths in search order, separated by "; ".
		/// </summary>
		public string GetLocationDescription()
		{
			return string.Join( "; ", _Locations.Select( l => l.FilePath ) );
		}

		#endregion

		#region Implementation

		private static bool IsConfigFailure( Exception exception )
		{
			return exception is IOException || exception is UnauthorizedAccessException || exception is SecurityException ||
			       exception is JsonException || exception is ArgumentException || exception is FormatException ||
			       exception is InvalidCastException || exception is NotSupportedException;
		}

		#endregion
	}
}
