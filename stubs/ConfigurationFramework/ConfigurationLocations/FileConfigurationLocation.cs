// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.ConfigurationFramework library: only the members this project calls.
using System;
using Zenlelio.WELVIREL.PiWeb.Common.IO;
using Zenlelio.WELVIREL.PiWeb.ConfigurationFramework.StreamConverters;

namespace Zenlelio.WELVIREL.PiWeb.ConfigurationFramework.ConfigurationLocations
{
	/// <summary>
	/// A configuration file at a fixed path (normalized, backslashes taken as separators).
	/// </summary>
	public class FileConfigurationLocation : IConfigurationLocation
	{
		#region Constructor

		public FileConfigurationLocation( string filePath, IStreamConverter streamConverter )
		{
			if( filePath == null )
			{
				throw new ArgumentNullException( nameof(filePath) );
			}

			this.FilePath = filePath.NormalizePath();
			this.StreamConverter = streamConverter ?? throw new ArgumentNullException( nameof(streamConverter) );
		}

		#endregion

		#region Properties

		public string FilePath { get; }

		public IStreamConverter StreamConverter { get; }

		#endregion
	}
}
