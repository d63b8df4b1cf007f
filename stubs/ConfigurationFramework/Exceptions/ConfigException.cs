// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.ConfigurationFramework library: only the members this project calls.
using System;

namespace Zenlelio.WELVIREL.PiWeb.ConfigurationFramework.Exceptions
{
	/// <summary>
	/// A configuration could not be read or written.
	/// </summary>
	public class ConfigException : Exception
	{
		#region Constructors

		public ConfigException( string message ) : base( message )
		{
		}

		public ConfigException( string message, Exception innerException ) : base( message, innerException )
		{
		}

		#endregion
	}
}
