/*
 * Lays out and draws a chart legend. CalcBounds, or SetBucketSize when fClipPath is set, runs
 * SetBoundsWithPlacement. It builds one entry per series, or one per point of the first series,
 * and measures each entry's text plus a symbol margin. It then picks a box: a centred band for top
 * and bottom, a side list capped at a third of the inner width for left, right and corner, or the
 * stored position when not docked. CalcColumns splits that box into a grid. SetBucketSize then
 * draws the frame and calls ToUint, which wraps, fits and draws every entry's symbol and text.
 * fLegendList, fLegendBounds, inColumns, fLegendSymbolSize and Thoroughfare carry state between
 * these steps, so layout must finish before drawing.
 */
using System;
using System.Text;
using FlexCel.Core;
using System.Globalization;


namespace FlexCel.Render
{
	internal class TLegendRenderer: TChartContext
    {
		#region Interface
		/// <summary>
		/// Only stores its inputs; nothing is measured until CalcBounds or SetBucketSize runs.
		/// </summary>
		internal TLegendRenderer(TBaseChartRenderer context, ExcelFile xls, IFlxGraphics g, ExcelChart chart,
            TUIRectangle clipBounds, TUIRectangle coordBounds, ChartSeries[] chartSeries,ChartBubbleSeries[] chartBubbleSeries,
            InputModel inputModel, double dpiAdjustFactor, TChartOptions[] chartOptions,
            bool clipPath, bool keepDataGaps, bool clipMarkers, TSeriesFormats renderer
            )
            : base(context, xls, g, chart, clipBounds, coordBounds, clipBounds, inputModel, dpiAdjustFactor, chartOptions, keepDataGaps, clipMarkers)
		{
			// A null result means the chart has no legend; CalcBounds, SetBoundsWithPlacement and
			// SetBucketSize then do nothing beyond leaving an empty box.
			fLegendOptions = Chart.GetChartLegend();

            fChartSeries = chartSeries;
            fBubbleSeries=chartBubbleSeries;

            fClipPath = clipPath;
            fRenderer = renderer;
        }

        internal TUIRectangle GetBounds()
        {
            return fLegendBounds;
        }

        /// <summary>
        /// Leaves an empty box, so the layout reserves no space, when there is no legend or when
        /// clipping is on and the legend may overlap the chart. In every other case it builds and
        /// places the entries.
        /// </summary>
        internal void CalcBounds(double borderWidth)
        {
            if (fLegendOptions == null)
            {
                fLegendBounds = new TUIRectangle(0, 0, 0, 0);
                return;
            }

            // In this case the list is not built here; SetBucketSize rebuilds it, because it
            // recomputes the bounds whenever fClipPath is set.
            if (fClipPath && fLegendOptions.CanOverlapWithChart)
            {
                fLegendBounds = new TUIRectangle(0, 0, 0, 0);
                return;
            }

            SetBoundsWithPlacement(borderWidth, fLegendOptions.Placement);
        }

        internal TChartLegendPos GetPlacement()
        {
            // Yields NotDocked when there is no legend and the legend's stored placement
            // otherwise.
            if (fLegendOptions == null) return TChartLegendPos.NotDocked;
            if (fLegendOptions.Placement != TChartLegendPos.NotDocked) return fLegendOptions.Placement;

            return TChartLegendPos.NotDocked;
        }


        /// <summary>
        /// The order of steps matters. CheckSeriesLines sets Thoroughfare, which sets the symbol
        /// margin in MeasureListEntries. The measured sizes feed every placement routine.
        /// CalcColumns must run last because it reads the final fLegendBounds.
        /// </summary>
        private void SetBoundsWithPlacement(double borderWidth, TChartLegendPos placement)
        {
            if (fLegendOptions == null)
            {
                fLegendBounds = new TUIRectangle(0, 0, 0, 0);
            }
            else
            {
                CheckSeriesLines(ChartOptions);
                fLegendList = BuildListEntries();

                // GetLineSymbolWidth reads fLegendList, so the list must be built first.
                MeasureListEntries(GetLineSymbolWidth());
                switch (placement)
                {
                    case TChartLegendPos.Bottom:
                        DoLegendListForceNewLine(false, borderWidth);
                        break;

                    case TChartLegendPos.Corner:
                        DoLegendListSubs(fLegendOptions.Placement, borderWidth);
                        break;

                    case TChartLegendPos.Top:
                        DoLegendListForceNewLine(true, borderWidth);
                        break;

                    case TChartLegendPos.Right:
                        DoLegendListSubs(fLegendOptions.Placement, borderWidth);
                        break;

                    case TChartLegendPos.Left:
                        DoLegendListSubs(fLegendOptions.Placement, borderWidth);
                        break;

                    case TChartLegendPos.NotDocked:
                    default:
                        // A not-docked legend is first sized as a side list. It uses the legend's
                        // own placement unless that is NotDocked, in which case it uses Right. The
                        // top-left of that box is then passed to the stored layout:
                        // PositionZeroBased relative to InnerRect when present, otherwise Position
                        // relative to OutputRect.
                        DoLegendListSubs(fLegendOptions.Placement == TChartLegendPos.NotDocked ? TChartLegendPos.Right : fLegendOptions.Placement, borderWidth);
                        TPointF loc = new TPointF(fLegendBounds.Left, fLegendBounds.Top);
                        if (fLegendOptions.PositionZeroBased.HasValue)
                            fLegendBounds = fLegendOptions.PositionZeroBased.Value.CalcRect(loc, InnerRect);
                        else
                            fLegendBounds = fLegendOptions.Position.CalcRect(loc, OutputRect);

                        break;
                }
                // Column count depends on the final box width, so it is computed only after every
                // placement branch has set fLegendBounds.
                CalcColumns();
            }
        }

