// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.Common library: only the members this project calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenlelio.WELVIREL.PiWeb.Common.Collections
{
	/// <summary>
	/// Sequence helpers.
	/// </summary>
	public static class EnumerableExtensions
	{
		#region Public

		/// <summary>
		/// The <paramref name="count"/> items starting at <paramref name="index"/>, like
		/// List.GetRange; a range running past the end is cut short. Evaluated lazily.
		/// </summary>
		public static IEnumerable<T> GetRange<T>( this IEnumerable<T> source, int index, int count )
		{
			if( source == null )
			{
				throw new ArgumentNullException( nameof(source) );
			}

			if( index < 0 )
			{
				throw new ArgumentOutOfRangeException( nameof(index) );
			}

			if( count < 0 )
			{
				throw new ArgumentOutOfRangeException( nameof(count) );
			}

			return source.Skip( index ).Take( count );
		}

		#endregion
	}
}
