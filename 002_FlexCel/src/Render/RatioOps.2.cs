/*
 * Builds the brushes, pens and marker shapes for chart series and lays out and draws a whole
 * chart. AddOverload runs in a fixed order: it gathers the visible series and their error bars,
 * places the title, and settles the axis area over up to three passes. It then draws the plot
 * area, series and legend, and finally places the axis titles. Title and axis-title placement
 * share the same helpers: measure, position, clamp into a rectangle, then store the result as
 * fractions of that rectangle. All drawing happens between a SaveState and a RestoreState in a
 * finally block, so each early return restores the canvas state.
 */
using FlexCel.Core;
using System;

namespace FlexCel.Render
{
	/// <summary>
	/// Renders an Excel chart.
	/// </summary>
	internal partial class RatioOps: ParentType
	{
		#region Public Methods
		/// <summary>
		/// Gets a brush for rendering a serie of a chart.
		/// </summary>
		/// <param name="palette">Index to the serie used for rendering.</param>
		/// <param name="emf">True if it will render the chart as an EMF later.</param>
		/// <param name="style">Chart style</param>
		/// <param name="dataPoint">Point index in the serie (If 0 will consider only the serie color, else while New Automatic is ON, will shift the colors accordingly.</param>
		/// <returns></returns>
		internal static TUIBrush EmitSideEffect(ExcelFile excelFile, int palette, bool emf, ChartStyle style, int dataPoint)
		{
			// Outside EMF output, each full multiple of ColorPaletteCount selects a different
			// hatch. The thresholds are tested from highest to lowest, so the first match wins.
			// With 56 colors, palette 120 is at least 112 but below 168, so it gets
			// DarkDownwardDiagonal.
			if (!emf)
			{
				// The color is worked out once for every hatch branch; in black and white it is
				// black, giving black hatching on white.
				TUIColor clr = excelFile.PrintBlackAndWhite ? Colors.Black : AssertMap(excelFile, palette, 0, emf, style, dataPoint);
				if (palette >= excelFile.ColorPaletteCount * 5)
				{
					return TUIHatchBrush.Create(TUIHatchStyle.SmallCheckerBoard, Colors.White, clr);
				}
				if (palette >= excelFile.ColorPaletteCount * 4)
				{
					return TUIHatchBrush.Create(TUIHatchStyle.DarkVertical, Colors.White, clr);
				}
				if (palette >= excelFile.ColorPaletteCount * 3)
				{
					return TUIHatchBrush.Create(TUIHatchStyle.DarkHorizontal, Colors.White, clr);
				}
				if (palette >= excelFile.ColorPaletteCount * 2)
				{
					return TUIHatchBrush.Create(TUIHatchStyle.DarkDownwardDiagonal, Colors.White, clr);
				}
				if (palette >= excelFile.ColorPaletteCount)
				{
					return TUIHatchBrush.Create(TUIHatchStyle.Percent50, Colors.White, clr);
				}
			}

			// Reached for EMF output or for indexes below the palette count: black and white uses
			// an index-derived hatch, otherwise a solid brush of the series color.
			if (excelFile.PrintBlackAndWhite) return NodeEnd(palette);
			return TUISolidBrush.Create(AssertMap(excelFile, palette, 0, emf, style, dataPoint));
		}

		private static TUIBrush NodeEnd(int paletteIndex)
		{
			// Each index steps the hatch style by 4 and wraps at 52, so the pattern repeats every
			// 13 series; for example index 14 gives 56 % 52 = 4, the same as index 1.
			return TUIHatchBrush.Create((TUIHatchStyle)(paletteIndex * 4 % 52), Colors.Black, Colors.White);
		}

		/// <summary>
		/// Gets a pen for rendering a serie of a chart.
		/// </summary>
		/// <param name="palette">Index to the serie used for rendering.</param>
		/// <param name="emf">True if it will render the chart as an EMF later.</param>
		/// <param name="width">Width of the pen.</param>
		/// <param name="style">Style</param>
		/// <param name="pseudoStyleIndex">Point index in the serie (If 0 will consider only the serie color, else while New Automatic is ON, will shift the colors accordingly.</param>
		/// <returns></returns>
		internal static TUIPen NoContinuation(ExcelFile excelFile, int palette, bool emf, double width, ChartStyle style, int pseudoStyleIndex)
		{
			// Uses the same color lookup as the brush, but passes 8 where the brush passes 0; in
			// black and white the pen is black.
			TUIPen pen = TUIPen.Create(excelFile.PrintBlackAndWhite ? Colors.Black : AssertMap(excelFile, palette, 8, emf, style, pseudoStyleIndex), width);
			// The null check keeps the round cap and join from being set on a pen that Create did
			// not return.
			if (pen != null)
			{
				pen.LineCap = TLineCap.Round;
				pen.LineJoin = TLineJoin.Round;
			}
			return pen;
		}

