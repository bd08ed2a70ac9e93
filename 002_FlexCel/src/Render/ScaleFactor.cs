/*
 * Lays out and draws a chart legend. ReadIntFixed, or TestServer when the legend sits inside the
 * chart, calls CalcLegendRect to do the layout. CalcLegendRect decides whether entries get a line
 * symbol (DecoratedDao), builds Entries, measures each entry, picks LegendRect from the placement
 * and then derives ColumnCount. TestServer then draws the frame with Test1x0x0 and the entries
 * with ComputeSHA256, which wraps captions into a grid, shrinks or clips rows, and draws one
 * symbol per entry through TestMonthShift. Entries, LegendRect, ColumnCount, CharSize and
 * DecoratedDao are written during layout and only read while drawing, so a layout call must come
 * before drawing.
 */
using System;
using System.Text;
using System.Globalization;
using FlexCel.Core;

#nullable disable
namespace FlexCel.Render
{
	/// <summary>
	/// The methods to render a legend. 
	/// </summary>
	internal class ScaleFactor: JsonOutput
	{
		#region Public Const

		/// <summary>
		/// The length of the line drawn beside a legend entry when the series line is solid.
		/// </summary>
		public const double CurrentTabPage = 19.2;

		#endregion

		#region Private Const
		/// <summary>
		/// Line length used for every entry when GetLineLength finds any entry whose series pen is
		/// not solid, so all symbols stay aligned.
		/// </summary>
		private const double DashedLineLength = 25.2;
		/// <summary>
		/// Multiplier of the reference character width that is reserved for the symbol when no
		/// entry needs a line segment (DecoratedDao false).
		/// </summary>
		private const double SymbolWidthFactor = 2.5;

		#endregion

		#region Fields
		/// <summary>
		/// Indexed by the series part (Ordered) of an entry's EmptyArguments; each series'
		/// ChartOptionsIndex selects its options in PrefixAlias.
		/// </summary>
		private readonly ChartSeries[] Series;
		/// <summary>
		/// Parallel to Series and read only for bubble charts, to get a point's bubble size; may be
		/// null.
		/// </summary>
		private readonly ChartBubbleSeries[] BubbleSeries;
		private readonly TChartLegend Legend;
		/// <summary>
		/// Null until CalcLegendRect runs. Each entry holds its caption (UsernameTarget), its
		/// measured size (Started) and its series/point index (EmptyArguments, with point -1 for a
		/// whole-series entry).
		/// </summary>
		private FormHelper Entries;

		/// <summary>
		/// Final legend box from layout; a zero rectangle when there is no legend, or when it may
		/// overlap an inside chart.
		/// </summary>
		private TUIRectangle LegendRect;

		/// <summary>
		/// True when at least one visible, non-bubble, line-style series has a pen. The symbol area
		/// then grows to hold a line segment of lineLength plus the marker.
		/// </summary>
		public bool DecoratedDao;

		/// <summary>
		/// Entries per row. MeasureEntries sets it to Entries.Count, and CalcColumnCount may narrow
		/// it. When it equals Entries.Count, drawing uses the single-row mode with computed
		/// spacing.
		/// </summary>
		private int ColumnCount;
		/// <summary>
		/// Measured size of "a" in the legend font. It serves as the symbol size and as the unit
		/// for symbol padding.
		/// </summary>
		private TUISize CharSize;
		private readonly bool InsideChart;
		/// <summary>
		/// GroupIncrease switches the legend to one entry per point of the first series;
		/// SwitchChunk supplies per-point formats for pens and brushes.
		/// </summary>
		[Borrower] private readonly InnerSource SeriesFormats;
		#endregion

		

		#region Constructors
		internal ScaleFactor(MvxApplication owner, ExcelFile xls, IFlxGraphics canvas, ExcelChart chart, TUIRectangle chartRect, TUIRectangle plotRect, ChartSeries[] series, ChartBubbleSeries[] bubbleSeries, Provenance fontCache, double scale, TChartOptions[] chartOptions, bool insideChart, bool firstBaseFlag, bool secondBaseFlag, InnerSource seriesFormats)
			: base(owner, xls, canvas, chart, chartRect, plotRect, chartRect, fontCache, scale, chartOptions, firstBaseFlag, secondBaseFlag)
		{
			// May be null, meaning no legend; ReadIntFixed, SetLineInfo, CalcLegendRect and
			// TestServer check for that before touching it.
			Legend = Patterns.GetChartLegend();
			Series = series;
			BubbleSeries = bubbleSeries;
			InsideChart = insideChart;
			SeriesFormats = seriesFormats;			
		}
		#endregion

		#region Private Events
		/// <summary>
		/// Returns the rectangle where the legend is placed.
		/// </summary>
		internal TUIRectangle GetShared()
		{
			return LegendRect;
		}
	
		/// <summary>
		/// Layout entry point. An overlapping legend inside the chart is left empty here because
		/// TestServer lays it out itself when InsideChart is set.
		/// </summary>
		internal void ReadIntFixed(double titleHeight)
		{
			if (Legend == null)
			{
				LegendRect = new TUIRectangle(0, 0, 0, 0); 
			}
			else if (InsideChart && Legend.CanOverlapWithChart)
			{
				LegendRect = new TUIRectangle(0, 0, 0, 0); 
			}
			else
			{
				CalcLegendRect(titleHeight, Legend.Placement);
			}
		}

		/// <summary>
		/// Placement used for docked layout; the result equals Legend.Placement, or NotDocked when
		/// there is no legend.
		/// </summary>
		internal TChartLegendPos SetLineInfo()
		{
			if (Legend == null) return TChartLegendPos.NotDocked;
			if (Legend.Placement != TChartLegendPos.NotDocked) return Legend.Placement;
			return TChartLegendPos.NotDocked;
		}

