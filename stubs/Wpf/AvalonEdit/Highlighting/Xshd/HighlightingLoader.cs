// Stand-in for the AvalonEdit package, which no registry here serves: only the members this project calls.
using System;
using System.Xml;

namespace ICSharpCode.AvalonEdit.Highlighting.Xshd
{
	/// <summary>
	/// Reads an xshd document. The stand-in keeps only the definition's name; the rules are not read.
	/// </summary>
	public static class HighlightingLoader
	{
		#region Fields

		private const string XshdNamespace = "http://icsharpcode.net/sharpdevelop/syntaxdefinition/2008";

		#endregion

		#region Public

		/// <summary>
		/// The resolver would resolve imported definitions, which the stand-in does not read.
		/// </summary>
		public static IHighlightingDefinition Load( XmlReader reader, HighlightingManager resolver )
		{
			if( reader == null )
			{
				throw new ArgumentNullException( nameof(reader) );
			}

			reader.MoveToContent();
			if( reader.NodeType != XmlNodeType.Element || reader.LocalName != "SyntaxDefinition" || reader.NamespaceURI != XshdNamespace )
			{
				throw new XmlException( $"Expected a SyntaxDefinition element in the namespace {XshdNamespace}, found '{reader.Name}'." );
			}

			return new XshdHighlightingDefinition( reader.GetAttribute( "name" ) );
		}

		#endregion

		#region Class XshdHighlightingDefinition

		private sealed class XshdHighlightingDefinition : IHighlightingDefinition
		{
			public XshdHighlightingDefinition( string name )
			{
				Name = name;
			}

			public string Name { get; }

			public override string ToString() => Name;
		}

		#endregion
	}
}
