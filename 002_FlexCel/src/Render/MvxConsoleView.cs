/*
 * Gathers hyperlink data for one rendered range. The dictionary maps the key of each hyperlink's
 * top-left cell within the range to that link's index. ParseJsonDate also walks the links of every
 * sheet and records the internal targets that point into the current sheet: cell addresses go into
 * RawStream and encoded named-range strings into Files. FileModified and CheckNaming query those
 * sets, so ParseJsonDate must run before them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class MvxConsoleView:Dictionary<long, int>
	{
		HashSet<TCellAddress> RawStream = new HashSet<TCellAddress>();
		HashSet<string> Files = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		public MvxConsoleView():base()
		{
		}

		internal void ParseJsonDate(ExcelFile xls, TXlsCellRange cr)
		{
			string sheetName = xls.SheetName;
			for (int i = xls.HyperLinkCount; i > 0;   i--)
			{
				TXlsCellRange links = xls.GetHyperLinkCellRange(i);

				// Because the loop counts down, a lower index overwrites a higher one stored under
				// the same key.
				if (links.Top >= cr.Top && links.Top <= cr.Bottom && links.Left >= cr.Left && links.Left <= cr.Right)
					this[WithSym32.FindUsesLimit(links.Top, links.Left)] = i;
                                                         
				GetFilePathFor(xls, i, sheetName);
			}

			ExcelFile otherSheets = xls.LightClone();
			for (int i = 1; i <= otherSheets.SheetCount; i++)
				if (i != xls.ActiveSheet)
				{
					otherSheets.ActiveSheet = i;
					for (int j = otherSheets.HyperLinkCount; j > 0; j--)
						GetFilePathFor(otherSheets, j, sheetName);
				}
		}

		private void GetFilePathFor(ExcelFile xls, int index, string currentSheetName)
		{
			THyperLink hl = xls.GetHyperLink(index);
			// A text mark that parses as a cell reference counts only when its sheet equals
			// currentSheetName, ignoring case; any other mark is tried as a named range.
			if (hl.LinkType == THyperLinkType.CurrentWorkbook && !String.IsNullOrEmpty(hl.TextMark))
			{
                TCellAddress ca = new TCellAddress();
				if (ca.TrySetCellRef(hl.TextMark))
				{
					if (String.Equals(ca.Sheet, currentSheetName, StringComparison.OrdinalIgnoreCase))
					{
						RawStream.Add(new TCellAddress(ca.Sheet.ToUpperInvariant(), ca.Row, ca.Col, false, false));
						return;
					}
				}
				else
				{
					string sn;
					string freeRange;
					// sn receives ServicesFor's extRef, which is the Piratize string that
					// CheckNaming looks up.
					if (ServicesFor(xls, hl.TextMark, out sn, out freeRange))
						Files.Add(sn);
				}
			}
		}

        internal bool FileModified(TCellAddress ca)
		{
			return RawStream.Contains(ca);
		}

		#region Names
		/// <summary>
		/// Letters and digits pass through, '_' is doubled, and any other char becomes its hex code
		/// between underscores; for example, "My Sheet" gives "My_20_Sheet".
		/// </summary>
		private static string SpecTestSub(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c >= '0' && c <= '9')
				{
					sb.Append(c);
					continue;
				}
				if (c >= 'A' && c <= 'Z')
				{
					sb.Append(c);
					continue;
				}
				if (c >= 'a' && c <= 'z')
				{
					sb.Append(c);
					continue;
				}

				switch (c)
				{
					case '_':
						sb.Append("__");
						break;
					default:
						sb.Append("_");
						sb.AppendFormat(CultureInfo.InvariantCulture, "{0:X}", (ushort)c);
						sb.Append("_");
						break;
				}
			}
			return sb.ToString();
		}

		internal static string Piratize(string sheet, string name)
		{
			return SpecTestSub(sheet) + "-" + SpecTestSub(name);
		}


		internal static string ModulusTest(string currentSheet, int row, int col)
		{
            return SpecTestSub(currentSheet) + "-" + TCellAddress.EncodeColumn(col) + row.ToString(CultureInfo.InvariantCulture);
		}

		internal bool CheckNaming(string currentSheet, string arg)
		{
			return Files.Contains(Piratize(currentSheet, arg));
		}

		/// <summary>
		/// An unqualified name is looked up local to the active sheet, then with sheet index 0. The
		/// method fails if the sheet or the name is missing or the name's sheet is out of range; on
		/// success, sheetName is the name's own sheet.
		/// </summary>
		internal bool ServicesFor(ExcelFile xls, string rangeName, out string extRef, out string sheetName)
		{
			sheetName = "";
			extRef = null;
			string name;
			if(!TCellAddress.TryParseSheet(rangeName, out sheetName, out name)) return false;

			TXlsNamedRange nr;
			if (string.IsNullOrEmpty(sheetName))
			{
				nr = xls.GetNamedRange(name, -1, xls.ActiveSheet);
				if (nr == null)
					nr = xls.GetNamedRange(name, -1, 0);
			}
			else
			{
				int sheetIndex = xls.GetSheetIndex(sheetName, false);
				if (sheetIndex < 1 || sheetIndex > xls.SheetCount) return false;

				nr = xls.GetNamedRange(name, -1, sheetIndex);
			}

			if (nr == null) return false;

			if (nr.SheetIndex < 1 || nr.SheetIndex > xls.SheetCount) return false;

			sheetName = xls.GetSheetName(nr.SheetIndex);

			extRef = Piratize(sheetName, name);

			return true;
		}
		#endregion
	}
}
