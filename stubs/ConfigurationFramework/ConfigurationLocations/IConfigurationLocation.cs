// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.ConfigurationFramework library: only the members this project calls.
using Zenlelio.WELVIREL.PiWeb.ConfigurationFramework.StreamConverters;

namespace Zenlelio.WELVIREL.PiWeb.ConfigurationFramework.ConfigurationLocations
{
	/// <summary>
	/// A place a configuration is stored: a file and its format.
	/// </summary>
	public interface IConfigurationLocation
	{
		/// <summary>
		/// The full path of the configuration file.
		/// </summary>
		string FilePath { get; }

		IStreamConverter StreamConverter { get; }
	}
}
