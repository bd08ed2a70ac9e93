using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace FlexCel.Render
{
	/// <summary>
	/// Sheet selector: the tabs, one a sheet, that a page showing several sheets of a workbook
	/// (<see cref="FlexCelHtmlExport.ExportAllVisibleSheets(TextWriter, string, string, TSheetSelector, THtmlExtraInfo)"/>) writes
	/// beside each sheet, at <see cref="Position"/>, so that the reader can go from one sheet to another. The tab of the sheet
	/// beside which it stands is marked, the others link to their sheets.
	/// The export asks it for its CSS classes while it writes the style block of the page (<see cref="WriteCssClasses"/>), and for the
	/// page of each sheet when a cell links to another sheet (<see cref="Links"/>). Override <see cref="WriteCssClasses"/> to change its look.
	/// </summary>
	public class TSheetSelector
	{
		private XrdsNode FCss;
		private IDictionary<string, string> FLinks;
		private TSheetSelectorPosition FPosition;

		/// <summary>
		/// Creates a selector written above each sheet.
		/// </summary>
		public TSheetSelector()
			: this(TSheetSelectorPosition.Top)
		{
		}

		/// <summary>
		/// Creates a selector written at <paramref name="aPosition"/> of each sheet.
		/// </summary>
		/// <param name="aPosition">Sides of each sheet where the selector is written.</param>
		public TSheetSelector(TSheetSelectorPosition aPosition)
		{
			FPosition = aPosition;
		}

		/// <summary>
		/// Sides of each sheet where the selector is written: at the left and right its tabs stand one under another,
		/// at the top and bottom side by side. With <see cref="TSheetSelectorPosition.None"/> the sheets follow one another with no selector.
		/// </summary>
		public TSheetSelectorPosition Position { get { return FPosition; } set { FPosition = value; } }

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
		/// The classes are named after the <see cref="FlexCelHtmlExport.ClassPrefix"/> of the export (<see cref="ClassPrefix"/>): "sheetsel" for the
		/// table of the tabs, "sheetsel_current" for the tab of the sheet shown, "sheetsel_side" for the cell that holds a selector at the left or right.
		/// </summary>
		public virtual void WriteCssClasses()
		{
			string p = ClassPrefix;
			WriteCssLine(" table." + p + "sheetsel {border-collapse:collapse;margin:4pt 0}");
			WriteCssLine(" table." + p + "sheetsel td {border:1px solid #A0A0A0;padding:2pt 8pt;background-color:#E7E7E7;font-family:Arial,sans-serif;font-size:10pt;white-space:nowrap}");
			WriteCssLine(" table." + p + "sheetsel td." + p + "sheetsel_current {background-color:#FFFFFF;font-weight:bold}");
			WriteCssLine(" table." + p + "sheetsel a {color:black;text-decoration:none}");
			WriteCssLine(" td." + p + "sheetsel_side {vertical-align:top;padding:0 4pt}");
		}

		/// <summary>
		/// Prefix of the CSS classes of the export that writes the page. Only valid inside <see cref="WriteCssClasses"/>.
		/// </summary>
		protected string ClassPrefix { get { return Writer.PlWithMeta.ClassPrefix; } }

		/// <summary>
		/// Writes one line of CSS in the style block that the export is writing. Only valid inside <see cref="WriteCssClasses"/>.
		/// </summary>
		/// <param name="line">Text of the line.</param>
		protected void WriteCssLine(string line)
		{
			Writer.PlWithMeta.IsUsingLine(Writer.Startsym, line);
		}

		private XrdsNode Writer
		{
			get
			{
				if (FCss == null) throw new InvalidOperationException("CSS can only be written while the export writes the style block of the page.");
				return FCss;
			}
		}

		/// <summary>
		/// Starts the CSS of the selector: the export gives the writer of its style block.
		/// </summary>
		internal void OnLayerRemoved(THtmlEngine engine, TextWriter cssWriter)
		{
			FCss = new XrdsNode(engine, cssWriter);
		}

		/// <summary>
		/// Ends the CSS of the selector.
		/// </summary>
		internal void OnReceiving()
		{
			FCss = null;
		}

		/// <summary>
		/// Id of the anchor that the page writes before the sheet, and the tabs link to.
		/// </summary>
		internal static string SheetAnchor(string classPrefix, string sheetName)
		{
			return classPrefix + "sheet_" + THtmlEngine.TestValues(sheetName);
		}

		/// <summary>
		/// Writes the tabs of <paramref name="sheetNames"/>, side by side or (<paramref name="vertical"/>) one under another;
		/// the tab of <paramref name="current"/> (an index in sheetNames) is marked and has no link.
		/// </summary>
		internal void WriteSelector(XrdsNode html, string[] sheetNames, int current, bool vertical)
		{
			string p = html.PlWithMeta.ClassPrefix;
			THtmlEngine engine = html.PlWithMeta;
			bool classes = engine.Version != FlexCel.Core.THtmlVersion.Html_32;
			engine.IsUsingLine(html.Startsym, classes ? "<table class='" + p + "sheetsel'>" : "<table border='1' cellpadding='4' cellspacing='0'>");
			if (!vertical) engine.IsUsingLine(html.Startsym, "<tr>");
			for (int i = 0; i < sheetNames.Length; i++)
			{
				string name = WebUtility.HtmlEncode(sheetNames[i]);
				string td = i == current ? (classes ? "<td class='" + p + "sheetsel_current'>" : "<td><b>") + name + (classes ? "</td>" : "</b></td>")
					: "<td><a href=\"" + WebUtility.HtmlEncode(GetHtmlSheetNameFromExcel(sheetNames[i]) + "#" + SheetAnchor(p, sheetNames[i])) + "\">" + name + "</a></td>";
				engine.IsUsingLine(html.Startsym, vertical ? "<tr>" + td + "</tr>" : td);
			}
			if (!vertical) engine.IsUsingLine(html.Startsym, "</tr>");
			engine.IsUsingLine(html.Startsym, "</table>");
		}
	}
}
