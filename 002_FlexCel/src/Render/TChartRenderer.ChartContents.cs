/*
 * Renders a chart's contents onto the canvas in a fixed order: bounds, series data, error bars,
 * title, legend, plot rectangle and axis scales, then series, axes, data labels and axis titles.
 * GetXmlContents drives every step, and the private helpers below lay out the title and adjust the
 * plot rectangle. The title layout and the legend bucket size feed the plot-rectangle search, and
 * that search feeds the axis calculations. The series pass fills the per-point rectangle arrays
 * that the final data label pass receives. The shared canvas state is saved at entry and restored
 * in finally blocks, so early returns leave the canvas as it was.
 */
using System;
using System.Linq;

using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;

namespace FlexCel.Render
{
    internal partial class TChartRenderer : TBaseChartRenderer
	{
		/// <summary>
		/// Internal. Chart Contents
		/// </summary>
		internal void GetXmlContents(ExcelChart chart, InputModel graph)
		{
			// The clip is replaced before SaveState, so the outer RestoreState at the end returns
			// to the state that already includes this clip.
			Canvas.SetClipReplace(Bounds);
			Canvas.SaveState();
			try
			{
				PngOptimizer = chart.Style;
				IsExpandedForm = chart.IsXlsxChart;

				RawChildValues(chart);

				TChartOptions[] Local_ChartOptions = chart.ChartOptions;
				_ = chart.Chart3DOptions;
				TChartAxis[] Local_Axis = chart.GetChartAxis(); 
				TDataLabel[] Local_Datalabels = chart.GetDataLabels();
				TDataLabel Local_Title = chart.GetTitle();

				TChartLabels _AffinityComputer = new TChartLabels(Local_Datalabels, Local_ChartOptions);

				bool LayoutXCells = chart.PlotArea != null && chart.PlotArea.LayoutAsExcel2003;

				TChartSpacing Local_State = new TChartSpacing(Zoom, LayoutXCells);
				TUIRectangle ClientRect = Coords;
				// Only non-xlsx charts get an inset inside the client rectangle; a zero or
				// negative result means there is nothing to draw.
				TUIRectangle BoundsRect = DatePartial(ClientRect, !IsExpandedForm, Local_State);
				if (BoundsRect.Height <= 0 || BoundsRect.Width <= 0) return;


				ChartSeries[] Local_SeriesValues = new ChartSeries[chart.SeriesCount];
				ChartBubbleSeries[] Local_BubbleSeries = new ChartBubbleSeries[chart.SeriesCount];

				// Label ranges are stored flat, in subchart order and then series order, so entry
				// n lines up with the n-th series across all subchart groups. The series filtering
				// below does not compact this array.
				TRichString[][] BackoffRetry = new TRichString[chart.SeriesCount][];
				int n = 0;
                for (int subChartIx = 1; subChartIx <= chart.SubchartCount; subChartIx++)
                {
                    int count = chart.SeriesInSubchart(subChartIx);
                    for (int seriesIx = 1; seriesIx <= count; seriesIx++)
                    {
                        BackoffRetry[n] = chart.GetDataLabelsRange(subChartIx, seriesIx).Value;
                        n++;
                    }
                }

                // Series whose data values are hidden are skipped, so index counts only the
                // visible series, which are packed at the front of both arrays.
                int index = 0;
				for (int i = 1; i <= Local_SeriesValues.Length; i++)
				{
					ChartSeries newSeries = chart.GetSeries(i, false, true, true);
					if (!newSeries.DataValuesHidden)
					{
						Local_SeriesValues[index]  = newSeries;
						TChartType ChartType = chart.ChartOptions[Local_SeriesValues[index].ChartOptionsIndex].ChartType;
						// Scatter and bubble series get extra processing of their values here,
						// before the error bars and the layout read them.
						if (ChartType == TChartType.Scatter || ChartType == TChartType.Bubble) BadCodec(Local_SeriesValues[index]);
						Local_BubbleSeries[index] = chart.GetBubbleSeries(i, false, true);
						index++;
					}
				}

				// If any series was hidden, both arrays are trimmed to the visible count, so the
				// code below never meets null slots.
				if (index != chart.SeriesCount)
				{
					ChartSeries[] newVal = new ChartSeries[index];
					Array.Copy(Local_SeriesValues, newVal, index);
					Local_SeriesValues = newVal;

					ChartBubbleSeries[] newBubble = new ChartBubbleSeries[index];
					Array.Copy(Local_BubbleSeries, newBubble, index);
					Local_BubbleSeries = newBubble;

				}


				object[][] IndexzeroBased = null;


				int[] PreProcDestroy = null;
				TAxisInfo[] lat = null;
				TAxisInfo[] lon = null;
				int[] SqlAccessMode = null;

				// Error bar values are computed only after all visible series are loaded, because
				// the delegates index into any series si of the visible array.
				for (int i = 0; i < Local_SeriesValues.Length; i++)
				{
					ChartSeries s = Local_SeriesValues[i];
					if (s.VerticalErrorBars != null && s.DataValues != null)
					{
						// Vertical bars read data values; non-double values count as 0, and only
						// null values are treated as missing.
						s.VerticalErrorBars.CalcErrorValues(
							Local_SeriesValues.Length,
							s.DataValues.Length,
							delegate(int si, int p) {return Local_SeriesValues[si].DataValues[p] is double? (double)Local_SeriesValues[si].DataValues[p]: 0;},
							delegate(int si, int p) { return Local_SeriesValues[si].DataValues[p] != null; },
							i);
					}

					// Horizontal bars read category values; a point counts only when it is a
					// double, and a series with no categories reads as 0 and missing.
					if (s.HorizontalErrorBars != null && s.CategoriesValues != null)
					{
						s.HorizontalErrorBars.CalcErrorValues(
							Local_SeriesValues.Length,
							s.CategoriesValues.Length,
							delegate(int si, int p) {double t; return Local_SeriesValues[si].CategoriesValues != null && FlxUtils.IsValType<double>(Local_SeriesValues[si].CategoriesValues[p], out t) ? t : 0;},
							delegate(int si, int p) { return Local_SeriesValues[si].CategoriesValues != null && Local_SeriesValues[si].CategoriesValues[p] is double; },
							i);
					}
				}
				
				TUIRectangle PlotRect = TUIRectangle.Empty;
				// This renderer has no canvas and no axis canvas yet; it serves the title and
				// plot-rectangle layout passes that run before the axes exist.
				TDataLabelRenderer IMblFont = new TDataLabelRenderer(this, Workbook, null, chart,
					ClientRect, BoundsRect, ClientRect, graph, Zoom, Local_ChartOptions,
					Local_SeriesValues, IndexzeroBased, null, LayoutXCells, RETURN, IsExpandedForm, BackoffRetry, null);


				// The series formats are kept in StdErrWriter and passed on to the legend and to
				// the final WriteDelete pass.
				bool IsBarChart = ReadNextNoSeek(Local_ChartOptions, Local_SeriesValues);
				StdErrWriter = new TSeriesFormats(Local_ChartOptions, Local_SeriesValues);
				TLegendRenderer DisallowDouble = new TLegendRenderer(this, Workbook, Canvas, chart, ClientRect, BoundsRect, 
					Local_SeriesValues, Local_BubbleSeries, graph, Zoom, Local_ChartOptions, IsBarChart, LayoutXCells, RETURN, StdErrWriter);

				// Despite its name, Is3D is true only when there is at least one chart option and
				// every option is a pie chart.
				bool Is3D = Unpack(Local_ChartOptions);

				// With a single series, or an all-pie chart with series, the title may take the
				// first series' title; see Encrypt.
				if (Local_SeriesValues.Length == 1 || (Is3D && Local_SeriesValues.Length > 0)) 
					Local_Title = Encrypt(Local_Title, Local_SeriesValues[0], chart.DefaultTitleFont);

				// ToBigInteger positions the title and writes its relative position back into the
				// label, and SetPooled then computes the size the legend is laid out with.
				ToBigInteger(Local_Title, ClientRect, BoundsRect, 
					IMblFont, Local_State, chart.DefaultTitleFont);

				double BucketSize = SetPooled(Local_Title, ClientRect, BoundsRect, 
					IMblFont, Local_State, chart.DefaultTitleFont);

				DisallowDouble.CalcBounds(BucketSize);

				// Up to three passes look for a stable plot rectangle: each new rectangle changes
				// the axis scales, and those scales feed the next AddToList call. The loop stops
				// once a pass returns the same rectangle as the pass before.
				for (int loop_cnt = 0; loop_cnt < 3; loop_cnt++)
				{
					TUIRectangle q = PlotRect;
					PlotRect = AddToList(graph, chart.PlotArea, Local_Axis, lon, lat, ref ClientRect, DisallowDouble, IMblFont, Local_Title, ref IndexzeroBased,
						Local_State, Local_ChartOptions, TestDeleteAll(Local_Datalabels), chart.DefaultTitleFont, chart.DefaultFont, BoundsRect);

					// A collapsed plot rectangle ends rendering.
					if (PlotRect.Height <= 0 || PlotRect.Width <= 0) return;
					if (PlotRect == q) break;
					// Note the order of the out arguments: the caller's lat comes from the
					// fourth-to-last out slot and lon from the last one.
					CheckedHandler(chart, graph, PlotRect, Local_SeriesValues, Local_ChartOptions, Local_Axis, out PreProcDestroy, out lat, out SqlAccessMode, ref IndexzeroBased, out lon);
					
				}

				// These stay null when the loop broke before CheckedHandler ever ran, and then
				// nothing is drawn.
				if (lon == null || lat == null || PreProcDestroy == null) return;

				// Any axis whose scaled range is NaN or infinite stops rendering, before anything
				// is drawn with those values.
				for (int axisIndex = 0; axisIndex < lat.Length; axisIndex++)
				{
					if (double.IsNaN(lat[axisIndex].ScaledMax) || double.IsInfinity(lat[axisIndex].ScaledMax)) return;
					if (double.IsNaN(lat[axisIndex].ScaledMin) || double.IsInfinity(lat[axisIndex].ScaledMin)) return;
				}

				for (int axisIndex = 0; axisIndex < lon.Length; axisIndex++)
				{
					if (double.IsNaN(lon[axisIndex].ScaledMax) || double.IsInfinity(lon[axisIndex].ScaledMax)) return;
					if (double.IsNaN(lon[axisIndex].ScaledMin) || double.IsInfinity(lon[axisIndex].ScaledMin)) return;
				}



				// A manual plot area layout can replace the rectangle, and then the axis scales
				// must be computed again for the new size.
				if (IndexerOnly(ref PlotRect, chart, BoundsRect, ClientRect, Local_ChartOptions))
				{
					CheckedHandler(chart, graph, PlotRect, Local_SeriesValues, Local_ChartOptions, Local_Axis, out PreProcDestroy, out lat, out SqlAccessMode, ref IndexzeroBased, out lon);
				}

				if (PlotRect.Width <= 1 || PlotRect.Height <= 1) return;


				TAxisCanvas StepDef = new TAxisCanvas(Canvas, PlotRect, Coords, BoundsRect, Zoom);
				TChartPlotArea ChartPlotArea = chart.PlotArea;
				bool NoCoordinates = false;
				// Pie charts in non-xlsx files skip the per-axis drawing below.
				if (Local_ChartOptions.Length > 0 && !chart.IsXlsxChart) NoCoordinates = SetCurrent(Local_ChartOptions[0].ChartType);            

				AssignSeat(StepDef, ChartPlotArea);


				// Axes are drawn in reverse order, pairing lon[i] with lat[i] at the same index.
				if (!NoCoordinates && !Is3D)
				{
					for (int i = lon.Length - 1; i >= 0; i--)
						GetTeamMembers(StepDef, lon[i], lat[i]);
				}

				ResolveCore(StepDef, ChartPlotArea);

				bool AutoGroup = false;

				// One rectangle array is made per entry of PreProcDestroy, sized by that entry's
				// count. The series pass receives these arrays, and they go on to the data label
				// pass.
				TUIRectangle[][] PostOptimize = new TUIRectangle[PreProcDestroy.Length][];
				for (int i = 0; i < PreProcDestroy.Length; i++)
				{
					PostOptimize[i] = new TUIRectangle[PreProcDestroy[i]];
				}

				Canvas.SaveState();
				try
				{
					// Series are drawn clipped to the plot rectangle. The nested save and restore
					// drops that clip before the axes and labels are drawn outside it.
					Canvas.SetClipReplace(CreateDelegate(PlotRect));
					BeginAsync(StepDef, graph, chart, Local_ChartOptions, 
						PlotRect, Local_SeriesValues, Local_BubbleSeries, PreProcDestroy, lat, lon, SqlAccessMode, _AffinityComputer, 
						ClientRect, ChartPlotArea, ref AutoGroup,
						PostOptimize);
				}
				finally
				{
					Canvas.RestoreState();
				}
				
				// The final flag is the opposite of AutoGroup, which the series pass may set.
				ConstructUsing(StepDef, ClientRect, PlotRect, graph, lon, lat, ChartPlotArea, true, !AutoGroup);

				new WriteDelete(this, StepDef, chart, Local_ChartOptions, lon, lat, 
					Local_SeriesValues, PlotRect, StdErrWriter).ListAllGitAcls();
				


				// This second label renderer draws on the real canvas, with the axis canvas and
				// the legend that the first one lacked.
				TDataLabelRenderer PositionUser = new TDataLabelRenderer(this, Workbook, Canvas, chart, ClientRect, BoundsRect, ClientRect, graph, 
					Zoom, Local_ChartOptions, Local_SeriesValues, IndexzeroBased, StepDef, LayoutXCells, RETURN, IsExpandedForm, BackoffRetry, DisallowDouble);

                PositionUser.AddEntry(Local_Title, _AffinityComputer, PostOptimize);


				// Axis titles are drawn only for axes whose Oauth2Version flag is set; each title
				// is laid out against its paired axis and then drawn.
				for (int i = 0; i < lon.Length; i++)
				{
					if (lon[i].Oauth2Version)
					{
						GetIdString(lon[i], lat[i], ClientRect, BoundsRect, PlotRect, Local_State, IMblFont, chart.DefaultAxisTitleFont);
						ShowUsing(chart, PositionUser, lon[i].Painting);
					}
				}
				
				for (int i = 0; i < lat.Length; i++)
				{
					if (lat[i].Oauth2Version)
					{
						GetIdString(lat[i], lon[i], ClientRect, BoundsRect, PlotRect, Local_State, IMblFont, chart.DefaultAxisTitleFont);
						ShowUsing(chart, PositionUser, lat[i].Painting);
					}
				}

				// The bucket size computed before the plot layout is handed back to the legend at
				// the end.
				DisallowDouble.SetBucketSize(BucketSize);
			}
			finally
			{
				Canvas.RestoreState();
			}
		}

