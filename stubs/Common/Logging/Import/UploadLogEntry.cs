// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.Common library: only the members this project calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;

namespace Zenlelio.WELVIREL.PiWeb.Common.Logging.Import
{
	/// <summary>
	/// One upload record. Round-trips through Newtonsoft JSON; OriginCulture is stored as its
	/// culture name (JSON property "OriginCulture", e.g. "de-DE", "" for the invariant culture).
	/// </summary>
	public class UploadLogEntry
	{
		#region Properties

		public DateTime UploadTime { get; set; }

		public UploadFileEntryState UploadState { get; set; }

		public string ImportClientName { get; set; }

		/// <summary>
		/// The uploaded files' names, separated by "; ".
		/// </summary>
		public string SourcesSummery { get; set; }

		/// <summary>
		/// Defaults to <see cref="Logging.Import.LogDomain.Root"/>.
		/// </summary>
		[JsonProperty( ObjectCreationHandling = ObjectCreationHandling.Replace )]
		public LogDomain LogDomain { get; set; } = LogDomain.Root;

		public List<ImportDataBackup> ImportData { get; set; } = new List<ImportDataBackup>();

		/// <summary>
		/// The culture the summary and detail texts were written in; null when unknown.
		/// </summary>
		[JsonIgnore]
		public CultureInfo OriginCulture { get; set; }

		public string SummaryText { get; set; }

		public string SummaryTextInvariant { get; set; }

		public string DetailLogText { get; set; }

		public string DetailLogTextInvariant { get; set; }

		[JsonProperty( "OriginCulture" )]
		private string OriginCultureName
		{
			get => this.OriginCulture?.Name;
			set => this.OriginCulture = ToCulture( value );
		}

		#endregion

		#region Implementation

		private static CultureInfo ToCulture( string name )
		{
			if( name == null )
			{
				return null;
			}

			try
			{
				return CultureInfo.GetCultureInfo( name );
			}
			catch( CultureNotFoundException )
			{
				return null;
			}
		}

		#endregion
	}
}
