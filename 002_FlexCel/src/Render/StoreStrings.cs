/*
 * Maps the top-left cell of each hyperlink inside a range of the active sheet to that hyperlink's
 * index. It also records which cells on that sheet and which defined names are targets of
 * in-workbook links anywhere in the file. ReadSymbolFile fills all three stores, and GetFakeUsers
 * and BusyTimeout answer target queries afterwards. Receive and IsNotNull build text keys from a
 * sheet plus a name or cell, escaping each part through TestPointQuery.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;
using System.Linq;

#pragma warning disable 1591
// ReSharper disable UnusedMember.Global


namespace FlexCel.Render
{
    /// <summary>
    /// Keeps a list of all cells in as HyperLinks that link to the current workbook.
    /// </summary>
    internal class StoreStrings : Dictionary<long, int>
    {
        internal void ReadSymbolFile(ExcelFile Xls, TXlsCellRange IncludeRange)
        {
            string MorgInistance = Xls.SheetName;

            // Runs from the last link down, so when links share a top-left cell the lowest index
            // is written last and kept; only the top-left corner has to lie inside IncludeRange.
            for (int i = Xls.HyperLinkCount; i > 0; i--)
            {
                TXlsCellRange CellRange = Xls.GetHyperLinkCellRange(i);
                if (CellRange.Top >= IncludeRange.Top && CellRange.Top <= IncludeRange.Bottom
                    && CellRange.Left >= IncludeRange.Left && CellRange.Left <= IncludeRange.Right)
                {
                    this[PartitionKind.RaiseCompleted(CellRange.Top, CellRange.Left)] = i;
                }
                // Targets are collected for every link on the sheet, not only for those inside
                // IncludeRange.
                GetHeaderSize(Xls, i, MorgInistance);
            }

            // The other sheets are walked by switching the clone's ActiveSheet, so Xls itself is
            // not switched; the active sheet is skipped because its links were read above.
            ExcelFile ccpXls = Xls.LightClone();
            for (int i = 1; i <= ccpXls.SheetCount; i++)
            {
                if (i == Xls.ActiveSheet) continue;
                ccpXls.ActiveSheet = i;
                for (int j = ccpXls.HyperLinkCount; j > 0; j--)
                {
                    GetHeaderSize(ccpXls, j, MorgInistance);
                }
            }
        }

        private void GetHeaderSize(ExcelFile Xls, int i, string CurrentSheet)
        {
            THyperLink Hlink = Xls.GetHyperLink(i);
                    // Only in-workbook links with a non-empty mark are considered; any other link
                    // adds nothing.
                    if (Hlink.LinkType == THyperLinkType.CurrentWorkbook && !string.IsNullOrEmpty(Hlink.TextMark))
                    {
                        TCellAddress Caddr = new TCellAddress();
                        
                        // A mark that parses as a cell is kept only when its sheet matches the
                        // current sheet, ignoring case. It is stored with the sheet upper-cased
                        // and both trailing flags false, so lookups must build the address the
                        // same way.
                        if (Caddr.TrySetCellRef(Hlink.TextMark))
                        {
                            if (string.Equals(Caddr.Sheet, CurrentSheet, StringComparison.OrdinalIgnoreCase))
                            {
                                RemoteAddress.Add(new TCellAddress(Caddr.Sheet.ToUpperInvariant(), Caddr.Row, Caddr.Col, false, false));
                                return;
                            }
                        }
                        else
                        {
                            string AddressSheet;
                            string AddressName;
                            // A mark that is not a cell is tried as a defined name; its escaped
                            // key is added, and a name that does not resolve adds nothing.
                            if (this.StaticCall(Xls, Hlink.TextMark, out AddressName, out AddressSheet)) this.UpdateMD5.Add(AddressName);
                        }
                    }
        }

        internal bool GetFakeUsers(TCellAddress SessionId)
        {
            return RemoteAddress.Contains(SessionId);
        }

        private readonly HashSet<TCellAddress> RemoteAddress = new HashSet<TCellAddress>();
        /// <summary>
        /// Case-insensitive, so keys that differ only in letter case count as one name.
        /// </summary>
        private readonly HashSet<string> UpdateMD5 = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        #region Helper Functions
        /// <summary>
        /// Escapes text so the result holds only ASCII letters, digits and underscores: '_' becomes
        /// '__', and any other char becomes '_', its hex code, '_'. For example, My Sheet gives
        /// My_20_Sheet and a_b gives a__b, so a literal underscore never reads as the start of an
        /// escape.
        /// </summary>
        private static string TestPointQuery(string Value)
        {
            StringBuilder Result = new StringBuilder();
            for (int i = 0; i < Value.Length; i++)
            {
                char c = Value[i];

                if (c >= '0' && c <= '9')
                {
                    Result.Append(c);
                    continue;
                }
                
                if (c >= 'A' && c <= 'Z')
                {
                    Result.Append(c);
                    continue;
                }
               
                if (c >= 'a' && c <= 'z')
                {
                    Result.Append(c);
                    continue;
                }

                if (c == '_')
                {
                    Result.Append("__");
                    continue;
                }

                Result.Append('_');
                Result.AppendFormat(CultureInfo.InvariantCulture, "{0:X}", (ushort)c);
                Result.Append('_');
            }

            return Result.ToString();
        }

        /// <summary>
        /// The '-' separator never appears in an escaped part, so sheet and name stay distinct:
        /// sheet A B with name x gives A_20_B-x.
        /// </summary>
        internal static string Receive(string Sheet, string Name)
        {
            return TestPointQuery(Sheet) + "-" + TestPointQuery(Name);
        }

        /// <summary>
        /// Builds the sheet key, then '-', then the column letters and the row number written in
        /// invariant digits.
        /// </summary>
        internal static string IsNotNull(string Sheet, int Row, int Col)
        {
            return TestPointQuery(Sheet) + "-" + TCellAddress.EncodeColumn(Col) + Row.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// True only when ReadSymbolFile saw a link to this name; the sheet passed in must be the
        /// one the name was resolved to.
        /// </summary>
        internal bool BusyTimeout(string Sheet, string Name)
        {
            return UpdateMD5.Contains(StoreStrings.Receive(Sheet, Name));
        }
        #endregion

        /// <summary>
        /// Gets the sheet of a defined name and the key that identifies it.
        /// </summary>
        /// <param name="Name">The key made from the sheet and the name.</param>
        /// <param name="SheetName">The sheet where the name is found.</param>
        internal bool StaticCall(ExcelFile Xls, string Target, out string Name, out string SheetName)
        {
            // On failure Name is null and SheetName may still hold the parsed sheet text, so
            // callers should rely only on the return value.
            SheetName = "";
            Name = null;
            string URLSheet;
            if (!TCellAddress.TryParseSheet(Target, out SheetName, out URLSheet))
            {
                return false;
            }

            TXlsNamedRange NR;
            // When the text holds no sheet, a name local to the active sheet wins over a
            // workbook-wide one.
            if (string.IsNullOrEmpty(SheetName))
            {
                NR = Xls.GetNamedRange(URLSheet, -1, Xls.ActiveSheet);
                if (NR == null) NR = Xls.GetNamedRange(URLSheet, -1, 0);
            }
            else
            {
                int SheetIndex = Xls.GetSheetIndex(SheetName, false);
                // An index outside 1..SheetCount means the sheet was not found, and the lookup
                // fails here.
                if (SheetIndex < 1 || SheetIndex > Xls.SheetCount)
                {
                    return false;
                }

                NR = Xls.GetNamedRange(URLSheet, -1, SheetIndex);
            }

            if (NR == null)
            {
                return false;
            }

            // The name must carry the index of an existing sheet; an index below 1 or above
            // SheetCount fails.
            if (NR.SheetIndex < 1 || NR.SheetIndex > Xls.SheetCount)
            {
                return false;
            }

            // The key uses the name's own sheet, not the sheet written in the text.
            SheetName = Xls.GetSheetName(NR.SheetIndex);
            Name = StoreStrings.Receive(SheetName, URLSheet);
            return true;
        }
    }
}
