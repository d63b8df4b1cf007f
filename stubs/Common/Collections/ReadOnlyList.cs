// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.Common library: only the members this project calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Zenlelio.WELVIREL.PiWeb.Common.Collections
{
	/// <summary>
	/// An immutable list; this project makes only empty ones.
	/// </summary>
	public class ReadOnlyList<T> : IReadOnlyList<T>
	{
		#region Fields

		private readonly T[] _Items = Array.Empty<T>();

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
