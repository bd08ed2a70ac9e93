/*
 * Lays out and draws a chart legend for the renderer. CreateWindow, or Draw during base rendering,
 * runs CalcLegend. CalcLegend builds one entry per visible series, or one per data point of the
 * first series when ChartRenderer.ThreadBound is set, and measures each entry. It then places the
 * legend rectangle at the top, bottom, side or corner, or at a manual layout, and works out how
 * many keys fit per row. Draw then paints the frame and lays the keys out in a grid, shrinking or
 * clipping rows that overflow. Legends, Position, MaxKeys, multiKey and LastKeySize are state
 * shared between the calculation and drawing steps.
 */
using System;
using System.Globalization;
using System.Linq;
using FlexCel.Core;

// ReSharper disable once CheckNamespace
namespace FlexCel.Render
{
    /// <summary>
    /// Keeps the legend layout computed for one chart. It must be sized by CreateWindow, or by Draw
    /// when IsBaseRendering is set, before its keys can be drawn.
    /// </summary>
    internal class AttachedLegend : EqualityUtil
    {
        #region Private Members
        /// <summary>
        /// Separator length used when every key pen is solid, as returned by GetScaleProportion.
        /// </summary>
        private const double MinSep = 19.2;
        /// <summary>
        /// Longer separator returned by GetScaleProportion when any key pen is dashed, so the dash
        /// pattern stays visible in the sample line.
        /// </summary>
        private const double MaxSep = 25.2;
        /// <summary>
        /// In single-key mode, the key area is this many times the width of a measured "a". For
        /// example, an "a" 6 wide gives a 15-wide key area.
        /// </summary>
        private const double PatternWidthMultiplier = 2.5;

        private readonly TChartLegend Legend;
        /// <summary>
        /// Entries built by GetLegends. Each entry holds its text, its series/point reference
        /// (EnvVariable) and its measured size (IsMapReduce).
        /// </summary>
        private OpenIdSelector Legends;
        private TUIRectangle Position;
        /// <summary>
        /// True when at least one legend entry belongs to a line-type series with a visible pen.
        /// Keys then draw as a longer line segment, and text is offset further.
        /// </summary>
        private bool multiKey;
        /// <summary>
        /// Number of keys per row, set by RecalcNeededLines and used as the grid column count in
        /// DrawKeys.
        /// </summary>
        private int MaxKeys;
        /// <summary>
        /// Size of a measured "a" in the legend font, used as the size of the key symbol.
        /// </summary>
        private TUISize LastKeySize;
        private readonly ChartSeries[] Series;
        private readonly bool IsBaseRendering;
        [Borrower]
        private ManProcSymMips ChartRenderer;
        #endregion
        internal AttachedLegend(
            SearchPane renderer,
            ExcelFile xls,
            CV_CFL_DATA fonts,
            ExcelChart chart,
            TUIRectangle proportionalClipRectangle,
            TUIRectangle chartArea,
            ChartSeries[] series,
            ProviderHelper autoColors,
            double scaleProportionClip,
            TChartOptions[] chartOpts,
            bool isScreenRendering,
            bool isLogRendering,
            bool hideCells,
            ManProcSymMips chartRenderer
        )
            : base(renderer, xls, fonts, chart, proportionalClipRectangle, chartArea, proportionalClipRectangle, autoColors,
                scaleProportionClip, chartOpts, isLogRendering, hideCells)
        {
            Legend = TypeArgs.GetChartLegend();
            Series = series;
            // The isScreenRendering argument is stored as IsBaseRendering. It decides whether
            // layout is deferred to Draw.
            IsBaseRendering = isScreenRendering;
            ChartRenderer = chartRenderer;
        }

        /// <summary>
        /// The rectangle computed by the last layout pass. It is all zeros when there is no legend
        /// or the layout was deferred.
        /// </summary>
        internal TUIRectangle LegendPosition => Position;

        /// <summary>
        /// Calculates the position of the legend.
        /// </summary>
        internal void CreateWindow(double zoom)
        {
            // Without a legend the position collapses to an empty rectangle, so callers reserve no
            // space for it.
            if (Legend == null)
            {
                Position = new TUIRectangle(0, 0, 0, 0);
                return;
            }

            // During base rendering, a legend that may overlap the chart reserves no area here.
            // Draw recomputes its real position later.
            if (IsBaseRendering && Legend.CanOverlapWithChart)
            {
                Position = new TUIRectangle(0, 0, 0, 0);
                return;
            }

            CalcLegend(zoom, Legend.Placement);
        }

        /// <summary>
        /// Returns the legend's own placement, or NotDocked when the chart has no legend.
        /// </summary>
        internal TChartLegendPos GetMovePlacement()
        {
            if (Legend == null) return TChartLegendPos.NotDocked;
            if (Legend.Placement != TChartLegendPos.NotDocked) return Legend.Placement;

            return TChartLegendPos.NotDocked;
        }