		/// <summary>
		/// True only for pie charts; GetXmlContents and Unpack use it to pick the pie cases.
		/// </summary>
		private static bool SetCurrent(TChartType ChartType)
		{
			return ChartType == TChartType.Pie;
		}

		/// <summary>
		/// Draws an axis title with the chart's default axis title font, an empty rectangle and the
		/// false flag.
		/// </summary>
		private static void ShowUsing(ExcelChart chart, TDataLabelRenderer ExportToCsv, TDataLabel UseOnlyValues2)
		{
            ExportToCsv.DrawTitle(UseOnlyValues2, null, chart.DefaultAxisTitleFont, TUIRectangle.Empty, false);
		}


		/// <summary>
		/// Recomputes the axis data for a given plot rectangle. TestTwoMaxKeys produces the
		/// per-group counts, the first axis array, SqlAccessMode and the shared object array.
		/// WriteUndefined derives the second axis array from those outputs, so the two calls must
		/// stay in this order before OddPow.
		/// </summary>
		private void CheckedHandler(ExcelChart chart, InputModel GetPrivateKeyDataSize, TUIRectangle MatrixDoubleTransposed, ChartSeries[] seriesValues, TChartOptions[] Local_ChartOptions, TChartAxis[] axis, 
			out int[] PreProcDestroy, out TAxisInfo[] lon, out int[] SqlAccessMode, ref object[][] IndexzeroBased, out TAxisInfo[] lat)
		{
			TestTwoMaxKeys(MatrixDoubleTransposed,
				GetPrivateKeyDataSize, chart, seriesValues, Local_ChartOptions, axis, 
				out PreProcDestroy, out lon, out SqlAccessMode, ref IndexzeroBased);
			WriteUndefined(MatrixDoubleTransposed, GetPrivateKeyDataSize, chart, seriesValues, Local_ChartOptions, axis, 
				PreProcDestroy, lon, out lat);
			OddPow(lat, PreProcDestroy, GetPrivateKeyDataSize, MatrixDoubleTransposed);
		}

