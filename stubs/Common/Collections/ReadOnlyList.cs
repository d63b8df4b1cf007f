// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.Common library: only the members this project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Zenlelio.WELVIREL.PiWeb.Common.Collections
{
	/// <summary>
	/// An immutable list: a copy of the items given to the constructor.
	/// </summary>
	public class ReadOnlyList<T> : IReadOnlyList<T>
	{
		#region Fields

		private readonly T[] _Items;

		#endregion

		#region Constructors

		/// <summary>
		/// An empty list.
		/// </summary>
		public ReadOnlyList()
		{
			_Items = Array.Empty<T>();
		}

		public ReadOnlyList( IEnumerable<T> items )
		{
			if( items == null )
			{
				throw new ArgumentNullException( nameof(items) );
			}

			_Items = items.ToArray();
		}

		#endregion

		#region IReadOnlyList<T>

		public int Count => _Items.Length;

		public T this[ int index ] => _Items[ index ];

		public IEnumerator<T> GetEnumerator()
		{
			return ( (IEnumerable<T>)_Items ).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		#endregion
	}
}
