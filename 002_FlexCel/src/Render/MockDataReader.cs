/*
 * Lays out and draws a chart legend: it builds one entry per series, or one per data point of the
 * first series when jobList.ValidHmac is set, measures each entry's text plus marker space, and
 * places the legend rectangle according to the legend's placement. Layout runs through
 * CalcLegendRect, which fills entries, sizes them, sets result and then the column count. Drawing
 * through GetJobDetail relies on that state: it paints the frame over result, then lays entries
 * out row by row with a line or box marker in front of each. WriteBySize or GetJobDetail must run
 * before ForMethod returns a meaningful rectangle.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class MockDataReader: MasterWithList
    {
        /// <summary>
        /// Default length, in logical units, of the line drawn in a legend marker when no entry's
        /// series uses a dashed pen.
        /// </summary>
        public const double FileSearch = 19.2;
        /// <summary>
        /// Marker line length used instead of FileSearch when any entry's series pen is dashed.
        /// </summary>
        private const double DashedLineWidth = 25.2;
        /// <summary>
        /// When no series line is drawn, each entry reserves this many marker widths before its
        /// text, e.g. a marker 8 wide reserves 20.
        /// </summary>
        private const double MarkerWidthFactor = 2.5;

        /// <summary>
        /// Null means there is no legend, and every layout method then yields an empty rectangle.
        /// </summary>
        private readonly FlexCel.Core.TChartLegend chartLegend;
        /// <summary>
        /// Indexed by the series part (ValidPassword) of each entry's PropertyCase.
        /// </summary>
        private readonly FlexCel.Core.ChartSeries[] chartSeries;
        /// <summary>
        /// Built by CalcLegendRect; each entry's IntentProperty holds its measured size (text plus
        /// marker space), which the later layout steps read.
        /// </summary>
        private EnumerableShim entries;
        /// <summary>
        /// The legend rectangle; ForMethod returns it and GetJMCStatus and MyEquals draw inside it.
        /// </summary>
        private TUIRectangle result;

        /// <summary>
        /// Set by BuildLegendEntries when any legend series has a line pen; it switches the marker
        /// space from a square to a line plus marker.
        /// </summary>
        public bool CorModule;
        /// <summary>
        /// Number of columns the entries are drawn in; CalcEntrySizes resets it to the entry count
        /// and SetColumnCount narrows it.
        /// </summary>
        private int totalColumns;

        /// <summary>
        /// Size of the letter "a" in the legend font, used as the side of every marker.
        /// </summary>
        private TUISize markerSize;
        private readonly bool overlapOtherNodes;
        /// <summary>
        /// Supplies the per-point mode flag (ValidHmac) and the per-point style lookup
        /// (ImportedType) used for pens and brushes.
        /// </summary>
        [Borrower]
        private readonly CommandScript jobList;

        internal MockDataReader(BooleanExpr owner, ExcelFile workbook, OrderStatus status, ExcelChart chart, TUIRectangle chartRect, TUIRectangle plotRect, ChartSeries[] series, InputModel fontData, double scale, TChartOptions[] options, bool overlapOtherNodes, bool firstOption, bool secondOption, CommandScript jobList) :
            base(owner, workbook, status, chart, chartRect, plotRect, chartRect, fontData, scale, options, firstOption, secondOption)
        {
            // The legend is read from SnException, not from the chart argument, and may be null.
            chartLegend = SnException.GetChartLegend();
            chartSeries = series;
            this.overlapOtherNodes = overlapOtherNodes;
            this.jobList = jobList;
        }

        /// <summary>
        /// Returns an empty rectangle until WriteBySize or GetJobDetail has computed one.
        /// </summary>
        internal TUIRectangle ForMethod()
        {
            return result;
        }

        /// <summary>
        /// The double argument is the vertical space already taken at the top of the chart area;
        /// the fixed and horizontal layouts add it to the top and subtract it from the available
        /// height.
        /// </summary>
        internal void WriteBySize(double chartRect)
        {
            if (chartLegend == null) { result = new TUIRectangle(0, 0, 0, 0); return; }

            // An overlapping legend gets no reserved area here; GetJobDetail computes its
            // rectangle when it draws.
            if (overlapOtherNodes && chartLegend.CanOverlapWithChart)
            {
                result = new TUIRectangle(0, 0, 0, 0); return; //will set the size later.
            }
            CalcLegendRect(chartRect, chartLegend.Placement);
        }

        internal TChartLegendPos ParseOn()
        {
            if (chartLegend == null) return TChartLegendPos.NotDocked;
            if (chartLegend.Placement == TChartLegendPos.NotDocked) return TChartLegendPos.NotDocked;
            return chartLegend.Placement;
        }

        /// <summary>
        /// Order matters: entries must exist before GetMarkerLineWidth inspects their pens and
        /// before CalcEntrySizes measures them, and result must be set before SetColumnCount
        /// divides its width.
        /// </summary>
        private void CalcLegendRect(double chartRect, TChartLegendPos layout)
        {
            if (chartLegend == null) { result = new TUIRectangle(0, 0, 0, 0); return; }
            entries = BuildLegendEntries(SystemLogger);
            CalcEntrySizes(GetMarkerLineWidth());

            switch (layout)
            {
                case TChartLegendPos.Bottom:
                    GetHorLegendSize(false, chartRect);
                    break;

                case TChartLegendPos.Corner:
                    GetFixedLegendSize(chartLegend.Placement, chartRect);
                    break;

                case TChartLegendPos.Top:
                    GetHorLegendSize(true, chartRect);
                    break;

                case TChartLegendPos.Right:
                    GetFixedLegendSize(chartLegend.Placement, chartRect);
                    break;

                case TChartLegendPos.Left:
                    GetFixedLegendSize(chartLegend.Placement, chartRect);
                    break;

                case TChartLegendPos.NotDocked:
                default:
                    // A free-floating legend is first sized as if docked on the right (or at its
                    // own placement), then that top-left corner is handed to the manual layout:
                    // PositionZeroBased relative to NLogLogger when present, otherwise Position
                    // relative to ResultBar.
                    GetFixedLegendSize(chartLegend.Placement == TChartLegendPos.NotDocked ? TChartLegendPos.Right : chartLegend.Placement, chartRect);
                    var topLeft = new TPointF(result.Left, result.Top);
                    if (chartLegend.PositionZeroBased.HasValue)
                    {
                        result = chartLegend.PositionZeroBased.Value.CalcRect(topLeft, NLogLogger);
                    }
                    else
                    {
                        result = chartLegend.Position.CalcRect(topLeft, ResultBar);
                    }
                    break;
            }
            SetColumnCount();

        }

        /// <summary>
        /// Places a vertical legend on the right, left or corner; the double argument is the space
        /// taken at the top.
        /// </summary>
        private void GetFixedLegendSize(TChartLegendPos kindOfLayout, double rightMost)
        {
            double width, maxHeight;
            GetMaxSizes(out width, out maxHeight);
            // When no entry has any width, the legend takes no area, at its own edge.
            if (width == 0) { result = new TUIRectangle(kindOfLayout == TChartLegendPos.Left ? NLogLogger.Left : NLogLogger.Right, NLogLogger.Top, 0, 0); return; }

            double height;
            // Example: an area 300 wide and a widest entry of 150 gives a width of 100, and the
            // height is recomputed with the texts wrapped to that width.
            if (width > NLogLogger.Width / 3) //If they put the legend on the right or left, and it is too wide, it won't fit.
            {
                width = NLogLogger.Width / 3; //We will just give it 1/3 of the horizontal space, and check that it fits vertically.
                height = CalcVertLegendHeight(width);
            }
            else height = Math.Ceiling(entries.Count * 1.0) * (maxHeight + EndColumn.Results);

            // Caps the height so the legend fits between the top offset and a SendQueueSize margin
            // at each end.
            if (height > NLogLogger.Height - EndColumn.SendQueueSize * 2 - rightMost) height = NLogLogger.Height - EndColumn.SendQueueSize * 2 - rightMost;

            double gcd = width;

            switch (kindOfLayout)
            {
                case TChartLegendPos.Corner:
                    double addHeight = 0;
                    // A corner legend taller than a third of the area is pushed down by one more
                    // SendQueueSize margin.
                    if (height > NLogLogger.Height / 3 ) addHeight += EndColumn.SendQueueSize;
                    result = new TUIRectangle(NLogLogger.Right - gcd - EndColumn.SendQueueSize - EndColumn.SizeOnDisk, NLogLogger.Top + EndColumn.SendQueueSize + rightMost + addHeight, gcd + EndColumn.SizeOnDisk, height);
                    break;

                case TChartLegendPos.Right:
                    // Right-aligned with a SendQueueSize margin, its width padded by SizeOnDisk,
                    // and centred vertically in the space below the top offset.
                    result = new TUIRectangle(NLogLogger.Right - gcd - EndColumn.SendQueueSize - EndColumn.SizeOnDisk, (NLogLogger.Top + rightMost + NLogLogger.Bottom - height) / 2, gcd + EndColumn.SizeOnDisk, height);
                    break;

                case TChartLegendPos.Left:
                    result = new TUIRectangle(NLogLogger.Left + EndColumn.SendQueueSize, (NLogLogger.Top + rightMost + NLogLogger.Bottom - height) / 2, gcd + EndColumn.SizeOnDisk, height);
                    break;
            }
        }

        /// <summary>
        /// Wraps each entry's text to legendWidth with ConstantFold.SetupFixtures and sums the
        /// wrapped heights plus Results per entry; entries with null text add nothing.
        /// </summary>
        private double CalcVertLegendHeight(double legendWidth)
        {
            TUIFont font = CreateFont();
            double ret = 0;

            for (int i = 0; i < entries.Count; i++)
            {
                if (entries[i].OrElse == null) continue;
                AARole lines = new AARole();
                ToolBarLabel lineWidths = new ToolBarLabel();
                TUISize txtSize;

                ConstantFold.SetupFixtures(Nominator, Inflight, ArrayAccess, new NodeType(new TRichString(entries[i].OrElse), TFlxReadingOrder.Context), font, legendWidth, lines, out txtSize, false, lineWidths, null);
                ret += txtSize.Height + EndColumn.Results;
            }

            return ret;
        }

        //Calculates the maximum size the legend should occupy in logical units.
        private void GetMaxSizes(out double width, out double height)
        {
            // Width and height are maxima taken separately, so they may come from different
            // entries; with no entries both stay 0.
            width = 0;
            height = 0;
            for (int i = 0; i < entries.Count; i++)
            {
                double w = entries[i].IntentProperty.Width;
                if (w > width) width = w;
                double h = entries[i].IntentProperty.Height;
                if (h > height) height = h;
            }
        }


        /// <summary>
        /// Tries a single row first and falls back to an equal-cell grid; the result is centred
        /// horizontally with SizeOnDisk padding on each side and Results added as vertical padding.
        /// </summary>
        private void GetHorLegendSize(bool isTop, double rightMost)
        {
            double maxWidth, contentHeight;
            if (!FitsInOneLine(out maxWidth, out contentHeight)) CalcMultiLineSize(out maxWidth, out contentHeight);
            // At the top the legend sits below the offset plus a margin; at the bottom it sits
            // above a margin from the bottom edge.
            double top = isTop ? NLogLogger.Top + rightMost + EndColumn.SendQueueSize : NLogLogger.Bottom - contentHeight - EndColumn.Results - EndColumn.SendQueueSize;

            result = new TUIRectangle((NLogLogger.Left + NLogLogger.Right - maxWidth) / 2 - EndColumn.SizeOnDisk, top, maxWidth + 2 * EndColumn.SizeOnDisk, contentHeight + EndColumn.Results);
        }

        /// <summary>
        /// Checks whether all entries fit in one row within 91% of the area width; the width and
        /// height it reports are those of the row built so far.
        /// </summary>
        private bool FitsInOneLine(out double width, out double height)
        {
            width = 0;
            double contentWidth = 0;
            height = 0;
            double maxHeight = 0;

            // The loop runs one step past the last entry, adding width 0, so the final row is
            // closed by the same branch that handles an overflow.
            for (int i = 0; i <= entries.Count; i++)
            {
                double con = 0;
                if (i < entries.Count)
                {
                    if (entries[i].IntentProperty.Height > maxHeight) maxHeight = entries[i].IntentProperty.Height;
                    con = entries[i].IntentProperty.Width;
                }

                // Example: an area 200 wide gives a limit of 182; entries 60, 60 and 70 reach 120
                // and then 190, so it returns false at the third entry.
                if (contentWidth + con > NLogLogger.Width * 0.91 || i == entries.Count)
                {
                    if (contentWidth > width) width = Math.Min(contentWidth, NLogLogger.Width * 0.91);
                    height += maxHeight;
                    return i == entries.Count;
                }

                contentWidth += con;
            }

            return true;
        }

        /// <summary>
        /// Lays entries out in equal cells the size of the widest and tallest entries.
        /// </summary>
        private void CalcMultiLineSize(out double width, out double height)
        {
            double maxWidth, maxHeight;
            GetMaxSizes(out maxWidth, out maxHeight);
            if (maxWidth == 0) { width = 0; height = 0; return; }
            // Example: a width of 200 gives 182 usable; a widest entry of 50 gives 3 columns, a
            // width of 150, and 7 entries need ceil(7/3) = 3 rows of maxHeight.
            double columns = (int)Math.Floor(NLogLogger.Width * 0.91 / maxWidth);
            if (columns < 1) columns = 1;
            width = columns * maxWidth;
            height = Math.Ceiling(entries.Count / columns) * maxHeight;
        }

        /// <summary>
        /// A series index out of range, or a series without data values, counts as deleted;
        /// otherwise the entry is deleted only when its LegendOptions entry exists and is marked
        /// EntryDeleted.
        /// </summary>
        private bool IsEntryDeleted(int series, int point)
        {
            if (series < 0 || series >= chartSeries.Length) return true;
            if (chartSeries[series].DataValues == null) return true;
            return chartSeries[series].LegendOptions[point] != null && chartSeries[series].LegendOptions[point].EntryDeleted;
        }

        /// <summary>
        /// True for chart types whose legend marker is drawn as a line with a symbol: line,
        /// scatter, bubble, and radar in Plain or Marker style; all others get a box marker in
        /// Initialize2.
        /// </summary>
        public static bool TestIfContext(TChartOptions UpVotes)
        {
            switch (UpVotes.ChartType)
            {
                case TChartType.Radar:
                    TRadarChartOptions radOptions = (TRadarChartOptions)UpVotes;
                    return radOptions.RadarStyle == TChartRadarStyle.Plain || radOptions.RadarStyle == TChartRadarStyle.Marker;

                case TChartType.Line:
                case TChartType.Scatter:
                case TChartType.Bubble:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The pen is created only to test whether the series draws a line, and is disposed
        /// straight away.
        /// </summary>
        private bool HasSeriesLine(TChartOptions options, PropertyCase position)
        {
            using (TUIPen pen = GetSeriesPen(position, options, false))
            {
                return pen != null;
            }
        }

        /// <summary>
        /// First decides CorModule from the series pens, then builds the entries; each entry stores
        /// its text with a series index and a point index, where point -1 stands for the whole
        /// series.
        /// </summary>
        private EnumerableShim BuildLegendEntries(TChartOptions[] options)
        {
            CorModule = false;
            int i, ser;
            if (jobList.ValidHmac)
            {
                // In per-point mode only the first series and options[0] decide whether lines are
                // drawn.
                if (TestIfContext(options[0]) && !IsEntryDeleted(0, -1))
                    if (HasSeriesLine(options[0], new PropertyCase(0, -1))) CorModule = true;
            }
            else
            {
                for (ser = 0; ser < chartSeries.Length; ser++)
                {
                    i = chartSeries[ser].ChartOptionsIndex;
                    if (TestIfContext(options[i]) && !IsEntryDeleted(ser, -1))
                        if (HasSeriesLine(options[i], new PropertyCase(ser, -1))) CorModule = true;
                }

            }

            if (jobList.ValidHmac)
            {
                EnumerableShim ret = new EnumerableShim();
                //Legends for fixed legends
                if (chartSeries.Length > 0 && chartSeries[0].DataValues != null)
                {
                    // Per-point mode: one entry per non-deleted data point of the first series,
                    // labelled with its formatted category value.
                    for (int i0 = 0; i0 < chartSeries[0].DataValues.Length; i0++)
                    {
                        if (IsEntryDeleted(0, i0)) continue;

                        // Without categories the label is the 1-based point number, e.g. point 0
                        // becomes "1"; points past the end of the category list are skipped.
                        if (chartSeries[0].CategoriesValues == null) ret.Add(new PInvokeInfo((i0 + 1).ToString(CultureInfo.CurrentCulture), 0, i0));
                        else
                        {
                            if (i0 >= chartSeries[0].CategoriesValues.Length) continue;
                            object val = chartSeries[0].CategoriesValues[i0];
                            string format = chartSeries[0].CategoriesFormats == null ? null : chartSeries[0].CategoriesFormats[i0];

                            string formatedValue = TFlxNumberFormat.FormatValue(val, format, ListenPrefixes);

                            ret.Add(new PInvokeInfo(formatedValue, 0, i0));
                        }
                    }
                }
                return ret;
            }

            //Legends for series.
            EnumerableShim ret2 = new EnumerableShim();
            // Series mode: one entry per non-deleted series, labelled with its title or a
            // generated series name.
            for (int i0 = 0; i0 < chartSeries.Length; i0++)
            {
                int index = i0;
                if (IsEntryDeleted(index, -1)) continue;

                ret2.Add(new PInvokeInfo(GetFieldSetter(chartSeries[index].TitleValue, chartSeries[index].SeriesNumber), i0, -1));
            }

            return ret2;
        }

        /// <summary>
        /// A null title becomes the localized series text followed by SeriesNumber + 1, e.g.
        /// SeriesNumber 2 gives "...3"; otherwise the title is converted by Native32.LastSearch2.
        /// </summary>
        internal static string GetFieldSetter(object InputCount, int ChildPopup)
        {
            if (InputCount == null) return FlxMessages.GetString(FlxMessage.TxtSeries) + (ChildPopup + 1).ToString(CultureInfo.CurrentCulture);
            return Native32.LastSearch2(InputCount);
        }

        /// <summary>
        /// Each entry's size is its widest '\n'-separated line plus the marker space, by the sum of
        /// its line heights.
        /// </summary>
        private void CalcEntrySizes(double lineWidth)
        {
            totalColumns = entries.Count;
            TUIFont font = CreateFont();
            markerSize = GetExpires(font);

            double extraWidth;
            // This marker space must match the spaces value computed in MyEquals, which uses the
            // same formula to place the text after the marker.
            if (CorModule) extraWidth = markerSize.Width + (lineWidth + 2) * ArrayAccess;
            else extraWidth = markerSize.Width * MarkerWidthFactor;

            for (int i = 0; i < entries.Count; i++)
            {
                string[] texts = entries[i].OrElse.Split('\n');
                double labelWidth = 0;
                double labelHeight = 0;

                foreach (string z in texts)
                {
                    NodeType format = new NodeType((TRichString)z, TFlxReadingOrder.Context);
                    TUISize txtSize = Nominator.IsDigit2(format, font, null);

                    if (txtSize.Width > labelWidth) labelWidth = txtSize.Width;
                    labelHeight += txtSize.Height;
                }

                entries[i].IntentProperty = new TUISize(labelWidth + extraWidth, labelHeight);
            }
        }

        /// <summary>
        /// Measures a single "a" in the given font, so markers scale with the legend text.
        /// </summary>
        public TUISize GetExpires(TUIFont Combiner)
        {
            NodeType display = new NodeType((TRichString)"a", TFlxReadingOrder.LeftToRight);
            return Nominator.TestAddressOf(display, Combiner, null);
        }

        /// <summary>
        /// Chooses the column count: if all entry widths together fit in the inner width,
        /// everything goes on one row; otherwise it takes the smallest floor(result.Width / entry
        /// width) over the entries, at least 1.
        /// </summary>
        private void SetColumnCount()
        {
            totalColumns = entries.Count;
            double totalWidth = 0;

            // Example: a result 100 wide with SizeOnDisk 5 gives 92; entries of 40, 40 and 40 sum
            // to 120, and floor(100 / 40) leaves 2 columns.
            double currentWidth = result.Width - 2 * EndColumn.SizeOnDisk + 2; //logical sizes can have a floating point error of 1 unit.

            for (int i = 0; i < entries.Count; i++)
            {
                FlexCel.Core.TUISize legendLabel = entries[i].IntentProperty;
                if (legendLabel.Width > 0)
                {
                    if (totalWidth < currentWidth)
                    {
                        totalWidth += legendLabel.Width;
                    }
                    int cols = (int)(result.Width / legendLabel.Width);		//legendLabel.Width is never zero here.
                    if (cols < 1) cols = 1;

                    if (cols < totalColumns) totalColumns = cols;
                }
                // Once only one column is possible and the row already overflows, further entries
                // cannot change the outcome.
                if (totalColumns <= 1 && totalWidth > currentWidth) break;
            }
            if (totalWidth <= currentWidth) totalColumns = entries.Count;

        }

        /// <summary>
        /// Drawing entry point; an overlapping legend gets its rectangle here, manually positioned
        /// when X or Y mode is not Auto and IsAutoLayout is false, otherwise docked at its
        /// placement.
        /// </summary>
        internal void GetJobDetail(double SavePalette)
        {
            if (chartLegend == null) return;

            if (overlapOtherNodes)
            {
                if ((chartLegend.Position.XMode != TChartLayoutMode.Auto || chartLegend.Position.YMode != TChartLayoutMode.Auto) && !IsAutoLayout())
                {
                    CalcLegendRect(SavePalette, TChartLegendPos.NotDocked);
                }
                else
                {
                    CalcLegendRect(SavePalette, ParseOn());
                }
            }
            GetJMCStatus();
            // The frame is drawn even when there are no entries; only the entries are skipped.
            if (entries.Count <= 0) return;

            MyEquals(GetMarkerLineWidth());
        }

        /// <summary>
        /// Returns DashedLineWidth as soon as any entry's series pen is not solid, otherwise
        /// FileSearch; also FileSearch before entries are built.
        /// </summary>
        private double GetMarkerLineWidth()
        {
            if (entries == null) return FileSearch;
            for (int i = 0; i < entries.Count; i++)
            {
                PropertyCase wp = entries[i].WindowInput;
                int serie = wp.ValidPassword;
                int index = chartSeries[serie].ChartOptionsIndex;
                using (TUIPen pen = GetSeriesPen(wp, SystemLogger[index], false))
                {
                    if (pen != null && pen.DashStyle != TUIDashStyle.Solid)
                        return DashedLineWidth;
                }
            }

            return FileSearch;
        }

        /// <summary>
        /// True only when a zero-based position exists and its height mode or its width mode is
        /// Auto.
        /// </summary>
        private bool IsAutoLayout()
        {
            if (!chartLegend.PositionZeroBased.HasValue) return false;
            if (chartLegend.PositionZeroBased.Value.HeightMode != TChartLayoutMode.Auto)
                return chartLegend.PositionZeroBased.Value.WidthMode == TChartLayoutMode.Auto;
            return true;
        }

        internal void GetJMCStatus()
        {
            // Border pen and background brush come from the legend frame, with Colors.Black and
            // Colors.White passed along with it, and both are disposed after the rectangle is
            // painted.
            using (TUIPen border = LineStart.GetStartLine(chartLegend.Frame, Colors.Black, StringExpr.Denominator))
            {
                using (TUIBrush background = LineStart.TestRemove(Nominator, ListenPrefixes, result, chartLegend.Frame, Colors.White, StringExpr.Denominator))
                {
                    Nominator.AssertPoint(border, background, result.X, result.Y, result.Width, result.Height);
                }
            }
        }

        /// <summary>
        /// Draws the entries row by row into totalColumns cells of equal width; the argument is the
        /// marker line length.
        /// </summary>
        internal void MyEquals(double Flushes)
        {
            if (entries == null) return;

            if (totalColumns < 1 || entries.Count <= 0) return;

            TUIFont font = CreateFont();
            TUITextDecoration alignment = CreateTextDecoration();
            TFillStyle fill = null;
            if (chartLegend.TextOptions != null && chartLegend.TextOptions.TextColor != null && chartLegend.TextOptions.TextColor.Fill != null)
            {
                fill = chartLegend.TextOptions.TextColor.Fill.GetFill(ListenPrefixes);
            }
            double entryWidth = result.Width / totalColumns;
            // Rows round up, e.g. 5 entries in 2 columns give (5 - 1) / 2 + 1 = 3 rows.
            int rows = (entries.Count - 1) / totalColumns + 1;

            double spaces = CorModule ? markerSize.Width + (Flushes + 2) * ArrayAccess : markerSize.Width * MarkerWidthFactor; //Width of a marked text.
            // If a cell is no wider than the marker space, no text can fit and nothing is drawn.
            if (entryWidth <= spaces) return;

            //Measure all the texts
            double[] rowHeights = new double[rows];
            // Per-cell results of MeasureTexts: text height, wrapped lines, and widest line.
            double[,] maxHeights = new double[rows, totalColumns];
            AARole[,] rows1 = new AARole[rows, totalColumns];
            double[,] rowWidths = new double[rows, totalColumns];
            MeasureTexts(Inflight, font, entryWidth, spaces, rowHeights, maxHeights, rows1, rowWidths);

            //calculate allHeight, so we know if we need to scale it down.
            double allHeight = 0;
            // Sums the row heights to see whether the texts fit the legend height.
            for (int i = 0; i < rowHeights.Length; i++)
            {
                allHeight += rowHeights[i];
            }
            if (allHeight <= 0) return;

            // On overflow all heights shrink to 70% and rows after the first that still don't fit
            // are dropped; e.g. rows of 30 and 30 in a height of 50 become 21 and 21 and both are
            // kept.
            if (allHeight > result.Height)
            {
                allHeight = 0;
                for (int r = 0; r < rowHeights.Length; r++)
                {
                    rowHeights[r] *= 0.7;
                    for (int c = 0; c < totalColumns; c++)
                    {
                        maxHeights[r, c] *= 0.7;
                        if (rows1[r, c] != null)
                        {
                            for (int i = 0; i < rows1[r, c].Count; i++)
                            {
                                rows1[r, c][i].BytesPerRead *= 0.7;
                            }
                        }
                    }
                    if (allHeight + rowHeights[r] > result.Height && r > 0)
                    {
                        rows = r;
                        break;
                    }
                    allHeight += rowHeights[r];
                }
                if (allHeight <= 0 || rows <= 0) return;
            }
            // Still too tall means even the first row overflows; every line is then clipped to the
            // legend and the height used for spacing is the legend height less half the first
            // line.
            bool isLarge = allHeight > result.Height;
            if (isLarge)
            {
                double extra = rows1[0, 0].Count == 0 ? 0 : rows1[0, 0][0].BytesPerRead / 2;
                allHeight = result.Height - extra;
            }

            //If the legend is larger than the available rectangle, first reduce the leading distance
            double leading = (result.Height - allHeight) / rows;

            // Extra horizontal spacing applies only when all entries share one row.
            double inc = GetColumnSpacing();
            int n = -1;

            // The vertical cursor starts at half the leftover space per row, and rows are
            // separated by a full share, e.g. a height of 60 holding 40 in 2 rows gives a leading
            // of 10 and a first row at 5.
            double xPointer = leading / 2;
            if (xPointer < rowWidths[0, 0]) xPointer = rowWidths[0, 0];
            for (int i = 0; i < rows; i++)
            {
                double x = inc;
                for (int j = 0; j < totalColumns; j++)
                {
                    n++;
                    // Entries are consumed in row-major order and drawing stops at the last one,
                    // which can leave the last row partly empty.
                    if (n >= entries.Count) return;

                    AARole lines = rows1[i, j];
                    // The marker is centred on the first text line of its cell; an empty cell uses
                    // the first non-empty cell of the same row.
                    double extra = lines == null || lines.Count == 0 ? GetFirstLineOffset(rows1, i) : (lines[0].BytesPerRead - markerSize.Width) / 2;
                    Initialize2(result.X + markerSize.Width / 2 + x, result.Y + xPointer + extra, markerSize.Width, entries[n].WindowInput, Flushes);

                    if (lines != null)
                    {
                        double width = entries[n].IntentProperty.Width + inc;
                        // Per-entry legend options are looked up by the entry's series and point
                        // indices and may override the text colour, font and decoration.
                        TLegendEntryOptions label = chartSeries[entries[n].WindowInput.ValidPassword].LegendOptions[entries[n].WindowInput.ClearAllData];

                        using (TUIBrush brush = CreateTextBrush(fill, label))
                        {
                            TUIFont textFont = CreateEntryFont(font, label);
                            TUITextDecoration lineAlignment = CreateEntryTextDecoration(alignment, label);
                            double lineHeight = 0;
                            for (int k = 0; k < lines.Count; k++)
                            {
                                lineHeight += lines[k].BytesPerRead;
                                // A line that runs past its row height is clipped to its cell and
                                // ends the entry; in the oversized case every line is clipped to
                                // the whole legend, each between Nominator.ExceptionTest2 and
                                // Nominator.AsNotFound calls.
                                if (lineHeight > rowHeights[i] || isLarge)
                                {
                                    Nominator.ExceptionTest2();
                                    if (lineHeight > rowHeights[i]) Nominator.JumpLine1(new TUIRectangle(result.X + x, result.Y + xPointer, width, rowHeights[i]));
                                    else Nominator.JumpLine1(result);
                                }

                                // Text starts after the marker space, one more unit to the right
                                // when lines are drawn; its baseline is the accumulated line
                                // height less half a unit.
                                double px = result.X + spaces + x;
                                if (CorModule) px += 1 * ArrayAccess;
                                double py = result.Y + xPointer + lineHeight - 0.5 * ArrayAccess;

                                NodeType display = lines[k].RowKey;
                                TUIColor color = Colors.Black;
                                TUISolidBrush discreteBrush = brush as TUISolidBrush;
                                // A non-solid text brush falls back to black for the colour passed
                                // to the text formatter.
                                if (discreteBrush != null) color = discreteBrush.Color;
                                NodeType str = GeocodePoint.FromHexString(display, GroupSelection, ListenPrefixes, textFont, lineAlignment, color, ArrayAccess);

                                GeocodePoint.SmartParse(ListenPrefixes, Nominator, Inflight, ArrayAccess, textFont, lineAlignment, color, px, lines[k].AutoGenerated, py, 0, str, 0, rowWidths[i, j], lines[k].ServiceUri, 1);
                                if (lineHeight > rowHeights[i])
                                {
                                    Nominator.AsNotFound();
                                    break;
                                }
                                if (isLarge) Nominator.AsNotFound();
                            }

                        }

                        x += width;
                    }

                    // With several rows x snaps to the next cell boundary; on a single row it
                    // keeps advancing by each entry's width plus the spacing.
                    if (totalColumns != entries.Count)
                    {
                        x = entryWidth * (j + 1);
                    }
                }

                xPointer += rowHeights[i] + leading;
            }
        }


        /// <summary>
        /// Vertical offset that centres a marker on the first line of the first non-empty cell in
        /// the row, or 0 when the row has none.
        /// </summary>
        private double GetFirstLineOffset(AARole[,] lines, int row)
        {
            for (int x = 0; x < lines.GetLength(1); x++)
            {
                AARole item = lines[row, x];
                if (item != null && item.Count > 0)
                    return (item[0].BytesPerRead - markerSize.Width) / 2;
            }
            return 0;
        }

        /// <summary>
        /// Splits the leftover width into entry count + 1 equal gaps, e.g. a width of 200,
        /// SizeOnDisk 10 and labels of 50 and 60 give (200 - 10 - 110) / 3 ≈ 26.7, never below 0.
        /// </summary>
        private double GetColumnSpacing()
        {
            if (totalColumns != entries.Count || entries.Count <= 1) return 0;
            double totalLabels = 0;
            for (int i = 0; i < entries.Count; i++)
                totalLabels += entries[i].IntentProperty.Width;
            return Math.Max(0, (result.Width - EndColumn.SizeOnDisk - totalLabels) / (entries.Count + 1));
        }

        private double GetMaxLineWidth(AARole lines)
        {
            double h = 0;
            for (int i = 0; i < lines.Count; i++)
            {
                if (lines[i].AutoGenerated > h) h = lines[i].AutoGenerated;
            }
            return h;
        }



        /// <summary>
        /// Wraps each entry's text and fills the per-cell arrays in the same row-major order
        /// MyEquals draws in; each row height is the tallest cell in that row.
        /// </summary>
        private void MeasureTexts(InputModel fontData, TUIFont font, double entryWidth, double textOffset, double[] rowHeights, double[,] maxHeights, AARole[,] entryLines, double[,] rowWidths)
        {
            int col = 0;
            int row = 0;
            for (int i = 0; i < entries.Count; i++)
            {
                string str = entries[i].OrElse;
                if (str == null) str = "";
                AARole lines = new AARole();
                ToolBarLabel tbl = new ToolBarLabel();

                TUISize strSize;

                // On a single row each text wraps to its own measured width; otherwise it wraps to
                // the cell width less the marker space.
                double w = (totalColumns == entries.Count && totalColumns > 1) ? entries[i].IntentProperty.Width : entryWidth - textOffset;
                ConstantFold.SetupFixtures(Nominator, fontData, ArrayAccess, new NodeType(new TRichString(str), TFlxReadingOrder.Context), font, w, lines, out strSize, false, tbl, null);
                if (rowHeights[row] < strSize.Height) rowHeights[row] = strSize.Height;
                maxHeights[row, col] = strSize.Height;
                entryLines[row, col] = lines;
                rowWidths[row, col] = GetMaxWidth(tbl);

                col++;
                if (col >= totalColumns) { col = 0; row++; }
            }
        }

        /// <summary>
        /// Widest measured line, 0 for a null or empty list.
        /// </summary>
        private double GetMaxWidth(ToolBarLabel lineWidths)
        {
            if (lineWidths == null) return 0;
            double max = 0;
            for (int i = 0; i < lineWidths.Count; i++)
            {
                if (lineWidths[i] > max) max = lineWidths[i];
            }
            return max;
        }

        /// <summary>
        /// Uses the legend's own font when set, else SnException.DefaultFont, scaled by
        /// ArrayAccess.
        /// </summary>
        private TUIFont CreateFont()
        {
            TUIFont font;
            if (chartLegend.TextOptions != null && chartLegend.TextOptions.Font != null)
                font = Inflight.PartialScope(chartLegend.TextOptions.Font.Font, ArrayAccess);
            else
                font = Inflight.PartialScope(SnException.DefaultFont.Font, ArrayAccess);

            return font;
        }

        private TUITextDecoration CreateTextDecoration()
        {
            if (chartLegend.TextOptions != null && chartLegend.TextOptions.Font != null)
                return ExcelFont.ConvertTextDecoration(chartLegend.TextOptions.Font.Font);
            return ExcelFont.ConvertTextDecoration(SnException.DefaultFont.Font);
        }


        /// <summary>
        /// Chooses a line or a box marker from the chart type of the entry's series options.
        /// </summary>
        public void Initialize2(double CanRedo, double ObjectIdType, double NextMarker, PropertyCase MagicDate, double CanonicalID)
        {
            int serie = MagicDate.ValidPassword;
            int index = chartSeries[serie].ChartOptionsIndex;

            if (TestIfContext(SystemLogger[index]))
            {
                DrawLineMarker(CanRedo, ObjectIdType, NextMarker, MagicDate, SystemLogger[index], CanonicalID);
            }
            else
            {
                DrawBoxMarker(CanRedo, ObjectIdType, NextMarker, MagicDate, SystemLogger[index], CanonicalID);
            }
        }

        /// <summary>
        /// Pen style comes from jobList.ImportedType for the given point; the caller owns and
        /// disposes the pen.
        /// </summary>
        private TUIPen GetSeriesPen(PropertyCase position, TChartOptions options, bool isBox)
        {
            HelpOption ho = jobList.ImportedType(options, position.ClearAllData, chartSeries[position.ValidPassword]);
            return LineStart.PageRight(options, options.SeriesOptions, ho.Disposing, ho.Media, ho.ArrayOfArrays, isBox, ho.CurrentRequest);
        }

        private TUIBrush GetSeriesBrush(PropertyCase position, TChartOptions options, TUIRectangle coords)
        {
            HelpOption ho = jobList.ImportedType(options, position.ClearAllData, chartSeries[position.ValidPassword]);
            return MyClass.OnLogout(Nominator, ListenPrefixes, coords, options, options.SeriesOptions, ho.Disposing, ho.Media, ho.ArrayOfArrays, SnException.Style, ho.CurrentRequest);
        }

        /// <summary>
        /// A per-entry text fill overrides the legend fill; with neither, a solid black brush is
        /// returned.
        /// </summary>
        private TUIBrush CreateTextBrush(TFillStyle defaultFill, TLegendEntryOptions entryOptions)
        {
            TFillStyle fill = defaultFill;
            if (entryOptions != null && entryOptions.TextFormat != null && entryOptions.TextFormat.TextColor != null && entryOptions.TextFormat.TextColor.Fill != null)
            {
                fill = entryOptions.TextFormat.TextColor.Fill.GetFill(ListenPrefixes);
            }
            else if (defaultFill == null)
            {
                return TUISolidBrush.Create(Colors.Black);
            }
            return TeamsSample.GetOrCreate(NLogLogger, Nominator, ListenPrefixes, fill, ArrayAccess, null);
        }

        /// <summary>
        /// Falls back to the legend font unless the entry has its own font.
        /// </summary>
        private TUIFont CreateEntryFont(TUIFont defaultFont, TLegendEntryOptions entryOptions)
        {
            if (entryOptions == null || entryOptions.TextFormat == null || entryOptions.TextFormat.Font == null)
                return defaultFont;
            TFlxChartFont font = entryOptions.TextFormat.Font;

            return Inflight.PartialScope(font.Font, ArrayAccess);
        }

        private TUITextDecoration CreateEntryTextDecoration(TUITextDecoration defaultDecoration, TLegendEntryOptions entryOptions)
        {
            if (entryOptions == null || entryOptions.TextFormat == null || entryOptions.TextFormat.Font == null)
                return defaultDecoration;
            return ExcelFont.ConvertTextDecoration(entryOptions.TextFormat.Font.Font);
        }


        /// <summary>
        /// Draws the series line from the marker's left quarter-point for lineWidth units, then the
        /// marker symbol centred on that line; without lines the symbol sits one marker width right
        /// of x.
        /// </summary>
        private void DrawLineMarker(double x, double y, double size, PropertyCase position, TChartOptions options, double lineWidth)
        {
            using (TUIPen serLine = GetSeriesPen(position, options, false))
            {
                TUIPen borderPen = null;
                TUIBrush brush = null;
                double offsetHV;
                TChartMarkerType style;
                // With lines the symbol centre is x + size/2 + lineWidth/2 (scaled), the midpoint
                // of the drawn segment.
                double inverse = CorModule ? 0.5 : 1;
                double extra = CorModule ? lineWidth / 2 : 0;
                try
                {
                    TUISize proposedValue;

                    HelpOption ho = jobList.ImportedType(options, position.ClearAllData, chartSeries[position.ValidPassword]);
                    TPointF center = new TPointF(x + size * inverse + extra * ArrayAccess, y + size / 2);

                    PropertyCase width2 = new PropertyCase(chartSeries[position.ValidPassword].SeriesNumber, position.ClearAllData);


                    LineStart.ToExplicitArgs(ho, options.SeriesOptions, chartSeries[position.ValidPassword], width2, overlapOtherNodes, center, size, options.ChangeColorsOnEachSeries, out borderPen, out brush, out offsetHV, out style, out proposedValue);
                    proposedValue.Width = size;
                    // Forces the symbol to a size-by-size square whatever size the series style
                    // proposes.
                    proposedValue.Height = size;

                    // A line sharing the legend with a marker or arrows is capped thinner than a
                    // bare line.
                    LimitPenWidth(serLine, borderPen != null || brush != null);

                    Nominator.IsClsCompliant(serLine, x + size * 0.5, y + size / 2, x + size * 0.5 + lineWidth * ArrayAccess, y + size / 2);

                    MyClass.AnalyzeLambda(new ColorsFixture(Nominator, TUIRectangle.Empty, NLogLogger, ResultBar, ArrayAccess), center, size * 20, style, proposedValue, borderPen, brush, null, null, ArrayAccess);
                }
                finally
                {
                    // Pen and brush produced by ToExplicitArgs are disposed here even if drawing
                    // throws.
                    if (borderPen != null) borderPen.Dispose();
                    if (brush != null) brush.Dispose();
                }
            }
        }

        /// <summary>
        /// Caps a pen at 5 scaled units, or at 3.5 when a marker or arrowhead is present; e.g. with
        /// ArrayAccess 1 a width of 6 becomes 5, or 3.5 with a marker.
        /// </summary>
        private void LimitPenWidth(TUIPen pen, bool hasMarker)
        {
            if (pen != null)
            {
                if (pen.Width > 5 * ArrayAccess) pen.Width = 5 * ArrayAccess;

                double minLineWidthLongTag = 3.5 * ArrayAccess;
                if (hasMarker || pen.HeadArrow.Style != TArrowStyle.None || pen.TailArrow.Style != TArrowStyle.None)
                {
                    if (pen.Width > minLineWidthLongTag) pen.Width = minLineWidthLongTag;
                }
            }
        }

        /// <summary>
        /// Draws a filled box starting half a marker right of x: as long as the line length when
        /// lines are drawn, otherwise square; its border is capped at width 3.
        /// </summary>
        private void DrawBoxMarker(double x, double y, double size, PropertyCase position, TChartOptions options, double lineWidth)
        {
            using (TUIPen serLine = GetSeriesPen(position, options, true))
            {
                if (serLine != null)
                {
                    if (serLine.Width > 3) serLine.Width = 3;
                }

                double width = CorModule ? lineWidth * ArrayAccess : size;

                TUIRectangle coords = new TUIRectangle(x + size * 0.5, y, width, size);
                using (TUIBrush brush = GetSeriesBrush(position, options, coords))
                {
                    Nominator.AssertPoint(serLine, brush, coords.X, coords.Y, coords.Width, coords.Height);
                }
            }
        }
    }
}
