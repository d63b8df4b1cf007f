// Stand-in for the AvalonEdit package, which no registry here serves: only the members this project calls.
using System;
using System.Collections.Generic;

namespace ICSharpCode.AvalonEdit.Highlighting
{
	/// <summary>
	/// The registered highlighting definitions, by name (ignoring case).
	/// </summary>
	public class HighlightingManager
	{
		#region Fields

		private readonly Dictionary<string, IHighlightingDefinition> _Definitions = new Dictionary<string, IHighlightingDefinition>( StringComparer.OrdinalIgnoreCase );

		#endregion

		#region Properties

		public static HighlightingManager Instance { get; } = new HighlightingManager();

		#endregion

		#region Public

		/// <summary>
		/// The stand-in looks definitions up by name only, so the extensions are not kept.
		/// </summary>
		public void RegisterHighlighting( string name, string[] extensions, IHighlightingDefinition definition )
		{
			if( name == null )
			{
				throw new ArgumentNullException( nameof(name) );
			}
			if( definition == null )
			{
				throw new ArgumentNullException( nameof(definition) );
			}

			lock( _Definitions )
			{
				_Definitions[name] = definition;
			}
		}

		/// <summary>
		/// Null when no definition has that name.
		/// </summary>
		public IHighlightingDefinition GetDefinition( string name )
		{
			if( name == null )
			{
				throw new ArgumentNullException( nameof(name) );
			}

			lock( _Definitions )
			{
				return _Definitions.TryGetValue( name, out IHighlightingDefinition definition ) ? definition : null;
			}
		}

		#endregion
	}
}