        /// <summary>
        /// Places a vertical list at the right, the left or the top-right corner. Its width is the
        /// widest measured entry, capped at a third of InnerRect's width.
        /// </summary>
        private void DoLegendListSubs(TChartLegendPos placement, double borderWidth)
        {
            double width;
            double maxItemHeight;

            GetMaxItemWidth(out width, out maxItemHeight);

            // When no entry has any width, the legend gets a zero-sized box at the side it is
            // placed on, so it takes no space from the plot.
            if (width == 0)
            {
                fLegendBounds = new TUIRectangle(placement == TChartLegendPos.Right || placement == TChartLegendPos.Corner ? InnerRect.Right : InnerRect.Left, InnerRect.Top, 0, 0);
                return;
            }

            double totalHeight;
            // When the widest entry is too wide, texts are rewrapped at the capped width to get
            // their real height. Example: a 600-wide inner rect caps a 250-wide entry at 200.
            // Otherwise each entry takes the tallest measured height plus Spacings.Analyze; 5
            // entries of height 14 give 5 × (14 + Spacings.Analyze).
            if (width > InnerRect.Width / 3)
            {
                width = InnerRect.Width / 3;
                totalHeight = CalculateTotalHeight(width);
            }
            else totalHeight = Math.Ceiling(fLegendList.Count * 1.0) * (maxItemHeight + Spacings.Analyze);

            // Keeps the list inside the inner rect, leaving a margin of
            // Spacings.AutoExcludedCommands above and below and room for the border.
            var vMargin = 2 * Spacings.AutoExcludedCommands;
            if (totalHeight > InnerRect.Height - vMargin - borderWidth)
                totalHeight = InnerRect.Height - vMargin - borderWidth;

            double totalWidth = width;
            switch (placement)
            {
                case TChartLegendPos.Corner:
                    double extraDist = 0;
                    // A tall corner legend, taller than a third of the inner height, is pushed
                    // down one extra margin step.
                    if (totalHeight > InnerRect.Height / 3) extraDist += Spacings.AutoExcludedCommands;
					fLegendBounds = new TUIRectangle(InnerRect.Right - totalWidth - Spacings.AutoExcludedCommands
						- Spacings.SectionTest, InnerRect.Top + Spacings.AutoExcludedCommands + borderWidth + extraDist, totalWidth + Spacings.SectionTest,
                        totalHeight);
                    break;
                case TChartLegendPos.Right:
                    // Sits flush right and is centred vertically between the top (after the
                    // border) and the bottom of InnerRect.
                    fLegendBounds = new TUIRectangle(InnerRect.Right - totalWidth
						- Spacings.AutoExcludedCommands - Spacings.SectionTest, (InnerRect.Top + borderWidth + InnerRect.Bottom - totalHeight)/2,
						totalWidth + Spacings.SectionTest, totalHeight);
                    break;
                case TChartLegendPos.Left:
					// Any placement not matched here leaves fLegendBounds as it was.
					fLegendBounds = new TUIRectangle(InnerRect.Left + Spacings.AutoExcludedCommands, 
						(InnerRect.Top + borderWidth + InnerRect.Bottom - totalHeight) / 2,
						totalWidth + Spacings.SectionTest, totalHeight);
                    break;
            }
        }

        /// <summary>
        /// Sums the wrapped height of each entry's text at the given width, plus Spacings.Analyze
        /// per entry. Entries with null text add nothing.
        /// </summary>
        private double CalculateTotalHeight(double width)
        {
            TUIFont font = GetFont();
            double totalHeight = 0;
            for (int i = 0; i < fLegendList.Count; i++)
            {
                if (fLegendList[i].VerFEBuild == null) continue;

                TTextLines textList = new TTextLines();
                TLineDescents wordOptions = new TLineDescents();
                TUISize textSize;
                TTextWrapper.SplitLines(Canvas, DOUBLE, Resolution, new TTextAndUnicodeInfo(new TRichString(fLegendList[i].VerFEBuild), TFlxReadingOrder.Context),
                    font, width, textList, out textSize, false, wordOptions, null);
                totalHeight += textSize.Height + Spacings.Analyze;
            }
            return totalHeight;
        }

        /// <summary>
        /// Widest and tallest measured entries are found independently, so the two may come from
        /// different entries. Both are zero for an empty list.
        /// </summary>
        private void GetMaxItemWidth(out double maxItemWidth, out double maxItemHeight)
        {
            maxItemWidth = 0;
            maxItemHeight = 0;
            for (int i = 0; i < fLegendList.Count; i++)
            {
                double itemWidth = fLegendList[i].SourceBinding.Width;
                if (itemWidth > maxItemWidth) maxItemWidth = itemWidth;
                double itemHeight = fLegendList[i].SourceBinding.Height;
                if (itemHeight > maxItemHeight) maxItemHeight = itemHeight;
            }
        }


        /// <summary>
        /// Lays entries out as a horizontal band under or over the plot. It first tries a single
        /// line; if the entries overflow, it falls back to a grid of equal cells. The band is
        /// centred horizontally and padded by Spacings.SectionTest on each side.
        /// </summary>
        private void DoLegendListForceNewLine(bool onTop, double borderWidth)
        {

            double totalWidth;
            double totalHeight;

            if (!GetLegendListSize(out totalWidth, out totalHeight))
                GetLegendListFittingSize(out totalWidth, out totalHeight);

            // Bottom bands sit above InnerRect's bottom, and top bands sit below the border. Both
            // are offset by Spacings.AutoExcludedCommands.
            double top = !onTop? InnerRect.Bottom - totalHeight - Spacings.Analyze - Spacings.AutoExcludedCommands :
                InnerRect.Top + borderWidth + Spacings.AutoExcludedCommands;

            fLegendBounds = new TUIRectangle((InnerRect.Left + InnerRect.Right - totalWidth) / 2 - Spacings.SectionTest, top,
                totalWidth + 2*Spacings.SectionTest, totalHeight + Spacings.Analyze);
        }

