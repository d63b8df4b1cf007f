// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.UI library: only the members this project calls.
using System;

namespace Zenlelio.WELVIREL.PiWeb.UI.Controls
{
	/// <summary>
	/// A range chosen on the timeline, in axis units (ticks).
	/// </summary>
	public class RangeSelectedEventArgs : EventArgs
	{
		#region Constructors

		public RangeSelectedEventArgs( double start, double end )
		{
			Start = start;
			End = end;
		}

		#endregion

		#region Properties

		public double Start { get; }

		public double End { get; }

		#endregion
	}
}
