// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.ConfigurationFramework library: only the members this project calls.
using System;
using System.IO;
using Zenlelio.WELVIREL.PiWeb.ConfigurationFramework.StreamConverters;

namespace Zenlelio.WELVIREL.PiWeb.ConfigurationFramework.ConfigurationLocations
{
	/// <summary>
	/// A configuration file for one version: &lt;baseDirectory&gt;/&lt;version&gt;/&lt;relativePath&gt;,
	/// e.g. base/1.2.0.0/LogViewer/Configuration.json for "LogViewer\Configuration.json".
	/// </summary>
	public class VersionedFileConfigurationLocation : FileConfigurationLocation
	{
		#region Constructor

		public VersionedFileConfigurationLocation( string baseDirectory, Version version, string relativePath, IStreamConverter streamConverter )
			: base( CombinePath( baseDirectory, version, relativePath ), streamConverter )
		{
		}

		#endregion

		#region Implementation

		private static string CombinePath( string baseDirectory, Version version, string relativePath )
		{
			if( baseDirectory == null )
			{
				throw new ArgumentNullException( nameof(baseDirectory) );
			}

			if( version == null )
			{
				throw new ArgumentNullException( nameof(version) );
			}

			if( relativePath == null )
			{
				throw new ArgumentNullException( nameof(relativePath) );
			}

			return Path.Combine( baseDirectory, version.ToString(), relativePath.Replace( '\\', Path.DirectorySeparatorChar ) );
		}

		#endregion
	}
}
