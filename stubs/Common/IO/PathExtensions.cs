// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.Common library: only the members this project calls.
using System;
using System.IO;

namespace Zenlelio.WELVIREL.PiWeb.Common.IO
{
	/// <summary>
	/// Path helpers. Backslashes are taken as directory separators, so Windows-style paths also
	/// work on Linux.
	/// </summary>
	public static class PathExtensions
	{
		#region Public

		/// <summary>
		/// Returns the full path of <paramref name="path"/>, e.g. "logs\app.log" becomes
		/// "&lt;current directory&gt;/logs/app.log" on Linux.
		/// </summary>
		public static string NormalizePath( this string path )
		{
			if( path == null )
			{
				throw new ArgumentNullException( nameof(path) );
			}

			return Path.GetFullPath( path.Replace( '\\', Path.DirectorySeparatorChar ) );
		}

		#endregion
	}
}
