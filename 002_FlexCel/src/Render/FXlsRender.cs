/*
 * Turns cell fill definitions into drawing brushes, and works out font scaling and offsets for
 * subscript and superscript text. It also keeps lookup structures for rendering a range of cells.
 * XmlMockAdapter sorts printable objects into a grid of row/column buckets so the objects
 * overlapping an area can be found without scanning every one. ConsoleLogger works out a cell's
 * effective format from its visibility, a cache of base formats by id and conditional formats, and
 * can keep the results in an optional AspNetResponse sized to the range being drawn. TokenInfo
 * holds a list of ranges that is searched newest first and trimmed as rendering moves down the
 * rows.
 */
using System;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Render
{
    /// <summary>
    /// Creates the brushes used to fill cells from their pattern and gradient definitions.
    /// </summary>
    ///
    static class TypeSystem
    {
        /// <summary>
        /// Maps each pattern style to a brush: None gives null, so the caller draws no fill. Solid
        /// uses only FgColor, and the hatch styles draw FgColor over BgColor. Gradient is handed to
        /// CreateGradientBrush, and any style not listed falls back to a solid BgColor brush.
        /// </summary>
        internal static TUIBrush AddEntities(TFlxPatternStyle Pattern, TUIColor FgColor, TUIColor BgColor, TExcelGradient Gradient, TUIRectangle CellRect, IFlexCelPalette Palette, bool ForceWhite)
        {
            switch (Pattern)
            {
                case TFlxPatternStyle.None: return null;
                case TFlxPatternStyle.Solid: return TUISolidBrush.Create(FgColor);
                case TFlxPatternStyle.Gray50: return TUIHatchBrush.Create(TUIHatchStyle.Percent50, FgColor, BgColor);
                case TFlxPatternStyle.Gray75: return TUIHatchBrush.Create(TUIHatchStyle.Percent70, FgColor, BgColor);
                case TFlxPatternStyle.Gray25: return TUIHatchBrush.Create(TUIHatchStyle.Percent25, FgColor, BgColor);
                case TFlxPatternStyle.Horizontal: return TUIHatchBrush.Create(TUIHatchStyle.DarkHorizontal, FgColor, BgColor);
                case TFlxPatternStyle.Vertical: return TUIHatchBrush.Create(TUIHatchStyle.DarkVertical, FgColor, BgColor);
                case TFlxPatternStyle.Down: return TUIHatchBrush.Create(TUIHatchStyle.DarkDownwardDiagonal, FgColor, BgColor);
                case TFlxPatternStyle.Up: return TUIHatchBrush.Create(TUIHatchStyle.DarkUpwardDiagonal, FgColor, BgColor);
                case TFlxPatternStyle.Checker: return TUIHatchBrush.Create(TUIHatchStyle.SmallCheckerBoard, FgColor, BgColor);
                case TFlxPatternStyle.SemiGray75: return TUIHatchBrush.Create(TUIHatchStyle.Trellis, FgColor, BgColor);
                case TFlxPatternStyle.LightHorizontal: return TUIHatchBrush.Create(TUIHatchStyle.LightHorizontal, FgColor, BgColor);
                case TFlxPatternStyle.LightVertical: return TUIHatchBrush.Create(TUIHatchStyle.LightVertical, FgColor, BgColor);
                case TFlxPatternStyle.LightDown: return TUIHatchBrush.Create(TUIHatchStyle.LightDownwardDiagonal, FgColor, BgColor);
                case TFlxPatternStyle.LightUp: return TUIHatchBrush.Create(TUIHatchStyle.LightUpwardDiagonal, FgColor, BgColor);
                case TFlxPatternStyle.Grid: return TUIHatchBrush.Create(TUIHatchStyle.SmallGrid, FgColor, BgColor);
                case TFlxPatternStyle.CrissCross: return TUIHatchBrush.Create(TUIHatchStyle.Percent30, FgColor, BgColor);
                case TFlxPatternStyle.Gray16: return TUIHatchBrush.Create(TUIHatchStyle.Percent20, FgColor, BgColor);
                case TFlxPatternStyle.Gray8: return TUIHatchBrush.Create(TUIHatchStyle.Percent10, FgColor, BgColor);
                // Only this case uses Gradient, CellRect, Palette and ForceWhite; the other cases
                // ignore them.
                case TFlxPatternStyle.Gradient: return CreateGradientBrush(FgColor, BgColor, Gradient, CellRect, Palette, ForceWhite);
                default:
                    return TUISolidBrush.Create(BgColor);
            }
        }

        /// <summary>
        /// ForceWhite takes priority over everything and gives plain white. A null gradient, or a
        /// gradient type other than linear or rectangular, gives a solid FgColor brush.
        /// </summary>
        static TUIBrush CreateGradientBrush(TUIColor FgColor, TUIColor BgColor, TExcelGradient Gradient, TUIRectangle CellRect, IFlexCelPalette Palette, bool ForceWhite)
        {
            if (ForceWhite) return TUISolidBrush.Create(Colors.White);
            if (Gradient == null) return TUISolidBrush.Create(FgColor);

            TUIColor StartColor = FgColor;
            TUIColor EndColor = BgColor;

            // When stops exist, the first and last stop colors replace FgColor and BgColor as the
            // end colors. With no stops, the passed colors are used and GetColorBlend returns
            // null, so only a two-color gradient is drawn.
            if (Gradient.Stops != null && Gradient.Stops.Length > 0)
            {
                StartColor = Gradient.Stops[0].Color.ToColor(Palette);
                EndColor = Gradient.Stops[Gradient.Stops.Length - 1].Color.ToColor(Palette);
            }

            switch (Gradient.GradientType)
            {
                case TGradientType.Linear:
                    // The cast depends on GradientType matching the object's real class; a
                    // mismatch throws InvalidCastException.
                    TExcelLinearGradient ELinear = (TExcelLinearGradient)Gradient;
                    var FLinearGradientBrush = TUILinearGradientBrush.Create(CellRect, StartColor, EndColor, ELinear.RotationAngle, true);
                    TUIColorBlend CB = GetColorBlend(StartColor, EndColor, Palette, ELinear, false);
                    if (CB != null) FLinearGradientBrush.InterpolationColors = CB;
                    return FLinearGradientBrush;

                case TGradientType.Rectangular:
                    TExcelRectangularGradient ERectangular = (TExcelRectangularGradient)Gradient;
                    // Left and Top are fractions of the cell size. For example, a cell at Left 10
                    // and width 100 with ERectangular.Left 0.5 gives a center x of 10 + 0.5 * 100
                    // = 60.
                    TPointF CentralPoint = new TPointF(CellRect.Left + ERectangular.Left * CellRect.Width, CellRect.Top + ERectangular.Top * CellRect.Height);
                    TUIPathGradientBrush PathBrush = TUIPathGradientBrush.PushAll(true, CellRect, CentralPoint);
                    PathBrush.CenterColor = StartColor;
                    PathBrush.SurroundColor = EndColor;

                    // Passes Invert as true, unlike the linear case, so the stop list is run
                    // through InvertColorBlend for the center-out brush.
                    TUIColorBlend PathCB = GetColorBlend(StartColor, EndColor, Palette, ERectangular, true);
                    if (PathCB != null) PathBrush.InterpolationColors = PathCB;
                    return PathBrush;

                default:
                    return TUISolidBrush.Create(FgColor);
            }
        }

        /// <summary>
        /// Copies every stop's position and palette-resolved color into a blend of the same length.
        /// Returns null when there are no stops, and callers then keep the brush's plain two-color
        /// gradient.
        /// </summary>
        static TUIColorBlend GetColorBlend(TUIColor StartColor, TUIColor EndColor, IFlexCelPalette Palette, TExcelGradient Gradient, bool Invert)
        {
            TUIColorBlend CBlend = null;

            if (Gradient.Stops != null && Gradient.Stops.Length > 0)
            {
                CBlend = new TUIColorBlend(Gradient.Stops.Length);
                for (int i = 0; i < Gradient.Stops.Length; i++)
                {
                    CBlend[i] = new TUIGradientStop(Gradient.Stops[i].Position, Gradient.Stops[i].Color.ToColor(Palette));
                }
                // Receives the same start and end colors that CreateGradientBrush took from the
                // first and last stops.
                CBlend.EnsureMinimumAndMaximum(StartColor, EndColor);
                if (Invert) CBlend.InvertColorBlend();
            }
            return CBlend;
        }

    }

    /// <summary>
    /// Size factor and vertical offset for subscript and superscript fonts.
    /// </summary>
    ///
    struct ShellExecutor
    {
        /// <summary>
        /// Scale applied to the font size: 2/3 for subscript or superscript, 1 for normal text.
        /// </summary>
        internal double CurrentKey;
        /// <summary>
        /// Divisor used by DisposeAll to turn a measured height into a vertical offset; 0 means no
        /// offset.
        /// </summary>
        internal double ConfirmNo;

        /// <summary>
        /// Subscript is checked first, so a style with both flags set is treated as subscript.
        /// </summary>
        internal ShellExecutor(TFlxFontStyles Style)
        {
            if ((Style & TFlxFontStyles.Subscript) != 0)
            {
                CurrentKey = 2.0 / 3.0;
                ConfirmNo = 8;
            }
            else if ((Style & TFlxFontStyles.Superscript) != 0)
            {
                CurrentKey = 2.0 / 3.0;
                ConfirmNo = -1.5;
            }
            else
            {
                CurrentKey = 1;
                ConfirmNo = 0;
            }
        }

        /// <summary>
        /// Divides the measured height by ConfirmNo. For a height of 12, subscript gives 12 / 8 =
        /// 1.5 and superscript gives 12 / -1.5 = -8, so the two shifts have opposite signs. Normal
        /// text returns 0 without measuring.
        /// </summary>
        internal double DisposeAll(SeatQuantity Canvas, TUIFont Font)
        {
            return ConfirmNo != 0 ? Canvas.TransformLock(DefRangeSym.NegativeOne, Font, null).Height / ConfirmNo : 0;
        }
    }

    /// <summary>
    /// Orders shapes by the LastException value that XmlMockAdapter.BothWays stores in each shape
    /// as its object index.
    /// </summary>
    sealed class NodeHelper : System.Collections.Generic.IComparer<TShapeProperties>
    {
        #region IComparer<TShapeProperties> Members

        public int Compare(TShapeProperties x, TShapeProperties y)
        {
            return x.LastException.CompareTo(y.LastException);
        }

        #endregion
    }

    /// <summary>
    /// Spatial index over a cell range: each bucket covers RowsPerBucket rows by ColsPerBucket
    /// columns and holds the objects anchored over it. BothWays must fill the buckets before
    /// SimpleEdit2 can return anything.
    /// </summary>
    sealed class XmlMockAdapter
    {
        private readonly int RowsPerBucket;
        private readonly int ColsPerBucket;
        private readonly int FirstRow;
        private readonly int FirstCol;
        private readonly ToDoStrings[,] Buckets;

        /// <summary>
        /// Math.Max keeps both steps at least 1, which prevents division by zero below.
        /// </summary>
        internal XmlMockAdapter(int RowStep, int ColStep, TXlsCellRange Range)
        {
            RowsPerBucket = Math.Max(RowStep, 1);
            ColsPerBucket = Math.Max(ColStep, 1);

            // Rounds the bucket counts up. For example, 100 rows with a step of 32 gives (99 / 32)
            // + 1 = 4 row buckets covering rows 0 to 127 of the range.
            Buckets = new ToDoStrings[(Range.RowCount - 1) / RowsPerBucket + 1, (Range.ColCount - 1) / ColsPerBucket + 1];

            FirstRow = Range.Top;
            FirstCol = Range.Left;
        }

        /// <summary>
        /// Adds every visible, printable, non-comment object that has an anchor to each bucket its
        /// anchor spans. The same object can therefore sit in several buckets.
        /// </summary>
        internal void BothWays(ExcelFile Xls)
        {
            // Object indexes are 1-based, so the loop runs from ObjectCount down to 1.
            for (int CurrentIndex = Xls.ObjectCount; CurrentIndex >= 1; CurrentIndex--)
            {
                TShapeProperties EObject = Xls.GetObjectProperties(CurrentIndex, true);
                if (!EObject.Print || !EObject.Visible || EObject.ObjectType == TObjectType.Comment) continue;

                TClientAnchor CurAnchor = EObject.NestedAnchor;
                if (CurAnchor == null) continue;

                // Integer division truncates toward zero. Results are clamped to the bucket grid,
                // and when the minimum ends up past the maximum the loops below add nothing.
                int MinRow = (CurAnchor.Row1 - FirstRow) / RowsPerBucket;
                if (MinRow < 0) MinRow = 0;
                int MaxRow = (CurAnchor.Row2 - FirstRow) / RowsPerBucket;
                if (MaxRow >= Buckets.GetLength(0)) MaxRow = Buckets.GetLength(0) - 1;

                int MinCol = (CurAnchor.Col1 - FirstCol) / ColsPerBucket;
                if (MinCol < 0) MinCol = 0;
                int MaxCol = (CurAnchor.Col2 - FirstCol) / ColsPerBucket;
                if (MaxCol >= Buckets.GetLength(1)) MaxCol = Buckets.GetLength(1) - 1;

                for (int Row = MinRow; Row <= MaxRow; Row++)
                {
                    for (int Col = MinCol; Col <= MaxCol; Col++)
                    {
                        // Stores the object index in the shape so NodeHelper can compare and
                        // deduplicate shapes later.
                        EObject.LastException = CurrentIndex;
                        if (Buckets[Row, Col] == null) Buckets[Row, Col] = new ToDoStrings();

                        Buckets[Row, Col].GetReader(EObject);
                    }
                }
            }
        }

        /// <summary>
        /// One shared comparer instance; it holds no state.
        /// </summary>
        private static readonly NodeHelper IndexComparer = new NodeHelper();

        /// <summary>
        /// Returns the objects whose anchors overlap rows Row1..Row2 and columns Col1..Col2, each
        /// one only once. Buckets are used only to narrow the search; every anchor is then checked
        /// exactly against the query.
        /// </summary>
        internal ToDoStrings SimpleEdit2(int Row1, int Col1, int Row2, int Col2)
        {
            int MinRow = (Row1 - FirstRow) / RowsPerBucket;
            if (MinRow < 0) MinRow = 0;
            int MaxRow = (Row2 - FirstRow) / RowsPerBucket;
            if (MaxRow >= Buckets.GetLength(0)) MaxRow = Buckets.GetLength(0) - 1;

            int MinCol = (Col1 - FirstCol) / ColsPerBucket;
            if (MinCol < 0) MinCol = 0;
            int MaxCol = (Col2 - FirstCol) / ColsPerBucket;
            if (MaxCol >= Buckets.GetLength(1)) MaxCol = Buckets.GetLength(1) - 1;

            var Result = new ToDoStrings();

            for (int Row = MinRow; Row <= MaxRow; Row++)
            {
                for (int Col = MinCol; Col <= MaxCol; Col++)
                {
                    if (Buckets[Row, Col] != null)
                    {
                        // Walks each bucket from its last entry to its first.
                        for (int i = Buckets[Row, Col].Reference - 1; i >= 0; i--)
                        {
                            TClientAnchor CurAnchor = Buckets[Row, Col][i].NestedAnchor;
                            // A bucket is coarser than the query, so objects in it that fall
                            // entirely outside the requested rows or columns are skipped.
                            if (CurAnchor.Row1 > Row2 || CurAnchor.Row2 < Row1 ||
                                CurAnchor.Col1 > Col2 || CurAnchor.Col2 < Col1) continue;

                            // The comparer matches shapes by object index. A negative result is
                            // complemented to get the position where the shape is inserted, and a
                            // shape already found in another bucket gives a non-negative index and
                            // is not added again.
                            int Index = Result.ReadList(Buckets[Row, Col][i], IndexComparer);
                            if (Index < 0)
                            {
                                Index = ~Index;
                                {
                                    Result.GetFieldNames(Index, Buckets[Row, Col][i]);
                                }
                            }
                        }
                    }
                }
            }
            return Result;
        }
    }

    /// <summary>
    /// Caches cell formats, conditional formats and row/column visibility for a range of cells.
    /// </summary>
    sealed class AspNetResponse
    {
        private readonly TFlxFormat[,] Formats;
        /// <summary>
        /// Created only when the first conditional format is stored, so ranges without conditional
        /// formats never allocate it.
        /// </summary>
        private TDrawingConditionalFormat[,] ConditionalFormats;

        private readonly int FirstRow;
        private readonly int FirstCol;
        private readonly int RowCount;
        private readonly int ColCount;
        /// <summary>
        /// One byte per row or column: 0 means not yet computed, 1 visible and 2 hidden, as written
        /// by ConsoleLogger.IsCellVisible.
        /// </summary>
        private readonly byte[] RowVisibility;
        private readonly byte[] ColVisibility;

        internal AspNetResponse(int Top, int Left, int Rows, int Cols)
        {
            FirstRow = Top;
            FirstCol = Left;
            // Keeps one more row and one more column than requested. Both the arrays and the
            // RedirectToCall bounds use these larger counts.
            RowCount = Rows + 1;
            ColCount = Cols + 1;

            Formats = new TFlxFormat[RowCount, ColCount];
            ConditionalFormats = null;

            RowVisibility = new byte[RowCount];
            ColVisibility = new byte[ColCount];
        }

        /// <summary>
        /// True when the cell falls inside the cached block, from FirstRow to FirstRow + RowCount -
        /// 1 and the same for columns.
        /// </summary>
        internal bool RedirectToCall(int Row, int Col)
        {
            return (Row >= FirstRow && Row < FirstRow + RowCount) &&
                (Col >= FirstCol && Col < FirstCol + ColCount);
        }

        internal bool TestAllTypes(int Row, int Col)
        {
            return RedirectToCall(Row, Col) && Formats[Row - FirstRow, Col - FirstCol] != null;
        }

        internal void StopReaders(int Row, int Col, TFlxFormat Format)
        {
            if (!RedirectToCall(Row, Col)) return;
            Formats[Row - FirstRow, Col - FirstCol] = Format;
        }

        internal void NewNonce(int Row, int Col, TDrawingConditionalFormat CondFormat)
        {
            if (!RedirectToCall(Row, Col)) return;
            if (ConditionalFormats == null) ConditionalFormats = new TDrawingConditionalFormat[RowCount, ColCount];
            ConditionalFormats[Row - FirstRow, Col - FirstCol] = CondFormat;
        }

        /// <summary>
        /// Unlike TestAllTypes, this and the visibility accessors below do no bounds check. Callers
        /// must confirm RedirectToCall first, or the array access throws IndexOutOfRangeException.
        /// </summary>
        internal TFlxFormat TestAsString(int Row, int Col)
        {
            return Formats[Row - FirstRow, Col - FirstCol];
        }

        internal TDrawingConditionalFormat AtomHat1(int Row, int Col)
        {
            if (ConditionalFormats == null) return null;
            return ConditionalFormats[Row - FirstRow, Col - FirstCol];
        }

        internal byte WriteMaxKey(int Row)
        {
            return RowVisibility[Row - FirstRow];
        }

        internal byte NoContinuation(int Col)
        {
            return ColVisibility[Col - FirstCol];
        }

        internal void DelayAction(int Row, byte Value)
        {
            RowVisibility[Row - FirstRow] = Value;
        }

        internal void ForeachLine(int Col, byte Value)
        {
            ColVisibility[Col - FirstCol] = Value;
        }


    }

    /// <summary>
    /// Returns the effective format of a cell, applying conditional formats and caching the results.
    /// </summary>
    sealed class ConsoleLogger
    {
        /// <summary>
        /// Optional per-range cache. It is null until GetTimestamp runs, and RenameTeam sets it
        /// back to null.
        /// </summary>
        AspNetResponse Cache;
        /// <summary>
        /// Base formats keyed by format id. This cache lives across ranges and is emptied only by
        /// UnselectAll.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<int, TFlxFormat> FormatCache;

        public ConsoleLogger()
        {
            FormatCache = new System.Collections.Generic.Dictionary<int, TFlxFormat>();
        }

        /// <summary>
        /// A row counts as visible when its height is above 0, and a column when its width is above
        /// 0. Results are cached only for cells inside the range cache; cells outside it query Xls
        /// every time.
        /// </summary>
        private bool IsCellVisible(ExcelFile Xls, int Row, int Col)
        {
            byte CVis = 0;
            byte CIVis = 0;
            bool Existing = false;
            if (Cache != null && Cache.RedirectToCall(Row, Col))
            {
                CVis = Cache.WriteMaxKey(Row);
                CIVis = Cache.NoContinuation(Col);
                Existing = true;
            }

            // A cached value of 0 means not computed, so it is worked out and stored. A stored 2
            // skips this step and later makes the cell hidden.
            if (CVis == 0)
            {
                if (Xls.GetRowHeight(Row, true) > 0) CVis |= 1;
                else CVis |= 2;
                if (Existing) Cache.DelayAction(Row, CVis);
            }

            if (CIVis == 0)
            {
                if (Xls.GetColWidth(Col, true) > 0) CIVis |= 1;
                else CIVis |= 2;
                if (Existing) Cache.ForeachLine(Col, CIVis);
            }
            // Both flags must be exactly 1; a hidden row or a hidden column hides the cell.
            return CIVis == 1 && CVis == 1;
        }

        public TFlxFormat TransSt(ExcelFile Xls, int Row, int Col, bool IgnoreHidden)
        {
            TDrawingConditionalFormat CondFormat;
            return GoPartial(Xls, Row, Col, IgnoreHidden, true, out CondFormat);
        }

        /// <summary>
        /// A hidden cell, when IgnoreHidden is false, gets the default format and no conditional
        /// format, and is never cached. A visible cell is served from the range cache if possible.
        /// Otherwise its base format comes through FormatCache and conditional formats are applied
        /// on top.
        /// </summary>
        public TFlxFormat GoPartial(ExcelFile Xls, int Row, int Col, bool IgnoreHidden, bool ApplyConditionalFormats, out TDrawingConditionalFormat CondFormat)
        {
            CondFormat = null;
            int FormatId = Xls.DefaultFormatId;
            bool Visible = IgnoreHidden || IsCellVisible(Xls, Row, Col);

            if (Visible)
            {
                // A cache hit returns both the stored effective format and the stored conditional
                // format, so the conditional formats are not evaluated again.
                if (Cache != null && Cache.TestAllTypes(Row, Col))
                {
                    CondFormat = Cache.AtomHat1(Row, Col);
                    return Cache.TestAsString(Row, Col);
                }

                FormatId = Xls.GetCellVisibleFormat(Row, Col);
            }

            TFlxFormat BFormat;
            if (!FormatCache.TryGetValue(FormatId, out BFormat))
            {
                BFormat = Xls.GetFormat(FormatId);
                FormatCache[FormatId] = BFormat;
            }

            // Conditional formats are applied whenever a range cache exists, even if
            // ApplyConditionalFormats is false. This way the range cache only ever holds
            // conditionally modified results.
            if (ApplyConditionalFormats || Cache != null)
            {
                if (Visible)
                {
                    // The returned format and CondFormat are cached separately, because either one
                    // can be null.
                    TFlxFormat EFormat = Xls.ConditionallyModifyFormat(BFormat, Row, Col, true, out CondFormat);
                    if (EFormat != null || CondFormat != null)
                    {
                        if (Cache != null)
                        {
                            if (EFormat != null) Cache.StopReaders(Row, Col, EFormat);
                            if (CondFormat != null) Cache.NewNonce(Row, Col, CondFormat);
                        }
                        if (EFormat != null) return EFormat;
                    }
                }
            }

            // Stores the base format when no conditional format changed it, so the next lookup of
            // this cell hits the cache.
            if (Cache != null & Visible) Cache.StopReaders(Row, Col, BFormat);

            return BFormat;
        }

        /// <summary>
        /// Clears only the format-id cache; the range cache is left as it is.
        /// </summary>
        public void UnselectAll()
        {
            FormatCache.Clear();
        }

        /// <summary>
        /// Replaces any earlier range cache with an empty one over this range, so values cached for
        /// the previous range are dropped.
        /// </summary>
        public void GetTimestamp(TXlsCellRange Range)
        {
            Cache = new AspNetResponse(Range.Top, Range.Left, Range.RowCount, Range.ColCount);
        }

        public void RenameTeam()
        {
            Cache = null;
        }


    }

    /// <summary>
    /// Keeps a list of cell ranges and finds the last one that contains a given cell.
    /// </summary>
    sealed class TokenInfo
    {
        /// <summary>
        /// Inclusive ranges in the order they were added. Searches treat later entries as taking
        /// priority.
        /// </summary>
        private readonly System.Collections.Generic.List<TXlsCellRange> Ranges;

        internal TokenInfo()
        {
            Ranges = new System.Collections.Generic.List<TXlsCellRange>();
        }

        /// <summary>
        /// Scans from the newest range to the oldest, so a cell in several ranges reports the most
        /// recently added one. Index is -1 when no range contains the cell.
        /// </summary>
        internal bool NormalIf3(int Row, int Col, out int Index)
        {
            for (int i = Ranges.Count - 1; i >= 0; i--)
            {
                TXlsCellRange CR = Ranges[i];
                if (CR.HasRow(Row) && CR.HasCol(Col))
                {
                    Index = i;
                    return true;
                }
            }
            Index = -1;
            return false;
        }

        internal bool GetStackValue(int Row, int Col)
        {
            int Dummy;
            return NormalIf3(Row, Col, out Dummy);
        }


        /// <summary>
        /// RowAfter and ColAfter are exclusive ends turned into inclusive ones. For example, Top 3
        /// with RowAfter 6 stores rows 3 to 5.
        /// </summary>
        internal void LoadResource(int Top, int Left, int RowAfter, int ColAfter)
        {
            Ranges.Add(new TXlsCellRange(Top, Left, RowAfter - 1, ColAfter - 1));
        }

        /// <summary>
        /// Removes every range that ends above Row. It walks backwards so RemoveAt never shifts an
        /// entry still to be checked. Indexes returned earlier by NormalIf3 can point at different
        /// ranges afterwards.
        /// </summary>
        internal void IsJsonResponse(int Row)
        {
            for (int i = Ranges.Count - 1; i >= 0; i--)
            {
                if (Ranges[i].Bottom < Row)
                {
                    Ranges.RemoveAt(i);
                }
            }
        }

        internal TXlsCellRange this[int Index]
        {
            get { return Ranges[Index]; }
        }
    }
}