        /// <summary>
        /// Runs the full layout in a fixed order. It builds entries, measures them, places the
        /// rectangle for the chosen placement, and then derives the per-row key count from the
        /// final width.
        /// </summary>
        private void CalcLegend(double zoom, TChartLegendPos defLegendPlacement)
        {
            if (Legend == null)
            {
                Position = new TUIRectangle(0, 0, 0, 0);
                return;
            }

            // Entries must exist before GetScaleProportion, since that method scans them for
            // dashed pens. With no entries yet, it would fall back to MinSep.
            Legends = GetLegends(OnKey);
            // Measures every entry. The positioning methods below read the resulting IsMapReduce
            // sizes.
            DoInitialCalcs(GetScaleProportion());

            switch (defLegendPlacement)
            {
                case TChartLegendPos.Bottom:
                    BottomLegendPosition(false, zoom);
                    break;
                case TChartLegendPos.Corner:
                case TChartLegendPos.Right:
                case TChartLegendPos.Left:
                    VerticalLegendPosition(Legend.Placement, zoom);
                    break;
                case TChartLegendPos.Top:
                    BottomLegendPosition(true, zoom);
                    break;
                case TChartLegendPos.NotDocked:
                default:
                    VerticalLegendPosition(Legend.Placement, zoom);
                    // For a manual layout, the side placement computed just above supplies the
                    // default top-left corner. The stored layout then turns that corner into the
                    // final rectangle, using the zero-based layout when one is present.
                    var p = new TPointF(Position.Left, Position.Top);
                    if (Legend.PositionZeroBased.HasValue)
                        Position = Legend.PositionZeroBased.Value.CalcRect(p, InvalidValue);
                    else
                        Position = Legend.Position.CalcRect(p, LogicalNot);
                    break;
            }

            // Runs last because it divides Position.Width by entry widths to get the keys per row.
            RecalcNeededLines();
        }

        /// <summary>
        /// Calculates the position of a legend at a side or at the corner of the chart.
        /// </summary>
        private void VerticalLegendPosition(TChartLegendPos legendPosition, double scaleProportionClip)
        {
            // The widest entry sets the column width. If no entry has any width, there is nothing
            // to place, and the legend takes no area, sitting empty at its own edge.
            CalcMaxKey(out double maxWidth, out double maxHeight);
            if (maxWidth == 0)
            {
                Position = new TUIRectangle(legendPosition == TChartLegendPos.Left ? InvalidValue.Left : InvalidValue.Right, InvalidValue.Top, 0, 0);
                return;
            }

            double totHeight;
            // The legend may take at most a third of the available width. For example, with 600
            // available, entries wider than 200 are capped at 200, and the height is recomputed by
            // wrapping each text at that width.
            if (maxWidth > InvalidValue.Width / 3)
            {
                maxWidth = InvalidValue.Width / 3;
                totHeight = GetTotHeightForWidth(maxWidth);
            }
            else
                totHeight = Math.Ceiling(Legends.Count * 1.0) * (maxHeight + ByAddress.Passwd);

            // Caps the height so the legend fits between the top and bottom margins, after the top
            // offset is taken off.
            if (totHeight > InvalidValue.Height - ByAddress.CurrentHealth * 2 - scaleProportionClip)
                totHeight = InvalidValue.Height - ByAddress.CurrentHealth * 2 - scaleProportionClip;

            var width = maxWidth;
            switch (legendPosition)
            {
                case TChartLegendPos.Corner:
                    var startingY = 0.0;
                    // A tall corner legend is pushed down by one more margin so it does not sit
                    // tight in the corner.
                    if (totHeight > InvalidValue.Height / 3) //Should add some space so we are not invading the corner.
                        startingY += ByAddress.CurrentHealth;
                    Position = new TUIRectangle(InvalidValue.Right - width - ByAddress.CurrentHealth - ByAddress.LogFile,
                        InvalidValue.Top + ByAddress.CurrentHealth + scaleProportionClip + startingY, width + ByAddress.LogFile,
                        totHeight);
                    break;

                case TChartLegendPos.Right:
                    // The legend is vertically centered in the span from Top plus the offset down
                    // to Bottom, and right-aligned inside the margin.
                    Position = new TUIRectangle(InvalidValue.Right - width - ByAddress.CurrentHealth - ByAddress.LogFile,
                        (InvalidValue.Top + scaleProportionClip + InvalidValue.Bottom - totHeight) / 2, width + ByAddress.LogFile,
                        totHeight);
                    break;

                case TChartLegendPos.Left:
                    Position = new TUIRectangle(InvalidValue.Left + ByAddress.CurrentHealth,
                        (InvalidValue.Top + scaleProportionClip + InvalidValue.Bottom - totHeight) / 2, width + ByAddress.LogFile,
                        totHeight);
                    break;
                // A Top placement is not handled here and leaves Position unchanged.
                case TChartLegendPos.Top:
                    break;
            }
        }

        /// <summary>
        /// Sums the wrapped height of every entry that has text when laid out at the given width,
        /// plus ByAddress.Passwd after each entry.
        /// </summary>
        private double GetTotHeightForWidth(double maxWidth)
        {
            TUIFont f = GetFont();
            double ret = 0;
            for (int i = 0; i < Legends.Count; i++)
            {
                if (Legends[i].Envelope != null)
                {
                    var keyLine = new Functional();
                    var rem = new HmacAlgorithms();
                    var v = new UnassignSeat(new TRichString(Legends[i].Envelope), TFlxReadingOrder.Context);
                    LocalSym.GetBottom(Callbacks, DarkYellow, ThreadCount, v, f, maxWidth, keyLine,
                        out TUISize size, false, rem, null);
                    ret += size.Height + ByAddress.Passwd;
                }
            }

            return ret;
        }

