/*
 * Wraps an upload log entry for display, exposing its fields in display form and recolouring its
 * RTF detail text with the UI palette. Summary and details use the culture-specific text only when
 * the entry's origin culture equals the current culture, otherwise the invariant text. The details
 * are built on first access and cached afterwards.
 */
using Zenlelio.WELVIREL.PiWeb.Common.Logging.Import;
using Zenlelio.WELVIREL.PiWeb.UI.Colors;
using Zenlelio.WELVIREL.PiWeb.UI.Mvvm;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Media;
using Environment = System.Environment;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.UI.ViewModels
{
	internal class UploadLogEntryViewModel : ViewModelBase<UploadLogEntry>
	{
		/// <summary>
		/// These exact RTF colour-table entries are searched for in the detail text; any other
		/// spelling of a colour is left as it is.
		/// </summary>
		private const string RtfSuccessColorFromLogFile = @"\red26\green134\blue58";
		private const string RtfWarningColorFromLogFile = @"\red255\green127\blue39";
		private const string RtfErrorColorFromLogFile = @"\red255\green0\blue0";

		private readonly Lazy<string> _Details;

		public UploadLogEntryViewModel(UploadLogEntry model) : base(model)
		{
			_Details = new Lazy<string>(GetDetails);
		}

		public UploadFileEntryState State => Model.UploadState;

		public string ClientName => Model.ImportClientName;

		/// <summary>
		/// Sources in the summary are separated by "; ", so each file name ends up on its own line.
		/// </summary>
		public string ImportFileNames => Model.SourcesSummery.Replace("; ", Environment.NewLine);

		public string TargetPath => Model.LogDomain.IsRoot ? "/" : Model.LogDomain.ToString();

		public DateTime UploadTime => Model.UploadTime;

		public List<ImportDataBackup> ImportFiles => Model.ImportData;

		public string Summary => Equals(Model.OriginCulture, CultureInfo.CurrentCulture) ? Model.SummaryText : Model.SummaryTextInvariant;

		public string Details => _Details.Value;

		private string GetDetails()
		{
			var detailsOriginal = Equals(Model.OriginCulture, CultureInfo.CurrentCulture) ? Model.DetailLogText : Model.DetailLogTextInvariant;

			var details = detailsOriginal.Replace(RtfSuccessColorFromLogFile, ToRtfColor(CommonColors.IconsGreenColor));
			details = details.Replace(RtfWarningColorFromLogFile, ToRtfColor(CommonColors.OrangeColor));
			details = details.Replace(RtfErrorColorFromLogFile, ToRtfColor(CommonColors.IconsRedHotColor));

			return details;
		}

		private static string ToRtfColor(Color color)
		{
			// Builds an RTF colour-table entry from the byte channels, e.g. R 255, G 0, B 0 gives
			// \red255\green0\blue0; alpha is dropped.
			return $@"\red{color.R}\green{color.G}\blue{color.B}";
		}
	}
}
