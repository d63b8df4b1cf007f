/*
 * Reports the schema version of a stored log viewer configuration to the configuration framework.
 * When UpgradeHelper finds no version, ReadVersion returns MinVersion, and Upgrade leaves the
 * token unchanged.
 */
using System;
using Zenlelio.WELVIREL.PiWeb.ConfigurationFramework.UpgradeHandler;
using Newtonsoft.Json.Linq;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Infrastructure.Configuration {
	/// <inheritdoc />
	public class LogViewerConfigUpgradeHandler : IUpgradeHandler {
		/// <summary>
		///     Min version for conversion
		/// </summary>
		private static readonly Version MinVersion = new Version( 1, 0, 0, 0 );

		/// <summary>
		///     Expected version after conversion
		/// </summary>
		private static readonly Version ExpectedVersion = new Version( 1, 0, 0, 0 );

		Version IUpgradeHandler.ExpectedVersion => ExpectedVersion;

		/// <inheritdoc />
		public Version ReadVersion( JToken jToken ) {
			if ( jToken == null ) {
				throw new ArgumentNullException( "jToken" );
			}

			return UpgradeHelper.ReadVersion( jToken ) ?? MinVersion;
		}

		/// <inheritdoc />
		public void Upgrade( JToken jToken ) {
		}
	}
}
