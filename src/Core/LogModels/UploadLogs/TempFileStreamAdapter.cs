using System;
using System.IO;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels.UploadLogs {
    /// <summary>
    /// A wrapper for the download. Creates an temp file and provides the filestream to it.
    /// The temp file is deleted, when the wrapper is disposed.
    /// </summary>
    public class TempFileStreamAdapter : IDisposable {
        /// <summary>
        /// Constructor.
        /// Copies the source to a temp file and opens this with a stream.
        /// </summary>
        public TempFileStreamAdapter( Stream sourceStream ) {
            if ( sourceStream == null ) throw new ArgumentNullException( "sourceStream" );

            try {
                // A fresh GUID name keeps concurrent adapters from sharing a file.
                TempFilePath = Path.Combine( Path.GetTempPath(), Guid.NewGuid().ToString() );

                // Copy the content to a temporary file or the decompression file can not be found and extracted
                using ( FileStream tempStream = new FileStream( TempFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.Read ) ) {
                    sourceStream.CopyTo( tempStream );
                }

                Stream = new FileStream( TempFilePath, FileMode.Open, FileAccess.Read, FileShare.Read );
            }

            catch( Exception ) {
                // Cleans up a partly created temp file before rethrowing. Stream is still null at
                // this point if the reopen failed.
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// The file path to the temp file. (read only)
        /// </summary>
        public string TempFilePath { get; private set; }

        /// <summary>
        /// The stream to the downloaded package. (read only)
        /// </summary>
        public Stream Stream { get; }

        public void Dispose() {
            Stream?.Dispose();

            if (!string.IsNullOrWhiteSpace(TempFilePath) && File.Exists(TempFilePath))
                File.Delete(TempFilePath);

            // Clearing the path makes a second Dispose skip the delete.
            TempFilePath = string.Empty; // avoid multiple disposal calls
        }
    }
}