		/// <summary>
		/// Calculates the rectangle for the legend.
		/// </summary>
		/// <param name="titleHeight">The height taken by the title at the top of the chart.</param>
		/// <param name="placement">Where the legend is placed.</param>
		private void CalcLegendRect(double titleHeight, TChartLegendPos placement)
		{
			if (Legend == null) 
			{
				LegendRect = new TUIRectangle(0, 0, 0, 0); //Empty rectangle.
				return;
			}
			// Order matters: DecoratedDao must be known before MeasureEntries picks the symbol
			// width. Entries must exist before GetLineLength scans their pens, otherwise it falls
			// back to the solid length.
			InitializeApp(PrefixAlias);
			Entries = CreateEntries();
			MeasureEntries(GetLineLength());

			// Corner, Right and Left share the side layout; Top and Bottom center one row or a
			// grid horizontally. NotDocked first runs a side layout only to get a default origin,
			// then replaces the box with the stored position.
			switch (placement)
			{
				case TChartLegendPos.Bottom:
					CalcTopBottomRect(false, titleHeight);
					break;
				case TChartLegendPos.Corner:
					CalcSideRect(Legend.Placement, titleHeight);
					break;
				case TChartLegendPos.Top:
					CalcTopBottomRect(true, titleHeight);
					break;
				case TChartLegendPos.Right:
					CalcSideRect(Legend.Placement, titleHeight);
					break;
				case TChartLegendPos.Left:
					CalcSideRect(Legend.Placement, titleHeight);
					break;
				case TChartLegendPos.NotDocked:
				default:
                    // The placement argument can be NotDocked while Legend.Placement is docked
                    // (see TestServer), so the side layout uses Legend.Placement and maps
                    // NotDocked to Right.
                    CalcSideRect(Legend.Placement == TChartLegendPos.NotDocked ? TChartLegendPos.Right : Legend.Placement, titleHeight);
					TPointF origin = new TPointF(LegendRect.Left, LegendRect.Top);
					// The zero-based position is measured against LastCallNum; the older Position
					// is measured against CurrentMember.
					if (Legend.PositionZeroBased.HasValue)
						LegendRect = Legend.PositionZeroBased.Value.CalcRect(origin, LastCallNum);
					else
						LegendRect = Legend.Position.CalcRect(origin, CurrentMember);
					break;
			}
			// Must run after LegendRect is final, because the column count depends on its width.
			CalcColumnCount();
		}

		/// <summary>
		/// Width is the widest entry, capped at a third of LastCallNum's width. Height is one row
		/// per entry, or the wrapped height when the cap applied, clamped to the space below the
		/// title.
		/// </summary>
		private void CalcSideRect(TChartLegendPos placement, double titleHeight)
		{
			double maxWidth;
			double maxHeight;
			GetMaxEntrySize(out maxWidth, out maxHeight);
			// No measurable entry gives a zero-size box at the right edge (Right/Corner) or the
			// left edge (other placements).
			if (maxWidth == 0)
			{
				LegendRect = new TUIRectangle(placement == TChartLegendPos.Right || placement == TChartLegendPos.Corner ? LastCallNum.Right : LastCallNum.Left, LastCallNum.Top, 0, 0);
				return;
			}

			double height;
			// Example: LastCallNum width 600 and widest entry 250; 250 > 200, so width becomes 200
			// and each caption is re-wrapped at 200 to get the height.
			if (maxWidth > LastCallNum.Width/3)
			{
				maxWidth = LastCallNum.Width/3;
				height = CalcWrappedHeight(maxWidth);
			}
			else 
			{
				// Math.Ceiling of a whole count changes nothing, so each entry gets maxHeight +
				// Filename; e.g. 4 entries of height 12 give 4 * (12 + Filename).
				height = Math.Ceiling(Entries.Count * 1.0) * (maxHeight + AtomJson.Filename);
			}

			// Keeps a Duration margin above and below plus room for the title.
			if (height > LastCallNum.Height - AtomJson.Duration * 2 - titleHeight) 
			{
				height = LastCallNum.Height - AtomJson.Duration * 2 - titleHeight;
			}	

			double width = maxWidth;

			switch (placement)
			{
				case TChartLegendPos.Corner:
					double extraTop = 0;
					// A corner legend taller than a third of the chart is pushed down one more
					// Duration.
					if (height > LastCallNum.Height / 3.0) extraTop += AtomJson.Duration;
					LegendRect = new TUIRectangle(LastCallNum.Right - width - AtomJson.Duration - AtomJson.Exterior, LastCallNum.Top + AtomJson.Duration + titleHeight + extraTop, width + AtomJson.Exterior, height);
					break;

				case TChartLegendPos.Right:
					// Centers the box vertically between the title's bottom and the chart bottom.
					// Example: Top 0, title 20, Bottom 400, height 100 gives top (0+20+400-100)/2
					// = 160, leaving 140 above and 140 below.
					LegendRect = new TUIRectangle(LastCallNum.Right - width - AtomJson.Duration - AtomJson.Exterior, (LastCallNum.Top + titleHeight + LastCallNum.Bottom - height) / 2, width + AtomJson.Exterior, height);
					break;

				case TChartLegendPos.Left:
					LegendRect = new TUIRectangle(LastCallNum.Left + AtomJson.Duration, (LastCallNum.Top + titleHeight + LastCallNum.Bottom - height) / 2, width + AtomJson.Exterior, height);
					break;
			}
		}

		/// <summary>
		/// Wraps each non-null caption at maxWidth with MergeResult.TypedInvoke and sums the
		/// resulting heights plus Filename per entry; null captions add nothing.
		/// </summary>
		private double CalcWrappedHeight(double maxWidth)
		{
			TUIFont font = GetLegendFont();

			double result = 0;
			for (int i = 0; i < Entries.Count; i++)
			{
				if (Entries[i].UsernameTarget != null)
				{
					StringLiteral lines = new StringLiteral();
					NonRequest offsets = new NonRequest();
					TUISize size;
					double wrapWidth = maxWidth;
					MergeResult.TypedInvoke(Server, VisualChild, TextResource, new TTextAndUnicodeInfo(new TRichString(Entries[i].UsernameTarget), TFlxReadingOrder.Context), font, wrapWidth, lines, out size, false, offsets, null);
					result += size.Height + AtomJson.Filename;
				}
			}

			return result;
		}