        /// <summary>
        /// Returns true only when all entries fit on one line within 91% of the inner width. The
        /// loop runs once past the last entry so that the final line gets closed. Example: inner
        /// width 500 gives a limit of 455. Entries 200, 200 and 100 reach 400, then 500 &gt; 455,
        /// so it returns false and the caller uses the grid size instead.
        /// </summary>
        private bool GetLegendListSize(out double totalWidth, out double totalHeight)
        {
            totalWidth = 0;
            totalHeight = 0;

            double lineWidth = 0;
            double lineHeight = 0;

            for (int i = 0; i <= fLegendList.Count; i++)
            {
                double itemWidth = 0;
                if (i < fLegendList.Count)
                {
                    if (fLegendList[i].SourceBinding.Height > lineHeight)
                        lineHeight = fLegendList[i].SourceBinding.Height;
                    itemWidth = fLegendList[i].SourceBinding.Width;
                }

                if ((lineWidth + itemWidth) > (InnerRect.Width * 0.91) || i == fLegendList.Count)
                {
                    if (lineWidth > totalWidth)
                        totalWidth = Math.Min(lineWidth, InnerRect.Width * 0.91);
                    totalHeight = totalHeight + lineHeight;
                    return i == fLegendList.Count;
                }
                lineWidth = lineWidth + itemWidth;
            }
            return true;
        }

        /// <summary>
        /// Treats every entry as a cell of the widest and tallest measured size. Example: inner
        /// width 500 gives 455 / 200 = 2 cells per line (never fewer than 1). Five entries then
        /// need ceil(5/2) = 3 rows of the tallest height.
        /// </summary>
        private void GetLegendListFittingSize(out double width, out double totalHeight)
        {
            double maxItemWidth;
            double maxItemHeight;
            GetMaxItemWidth(out maxItemWidth, out maxItemHeight);
            if (maxItemWidth == 0)
            {
                width = 0;
                totalHeight = 0;
                return;
            }

            int itemsPerLine = (int)Math.Floor((InnerRect.Width * 0.91) / maxItemWidth);
            if (itemsPerLine < 1) itemsPerLine = 1;

            width = itemsPerLine * maxItemWidth;

            totalHeight = Math.Ceiling((fLegendList.Count * 1.0) / itemsPerLine) * maxItemHeight;
        }

        private bool IsEntryDeleted(int seriesIndex, int entryIndex)
        {
            // A series index out of range, or a series without data values, counts as deleted.
            // Otherwise the entry's own EntryDeleted flag decides; callers pass -1 as entryIndex
            // for a whole-series entry.
            if (seriesIndex < 0 || seriesIndex >= fChartSeries.Length || fChartSeries[seriesIndex].DataValues == null) return true;

            return fChartSeries[seriesIndex].LegendOptions[entryIndex] != null && fChartSeries[seriesIndex].LegendOptions[entryIndex].EntryDeleted;
        }

        /// <summary>
        /// Chooses between a line-and-marker symbol and a filled box in AsNotFound. Radar counts as
        /// a line type only in its default or Marker style.
        /// </summary>
        public static bool IsLineType(TChartOptions chartOptions)
        {
            TChartType chartType = chartOptions.ChartType;
            if (chartType == TChartType.Radar)
            {
                TRadarChartOptions radarOptions = (TRadarChartOptions)chartOptions;
                return radarOptions.RadarStyle == default(TChartRadarStyle) || radarOptions.RadarStyle == TChartRadarStyle.Marker;
            }

            return chartType == TChartType.Line || chartType == TChartType.Scatter || chartType == TChartType.Bubble;
        }

        /// <summary>
        /// The pen is disposed at once because only its existence matters.
        /// </summary>
        private bool HasSeriesLine(TChartOptions chartOptions, TSeriesPoint sp)
        {
            using (TUIPen pen = GetPenForSeries(sp, chartOptions, false))
            {
                return pen != null;
            }
        }

        /// <summary>
        /// Sets Thoroughfare when some line-type, non-bubble series that is not deleted has a
        /// visible line pen. When set, symbols take the width of a line rather than a square.
        /// </summary>
        public void CheckSeriesLines(TChartOptions[] chartOptions)
        {
            Thoroughfare = false;
            if (fRenderer.SameOptions)
            {
                // With SameOptions set, only the first series is checked, because entries are per
                // point there.
                if (IsLineType(chartOptions[0]) && !IsEntryDeleted(0, -1) && chartOptions[0].ChartType != TChartType.Bubble && HasSeriesLine(chartOptions[0], new TSeriesPoint(0, -1)))
                {
                    Thoroughfare = true;
                    return;
                }
            }
            else
            {
                // The loop keeps going after a match; the result is the same either way.
                for (int i = 0; i < fChartSeries.Length; i++)
                {
                    int optionsIndex = fChartSeries[i].ChartOptionsIndex;
                    if (IsLineType(chartOptions[optionsIndex]) && !IsEntryDeleted(i, -1) && chartOptions[optionsIndex].ChartType != TChartType.Bubble && HasSeriesLine(chartOptions[optionsIndex], new TSeriesPoint(i, -1)))
                    {
                        Thoroughfare = true;
                    }
                }
            }
        }

        /// <summary>
        /// With SameOptions set, there is one entry per data point of the first series, captioned by
        /// its category or by its 1-based index. Otherwise there is one entry per series that is
        /// not deleted.
        /// </summary>
        private SomethingB BuildListEntries()
        {
            if (fRenderer.SameOptions)
            {
                SomethingB result = new SomethingB();
                if (fChartSeries.Length != 0 && fChartSeries[0].DataValues != null)
                {
                    for (int i = 0; i < fChartSeries[0].DataValues.Length; i++)
                    {
                        if (IsEntryDeleted(0, i)) continue;

                        // Without categories, point i is captioned i + 1; point 0 shows "1".
                        if (fChartSeries[0].CategoriesValuesArray == null)
                        {
                            result.Add(new FieldsWrapper((i + 1).ToString(CultureInfo.CurrentCulture), 0, i));
                        }
                        else if (i < fChartSeries[0].CategoriesValuesArray.Length)
                        {
                            object[,] categories = fChartSeries[0].CategoriesValuesArray;
                            string caption = null;
                            if (categories != null && i >= 0 && i < categories.GetLength(0))
                                caption = TDataLabelRenderer.SetBuiltinType(categories, fChartSeries[0].CategoriesFormatsArray, i, Workbook);
                            if (caption != null)
                                result.Add(new FieldsWrapper(caption, 0, i));
                        }
                    }
                }
                return result;
            }

            SomethingB entries = new SomethingB();
            for (int i = 0; i < fChartSeries.Length; i++)
            {
                if (!IsEntryDeleted(i, -1))
                    entries.Add(new FieldsWrapper(TestReconnect(fChartSeries[i].TitleValue, fChartSeries[i].SeriesNumber), i, -1));
            }
            return entries;
        }

