// Stand-in for the Xceed WPF toolkit: only the members this project calls.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit.Core.Utilities
{
	/// <summary>
	/// Searches the visual tree.
	/// </summary>
	public static class VisualTreeHelperEx
	{
		#region Public

		/// <summary>
		/// The nearest descendant of type T, breadth first, applying templates on the way so that
		/// template parts are found before the first layout pass; null when there is none.
		/// </summary>
		public static T FindDescendantByType<T>( Visual element ) where T : Visual
		{
			if( element == null )
			{
				return null;
			}

			var pending = new Queue<Visual>();
			pending.Enqueue( element );
			while( pending.Count > 0 )
			{
				Visual current = pending.Dequeue();
				( current as FrameworkElement )?.ApplyTemplate();

				int count = VisualTreeHelper.GetChildrenCount( current );
				for( int i = 0; i < count; i++ )
				{
					if( VisualTreeHelper.GetChild( current, i ) is Visual child )
					{
						if( child is T match )
						{
							return match;
						}

						pending.Enqueue( child );
					}
				}
			}

			return null;
		}

		#endregion
	}
}