        /// <summary>
        /// Finds the widest and the tallest measured entry separately, so the two maxima may come
        /// from different entries. With no entries, both stay 0.
        /// </summary>
        private void CalcMaxKey(out double maxWidth, out double maxHeight)
        {
            maxWidth = 0;
            maxHeight = 0;
            for (int i = 0; i < Legends.Count; i++)
            {
                double w = Legends[i].IsMapReduce.Width;
                if (w > maxWidth) maxWidth = w;
                double h = Legends[i].IsMapReduce.Height;
                if (h > maxHeight) maxHeight = h;
            }
        }


        /// <summary>
        /// Calculates the position of a legend at the top (yStart = true) or at the bottom of the chart.
        /// </summary>
        private void BottomLegendPosition(bool yStart, double scaleProportionClip)
        {
            // Uses a single centered row when every entry fits in one, and otherwise a uniform
            // grid sized by HasData.
            if (!HasKeys(out double maxRowWidth, out double totHeight))
                HasData(out maxRowWidth, out totHeight);

            // The legend sits below the top margin plus the offset when yStart is set. Otherwise
            // its bottom edge sits one spacing and one margin above the bottom.
            double fixedSpace = yStart ? InvalidValue.Top + scaleProportionClip + ByAddress.CurrentHealth : InvalidValue.Bottom - totHeight - ByAddress.Passwd - ByAddress.CurrentHealth;
            // Centers the row block horizontally and widens it by ByAddress.LogFile on each side.
            Position = new TUIRectangle((InvalidValue.Left + InvalidValue.Right - maxRowWidth) / 2.0 - ByAddress.LogFile,
                fixedSpace, maxRowWidth + 2 * ByAddress.LogFile, totHeight + ByAddress.Passwd);
        }

        /// <summary>
        /// Returns true only when every entry fits in one row within 91% of the available width. In
        /// that case it reports that row's width and its tallest entry. For example, with width 500
        /// (limit 455) and entries 150, 150 and 200, the third entry overflows at i = 2, so it
        /// returns false.
        /// </summary>
        private bool HasKeys(out double maxRowWidth, out double totHeight)
        {
            maxRowWidth = 0;
            double rowWidth = 0;
            totHeight = 0;
            double gHeight = 0;
            // The loop runs one step past the end (i == Count) so that the last row is closed with
            // a zero-width cell.
            for (int i = 0; i <= Legends.Count; i++)
            {
                double cellWidth = 0;
                if (i < Legends.Count)
                {
                    if (Legends[i].IsMapReduce.Height > gHeight) gHeight = Legends[i].IsMapReduce.Height;
                    cellWidth = Legends[i].IsMapReduce.Width;
                }

                if (rowWidth + cellWidth > InvalidValue.Width * 0.91 || i == Legends.Count)
                {
                    if (rowWidth > maxRowWidth) maxRowWidth = Math.Min(rowWidth, InvalidValue.Width * 0.91);
                    totHeight += gHeight;
                    return i == Legends.Count;
                }

                rowWidth += cellWidth;
            }

            return true;
        }

        /// <summary>
        /// Builds a grid of equal cells the size of the largest entry. For example, 455 usable
        /// width and 100-wide entries give 4 columns, so 10 entries take ceil(2.5) = 3 rows of
        /// maxHeight.
        /// </summary>
        private void HasData(out double maxRowWidth, out double totHeight)
        {
            CalcMaxKey(out double maxWidth, out double maxHeight);
            if (maxWidth == 0)
            {
                maxRowWidth = 0;
                totHeight = 0;
                return;
            }

            int cols = (int)Math.Floor(InvalidValue.Width * 0.91 / maxWidth);
            // At least one column is kept even when a single entry is wider than the usable width.
            if (cols < 1) cols = 1;
            maxRowWidth = cols * maxWidth;
            totHeight = Math.Ceiling(Legends.Count / (double)cols) * maxHeight;
        }

        /// <summary>
        /// Builds the legend entries and, as a side effect, sets multiKey for the drawing code.
        /// </summary>
        private OpenIdSelector GetLegends(TChartOptions[] chartOptionsArray)
        {
            multiKey = false;

            // In the per-point mode only the first series and its first chart options decide
            // whether keys are drawn as lines.
            if (ChartRenderer.ThreadBound)
            {
                if (ChartIsLine(chartOptionsArray[0].ChartType)
                    && !HideKey(0, -1)
                    && SeriesHasLine(chartOptionsArray[0], new EmailCardData(0, -1)))
                {
                    multiKey = true;
                }
            }
            else
            {
                int valuesIndex;
                for (int i = 0; i < Series.Length; i++)
                {
                    valuesIndex = Series[i].ChartOptionsIndex;
                    if (ChartIsLine(chartOptionsArray[valuesIndex].ChartType)
                        && !HideKey(i, -1)
                        && SeriesHasLine(chartOptionsArray[valuesIndex], new EmailCardData(i, -1)))
                    {
                        multiKey = true;
                    }
                }
            }


            OpenIdSelector ret;
            if (ChartRenderer.ThreadBound)
            {
                ret = new OpenIdSelector();
                // Per-point mode labels each visible data point with its formatted category value,
                // or with its 1-based index when there are no categories. Points beyond the
                // category array get no entry.
                if (Series.Length != 0 && Series[0].DataValues != null)
                    for (int i = 0; i < Series[0].DataValues.Length; i++)
                    {
                        if (!HideKey(0, i))
                        {
                            if (Series[0].CategoriesValues == null)
                                ret.Add(new ToplevelBlock((i + 1).ToString(CultureInfo.CurrentCulture), 0, i));
                            else if (i < Series[0].CategoriesValues.Length)
                            {
                                object v = Series[0].CategoriesValues[i];
                                string format = Series[0].CategoriesFormats == null ? null : Series[0].CategoriesFormats[i];
                                string s = TFlxNumberFormat.FormatValue(v, format, Clustered);
                                ret.Add(new ToplevelBlock(s, 0, i));
                            }
                        }
                    }
            }
            else
            {
                ret = new OpenIdSelector();
                for (int itS = 0; itS < Series.Length; itS++)
                {
                    int i = itS;
                    // Series mode gets one entry per visible series. A point index of -1 marks the
                    // entry as covering the whole series.
                    if (!HideKey(i, -1)) ret.Add(new ToplevelBlock(GetSerieName(Series[i].TitleValue, Series[i].SeriesNumber), itS, -1));
                }
            }

            return ret;
        }

