using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Render
{
	#region DataElement
	/// <summary>
	/// Stores information about every link in a workbook.
	/// </summary>
	internal sealed class DataElement : Dictionary<long, int> 
	{

		#region Fields

		readonly HashSet<TCellAddress> SharedKey = new HashSet<TCellAddress>();
		readonly HashSet<string> CurrentResult = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		#endregion

		#region Methods

		/// <summary>
		/// Fills this map with links whose top-left cell lies inside publishRange on the active
		/// sheet, and collects link targets from every sheet.
		/// </summary>
		internal void TestAlpha(ExcelFile xls, TXlsCellRange publishRange)
		{
			string currentSheetName = xls.SheetName;
			int hyperLinkCount = xls.HyperLinkCount;
			//only look for cell/name links on current sheet.
			for (int i = hyperLinkCount; i > 0; i--)
			{
				TXlsCellRange r = xls.GetHyperLinkCellRange(i);
				//The explicit call to the top left corner is because we want to remove only the links from the current sheet.
				if (r.Top >= publishRange.Top && r.Top <= publishRange.Bottom && r.Left >= publishRange.Left && r.Left <= publishRange.Right)
				{
					// The key packs row and column into one long; the value is the hyperlink
					// index.
					this[ErrorUtilities.GetProcess(r.Top, r.Left)] = i;
				}

				DoShowTasks(xls, i, currentSheetName);
			}

			//look for links to the current workbook in other sheets.
			ExcelFile xls2 = xls.LightClone();
			int sheetCount = xls2.SheetCount;

			for (int i = 1; i <= sheetCount; i++)
			{
				if (i != xls.ActiveSheet)
				{
					xls2.ActiveSheet = i;
					hyperLinkCount = xls2.HyperLinkCount;
					for (int j = hyperLinkCount; j > 0; j--)
					{
						DoShowTasks(xls2, j, currentSheetName);
					}
				}
			}
		}

		/// <summary>
		/// Records where an internal link points: a cell on the current sheet goes into SharedKey,
		/// a defined name goes into CurrentResult as its anchor.
		/// </summary>
		private void DoShowTasks(ExcelFile xls, int link, string currentSheetName)
		{
			THyperLink h = xls.GetHyperLink(link);
			if (h.LinkType == THyperLinkType.CurrentWorkbook && !string.IsNullOrEmpty(h.TextMark))
			{
				TCellAddress adr = new TCellAddress();
				if (adr.TrySetCellRef(h.TextMark))
				{
					// Sheet names compare ignoring case, and the stored sheet is uppercased, so
					// IntersectEdges only matches addresses built with an uppercase sheet.
					if (string.Equals(adr.Sheet, currentSheetName, StringComparison.OrdinalIgnoreCase))
						SharedKey.Add(new TCellAddress(adr.Sheet.ToUpperInvariant(), adr.Row, adr.Col, false, false));
				}
				else
				{
					string removeSheet, removeName;
					if (AddAnnotation(xls, h.TextMark, out removeSheet, out removeName))
						CurrentResult.Add(removeSheet);
				}
			}
		}


		/// <summary>
		/// Returns true if some link in the workbook points to this cell.
		/// </summary>
		/// <param name="r"></param>
		/// <returns></returns>
		internal bool IntersectEdges(TCellAddress r)
		{
			return SharedKey.Contains(r);
		}

		/// <summary>
		/// Take the given string and escape any invalid characters for an html anchor.
		/// </summary>
		/// <param name="rawValues">The string to be escaped</param>
		/// <returns></returns>
		private static string GetHistory(string rawValues)
		{
			StringBuilder sb = new StringBuilder();

			for (int k = 0; k < rawValues.Length; k++)
			{
				char ch = rawValues[k];
				if ((ch >= '0') && (ch <= '9'))
					sb.Append(ch);

				else if ((ch >= 'A') && (ch <= 'Z'))
					sb.Append(ch);

				else if ((ch >= 'a') && (ch <= 'z'))
					sb.Append(ch);

				else if (ch == '_')
				{
					sb.Append("__");
				}
				else
				{
					sb.Append("_");
					sb.AppendFormat(CultureInfo.InvariantCulture, "{0:X}", (ushort)ch);
					sb.Append("_");
				}
			}

			return sb.ToString();
		}
    
		/// <summary>
		/// Anchor for a defined name, as escaped sheet, then "-", then escaped name.
		/// </summary>
		internal static string CheckTargets(string sheetName, string refersTo)
		{
			return GetHistory(sheetName) + "-" + GetHistory(refersTo);
		}

		/// <summary>
		/// Anchor for a cell. For example, sheet "S1", row 3, col 2 gives "S1-B3".
		/// </summary>
		internal static string GetAllMethods(string sheetName, int row, int col)
		{
			return GetHistory(sheetName) + "-" + TCellAddress.EncodeColumn(col) + row.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Returns true if some link in the workbook points to this name.
		/// </summary>
		/// <param name="sheetName"></param>
		/// <param name="refersTo"></param>
		/// <returns></returns>
		internal bool TestFSync(string sheetName, string refersTo)
		{
			string s = CheckTargets(sheetName, refersTo);
			return CurrentResult.Contains(s);
		}

		/// <summary>
		/// Returns true if this link refers to a valid cell or name.
		/// </summary>
		/// <param name="xls"></param>
		/// <param name="refersTo"></param>
		/// <param name="removeString">Returns the anchor for the name if the link refers to a defined name, or null if no name is found.</param>
		/// <returns></returns>
		internal bool AddAnnotation(ExcelFile xls, string refersTo, out string removeString, out string currentSheetName)
		{
			currentSheetName = "";
			removeString = null;

			string sheetName;
			if (!TCellAddress.TryParseSheet(refersTo, out currentSheetName, out sheetName)) return false;

			TXlsNamedRange nr;
			// A name without a sheet is looked up first as local to the active sheet, then at
			// workbook scope (sheet 0).
			if (string.IsNullOrEmpty(currentSheetName)) //there is no sheet name. it can refer to the current sheet
			{
				nr = xls.GetNamedRange(sheetName, -1, xls.ActiveSheet);
				if (nr == null) nr = xls.GetNamedRange(sheetName, -1, 0); //search in the workbook
			}
			else
			{
				int sheetNumber = xls.GetSheetIndex(currentSheetName, false);
				if (sheetNumber < 1 || sheetNumber > xls.SheetCount) return false;
				nr = xls.GetNamedRange(sheetName, -1, sheetNumber);
			}

			if (nr == null) return false;
			if (nr.SheetIndex < 1 || nr.SheetIndex > xls.SheetCount) return false;

			// The out sheet name is replaced by the name's own sheet, so the anchor matches the
			// sheet the name lives on.
			currentSheetName = xls.GetSheetName(nr.SheetIndex);
			removeString = DataElement.CheckTargets(currentSheetName, sheetName);
			return true;
		}
		#endregion
	}
	#endregion
}