        /// <summary>
        /// A missing title becomes the localised series text followed by seriesNumber + 1;
        /// seriesNumber 2 shows "3". Any other title is converted by ReactiveList.ValueToText.
        /// </summary>
        internal static string TestReconnect(object title, int seriesNumber)
        {
            if (title == null)
                return FlxMessages.GetString(FlxMessage.TxtSeries) + (seriesNumber + 1).ToString(CultureInfo.CurrentCulture);

            return ReactiveList.ValueToText(title);
        }

        /// <summary>
        /// Stores in SourceBinding, for each entry, its widest '\n'-separated line plus the symbol
        /// margin as width, and the sum of its line heights as height. With Thoroughfare the margin
        /// is symbol width + (lineWidth + 2) × Resolution; with symbol width 6, lineWidth 19.2 and
        /// Resolution 1 that is 27.2. Without it the margin is 6 × 2.5 = 15.
        /// </summary>
        private void MeasureListEntries(double lineWidth)
        {
            // Starts with one column per entry; CalcColumns later narrows this.
            inColumns = fLegendList.Count;
            TUIFont font = GetFont();
            // The symbol is sized from the measured letter "a", so it scales with the legend font.
            fLegendSymbolSize = ResetFloatMode(font);

            double marginWidth = Thoroughfare ? fLegendSymbolSize.Width + (lineWidth + 2) * Resolution : fLegendSymbolSize.Width * SymbolWidthFactor;

            for (int i = 0; i < fLegendList.Count; i++)
            {
                string[] lines = fLegendList[i].VerFEBuild.Split('\n');
                double maxWidth = 0;
                double height = 0;
                foreach (string line in lines)
                {
                    TTextAndUnicodeInfo text = new TTextAndUnicodeInfo((TRichString)line, TFlxReadingOrder.Context);
                    TUISize size = Canvas.MeasureStringEmptyHasHeight(text, font, null);
                    if (size.Width > maxWidth) maxWidth = size.Width;
                    height += size.Height;
                }
                fLegendList[i].SourceBinding = new TUISize(maxWidth + marginWidth, height);
            }
        }

        public TUISize ResetFloatMode(TUIFont font)
        {
            TTextAndUnicodeInfo text = new TTextAndUnicodeInfo((TRichString)"a", TFlxReadingOrder.LeftToRight);
            return Canvas.MeasureString(text, font, (TUIInfo)null);
        }

        /// <summary>
        /// Draws the legend. With fClipPath set, the bounds are recomputed first. A manual X or Y
        /// layout mode without auto size forces the not-docked path; otherwise the usual placement
        /// is used. Without fClipPath this relies on an earlier CalcBounds, since only
        /// SetBoundsWithPlacement fills fLegendList.
        /// </summary>
        internal void SetBucketSize(double borderWidth)
        {
            if (fLegendOptions == null) return;

            if (fClipPath)
            {
                if ((fLegendOptions.Position.XMode != default(TChartLayoutMode) || fLegendOptions.Position.YMode != default(TChartLayoutMode)) && !HasAutoSize())
                {
                    SetBoundsWithPlacement(borderWidth, TChartLegendPos.NotDocked);
                }
                else SetBoundsWithPlacement(borderWidth, GetPlacement());
            }

            // The frame is drawn even when there are no entries to draw.
            GetBase();
            if (fLegendList.Count <= 0) return;

            ToUint(GetLineSymbolWidth());
        }

        /// <summary>
        /// Returns DashedLineSymbolWidth as soon as any entry's pen has a non-default dash style.
        /// Otherwise, including when the list is null, it returns BytesRead.
        /// </summary>
        private double GetLineSymbolWidth()
        {
            if (fLegendList == null) return BytesRead;

            for (int i = 0; i < fLegendList.Count; i++)
            {
                TSeriesPoint sp = fLegendList[i].MoveChain;
                int chartOptionsIndex = fChartSeries[sp.SeriesIndex].ChartOptionsIndex;
                using (TUIPen pen = GetPenForSeries(sp, ChartOptions[chartOptionsIndex], false))
                {
                    if (pen != null && pen.DashStyle != default) return DashedLineSymbolWidth;
                }
            }
            return BytesRead;
        }

        /// <summary>
        /// True when there is no size mode to honour on the height, or when the width mode is Auto.
        /// A missing zero-based position counts as not auto sized.
        /// </summary>
        private bool HasAutoSize()
        {
            if (!fLegendOptions.PositionZeroBased.HasValue) return false;

            if (fLegendOptions.PositionZeroBased.Value.HeightMode != default(TChartLayoutMode))
                return fLegendOptions.PositionZeroBased.Value.WidthMode == TChartLayoutMode.Auto;

            return true;
        }

        /// <summary>
        /// Fills and outlines fLegendBounds from the legend's frame format, passing Colors.Black
        /// and Colors.White to the pen and brush builders. Both are disposed after drawing.
        /// </summary>
        internal void GetBase()
        {
            using (TUIPen pen = Owner.TestUndefined(fLegendOptions.Frame, Colors.Black, TChartStyleElement.SendStream))
            {
                using (TUIBrush brush = Owner.TestBit(Canvas, Workbook, fLegendBounds, fLegendOptions.Frame, Colors.White, TChartStyleElement.SendStream))
                {
                    Canvas.DrawAndFillRectangle(pen, brush, fLegendBounds.X, fLegendBounds.Y, fLegendBounds.Width, fLegendBounds.Height);
                }
            }
        }