        /// <summary>
        /// Uses the series title when there is one. Otherwise it builds a localized "Series" text
        /// with a 1-based number, so index 0 gets number 1.
        /// </summary>
        internal static string GetSerieName(object serieTitle, int serieIndex)
        {
            if (serieTitle == null)
                return FlxMessages.GetString(FlxMessage.TxtSeries) + (serieIndex + 1).ToString(CultureInfo.CurrentCulture);
            return DtoChildObject.DetachDragDrop(serieTitle);
        }

        /// <summary>
        /// Calculates the size of the key and of each legend entry.
        /// </summary>        
        private void DoInitialCalcs(double scaleProportionClip)
        {
            // Starts with all keys on one row. RecalcNeededLines narrows this once the position is
            // known.
            MaxKeys = Legends.Count;
            TUIFont f = GetFont();
            double lineWidth;
            var x = new UnassignSeat((TRichString)"a", TFlxReadingOrder.LeftToRight);
            // The size of "a" in the legend font becomes the size of the key symbol.
            LastKeySize = Callbacks.GetNode(x, f, null);

            // In multi-key mode the key area is the symbol plus the separator length plus 2,
            // scaled by ThreadCount. For example, with symbol 6, separator 19.2 and ThreadCount 1,
            // it is 6 + 21.2 = 27.2.
            if (multiKey)
                lineWidth = LastKeySize.Width + (scaleProportionClip + 2) * ThreadCount;
            else
                lineWidth = LastKeySize.Width * PatternWidthMultiplier;

            for (int i = 0; i < Legends.Count; i++)
            {
                var l = new UnassignSeat((TRichString)Legends[i].Envelope, TFlxReadingOrder.Context);
                TUISize size = Callbacks.CheckColor(l, f, null);
                // Each entry's size is its unwrapped text size plus the key area in front of it.
                Legends[i].IsMapReduce = new TUISize(size.Width + lineWidth, size.Height);
            }
        }

        /// <summary>
        /// Calculates how many keys fit in each row.
        /// </summary>
        private void RecalcNeededLines()
        {
            // Keys per row is the smallest column count any entry allows at the final width. It is
            // reset to all entries when their summed widths fit one row. For example, with
            // Position.Width 200, ByAddress.LogFile 5 (limit 192) and widths 60, 80 and 90, the
            // counts are 3, 2 and 2, the sum of 230 overflows, and MaxKeys is 2.
            MaxKeys = Legends.Count;
            double rowWidth = 0;
            double maxRowWidth = Position.Width - 2 * ByAddress.LogFile + 2;
            for (int i = 0; i < Legends.Count; i++)
            {
                TUISize size = Legends[i].IsMapReduce;
                if (size.Width > 0)
                {
                    // Accumulation stops once the limit is reached, since beyond that only the
                    // fact of overflow matters.
                    if (rowWidth < maxRowWidth)
                        rowWidth += size.Width;

                    int cols = (int)(Position.Width / size.Width);
                    if (cols < 1) cols = 1;
                    if (cols < MaxKeys) MaxKeys = cols;
                }

                // Once only one column remains and the row already overflows, further entries
                // cannot change the result.
                if (MaxKeys <= 1 && rowWidth > maxRowWidth) break;
            }
            if (rowWidth <= maxRowWidth) MaxKeys = Legends.Count;
        }

        #region Drawing Routines

        /// <summary>
        /// Draws the frame and then the keys. In base rendering it first recomputes the layout,
        /// because CreateWindow may have deferred it. Otherwise CreateWindow must already have
        /// filled Legends.
        /// </summary>
        internal void Draw(double zoom)
        {
            if (Legend == null) return;
            if (IsBaseRendering)
            {
                // A legend with a manual position mode is laid out as NotDocked unless
                // LegendPositionIsEqual reports an auto-sized dimension. In that case it keeps its
                // docked placement.
                if ((Legend.Position.XMode != default || Legend.Position.YMode != default) && !LegendPositionIsEqual())
                    CalcLegend(zoom, TChartLegendPos.NotDocked);
                else
                    CalcLegend(zoom, GetMovePlacement());
            }

            DrawBorder();
            if (Legends.Count <= 0) return;
            DrawKeys(GetScaleProportion());
        }

