// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.ConfigurationFramework library: only the members this project calls.
using System;
using Newtonsoft.Json.Linq;

namespace Zenlelio.WELVIREL.PiWeb.ConfigurationFramework.UpgradeHandler
{
	/// <summary>
	/// Tells the version of a stored document and brings older documents up to date.
	/// </summary>
	public interface IUpgradeHandler
	{
		/// <summary>
		/// The version of the current document format; saved documents are stamped with it.
		/// </summary>
		Version ExpectedVersion { get; }

		Version ReadVersion( JToken jToken );

		/// <summary>
		/// Changes a document older than <see cref="ExpectedVersion"/> in place.
		/// </summary>
		void Upgrade( JToken jToken );
	}
}
