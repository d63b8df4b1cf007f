// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.UI library: only the members this project calls.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Zenlelio.WELVIREL.PiWeb.UI.Converters
{
	/// <summary>
	/// Formats a DateTime with the format string given as parameter (e.g. "G") and parses it back.
	/// </summary>
	public class DateTimeToStringConverter : IValueConverter
	{
		#region Public

		public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
		{
			if( !( value is DateTime dateTime ) )
			{
				return null;
			}

			return dateTime.ToString( parameter as string, culture ?? CultureInfo.CurrentCulture );
		}

		/// <summary>
		/// A text that does not parse leaves the source unchanged.
		/// </summary>
		public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
		{
			string text = value as string;
			string format = parameter as string;
			culture = culture ?? CultureInfo.CurrentCulture;
			DateTime result;

			bool parsed = string.IsNullOrEmpty( format )
				? DateTime.TryParse( text, culture, DateTimeStyles.None, out result )
				: DateTime.TryParseExact( text, format, culture, DateTimeStyles.None, out result );

			return parsed ? result : DependencyProperty.UnsetValue;
		}

		#endregion
	}
}
