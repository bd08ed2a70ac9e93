/*
 * Gathers what a sheet export needs to know about hyperlinks and named ranges. ArrayNode maps each
 * link's top-left cell to that link's index. It also records which cells and defined names of the
 * exported sheet are the targets of links in the same workbook, so that anchors are written for
 * them. Its static helpers turn sheet and range names into ids that use only letters, digits, '_'
 * and '-'. ArglistAccess groups the user-defined names of the workbook by sheet and top-left cell.
 */
using FlexCel.Core;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace FlexCel.Render
{
    internal class ArrayNode : Dictionary<long, int>
    {
        /// <summary>
        /// Maps the top-left cell of each hyperlink inside range to that link's index. It then
        /// scans the links of every sheet for targets that point into the active sheet.
        /// </summary>
        internal void UpdateBehavior(ExcelFile workbook, TXlsCellRange range)
        {
            string sheetName = workbook.SheetName;
            // Links are walked from last to first. When several links start in the same cell, the
            // lowest index is the one left in the map.
            for (int i = workbook.HyperLinkCount; i > 0; i--)
            {
                TXlsCellRange cr = workbook.GetHyperLinkCellRange(i);
                if (cr.Top >= range.Top && cr.Top <= range.Bottom && cr.Left >= range.Left && cr.Left <= range.Right)
                {
                    //Cells could have multiple links here, but we report the first one.
                    this[IdMap0.SetSnapshot(cr.Top, cr.Left)] = i;
                }

                GetDatabases(workbook, i, sheetName);
            }

            // The links of the other sheets are read through a light clone, so changing the
            // clone's active sheet leaves the workbook's active sheet as it was.
            ExcelFile tmp = workbook.LightClone();

            for (int sheetIndex = 1; sheetIndex <= tmp.SheetCount; sheetIndex++)
            {
                if (sheetIndex == workbook.ActiveSheet) continue;
                tmp.ActiveSheet = sheetIndex;
                for (int i = tmp.HyperLinkCount; i > 0; i--)
                {
                    GetDatabases(tmp, i, sheetName);
                }
            }
        }

        /// <summary>
        /// DeleteRoles holds the cells of the exported sheet that links point to. StringHeap holds
        /// the ids of defined names that links point to. StringHeap compares ids without regard to
        /// case.
        /// </summary>
        private readonly HashSet<TCellAddress> DeleteRoles = new HashSet<TCellAddress>();
        private readonly HashSet<string> StringHeap = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Only links within the current workbook that have a text mark count. A text mark that
        /// parses as a cell reference adds a cell. Any other text mark is treated as a defined
        /// name, and it is added only if PrivateList can resolve it.
        /// </summary>
        private void GetDatabases(ExcelFile xls, int hyperLinkIndex, string sheetName)
        {
            THyperLink h = xls.GetHyperLink(hyperLinkIndex);
            if (h.LinkType != THyperLinkType.CurrentWorkbook) return;
            if (string.IsNullOrEmpty(h.TextMark)) return;

            TCellAddress ta = new TCellAddress();
            if (ta.TrySetCellRef(h.TextMark))
            {
                // A reference without a sheet points into the sheet of the link.
                string targetSheet = string.IsNullOrEmpty(ta.Sheet) ? xls.SheetName : ta.Sheet;
                // Only references into the exported sheet are kept. They are stored with the sheet
                // name in upper case and both absolute flags set to false.
                if (string.Equals(targetSheet, sheetName, StringComparison.OrdinalIgnoreCase))
                {
                    //If this is a reference, normalize the name and store it in the array.
                    DeleteRoles.Add(new TCellAddress(targetSheet.ToUpperInvariant(), ta.Row, ta.Col, false, false));
                }
            }
            else
            {
                //If it is an internal defined name, put that also on the array.
                if (PrivateList(xls, h.TextMark, out string id, out string sheet))
                    StringHeap.Add(id);
            }
        }


        /// <summary>
        /// Tells whether some link of the workbook targets cell a of the exported sheet, as
        /// GetDatabases stored it.
        /// </summary>
        internal bool GetSourceFile(TCellAddress a)
        {
            return DeleteRoles.Contains(a);
        }

        #region Helper Methods

        /// <summary>
        /// Keeps ASCII letters and digits, doubles '_', and writes any other character as '_', its
        /// UTF-16 code in hexadecimal, and '_'. For example, "My Sheet" becomes "My_20_Sheet" and
        /// "a_b" becomes "a__b". The output never contains '-'.
        /// </summary>
        static private string ParseNextToken(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c >= '0' && c <= '9') sb.Append(c);
                else if (c >= 'A' && c <= 'Z') sb.Append(c);
                else if (c >= 'a' && c <= 'z') sb.Append(c);
                else
                {
                    if (c == '_') sb.Append("__");
                    else
                    {
                        sb.Append('_');
                        sb.AppendFormat(CultureInfo.InvariantCulture, "{0:X}", (ushort)c);
                        sb.Append('_');
                    }
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Joins the two encoded parts with '-'. The encoding never produces '-', so the join
        /// cannot be confused with the text of either part.
        /// </summary>
        internal static string WithinPolygon(string name, string sheet)
        {
            return ParseNextToken(name) + "-" + ParseNextToken(sheet);
        }

        /// <summary>
        /// Builds a cell id from the encoded sheet name, '-', the column letters and the row. For
        /// example, sheet "Sheet 1", row 5 gives "Sheet_20_1-" followed by the column letters and
        /// "5".
        /// </summary>
        internal static string AddCompilation(string sheet, int row, int col)
        {
            return ParseNextToken(sheet) + "-" + TCellAddress.EncodeColumn(col) + row.ToString(CultureInfo.InvariantCulture);
        }

        #region NamedRangesAndLinks

        /// <summary>
        /// The lookup does not depend on case. It matches ids from PrivateList only when the
        /// arguments come in the same order as PrivateList builds them: the sheet name first, then
        /// the defined name.
        /// </summary>
        internal bool Disabled(string componentName, string componentType)
        {
            return StringHeap.Contains(WithinPolygon(componentName, componentType));
        }

        //Returns true if it can get the defined name info.
        internal bool PrivateList(ExcelFile xls, string name, out string id, out string sheetName)
        {
            sheetName = "";
            id = null;
            // A name without a sheet prefix first looks for a name scoped to the active sheet,
            // then for a global name (scope 0). A name with a prefix is looked up only in that
            // sheet's scope.
            if (!TCellAddress.TryParseSheet(name, out sheetName, out string simpleName)) return false;
            TXlsNamedRange nr;

            if (string.IsNullOrEmpty(sheetName))
            {
                nr = xls.GetNamedRange(simpleName, -1, xls.ActiveSheet);
                if (nr == null) nr = xls.GetNamedRange(simpleName, -1, 0);
            }
            else
            {
                int index = xls.GetSheetIndex(sheetName, false);
                if (index < 1 || index > xls.SheetCount) return false;
                nr = xls.GetNamedRange(simpleName, -1, index);
            }

            if (nr == null) return false;

            // sheetName is replaced by the name of the sheet the range has as its SheetIndex. A
            // range whose SheetIndex falls outside 1..SheetCount gives false. On every false
            // return, id stays null.
            if (nr.SheetIndex < 1 || nr.SheetIndex > xls.SheetCount) return false;
            sheetName = xls.GetSheetName(nr.SheetIndex);

            id = WithinPolygon(sheetName, simpleName);

            return true;
        }

        #endregion
        #endregion
    }

    /// <summary>
    /// Allows access to the named ranges defined on a workbook.
    /// </summary>
    internal class ArglistAccess : Dictionary<WorkAddress, TXlsNamedRange[]>
    {
        /// <summary>
        /// Files each named range that is not built in and has a SheetIndex above zero under its
        /// sheet, top row and left column. Names that start at the same cell share one array.
        /// </summary>
        internal void GetSystemDir(ExcelFile xls)
        {
            // Names are read from last to first, and each array grows by one with Array.Resize.
            // Within an array, a higher name index therefore comes first.
            for (int i = xls.NamedRangeCount; i > 0; i--)
            {
                var nr = xls.GetNamedRange(i);

                if (!nr.BuiltIn && nr.SheetIndex > 0) //Defined names with ref errors or built in not allowed.
                {
                    WorkAddress addr = new WorkAddress(nr.SheetIndex, nr.Top, nr.Left);

                    if (TryGetValue(addr, out var array))
                    {
                        Array.Resize(ref array, array.Length + 1);
                        array[array.Length - 1] = nr;
                        this[addr] = array;
                    }
                    else
                    {
                        this[addr] = new TXlsNamedRange[] { nr };
                    }
                }
            }
        }
    }
}
