// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.ConfigurationFramework library: only the members this project calls.
using Zenlelio.WELVIREL.PiWeb.ConfigurationFramework.ConfigurationLocations;

namespace Zenlelio.WELVIREL.PiWeb.ConfigurationFramework
{
	/// <summary>
	/// Loads and saves a configuration object in an ordered list of locations.
	/// </summary>
	public interface IConfigurationStorage
	{
		void AddLocation( IConfigurationLocation location );

		T LoadConfiguration<T>();

		void SaveConfiguration<T>( T configuration );

		string GetLocationDescription();
	}
}