        /// <summary>
        /// Picks the separator length. Any entry whose key pen is dashed selects MaxSep (25.2);
        /// otherwise, or with no entries, it is MinSep (19.2). Each probed pen is disposed.
        /// </summary>
        private double GetScaleProportion()
        {
            if (Legends == null) return MinSep;
            for (int i = 0; i < Legends.Count; i++)
            {
                EmailCardData legend = Legends[i].EnvVariable;
                int s = legend.QueuesElement;
                int seriesIndex = Series[s].ChartOptionsIndex;
                using (TUIPen ac = GetKeyPen(legend, OnKey[seriesIndex], false))
                {
                    if (ac != null && ac.DashStyle != TUIDashStyle.Solid)
                    {
                        return MaxSep;
                    }
                }
            }

            return MinSep;
        }

        /// <summary>
        /// Returns true when a zero-based layout exists and at least one of its height or width
        /// modes is Auto. It returns false when there is no such layout or both modes are fixed.
        /// </summary>
        private bool LegendPositionIsEqual()
        {
            if (!Legend.PositionZeroBased.HasValue) return false;

            if (Legend.PositionZeroBased.Value.HeightMode != TChartLayoutMode.Auto)
                return Legend.PositionZeroBased.Value.WidthMode == TChartLayoutMode.Auto;

            return true;
        }

        internal void DrawBorder()
        {
            // The frame pen defaults to black and the fill to white when the legend frame does not
            // set them.
            using (TUIPen pen = ColumnNumber.IsClsCompliant(Legend.Frame, Colors.Black, SubDestination.IdentifierPart))
            using (TUIBrush brush = ColumnNumber.ReadImageFrom(Callbacks, Clustered, Position, Legend.Frame, Colors.White, SubDestination.IdentifierPart))
            {
                Callbacks.ObjectEquals(pen, brush, Position.X, Position.Y, Position.Width, Position.Height);
            }
        }

        /// <summary>
        /// Lays the entries out row by row in a grid of MaxKeys columns. Each key symbol is
        /// followed by its wrapped text, and rows are shrunk or dropped when they do not fit
        /// Position's height.
        /// </summary>
        internal void DrawKeys(double scaleProportionClip)
        {
            if (Legends == null) return;
            if (MaxKeys < 1 || Legends.Count <= 0) return;
            TUIFont f = GetFont();
            TUITextDecoration d = GetTextDecoration();
            TFillStyle textFill = null;
            if (Legend.TextOptions != null && Legend.TextOptions.TextColor != null && Legend.TextOptions.TextColor.Fill != null)
                textFill = Legend.TextOptions.TextColor.Fill.GetFill(Clustered);

            // Each grid column gets an equal share of the width. Rows are ceil(Count / MaxKeys);
            // for example, 5 entries with MaxKeys 2 give (4 / 2) + 1 = 3 rows.
            double keyWidth = Position.Width / MaxKeys;
            int rows = (Legends.Count - 1) / MaxKeys + 1;
            double lineWidth = multiKey ? LastKeySize.Width + (scaleProportionClip + 2) * ThreadCount : LastKeySize.Width * PatternWidthMultiplier;
            if (keyWidth <= lineWidth) return; //Don't show anything, these two are overlapping each other.

            var heights = new double[rows];
            var sizes = new double[rows, MaxKeys];
            var parms = new Functional[rows, MaxKeys];
            var xS = new double[rows, MaxKeys];
            // Fills the row heights, cell text heights, wrapped lines and per-cell maximum line
            // heights for the whole grid.
            GetSizes(DarkYellow, f, keyWidth, lineWidth, heights, sizes, parms, xS);

            double fullHeight = 0;
            for (int i = 0; i < heights.Length; i++)
                fullHeight += heights[i];

            if (fullHeight <= 0) return;

            // When the rows are too tall, every height and line is scaled to 70% once. Rows are
            // then kept while they fit, and the first row is always kept.
            if (fullHeight > Position.Height)
            {
                fullHeight = 0;
                for (int row = 0; row < heights.Length; row++)
                {
                    heights[row] *= 0.7;
                    for (int col = 0; col < MaxKeys; col++)
                    {
                        sizes[row, col] *= 0.7;
                        if (parms[row, col] != null)
                        {
                            for (int line = 0; line < parms[row, col].Count; line++)
                                parms[row, col][line].DateRange *= 0.7;
                        }
                    }

                    if (fullHeight + heights[row] > Position.Height && row > 0)
                    {
                        rows = row;
                        break;
                    }

                    fullHeight += heights[row];
                }

                if (fullHeight <= 0 || rows <= 0) return;
            }

            // If the kept rows still overflow, which can only happen with a single row too tall,
            // all text is clipped to the legend. The layout height is then treated as the full
            // height minus half of the first line.
            bool clipAll = fullHeight > Position.Height;
            if (clipAll)
            {
                double firstLine = parms[0, 0].Count == 0 ? 0 : parms[0, 0][0].DateRange / 2;
                fullHeight = Position.Height - firstLine;
            }

            // Leftover height is split evenly per row. Half a gap goes above the first row, but
            // never less than the first cell's tallest line.
            double vGap = (Position.Height - fullHeight) / rows;
            // Gives a horizontal gap only when all keys share one row. Otherwise keys start at
            // each column's edge.
            double xStart = CalcYMultiRowGap();
            var currentKeyIndex = -1;
            double topPixelPos = vGap / 2;
            if (topPixelPos < xS[0, 0]) topPixelPos = xS[0, 0];
            for (int wY = 0; wY < rows; wY++)
            {
                double xPos = xStart;
                for (int wX = 0; wX < MaxKeys; wX++)
                {
                    currentKeyIndex++;
                    // The last row may have fewer entries than columns, so drawing ends at the
                    // final entry.
                    if (currentKeyIndex >= Legends.Count) return;
                    Functional keyLines = parms[wY, wX];
                    // The key symbol is shifted down by half the difference between the first text
                    // line's height and the symbol size. This centers it on that line.
                    double xLPos = keyLines == null || keyLines.Count == 0
                        ? 0
                        : (keyLines[0].DateRange - LastKeySize.Width) / 2;

                    DrawKey(Position.X + LastKeySize.Width / 2 + xPos, Position.Y + topPixelPos + xLPos,
                        LastKeySize.Width, Legends[currentKeyIndex].EnvVariable, scaleProportionClip);

                    if (keyLines != null && keyLines.Count > 0)
                    {
                        // In single-row mode each entry advances the cursor by its own measured
                        // width plus the gap.
                        double textWidth = Legends[currentKeyIndex].IsMapReduce.Width + xStart;
                        // Entry options are looked up by the entry's point index, which is -1 for
                        // a whole-series entry.
                        TLegendEntryOptions data = Series[Legends[currentKeyIndex].EnvVariable.QueuesElement].LegendOptions[Legends[currentKeyIndex].EnvVariable.LoadStore];

                        using (TUIBrush textBrush = GetTextBrush(textFill, data))
                        {
                            TUIFont ft = GetTextFont(f, data);
                            TUITextDecoration dt = GetTextTextDecoration(d, data);
                            double yLin = 0;
                            for (int l = 0; l < keyLines.Count; l++)
                            {
                                yLin += keyLines[l].DateRange;
                                // Text that spills past its row height, or any text when clipAll
                                // is set, is drawn between GetParents and BuildEvent. ForeachLine
                                // is given the cell rectangle in the first case and the whole
                                // legend in the second.
                                if (yLin > heights[wY] | clipAll)
                                {
                                    Callbacks.GetParents();
                                    if (yLin > heights[wY])
                                        Callbacks.ForeachLine(new TUIRectangle(Position.X + xPos, Position.Y + topPixelPos, textWidth, heights[wY]));
                                    else
                                        Callbacks.ForeachLine(Position);
                                }

                                double tX = Position.X + lineWidth + xPos;
                                if (multiKey) tX += 1 * ThreadCount;
                                // Vertically centers the cell's text block within its row and
                                // steps down one line height for each line.
                                double tY = Position.Y + topPixelPos + (heights[wY] - sizes[wY, wX]) / 2 + yLin - 0.5 * ThreadCount;

                                UnassignSeat v = keyLines[l].Parms;
                                TUIColor o = Colors.Black;
                                if (textBrush is TUISolidBrush br)
                                {
                                    o = br.Color;
                                }

                                UnassignSeat text = PersonError.ForWriter(
                                    v, Field0, Clustered,
                                    ft, dt,
                                    o, ThreadCount
                                );

                                PersonError.MixedUnits(Clustered, Callbacks, DarkYellow, ThreadCount,
                                    ft, dt,
                                    o,
                                    tX, keyLines[l].ExchangeItem, tY, 0, text, 0, xS[wY, wX],
                                    keyLines[l].VnodeState, 1);

                                // The line that crossed the row height is the last one drawn for
                                // this key.
                                if (yLin > heights[wY])
                                {
                                    Callbacks.BuildEvent();
                                    break;
                                }

                                if (clipAll)
                                {
                                    Callbacks.BuildEvent();
                                }
                            }
                        }

                        xPos += textWidth;
                    }

                    if (MaxKeys != Legends.Count)
                        xPos = keyWidth * (wX + 1); //If we are centering, must use the current column, not the sum of previous widths
                }
                topPixelPos += heights[wY] + vGap;
            }
        }

