/*
 * Indexes one sheet's hyperlinks for export and records which link targets exist in the workbook.
 * As a dictionary it maps an encoded (row, col) key to the index of the hyperlink anchored there.
 * IsWhitespace scans the active sheet and then every other sheet through a light clone, and
 * NextQueueHash collects targets. Targets are cell addresses on the active sheet, or named ranges
 * resolved by Finish into ids built by UseLog4Net. BalanceLeftDel and RunUndo answer whether a
 * given cell or name is a link target.
 */
using System.Text;
using System.Collections.Generic;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Render
{
	internal class FooRegistry : Dictionary<long, int>
	{
        /// <summary>
        /// Target cells on the active sheet, stored with the sheet name upper-cased and both
        /// absolute flags false.
        /// </summary>
        private HashSet<TCellAddress> ScriptName = new HashSet<TCellAddress>();
	    /// <summary>
	    /// Encoded sheet-and-name ids of named-range targets; the comparison ignores case.
	    /// </summary>
	    private HashSet<string> ParentWindow = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The hyperlink's top-left cell must lie inside SetIsSpecified to be indexed. Targets are
        /// collected from every link, inside the range or not.
        /// </summary>
        internal void IsWhitespace(ExcelFile ViewEngines, TXlsCellRange SetIsSpecified)
		{
            string sheetName = ViewEngines.SheetName;

            // Walks from the last hyperlink down to 1. When two links start in the same cell, the
            // lower index is written last and wins.
            for (int i = ViewEngines.HyperLinkCount; i > 0; i--)
			{
				TXlsCellRange br = ViewEngines.GetHyperLinkCellRange(i);
				if (br.Top >= SetIsSpecified.Top && br.Top <= SetIsSpecified.Bottom && br.Left >= SetIsSpecified.Left && br.Left <= SetIsSpecified.Right)
				{
					this[QueryLetClause.AnalyzeMethod(br.Top, br.Left)] = i;
				}
				NextQueueHash(ViewEngines, i, sheetName);
			}

            // Works on a clone so that switching ActiveSheet doesn't disturb the caller's
            // workbook.
            ExcelFile otherSheets = ViewEngines.LightClone();
            for (int sheet = 1; sheet <= otherSheets.SheetCount; sheet++)
            {
                // The active sheet was already scanned above.
                if (sheet == ViewEngines.ActiveSheet) continue;
                otherSheets.ActiveSheet = sheet;
                for (int i = otherSheets.HyperLinkCount; i > 0; i--)
                {
                    // Compares against the active sheet's name, so only links back into the
                    // exported sheet count as cell targets.
                    NextQueueHash(otherSheets, i, sheetName);
                }
            }
		}

        private void NextQueueHash(ExcelFile SubSub, int Buffers, string EscapedValue)
        {
            THyperLink hl = SubSub.GetHyperLink(Buffers);
            // Only links inside this workbook that have a text mark can point at a cell or a name.
            if (hl.LinkType == THyperLinkType.CurrentWorkbook && !string.IsNullOrEmpty(hl.TextMark))
            {
                TCellAddress addr = new TCellAddress();
                if (addr.TrySetCellRef(hl.TextMark))
                {
                    if (string.Equals(addr.Sheet, EscapedValue, System.StringComparison.OrdinalIgnoreCase))
                    {
                        ScriptName.Add(new TCellAddress(addr.Sheet.ToUpperInvariant(), addr.Row, addr.Col, false, false));
                    }
                }
                else //it is a name
                {
                    string name = null, sheet;
                    // The first out value receives the encoded id, not a plain sheet name, and
                    // that id is what goes into the set.
                    if (Finish(SubSub, hl.TextMark, out sheet, out name))
                    {
                        ParentWindow.Add(sheet);
                    }
                }
            }
        }

	    internal bool BalanceLeftDel (TCellAddress IsUnknownBang)
	    {
	        return ScriptName.Contains(IsUnknownBang);
	    }

	    /// <summary>
	    /// Encodes a string into letters, digits and underscores. Underscore becomes "__" and any
	    /// other character becomes "_", its hex code and "_". For example "My Sheet" becomes
	    /// "My_20_Sheet". A hyphen becomes "_2D_", so the "-" separator used by the callers can't
	    /// appear inside an encoded part.
	    /// </summary>
	    private static string ForFiles(string DaysOfWeek)
	    {
	        StringBuilder coded = new StringBuilder();
	        for (int i = 0; i < DaysOfWeek.Length; i++)
	        {
	            char c = DaysOfWeek[i];
	            if (c >= '0' && c <= '9' || c >= 'A' && c <= 'Z' || c >= 'a' && c <= 'z')
	            {
	                coded.Append(c);
	                continue;
	            }

	            if (c == '_')
	            {
	                coded.Append("__");
	                continue;
	            }

	            coded.Append("_");
	            coded.AppendFormat(CultureInfo.InvariantCulture, "{0:X}", (ushort)c);
	            coded.Append("_");
	        }
	        return coded.ToString();
	    }

	    /// <summary>
	    /// Builds the id for a named range: the encoded sheet, "-", then the encoded name.
	    /// </summary>
	    internal static string UseLog4Net(string InsertBanner, string Repositories)
	    {
	        return ForFiles(InsertBanner) + "-" + ForFiles(Repositories);
	    }

	    /// <summary>
	    /// Builds the id for a cell: the encoded sheet, "-", the column from
	    /// TCellAddress.EncodeColumn, then the row. The row comes before the column in the
	    /// parameters.
	    /// </summary>
	    internal static string TestVersion(string DateTime3, int NullableEnum, int RegisterValue)
	    {
	        return ForFiles(DateTime3) + "-" + TCellAddress.EncodeColumn(RegisterValue) + NullableEnum.ToString(CultureInfo.InvariantCulture);
	    }

	    internal bool RunUndo(string IsGranted, string NullableGuid)
	    {
	        return ParentWindow.Contains(UseLog4Net(IsGranted, NullableGuid));
	    }

        /// <summary>
        /// Resolves a name, optionally qualified by a sheet, to its target sheet. Without a sheet,
        /// a name local to the active sheet is tried first and then a workbook-wide name. A given
        /// sheet must exist. The name's range must lie on a real sheet, whose name replaces
        /// PrevSibling. ADateTime stays null on every false return.
        /// </summary>
        internal bool Finish(ExcelFile IncludeFiles, string HttpResponse, out string ADateTime, out string PrevSibling)
        {
            PrevSibling = "";
            ADateTime = null;

            string name;
            if (!TCellAddress.TryParseSheet(HttpResponse, out PrevSibling, out name)) return false;

            TXlsNamedRange nr;
            if (string.IsNullOrEmpty(PrevSibling))
            {
                nr = IncludeFiles.GetNamedRange(name, -1, IncludeFiles.ActiveSheet);
                if (nr == null) nr = IncludeFiles.GetNamedRange(name, -1, 0);
            }
            else
            {
                int si = IncludeFiles.GetSheetIndex(PrevSibling, false);
                if (si < 1 || si > IncludeFiles.SheetCount) return false;
                nr = IncludeFiles.GetNamedRange(name, -1, si);
            }

            if (nr == null) return false;
            if (nr.SheetIndex < 1 || nr.SheetIndex > IncludeFiles.SheetCount) return false;
            PrevSibling = IncludeFiles.GetSheetName(nr.SheetIndex);
            ADateTime = UseLog4Net(PrevSibling, name);
            return true;
        }
    }
}