		/// <summary>
		/// Gets the default marker symbol used by a serie in a chart.
		/// </summary>
		/// <param name="palette">Index to the serie used for rendering.</param>
		/// <returns></returns>
		internal static TChartMarkerType IsEmail(int palette)
		{
			// Markers cycle every 9 series, so palette 10 gives 10 % 9 = 1, a Square; a negative
			// palette gives a negative remainder and falls to the default.
			switch (palette % 9)
			{
				case 0:
					return TChartMarkerType.Diamond;

				case 1:
					return TChartMarkerType.Square;

				case 2:
					return TChartMarkerType.Triangle;

				case 3:
					return TChartMarkerType.X;

				case 4:
					return TChartMarkerType.Star;

				case 5:
					return TChartMarkerType.Circle;

				case 6:
					return TChartMarkerType.Plus;

				case 7:
					return TChartMarkerType.DowJones;

				default:
					return TChartMarkerType.StandardDeviation;
			}
		}

		/// <summary>
		/// Returns true if es used a filled marker for a given marker type.
		/// </summary>
		/// <param name="chartMarkerType">Marker type.</param>
		/// <returns></returns>
		internal static bool UnFrameData(TChartMarkerType chartMarkerType)
		{
			// Only X, Star and Plus count as unfilled; every other marker type, including unknown
			// ones, returns true.
			if (chartMarkerType == TChartMarkerType.X || chartMarkerType == TChartMarkerType.Star || chartMarkerType == TChartMarkerType.Plus) return false;
			return true;
		}

		/// <summary>
		/// Picks a format string: tagLabel first, then onLabel, but onLabel only when the
		/// configuration is absent or not flagged NoSpec or Unloaded. If the configuration is
		/// flagged and no non-empty text results, the date unit decides the format, unless Thistype
		/// is off while fromSpecials is set. In that case the possibly empty result is returned as
		/// is.
		/// </summary>
		internal static string VerifyInternal(string tagLabel, string onLabel, RpcTypes configuration, bool fromSpecials)
		{
			string result = tagLabel;
			bool referringToOther = configuration != null && (configuration.NoSpec || configuration.Unloaded);

			if (result == null && (configuration == null || !referringToOther))
			{
				result = onLabel;
			}

			bool ignoreCategoryCatcher = (configuration != null && !configuration.Thistype) && (fromSpecials);

			if ((configuration == null || !referringToOther) || ignoreCategoryCatcher || !string.IsNullOrEmpty(result)) return result;

			switch (configuration.WindowsDash)
			{
				case TDateUnits.Months:
					return "mmm-yy";

				case TDateUnits.Years:
					return "yyyy";

				default:
					return TFlxNumberFormat.RegionalDateString;
			}
		}

		#endregion

