// Stand-in for the AvalonEdit package, which no registry here serves: only the members this project calls.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Highlighting;

namespace ICSharpCode.AvalonEdit
{
	/// <summary>
	/// A read-only text box in a monospace font. It keeps SyntaxHighlighting and Options but shows the
	/// text plain.
	/// </summary>
	public class TextEditor : TextBox
	{
		#region Fields

		public static readonly DependencyProperty SyntaxHighlightingProperty = DependencyProperty.Register(
			nameof(SyntaxHighlighting), typeof(IHighlightingDefinition), typeof(TextEditor) );

		public static readonly DependencyProperty OptionsProperty = DependencyProperty.Register(
			nameof(Options), typeof(TextEditorOptions), typeof(TextEditor) );

		#endregion

		#region Constructors

		/// <summary>
		/// The scroll bars default through metadata, not local values, so that styles can still set them.
		/// </summary>
		static TextEditor()
		{
			ScrollViewer.HorizontalScrollBarVisibilityProperty.OverrideMetadata( typeof(TextEditor), new FrameworkPropertyMetadata( ScrollBarVisibility.Auto ) );
			ScrollViewer.VerticalScrollBarVisibilityProperty.OverrideMetadata( typeof(TextEditor), new FrameworkPropertyMetadata( ScrollBarVisibility.Auto ) );
		}

		public TextEditor()
		{
			IsReadOnly = true;
			AcceptsReturn = true;
			FontFamily = new FontFamily( "Consolas, Courier New, Global Monospace" );
		}

		#endregion

		#region Properties

		public IHighlightingDefinition SyntaxHighlighting
		{
			get => (IHighlightingDefinition)GetValue( SyntaxHighlightingProperty );
			set => SetValue( SyntaxHighlightingProperty, value );
		}

		public TextEditorOptions Options
		{
			get => (TextEditorOptions)GetValue( OptionsProperty );
			set => SetValue( OptionsProperty, value );
		}

		#endregion
	}
}
