// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.ConfigurationFramework library: only the members this project calls.
using System.IO;
using Newtonsoft.Json.Linq;

namespace Zenlelio.WELVIREL.PiWeb.ConfigurationFramework.StreamConverters
{
	/// <summary>
	/// Reads and writes a configuration document in one file format.
	/// </summary>
	public interface IStreamConverter
	{
		JToken Read( Stream stream );

		void Write( Stream stream, JToken token );
	}
}