		/// <summary>
		/// Applies a manual plot area layout. It returns true and replaces Connection only when the
		/// layout gives a usable rectangle that differs from the current one.
		/// </summary>
		private static bool IndexerOnly(ref TUIRectangle Connection, ExcelChart chart, TUIRectangle boundsRect, TUIRectangle clientRect, TChartOptions[] chartOptions)
		{
			// Automatic width or height, a non-positive right or bottom edge, or an inner target
			// that is not automatic all leave the computed rectangle as it is.
			if (chart.PlotArea == null ||
				chart.PlotArea.CalculatedPosition.WidthMode == TChartLayoutMode.Auto ||
				chart.PlotArea.CalculatedPosition.HeightMode == TChartLayoutMode.Auto ||
				!(chart.PlotArea.CalculatedPosition.X2 > 0) ||
				!(chart.PlotArea.CalculatedPosition.Y2 > 0) ||
				chart.PlotArea.Position.LayoutTarget == TChartLayoutTarget.Inner && !chart.PlotArea.Position.IsAutomatic) return false;

			// The stored layout is resolved against the bounds rectangle, then clipped against the
			// current plot rectangle and against the client rectangle.
			TUIRectangle PlotArea = chart.PlotArea.CalculatedPosition.CalcRect(new TPointF(0, 0), boundsRect);
			PlotArea = ClipToBounds(Connection, PlotArea);
			PlotArea = ClipToBounds(PlotArea, clientRect);
			PlotArea = TryRead(chartOptions, PlotArea.X, PlotArea.Y, PlotArea.Right, PlotArea.Bottom);
			if (PlotArea.Height <= 1 || PlotArea.Width <= 1) return false;
			// Returning false when nothing changed spares the caller from recomputing the axes.
			if (Connection == PlotArea) return false;
			Connection = PlotArea;
			return true;
		}

