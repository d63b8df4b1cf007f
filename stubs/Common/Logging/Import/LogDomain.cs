// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.Common library: only the members this project calls.
using Newtonsoft.Json;

namespace Zenlelio.WELVIREL.PiWeb.Common.Logging.Import
{
	/// <summary>
	/// The target path of an upload, e.g. "/Plant/Line1". JSON: {"Path":"/Plant/Line1"}.
	/// </summary>
	public class LogDomain
	{
		#region Constructor

		[JsonConstructor]
		public LogDomain( string path )
		{
			this.Path = path ?? string.Empty;
		}

		#endregion

		#region Properties

		/// <summary>
		/// The root domain "/".
		/// </summary>
		public static LogDomain Root { get; } = new LogDomain( "/" );

		public string Path { get; }

		/// <summary>
		/// True for an empty path or one made of slashes only.
		/// </summary>
		[JsonIgnore]
		public bool IsRoot => this.Path.Trim( '/' ).Length == 0;

		#endregion

		#region Public

		public override string ToString()
		{
			return this.Path;
		}

		#endregion
	}
}
