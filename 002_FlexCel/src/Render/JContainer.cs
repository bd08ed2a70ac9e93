/*
 * Lays out and draws a chart legend. CalcLegendEntries builds one entry per data point of the
 * first series, or one per series, depending on TEngine.EntriesByPoint, and CalcEntrySizes stores
 * each entry's text-plus-symbol size in HeaderName. DockLegend then places the legend rectangle
 * (LegendPos) around PlotArea according to the placement, and CalcLegendCount picks how many
 * columns (LegendCount) fit in it. DrawLegend draws the frame and hands off to DrawEntries, which
 * wraps the text into a rows-by-columns grid and draws a line or box symbol beside each entry.
 * LegendEntries, LegendPos, LegendCount, CharSize and newGen are shared between these steps, so a
 * docking pass must run before drawing.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>Draws a chart legend</summary>
	internal class JContainer: Channel
	{
		/// <summary>
		/// Length of the line symbol, in TenthsOfCm units, used when every entry's series pen is
		/// solid; GetLineLength returns it.
		/// </summary>
		public const double SolidLineLength = 19.2;
		/// <summary>
		/// Longer line length used as soon as any entry's series pen is dashed, so that the dash
		/// pattern is visible.
		/// </summary>
		private const double DashedLineLength = 25.2;
		/// <summary>
		/// In the older layout (newGen false), the symbol area reserved before each entry's text is
		/// CharSize.Width times this factor.
		/// </summary>
		private const double SymbolWidthFactor = 2.5;

		private readonly TChartLegend TLegend;
		private readonly ChartSeries[] TSeries;
		private ExcelRenderLegend LegendEntries;
		private TUIRectangle LegendPos;
		/// <summary>
		/// Set by CalcLegendEntries when a Line, Scatter or Bubble series has a pen. It switches
		/// the symbol reserve to a width based on line length, and shifts line markers and bar
		/// widths.
		/// </summary>
		public bool newGen;
		/// <summary>
		/// Number of entries per row. CalcEntrySizes first sets it to all entries, then
		/// CalcLegendCount reduces it to fit LegendPos.
		/// </summary>
		private int LegendCount;
		/// <summary>
		/// Size of the letter "a" in the legend font; it is the unit for symbol size and spacing.
		/// </summary>
		private TUISize CharSize;
		private readonly bool AllowManualLayout;
		/// <summary>
		/// Supplies EntriesByPoint and the per-point format merging (MergeTo) used to build pens
		/// and brushes.
		/// </summary>
		[Borrower]
		private readonly LegendSeriesEngine TEngine;

		internal JContainer(TChartCanvas Canvas, ExcelFile Workbook, TRenderOptions Options, ExcelChart Chart, TUIRectangle OuterRect, TUIRectangle InnerRect, ChartSeries[] Series, TFontCache FontCache, double Zoom, TChartOptions[] ChartOptions, bool ManualLayout, bool ExtraOption1, bool ExtraOption2, LegendSeriesEngine Engine)
			: base(Canvas, Workbook, Options, Chart, OuterRect, InnerRect, OuterRect, FontCache, Zoom, ChartOptions, ExtraOption1, ExtraOption2)
		{
			// TLegend may be null when the chart has no legend, and the public entry points check
			// for that first.
			TLegend = TextNode.GetChartLegend();
			TSeries = Series;
			AllowManualLayout = ManualLayout;
			TEngine = Engine;
		}

		internal TUIRectangle GetLegendPos()
		{
			return LegendPos;
		}

		/// <summary>
		/// Produces an empty rectangle when there is no legend, or when manual layout lets the
		/// legend overlap the chart. Otherwise it docks by the stored placement, and YOffset pushes
		/// vertical docking down.
		/// </summary>
		internal void CalcPosition(double YOffset)
		{
			if (TLegend == null)
			{
				LegendPos = new TUIRectangle(0,0,0,0);
				return;
			}

			if (AllowManualLayout && TLegend.CanOverlapWithChart)
			{
				LegendPos = new TUIRectangle(0,0,0,0);
				return;
			}

			DockLegend(YOffset, TLegend.Placement);
		}

		/// <summary>
		/// When a legend exists, both branches return TLegend.Placement, so this only turns a
		/// missing legend into NotDocked.
		/// </summary>
		internal TChartLegendPos GetPlacement()
		{
			if (TLegend == null) return TChartLegendPos.NotDocked;
			if (TLegend.Placement != TChartLegendPos.NotDocked) return TLegend.Placement;
			return TChartLegendPos.NotDocked;
		}

		private void DockLegend(double YOffset, TChartLegendPos Placement)
		{
			if (TLegend == null)
			{
				LegendPos = new TUIRectangle(0,0,0,0);
				return; 
			}

			// The order matters: entries must exist before GetLineLength reads their pens, sizes
			// must exist before docking reads HeaderName, and CalcLegendCount needs the final
			// LegendPos.Width.
			LegendEntries = CalcLegendEntries(BaseOptions);
			CalcEntrySizes(GetLineLength());

			switch (Placement)
			{
				case TChartLegendPos.Bottom:
					DockBottom(false, YOffset);
					break;
				
				case TChartLegendPos.Top:
					DockBottom(true, YOffset);
					break;

				case TChartLegendPos.Left:
				case TChartLegendPos.Right:
				case TChartLegendPos.Corner:
					DockRightLeft(TLegend.Placement, YOffset);
					break;

				// For NotDocked and any other value, the legend is first docked right (or at the
				// stored placement) to get a starting corner. The Position layout then turns that
				// corner into the real rectangle, relative to PlotArea when PositionZeroBased is
				// set and to ChartArea otherwise.
				default:
					DockRightLeft(TLegend.Placement == TChartLegendPos.NotDocked ? TChartLegendPos.Right : TLegend.Placement, YOffset);
					TPointF ch = new TPointF(LegendPos.Left, LegendPos.Top);
					if (TLegend.PositionZeroBased.HasValue)
						LegendPos = TLegend.PositionZeroBased.Value.CalcRect(ch, PlotArea);
					else
						LegendPos = TLegend.Position.CalcRect(ch, ChartArea);
					break;
			}
			CalcLegendCount();	
		}

		/// <summary>
		/// Side docking uses the widest entry as the legend width. A zero width, such as with no
		/// entries, yields an empty rectangle on the chosen edge of PlotArea.
		/// </summary>
		private void DockRightLeft(TChartLegendPos lp, double YOffset)
		{
			double maxWidth, maxHeight;
			GetMaxLegendSize(out maxWidth, out maxHeight);
			if (maxWidth == 0)
			{
				LegendPos = new TUIRectangle(lp == TChartLegendPos.Left ? PlotArea.Left : PlotArea.Right, PlotArea.Top, 0, 0);
				return;
			}

			double width,height;
			// The width is capped at a third of the plot. For example, with a plot 300 wide and a
			// widest entry of 150, the width becomes 100 and the height comes from wrapping every
			// text at 100. Otherwise each entry takes one line: 4 entries of height 12 with a Gap
			// of 2 give 56.
			if (maxWidth > PlotArea.Width / 3)
			{
				maxWidth = PlotArea.Width / 3;
				height = CalcLegendHeight(maxWidth);
			}
			else
			{
				height = (Math.Ceiling(LegendEntries.Count * 1.0)) * (maxHeight + LegendMetrics.Gap);
			}

			// The height never exceeds the plot height minus both margins and the offset.
			if (height > PlotArea.Height - LegendMetrics.Margin*2 - YOffset) height = PlotArea.Height - LegendMetrics.Margin*2 - YOffset;
			width = maxWidth;
			switch(lp)
			{
				// Corner anchors the legend to the top right, with an extra margin when it is
				// taller than a third of the plot. Right and Left centre it vertically between
				// PlotArea.Top+YOffset and PlotArea.Bottom.
				case TChartLegendPos.Corner:
					double extraY = 0;
					if (height > PlotArea.Height / 3) extraY += LegendMetrics.Margin;

					LegendPos = new TUIRectangle(PlotArea.Right - width - LegendMetrics.Margin - LegendMetrics.Extra, PlotArea.Top + LegendMetrics.Margin + YOffset + extraY, width + LegendMetrics.Extra, height);
					break;
			
				case TChartLegendPos.Right:
					LegendPos = new TUIRectangle(PlotArea.Right - width - LegendMetrics.Margin - LegendMetrics.Extra, (PlotArea.Top + YOffset + PlotArea.Bottom - height)/2, width + LegendMetrics.Extra, height);
					break;
			
				case TChartLegendPos.Left:
					LegendPos = new TUIRectangle(PlotArea.Left + LegendMetrics.Margin, (PlotArea.Top + YOffset + PlotArea.Bottom - height)/2, width + LegendMetrics.Extra, height);
					break;
			}
		}

		/// <summary>
		/// Wraps each non-null entry text at MaxLegendWidth and sums the wrapped heights plus one
		/// Gap per entry. Entries with null text add nothing.
		/// </summary>
		private double CalcLegendHeight(double MaxLegendWidth)
		{
			TUIFont font = GetTextFont();

			double totalHeight = 0;
			for (int i = 0; i < LegendEntries.Count; i++)
			{
				if (LegendEntries[i].TextString != null)
				{
					TRichStringHelper rs = new TRichStringHelper(new TRichString(LegendEntries[i].TextString), TFlxReadingOrder.Context);
					TUISize size;
					MergeAutoText.TaggedError(ContainerChain, ChartPane, TenthsOfCm, rs, font, MaxLegendWidth, new TTextValueHeightList(), out size, false, new Preferences(), null);
					totalHeight += size.Height + LegendMetrics.Gap;
				}
			}
			return totalHeight;
		}

		/// <summary>
		/// Takes the maxima of width and height independently, so they may come from different
		/// entries. Both are 0 for an empty list.
		/// </summary>
		private void GetMaxLegendSize(out double MaxWidth, out double MaxHeight)
		{
			MaxWidth = 0;
			MaxHeight = 0;
			for (int i = 0; i < LegendEntries.Count; i++)
			{
				double w = LegendEntries[i].HeaderName.Width;
				if (w > MaxWidth) MaxWidth = w;
			
				double h = LegendEntries[i].HeaderName.Height;
				if (h > MaxHeight) MaxHeight = h;
			}
		}

		/// <summary>
		/// Keeps a single row when everything fits, and otherwise a uniform grid from
		/// CalcPossibleFit. The legend is centred horizontally and widened by Extra on each side.
		/// Top sits below PlotArea.Top+YOffset, and bottom sits above PlotArea.Bottom.
		/// </summary>
		private void DockBottom(bool Top, double YOffset)
		{
			double height, width;
			if (!CalcWidthHeightToFit(out width, out height)) CalcPossibleFit(out width, out height);

			double top = Top? PlotArea.Top + YOffset + LegendMetrics.Margin: PlotArea.Bottom - height - LegendMetrics.Gap - LegendMetrics.Margin;
			LegendPos = new TUIRectangle((PlotArea.Left + PlotArea.Right - width) / 2 - LegendMetrics.Extra, top, width + 2*LegendMetrics.Extra, height + LegendMetrics.Gap);
		}

		/// <summary>
		/// Returns true only when all entries fit side by side within 91% of the plot width. The
		/// loop runs one extra pass (i == n) to record the final row. Example: limit 182 with
		/// widths 60, 60, 60 gives true, width 180. Widths 80, 80, 80 stop at the third entry
		/// (160+80 &gt; 182) and give false with width 160. An empty list gives true with 0 by 0.
		/// </summary>
		private bool CalcWidthHeightToFit(out double lWidth, out double lHeight)
		{
			lWidth = 0;
			double curWidth = 0;

			lHeight = 0;
			double rowMaxHeight = 0;

			int n = LegendEntries.Count;
			for (int i = 0; i <= n; i++)
			{
				double w=0;
				if (i < n)
				{
					if (LegendEntries[i].HeaderName.Height > rowMaxHeight) rowMaxHeight = LegendEntries[i].HeaderName.Height;
					w = LegendEntries[i].HeaderName.Width;
				}

				if (curWidth + w > PlotArea.Width * 0.91 || i == n) //force a return for the last element.
				{
					if (curWidth > lWidth) lWidth = Math.Min(curWidth, PlotArea.Width * 0.91);
					lHeight += rowMaxHeight;

					return i == n;
				}
				
				curWidth += w;
			}

			return true;
		}

		private void CalcPossibleFit(out double lWidth, out double lHeight)
		{
			double maxSingleWidth, maxSingleHeight;
			GetMaxLegendSize(out maxSingleWidth, out maxSingleHeight);

			if (maxSingleWidth == 0)
			{
				lWidth = 0;
				lHeight = 0;
				return;
			}

			// Grid layout where every cell is as wide as the widest entry. Example: limit 182 with
			// widest 50 gives 3 per row and width 150, and 7 entries give ceiling(7/3) = 3 rows of
			// maxSingleHeight. perRow is a double, so the division is not integer division.
			double perRow = (int)Math.Floor(PlotArea.Width * 0.91 / maxSingleWidth);
			if (perRow < 1) perRow = 1;

			lWidth = perRow * maxSingleWidth;
			lHeight = Math.Ceiling(LegendEntries.Count / perRow) * maxSingleHeight;
		}

		/// <summary>
		/// A series index out of range, or a series with no DataValues, counts as deleted.
		/// SeriesNumber is -1 for whole-series entries and the point index for per-point entries.
		/// </summary>
		private bool IsEntryDeleted(int MyClass, int SeriesNumber)
		{
			if (MyClass < 0 || MyClass >= TSeries.Length || TSeries[MyClass].DataValues == null) return true;

			return TSeries[MyClass].LegendOptions[SeriesNumber] != null && TSeries[MyClass].LegendOptions[SeriesNumber].EntryDeleted;
		}

		/// <summary>
		/// Line, Scatter and Bubble charts get a line-and-marker symbol; every other type gets a
		/// box.
		/// </summary>
		public static bool HasLayout(TChartType CType)
		{
			switch (CType)
			{
				case TChartType.Line:
				case TChartType.Scatter:
					return true;
			}
			return CType == TChartType.Bubble;
		}

		/// <summary>
		/// Builds the pen only to test whether one exists, and disposes it at once.
		/// </summary>
		private bool HasSeriesPen(TChartOptions StartDate, ComposedCast PrintSize)
		{
			using (TUIPen p = GetSeriesPen(PrintSize, StartDate, false))
			{
				return (p != null);
			}
		}

		private ExcelRenderLegend CalcLegendEntries(TChartOptions[] options)
		{
			// First pass: decide newGen. In by-point mode only the first series is checked; in
			// by-series mode any qualifying series sets it.
			newGen = false;
			if (TEngine.EntriesByPoint)
			{
				if (TSeries.Length > 0 && HasLayout(options[0].ChartType) && !IsEntryDeleted(0, -1))
				{
					if (HasSeriesPen(options[0], new ComposedCast(0, -1)))
					{
						newGen = true;
					}
				}
			}
			else
			{
				for (int i = 0; i < TSeries.Length; i++)
				{
					int chartPos = TSeries[i].ChartOptionsIndex;
					if (HasLayout(options[chartPos].ChartType) && !IsEntryDeleted(i, -1) && HasSeriesPen(options[chartPos], new ComposedCast(i, -1)))
					{
						newGen = true;
					}
				}
			}

			if (TEngine.EntriesByPoint)
			{
				// By point: each non-deleted point of the first series gets its category value,
				// formatted with that point's category format. Points past the end of the
				// categories are skipped. Without categories, entries are numbered from 1.
				ExcelRenderLegend ret = new ExcelRenderLegend();
				if (TSeries.Length != 0 && TSeries[0].DataValues != null)
				{
					for (int i = 0; i < TSeries[0].DataValues.Length; i++)
					{
						if (!IsEntryDeleted(0, i))
						{
							if (TSeries[0].CategoriesValues != null)
							{
								if (i < TSeries[0].CategoriesValues.Length)
								{
									object val = TSeries[0].CategoriesValues[i];
									string str = TSeries[0].CategoriesFormats != null? TSeries[0].CategoriesFormats[i]: null;
									string text = TFlxNumberFormat.FormatValue(val, str, NFContext);
									ret.Add(new ExcelRenderLegendEntry(text, 0, i));
								}
							}
							else
							{
								ret.Add(new ExcelRenderLegendEntry((i + 1).ToString(System.Globalization.CultureInfo.CurrentCulture), 0, i));
							}
						}
					}
				}

				return ret;
			}
			else
			{
				// By series: one entry per non-deleted series, using its title or a generated
				// name.
				ExcelRenderLegend ret = new ExcelRenderLegend();
				for (int i = 0; i < TSeries.Length; i++)
				{
					int o = i;
					if (!IsEntryDeleted(o, -1))
					{
						ret.Add(new ExcelRenderLegendEntry(GetSeriesName(TSeries[o].TitleValue, TSeries[o].SeriesNumber), i , -1));
					}
				}

				return ret;
			}
		}

		/// <summary>
		/// A null title gives the localized series text plus pos+1, so SeriesNumber 2 ends in "3".
		/// </summary>
		internal static string GetSeriesName(object value, int pos)
		{
			if (value == null)
			{
				return FlxMessages.GetString(FlxMessage.TxtSeries) + (pos + 1).ToString(System.Globalization.CultureInfo.CurrentCulture);
			}
			else
			{
				return FlxConvert.ToString(value);
			}
		}

		/// <summary>
		/// gap is the line length from GetLineLength. Each HeaderName is the measured text size
		/// plus a fixed symbol reserve. For example, with CharSize.Width 6 in the older layout, the
		/// reserve is 15.
		/// </summary>
		private void CalcEntrySizes(double gap)
		{
			LegendCount = LegendEntries.Count;
			TUIFont defFont = GetTextFont();
			CharSize = Size(defFont); 

			double width;
			if (newGen)
				width = CharSize.Width + (gap + 2) * TenthsOfCm;
			else
				width = CharSize.Width * SymbolWidthFactor;

			for (int i = 0; i < LegendEntries.Count; i++)
			{
				TRichStringHelper rs = new TRichStringHelper(new TRichString((string)LegendEntries[i].TextString), TFlxReadingOrder.Context);
				TUISize ts = ContainerChain.ResolveBase(rs, defFont, null);
				LegendEntries[i].HeaderName = new TUISize(ts.Width + width, ts.Height);
			}
		}

		/// <summary>
		/// Measures a single "a" in the given font as the character unit.
		/// </summary>
		public TUISize Size(TUIFont f)
		{
			TRichStringHelper a = new TRichStringHelper(new TRichString("a"), TFlxReadingOrder.LeftToRight);
			return ContainerChain.SmartFormat(a, f, null);
		}

		/// <summary>
		/// Each entry limits the column count to floor(LegendPos.Width / its width), with at least
		/// 1, and LegendCount takes the minimum. If the summed widths stay within linesWidth, all
		/// entries are kept in one row. Example: width 100 with entries 30, 40, 45 gives limits 3,
		/// 2, 2, so LegendCount is 2, because 115 overflows.
		/// </summary>
		private void CalcLegendCount()
		{
			LegendCount = LegendEntries.Count; 
			double maxSWidth = 0;
			double linesWidth = LegendPos.Width - 2 * LegendMetrics.Extra + 2;
			for (int i = 0; i < LegendEntries.Count; i++)
			{
				TUISize s0 = LegendEntries[i].HeaderName;
				if (s0.Width > 0)
				{
					if (maxSWidth < linesWidth) 
						maxSWidth = maxSWidth + s0.Width;

					int linesPer = (int)(LegendPos.Width / s0.Width);
					if (linesPer < 1) linesPer = 1;
					if (linesPer < LegendCount) 
						LegendCount = linesPer;
				}

				// Stops early once only one column remains and the widths have already overflowed.
				if (LegendCount <= 1 && maxSWidth > linesWidth) break;
			}

			if (maxSWidth <= linesWidth) LegendCount = LegendEntries.Count;
		}

		internal void DrawLegend(double Gap)
		{
			if (TLegend == null) return;

			// Under manual layout the legend is re-docked here. A non-Factor X or Y mode with a
			// position that is not auto uses the custom Position rectangle. Otherwise the stored
			// placement is used. Without manual layout, the rectangle from CalcPosition is kept.
			if (AllowManualLayout)
			{
				if (TLegend.Position.XMode != TChartLayoutMode.Factor ||
					TLegend.Position.YMode != TChartLayoutMode.Factor)
				{
					if (!CheckPositionIsAuto())
					{
						DockLegend(Gap, TChartLegendPos.NotDocked);
					}
					else
					{
						DockLegend(Gap, GetPlacement());
					}
				}
				else
				{
					DockLegend(Gap, GetPlacement());
				}
			}
	
			// The frame is drawn even when there are no entries.
			DrawFrame();

			if (LegendEntries.Count <= 0) return;
			DrawEntries(GetLineLength());
		}

		/// <summary>
		/// Returns the dashed length if any entry's series pen is not solid, and the solid length
		/// otherwise or when no entries exist yet.
		/// </summary>
		private double GetLineLength()
		{
			if (LegendEntries == null) return SolidLineLength;

			{
				for (int i = 0; i < LegendEntries.Count; i++)
				{
					ComposedCast sp = (LegendEntries[i]).MessageList;
					int myClass = sp.MyClass;
					int chartPos = TSeries[myClass].ChartOptionsIndex; 

					using (TUIPen p = GetSeriesPen(sp, BaseOptions[chartPos], false))
					{
						if (p != null)
							if (p.DashStyle != TUILineDash.Solid) return DashedLineLength;
					}
				}
				return SolidLineLength;
			}
		}

		/// <summary>
		/// False without PositionZeroBased. When HeightMode is Factor it is true; otherwise it is
		/// true only when WidthMode is Auto.
		/// </summary>
		private bool CheckPositionIsAuto()
		{
			if (!TLegend.PositionZeroBased.HasValue) return false;
			if (TLegend.PositionZeroBased.Value.HeightMode != TChartLayoutMode.Factor) return TLegend.PositionZeroBased.Value.WidthMode == TChartLayoutMode.Auto;

			return true;
		}

		/// <summary>
		/// Fills and outlines LegendPos using the legend frame settings, defaulting to a black pen
		/// and a white fill.
		/// </summary>
		internal void DrawFrame()
		{
			using (TUIPen p = JcaDicValues.TryAction(TLegend.Frame, Colors.Black, TransactionModel.SessionType))
			using (TUIBrush b = JcaDicValues.CanBuildFrom(ContainerChain, NFContext, LegendPos, TLegend.Frame, Colors.White, TransactionModel.SessionType))
				ContainerChain.CheckFindArgs(p, b, LegendPos.X, LegendPos.Y, LegendPos.Width, LegendPos.Height);
		}

		internal void DrawEntries(double MinimumLineWidth)
		{
			if (LegendEntries == null) return;
			if (LegendCount < 1 || LegendEntries.Count <= 0) return;

			TUIFont textFont = GetTextFont();
			TUITextDecoration textDec = GetTextDecoration();

			TFillStyle cfill = null;
			if (TLegend.TextOptions != null && TLegend.TextOptions.TextColor != null && TLegend.TextOptions.TextColor.Fill != null)
				cfill = TLegend.TextOptions.TextColor.Fill.GetFill(NFContext);
				
			// Column width splits LegendPos evenly, and rows is the ceiling of entries per column
			// count: 7 entries in 3 columns give 3 rows.
			double collW = LegendPos.Width / LegendCount;
			int rows = (LegendEntries.Count - 1) / LegendCount + 1;
			// The same symbol reserve as in CalcEntrySizes. If a column is no wider than it,
			// nothing is drawn.
			double offset = newGen? CharSize.Width + (MinimumLineWidth + 2) * TenthsOfCm: CharSize.Width * SymbolWidthFactor;

			if (collW <= offset) return;

			double[] rowsHeight = new double[rows];
			double[,] lineMaxHeight = new double[rows, LegendCount];
			TTextValueHeightList[,] entryLines = new TTextValueHeightList[rows, LegendCount];
			double[,] rowSeriesWidth = new double[rows, LegendCount];

			// Fills, row by row, the row heights, each cell's text height, its wrapped lines and
			// its widest measured value.
			GetLines(ChartPane, textFont, collW, offset, rowsHeight, lineMaxHeight, entryLines, rowSeriesWidth);

			double totalHeight = 0;
			int k;
			for (k = 0; k < rowsHeight.Length; k++) totalHeight += rowsHeight[k];

			if (totalHeight <= 0) return;

			// If the rows overflow, all heights are scaled by 0.7 and rows are dropped from the
			// first one that no longer fits, keeping at least one. Example: height 50 with rows 40
			// and 40 scales to 28 and 28; 28+28 > 50, so one row remains.
			if (totalHeight > LegendPos.Height)
			{
				totalHeight = 0;
				for (k = 0; k < rowsHeight.Length; k++)
				{
					rowsHeight[k] = rowsHeight[k] * 0.7;
					for (int i = 0; i < LegendCount; i++) 
					{
						lineMaxHeight[k, i] *=0.7;
						if (entryLines[k, i] != null)
							for (int j = 0; j < entryLines[k, i].Count; j++)
								entryLines[k, i][j].Height *= 0.7;
					}
					if (totalHeight + rowsHeight[k] > LegendPos.Height && k > 0)
					{
						rows = k;
						break;
					}

					totalHeight += rowsHeight[k];
				}
				if (totalHeight <= 0 || rows <= 0) return;
			}

			// ticksFit is true when even the kept rows exceed the height. The height is then set
			// to LegendPos.Height minus half of the first line, and every line is clipped to
			// LegendPos.
			bool ticksFit = totalHeight > LegendPos.Height;
			if (ticksFit) totalHeight = LegendPos.Height - ((entryLines[0, 0].Count == 0)?0:entryLines[0, 0][0].Height) / 2;

			// Leftover vertical space is shared out per row. Drawing starts half a share down, or
			// at the first cell's measured value if that is larger.
			double tWidth = (LegendPos.Height - totalHeight) / rows;

			// Single-row layouts get equal horizontal spacing between entries; grid layouts get
			// none.
			double X = GetExcess();

			int entryNum = -1;
			double baseOffset = tWidth / 2;
			if (baseOffset < rowSeriesWidth[0, 0]) baseOffset = rowSeriesWidth[0, 0];

			for (int i = 0; i < rows; i++)
			{
				double angle = X;
				for (int j = 0; j < LegendCount; j++)
				{
					entryNum++;
					
					if (entryNum >= LegendEntries.Count) return;

					TTextValueHeightList l = entryLines[i, j];
					// Centres the CharSize.Width-high symbol against the first text line.
					double odd = (l == null || l.Count == 0)? 0: (l[0].Height - CharSize.Width)/2;
					DrawSymbol(LegendPos.X + CharSize.Width / 2 + angle, LegendPos.Y + baseOffset + odd, CharSize.Width, (LegendEntries[entryNum]).MessageList, MinimumLineWidth);

					if (l != null && l.Count > 0) 
					{
						// Despite its name, height holds the entry's measured width plus X; it
						// serves as both the clip width and the horizontal advance.
						double height = LegendEntries[entryNum].HeaderName.Width + X;

						// Per-entry text options are looked up by the entry's point index within
						// its series.
						TLegendEntryOptions eOpt = TSeries[(LegendEntries[entryNum]).MessageList.MyClass].LegendOptions [(LegendEntries[entryNum]).MessageList.PositionStack];
						using (TUIBrush textFillBrush = GetTextBrush(cfill, eOpt))
						{
							TUIFont txtFont = GetEntryFont(textFont, eOpt);
							TUITextDecoration localTextDecoration = GetEntryTextDecoration(textDec, eOpt);

							double yOffset = 0;
							for(int q = 0; q < l.Count; q++)
							{
								yOffset += l[q].Height;
								// When the lines pass the row height, or in ticksFit mode, drawing
								// is clipped to the row rectangle or to LegendPos respectively.
								// The line that crosses the row height is the last one drawn.
								if (yOffset > rowsHeight[i] || ticksFit) 
								{
									ContainerChain.IsDeleted();
									if (yOffset > rowsHeight[i])
									{
										ContainerChain.ExitProcess(new TUIRectangle(LegendPos.X + angle, LegendPos.Y + baseOffset, height, rowsHeight[i]));
									}
									else
									{
										ContainerChain.ExitProcess(LegendPos);
									}									
								}

								double entryXPos = LegendPos.X + offset + angle;
								if (newGen) entryXPos += 1 * TenthsOfCm;

								// Centres the entry's text block within the row. yOffset already
								// includes the current line's height.
								double entryYPos = LegendPos.Y + baseOffset + (rowsHeight[i] - lineMaxHeight[i, j]) / 2 + yOffset - 0.5 * TenthsOfCm;

								TRichStringHelper rh = l[q].AllSpecInt;
								// The text colour comes from the brush only when it is a solid
								// brush; otherwise it is black.
								TUIColor cc = Colors.Black;
								TUISolidBrush sb = textFillBrush as TUISolidBrush;
								if (sb != null) cc = sb.Color;
								TRichStringHelper newRt = BaseStream.RemoveTopLevel(rh, RenderContext, NFContext, txtFont, localTextDecoration, cc, TenthsOfCm);
								BaseStream.SafeGetValue(NFContext,ContainerChain, ChartPane, TenthsOfCm, txtFont, localTextDecoration, cc, 
									entryXPos, l[q].CurrentMembers,
									entryYPos, 0, newRt, 0, rowSeriesWidth[i,j], l[q].PositionEvent, 1);

								if (yOffset > rowsHeight[i])
								{
									ContainerChain.PutContentType();
									break;
								}

								if (ticksFit) ContainerChain.PutContentType();
							}
						}
						angle += height;
					}

					// In grid mode the next entry starts at the next column boundary, whatever
					// width the text used.
					if (LegendCount != LegendEntries.Count) angle = collW * (j + 1);
				}

				// Moves down by the row height plus the shared spare space.
				baseOffset += rowsHeight[i] + tWidth;
			}		
		}

		/// <summary>
		/// Applies only when all entries are in one row and there are at least two. The free width
		/// is split into Count+1 equal gaps. Example: width 200, Extra 5 and widths 50+60 give
		/// (200-5-110)/3 ≈ 28.3.
		/// </summary>
		private double GetExcess()
		{
			if (LegendCount != LegendEntries.Count || LegendEntries.Count <= 1) return 0;

			double total = 0;
			for (int i = 0; i < LegendEntries.Count; i++)
			{
				total = total + (LegendEntries[i]).HeaderName.Width;
			}

			return Math.Max(0, (LegendPos.Width - LegendMetrics.Extra - total) / (LegendEntries.Count + 1));
		}

		/// <summary>
		/// Largest CurrentMembers value among the given lines, or 0 for an empty list.
		/// </summary>
		private double GetSpan(TTextValueHeightList l)
		{
			double res = 0;
			for (int i = 0; i < l.Count; i++)
			{
				if (l[i].CurrentMembers > res) res = l[i].CurrentMembers;
			}
			return res;
		}

		/// <summary>
		/// Fills the grid row-major, in LegendCount cells per row. Entries with null text still use
		/// up a cell. A single-row layout wraps at the entry's own measured width; a grid wraps at
		/// the column width minus the symbol width.
		/// </summary>
		private void GetLines(TFontCache Cache, TUIFont textFont, double width, double symbolWidth, double[] rowsHeight, double[,] lineMaxHeight, TTextValueHeightList[,] entryLines, double[,] rowSeriesWidth)
		{
			int rowElements = 0;
			int row = 0;
			for (int i = 0; i < LegendEntries.Count; i++)
			{
				if ((LegendEntries[i]).TextString != null)
				{
					TTextValueHeightList al = new TTextValueHeightList();
					Preferences e = new Preferences();
		
					double resWidth = LegendEntries.Count == LegendCount && LegendCount > 1? (LegendEntries[i]).HeaderName.Width: width - symbolWidth;
					TUISize ts;
					TRichStringHelper rs = new TRichStringHelper(new TRichString((string)LegendEntries[i].TextString), TFlxReadingOrder.Context);
					MergeAutoText.TaggedError(ContainerChain, Cache, TenthsOfCm, rs, textFont, resWidth, al, out ts, false, e, null);
					if (rowsHeight[row] < ts.Height) rowsHeight[row] = ts.Height;
					lineMaxHeight[row, rowElements] = ts.Height;

					entryLines[row, rowElements] = al;
					rowSeriesWidth[row, rowElements] = GetMaxValue(e);
				}
				
				rowElements++;
				if (rowElements >= LegendCount)
				{
					rowElements = 0;
					row++;
				}
			}
		}

		/// <summary>
		/// Maximum of the collected values, or 0 when e is null, empty or holds no positive value.
		/// </summary>
		private double GetMaxValue(Preferences e)
		{
			if (e == null) return 0;
			double maxWidth = 0;
			for (int i = 0; i < e.Count; i++)
			{
				if (e[i] > maxWidth) maxWidth = e[i];
			}
			return maxWidth;
		}

		/// <summary>
		/// Uses the legend's own font when set, and the chart's default font otherwise.
		/// </summary>
		private TUIFont GetTextFont()
		{
			TUIFont textFont;
			if (TLegend.TextOptions != null && TLegend.TextOptions.Font != null)
				textFont = ChartPane.IsSendBlocked(TLegend.TextOptions.Font.Font, TenthsOfCm);
			else
				textFont = ChartPane.IsSendBlocked(TextNode.DefaultFont.Font, TenthsOfCm);

			return textFont;
		}

		private TUITextDecoration GetTextDecoration()
		{
			TUITextDecoration textDec;
			if (TLegend.TextOptions != null && TLegend.TextOptions.Font != null)
				textDec = ExcelFont.ConvertTextDecoration(TLegend.TextOptions.Font.Font);
			else
				textDec = ExcelFont.ConvertTextDecoration(TextNode.DefaultFont.Font);
				
			return textDec;
		}

		/// <summary>
		/// The chart options come from the series' ChartOptionsIndex, so series in combined charts
		/// can get different symbol kinds.
		/// </summary>
		public void DrawSymbol (double X, double Y, double W, ComposedCast m, double LineLength)
		{
			int myClass = m.MyClass;
			int chartPos = TSeries[myClass].ChartOptionsIndex; 

			if (HasLayout(BaseOptions[chartPos].ChartType))
			{
				DrawLineSymbol(X, Y, W, m, BaseOptions[chartPos], LineLength);
			}
			else
			{
				DrawBoxSymbol(X, Y, W, m, BaseOptions[chartPos], LineLength);
			}
		}

		/// <summary>
		/// Merges the per-point formatting for the entry's series and point through TEngine before
		/// building the pen; GetSeriesBrush does the same for the fill.
		/// </summary>
		private TUIPen GetSeriesPen(ComposedCast n, TChartOptions Options, bool CustomPen)
		{
			MixinsFixture f  = TEngine.MergeTo(Options, n.PositionStack, TSeries[n.MyClass]);
			return JcaDicValues.BoolBasic(Options, Options.SeriesOptions, f.SelectForLock, f.AudioGreeting, f.Declare, CustomPen, f.Editing);
		}

		private TUIBrush GetSeriesBrush(ComposedCast n, TChartOptions Options, TUIRectangle r)
		{
			MixinsFixture f  = TEngine.MergeTo(Options, n.PositionStack, TSeries[n.MyClass]);
			return JEUnsafe.WriteRID(ContainerChain, NFContext, r, Options, Options.SeriesOptions, f.SelectForLock, f.AudioGreeting, f.Declare, TextNode.Style, f.Editing);
		}

		/// <summary>
		/// Precedence: the per-entry text colour, then the legend text colour, then plain black.
		/// </summary>
		private TUIBrush GetTextBrush(TFillStyle c, TLegendEntryOptions EOptions)
		{
			TFillStyle cfill = c;
			if (EOptions != null && EOptions.TextFormat != null && EOptions.TextFormat.TextColor != null && EOptions.TextFormat.TextColor.Fill != null)
				cfill = EOptions.TextFormat.TextColor.Fill.GetFill(NFContext);
			else
			{
				if (c == null) return TUISolidBrush.Create(Colors.Black);
			}

			return TelemetryKeys.EndGetMessage(PlotArea, ContainerChain, NFContext, cfill, TenthsOfCm, null);
		}

		/// <summary>
		/// Per-entry font and decoration override the legend-wide ones only when the entry has its
		/// own font.
		/// </summary>
		private TUIFont GetEntryFont(TUIFont textFont, TLegendEntryOptions eOpt)
		{
			if (eOpt == null || eOpt.TextFormat == null || eOpt.TextFormat.Font == null) return textFont;
			TFlxChartFont f = (eOpt.TextFormat.Font);
			return ChartPane.IsSendBlocked(f.Font, TenthsOfCm);
		}

		private TUITextDecoration GetEntryTextDecoration(TUITextDecoration textDec, TLegendEntryOptions eOpt)
		{
			if (eOpt == null || eOpt.TextFormat == null || eOpt.TextFormat.Font == null) return textDec;			
			return ExcelFont.ConvertTextDecoration(eOpt.TextFormat.Font.Font);
		}


		/// <summary>
		/// Draws a horizontal line gap tenths long from the symbol's midpoint, then a marker. In
		/// newGen mode the marker sits half a symbol width plus half the line length in; otherwise
		/// it sits one symbol width in. The marker pen and brush are produced by GetBySubject and
		/// are disposed in the finally block.
		/// </summary>
		private void DrawLineSymbol (double X, double Y, double UsableLegendWidth, ComposedCast m, TChartOptions chOptions, double gap)
		{
			using (TUIPen p = GetSeriesPen(m, chOptions, false))
			{
				TUIPen pent = null;
				TUIBrush bent = null;

				double symbolSize;
				TChartMarkerType mType;
				double extraGap = (newGen? 0.5: 1);
				double gap2 = newGen? gap/2: 0;
				try
				{
					TUISize rsize;
					MixinsFixture f = TEngine.MergeTo(chOptions, m.PositionStack, TSeries[m.MyClass]);
					TPointF minPoint = new TPointF(X + UsableLegendWidth * extraGap + gap2*TenthsOfCm, Y + UsableLegendWidth / 2);
					// This marker lookup is keyed by SeriesNumber rather than by the series index.
					ComposedCast m2 = new ComposedCast(TSeries[m.MyClass].SeriesNumber, m.PositionStack);

					JcaDicValues.GetBySubject(f, chOptions.SeriesOptions, TSeries[m.MyClass], m2, AllowManualLayout, minPoint, UsableLegendWidth, chOptions.ChangeColorsOnEachSeries, out pent, out bent, out symbolSize, out mType, out rsize);
					// The marker is forced into a square of the symbol width.
					rsize.Width = UsableLegendWidth;
					rsize.Height = UsableLegendWidth;

					CheckBorder(p, pent != null || bent != null);
					ContainerChain.Positive(p, X + UsableLegendWidth * 0.5, Y + UsableLegendWidth / 2, X + UsableLegendWidth * 0.5 + gap * TenthsOfCm, Y + UsableLegendWidth / 2);
					JEUnsafe.CheckTimeout(new TraceModule(ContainerChain, TUIRectangle.Empty , PlotArea, ChartArea, TenthsOfCm), minPoint, UsableLegendWidth* 20 , mType, rsize, pent, bent, null, null, TenthsOfCm);
				}
				finally
				{
					if (pent != null) pent.Dispose();
					if (bent != null) bent.Dispose();
				}
			}
		}

		/// <summary>
		/// Mutates the pen that is about to draw the line. Its width is capped at 5 tenths, and at
		/// 3.5 tenths when the marker has a pen or fill, or when the line has arrows.
		/// </summary>
		private void CheckBorder(TUIPen p, bool hasFill)
		{
			if (p != null)
			{
				if (p.Width > 5 * TenthsOfCm)
					p.Width = 5 * TenthsOfCm;

				double maxWidth = 3.5 * TenthsOfCm;
			
				if (hasFill || (p.HeadArrow.Style != TChartArrowStyle.None || p.TailArrow.Style != TChartArrowStyle.None)) 
				{
					if (p.Width > maxWidth) p.Width = maxWidth;
				}
			}
		}

		/// <summary>
		/// Box symbol: the pen width is capped at 3. The bar is gap tenths wide in newGen mode and
		/// a square of the symbol width otherwise.
		/// </summary>
		private void DrawBoxSymbol (double X, double Y, double UsableLegendWidth, ComposedCast  m, TChartOptions chOptions, double gap)
		{
			using (TUIPen p = GetSeriesPen(m, chOptions, true))
			{
				if (p != null && p.Width > 3) p.Width = 3;

				double barWidth = newGen? gap * TenthsOfCm: UsableLegendWidth;
				TUIRectangle r = new TUIRectangle(X + UsableLegendWidth * 0.5, Y, barWidth, UsableLegendWidth);
	
				using (TUIBrush brush = GetSeriesBrush(m, chOptions, r))
				{
					ContainerChain.CheckFindArgs(p, brush, r.X, r.Y, r.Width, r.Height);
				}
			}

			return;
		}
	}
}
