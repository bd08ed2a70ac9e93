/*
 * Indexes hyperlinks for the export of one sheet. InitFromBundle maps the top-left cell of each
 * hyperlink on the active sheet that falls inside the given range to that hyperlink's index. It
 * also scans hyperlinks on every sheet for links into the current workbook. Targets that are cell
 * references on the active sheet go into one set, and targets that resolve to named ranges go into
 * another as escaped ids. ConfigureJoin and StopEditing then answer whether a cell or a name is
 * such a target. BIDivide escaping keeps every id to ASCII letters, digits, '_' and '-'.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using FlexCel.Core;
using FlexCel.Render;

#pragma warning disable 108 // new keyword hiding
#pragma warning disable 162 // unreachable code
#pragma warning disable 219
#pragma warning disable 219 // unused variables
#pragma warning disable 414 // unused private members
#pragma warning disable 168 // declared but unused variables
namespace FlexCel.Render{
/// <summary>
/// Stores the hyperlinks in a range and the cells and named ranges they point to.
/// </summary>
internal class ArrayCreation:Dictionary<long, int>
{
    #region Public Methods
    /// <summary>
    /// Only the top-left cell of a hyperlink is tested against wrCellRange, so a link that starts
    /// outside the range is skipped even if it overlaps it. Because the loop counts down, when two
    /// links share a top-left cell the lower index is written last and wins. Targets are collected
    /// for every link on the sheet, whether it is in range or not.
    /// </summary>
    internal void InitFromBundle(ExcelFile wb, TXlsCellRange wrCellRange)
    {
        string sheetName = wb.SheetName;
        for (int i = wb.HyperLinkCount; i > 0; i--)
        {
            TXlsCellRange cr = wb.GetHyperLinkCellRange(i);
            if (cr.Top >= wrCellRange.Top && cr.Top <= wrCellRange.Bottom && cr.Left >= wrCellRange.Left && cr.Left <= wrCellRange.Right)
            {
                this[EqualityUtil.FormatInteger(cr.Top, cr.Left)] = i;
            }

            AcquireChunk(wb, i, sheetName);
        }

        // Other sheets are scanned by switching ActiveSheet on the clone rather than on wb. The
        // active sheet's name is still passed, so only cell targets on that sheet are kept.
        ExcelFile wb2 = wb.LightClone();
        for (int iSheet = 1; iSheet <= wb2.SheetCount; iSheet++)
        {
            if (iSheet == wb.ActiveSheet) continue;
            wb2.ActiveSheet = iSheet;
            for (int i = wb2.HyperLinkCount; i > 0; i--)
            {
                AcquireChunk(wb2, i, sheetName);
            }
        }
    }

    private void AcquireChunk(ExcelFile wb, int i, string sheetName)
    {
        THyperLink hl = wb.GetHyperLink(i);
        // Only links into the current workbook that have a text mark count. A mark that parses as
        // a cell reference is kept only if its sheet matches sheetName ignoring case; it is stored
        // with the sheet name upper-cased and both flags false. Any other mark is tried as a named
        // range, and its escaped id is stored whatever sheet the name lives on.
        if (hl.LinkType == THyperLinkType.CurrentWorkbook && !string.IsNullOrEmpty(hl.TextMark))
        {
            TCellAddress add = new TCellAddress();
            if (add.TrySetCellRef(hl.TextMark))
            {
                if (string.Equals(add.Sheet, sheetName, StringComparison.OrdinalIgnoreCase))
                {
                    _hyperLinkHashSet.Add(new TCellAddress(add.Sheet.ToUpperInvariant(), add.Row, add.Col, false, false));
                }
            }
            else
            {
                string sheet2;
                string var2;
                if (IgnoreGate(wb, hl.TextMark, out sheet2, out var2))
                {
                    _namedRangeHashSet.Add(sheet2);
                }
            }
        }
    }
    private readonly HashSet<TCellAddress> _hyperLinkHashSet = new HashSet<TCellAddress>();
    private readonly HashSet<string> _namedRangeHashSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// The address must be built the way AcquireChunk stores it: upper-case sheet name and both
    /// flags false.
    /// </summary>
    internal bool ConfigureJoin(TCellAddress cellAdd)
    {
        return _hyperLinkHashSet.Contains(cellAdd);
    }

    /// <summary>
    /// Escapes a name. ASCII letters and digits pass through, '_' becomes '__', and every other
    /// char becomes '_', its UTF-16 code in upper-case hex, then '_'. For example, "My Sheet" gives
    /// "My_20_Sheet" and "a-b" gives "a_2D_b". A raw '-' therefore never survives, so it can act as
    /// the separator in ArrayIndex and CollectText.
    /// </summary>
    private static string BIDivide(string s)
    {
        var sb = new StringBuilder();
        for (int i = 0; i < s.Length; i++)
        {
            char ch = s[i];
            if (ch >= '0' && ch <= '9') sb.Append(ch);
            else if (ch >= 'A' && ch <= 'Z') sb.Append(ch);
            else if (ch >= 'a' && ch <= 'z') sb.Append(ch);
            else if (ch == '_') sb.Append("__");
            else
            {
                sb.Append('_');
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0:X}", (ushort)ch);
                sb.Append('_');
            }
        }

        return sb.ToString();
    }

    internal static string ArrayIndex(string s1, string s2)
    {
        return BIDivide(s1) + "-" + BIDivide(s2);
    }

    /// <summary>
    /// Builds the id of a single cell: the escaped sheet name, '-', the column letters from
    /// TCellAddress.EncodeColumn, and the row in invariant digits.
    /// </summary>
    internal static string CollectText(string s2, int row, int col)
    {
        return BIDivide(s2) + "-" + TCellAddress.EncodeColumn(col) + row.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Rebuilds the key the same way IgnoreGate does, so id must be the sheet name as GetSheetName
    /// returns it; the set compares ignoring case.
    /// </summary>
    internal bool StopEditing(string id, string name)
    {
        return _namedRangeHashSet.Contains(ArrayIndex(id, name));
    }

    /// <summary>
    /// Resolves a text mark that is a plain or sheet-qualified name. Without a sheet part, a name
    /// local to the active sheet is preferred over the global one. With a sheet part, an unknown
    /// sheet fails. On success, rn becomes the sheet named by the range's SheetIndex and idString
    /// becomes its ArrayIndex key. On failure, idString stays null and rn may keep the parsed sheet
    /// text.
    /// </summary>
    internal bool IgnoreGate(ExcelFile wb, string include, out string idString, out string rn)
    {
        rn = "";
        idString = null;
        string name;
        if (!TCellAddress.TryParseSheet(include, out rn, out name)) return false;
        TXlsNamedRange nr;
        if (string.IsNullOrEmpty(rn))
        {
            nr = wb.GetNamedRange(name, -1, wb.ActiveSheet);
            if (nr == null)
                nr = wb.GetNamedRange(name, -1, 0);
        }
        else
        {
            int sheetId = wb.GetSheetIndex(rn, false);
            if (sheetId < 1 || sheetId > wb.SheetCount) return false;
            nr = wb.GetNamedRange(name, -1, sheetId);
        }

        if (nr == null) return false;
        if (nr.SheetIndex < 1 || nr.SheetIndex > wb.SheetCount) return false;
        rn = wb.GetSheetName(nr.SheetIndex);
        idString = ArrayIndex(rn, name);
        return true;
    }
    #endregion
}
}//end of namespace
