// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.Common library: only the members this project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Zenlelio.WELVIREL.PiWeb.Common.CommandLine
{
	/// <summary>
	/// The arguments of a command line, split at whitespace outside double quotes (the quotes
	/// themselves are dropped). Example: <c>app.exe -admin "/file name"</c> holds "app.exe",
	/// "-admin" and "/file name".
	/// </summary>
	public class CommandLineParameters
	{
		#region Fields

		private readonly List<string> _Arguments = new List<string>();

		#endregion

		#region Constructor

		public CommandLineParameters( string commandLine )
		{
			if( commandLine == null )
			{
				throw new ArgumentNullException( nameof(commandLine) );
			}

			StringBuilder current = new StringBuilder();
			bool inQuotes = false;
			bool hasArgument = false;

			foreach( char c in commandLine )
			{
				if( c == '"' )
				{
					inQuotes = !inQuotes;
					hasArgument = true;
				}
				else if( char.IsWhiteSpace( c ) && !inQuotes )
				{
					this.EndArgument( current, ref hasArgument );
				}
				else
				{
					current.Append( c );
					hasArgument = true;
				}
			}

			this.EndArgument( current, ref hasArgument );
		}

		#endregion

		#region Public

		/// <summary>
		/// True when an argument equals <paramref name="name"/>, ignoring case and leading '-' or '/'
		/// ("-admin", "/ADMIN" and "admin" all match "admin").
		/// </summary>
		public bool Contains( string name )
		{
			if( name == null )
			{
				throw new ArgumentNullException( nameof(name) );
			}

			return _Arguments.Any( argument => string.Equals( argument.TrimStart( '-', '/' ), name, StringComparison.OrdinalIgnoreCase ) );
		}

		#endregion

		#region Implementation

		private void EndArgument( StringBuilder current, ref bool hasArgument )
		{
			if( hasArgument )
			{
				_Arguments.Add( current.ToString() );
			}

			current.Clear();
			hasArgument = false;
		}

		#endregion
	}
}