        #endregion

        #region Implementation

        /// <summary>
        /// Narrows inColumns to how many copies of each measured entry fit across the box, never
        /// below 1, taking the smallest such count over all entries. Example: box width 300 with
        /// entries 120 wide gives (int)(300/120) = 2 columns. If the summed widths fit within the
        /// box width less padding, every entry goes on one line instead. The scan stops early once
        /// only one column is left and the text already overflows.
        /// </summary>
        private void CalcColumns()
        {
            inColumns = fLegendList.Count;
            double textsize = 0;
            double twidth = fLegendBounds.Width - 2*Spacings.SectionTest + 2;
            for (int t = 0; t < fLegendList.Count; t++)
            {
                TUISize item = fLegendList[t].SourceBinding;
                if (item.Width > 0)
                {
                    if (textsize < twidth)
                        textsize = textsize + item.Width;
                    int cols = (int)(fLegendBounds.Width / item.Width);
                    if (cols < 1) cols = 1;
                    if (cols < inColumns) inColumns = cols;
                }
                if (inColumns <= 1 & textsize > twidth) break;
            }
            if (textsize <= twidth) inColumns = fLegendList.Count;
        }

        /// <summary>
        /// Draws every entry in a grid of inColumns columns. Rows come from integer maths: 5
        /// entries in 2 columns give (4/2) + 1 = 3 rows. Each cell's text is wrapped, rows are
        /// shrunk or dropped to fit the box, and then each entry's symbol and text lines are drawn.
        /// </summary>
        internal void ToUint(double lineWidth)
        {
			if (fLegendList == null) return;
			if (inColumns < 1 || fLegendList.Count <= 0) return;

			TUIFont font = GetFont();
            TUITextDecoration sty = GetDefaultStyle();

			TFillStyle textFill = null;
			if (fLegendOptions.TextOptions != null && fLegendOptions.TextOptions.TextColor != null && fLegendOptions.TextOptions.TextColor.Fill != null)
				textFill = fLegendOptions.TextOptions.TextColor.Fill.GetFill(Workbook);

            double columnWidth = fLegendBounds.Width / inColumns;
            int rows = ((fLegendList.Count - 1) / inColumns) + 1;

            double marginWidth = Thoroughfare ? fLegendSymbolSize.Width + (lineWidth + 2) * Resolution : fLegendSymbolSize.Width * SymbolWidthFactor;


			// A column no wider than the symbol margin leaves no room for text, so nothing is
			// drawn.
			if (columnWidth <= marginWidth) return;

			double[] heights = new double[rows];
			double[,] textHeights = new double[rows,  inColumns];
			TTextLines[,] textItems = new TTextLines[rows, inColumns];
			double[,] w = new double[rows, inColumns];

			CalculateHeights(DOUBLE, font, columnWidth, marginWidth, heights, textHeights, textItems, w);

			double height = 0;

            for (int i = 0; i < heights.Length; i++)
			{
				height += heights[i];
			}

			if (height <= 0) return;

			// Scales every row and line height to 70%, then keeps only the rows that fit; the
			// first row is always kept. Example: rows of 20, 20 and 20 become 14 each. In a
			// 30-high box the running total reaches 28 after two rows, and 42 > 30 drops the
			// third, so rows = 2.
			if (height > fLegendBounds.Height)
			{
				height = 0;
				for (int i = 0; i < heights.Length; i++)
				{
					heights[i] = heights[i]*0.7;
					for (int j = 0; j < inColumns; j++)
					{
						textHeights[i, j] = textHeights[i, j] * 0.7;
						if (textItems[i, j] != null)
						{
							for (int k = 0; k < textItems[i, j].Count; k++)
							{
								textItems[i, j][k].Height = textItems[i, j][k].Height * 0.7;
							}
						}
					}
					if (height + heights[i] > fLegendBounds.Height && i >0)
					{
						rows = i;
						break;
					}
					height = height + heights[i];
				}
				if (height <= 0 || rows <= 0) return;
			}

            // This can only be true when the first row alone is taller than the box after
            // shrinking. The height is then set just short of the box, by half the first line, and
            // all text is clipped to fLegendBounds.
            bool clip=height > fLegendBounds.Height;

            if (clip)
            {
                var lastLine=textItems[0, 0].Count == 0 ? 0 : textItems[0,0][0].Height/2;
	            height = fLegendBounds.Height - lastLine;
            }

			// Spreads the leftover height evenly per row. Example: a 60-high box with 40 of text
			// in 2 rows gives a gap of 10, and the first row starts 5 down.
			double itemRowGap = (fLegendBounds.Height - height) / rows;
			// Non-zero only for a single-line legend of several entries, where free width is
			// shared into count + 1 equal gaps.
			double extraGap = InnerColumns();
			int itemId = -1;

			double itemOffsetY = itemRowGap / 2;
			// The first row starts no higher than the largest value collected in the first cell's
			// TLineDescents.
			if (itemOffsetY < w[0, 0]) itemOffsetY  = w[0, 0];

			for (int j = 0; j < rows; j++)
			{
				double itemOffsetX = extraGap;
				for (int k = 0; k < inColumns; k++)
				{
					itemId = itemId + 1;
					// The last row may be partly filled, so drawing stops after the final entry.
					if (itemId >= fLegendList.Count)
					{
						return;
					}

					TTextLines i = textItems[j, k];

					// Centres the symbol against the entry's first text line. A cell with no text
					// borrows the first non-empty cell in its row.
					double legendItemDeltaY = 0;
					if (i == null || i.Count == 0) legendItemDeltaY = GetLegendDeltaY(textItems, j);
					else legendItemDeltaY = (i[0].Height - fLegendSymbolSize.Width) / 2;

					AsNotFound(fLegendBounds.X + fLegendSymbolSize.Width / 2 + itemOffsetX,
						fLegendBounds.Y + itemOffsetY + legendItemDeltaY,
						fLegendSymbolSize.Width, fLegendList[itemId].MoveChain, lineWidth);

					if (i != null)
					{
						// This width serves both as the clip box when lines overflow the row and
						// as the horizontal advance on a single-line legend.
						double width = fLegendList[itemId].SourceBinding.Width + extraGap;
						TSeriesPoint sp = fLegendList[itemId].MoveChain;
						// Per-entry options override the legend-wide font, decoration and text
						// colour.
						TLegendEntryOptions entry = fChartSeries[sp.SeriesIndex].LegendOptions[sp.PointIndex];

						using (TUIBrush brush = GetTextBrush(textFill, entry))
						{
							TUIFont ifont = GetEntryFont(font, entry);
							TUITextDecoration style = GetEntryStyle(sty, entry);

							double colpos = 0;
							for (int m = 0; m < i.Count; m++)
							{
								// colpos is the running bottom of each text line, used as its
								// baseline. A line that passes the row height is clipped to its
								// cell and ends the entry. Each SaveState is matched by exactly
								// one RestoreState.
								colpos = colpos + i[m].Height;
								bool doclip= (colpos > heights[j] || clip);
								if (doclip)
								{
									Canvas.SaveState();
									if (colpos > heights[j])
										Canvas.SetClipIntersect(new TUIRectangle(fLegendBounds.X + itemOffsetX,
											fLegendBounds.Y + itemOffsetY, width, heights[j]));
									else
										Canvas.SetClipIntersect(fLegendBounds);
								}
								double itemx = fLegendBounds.X + marginWidth + itemOffsetX;
								if (Thoroughfare) itemx = itemx + 1 * Resolution;
								double itemy = fLegendBounds.Y + itemOffsetY + colpos - .5 * Resolution;
								TTextAndUnicodeInfo item = i[m].Text;
                                // Text is coloured from a solid brush; any other brush kind falls
                                // back to black.
                                TUIColor color=Colors.Black;
                                TUISolidBrush solidBrush = brush as TUISolidBrush;
                                if (solidBrush!=null) color=solidBrush.Color;
								TTextAndUnicodeInfo textItem = TTextRenderer.ToVisualOrder(item, QueuesElement, Workbook, ifont, style, color, Resolution);

								TTextRenderer.DrawTextLine(Workbook, Canvas, DOUBLE, Resolution, ifont, style, color,
                                    itemx, i[m].Width, itemy, 0, textItem, 0, w[j, k], i[m].Formats, 1);

								if (colpos > heights[j])
								{
									Canvas.RestoreState();
									break;
								}
								if (clip)
								{
									Canvas.RestoreState();
								}
							}
						}

						itemOffsetX = itemOffsetX + width;
					}
					// In a grid, the next cell starts at the fixed column boundary, overriding the
					// width-based advance above.
					if (inColumns != fLegendList.Count)
						itemOffsetX = columnWidth * (k + 1);
				}
				itemOffsetY = itemOffsetY + heights[j] + itemRowGap;
			}
		}

