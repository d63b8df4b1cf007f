// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.UI library: only the members this project calls.
using System;

namespace Zenlelio.WELVIREL.PiWeb.UI.Messaging
{
	/// <summary>
	/// One entry of a file dialog's type list, e.g. "Log files (*.log;*.zip)|*.log;*.zip".
	/// </summary>
	public class FileExtensionFilter
	{
		#region Constructors

		private FileExtensionFilter( string description, params string[] extensions )
		{
			Description = description;
			Extensions = extensions;
		}

		#endregion

		#region Enum CommonFilter

		public enum CommonFilter
		{
			LogFiles,
			FlatFiles,
			InfoFiles,
			TextFiles,
			AllFiles
		}

		#endregion

		#region Properties

		private string Description { get; }

		private string[] Extensions { get; }

		#endregion

		#region Public

		public static FileExtensionFilter Create( CommonFilter filter )
		{
			switch( filter )
			{
				case CommonFilter.LogFiles:
					return new FileExtensionFilter( "Log files", "*.log", "*.log.*", "*.logx", "*.zip" );
				case CommonFilter.FlatFiles:
					return new FileExtensionFilter( "Flat files", "*.csv" );
				case CommonFilter.InfoFiles:
					return new FileExtensionFilter( "Info files", "*.info" );
				case CommonFilter.TextFiles:
					return new FileExtensionFilter( "Text files", "*.txt" );
				case CommonFilter.AllFiles:
					return new FileExtensionFilter( "All files", "*.*" );
				default:
					throw new ArgumentOutOfRangeException( nameof(filter), filter, null );
			}
		}

		public string ToDialogFilter()
		{
			string patterns = string.Join( ";", Extensions );
			return $"{Description} ({patterns})|{patterns}";
		}

		#endregion
	}
}