		/// <summary>
		/// Recomputes the bounds rectangle from the current Coords. The spacing's second argument
		/// here is the non-xlsx flag, not the plot area's layout flag.
		/// </summary>
		public TUIRectangle Refresh()
		{
            return DatePartial(Coords, !IsExpandedForm, new TChartSpacing(Zoom, !IsExpandedForm));
		}

		/// <summary>
		/// For non-xlsx charts the bounds shrink by state.Top on both axes through Inflate with
		/// negative amounts; xlsx charts use rect as it is.
		/// </summary>
		private static TUIRectangle DatePartial(TUIRectangle rect, bool Width, TChartSpacing state)
		{
			TUIRectangle BoundsRect;
			if (Width)
			{
				BoundsRect = rect;
				BoundsRect.Inflate(-state.Top, -state.Top);
				return BoundsRect;
			}

			return rect;
		}

		/// <summary>
		/// Picks the title to draw. A missing or blank title becomes a clone linked to the chart
		/// title, showing the series title and the default title font. A title with text but no
		/// font gets a clone with a black Arial font at size 360 and scale 1. Cloning leaves the
		/// chart's own label object unchanged.
		/// </summary>
		private static TDataLabel Encrypt(TDataLabel mainTitle, ChartSeries series, TFlxChartFont DefaultTitleFont)
		{
            if (mainTitle == null || mainTitle.LabelValues == null || mainTitle.LabelValues.Length == 0 || Geographic(mainTitle))
            {
                TDataLabel s = mainTitle == null ? new TDataLabel() : (TDataLabel)mainTitle.Clone();
                s.LinkedTo = TLinkOption.ChartTitle;
				// When series is null, the clone keeps its label values, which may be null or
				// empty.
				if (series != null) s.LabelValues = new object[]{series.TitleValue};
				if (s.TextOptions is object && s.TextOptions.Font == null) s.TextOptions.Font = DefaultTitleFont;
				return s;
			}


			if (mainTitle.TextOptions is object && mainTitle.TextOptions.Font == null)
			{
				TDataLabel result = (TDataLabel)mainTitle.Clone();
				result.TextOptions.Font = new TFlxChartFont();
				result.TextOptions.Font.Scale = 1;
				result.TextOptions.Font.Font = new TFlxFont("Arial", 360, Colors.Black);
				return result;
			}

			return mainTitle;
		}

