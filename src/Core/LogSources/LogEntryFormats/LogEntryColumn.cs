using System;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.Core.LogSources.LogEntryFormats {
	/// <summary>
	/// A description and the position of a column of the logger's output.
	/// </summary>
	public class LogEntryColumn {
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">
		/// Thrown, when indices are smaller than 0.
		/// </exception>  
		/// <exception cref="ArgumentException">
		/// Thrown, when endIndex is smaller than startIndex.
		/// </exception>    
		public LogEntryColumn( LogEntryColumnType columnType, int startIndex, int endIndex ) {
			// The indices are zero-based character positions within a line, and EndIndex is at
			// least StartIndex. The message column uses int.MaxValue as its end to mean "to the
			// end of the line".
			ColumnType = columnType;

			if ( startIndex < 0 )
				throw new ArgumentOutOfRangeException( "startIndex",
					                                 "Argument cannot be smaller than 0." );

			if ( endIndex < 0 )
				throw new ArgumentOutOfRangeException( "endIndex",
					                                 "Argument cannot be smaller than 0." );

			// An equal start and end is allowed, which gives a one-character column.
			if ( endIndex < startIndex )
				throw new ArgumentException( "Argument endIndex cannot be smaller than startIndex." +
					                           Environment.NewLine +
					                           string.Format( "{0} = '{1}', {2} = '{3}'",
						                                        "endIndex",
						                                        endIndex,
						                                        "startIndex",
						                                        startIndex ),
					                           "endIndex" );

			StartIndex = startIndex;
			EndIndex = endIndex;
		}

		/// <summary>
		/// The column name as stated in the logger's output.
		/// </summary>
		public LogEntryColumnType ColumnType {
			get;
		}

		/// <summary>
		/// The starting index in the logger's output (linear).
		/// </summary>
		public int StartIndex {
			get;
		}

		/// <summary>
		/// The ending index in the logger's output (linear).
		/// </summary>
		public int EndIndex {
			get;
		}
	}
}