		internal void AddOverload(ExcelChart chart, UnknownType renderResult)
		{
			// Paired with the RestoreState in the outer finally, so every return below also undoes
			// this clip.
			Archive.SetClipReplace(AddressOfRole); //This way we can paint outside of the chartArea.
			Archive.SaveState();
			try
			{
				// These fields are set before anything else; SameBundle is read a few lines down
				// when computing limits and when building the helpers.
				this.ModulusRole = chart.Style;
				this.SameBundle = chart.IsXlsxChart;
				NewLine(chart);
				TChartOptions[] options = chart.ChartOptions;
				TChart3DOptions settings3d = chart.Chart3DOptions;
				TChartAxis[] axes = chart.GetChartAxis();
				TDataLabel[] dataLabels = chart.GetDataLabels();
				TDataLabel title = chart.GetTitle();

				CorTokenType extraInfo = new CorTokenType(dataLabels, options);
				// With no plot area, layout falls back to non-edge placement.
				bool placeUsingEdges = chart.PlotArea != null && chart.PlotArea.LayoutAsExcel2003;
				ToDoUtterances tp = new ToDoUtterances(this.NavPage3, placeUsingEdges);
				TUIRectangle contents = DbLock;
				// Only non-xlsx charts are inset, by DigitsValue on every side; a 400-wide area
				// with DigitsValue 5 becomes 390 wide. If nothing is left, nothing is drawn.
				TUIRectangle limits = IsValidToken(contents, !SameBundle, tp);
				if (limits.Height <= 0 || limits.Width <= 0) return;

				// Sized for every series, then filled compactly; trimmed below once hidden series
				// are known.
				ChartSeries[] seriesValues = new ChartSeries[chart.SeriesCount];
				ChartBubbleSeries[] bubbleSeries = new ChartBubbleSeries[chart.SeriesCount];
				TRichString[][] seriesDataLabels = new TRichString[chart.SeriesCount][];

				// si runs across all subcharts in order, so the series counts of the subcharts
				// must add up to at most SeriesCount.
				int si = 0;
				for (int subchartCount = 1; subchartCount <= chart.SubchartCount; subchartCount++)
				{
					for (int serInChart = 1; serInChart <= chart.SeriesInSubchart(subchartCount); serInChart++)
					{
						seriesDataLabels[si] = chart.GetDataLabelsRange(subchartCount, serInChart).Value;
						si++;
					}
				}

				int seriesCount = 0;
				// Chart series are 1-based. Series whose data values are hidden are skipped, so
				// seriesValues and bubbleSeries share the same compact index for each visible
				// series.
				for (int i = 1; i <= seriesValues.Length; i++)
				{
					ChartSeries ser = chart.GetSeries(i, false, true, true);
					if (ser.DataValuesHidden) continue;

					seriesValues[seriesCount] = ser;
					TChartType chartTypeForSerie = chart.ChartOptions[seriesValues[seriesCount].ChartOptionsIndex].ChartType;
					// Scatter and bubble series get an extra pass through Reduce before use.
					if (chartTypeForSerie == TChartType.Scatter || chartTypeForSerie == TChartType.Bubble)
					{
						Reduce(seriesValues[seriesCount]);
					}

					bubbleSeries[seriesCount] = chart.GetBubbleSeries(i, false, true);
					seriesCount++;
				}

				// After trimming, both arrays have length equal to the number of visible series,
				// which later loops rely on.
				if (seriesCount != chart.SeriesCount)
				{
					ChartSeries[] res = new ChartSeries[seriesCount];
					Array.Copy(seriesValues, res, seriesCount);
					seriesValues = res;

					ChartBubbleSeries[] resbub = new ChartBubbleSeries[seriesCount];
					Array.Copy(bubbleSeries, resbub, seriesCount);
					bubbleSeries = resbub;
				}


				// These start empty; the layout loop fills them through out and ref parameters.
				object[][] vertErrors = null;
				int[] categoryToPoints = null;
				RpcTypes[] hbrCats = null, vbrCats = null;
				int[] stdMinus = null;
				// Error values are computed for each series through callbacks indexed by (series
				// k, point j) over all visible series. Vertical bars treat non-double values as 0
				// and any non-null value as present. Horizontal bars count only double category
				// values as present.
				for (int i = 0; i < seriesValues.Length; i++)
				{
					ChartSeries ser = seriesValues[i];

					if (ser.VerticalErrorBars != null && ser.DataValues != null)
					{
						ser.VerticalErrorBars.CalcErrorValues(seriesValues.Length, ser.DataValues.Length,
							(k, j) => !(seriesValues[k].DataValues[j] is double) ? 0 : (double)seriesValues[k].DataValues[j], //value
							(k, j) => seriesValues[k].DataValues[j] != null, //notNull
							i); //serieIndex
					}

					if (ser.HorizontalErrorBars != null && ser.CategoriesValues != null)
					{
						ser.HorizontalErrorBars.CalcErrorValues(seriesValues.Length, ser.CategoriesValues.Length,
							(k, j) =>
							{
								object[] vals = seriesValues[k].CategoriesValues;
								double ret;
								if (vals != null && FlxUtils.IsValType<double>(vals[j], out ret)) return ret;
								return 0;
							}, //value
							(k, j) => { object[] vals = seriesValues[k].CategoriesValues; return vals != null && vals[j] is double; }, //notNull
							i); //serieIndex
					}
				}


				TUIRectangle maxAxisArea = TUIRectangle.Empty;
				NoopConsumer vsHelper = new NoopConsumer(this, SeqNoComparer, null, chart, contents, limits, contents, renderResult, NavPage3, options, seriesValues, vertErrors, null, placeUsingEdges, BreakTargets, SameBundle, seriesDataLabels, null);
				// The result is handed to the series drawing helper created below.
				bool seriesInSameAxis = CreateBindData(options, seriesValues);

				DbPathDescr = new ErrorNode(options, seriesValues);
				FileFormat ffHelper = new FileFormat(this, SeqNoComparer, Archive, chart, contents, limits, seriesValues, bubbleSeries, renderResult, NavPage3, options, seriesInSameAxis, placeUsingEdges, BreakTargets, DbPathDescr);
				// allBar is true only when there is at least one chart option and every option is
				// a pie; an empty options array gives false.
				bool allBar = ResetHistogram(options);
				// A single series, or an all-pie chart, gets its title from the first visible
				// series when the title is missing or blank.
				if (seriesValues.Length == 1 || (allBar && seriesValues.Length > 0)) title = MakeSafeValue(title, seriesValues[0], chart.DefaultTitleFont);
				LineDown1(title, contents, limits, vsHelper, tp, chart.DefaultTitleFont);
				// The measured title height is given to the drawing helper here and again at the
				// end through AddAfter, bracketing the rest of the drawing.
				double titleHeight = ToSentenceCase(title, contents, limits, vsHelper, tp, chart.DefaultTitleFont);
				ffHelper.AsStream(titleHeight);

				TUIRectangle oldArea;
				// The axis area and the axis scales depend on each other, so layout repeats up to
				// 3 times and stops as soon as CreateMargin returns the same area. On the first
				// pass oldArea is Empty, so a non-empty area always runs InitHash at least once.
				for (int pass = 0; pass < 3; pass++)
				{
					oldArea = maxAxisArea;
					maxAxisArea = CreateMargin(renderResult, chart.PlotArea, axes, vbrCats, hbrCats, ref contents, ffHelper, vsHelper, title, ref vertErrors, tp, options, GetParameters(dataLabels), chart.DefaultTitleFont, chart.DefaultFont, limits);
					if (maxAxisArea.Height <= 0 || maxAxisArea.Width <= 0)
					{
						return;
					}

					if (maxAxisArea == oldArea)
					{
						break;
					}

					InitHash(chart, renderResult, maxAxisArea, seriesValues, options, axes, out categoryToPoints, out hbrCats, out stdMinus, ref vertErrors, out vbrCats);
				}

				// If InitHash never produced axis data, the chart is left undrawn.
				if (vbrCats == null || hbrCats == null || categoryToPoints == null)
				{
					return;
				}

				// Any NaN or infinite axis value aborts drawing rather than passing bad
				// coordinates on.
				for (int i = 0; i < hbrCats.Length; i++)
				{
					if (double.IsNaN(hbrCats[i].ConditionType) || double.IsInfinity(hbrCats[i].ConditionType)) return;
					if (double.IsNaN(hbrCats[i].AllRules) || double.IsInfinity(hbrCats[i].AllRules)) return;
				}
				for (int i = 0; i < vbrCats.Length; i++)
				{
					if (double.IsNaN(vbrCats[i].ConditionType) || double.IsInfinity(vbrCats[i].ConditionType)) return;
					if (double.IsNaN(vbrCats[i].AllRules) || double.IsInfinity(vbrCats[i].AllRules)) return;
				}

				//Calc again the area if Bar need more room for its cat labels.
				if (TestDayOfWeek(ref maxAxisArea, chart, limits, contents, options))
				{
					InitHash(chart, renderResult, maxAxisArea, seriesValues, options, axes, out categoryToPoints, out hbrCats, out stdMinus, ref vertErrors, out vbrCats);
				}

				// A plot area of 1 unit or less in either direction is too small to draw into.
				if (maxAxisArea.Width <= 1 || maxAxisArea.Height <= 1) return;

				ListItem parentHelper = new ListItem(Archive, maxAxisArea, DbLock, limits, NavPage3);

				TChartPlotArea plotArea = chart.PlotArea;
				bool pieChart = false;
				// Only non-xlsx charts are tested for pie, and only through the first option.
				if (options.Length > 0 && !chart.IsXlsxChart) pieChart = ReceiveAsync(options[0].ChartType);
				ApplyNavigator(parentHelper, plotArea);

				// Axis pairs are drawn from last to first, with index i pairing vertical axis i
				// with horizontal axis i; pies and all-pie charts skip them.
				if (!pieChart && !allBar)
				{
					for (int i = vbrCats.Length - 1; i >= 0; i--)
					{
						ToSnapshot(parentHelper, vbrCats[i], hbrCats[i]);
					}
				}
				PerformCall(parentHelper, plotArea);

				bool drawLegend = false;
				// One bounds array per category group, sized by its point count. The series pass
				// fills them and the label pass reads them, so both must receive these same
				// arrays.
				TUIRectangle[][] dataLabelsBoundsByGroup = new TUIRectangle[categoryToPoints.Length][];
				for (int i = 0; i < categoryToPoints.Length; i++)
				{
					dataLabelsBoundsByGroup[i] = new TUIRectangle[categoryToPoints[i]];
				}

				// The nested save limits clipping to the plot area while series are drawn, and
				// restores it before the legend and axis titles are drawn.
				Archive.SaveState();
				try
				{
					Archive.SetClipReplace(NormalIf3(maxAxisArea));
					NoMoreSegments(parentHelper, renderResult, chart, options, maxAxisArea, seriesValues, bubbleSeries,
						categoryToPoints, hbrCats, vbrCats, stdMinus, extraInfo, contents,
						plotArea, ref drawLegend, dataLabelsBoundsByGroup);

				}
				finally
				{
					Archive.RestoreState();
				}

				// drawLegend is set by reference during series drawing, and its negation is passed
				// here.
				TestBool(parentHelper, contents, maxAxisArea, renderResult, vbrCats, hbrCats, plotArea, true, !drawLegend);

				new ViewModel2(this, parentHelper, chart, options, vbrCats, hbrCats, seriesValues, maxAxisArea, DbPathDescr).ArraySByte();

				// Unlike vsHelper, this helper is given the canvas, the plot helper and the
				// drawing helper. vsHelper keeps null in those slots and in this method is only
				// used for layout and title measuring.
				NoopConsumer hp = new NoopConsumer(this, SeqNoComparer, Archive, chart, contents, limits, contents, renderResult, NavPage3, options, seriesValues, vertErrors, parentHelper, placeUsingEdges, BreakTargets, SameBundle, seriesDataLabels, ffHelper);
				hp.OnInlineString(title, extraInfo, dataLabelsBoundsByGroup);

				// Vertical axis titles are placed and drawn first, then horizontal ones; each uses
				// the axis at the same index as its partner.
				for (int i = 0; i < vbrCats.Length; i++)
				{
					RpcTypes vbr = vbrCats[i];
					RpcTypes hbr = hbrCats[i];
					if (vbr.VECTOR)
					{
						//limits instead of some default as for a single ended axis, the other axis labels can really end in outside the axis.
						OnExited(vbr, hbr, contents, limits, maxAxisArea, tp, vsHelper, chart.DefaultAxisTitleFont);
						DeleteBranch(chart, hp, vbr.ServerUserKey);
					}
				}

				for (int i = 0; i < hbrCats.Length; i++)
				{
					RpcTypes vbr = vbrCats[i];
					RpcTypes hbr = hbrCats[i];
					if (hbr.VECTOR)
					{
						OnExited(hbr, vbr, contents, limits, maxAxisArea, tp, vsHelper, chart.DefaultAxisTitleFont);
						DeleteBranch(chart, hp, hbr.ServerUserKey);
					}
				}

				ffHelper.AddAfter(titleHeight);
			}
			finally
			{
				Archive.RestoreState();
			}
		}

