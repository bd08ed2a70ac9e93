using System.IO;

namespace FlexCel.Render
{
	/// <summary>
	/// The sheets of one page that several calls to <see cref="FlexCelHtmlExport.PartialExportAdd"/> have exported, with the CSS they share.
	/// A page writes <see cref="SaveRelevantHeaders"/> in its head, once, and <see cref="SaveBody"/> where each sheet goes.
	/// All exports added to one state must use the same <see cref="FlexCelHtmlExport.ClassPrefix"/>, since they share its classes.
	/// </summary>
	public partial class TPartialExportState
	{
		/// <summary>
		/// Creates an empty state, whose CSS is written inside the head of the page.
		/// </summary>
		public TPartialExportState()
		{
		}

		/// <summary>
		/// Writes what the head of the page needs for all the sheets added: the style block with their CSS classes,
		/// and, with <see cref="THtmlFixes.IE6TransparentPngSupport"/>, the style that hides their images from old browsers.
		/// Write it after every sheet is added. While no sheet is added it writes nothing.
		/// </summary>
		/// <param name="writer">Writer of the head of the page.</param>
		public void SaveRelevantHeaders(TextWriter writer)
		{
			WriteHeaders(writer);
		}

		/// <summary>
		/// Writes the head of the sheets added; its body is in TPartialExportState.2.cs, which holds the sheets.
		/// </summary>
		partial void WriteHeaders(TextWriter writer);
	}
}
