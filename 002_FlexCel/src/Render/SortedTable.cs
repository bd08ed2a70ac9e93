/*
 * Maps an encoded cell position to the index of the hyperlink anchored there. It also records
 * which cells and named ranges internal hyperlinks point to. InfoTest stores the links whose
 * top-left cell lies inside the body region of the active sheet. It then collects link targets
 * from every sheet, keeping cell targets only when they are on the active sheet. IncludeTest and
 * CheckBadFlags then report whether a cell or a name is such a target.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;





namespace FlexCel.Render
{
	internal class SortedTable: Dictionary<long, int>
	{
		internal void InfoTest(ExcelFile aSource, TXlsCellRange aBodyRegion)
		{
			string activeSheetName = aSource.SheetName;
			ExcelFile workbookCopy;
			for (int i = aSource.HyperLinkCount; i > 0; i--)
			{
				TXlsCellRange aHref = aSource.GetHyperLinkCellRange(i);
				// Only the top-left corner is tested, so a link that starts inside the region is
				// kept even if it extends past it.
				if (aHref.Top >= aBodyRegion.Top && aHref.Top <= aBodyRegion.Bottom && aHref.Left >= aBodyRegion.Left && aHref.Left <= aBodyRegion.Right)
				{
					this[FoldingSection.Magnitude(aHref.Top, aHref.Left)] = i;
				}

				AddHyperLinkAndRemove(aSource, i, activeSheetName);
			}

			// Other sheets are scanned by switching this copy's ActiveSheet, so aSource's
			// ActiveSheet is not reassigned here.
			workbookCopy = aSource.LightClone();
			for (int sheet = 1; sheet <= workbookCopy.SheetCount; sheet++)
			{
				if (sheet != aSource.ActiveSheet)
				{
					workbookCopy.ActiveSheet = sheet;
					for (int i = workbookCopy.HyperLinkCount; i > 0; i--)
					{
						AddHyperLinkAndRemove(workbookCopy, i, activeSheetName);
					}
				}
			}
		}

		private void AddHyperLinkAndRemove(ExcelFile xls, int linkIndex, string currentSheet)
        {
            THyperLink link = xls.GetHyperLink(linkIndex);
            if (link.LinkType == THyperLinkType.CurrentWorkbook &&
                !string.IsNullOrEmpty(link.TextMark))
            {
                TCellAddress cellAddress = new TCellAddress();
                if (cellAddress.TrySetCellRef(link.TextMark))
                {
                    // A reference to another sheet is dropped, and the return below stops it from
                    // being tried as a name.
                    if (string.Equals(cellAddress.Sheet, currentSheet, StringComparison.OrdinalIgnoreCase))
                    {
                        // The address is stored with the sheet name upper-cased and both flags
                        // false, which is the form IncludeTest lookups are compared against.
                        linkedCells.Add(new TCellAddress(cellAddress.Sheet.ToUpperInvariant(), cellAddress.Row, cellAddress.Col, false, false));
                    }
                    return;
                }
                string nameKey;
                string sheetName;

                if (SeqReturnsASeq(xls, link.TextMark, out nameKey, out sheetName))
                {
                    linkedNames.Add(nameKey);
                }
            }
        }

		internal bool IncludeTest(TCellAddress aRef)
		{
			return linkedCells.Contains(aRef);
		}

		/// <summary>
		/// Escapes text so the result holds only letters, digits and underscores. Each other
		/// character becomes its hex code between underscores, so 'Sheet 1' becomes 'Sheet_20_1'.
		/// </summary>
		static string GetThisValue(string text)
		{
			var sb = new StringBuilder();
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (c >= '0' && c <= '9') sb.Append(c);
				else if (c >= 'A' && c <= 'Z') sb.Append(c);
				else if (c >= 'a' && c <= 'z') sb.Append(c);
                // This is a simple character replacement that doesn't require more complex encoding.
                else if (c == '_')
				{
					// Doubling a literal underscore keeps it distinct from the underscores that
					// wrap hex codes.
					sb.Append("__");
				}
				else
				{
					sb.Append("_");
					sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "{0:X}", (ushort)c);
					sb.Append("_");
				}
			}
			return sb.ToString();
		}

		internal static string HasInterfaces(string sheetName, string name)
		{
			// Name keys are built here both when stored and when queried. For example, 'Sheet 1'
			// and 'Total' give 'Sheet_20_1-Total'.
			return GetThisValue(sheetName) + "-" + GetThisValue(name);
		}

		internal static string IsCollection(string sheetName, int row, int col)
		{
			return GetThisValue(sheetName) + "-" + TCellAddress.EncodeColumn(col) + row.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		internal bool CheckBadFlags(string sheetName, string name)
		{
			return linkedNames.Contains(HasInterfaces(sheetName, name));
		}

		internal bool SeqReturnsASeq(ExcelFile xls, string textMark, out string nameKey, out string sheetName)
		{
            sheetName = "";
            nameKey = null;
			string cellRef;
			if (!TCellAddress.TryParseSheet(textMark, out sheetName, out cellRef)) return false;

			TXlsNamedRange name;
			// Without a sheet prefix, a name local to the active sheet wins over one found with
			// sheet 0.
			if (string.IsNullOrEmpty(sheetName))
			{
				name = xls.GetNamedRange(cellRef, -1, xls.ActiveSheet);
				if (name == null) name = xls.GetNamedRange(cellRef, -1, 0);
			}
			else
			{
				int si = xls.GetSheetIndex(sheetName, false);
				if (si < 1 || si > xls.SheetCount) return false;
				name = xls.GetNamedRange(cellRef, -1, si);
			}
			if (name == null) return false;
			// Names with no valid sheet index are rejected. The key then uses the name's own
			// sheet, not the prefix typed in the link.
			if (name.SheetIndex < 1 || name.SheetIndex > xls.SheetCount) return false;
			sheetName = xls.GetSheetName(name.SheetIndex);
			nameKey = HasInterfaces(sheetName, cellRef);
			return true;
		}

		private readonly HashSet<TCellAddress> linkedCells = new HashSet<TCellAddress>();
		private readonly HashSet<string> linkedNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
	}
}