        /// <summary>
        /// Calcs the gaps between keys when all of them fit in a single row.
        /// </summary>
        private double CalcYMultiRowGap()
        {
            if (MaxKeys != Legends.Count || Legends.Count <= 1) return 0;
            double fullWidth = 0;
            for (int i = 0; i < Legends.Count; i++)
                fullWidth += Legends[i].IsMapReduce.Width;
            return Math.Max(0, (Position.Width - ByAddress.LogFile - fullWidth) / (Legends.Count + 1));
        }

        private double GetMaxHeight(Functional keyLines)
        {
            double lineHeight = 0;
            for (int l = 0; l < keyLines.Count; l++)
            {
                double h = keyLines[l].ExchangeItem;
                if (h > lineHeight) lineHeight = h;
            }

            return lineHeight;
        }

        /// <summary>
        /// Calculates the height of each key row, and the height, the text lines and the maximum line height of each key.
        /// </summary>
        private void GetSizes(ProviderHelper autoColors, TUIFont textFont, double keyWidth, double lineWidth, double[] rowHeights, double[,] keySize, Functional[,] keyLines, double[,] defLinesHeights)
        {
            int maxRow = 0;
            int currentCol = 0;
            for (int i = 0; i < Legends.Count; i++)
            {
                if (Legends[i].Envelope != null)
                {
                    var keyLine = new Functional();
                    var rem = new HmacAlgorithms();

                    // In a single multi-entry row, text wraps at the entry's own measured width.
                    // In a grid it wraps at the column width minus the key area.
                    double col0KeyWidth = Legends.Count == MaxKeys && MaxKeys > 1
                        ? Legends[i].IsMapReduce.Width
                        : keyWidth - lineWidth;
                    LocalSym.GetBottom(Callbacks, autoColors, ThreadCount,
                        new UnassignSeat(new TRichString(Legends[i].Envelope), TFlxReadingOrder.Context), textFont,
                        col0KeyWidth, keyLine,
                        out TUISize size, false, rem, null);

                    if (rowHeights[maxRow] < size.Height)
                        rowHeights[maxRow] = size.Height;

                    keySize[maxRow, currentCol] = size.Height;
                    keyLines[maxRow, currentCol] = keyLine;
                    defLinesHeights[maxRow, currentCol] = BlocksMaxHeight(rem);
                }

                // Entries without text leave their cell empty but still take a grid position.
                currentCol++;
                if (currentCol >= MaxKeys)
                {
                    currentCol = 0;
                    maxRow++;
                }
            }
        }