		/// <summary>
		/// True only when there is exactly one label value and it is an empty string; a null value
		/// returns false.
		/// </summary>
		private static bool Geographic(TDataLabel mainTitle)
		{
			if (mainTitle.LabelValues.Length != 1) return false;
			string s = mainTitle.LabelValues[0] as string;
			// A null value fails the type check and returns false, so IsNullOrEmpty can be true
			// here only for an empty string.
			if (s == null && !(mainTitle.LabelValues[0] is string)) return false;
			return string.IsNullOrEmpty(s);
		}

		/// <summary>
		/// Returns the first non-null label whose DataPointIndex is -1, or null if there is none.
		/// </summary>
		private static TDataLabel TestDeleteAll(TDataLabel[] LocalDatalabels)
		{
			if (LocalDatalabels == null) return null;
			for (int i = 0; i < LocalDatalabels.Length; i++)
				if (LocalDatalabels[i] is object && LocalDatalabels[i].DataPointIndex == -1) return LocalDatalabels[i];
			return null;
		}

		/// <summary>
		/// An empty options array returns false, and any non-pie option returns false at once.
		/// </summary>
		private static bool Unpack(TChartOptions[] Local_ChartOptions)                              
		{
			bool IsHandled = false;
			for (int i = 0; i < Local_ChartOptions.Length; i++)
			{
				if (!SetCurrent(Local_ChartOptions[i].ChartType)) return false;
				IsHandled = true;
			}

			return IsHandled;
		}

