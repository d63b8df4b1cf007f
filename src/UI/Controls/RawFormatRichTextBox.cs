/*
 * A RichTextBox whose content comes from an RTF string set through RawFormat, and every change of
 * that property reloads the whole document. The string is first passed through
 * UnicodeTools.ReplaceUnicodeWithCodePointEscapes. The result is then encoded as UTF-8 bytes and
 * loaded as RTF into a range covering the document.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Zenlelio.WELVIREL.PiWeb.Common.Strings;

namespace Zenlelio.WELVIREL.PiWeb.Logging.LogViewer.Common.UI.Controls
{
	internal class RawFormatRichTextBox : RichTextBox
	{
		/// <summary>
		/// Loaded in place of a null RawFormat, so clearing the property still replaces the old
		/// content.
		/// </summary>
		private const string EmptyRtfContent = "{}";

		public static readonly DependencyProperty RawFormatProperty =
			DependencyProperty.Register("RawFormat", typeof(string), typeof(RawFormatRichTextBox), new FrameworkPropertyMetadata(OnRawFormatChanged));

		public string RawFormat
		{
			get => (string)this.GetValue(RawFormatProperty);
			set => this.SetValue(RawFormatProperty, value);
		}

		private static void OnRawFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (!(d is RawFormatRichTextBox thisControl))
				throw new InvalidOperationException($"Unexpected type: {d.GetType()}. Expected: {typeof(RawFormatRichTextBox)}.");

			thisControl.UpdateDocument();
		}

		private void UpdateDocument()
		{
			var escapedUnicode = RawFormat == null
				? EmptyRtfContent
				: UnicodeTools.ReplaceUnicodeWithCodePointEscapes(RawFormat);

			// The range spans the whole document, so the load replaces all existing content.
			var textRange = new TextRange(Document.ContentStart, Document.ContentEnd);
			using (var bytesStream = new MemoryStream(Encoding.UTF8.GetBytes(escapedUnicode)))
			{
				textRange.Load(bytesStream, DataFormats.Rtf);
				bytesStream.Close();
			}
		}
	}
}
