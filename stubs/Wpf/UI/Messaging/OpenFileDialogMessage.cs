// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.UI library: only the members this project calls.
using System;
using System.Collections.Generic;

namespace Zenlelio.WELVIREL.PiWeb.UI.Messaging
{
	/// <summary>
	/// Asks the view to show an open-file (or folder) dialog; the view answers through Callback with the
	/// dialog result and the chosen paths.
	/// </summary>
	public class OpenFileDialogMessage
	{
		#region Constructors

		public OpenFileDialogMessage( Action<bool?, string[]> callback )
		{
			Callback = callback ?? throw new ArgumentNullException( nameof(callback) );
		}

		#endregion

		#region Properties

		public Action<bool?, string[]> Callback { get; }

		public bool MultiSelect { get; set; }

		public bool FoldersOnly { get; set; }

		public List<FileExtensionFilter> Filters { get; set; } = new List<FileExtensionFilter>();

		public string InitialPath { get; set; }

		public string DefaultFileName { get; set; }

		#endregion
	}
}