		/// <summary>
		/// Lays out the chart title. It is skipped when the title, its label options or its text
		/// options are missing, or when it is deleted.
		/// </summary>
		private void ToBigInteger(TDataLabel mainTitle, TUIRectangle ClientRect, TUIRectangle BoundsRect, TDataLabelRenderer MvarCache, TChartSpacing Local_State, TFlxChartFont font)
		{
			if (mainTitle == null) return;
			if (mainTitle.LabelOptions == null || mainTitle.LabelOptions.Deleted) return;
			if (mainTitle.TextOptions == null) return;

			// SplitFullName takes ClientRect by ref, so the positions below are relative to the
			// rectangle as this call leaves it.
			TUIRectangle rPlot = TChartSpacing.SplitFullName(ref ClientRect, TChartSpacing.JB0_STACK);
			TUIRectangle r = CompareField(rPlot, mainTitle, MvarCache, "Chart Title", font, BoundsRect);
			// The default position is centred horizontally: for example, a client width of 400 and
			// a text width of 100 give x = 150, at the spacing's top offset.
			TPointF location = new TPointF( (ClientRect.Width - r.Width) / 2, Local_State.EditModel);

			// A non-centre position goes through ToGdkPoint on a 0 to 4000 scale, with bounds used
			// both as the text area and as the client area.
			if (mainTitle.LabelOptions.Position != TDataLabelPosition.Center)
			{
				location = ToGdkPoint(location, mainTitle, ClientRect, BoundsRect, BoundsRect, 4000, false, 1, 1);
			}
			
			// The title is clamped inside the client rectangle before its position is saved.
			SimpleEdit2(ClientRect, ref location, r);
			// The position is stored as fractions of the client size: x = 150 in a width of 400 is
			// stored as 0.375, and the width is stored as a factor in the same way.
			mainTitle.PositionZeroBased = new TChartRelativeRectangle(TChartLayoutMode.Edge, TChartLayoutMode.Edge, TChartLayoutMode.Factor, TChartLayoutMode.Factor, 
				location.X/ClientRect.Width, location.Y/ClientRect.Height, r.Width/ClientRect.Width, r.Height/ClientRect.Height);

			mainTitle.EnclosingRect = Test1x2x0(ClientRect, mainTitle.EnclosingRect, 
				location, r.Width, r.Height, mainTitle.EnclosingRectRotation);
		}