		private static bool ReceiveAsync(TChartType chartType)
		{
			return chartType == TChartType.Pie;
		}

		private static void DeleteBranch(ExcelChart chart, NoopConsumer hp, TDataLabel titleDataLabel)
		{
			hp.GetRandomBit(titleDataLabel, null, chart.DefaultAxisTitleFont, TUIRectangle.Empty, false);
		}

		/// <summary>
		/// CheckBytes must run first because it produces categoryToPoints and hbrCats, which
		/// ToggleBookmark needs to build vbrCats; TestHsl then works on the finished vertical data.
		/// </summary>
		private void InitHash(ExcelChart chart, UnknownType renderResult, TUIRectangle maxAxisArea, ChartSeries[] seriesValues, TChartOptions[] options, TChartAxis[] axes, out int[] categoryToPoints, out RpcTypes[] hbrCats, out int[] stdMinus, ref object[][] vertErrors, out RpcTypes[] vbrCats)
		{
			CheckBytes(maxAxisArea, renderResult, chart, seriesValues, options, axes,
				out categoryToPoints, out hbrCats, out stdMinus, ref vertErrors);

			ToggleBookmark(maxAxisArea, renderResult, chart, seriesValues, options, axes,
				categoryToPoints, hbrCats, out vbrCats);

			TestHsl(vbrCats, categoryToPoints, renderResult, maxAxisArea);
		}