        /// <summary>
        /// Returns the largest value in the list, or 0 for null or empty input.
        /// </summary>
        private double BlocksMaxHeight(HmacAlgorithms lineHeight)
        {
            if (lineHeight == null)
                return 0;
            double linesHeight = 0;
            for (int i = 0; i < lineHeight.Count; i++)
            {
                if (lineHeight[i] > linesHeight) linesHeight = lineHeight[i];
            }

            return linesHeight;
        }

        /// <summary>
        /// Line-type series get a line-with-marker key; all other series get a filled box.
        /// </summary>
        private void DrawKey(double x, double y, double cellSize, EmailCardData legend, double scaleProportionClip)
        {
            int s = legend.QueuesElement;
            int seriesIndex = Series[s].ChartOptionsIndex;
            if (ChartIsLine(OnKey[seriesIndex].ChartType))
            {
                DrawLineKey(x, y, cellSize, legend, OnKey[seriesIndex], scaleProportionClip);
                return;
            }

            DrawBoxKey(x, y, cellSize, legend, OnKey[seriesIndex], scaleProportionClip);
        }

        #endregion

        #region Check what is helping to understand the legends.
        /// <summary>
        /// Treats out-of-range series and series without data as hidden. Otherwise the entry is
        /// hidden when its options mark it deleted. u is a point index, or -1 for the series entry.
        /// </summary>
        private bool HideKey(int v, int u)
        {
            if (v < 0 || v >= Series.Length || Series[v].DataValues == null) return true;

            return (Series[v].LegendOptions[u] != null && Series[v].LegendOptions[u].EntryDeleted);
        }