        /// <summary>
        /// Returns the symbol offset of the first cell in the row that has text, or 0 when the row
        /// has none.
        /// </summary>
        private double GetLegendDeltaY(TTextLines[,] textItems, int rowNum)
        {
			for (int k = 0; k < textItems.GetLength(1); k++)
			{
				TTextLines i = textItems[rowNum, k];
				if (i != null && i.Count > 0)
					return (i[0].Height - fLegendSymbolSize.Width) / 2;
			}
			return 0;
        }

        /// <summary>
        /// Example: a 300-wide box with three entries totalling 200 gives (100 −
        /// Spacings.SectionTest) / 4, and never a negative value.
        /// </summary>
        private double InnerColumns()
        {
            if (inColumns != fLegendList.Count) return 0;
            if (fLegendList.Count <= 1) return 0;

            double totalWidth = 0;
            for (int i = 0; i < fLegendList.Count; i++)
                totalWidth += fLegendList[i].SourceBinding.Width;

            return Math.Max(0, (fLegendBounds.Width - Spacings.SectionTest - totalWidth) / (fLegendList.Count + 1));
        }

		/// <summary>
		/// Fills the grid row by row: 5 entries in 2 columns land at (0,0), (0,1), (1,0), (1,1) and
		/// (2,0). A single-line legend wraps each text at its own measured width; otherwise it
		/// wraps at the column width less the symbol margin. Each row's height is its tallest cell.
		/// </summary>
		private void CalculateHeights(InputModel model, TUIFont font, double columnWidth, double marginWidth, 
			double[] heights, double[,] textHeights, TTextLines[,] textItems, double[,] w)
		{
			int col = 0;
			int row = 0;
			for (int i = 0; i < fLegendList.Count; i++)
			{
				string s = fLegendList[i].VerFEBuild;
				if (s == null) s = "";
				TTextLines textList = new TTextLines();
				TLineDescents wordOptions = new TLineDescents();
                TUISize textSize;
                double textWidth = fLegendList.Count == inColumns && inColumns > 1 ? fLegendList[i].SourceBinding.Width : columnWidth - marginWidth;
				TTextWrapper.SplitLines(Canvas, model, Resolution, new TTextAndUnicodeInfo(new TRichString(s), TFlxReadingOrder.Context), 
					font, textWidth, textList, out textSize, false, wordOptions, null);

				if (heights[row] < textSize.Height)
					heights[row] = textSize.Height;
				textHeights[row, col] = textSize.Height;
				textItems[row, col] = textList;
				w[row, col] = MaxWidth(wordOptions);
				col = col + 1;
				if (col >= inColumns)
				{
					col = 0;
					row = row + 1;
				}
			}
		}

		/// <summary>
		/// Returns 0 for a null or empty collection.
		/// </summary>
		private static double MaxWidth(TLineDescents wordOptions)
		{
			if (wordOptions == null) return 0;
			double maxW = 0;
			for(int i = 0; i < wordOptions.Count; i++)
			{
				if (wordOptions[i] > maxW) maxW = wordOptions[i];
			}

			return maxW;
		}