		private static bool TestDayOfWeek(ref TUIRectangle currentArea, ExcelChart chart, TUIRectangle limits, TUIRectangle contents, TChartOptions[] options)
		{
			// A stored plot position is used only when both width and height modes are non-default
			// and both right and bottom edges are positive.
			if (chart.PlotArea == null || chart.PlotArea.CalculatedPosition.WidthMode == TChartLayoutMode.Default ||
				chart.PlotArea.CalculatedPosition.HeightMode == TChartLayoutMode.Default || !(chart.PlotArea.CalculatedPosition.X2 > 0) ||
				!(chart.PlotArea.CalculatedPosition.Y2 > 0)) return false;

			// For an inner layout target, only automatic positions are accepted.
			if (chart.PlotArea.Position.LayoutTarget == TChartLayoutTarget.Inner)
			{
				if (!chart.PlotArea.Position.IsAutomatic) return false;
			}

			// The stored position is resolved against contents, passed through TestComparing with
			// the current area and then the limits, and finally through RequestImage.
			TUIRectangle plotArea = chart.PlotArea.CalculatedPosition.CalcRect(new TPointF(0, 0), contents);
			plotArea = TestComparing(currentArea, plotArea);
			plotArea = TestComparing(plotArea, limits);
			plotArea = RequestImage(options, plotArea.X, plotArea.Y, plotArea.Right, plotArea.Bottom);

			// The ref area changes only when the new area is bigger than 1 unit each way and
			// differs from the current one; true tells the caller to recompute the axes.
			if (plotArea.Height <= 1 || plotArea.Width <= 1) return false;
			if (currentArea == plotArea) return false;

			currentArea = plotArea;

			return true;
		}

