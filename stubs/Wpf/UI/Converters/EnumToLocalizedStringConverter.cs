// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.UI library: only the members this project calls.
using System;
using System.Globalization;
using System.Windows.Data;

namespace Zenlelio.WELVIREL.PiWeb.UI.Converters
{
	/// <summary>
	/// Shows an enum value by its name; the stand-in has no localized texts.
	/// </summary>
	public class EnumToLocalizedStringConverter : IValueConverter
	{
		#region Public

		public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
		{
			return value?.ToString();
		}

		public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
		{
			throw new NotSupportedException();
		}

		#endregion
	}
}
