/*
 * Holds shared app log sources for the auto importer client, the auto importer service and CMM.
 * Each is built once by LogSourceFactory when the class is first used, and every caller then gets
 * that same instance.
 */
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogSources;
using Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Infrastructure.LogSources.Factories;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Infrastructure.LogSources
{
	public static class WellKnownLogSources
	{
		public static readonly ILogSource AutoImporterClientLog =
			LogSourceFactory.CreateAppLogSource(WellKnownLogSourceType.AutoImporterClient);

		public static readonly ILogSource AutoImporterServiceLog =
			LogSourceFactory.CreateAppLogSource(WellKnownLogSourceType.AutoImporterService);

		public static readonly ILogSource CmmLog =
			LogSourceFactory.CreateAppLogSource(WellKnownLogSourceType.Cmm);
	}
}