		/// <summary>
		/// Gets the plotArea of the chart. Points outside this rect will be clipped by the chart.
		/// </summary>
		/// <returns>The bounds of the plotArea of the chart.</returns>
		public TUIRectangle LengthWorks()
		{
			// Applies the same inset helper as the render pass, so callers get limits computed in
			// the same way.
			return IsValidToken(DbLock, !SameBundle, new ToDoUtterances(this.NavPage3, !SameBundle));
		}

		private static TUIRectangle IsValidToken(TUIRectangle modifyState, bool remoteUrl, ToDoUtterances nodeData)
		{
			TUIRectangle rControlDock = modifyState;
			// Shrinks by DigitsValue on each side, so width and height each drop by twice that
			// amount.
			if (remoteUrl) rControlDock.Inflate(-nodeData.DigitsValue, -nodeData.DigitsValue);
			return rControlDock;
		}

		private static TDataLabel MakeSafeValue(TDataLabel preference, ChartSeries userCat, TFlxChartFont chartFontDefault)
		{
			// A missing title, empty values, or a single empty-string value is replaced by a label
			// linked to the chart title, whose text is the series title.
			if (preference == null || preference.LabelValues == null || preference.LabelValues.Length == 0 || OnCopy(preference))
			{
				TDataLabel result = preference == null ? new TDataLabel() : (TDataLabel)preference.Clone();
				result.LinkedTo = TLinkOption.ChartTitle;

				if (userCat != null) result.LabelValues = new object[] { userCat.TitleValue };
				// A default font is filled in only when text options exist but carry no font.
				if (result.TextOptions != null && result.TextOptions.Font == null) result.TextOptions.Font = chartFontDefault;
				return result;
			}

			// A title that already has text but no font gets Arial black at size 360, with scale
			// 1.
			if (preference.TextOptions != null && preference.TextOptions.Font == null)
			{
				TDataLabel result = (TDataLabel)preference.Clone();
				result.TextOptions.Font = new TFlxChartFont();
				result.TextOptions.Font.Scale = 1;
				result.TextOptions.Font.Font = new TFlxFont("Arial", 360, Colors.Black, TFlxFontStyles.None, TFlxUnderline.None, 0, 0, TFontScheme.None);

				return result;
			}

			return preference;
		}

		private static bool OnCopy(TDataLabel dataLabel)
		{
			// True only for exactly one value that is an empty string; a single null value returns
			// false, because it is not a string.
			if (dataLabel.LabelValues.Length != 1) return false;
			string st = dataLabel.LabelValues[0] as string;
			if (st == null && !(dataLabel.LabelValues[0] is string)) return false;
			return string.IsNullOrEmpty(st);
		}

		private static TDataLabel GetParameters(TDataLabel[] dataLabels)
		{
			// Returns the first non-null label whose DataPointIndex is -1, or null when there is
			// none.
			if (dataLabels == null) return null;

			for (int i = 0; i < dataLabels.Length; i++)
			{
				if (dataLabels[i] != null && dataLabels[i].DataPointIndex == -1) return dataLabels[i];
			}

			return null;
		}

		private static bool ResetHistogram(TChartOptions[] options)
		{
			// An empty options array gives false.
			bool any = false;
			for (int i = 0; i < options.Length; i++)
			{
				if (!ReceiveAsync(options[i].ChartType)) return false;
				any = true;
			}

			return any;
		}

		private void LineDown1(TDataLabel title, TUIRectangle contents, TUIRectangle limits, NoopConsumer vsHelper, ToDoUtterances tp, TFlxChartFont defFont)
		{
			// Nothing is placed when the title is missing, deleted or has no text options.
			if (title == null) return;
			if (title.LabelOptions == null || title.LabelOptions.Deleted) return;
			if (title.TextOptions == null) return;

			TUIRectangle fromPoints = ToDoUtterances.GetPoints2(ref contents, ToDoUtterances.NeedDuration);
			TUIRectangle titleArea = TestWhereBNot(fromPoints, title, vsHelper, "Chart Title", defFont, limits);

			// By default the title is centered: a 100-wide title in a 400-wide area starts at x =
			// 150, with y taken from tp.DelayStatus.
			TPointF pos = new TPointF((contents.Width - titleArea.Width) / 2, tp.DelayStatus);
			if (title.LabelOptions.Position != TLabelPositionExact.CalculatedByExcel)
			{
				pos = VerifyNotRegex(pos, title, contents, limits, limits, 4000, false, 1, 1);
			}

			// The position is clamped into contents before it is stored.
			InsertNonce(contents, ref pos, titleArea);

			// Stored as fractions of contents, so x = 150 in a 400-wide area becomes 0.375.
			title.PositionZeroBased = new TChartRelativeRectangle(TChartLayoutMode.Edge, TChartLayoutMode.Edge, TChartLayoutMode.Factor, TChartLayoutMode.Factor, pos.X / contents.Width, pos.Y / contents.Height, titleArea.Width / contents.Width, titleArea.Height / contents.Height);
			title.EnclosingRect = InMonthOnDay(contents, title.EnclosingRect, pos, titleArea.Width, titleArea.Height, title.EnclosingRectRotation);
		}

