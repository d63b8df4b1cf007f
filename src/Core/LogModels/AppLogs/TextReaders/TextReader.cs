using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogModels.AppLogs.TextReaders
{
	/// <summary>
	/// Reads a growing text log piece by piece. Each call gets a fresh stream of the same source and
	/// yields the complete lines written since the last call; a line still being written is left
	/// for the next call. A source that became shorter than what was read is read again from the
	/// start.
	/// </summary>
	public class TextReader : ITextReader
	{
		#region Fields

		private readonly Encoding _Encoding;

		private long _Position;

		#endregion

		#region Public

		public TextReader( Encoding encoding )
		{
			_Encoding = encoding ?? throw new ArgumentNullException( nameof(encoding) );
		}

		public IEnumerable<string> ReadNewLines( Stream stream, long streamLength )
		{
			if( stream == null )
			{
				throw new ArgumentNullException( nameof(stream) );
			}

			if( streamLength < _Position )
			{
				_Position = 0;
			}

			byte[] bytes = new byte[streamLength - _Position];
			stream.Seek( _Position, SeekOrigin.Begin );
			int count = 0;
			int read;
			while( count < bytes.Length && ( read = stream.Read( bytes, count, bytes.Length - count ) ) > 0 )
			{
				count += read;
			}

			int end = count == 0 ? 0 : Array.LastIndexOf( bytes, (byte)'\n', count - 1 ) + 1;
			int start = _Position == 0 ? GetPreambleLength( bytes, end ) : 0;
			_Position += end;

			string text = _Encoding.GetString( bytes, start, end - start );
			List<string> lines = new List<string>( text.Split( '\n' ) );
			// The text ends with the last line break, so the last piece is always empty.
			lines.RemoveAt( lines.Count - 1 );
			for( int i = 0; i < lines.Count; i++ )
			{
				lines[i] = lines[i].TrimEnd( '\r' );
			}

			return lines;
		}

		#endregion

		#region Implementation

		private int GetPreambleLength( byte[] bytes, int count )
		{
			byte[] preamble = _Encoding.GetPreamble();
			if( preamble.Length == 0 || count < preamble.Length )
			{
				return 0;
			}

			for( int i = 0; i < preamble.Length; i++ )
			{
				if( bytes[i] != preamble[i] )
				{
					return 0;
				}
			}

			return preamble.Length;
		}

		#endregion
	}
}