		/// <summary>
		/// Width and height maxima are taken independently, so they may come from different
		/// entries; both stay 0 when Entries is empty.
		/// </summary>
		private void GetMaxEntrySize(out double maxWidth, out double maxHeight)
		{
			maxWidth = 0;
			maxHeight = 0;
			for (int i = 0; i < Entries.Count; i++)
			{
				double width = Entries[i].Started.Width;
				if (width > maxWidth) maxWidth = width;

				double height = Entries[i].Started.Height;
				if (height > maxHeight) maxHeight = height;
			}
		}

		/// <summary>
		/// Uses a single row when everything fits in 91% of the chart width, otherwise a grid. The
		/// box is centered horizontally, widened by Exterior on both sides, and placed under the
		/// title or above the bottom margin.
		/// </summary>
		private void CalcTopBottomRect(bool atTop, double titleHeight)
		{
			double width;
			double height;
			if (!FitsInOneRow(out width, out height)) CalcGridSize(out width, out height);

			double top = atTop ? (LastCallNum.Top + titleHeight + AtomJson.Duration) : (LastCallNum.Bottom - height - AtomJson.Filename - AtomJson.Duration);

			LegendRect = new TUIRectangle((LastCallNum.Left + LastCallNum.Right - width) / 2 - AtomJson.Exterior, top, width + 2 * AtomJson.Exterior, height + AtomJson.Filename);
		}


		/// <summary>
		/// Loops one step past the last entry so that n == Entries.Count closes the row. Returns
		/// false at the first overflow; the caller then overwrites the outputs with CalcGridSize.
		/// </summary>
		private bool FitsInOneRow(out double rowWidth, out double rowHeight)
		{
			rowWidth = 0;
			double CurrWidth = 0;
			rowHeight = 0;
			double LineHeight = 0;

			for (int n = 0; n <= Entries.Count; n++)
			{
				double ItemWidth = 0;
				if (n < Entries.Count)
				{
					if (Entries[n].Started.Height > LineHeight) LineHeight = Entries[n].Started.Height;
					ItemWidth = Entries[n].Started.Width;
				}

				// Example: chart width 500 gives a limit of 455; with widths 200, 200 and 100, the
				// third entry makes 500 > 455, so the result is false.
				if (CurrWidth + ItemWidth > LastCallNum.Width * 0.91 || n == Entries.Count)
				{
                    if (CurrWidth > rowWidth) rowWidth = Math.Min(CurrWidth, LastCallNum.Width * 0.91);
					rowHeight += LineHeight;
					return n == Entries.Count;
				}
				else
				{
					CurrWidth += ItemWidth;
				}
			}
			return true;
		}

		/// <summary>
		/// Grid sized by the widest entry. columns = floor(0.91 * width / maxWidth), at least 1.
		/// rows = ceil(count / columns).
		/// </summary>
		private void CalcGridSize(out double width, out double height)
		{
			double maxWidth;
			double maxHeight;
			GetMaxEntrySize(out maxWidth, out maxHeight);
			if (maxWidth == 0)
			{
                width = 0;
                height = 0;
                return;
			}

			// Example: width 500 and widest entry 120 give floor(455 / 120) = 3 columns; 7 entries
			// then take ceil(7 / 3) = 3 rows, and width = 360.
			double columns = (int)Math.Floor(LastCallNum.Width * 0.91 / maxWidth);
			if (columns < 1) columns = 1;

			width = columns * maxWidth; 
			// columns is a double, so this division is fractional and Math.Ceiling rounds up a
			// partial last row.
			height = Math.Ceiling(Entries.Count / columns) * maxHeight;
		}

		/// <summary>
		/// If true, the entry is not shown in the legend.
		/// </summary>
		/// <param name="seriesIndex">Index of the series.</param>
		/// <param name="pointIndex">Index of the point, or -1 for the whole series.</param>
		/// <returns></returns>
		private bool IsEntryHidden(int seriesIndex, int pointIndex)
		{
			// Out-of-range series and series without data values count as hidden. Otherwise the
			// entry is hidden only when LegendOptions has an entry at pointIndex (including -1 for
			// the series) marked EntryDeleted.
			if (seriesIndex < 0 || seriesIndex >= Series.Length || Series[seriesIndex].DataValues == null) return true;
			return Series[seriesIndex].LegendOptions[pointIndex] != null && Series[seriesIndex].LegendOptions[pointIndex].EntryDeleted;
		}

        /// <summary>
        /// Chart types whose legend symbol is drawn as a line and marker (DrawLineSymbol) rather
        /// than a filled box: Line, Scatter, Bubble, and Radar in Standard or Marker style. Other
        /// radar styles and other types return false.
        /// </summary>
        public static bool InYear(TChartOptions options)
        {
            switch (options.ChartType)
            {
                case TChartType.Line:
                case TChartType.Scatter:
                    return true;

                case TChartType.Radar:
                    TRadarChartOptions RadarOptions = (TRadarChartOptions)options;
                    return RadarOptions.RadarStyle == TChartRadarStyle.Standard || RadarOptions.RadarStyle == TChartRadarStyle.Marker;

                case TChartType.Bubble:
                    return true;
            }
            return false;
        }

        private bool HasLinePen(TChartOptions options, NullableInfo index)
        {
            // The pen is created only to test whether the series has one, and is disposed at once.
            using (TUIPen pen = CreateSeriesPen(index, options, false))
            {
                return pen != null;
            }
        }

		/// <summary>
		/// Resets and recomputes DecoratedDao. In GroupIncrease mode only series 0 with
		/// chartOptions[0] is checked; otherwise any qualifying series sets it. Bubble charts pass
		/// InYear but are excluded here, since their symbol draws no line.
		/// </summary>
		public void InitializeApp(TChartOptions[] chartOptions)
		{
			DecoratedDao = false;
			if (SeriesFormats.GroupIncrease)
			{
				if (InYear(chartOptions[0]) && !IsEntryHidden(0, -1) && chartOptions[0].ChartType != TChartType.Bubble && HasLinePen(chartOptions[0], new NullableInfo(0, -1)))
				{
					DecoratedDao = true;
					return;
				}

			}
			else
			{
				for (int u = 0; u < Series.Length; u++)
				{
					int t = Series[u].ChartOptionsIndex;
					if (InYear(chartOptions[t]) && !IsEntryHidden(u, -1) && chartOptions[t].ChartType != TChartType.Bubble && HasLinePen(chartOptions[t], new NullableInfo(u, -1)))
					{
						DecoratedDao = true;
					}
				}
			}
		}