		/// <summary>
		/// Clamps in a fixed order: left, then right, then top, then bottom. For text wider than
		/// the client, the right clamp wins and X becomes negative; for example, a width of 400 and
		/// a text width of 500 give X = -100.
		/// </summary>
		private static void SimpleEdit2(TUIRectangle clientRect, ref TPointF location, TUIRectangle textRect)
		{
			if (location.X < 0) 
				location.X = 0;

			// For example, a width of 400, a text width of 100 and x = 350 give x = 300.
			if (location.X +  textRect.Width > clientRect.Width) 
				location.X = clientRect.Width - textRect.Width;

			if (location.Y < 0) 
				location.Y = 0;

			if (location.Y +  textRect.Height > clientRect.Height) 
				location.Y = clientRect.Height - textRect.Height;
		}

		/// <summary>
		/// Returns a point relative to r's top-left corner. Sources are tried in order: an explicit
		/// relative position, then a point on a 0 to 4000 scale, then an offset scaled by the
		/// client size.
		/// </summary>
		private static TPointF ToGdkPoint(TPointF p, TDataLabel d, TUIRectangle r, TUIRectangle textSize, TUIRectangle clientRect, double scale, bool isHorizontal, double xFactor, double yFactor)
		{
			TPointF pTopLeft = new TPointF(r.Left + p.X, r.Top + p.Y);

			// A relative layout takes precedence; the resolved rectangle is converted back to an
			// offset from r.
			if (d.PositionZeroBased.HasValue)
			{
				TUIRectangle res = d.PositionZeroBased.Value.CalcRect(pTopLeft, r);
				return new TPointF(res.X - r.Left, res.Y - r.Top);
			}

			TXlsChartLabelPosition Pos = d.PositionXls;
			// A text width of 800 with Point.X = 1000 gives x = 200; the r.Left - r.Left terms are
			// 0, so this result does not depend on p.
			if (Pos.PointIs0to4000) return new TPointF(r.Left - r.Left + textSize.Width * Pos.Point.X / 4000, r.Top - r.Top + textSize.Height * Pos.Point.Y / 4000);

			// Horizontal layouts swap the point's coordinates before they are scaled.
			double s = isHorizontal ? Pos.Point.Y : Pos.Point.X;
			double t = isHorizontal ? Pos.Point.X : Pos.Point.Y;
			// For example, p.X = 150, a client width of 800, s = 500, a scale of 4000 and an
			// xFactor of 1 give x = 150 + 100 = 250.
			double x = pTopLeft.X - r.Left + xFactor * clientRect.Width * s / scale;
			double y = pTopLeft.Y - r.Top + yFactor * clientRect.Height * t / scale;
			return new TPointF(x, y);
		}
	}
}
