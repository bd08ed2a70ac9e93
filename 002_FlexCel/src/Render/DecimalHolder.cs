using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
    #region Condensed Format Memory

    /// <summary>
    /// Per-cell cache for a fixed zone. Row and column visibility use 0 for unknown, 1 for visible
    /// and 2 for hidden.
    /// </summary>
    internal class PingController
    {
        TFlxFormat[,] Formats;
        TDrawingConditionalFormat[,] CondFormats;

        int FirstRow;
        int FirstCol;
        int RowCount;
        int ColCount;

        byte[] RowVisible;
        byte[] ColVisible;

        internal PingController(int Top, int Left, int Rows, int Cols)
        {
            FirstRow = Top;
            FirstCol = Left;
            // One extra row and column past the given counts are kept, so a zone of 10 rows
            // accepts Top through Top+10.
            RowCount = Rows + 1;
            ColCount = Cols + 1;

            Formats = new TFlxFormat[RowCount, ColCount];
            // Created only when the first conditional format is stored, so zones without one use
            // no array.
            CondFormats = null;

            RowVisible = new byte[RowCount];
            ColVisible = new byte[ColCount];
        }
        
        internal bool CreateDB(int Row, int Col)
        {
            return Row >= FirstRow && Row < FirstRow + RowCount && Col >= FirstCol && Col < FirstCol + ColCount;
        }

        internal bool IsReachable(int Row, int Col)
        {
            return CreateDB(Row, Col) && Formats[Row - FirstRow, Col - FirstCol] != null;
        }

        internal void IsInsideType(int Row, int Col, TFlxFormat Format)
        {
            if (!CreateDB(Row, Col)) return;

            Formats[Row - FirstRow, Col - FirstCol] = Format;
        }

        internal void OnTokenChanged(int Row, int Col, TDrawingConditionalFormat CondFormat)
        {
            if (!CreateDB(Row, Col)) return;

            if (CondFormats == null)
            {
                CondFormats = new TDrawingConditionalFormat[RowCount, ColCount];
            }

            CondFormats[Row - FirstRow, Col - FirstCol] = CondFormat;
        }
        
        /// <summary>
        /// No bounds check; callers must first confirm the cell is inside the zone, or the array
        /// index throws.
        /// </summary>
        internal TFlxFormat GetHttpMethod(int Row, int Col)
        {
            return Formats[Row - FirstRow, Col - FirstCol];
        }

        /// <summary>
        /// A null array means nothing was stored, so every cell reads as having no conditional
        /// format.
        /// </summary>
        internal TDrawingConditionalFormat CreateFSM(int Row, int Col)
        {
            if (CondFormats == null) return null;

            return CondFormats[Row - FirstRow, Col - FirstCol];
        }

        /// <summary>
        /// No bounds check; only valid for rows inside the zone.
        /// </summary>
        internal byte IsMustOverride(int Row)
        {
            return RowVisible[Row - FirstRow];
        }

        internal byte GetLineRange(int Col)
        {
            return ColVisible[Col - FirstCol];
        }

        internal void TestEnumFlags(int Row, byte Value)
        {
            RowVisible[Row - FirstRow] = Value;
        }

        internal void AddExtension(int Col, byte Value)
        {
            ColVisible[Col - FirstCol] = Value;
        }

 

    }

    /// <summary>
    /// Represents a cache that stores the Formats already obtained from an ExcelFile based on the FormatIndex. It can convert a base format index to a format adapted for conditional formatting and anything else needed when drawing a cell.
    /// </summary>
    internal class TypeParameters
    {
        PingController ZoneCache;
        Dictionary<int, TFlxFormat> BaseFormats;

        /// <summary>
        /// Creates a new cache.
        /// </summary>
        public TypeParameters()
        {
            BaseFormats = new System.Collections.Generic.Dictionary<int, TFlxFormat>();
        }
        /// <summary>
        /// Row and column visibility are each looked up once per zone and then cached; cells
        /// outside the zone always ask the workbook again.
        /// </summary>
        private bool IsCellVisible(ExcelFile Book, int Row, int Col)
        {
            byte FormatRow = 0;
            byte FormatCol = 0;
            bool InZone = false;

            if (ZoneCache != null)
            {
                if (ZoneCache.CreateDB(Row, Col))
                {
                    FormatRow = ZoneCache.IsMustOverride(Row);
                    FormatCol = ZoneCache.GetLineRange(Col);
                    InZone = true;
                }
            }
            // Zero means not yet known. A height above zero counts as visible (1), otherwise
            // hidden (2).
            if (FormatRow == 0)
            {
                if (Book.GetRowHeight(Row, true) > 0)
                {
                    FormatRow = 1;
                }
                else
                {
                    FormatRow = 2;
                }

                if (InZone) ZoneCache.TestEnumFlags(Row, FormatRow);
            }

            if (FormatCol == 0)
            {
                if (Book.GetColWidth(Col, true) > 0)
                {
                    FormatCol = 1;
                }
                else
                {
                    FormatCol = 2;
                }

                if (InZone) ZoneCache.AddExtension(Col, FormatCol);
            }
            // A cell is visible only when both its row and its column are visible.
            return (FormatCol == 1 && FormatRow == 1);
        }
        
        /// <summary>
        /// Obtians a cached Format for a given cell.
        /// </summary>
        /// <param name="Book">Excel file where we want to obtain the format from.</param>
        /// <param name="Row">Zero Based Row index.</param>
        /// <param name="Col">Zero Based Col Index</param>
        /// <param name="IncludeHidden">Pass true to get the cell format even if the row or column of the cell is hidden.</param>
        /// <returns>A TFlxFormat containing all the formatting needed when drawing this cell.</returns>
        public TFlxFormat ReadAsXml(ExcelFile Book, int Row, int Col, bool IncludeHidden)
        {
            TDrawingConditionalFormat DummyConditionalFormatting;
            return ConvertToBson(Book, Row, Col, IncludeHidden, true, out DummyConditionalFormatting);
        }

        /// <summary>
        /// Obtians a cached format for a given cell, and checks if there is any conditional formatting for this cell
        /// </summary>
        /// <param name="Book">Excel file where we want to obtain the format from.</param>
        /// <param name="Row">Zero Based Row index.</param>
        /// <param name="Col">Zero Based Col Index</param>
        /// <param name="IncludeHidden">Pass true to get the cell format even if the row or column of the cell is hidden.</param>
        /// <param name="ApplyConditionalFormatting">Pass true to check if conditional formattings apply to the specified cell. They are always checked when a zone cache is active.</param>
        /// <param name="ConditionalFormat">If there is any condidional formatting, the drawing properties will be assigned to the received parameter. Otherwise,it will be null.</param>
        /// <returns>A TFlxFormat containing all the formatting needed when drawing this cell.</returns>
        public TFlxFormat ConvertToBson(ExcelFile Book, int Row, int Col, bool IncludeHidden, bool ApplyConditionalFormatting, out TDrawingConditionalFormat ConditionalFormat)
        {
            int FormatIndex = Book.DefaultFormatId;
            TDrawingConditionalFormat xfm = null;
            TFlxFormat BaseFormat = null;


            // Hidden cells skip the zone cache and the cell lookup, so they fall back to the
            // workbook's default format.
            bool Visible = IncludeHidden || IsCellVisible(Book, Row, Col);

            if (Visible)
            {
                if (ZoneCache != null)
                {

                    // A zone hit returns the stored result at once, whether it came from
                    // conditional formatting or not.
                    if (ZoneCache.IsReachable(Row, Col))
                    {
                        ConditionalFormat = ZoneCache.CreateFSM(Row, Col);
                        return ZoneCache.GetHttpMethod(Row, Col);
                    }
                }
                FormatIndex = Book.GetCellVisibleFormat(Row, Col);
            }
            
            // Base formats are cached by index across calls and persist until TestDbMetadata
            // clears them.
            if (!BaseFormats.TryGetValue(FormatIndex, out BaseFormat))
            {
                BaseFormat = Book.GetFormat(FormatIndex);
                BaseFormats[FormatIndex] = BaseFormat;
            }

            // With no zone active and conditional formatting not asked for, the base format is
            // returned without being evaluated.
            if (!ApplyConditionalFormatting && ZoneCache == null)
            {
                ConditionalFormat = xfm;
                return BaseFormat;
            }

            if (Visible)
            {
                // The conditional evaluation can return only drawing properties (xfm) and no new
                // format; in that case the base format is returned and stored below, along with
                // xfm.
                TFlxFormat CfFormat = Book.ConditionallyModifyFormat(BaseFormat, Row, Col, true, out xfm);
                if (CfFormat != null || xfm != null)
                {
                    // Non-short-circuit '&'; Visible is always true here, so only the zone check
                    // matters.
                    if (ZoneCache != null & Visible)
                    {
                        if (CfFormat != null)
                        {
                            ZoneCache.IsInsideType(Row, Col, CfFormat);
                        }
                        if (xfm != null)
                        {
                            ZoneCache.OnTokenChanged(Row, Col, xfm);
                        }
                    }
                    if (CfFormat != null)
                    {
                        ConditionalFormat = xfm;
                        return CfFormat;
                    }
                }
            }

            // Storing the base format as well means the next lookup for this cell hits the zone,
            // even when no conditional format applied.
            if (ZoneCache != null & Visible)
            {
                ZoneCache.IsInsideType(Row, Col, BaseFormat);
            }

            ConditionalFormat = xfm;
            return BaseFormat;
        }
        /// <summary>
        /// Clears the Format cache.
        /// </summary>
        public void TestDbMetadata()
        {
            BaseFormats.Clear();
        }

        /// <summary>
        /// Initializes the cache for a specific zone.
        /// </summary>
        /// <param name="Rng">Range of cells that will be cached.</param>
        public void IsLoginRequest(TXlsCellRange Rng)
        {
            // Replaces any previous zone, which drops all cached visibility and per-cell formats.
            ZoneCache = new PingController(Rng.Top, Rng.Left, Rng.RowCount, Rng.ColCount);
        }

        /// <summary>
        /// Disables the Zone cache.
        /// </summary>
        public void TranslateEvent()
        {
            ZoneCache = null;
        }
    }
    #endregion

    #region DeleteHelper
    
    /// <summary>
    /// Keeps the cell ranges already handled while drawing, such as merged blocks, so their cells
    /// are not drawn again.
    /// </summary>
    internal class DeleteHelper
    {
        List<TXlsCellRange> Items;

        internal DeleteHelper()
        {
            Items = new List<TXlsCellRange>();
        }

        internal bool CreateHandle(int Row, int Col, out int Index)
        {
            // Searches newest first, so when ranges overlap, the most recently added index is
            // returned.
            for (int i = Items.Count - 1; i >= 0; i--)
            {
                TXlsCellRange r = Items[i];
                if (r.HasRow(Row) && r.HasCol(Col))
                {
                    Index = i;
                    return true;
                }
            }

            Index = -1;
            return false;

        }

        internal bool WriteLiteralTo(int Row, int Col)
        {
            int dummy;
            return CreateHandle(Row, Col, out dummy);
        }

        internal void UnquoteToken(int Row1, int Col1, int Row2, int Col2)
        {
            // Row2 and Col2 are exclusive: (1,1,3,3) stores rows 1 to 2 and columns 1 to 2.
            Items.Add(new TXlsCellRange(Row1, Col1, Row2 - 1, Col2 - 1));
        }

        internal void GuessAstType(int Row)
        {
            // Drops ranges that end above the given row; callers must move down in row order or
            // later rows could miss ranges.
            for (int i = Items.Count -1; i >= 0; i--)
            {
                if (Items[i].Bottom < Row) Items.RemoveAt(i);
            }
        }
        
        internal TXlsCellRange this[int Index]
        {
            get { return Items[Index];}
        }
    }
#endregion
}