		/// <summary>
		/// Uses the legend's own font when set, else the chart's default font, opened at the
		/// current Resolution.
		/// </summary>
		private TUIFont GetFont()
		{
			TUIFont ifont;
			if (fLegendOptions.TextOptions != null && fLegendOptions.TextOptions.Font != null)
				ifont = DOUBLE.OpenIfClosed(fLegendOptions.TextOptions.Font.Font, Resolution);
			else 
				ifont = DOUBLE.OpenIfClosed(Chart.DefaultFont.Font, Resolution);
			return ifont;
		}

        /// <summary>
        /// Follows the same font choice as GetFont, so the decoration matches the chosen font.
        /// </summary>
        private TUITextDecoration GetDefaultStyle()
        {
            if (fLegendOptions.TextOptions != null && fLegendOptions.TextOptions.Font != null)
              return ExcelFont.ConvertTextDecoration(fLegendOptions.TextOptions.Font.Font);
            return ExcelFont.ConvertTextDecoration(Chart.DefaultFont.Font);
        }


		/// <summary>
		/// Line-type charts get a line-and-marker symbol; all others get a filled box.
		/// </summary>
		public void AsNotFound(double x, double y, double size, TSeriesPoint sp, double lineWidth)
        {
            int chartIndex = sp.SeriesIndex;
            int chartOptionsIndex = fChartSeries[chartIndex].ChartOptionsIndex;

            if (IsLineType(ChartOptions[chartOptionsIndex]))
            {
                DrawMarkerSymbol(x, y, size, sp, ChartOptions[chartOptionsIndex], lineWidth);
            }
            else
            {
                DrawRectangleSymbol(x, y, size, sp, ChartOptions[chartOptionsIndex], lineWidth);
            }
        }

        /// <summary>
        /// The caller owns and must dispose the returned pen, which can be null.
        /// </summary>
        private TUIPen GetPenForSeries(TSeriesPoint sp, TChartOptions chartOptions, bool ignorePlotBorder)
        {
            TPointFormat lx = fRenderer.GetPointFormat(chartOptions, sp.PointIndex, fChartSeries[sp.SeriesIndex]);
            return Owner.TestFalseFalse(chartOptions, chartOptions.SeriesOptions, lx.SeriesOptions, lx.PointOptions, lx.SeriesNumber,
                                       ignorePlotBorder, lx.SeriesCount);
        }

        private TUIBrush GetBrushForSeries(TSeriesPoint sp, TChartOptions chartOptions, TUIRectangle rect)
        {
            TPointFormat lx = fRenderer.GetPointFormat(chartOptions, sp.PointIndex, fChartSeries[sp.SeriesIndex]);
            return TChartRenderer.OpenIdProvider(Canvas, Workbook, rect, chartOptions, chartOptions.SeriesOptions, lx.SeriesOptions, lx.PointOptions, lx.SeriesNumber, Chart.Style, lx.SeriesCount);
        }

        /// <summary>
        /// An entry's own text colour wins over the legend's colour. With neither set, the text
        /// brush is solid black.
        /// </summary>
        private TUIBrush GetTextBrush(TFillStyle ifill, TLegendEntryOptions entryDef)
        {
            TFillStyle fill = ifill;
            if (entryDef != null && entryDef.TextFormat != null && entryDef.TextFormat.TextColor != null && entryDef.TextFormat.TextColor.Fill != null)
            {
                fill = entryDef.TextFormat.TextColor.Fill.GetFill(Workbook);
            }
            else if (ifill == null)
                return TUISolidBrush.Create(Colors.Black);

            return TBaseObjectRenderer.LineNumberTest(InnerRect, Canvas, Workbook, fill, Resolution, null);
        }

        private TUIFont GetEntryFont(TUIFont ifont, TLegendEntryOptions entryDef)
        {
            if (entryDef == null || entryDef.TextFormat == null || entryDef.TextFormat.Font == null) return ifont;

            TFlxChartFont f = entryDef.TextFormat.Font;
            return DOUBLE.OpenIfClosed(f.Font, Resolution);
        }

        private static TUITextDecoration GetEntryStyle(TUITextDecoration ist, TLegendEntryOptions entryDef)
        {
            if (entryDef == null || entryDef.TextFormat == null || entryDef.TextFormat.Font == null) return ist;

            TFlxChartFont f = entryDef.TextFormat.Font;
            return ExcelFont.ConvertTextDecoration(f.Font);
        }

