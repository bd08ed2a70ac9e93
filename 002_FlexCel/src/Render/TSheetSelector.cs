using System;
using System.Collections.Generic;
using System.IO;

namespace FlexCel.Render
{
	/// <summary>
	/// Base of a sheet selector: what a page that shows several sheets of a workbook adds so that the reader can go from one sheet to another.
	/// The export asks it for its CSS classes while it writes the style block of the page (<see cref="WriteCssClasses"/>), and for the
	/// page of each sheet when a cell links to another sheet (<see cref="Links"/>).
	/// </summary>
	public abstract class TSheetSelector
	{
		private CastEnumerable FEngine;
		private TextWriter FCssWriter;
		private IDictionary<string, string> FLinks;

		/// <summary>
		/// Address of the page of each sheet, by sheet name, when each sheet is exported to a page of its own; null when they share one page.
		/// </summary>
		public IDictionary<string, string> Links { get { return FLinks; } set { FLinks = value; } }

		/// <summary>
		/// Returns the address of the page of a sheet, from <see cref="Links"/>, or an empty string when the sheet has none (its anchors are then in the same page).
		/// </summary>
		/// <param name="sheetName">Name of the sheet.</param>
		public string GetHtmlSheetNameFromExcel(string sheetName)
		{
			string link;
			if (FLinks != null && sheetName != null && FLinks.TryGetValue(sheetName, out link) && link != null) return link;
			return string.Empty;
		}

		/// <summary>
		/// Writes the CSS classes of the selector, with <see cref="WriteCssLine"/>. The export calls it inside the style block of the page.
		/// </summary>
		public abstract void WriteCssClasses();

		/// <summary>
		/// Writes one line of CSS in the style block that the export is writing. Only valid inside <see cref="WriteCssClasses"/>.
		/// </summary>
		/// <param name="line">Text of the line.</param>
		protected void WriteCssLine(string line)
		{
			if (FCssWriter == null) throw new InvalidOperationException("CSS can only be written while the export writes the style block of the page.");
			FEngine.IsUsingLine(FCssWriter, line);
		}

		/// <summary>
		/// Starts the CSS of the selector: the export gives the writer of its style block.
		/// </summary>
		internal void OnLayerRemoved(CastEnumerable engine, TextWriter cssWriter)
		{
			FEngine = engine;
			FCssWriter = cssWriter;
		}

		/// <summary>
		/// Ends the CSS of the selector.
		/// </summary>
		internal void OnReceiving()
		{
			FEngine = null;
			FCssWriter = null;
		}
	}
}
