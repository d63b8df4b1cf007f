// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.Common library: only the members this project calls.
using System.IO;

namespace Zenlelio.WELVIREL.PiWeb.Common.IO.Streams
{
	/// <summary>
	/// Opens a file for reading.
	/// </summary>
	public interface IFileStreamFactory
	{
		Stream CreateStream( string path );
	}
}