        private FormHelper CreateEntries()
		{
			FormHelper result;
			// Per-point mode: one entry per data value of series 0. Per-series mode: one entry per
			// visible series.
			if (SeriesFormats.GroupIncrease) //all series has the same caption, they are different points.
			{
				result = new FormHelper();
				if (Series.Length > 0 && Series[0].DataValues != null)
				{
					for (int z = 0; z < Series[0].DataValues.Length; z++)
					{
						if (!IsEntryHidden(0, z)) 
						{
							// Without categories the caption is the 1-based point number, e.g.
							// point 0 gives "1".
							if(Series[0].CategoriesValuesArray == null)
								result.Add(new CompareFiles((z+1).ToString(CultureInfo.CurrentCulture), 0, z));
							else if (z < Series[0].CategoriesValuesArray.Length)
							{
                                object[,] g = Series[0].CategoriesValuesArray;
                                string caption = null;
                                if (g != null && z >= 0 && z < g.GetLength(0))
                                {
                                    // The category at row z is formatted through its format array
                                    // and AtomCodecs; a null result skips the point.
                                    caption = UrlNewTarget.DoSquare(g, Series[0].CategoriesFormatsArray, z, AtomCodecs);
                                }

                                if (caption != null) result.Add(new CompareFiles(caption, 0, z));
							}
						}
					}
				}
			}
			else
			{
				result = new FormHelper();
				for (int y = 0; y < Series.Length; y++)
				{
					int i = y;
					// Point index -1 marks a whole-series entry; IsEntryHidden, LegendOptions and
					// the pen/brush helpers all receive this pair.
					if (!IsEntryHidden(i, -1))
						result.Add(new CompareFiles(PrintHashCode(Series[i].TitleValue, Series[i].SeriesNumber), y, -1));
				}
			}


			return result;
		}



		/// <summary>
		/// A missing title becomes the localized series text followed by the 1-based number, e.g.
		/// seriesNumber 2 gives that text plus "3"; otherwise the title passes through
		/// LogWriter.RemoveHandlers.
		/// </summary>
		internal static string PrintHashCode(object title, int seriesNumber)
		{
			if (title == null)
			{
				return FlxMessages.GetString(FlxMessage.TxtSeries) + (seriesNumber + 1).ToString(CultureInfo.CurrentCulture);
			}
			
			return LogWriter.RemoveHandlers(title);
		}

        /// <summary>
        /// Sets each entry's Started to the widest caption line plus the symbol width, with height
        /// being the sum of line heights. It also resets ColumnCount to one row of all entries.
        /// </summary>
        private void MeasureEntries(double lineLength)
        {
            ColumnCount = Entries.Count;
            TUIFont font = GetLegendFont();
            CharSize = ToTimeSpan(font);
            double symbolWidth;
            // Example with CharSize.Width 6 and TextResource 1: a line symbol of length 19.2 takes
            // 6 + (19.2 + 2) = 27.2, while a box symbol takes 6 * 2.5 = 15.
            if (DecoratedDao)
            {
                symbolWidth = CharSize.Width + (lineLength + 2) * TextResource;
            }
            else
            {
                symbolWidth = CharSize.Width * SymbolWidthFactor;
            }
            for (int i = 0; i < Entries.Count; i++)
            {
                // Captions are split on '\n' so that explicit line breaks add height instead of
                // width.
                string[] lines = Entries[i].UsernameTarget.Split('\n');

                double maxWidth = 0;
                double totalHeight = 0;

                foreach (string line in lines)
                {
                    TTextAndUnicodeInfo text = new TTextAndUnicodeInfo((TRichString)line, TFlxReadingOrder.Context);
                    TUISize size = Server.MeasureStringEmptyHasHeight(text, font, null);
                    if (size.Width > maxWidth) maxWidth = size.Width;
                    totalHeight += size.Height;
                }

                Entries[i].Started = new TUISize(maxWidth + symbolWidth, totalHeight);
            }
        }

