// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.Common library: only the members this project calls.
using System;
using System.IO;
using System.Threading;

namespace Zenlelio.WELVIREL.PiWeb.Common.IO.Streams
{
	/// <summary>
	/// Opens an existing file for reading. While the file is locked by someone else the open is
	/// retried (5 tries, 100 ms apart) and the last failure is rethrown. A missing file or directory
	/// fails at once.
	/// </summary>
	public class RetryingFileStreamFactory : IFileStreamFactory
	{
		#region Fields

		private const int MaxTries = 5;
		private static readonly TimeSpan RetryDelay = TimeSpan.FromMilliseconds( 100 );

		#endregion

		#region Properties

		/// <summary>
		/// The sharing granted to others while the stream is open. Default: <see cref="System.IO.FileShare.Read"/>.
		/// </summary>
		public FileShare FileShare { get; set; } = FileShare.Read;

		#endregion

		#region Public

		public Stream CreateStream( string path )
		{
			if( path == null )
			{
				throw new ArgumentNullException( nameof(path) );
			}

			for( int attempt = 1;; attempt++ )
			{
				try
				{
					return new FileStream( path, FileMode.Open, FileAccess.Read, this.FileShare );
				}
				catch( IOException exception ) when( attempt < MaxTries && IsLocked( exception ) )
				{
					Thread.Sleep( RetryDelay );
				}
			}
		}

		#endregion

		#region Implementation

		private static bool IsLocked( IOException exception )
		{
			return !( exception is FileNotFoundException ) &&
			       !( exception is DirectoryNotFoundException ) &&
			       !( exception is PathTooLongException );
		}

		#endregion
	}
}