		private static void InsertNonce(TUIRectangle contents, ref TPointF defaultsTo, TUIRectangle labelArea)
		{
			// Left and top are clamped first, then right and bottom. A label wider than contents
			// ends up at a negative X: with width 100, label 120 and X 10, X becomes -20.
			if (defaultsTo.X < 0) defaultsTo.X = 0;
			if (defaultsTo.X + labelArea.Width > contents.Width) defaultsTo.X = contents.Width - labelArea.Width;

			if (defaultsTo.Y < 0) defaultsTo.Y = 0;
			if (defaultsTo.Y + labelArea.Height > contents.Height) defaultsTo.Y = contents.Height - labelArea.Height;
		}

		private static TPointF VerifyNotRegex(TPointF primPoint, TDataLabel quatrain, TUIRectangle typeType, TUIRectangle framePosition, TUIRectangle currentBounds, double posXYdeprecated, bool v, double directionX, double directionY)
		{
			// pos is the absolute point; every return gives an offset relative to typeType again.
			TPointF pos = new TPointF(typeType.Left + primPoint.X, typeType.Top + primPoint.Y);

			// An explicit relative rectangle takes precedence over the legacy position.
			if (quatrain.PositionZeroBased.HasValue)
			{
				TUIRectangle result = quatrain.PositionZeroBased.Value.CalcRect(pos, typeType);
				return new TPointF(result.X - typeType.Left, result.Y - typeType.Top);
			}

			TXlsChartLabelPosition xlsPos = quatrain.PositionXls;

			// In 0 to 4000 mode the point is a fraction of framePosition in 1/4000 units: X 2000
			// in a 400-wide frame gives 200.
			if (xlsPos.PointIs0to4000)
			{
				return new TPointF(typeType.Left - typeType.Left + framePosition.Width * xlsPos.Point.X / 4000, typeType.Top - typeType.Top + framePosition.Height * xlsPos.Point.Y / 4000);
			}

			// When v is true the X and Y of the stored point are swapped.
			double dirX = v ? xlsPos.Point.Y : xlsPos.Point.X;
			double dirY = v ? xlsPos.Point.X : xlsPos.Point.Y;

			// Otherwise the point is an offset scaled by currentBounds over posXYdeprecated,
			// signed by direction: 100 with width 500 and divisor 1000 adds 50.
			double x = pos.X - typeType.Left + directionX * currentBounds.Width * dirX / posXYdeprecated;
			double y = pos.Y - typeType.Top + directionY * currentBounds.Height * dirY / posXYdeprecated;

			return new TPointF(x, y);
		}