        /// <summary>
        /// Measures the single character "a" left-to-right as the reference size for symbols and
        /// padding.
        /// </summary>
        public TUISize ToTimeSpan(TUIFont font) {
            TTextAndUnicodeInfo text = new TTextAndUnicodeInfo((TRichString)"a", TFlxReadingOrder.LeftToRight);
            return Server.MeasureString(text, font, (TUIInfo)null);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Starts with all entries in one row and narrows ColumnCount to how many copies of each
        /// entry fit in LegendRect's width. If the running total fits the available width, it
        /// returns to a single row of all entries.
        /// </summary>
        private void CalcColumnCount()
        {
            #region InitialMaxPerRow
            ColumnCount = Entries.Count;
            double usedWidth = 0;
            double availableWidth = LegendRect.Width - 2 * AtomJson.Exterior + 2; //+2 to account for rounding errors.

            for (int i = 0; i < Entries.Count; i++)
            {
                TUISize size = Entries[i].Started;
                if (size.Width > 0)
                {
                    // The total stops growing once it reaches the available width, since exceeding
                    // it is all the final check needs.
                    if (usedWidth < availableWidth)
                    {
                        usedWidth += size.Width;
                    }
                    // Example: an entry 120 wide in a 250-wide box fits twice, so ColumnCount
                    // drops to 2 unless it is already smaller.
                    int fitCount = (int)(LegendRect.Width / size.Width);
                    if (fitCount < 1) fitCount = 1;
                    if (fitCount < ColumnCount)
                    {
                        ColumnCount = fitCount;
                    }
                }
                // Once down to one column and overflowing, later entries cannot change the result.
                if (ColumnCount <= 1 && usedWidth > availableWidth) break;
            }

            if (usedWidth <= availableWidth) ColumnCount = Entries.Count;
            #endregion

        }

		/// <summary>
		/// Drawing entry point. Inside a chart, the layout is redone here. A legend not bound to
		/// the chart on either axis and without auto size uses its stored position (NotDocked);
		/// otherwise it uses the docked placement. Outside a chart it relies on the earlier
		/// ReadIntFixed layout.
		/// </summary>
		internal void TestServer(double titleHeight)
		{
			if (Legend == null) 
			{
				return;
			}
			if (InsideChart)
			{
				if (Legend.Position.XMode != TChartFloatingMode.BoundToChart || Legend.Position.YMode != TChartFloatingMode.BoundToChart)
				{
					if (!HasAutoSize())	CalcLegendRect(titleHeight, TChartLegendPos.NotDocked);
					else CalcLegendRect(titleHeight, SetLineInfo());
				}
				else CalcLegendRect(titleHeight, SetLineInfo());
			}
			// The frame is drawn even when there are no entries.
			Test1x0x0();
			if (Entries.Count <= 0) return;
			ComputeSHA256(GetLineLength());
		}

		private double GetLineLength()
		{
			if (Entries == null) return CurrentTabPage;

            #region GetLineLength
            for (int i = 0; i < Entries.Count; i++)
            {
                // Every entry's series pen is checked; the first non-solid pen decides the longer
                // length.
                NullableInfo index = Entries[i].EmptyArguments;
                int seriesIndex = index.Ordered;
                int optionsIndex = Series[seriesIndex].ChartOptionsIndex;

                using (TUIPen pen = CreateSeriesPen(index, PrefixAlias[optionsIndex], false))
                {
                    if (pen != null && pen.DashStyle != TPenDashStyle.Solid) return DashedLineLength;
                }
            }
            #endregion

            return CurrentTabPage;
		}

		private bool HasAutoSize()
		{
			// True only when a zero-based position exists and its height or width mode is Auto.
			if (!Legend.PositionZeroBased.HasValue) return false;
			if (Legend.PositionZeroBased.Value.HeightMode != TChartLayoutMode.Auto) return Legend.PositionZeroBased.Value.WidthMode == TChartLayoutMode.Auto;
			return true;
		}
            
        #region Render
        internal void Test1x0x0()
        {
            #region Border
            // The frame pen falls back to black and the fill to white; the box is filled and
            // outlined in one call.
            using (TUIPen pen = Singletons.DrawRectangle(Legend.Frame, Colors.Black, LeafCmplx32.CloseTypes))
            using (TUIBrush brush = Singletons.CheckContext(Server, AtomCodecs, LegendRect, Legend.Frame, Colors.White, LeafCmplx32.CloseTypes))
            {
                Server.DrawAndFillRectangle(pen, brush, LegendRect.X, LegendRect.Y, LegendRect.Width, LegendRect.Height);
            }
			#endregion
		}

        /// <summary>
        /// Draws the entries in a grid of ColumnCount columns. It wraps captions per cell, fits
        /// rows into LegendRect by shrinking or clipping, spreads leftover height between rows,
        /// then draws each symbol and its text lines.
        /// </summary>
        internal void ComputeSHA256(double lineLength)
        {
            if (Entries == null || ColumnCount < 1 || Entries.Count <= 0) return;

            TUIFont font = GetLegendFont();
            TUITextDecoration decoration = GetLegendDecoration();
            TFillStyle textFill = null;

            if (Legend.TextOptions != null && Legend.TextOptions.TextColor != null && Legend.TextOptions.TextColor.Fill != null) textFill = Legend.TextOptions.TextColor.Fill.GetFill(AtomCodecs);

            // Row count is a ceiling in integer arithmetic; e.g. 7 entries in 3 columns give (6 /
            // 3) + 1 = 3 rows.
            double columnWidth = LegendRect.Width / ColumnCount;
            int rowCount = ((Entries.Count - 1) / ColumnCount) + 1;

            double symbolWidth;
            if (DecoratedDao)
            {
                symbolWidth = CharSize.Width + (lineLength + 2) * TextResource;
            }
            else
            {
                symbolWidth = CharSize.Width * SymbolWidthFactor;
            }

            // When a column is no wider than the symbol there is no room for text, so nothing is
            // drawn.
            if (columnWidth <= symbolWidth)
            {
                return;
            }

            double[] rowHeights = new double[rowCount];
            double[,] cellHeights = new double[rowCount, ColumnCount];
            StringLiteral[,] cellLines = new StringLiteral[rowCount, ColumnCount];
            double[,] cellOffsets = new double[rowCount, ColumnCount];

            SplitEntries(VisualChild, font, columnWidth, symbolWidth, rowHeights, cellHeights, cellLines, cellOffsets);

            double totalHeight = 0;
            for (int i = 0; i < rowHeights.Length; i++)
            {
                totalHeight += rowHeights[i];
            }
            if (totalHeight <= 0) return;

            #region Shrink
            // Scales all heights by 0.7 and keeps rows while they fit; the first row is always
            // kept. Example: box 50 with rows 40 and 40 become 28 and 28, and 28 + 28 > 50 leaves
            // one row with total 28.
            if (totalHeight > LegendRect.Height)
            { //try to shrink it.
                totalHeight = 0;
                for (int z = 0; z < rowHeights.Length; z++)
                {
                    rowHeights[z] *= 0.7;
                    for (int w = 0; w < ColumnCount; w++)
                    {
                        cellHeights[z, w] *= 0.7;
                        if (cellLines[z, w] != null)
                        {
                            for (int y = 0; y < cellLines[z, w].Count; y++)
                            {
                                cellLines[z, w][y].StatePlayback *= 0.7;
                            }
                        }
                    }
                    if (totalHeight + rowHeights[z] > LegendRect.Height && z > 0)
                    {
                        rowCount = z;
                        break;
                    }
                    else
                    {
                        totalHeight += rowHeights[z];
                    }
                }
                if (totalHeight <= 0 || rowCount <= 0) return;
            }
            #endregion


            bool clip;
            // If even the shrunken rows overflow, text is clipped to the box. The used height is
            // then set to the box height minus half the first line, leaving a small positive
            // spacing.
            clip = totalHeight > LegendRect.Height; //we still don't fit, if we don't overlap text, we will need to cut text.
            if (clip)
            {
                double halfLine = cellLines[0, 0].Count == 0 ? 0 : cellLines[0, 0][0].StatePlayback / 2;
                totalHeight = LegendRect.Height - halfLine;
            }

            // Leftover height is split evenly, with half a share above the first row. Example: box
            // 100, rows totalling 60, 2 rows give spacing 20, so the first row starts at 10.
            double rowSpacing = (LegendRect.Height - totalHeight) / rowCount;
            double columnSpacing = GetColumnSpacing();

            int entryIndex = -1;
            double currentY = rowSpacing / 2;
            // The first row never starts above the largest text offset of the first cell.
            if (currentY < cellOffsets[0, 0]) currentY = cellOffsets[0, 0];

            for (int row = 0; row < rowCount; row++)
            {
                double currentX = columnSpacing;
                for (int col = 0; col < ColumnCount; col++)
                {
                    entryIndex++;
                    if (entryIndex >= Entries.Count) return;

                    StringLiteral lines = cellLines[row, col];

                    // Vertically centers the symbol (CharSize.Width tall) against the cell's first
                    // line; empty cells borrow the first non-empty cell in the row.
                    double padding = lines == null || lines.Count == 0 ? GetRowPadding(cellLines, row) : (lines[0].StatePlayback - CharSize.Width) / 2;
                    TestMonthShift(LegendRect.X + CharSize.Width / 2 + currentX, LegendRect.Y + currentY + padding, CharSize.Width, Entries[entryIndex].EmptyArguments, lineLength);
                    if (lines != null)
                    {
                        double entryWidth = Entries[entryIndex].Started.Width + columnSpacing;
                        TLegendEntryOptions entryOptions = Series[Entries[entryIndex].EmptyArguments.Ordered].LegendOptions[Entries[entryIndex].EmptyArguments.Filler];
                        using (TUIBrush brush = CreateTextBrush(textFill, entryOptions))
                        {
                            TUIFont entryFont = GetEntryFont(font, entryOptions);
                            TUITextDecoration entryDecoration = GetEntryDecoration(decoration, entryOptions);
                            double textY = 0;
                            for (int k = 0; k < lines.Count; k++)
                            {
                                textY += lines[k].StatePlayback;
                                // A line running past its row height is clipped to its cell and
                                // ends the cell's lines; in overall clip mode each line is clipped
                                // to LegendRect. Graphics state is saved and restored around each
                                // clipped line.
                                if (textY > rowHeights[row] | clip)
                                {
                                    Server.SaveState();
                                    if (textY > rowHeights[row])
                                        Server.SetClipIntersect(new TUIRectangle(LegendRect.X + currentX, LegendRect.Y + currentY, entryWidth, rowHeights[row]));
                                    else
                                        Server.SetClipIntersect(LegendRect);
                                }
                                // Text starts after the symbol area, with one more TextResource of
                                // gap when symbols carry a line.
                                double textX = LegendRect.X + symbolWidth + currentX;
                                if (DecoratedDao)
                                {
                                    textX += 1.0 * TextResource;
                                }
                                // textY already includes the current line's height, so this is the
                                // line's bottom, raised by half a TextResource.
                                double baseY = LegendRect.Y + currentY + textY - 0.5 * TextResource;

                                TTextAndUnicodeInfo lineText = lines[k].NormalMode;
                                TUIColor textColor = Colors.Black;
                                TUISolidBrush solidBrush = brush as TUISolidBrush;
                                // Non-solid brushes fall back to black for the color passed to
                                // text formatting.
                                if (solidBrush != null) textColor = solidBrush.Color;

                                TTextAndUnicodeInfo formattedText = ArrayAccess.ListOneTime(lineText, TailableCursor, AtomCodecs, entryFont, entryDecoration, textColor, TextResource);

                                ArrayAccess.GetDefaultWeb(AtomCodecs, Server, VisualChild, TextResource, entryFont, entryDecoration, textColor, textX, lines[k].ReadIndex, baseY, 0, formattedText, 0, cellOffsets[row, col], lines[k].Bubbles, 1);

                                if (textY > rowHeights[row])
                                {
                                    Server.RestoreState();
                                    break;
                                }
                                else if (clip)
                                {
                                    Server.RestoreState();
                                }
                            }
                        }
                        // In single-row mode entries are packed by their own width plus spacing;
                        // in grid mode the next line snaps x to the column boundary instead.
                        currentX = currentX + entryWidth; //columnSpacing already added.
                    }
                    if (ColumnCount != Entries.Count) currentX = columnWidth * (col + 1);
                }
                currentY += rowHeights[row] + rowSpacing;
            }
        }


        /// <summary>
        /// Symbol padding for an empty cell, taken from the first non-empty cell in the row, or 0
        /// if there is none.
        /// </summary>
        private double GetRowPadding(StringLiteral[,] cellLines, int row)
        {
            for (int col = 0; col < cellLines.GetLength(1); col++)
            {
                StringLiteral lines = cellLines[row, col];
                if (lines != null && lines.Count > 0)
                {
                    return (lines[0].StatePlayback - CharSize.Width) / 2;
                }
            }
            return 0;
        }

        /// <summary>
        /// Only a single row of two or more entries gets spacing. The width left after Exterior and
        /// all entries is shared by Count + 1 gaps; e.g. width 400 and two entries totalling 250
        /// give (400 - Exterior - 250) / 3, floored at 0.
        /// </summary>
        private double GetColumnSpacing()
        {
            if (ColumnCount != Entries.Count || Entries.Count <= 1) return 0;
            double entriesWidth = 0;
            for (int n = 0; n < Entries.Count; n++)
            {
                entriesWidth += Entries[n].Started.Width;
            }
            double spacing = (LegendRect.Width - AtomJson.Exterior - entriesWidth) / (Entries.Count + 1);
            return Math.Max(0, spacing); //we must not go outside the limits
        }

        /// <summary>
        /// Assigns entries to cells row by row and wraps each caption. A single row wraps at the
        /// entry's own measured width; a grid wraps at the column width minus the symbol. Each row
        /// height is the tallest cell.
        /// </summary>
        private void SplitEntries(Provenance fontCache, TUIFont font, double columnWidth, double symbolWidth, double[] rowHeights, double[,] cellHeights, StringLiteral[,] cellLines, double[,] cellOffsets)
        {
            int col = 0;
            int row = 0;
            for (int i = 0; i < Entries.Count; i++)
            {
                string text = Entries[i].UsernameTarget;
                if (text == null) text = "";

                StringLiteral lines = new StringLiteral();
                NonRequest offsets = new NonRequest();
                TUISize size;
                double wrapWidth = Entries.Count == ColumnCount && ColumnCount > 1 ? Entries[i].Started.Width : columnWidth - symbolWidth;
                MergeResult.TypedInvoke(Server, fontCache, TextResource, new TTextAndUnicodeInfo(new TRichString(text), TFlxReadingOrder.Context), font, wrapWidth, lines, out size, false, offsets, null);

                if (rowHeights[row] < size.Height) rowHeights[row] = size.Height;
                cellHeights[row, col] = size.Height;
                cellLines[row, col] = lines;
                cellOffsets[row, col] = MaxValue(offsets);

                col++;
                if (col >= ColumnCount)
                {
                    col = 0;
                    row++;
                }
            }
        }

        /// <summary>
        /// Largest value, never below 0; 0 for null or empty.
        /// </summary>
        private static double MaxValue(NonRequest values)
        {
            if (values == null) return 0;
            double result = 0;
            for (int j = 0; j < values.Count; j++)
            {
                if (values[j] > result) result = values[j];
            }
            return result;
        }


        /// <summary>
        /// Uses the legend's own font when set, otherwise the default font, resolved through
        /// VisualChild at the TextResource scale.
        /// </summary>
        private TUIFont GetLegendFont()
        {
            TUIFont font;
            if (Legend.TextOptions != null && Legend.TextOptions.Font != null)
            {
                font = VisualChild.GetOrDefault(Legend.TextOptions.Font.Font, TextResource);
            }
            else
            {
                font = VisualChild.GetOrDefault(Patterns.DefaultFont.Font, TextResource);
            }
            return font;
        }

        /// <summary>
        /// Same fallback as GetLegendFont, so font and decoration always come from the same source.
        /// </summary>
        private TUITextDecoration GetLegendDecoration()
        {
            if (Legend.TextOptions != null && Legend.TextOptions.Font != null)
            {
                return ExcelFont.ConvertTextDecoration(Legend.TextOptions.Font.Font);
            }
            return ExcelFont.ConvertTextDecoration(Patterns.DefaultFont.Font);
        }

        public void TestMonthShift(double x, double y, double size, NullableInfo index, double lineLength)
        {
            //To know how to draw it, we have to search the overlaper series for the chart.
            int seriesIndex = index.Ordered;
            // The symbol style follows the chart options of the entry's own series, so combined
            // charts can mix line and box symbols.
            int optionsIndex = Series[seriesIndex].ChartOptionsIndex;


            if (InYear(PrefixAlias[optionsIndex]))
            {
                DrawLineSymbol(x, y, size, index, PrefixAlias[optionsIndex], lineLength);
                return;
            }
            DrawAreaSymbol(x, y, size, index, PrefixAlias[optionsIndex], lineLength);
        }

        private TUIPen CreateSeriesPen(NullableInfo index, TChartOptions options, bool forArea)
        {
            // The format is resolved per point (Filler); forArea asks for an area-outline pen. The
            // result may be null, and callers check for that.
            UnaryPixelOp format = SeriesFormats.SwitchChunk(options, index.Filler, Series[index.Ordered]);
            return Singletons.OnFocusItem(options, options.SeriesOptions, format.MultiFactor, format.Bufbak, format.HasDefault, forArea, format.MaskErrors);
        }

        private TUIBrush CreateSeriesBrush(NullableInfo index, TChartOptions options, TUIRectangle rect)
        {
            UnaryPixelOp format = SeriesFormats.SwitchChunk(options, index.Filler, Series[index.Ordered]);
            return OrderStatusDto.NewEnum(Server, AtomCodecs, rect, options, options.SeriesOptions, format.MultiFactor, format.Bufbak, format.HasDefault, Patterns.Style, format.MaskErrors);
        }

        /// <summary>
        /// As the caption of a series nor point can have their own background, pattern fill, etc, because they set up textcolor and area, 
        /// then we have to create our brushes from these values instead of using values from the series pattern and textoptions.
        /// Pattern options can also change.
        /// </summary>
        /// <param name="defaultFill">The fill of the legend text.</param>
        /// <param name="entryOptions">The options of the legend entry.</param>
        /// <returns></returns>
        private TUIBrush CreateTextBrush(TFillStyle defaultFill, TLegendEntryOptions entryOptions)
        {
            // An entry's own text fill overrides the legend fill; with neither, a plain black
            // brush is returned.
            TFillStyle fill = defaultFill;
            if (entryOptions != null && entryOptions.TextFormat != null && entryOptions.TextFormat.TextColor != null && entryOptions.TextFormat.TextColor.Fill != null) fill = entryOptions.TextFormat.TextColor.Fill.GetFill(AtomCodecs);
            else if (defaultFill == null) return TUISolidBrush.Create(Colors.Black);

            return BlackBranch.FindTreeNode(LastCallNum, Server, AtomCodecs, fill, TextResource, null);
        }


        private TUIFont GetEntryFont(TUIFont defaultFont, TLegendEntryOptions entryOptions)
        {
            // Per-entry font overrides the legend font only when the entry has one.
            if (entryOptions == null || entryOptions.TextFormat == null || entryOptions.TextFormat.Font == null) return defaultFont;
            TFlxChartFont chartFont = entryOptions.TextFormat.Font;
            return VisualChild.GetOrDefault(chartFont.Font, TextResource);
        }

        private static TUITextDecoration GetEntryDecoration(TUITextDecoration defaultDecoration, TLegendEntryOptions entryOptions)
        {
            if (entryOptions == null || entryOptions.TextFormat == null || entryOptions.TextFormat.Font == null) return defaultDecoration;
            return ExcelFont.ConvertTextDecoration(entryOptions.TextFormat.Font.Font);
        }


        /// <summary>
        /// Draws a horizontal segment of lineLength * TextResource (except for bubbles) and a
        /// marker at its middle, disposing the marker pen and brushes afterwards.
        /// </summary>
        private void DrawLineSymbol(double x, double y, double size, NullableInfo index, TChartOptions options, double lineLength)
        {
            using (TUIPen linePen = CreateSeriesPen(index, options, false))
            {
                TUIPen markerPen = null;
                TUIBrush markerBrush = null;
                TUIBrush extraBrush = null;
                try
                {
                    double markerOffset;
                    double symbolPos = DecoratedDao ? 0.5 : 1; //If it has caption, we make the collapsed one a bit narrower.
                    double halfLine = DecoratedDao ? lineLength / 2 : 0;
                    TChartMarkerType markerType;
                    TUISize markerSize;

                    UnaryPixelOp format = SeriesFormats.SwitchChunk(options, index.Filler, Series[index.Ordered]);
                    // Example: DecoratedDao, size 6, lineLength 19.2 and TextResource 1. The line
                    // runs from x+3 to x+22.2, and the center is x + 3 + 9.6 = x+12.6, its
                    // midpoint. Without a line segment the center is x+size.
                    TPointF center = new TPointF(x + size * symbolPos + halfLine * TextResource, y + size / 2);
                    NullableInfo seriesIndex = new NullableInfo(Series[index.Ordered].SeriesNumber, index.Filler);

                    // Bubbles get a circle whose size comes from the point's bubble value when it
                    // is a double, else 1, with 3D taken from the merged series options.
                    if (options.ChartType == TChartType.Bubble)
                    {
                        markerType = TChartMarkerType.Circle;
                        markerSize = new TUISize(0, 0);
                        TScatterChartOptions scatterOptions = (TScatterChartOptions)PrefixAlias[Series[index.Ordered].ChartOptionsIndex];
                        ChartSeriesOptions seriesOptions = OrderStatusDto.FillProperty(options.SeriesOptions, Series[index.Ordered].Options, Series[index.Ordered].SeriesNumber);
                        bool bubbles3D = seriesOptions != null && seriesOptions.MiscOptions != null && seriesOptions.MiscOptions.Bubbles3D;
                        double bubbleSize = 1;
                        if (BubbleSeries != null && BubbleSeries[index.Ordered].DataValues != null && index.Filler >= 0 && index.Filler < BubbleSeries[index.Ordered].DataValues.Length && BubbleSeries[index.Ordered].DataValues[index.Filler] is double)
                        {
                            bubbleSize = (double)BubbleSeries[index.Ordered].DataValues[index.Filler];
                        }

                        Singletons.StarRegister2(format, options, center, scatterOptions, out markerPen, out markerBrush, out extraBrush, size, bubbleSize, bubbles3D);

                    }
                    else
                    {
                        Singletons.DeSerialize(format, options.SeriesOptions, Series[index.Ordered], seriesIndex, InsideChart, center, size, options.ChangeColorsOnEachSeries, out markerPen, out markerBrush, out markerOffset, out markerType, out markerSize);
                        // Non-bubble markers are forced to the symbol size, whatever size the
                        // series uses in the plot.
                        markerSize.Width = size;
                        markerSize.Height = size;
                    }

                    // Pen width is capped before the line is drawn, with a tighter cap when a
                    // marker is present.
                    LimitPenWidth(linePen, markerPen != null || markerBrush != null);

                    if (options.ChartType != TChartType.Bubble)
                    {
                        Server.DrawLine(linePen, x + size * 0.5, (y + size / 2), x + size * 0.5 + lineLength * TextResource, y + size / 2);
                    }

                    OrderStatusDto.CurrentSearch3(new OpenIdHelper(Server, TUIRectangle.Empty, LastCallNum, CurrentMember, TextResource), center, size * 20, markerType, markerSize, markerPen, markerBrush, extraBrush, null, null, TextResource);
                    return;
                }
                finally

                {
                    // The out parameters may be assigned even if drawing fails, so they are
                    // disposed here in all cases.
                    if (markerPen != null) markerPen.Dispose();
                    if (markerBrush != null) markerBrush.Dispose();
                    if (extraBrush != null) extraBrush.Dispose();
                }
            }
        }

        /// <summary>
        /// Caps the line at 5 * TextResource, and at 3.5 * TextResource when there is a marker or
        /// an arrow; e.g. with TextResource 1, a width of 8 becomes 5, or 3.5 with a marker.
        /// </summary>
        private void LimitPenWidth(TUIPen pen, bool hasMarker)
        {
            if (pen != null)
            {
                //For lines, we don't want the scale to make it too thick.
                if (pen.Width > 5 * TextResource) pen.Width = 5 * TextResource;
                double maxWidth = 3.5 * TextResource;
                if (hasMarker || pen.HeadArrow.Style != TArrowStyle.None || pen.TailArrow.Style != TArrowStyle.None)
                {
                    if (pen.Width > maxWidth) pen.Width = maxWidth;
                }
            }
        }

        /// <summary>
        /// Draws a filled box as the symbol. Its width matches the line segment when DecoratedDao
        /// is set so that box and line symbols align, otherwise it is a size-by-size square; the
        /// outline is capped at width 3.
        /// </summary>
        private void DrawAreaSymbol(double x, double y, double size, NullableInfo index, TChartOptions options, double lineLength)
        {
            using (TUIPen pen = CreateSeriesPen(index, options, true))
            {
                if (pen != null)
                {
                    if (pen.Width > 3) pen.Width = 3;
                }

                //If we have caption, we must place the line to the right.
                double width = DecoratedDao ? lineLength * TextResource : size;
                TUIRectangle rect = new TUIRectangle(x + size * 0.5, y, width, size);
                using (TUIBrush brush = CreateSeriesBrush(index, options, rect))
                {
                    Server.DrawAndFillRectangle(pen, brush, rect.X, rect.Y, rect.Width, rect.Height);
                }
            }
        }
        #endregion
        #endregion
    }
}