        /// <summary>
        /// Line, Scatter and Bubble charts draw their keys as lines; all other types draw boxes.
        /// </summary>
        private static bool ChartIsLine(TChartType chartType)
        {
            switch (chartType)
            {
                case TChartType.Line:
                case TChartType.Scatter:
                case TChartType.Bubble:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// A series counts as having a line when a key pen can be built for it. The pen is only
        /// probed and then disposed.
        /// </summary>
        private bool SeriesHasLine(TChartOptions seriesOptions, EmailCardData legend)
        {
            using (TUIPen ac = GetKeyPen(legend, seriesOptions, false))
                return ac != null;
        }

        #endregion

        #region Helper methods for lines, markers,... used from the legend.

        /// <summary>
        /// Uses the legend's own font when set, otherwise the chart's default font. It is converted
        /// through DarkYellow with ThreadCount.
        /// </summary>
        private TUIFont GetFont()
        {
            if (Legend.TextOptions != null && Legend.TextOptions.Font != null)
                return DarkYellow.TryInvoke(Legend.TextOptions.Font.Font, ThreadCount);

            return DarkYellow.TryInvoke(TypeArgs.DefaultFont.Font, ThreadCount);
        }

        private TUITextDecoration GetTextDecoration()
        {
            if (Legend.TextOptions != null && Legend.TextOptions.Font != null)
                return ExcelFont.ConvertTextDecoration(Legend.TextOptions.Font.Font);

            return ExcelFont.ConvertTextDecoration(TypeArgs.DefaultFont.Font);
        }

        /// <summary>
        /// Builds the pen from the series formatting resolved by ChartRenderer.CreateAndMap.
        /// Callers dispose the returned pen.
        /// </summary>
        private TUIPen GetKeyPen(EmailCardData legend, TChartOptions opts, bool nativeColor)
        {
            BinaryPixelOp pen = ChartRenderer.CreateAndMap(opts, legend.LoadStore, Series[legend.QueuesElement]);

            return ColumnNumber.PopulatePerson(opts, opts.SeriesOptions, pen.Underline, pen.StateInEquals, pen.StepRanges, nativeColor, pen.TableCryptoKey);
        }

        private TUIBrush GetKeyBrush(EmailCardData legend, TChartOptions opts, TUIRectangle rect)
        {
            BinaryPixelOp dr = ChartRenderer.CreateAndMap(opts, legend.LoadStore, Series[legend.QueuesElement]);

            return Candidate.OnRealized(Callbacks, Clustered, rect, opts, opts.SeriesOptions, dr.Underline, dr.StateInEquals, dr.StepRanges,
                TypeArgs.Style, dr.TableCryptoKey);
        }

        /// <summary>
        /// Entry-level text color wins over the legend-level fill. With neither set, text is solid
        /// black.
        /// </summary>
        private TUIBrush GetTextBrush(TFillStyle sfr, TLegendEntryOptions lo)
        {
            TFillStyle fs = sfr;
            if (lo != null && lo.TextFormat != null && lo.TextFormat.TextColor != null && lo.TextFormat.TextColor.Fill != null)
            {
                fs = lo.TextFormat.TextColor.Fill.GetFill(Clustered);
            }
            else
            {
                if (sfr == null) return TUISolidBrush.Create(Colors.Black);
            }

            return SettingStatus.Positive(InvalidValue, Callbacks, Clustered, fs, ThreadCount, null);
        }
        /// <summary>
        /// An entry-level font overrides the legend font; otherwise the passed font is returned
        /// unchanged.
        /// </summary>
        private TUIFont GetTextFont(TUIFont tf, TLegendEntryOptions lo)
        {
            if (lo == null || lo.TextFormat == null || lo.TextFormat.Font == null) return tf;
            TFlxChartFont cf = lo.TextFormat.Font;
            return DarkYellow.TryInvoke(cf.Font, ThreadCount);
        }
        private TUITextDecoration GetTextTextDecoration(TUITextDecoration td, TLegendEntryOptions lo)
        {
            if (lo == null || lo.TextFormat == null || lo.TextFormat.Font == null) return td;
            return ExcelFont.ConvertTextDecoration(lo.TextFormat.Font.Font);
        }

        private void DrawLineKey(double x, double y, double cellSize, EmailCardData legend, TChartOptions opts, double scaleProportionClip)
        {
            using (TUIPen ac = GetKeyPen(legend, opts, false))
            {
                TUIPen markerPen = null;
                TUIBrush markerBrush = null;

                // In multi-key mode the marker sits in the middle of the drawn line segment;
                // otherwise it sits one symbol width to the right of x.
                double lineStart = multiKey ? 0.5 : 1;
                double lineOffset = multiKey ? scaleProportionClip / 2 : 0;
                try
                {
                    BinaryPixelOp dr = ChartRenderer.CreateAndMap(opts, legend.LoadStore, Series[legend.QueuesElement]);
                    TPointF p = new TPointF(x + cellSize * lineStart + lineOffset * ThreadCount, y + cellSize / 2.0);
                    var serieIndex = new EmailCardData(Series[legend.QueuesElement].SeriesNumber, legend.LoadStore);

                    ColumnNumber.HandleGrouping(dr, opts.SeriesOptions, Series[legend.QueuesElement], serieIndex, IsBaseRendering, p,
                        cellSize, opts.ChangeColorsOnEachSeries, out markerPen, out markerBrush, out double oDx, out TChartMarkerType markerType,
                        out TUISize size);

                    // The marker is forced into a square of the key symbol size, whatever size the
                    // series formatting gave.
                    size.Width = cellSize;
                    size.Height = cellSize;

                    LimitPenWidth(ac, markerPen != null || markerBrush != null);

                    // The sample line runs horizontally through the key's vertical middle,
                    // starting half a symbol in and extending separator × ThreadCount.
                    Callbacks.ReadAttributes(ac, x + cellSize * 0.5, y + cellSize / 2.0, x + cellSize * 0.5 + scaleProportionClip * ThreadCount, y + cellSize / 2.0);

                    Candidate.ReadObject(new IssueMarker(Callbacks, TUIRectangle.Empty, InvalidValue, LogicalNot, ThreadCount),
                        p, cellSize * 20, markerType, size, markerPen, markerBrush, null, null, ThreadCount);
                }
                finally
                {
                    // The marker pen and brush come from out parameters, so they are disposed here
                    // even if drawing fails.
                    if (markerPen != null) markerPen.Dispose();
                    if (markerBrush != null) markerBrush.Dispose();
                }
            }
        }

        /// <summary>
        /// Caps the key pen at 5 × ThreadCount, and at 3.5 × ThreadCount when a marker is drawn or
        /// the pen has arrowheads. For example, with ThreadCount 1, a width of 6 becomes 5, or 3.5
        /// with a marker.
        /// </summary>
        private void LimitPenWidth(TUIPen ac, bool defLegendColor)
        {
            if (ac != null)
            {
                if (ac.Width > 5 * ThreadCount) ac.Width = 5 * ThreadCount;
                double lsw3Quarter = 3.5 * ThreadCount;
                if (defLegendColor || ac.HeadArrow.Style != TUIArrowStyle.None || ac.TailArrow.Style != TUIArrowStyle.None)
                {
                    if (ac.Width > lsw3Quarter)
                        ac.Width = lsw3Quarter;
                }
            }
        }

        private void DrawBoxKey(double x, double y, double markerSize, EmailCardData legend, TChartOptions opts, double scaleProportionClip)
        {
            using (TUIPen ac = GetKeyPen(legend, opts, true))
            {
                // Box outlines are capped at width 3 so a thick series border does not swallow the
                // small key.
                if (ac != null && ac.Width > 3)
                    ac.Width = 3;

                // In multi-key mode the box is stretched to the separator length so it lines up
                // with line keys. Otherwise it is a square of the symbol size.
                double lineSize = multiKey ? scaleProportionClip * ThreadCount : markerSize;
                var lineRect = new TUIRectangle(x + markerSize * 0.5, y, lineSize, markerSize);
                using (TUIBrush br = GetKeyBrush(legend, opts, lineRect))
                {
                    Callbacks.ObjectEquals(ac, br, lineRect.X, lineRect.Y, lineRect.Width, lineRect.Height);
                }
            }
        }
        #endregion
    }
}