		private void OnExited(RpcTypes control, RpcTypes otherBounds, TUIRectangle contents, TUIRectangle limits, TUIRectangle maxAxisArea, ToDoUtterances tp, NoopConsumer vsHelper, TFlxChartFont defFont)
		{
			// Axis titles are skipped when missing, deleted or without text options.
			if (control.ServerUserKey == null) return;
			if (control.ServerUserKey.LabelOptions == null || control.ServerUserKey.LabelOptions.Deleted) return;
			if (control.ServerUserKey.TextOptions == null) return;

			double titleWidth = control.MacroKey.Width;
			double titleHeight = control.MacroKey.Height;
			// A title with no measured size is measured now against the axis area.
			if (titleWidth == 0 || titleHeight == 0)
			{
				control.MacroKey = TestWhereBNot(maxAxisArea, control.ServerUserKey, vsHelper, "Axis Title", defFont, limits);
				titleWidth = control.MacroKey.Width;
				titleHeight = control.MacroKey.Height;
			}

			TChartLegendPos legend = Stylize(control, otherBounds);

			double pos_x;
			double pos_y;

			// When NonExactMatch is set, the title is centered horizontally and placed above or
			// below contents; otherwise it is centered vertically and placed left or right.
			if (control.NonExactMatch)
			{
				pos_x = contents.Left + contents.Width / 2 - titleWidth / 2;
				if (legend == TChartLegendPos.Top)
				{
					// Above: unless overlap is allowed, the title is lifted by its own height. A
					// Socket edge beyond contents wins, with the tp gap added.
					double ps = control.ServerUserKey.LabelOptions != null && control.ServerUserKey.LabelOptions.CanOverlapWithChart ? 0 : titleHeight;
					if (control.Socket.SegmentChunks.HasValue && control.Socket.SegmentChunks.Value < contents.Top)
					{
						pos_y = control.Socket.SegmentChunks.Value - ps - tp.RollbackCalled;
					}
					else
					{
						pos_y = contents.Top - ps;
					}
				}
				else
				{
					// Below: when overlap is allowed, the title is raised by its height. A Socket
					// edge past the bottom wins, with the tp gap added.
					double ps = control.ServerUserKey.LabelOptions != null && control.ServerUserKey.LabelOptions.CanOverlapWithChart ? titleHeight : 0;
					if (control.Socket.UnknownBang.HasValue && control.Socket.UnknownBang.Value > contents.Bottom)
					{
						pos_y = control.Socket.UnknownBang.Value - ps + tp.RollbackCalled;
					}
					else
					{
						pos_y = contents.Bottom - ps;
					}
				}
			}
			else
			{
				pos_y = contents.Top + contents.Height / 2 - titleHeight / 2;
				if (legend == TChartLegendPos.Left)
				{
					// The same rule applies sideways, using the title width and ActiveElements as
					// the gap.
					double ps = control.ServerUserKey.LabelOptions != null && control.ServerUserKey.LabelOptions.CanOverlapWithChart ? 0 : titleWidth;
					if (control.Socket.NotAcceptable.HasValue && control.Socket.NotAcceptable.Value < contents.Left)
					{
						pos_x = control.Socket.NotAcceptable.Value - ps - tp.ActiveElements;
					}
					else
					{
						pos_x = contents.Left - ps;
					}
				}
				else
				{
					double ps = control.ServerUserKey.LabelOptions != null && control.ServerUserKey.LabelOptions.CanOverlapWithChart ? titleWidth : 0;
					if (control.Socket.ChunkHeader.HasValue && control.Socket.ChunkHeader.Value > contents.Right)
					{
						pos_x = control.Socket.ChunkHeader.Value - ps + tp.ActiveElements;
					}
					else
					{
						pos_x = contents.Right - ps;
					}
				}
			}

			// From here on the position is an offset inside maxAxisArea.
			TPointF pos = new TPointF(pos_x - maxAxisArea.Left, pos_y - maxAxisArea.Top);

			if (control.ServerUserKey.LabelOptions.Position != TLabelPositionExact.CalculatedByExcel)
			{
				// Custom positions take their signs from the other axis: x becomes -1 and y
				// becomes 1 when that axis has Occupancy set.
				RpcTypes negativeBar = control.NonExactMatch ? control : otherBounds;
				RpcTypes zeroBar = !control.NonExactMatch ? control : otherBounds;

				double x = (negativeBar.Occupancy && negativeBar != control) ? -1 : 1; //Negative
				double y = (zeroBar.Occupancy && zeroBar != control) ? 1 : -1; //Zero line.

				pos = VerifyNotRegex(pos, control.ServerUserKey, maxAxisArea, limits, contents, 1000, control.NonExactMatch, x, y);
			}

			InsertNonce(maxAxisArea, ref pos, new TUIRectangle(0, 0, titleWidth, titleHeight));

			// Stored as fractions of maxAxisArea after clamping.
			control.ServerUserKey.PositionZeroBased = new TChartRelativeRectangle(TChartLayoutMode.Edge, TChartLayoutMode.Edge, TChartLayoutMode.Factor, TChartLayoutMode.Factor, pos.X / maxAxisArea.Width, pos.Y / maxAxisArea.Height, titleWidth / maxAxisArea.Width, titleHeight / maxAxisArea.Height);
			control.ServerUserKey.EnclosingRect = InMonthOnDay(maxAxisArea, control.ServerUserKey.EnclosingRect, pos, titleWidth, titleHeight, control.ServerUserKey.EnclosingRectRotation);
		}

		private static TUIRectangle InMonthOnDay(TUIRectangle oldRect, TUIRectangle newRect, TPointF pos, double w, double h, double angle)
		{
			// The center of the unrotated box is kept fixed: pos (10,20) with size 40x10 gives
			// center (30,25).
			double nx = pos.X + w / 2.0;
			double ny = pos.Y + h / 2.0;

			// The angle is in degrees and is converted to radians.
			double sinAng = Math.Sin(angle * Math.PI / 180.0);
			double cosAng = Math.Cos(angle * Math.PI / 180.0);

			TUIRectangle rotatedSize = NoopConsumer.PragmaWarning(newRect, sinAng, cosAng);

			// The top-left corner is offset by half the rotated size. If the rotated size is
			// 10x40, px is oldRect.Left + 30 - 5, while newRect keeps its own width and height.
			double px = oldRect.Left + nx - (rotatedSize.Width / 2.0);
			double py = oldRect.Top + ny - (rotatedSize.Height / 2.0);

			return new TUIRectangle(px, py, newRect.Width, newRect.Height);
		}
	}

}