        /// <summary>
        /// For non-bubble charts, draws a short line lineWidth × Resolution long starting at the
        /// symbol's centre, then a marker. With Thoroughfare the marker sits at the line's
        /// midpoint: with x 10, size 6, lineWidth 19.2 and Resolution 1, the line runs from 13 to
        /// 32.2 and the marker is at 22.6. Without it, the marker is at x + size = 16.
        /// </summary>
        private void DrawMarkerSymbol(double x, double y, double size, TSeriesPoint sp,
            TChartOptions  chartOptions, double lineWidth)
        {
            using (TUIPen pen = GetPenForSeries(sp, chartOptions, false))
            {
                TUIPen borderPen = null;

                TUIBrush brush = null;
                TUIBrush emptyBrush = null;

                double dummy;
                TChartMarkerType marker;
                double middleFix = Thoroughfare ? 0.5 : 1;
                double middleFix2 = Thoroughfare ? lineWidth/2 : 0;

                try
                {
                    TUISize markerSize;

                    TPointFormat lx = fRenderer.GetPointFormat(chartOptions, sp.PointIndex, fChartSeries[sp.SeriesIndex]);
                    TPointF leftCorner = new TPointF(x + size * middleFix + middleFix2 * Resolution, y + size / 2);
                    TSeriesPoint pr = new TSeriesPoint(fChartSeries[sp.SeriesIndex].SeriesNumber, sp.PointIndex);
                    // Bubble entries always use a circle, scaled by the point's bubble value when
                    // that value is a double and 1 otherwise. Their 3-D look follows the series'
                    // Bubbles3D option.
                    if (chartOptions.ChartType == TChartType.Bubble)
                    {
						marker = TChartMarkerType.Circle;
						markerSize = new TUISize(0, 0);

                        TScatterChartOptions bubbleOptions = (TScatterChartOptions)ChartOptions[fChartSeries[sp.SeriesIndex].ChartOptionsIndex];
                        ChartSeriesOptions so = TChartRenderer.TestSetTwice(chartOptions.SeriesOptions, fChartSeries[sp.SeriesIndex].Options, fChartSeries[sp.SeriesIndex].SeriesNumber);

                        bool bubbles3d = so != null && so.MiscOptions != null && so.MiscOptions.Bubbles3D;

						double bubbleSize = 1;
						if (fBubbleSeries != null && fBubbleSeries[sp.SeriesIndex].DataValues != null && sp.PointIndex >= 0
							&& sp.PointIndex < fBubbleSeries[sp.SeriesIndex].DataValues.Length &&
							fBubbleSeries[sp.SeriesIndex].DataValues[sp.PointIndex] is double)
						{
							bubbleSize = (double)fBubbleSeries[sp.SeriesIndex].DataValues[sp.PointIndex];
						}

                        Owner.ParseUndefined(lx, chartOptions, leftCorner, bubbleOptions, out borderPen, out brush, out emptyBrush, size, bubbleSize, bubbles3d);
                    }
                    else
                    {
                        Owner.UnZipCatalog(lx, chartOptions.SeriesOptions, fChartSeries[sp.SeriesIndex], pr, fClipPath, leftCorner, size, chartOptions.ChangeColorsOnEachSeries,
                                out borderPen, out brush, out dummy, out marker, out markerSize);

                        // The marker is drawn at the legend symbol size, whatever size the series
                        // uses.
                        markerSize.Width = size; markerSize.Height = size;
                    }

                    // Caps the line width before the line is drawn, so thick series lines do not
                    // swamp the small symbol.
                    NormalizeLineSize(pen, borderPen != null || brush != null);
					if (chartOptions.ChartType != TChartType.Bubble)
						Canvas.DrawLine(pen, x + size * 0.5, y  + size / 2, x + size * 0.5 + lineWidth * Resolution, y + size / 2 );

                    TChartRenderer.Separator2(new TAxisCanvas(Canvas, TUIRectangle.Empty, InnerRect, OutputRect, Resolution), leftCorner, size * 20, 
                        marker, markerSize, borderPen, brush, emptyBrush, null, null, Resolution);
                }
                finally
                {
                    // The border pen and brushes come from the out parameters and are disposed
                    // here even if drawing throws. The line pen is disposed by the using block.
                    if (borderPen != null)
                        borderPen.Dispose();
                        
                    if (brush != null)
                        brush.Dispose();


                    if (emptyBrush != null)
                        emptyBrush.Dispose();
                }

            }
        }

        /// <summary>
        /// Example at Resolution 1: a width of 8 is cut to 5. When a marker or an arrow is present
        /// it is cut further, to 3.5.
        /// </summary>
        private void NormalizeLineSize(TUIPen pen, bool hasMarker)
        {
			if (pen == null) return;
			if (pen.Width > 5*Resolution)
				pen.Width = 5*Resolution;
			double maxArrowWidth = 3.5*Resolution;
			if (hasMarker || (pen.HeadArrow.Style != TArrowStyle.None || pen.TailArrow.Style != TArrowStyle.None))
			{
				if (pen.Width > maxArrowWidth)
					pen.Width = maxArrowWidth;
			}
        }

        /// <summary>
        /// The pen ignores the plot border and is capped at width 3. With Thoroughfare the box is
        /// as wide as the line symbols, so all symbols line up; otherwise it is a square of the
        /// symbol size.
        /// </summary>
        private void DrawRectangleSymbol(double x, double y, double size, TSeriesPoint sp, TChartOptions chartOptions, double lineWidth)
        {
            using (TUIPen pen = GetPenForSeries(sp, chartOptions, true))
            {
                if (pen != null)
                {
                    if (pen.Width > 3) pen.Width = 3;
                }

                double legendWidth = Thoroughfare ? lineWidth * Resolution : size;

                TUIRectangle rect = new TUIRectangle(
                    x + size * 0.5, y,
                    legendWidth, size);

                using (TUIBrush brush = GetBrushForSeries(sp, chartOptions,
                    rect))
                {
                    Canvas.DrawAndFillRectangle(pen, brush, rect.X, rect.Y, rect.Width,
                        rect.Height);
                }
            }
        }

        #endregion

		#region Fields

		/// <summary>
		/// Default line-symbol length, replaced by DashedLineSymbolWidth when any entry's line is
		/// dashed.
		/// </summary>
		public const double BytesRead = 19.2;
		private const double DashedLineSymbolWidth = 25.2;
		/// <summary>
		/// Multiplies the symbol width to give the text margin when no entry draws a line.
		/// </summary>
		private const double SymbolWidthFactor = 2.5;

		private readonly TChartLegend fLegendOptions;

        private readonly ChartSeries[] fChartSeries;
		private readonly ChartBubbleSeries[] fBubbleSeries;

		/// <summary>
		/// Rebuilt on each layout pass; SourceBinding holds each entry's measured size.
		/// </summary>
		private SomethingB fLegendList;
		private TUIRectangle fLegendBounds;
		/// <summary>
		/// Set by CheckSeriesLines; switches symbol margins and shapes to line-sized ones.
		/// </summary>
		public bool Thoroughfare;
		/// <summary>
		/// Column count of the drawing grid, set by MeasureListEntries and narrowed by CalcColumns.
		/// </summary>
		private int inColumns;
		private TUISize fLegendSymbolSize;

		private readonly bool fClipPath;

		/// <summary>
		/// Supplies SameOptions, which chooses per-point entries, and the point formats used for
		/// pens and brushes.
		/// </summary>
		[Borrower]
		private readonly TSeriesFormats fRenderer;
		#endregion
	}
}
