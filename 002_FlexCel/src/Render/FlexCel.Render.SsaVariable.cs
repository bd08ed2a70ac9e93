/*
 * Works out the value and category axis ranges for a chart, then draws its series and axis tick
 * marks. UseSetting reads the series twice. The first pass counts series per option group and
 * finds the point count of each axis. The second pass stacks values into running top and bottom
 * buffers to get each value axis minimum and maximum. TestPull then rewrites 100%-stacked values
 * as percentages in place, after copying the originals into originalValues. InitEntities builds
 * the two category axes and takes their orientation from the value axes. AddSuffix draws the
 * series group by group through DeleteObject, runs two passes over each axis pair, and then fills
 * the areas against one shared maximum.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal partial class SsaVariable : ImageState
	{
		/// <summary>
		/// Builds the rectangle a tick mark covers across the axis line at position, shifting it to
		/// the inside, the outside, or both, depending on the tick type. For example, Inside with
		/// tickLength 4 at position 100 on a horizontal axis gives top 96 and bottom 100. On the
		/// other side it gives top 100 and bottom 104. Other tick types leave both offsets at 0, so
		/// the rectangle has no thickness.
		/// </summary>
		private static TUIRectangle DecodeRot13(TTickType tickType, TUIRectangle bounds, bool horizontal, double position, double tickLength, bool normalSide)
		{
			double toAdd = 0;
			double toSub = 0;
			switch (tickType)
			{
				case TTickType.Inside:
					toAdd = -tickLength;
					break;
				case TTickType.Outside:
					toSub = tickLength;
					break;
				case TTickType.Cross:
					toAdd = -tickLength;
					toSub = tickLength;
					break;
				default:
					break;
			}

			// For the opposite side the two offsets swap and change sign, which mirrors the tick
			// across the axis line.
			if (!normalSide)
			{
				double tmp = toSub;
				toSub = -toAdd;
				toAdd = -tmp;
			}

			if (horizontal)
			{
				return TUIRectangle.FromLTRB(bounds.Left, position + toAdd, bounds.Right, position + toSub);
			}
			else
			{
				// Vertical axes subtract the offsets, so an Inside tick of 4 at x = 100 gives left
				// 104 and right 100.
				return TUIRectangle.FromLTRB(position - toAdd, bounds.Top, position - toSub, bounds.Bottom);
			}
		}

		/// <summary>
		/// Draws the major and minor tick marks of one axis with a pen taken from the axis,
		/// skipping the ticks that StartSearch rules out.
		/// </summary>
		private void AnyIsHiddenBy(TransformToSsa canvas, TUIRectangle plotRect, CompilerAssign axisInfo, CompilerAssign otherAxisInfo, double position, double tickSize, bool normalSide, double otherPosition, bool reversed)
		{
			// Without CapturedName there is no tick type to read, so nothing is drawn.
			if (axisInfo.CapturedName == null) return;

			// The same list goes to both the major and the minor call, so the minor pass sees
			// whatever positions the major pass added.
			List<double> percentageStartPositions = new List<double>();
			if (axisInfo.CapturedName.MajorTickType != TTickType.None || axisInfo.CapturedName.MinorTickType != TTickType.None)
			{
				// Major ticks are a third of tickSize and minor ticks a fifth. For example, a
				// tickSize of 15 gives lengths of 5 and 3.
				TUIRectangle majorLimits = DecodeRot13(axisInfo.CapturedName.MajorTickType, plotRect,
					axisInfo.Deserialize, position, tickSize / 3, normalSide);
				TUIRectangle minorLimits = DecodeRot13(axisInfo.CapturedName.MinorTickType, plotRect,
					axisInfo.Deserialize, position, tickSize / 5, normalSide);

				// The pen is disposed when the block ends, and it may be null, which is why the
				// arrow reset below is guarded.
				using (TUIPen axisPen = CheckNaming(axisInfo.LastWord))
				{
					if (axisPen != null)
					{
						// Arrow heads are cleared so the tick segments are drawn without the axis
						// line's arrows.
						axisPen.HeadArrow = TLineArrow.None;
						axisPen.TailArrow = TLineArrow.None;
					}

					// The major call uses EventB and QuotedString, and the minor call uses
					// TypeLayout and Insert, with the next-to-last flag set only for minor ticks.
					if (axisInfo.CapturedName.MajorTickType != TTickType.None && !StartSearch(axisInfo, true))
						ConvertEnum(canvas,
							axisPen, plotRect,
							majorLimits, axisInfo, otherAxisInfo, axisInfo.EventB, otherPosition,
							percentageStartPositions, reversed, axisInfo.QuotedString, true, false, JoinClause.ChannelTypeTcp);
					if (axisInfo.CapturedName.MinorTickType != TTickType.None && !StartSearch(axisInfo, false))
						ConvertEnum(canvas,
							axisPen, plotRect,
							minorLimits, axisInfo, otherAxisInfo, axisInfo.TypeLayout, otherPosition,
							percentageStartPositions, reversed, axisInfo.Insert, true, true, JoinClause.ChannelTypeTcp);
				}
			}
		}
		/// <summary>
		/// Returns true only when PluginsPath is set on the axis and the matching (major or minor)
		/// gridlines exist. The caller then skips those ticks.
		/// </summary>
		private static bool StartSearch(CompilerAssign axisInfo, bool major)
		{

			if (!axisInfo.PluginsPath) return false;
			if (major) return axisInfo.LastWord != null && axisInfo.LastWord.MajorGridLines != null;
			return axisInfo.LastWord != null && axisInfo.LastWord.MinorGridLines != null;
		}


		/// <summary>
		/// Draws every series of the chart, then finishes each axis pair and fills the collected
		/// areas. DeleteObject fills axesLimits and areas, which the later loops read.
		/// </summary>
		private void AddSuffix(TransformToSsa canvas, ArraySeq data, ExcelChart chart, TChartOptions[] chartOptions, TUIRectangle plotRect, ChartSeries[] series, ChartBubbleSeries[] bubbleSeries, int[] pointCounts, CompilerAssign[] valueAxes, CompilerAssign[] categoryAxes, int[] seriesCounts, VectorParent seriesData, TUIRectangle clipRect, TChartPlotArea plotArea, ref bool wallsDrawn, TUIRectangle[][] barRects)
		{
			MainPage[] axesLimits = new MainPage[valueAxes.Length];
			NLogApiMerger areas = new NLogApiMerger();
			for (int i = 0; i < axesLimits.Length; i++) axesLimits[i] = new MainPage();
			DeleteObject(canvas, data, chart, chartOptions, plotRect, series, bubbleSeries, pointCounts, valueAxes, categoryAxes, seriesCounts, seriesData, axesLimits, areas, clipRect, plotArea, ref wallsDrawn, barRects);

			// GetInsideThing runs for every axis pair before any BindOrderBy call, because the two
			// loops are kept separate.
			for (int i = 0; i < valueAxes.Length; i++)
				GetInsideThing(canvas, axesLimits[i], categoryAxes[i], valueAxes[i]);
			for (int i = 0; i < valueAxes.Length; i++)
				BindOrderBy(canvas, axesLimits[i], categoryAxes[i], valueAxes[i]);

			// maxValue starts at 0, so it stays 0 when every PageUp result is negative or no area
			// has a non-empty Provider.
			double maxValue = 0;
			for (int i = 0; i < areas.Heading; i++)
			{
				TChartOptions options = chartOptions[areas[i].DarkBlue.ChartOptionsIndex];
				if ((areas[i].Provider != null) && (areas[i].Provider.Length > 0))
				{
					double v = PageUp(areas[i].Dialect, areas[i].BehaviorTypes, options);
					if (v > maxValue) maxValue = v;
				}
			}

			for (int i = 0; i < areas.Heading; i++)
			{
				// The index -1 into Options is passed as is to TestAllTypes, together with the
				// area's series options.
				bool isAnyArclen = TestAllTypes(areas[i].HorizJoins.SeriesOptions, areas[i].DarkBlue.Options[-1], null);
				// Every area gets the same maxValue, so all areas are scaled against the largest
				// one.
				SimplifyMacros(canvas, plotRect, clipRect, chartOptions, areas[i].DarkBlue, areas[i].HorizJoins,
					areas[i].Provider, areas[i].DataStore,
					areas[i].EventName, areas[i].BehaviorTypes, isAnyArclen, areas[i].Dialect, maxValue);
			}
		}


		/// <summary>
		/// Walks each chart option group in turn and draws the series of that group by dispatching
		/// on its chart type. Stacking buffers are shared only inside one group.
		/// </summary>
		private void DeleteObject(TransformToSsa canvas, ArraySeq data, ExcelChart chart, TChartOptions[] chartOptions,
			TUIRectangle plotRect, ChartSeries[] series, ChartBubbleSeries[] bubbleSeries,
			int[] pointCounts, CompilerAssign[] valueAxes, CompilerAssign[] categoryAxes, int[] seriesCounts,
			VectorParent seriesData, MainPage[] axesLimits, NLogApiMerger areas, TUIRectangle clipRect,
			TChartPlotArea plotArea, ref bool wallsDrawn, TUIRectangle[][] barRects)
		{
			// Counts, per option group, the series already drawn; each draw call receives that
			// count as the series' position in its group.
			int[] drawn = new int[seriesCounts.Length];
			object[] altTextHandles = null;

			for (int i = 0; i < seriesCounts.Length; i++)
			{
				// These buffers are reset for each group, so stacks never carry over from one
				// group to the next.
				double[] baseOnTop = null;
				double[] baseOnBottom = null;
				TPointF[] previous = null;
				double baseValue = 0;

				for (int s = 0; s < series.Length; s++)
				{
					int currentSeriesOptionsIndex = series[s].ChartOptionsIndex;
					int axisNumber = chartOptions[currentSeriesOptionsIndex].AxisNumber;
					if (currentSeriesOptionsIndex == i)
					{
						// Series use their own axis for categories only when that category axis
						// has GetEventsInit set. Otherwise they fall back to axis 0.
						int axisStackedOptionIndex = categoryAxes[axisNumber].GetEventsInit ? axisNumber : 0;

						switch (chartOptions[currentSeriesOptionsIndex].ChartType)
						{
							case TChartType.Area:
								// A continue here moves on to the next series, so the drawn++
								// below is skipped and the series does not take up a slot.
								if (valueAxes[axisNumber].EventB <= 0) continue;

								if (chartOptions[currentSeriesOptionsIndex].IsStacked() && baseOnTop == null)
									baseOnTop = new double[pointCounts[axisStackedOptionIndex]];

								// previous is passed by ref and kept across all area series of a
								// group, so each area can build on the outline of the one before
								// it.
								WhenStopped(chart, series[s], canvas, plotRect, chartOptions[currentSeriesOptionsIndex],
									((TAreaLineChartOptions)chartOptions[currentSeriesOptionsIndex]).DropBars, categoryAxes[axisStackedOptionIndex], valueAxes[axisNumber], true,
									pointCounts[axisStackedOptionIndex], baseOnTop, ref previous,
									seriesData.Success(s, currentSeriesOptionsIndex), null, s == 0, s == series.Length - 1, areas, ref altTextHandles);
								break;
							case TChartType.Bar:
								if (valueAxes[axisNumber].EventB <= 0) continue;

								if (chartOptions[currentSeriesOptionsIndex].IsStacked())
								{
									if (baseOnTop == null) baseOnTop = new double[pointCounts[axisStackedOptionIndex]];
									if (baseOnBottom == null) baseOnBottom = new double[pointCounts[axisStackedOptionIndex]];
								}

								GetTagsFull(chart, series[s], drawn[currentSeriesOptionsIndex], seriesCounts[currentSeriesOptionsIndex], canvas,
									canvas.DefaultShown, plotRect,
									(TBarChartOptions)chartOptions[currentSeriesOptionsIndex], categoryAxes[axisStackedOptionIndex], valueAxes[axisNumber],
									pointCounts[axisStackedOptionIndex], baseOnTop, baseOnBottom,
									seriesData.Success(s, currentSeriesOptionsIndex), barRects[axisStackedOptionIndex], axisStackedOptionIndex);
								break;
							case TChartType.Line:
								if (valueAxes[axisNumber].EventB <= 0) continue;

								if (chartOptions[currentSeriesOptionsIndex].IsStacked() && baseOnTop == null)
									baseOnTop = new double[pointCounts[axisStackedOptionIndex]];

								// Line series get a fresh point buffer each time, unlike areas,
								// which share previous.
								TPointF[] seriesFormat = null;

								// Walls are drawn once, before the first line, radar, scatter or
								// bubble series that reaches this point. The out parameter then
								// stays true for the rest of the call.
								if (!wallsDrawn)
									MD5BigDataTest(canvas, data, plotRect, valueAxes, categoryAxes, clipRect, plotArea, out wallsDrawn);

								WhenStopped(chart, series[s], canvas, plotRect, chartOptions[currentSeriesOptionsIndex],
									((TAreaLineChartOptions)chartOptions[currentSeriesOptionsIndex]).DropBars, categoryAxes[axisStackedOptionIndex], valueAxes[axisNumber], false,
									pointCounts[axisStackedOptionIndex], baseOnTop, ref seriesFormat,
									seriesData.Success(s, currentSeriesOptionsIndex), axesLimits[axisNumber], s == 0, s == series.Length - 1, areas, ref altTextHandles);
								break;
							case TChartType.Pie:
								// Pie drawing is bracketed by Test2x3 and GetTableInfo. After it,
								// the clip is set back to the plot rectangle limited by
								// StringField.
								canvas.Test2x3();
								GetSetPublic(series[s], drawn[currentSeriesOptionsIndex], seriesCounts[currentSeriesOptionsIndex], chart, canvas, data, plotRect,
									(TPieChartOptions)chartOptions[currentSeriesOptionsIndex], ref baseValue, seriesData.Success(s, currentSeriesOptionsIndex));
								canvas.GetTableInfo();
								canvas.AdditionRole.SetClipReplace(TryStart(plotRect));
								break;
							case TChartType.Radar:
								// Radar, scatter and bubble series need both axes to have a
								// positive EventB.
								if (valueAxes[axisNumber].EventB <= 0 || categoryAxes[axisStackedOptionIndex].EventB <= 0) continue;
								if (!wallsDrawn)
									MD5BigDataTest(canvas, data, plotRect, valueAxes, categoryAxes, clipRect, plotArea, out wallsDrawn);

								TRadarChartOptions radarOptions = (TRadarChartOptions)chartOptions[currentSeriesOptionsIndex];
								FindEntity(chart, series[s], canvas, plotRect,
									radarOptions, radarOptions.RadarStyle,
									categoryAxes[axisStackedOptionIndex], valueAxes[axisNumber], radarOptions.RadarStyle == TChartRadarStyle.Filled, pointCounts[axisStackedOptionIndex],
									ref previous, seriesData.Success(s, currentSeriesOptionsIndex), areas);
								break;
							case TChartType.Scatter:
							case TChartType.Bubble:
								if (valueAxes[axisNumber].EventB <= 0 || categoryAxes[axisStackedOptionIndex].EventB <= 0) continue;

								if (!wallsDrawn)
									MD5BigDataTest(canvas, data, plotRect, valueAxes, categoryAxes, clipRect, plotArea, out wallsDrawn);

								ConvertCast(chart, series[s], bubbleSeries[s], canvas, plotRect,
									(TScatterChartOptions)chartOptions[currentSeriesOptionsIndex], categoryAxes[axisStackedOptionIndex], valueAxes[axisNumber],
									seriesData.Success(s, currentSeriesOptionsIndex), areas);
								break;
							default:
								break;
						}
						// Pie series have no axis check, so they reach this point and are counted
						// every time.
						drawn[currentSeriesOptionsIndex]++;
					}
				}
			}
		}

		/// <summary>
		/// Limits a rectangle to StringField by intersecting the two.
		/// </summary>
		private TUIRectangle TryStart(TUIRectangle rect)
		{
			return StringField.Intersect(rect);
		}

		/// <summary>
		/// Draws the plot walls with the clip set to clipRect limited by StringField. The old
		/// StateClient clip is put back afterwards.
		/// </summary>
		private void MD5BigDataTest(TransformToSsa canvas, ArraySeq data, TUIRectangle plotRect, CompilerAssign[] valueAxes, CompilerAssign[] categoryAxes, TUIRectangle clipRect, TChartPlotArea plotArea, out bool wallsDrawn)
		{
			// The flag is set before drawing starts, so it is already true even if ReadInt16
			// throws.
			wallsDrawn = true;
			TUIRectangle oldClip = StateClient.ClipBounds;
			StateClient.SetClipReplace(TryStart(clipRect));
			try
			{
				ReadInt16(canvas, clipRect,
					plotRect, data, categoryAxes, valueAxes,
					plotArea,
					false, true);
			}
			finally
			{
				// Restoring inside finally keeps a failed wall draw from leaving the narrowed clip
				// on StateClient.
				StateClient.SetClipReplace(oldClip);
			}
		}


		/// <summary>
		/// True only for bar charts, which keep separate positive and negative stacks.
		/// </summary>
		private static bool GetNextSegment(TChartType chartType)
		{
			return chartType == TChartType.Bar;
		}

		/// <summary>
		/// Rewrites each 100%-stacked, non-pie series value as a percentage of its point's stack
		/// span. It also widens the value axis maximum and minimum to fit the result. baseTop holds
		/// the per-point sums of positive values and baseBottom the sums of negative ones, both
		/// filled by UseSetting.
		/// </summary>
		private static void TestPull(ChartSeries[] series, TChartOptions[] chartOptions, int[] pointCounts, CompilerAssign[] valueAxes, bool[] initMax, bool[] initMin, double[][] baseBottom, double[][] baseTop, bool dates1904, ref object[][] originalValues)
		{

			// Running sums of percentages, used only for non-bar charts. Bars take their limits
			// straight from the totals.
			double[][] baseOnTop = new double[chartOptions.Length][];
			for (int i = 1; i <= series.Length; i++)
			{
				int currentSeriesOptionsIndex = series[i - 1].ChartOptionsIndex;
				TChartOptions options = chartOptions[currentSeriesOptionsIndex];
				if (!AssertName(options.ChartType))
				{
					IStackedOptions sOptions = options as IStackedOptions;
					int axisIndex = options.AxisNumber;
					if ((sOptions != null) && (sOptions.StackedMode == TStackedMode.Stacked100))
					{
						if (!GetNextSegment(options.ChartType) && (baseOnTop[currentSeriesOptionsIndex] == null))
							baseOnTop[currentSeriesOptionsIndex] = new double[pointCounts[axisIndex]];

						for (int j = 0; j < pointCounts[axisIndex]; j++)
						{
							// Stops at the end of a shorter series, or at once when a series has
							// no values.
							if (series[i - 1].DataValues == null || j >= series[i - 1].DataValues.Length) break;
							double currentBase = baseBottom[currentSeriesOptionsIndex] == null ? 0 : baseBottom[currentSeriesOptionsIndex][j];
							double total = baseTop[currentSeriesOptionsIndex] == null ? 0 : baseTop[currentSeriesOptionsIndex][j];
							// val is the full span of the point's stack. For example, positive
							// values summing to 30 and negative values summing to -10 give a val
							// of 40.
							double val = total - currentBase;

							double q;
							// Values that OAuthPrompt cannot read as numbers count as 0.
							if (!StatusCode.OAuthPrompt(series[i - 1].DataValues[j], out q, dates1904)) q = 0;

							// A zero span would mean dividing by zero, so that point is left
							// unchanged.
							if (val > 0)
							{
								double newValue = 100 * q / val;

								// Copies all values once, just before the first overwrite, so
								// later points reuse the same copy.
								if (originalValues == null) originalValues = DelayAction(series);

								series[i - 1].DataValues[j] = newValue;

								double topValue;
								double base1;
								// With the 30/-10 example, a bar value of 15 becomes 37.5, the top
								// becomes 75 and the base becomes -25.
								if (GetNextSegment(options.ChartType))
								{
									topValue = 100 * total / val;
									base1 = 100 * currentBase / val;
								}
								else
								{
									baseOnTop[currentSeriesOptionsIndex][j] += newValue;
									topValue = baseOnTop[currentSeriesOptionsIndex][j];
									base1 = topValue;
								}

								// ExceptionRef is treated as the axis maximum and OwnerTree as the
								// minimum. The init flags make the first value set both, whatever
								// was stored before.
								if (initMax[axisIndex] || (topValue > valueAxes[axisIndex].ExceptionRef))
								{
									valueAxes[axisIndex].ExceptionRef = topValue;
									initMax[axisIndex] = false;
								}
								if (initMin[axisIndex] || (base1 < valueAxes[axisIndex].OwnerTree))
								{
									valueAxes[axisIndex].OwnerTree = base1;
									initMin[axisIndex] = false;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// True only for pie charts, which are left out of all axis calculations.
		/// </summary>
		private static bool AssertName(TChartType chartType)
		{
			return chartType == TChartType.Pie;
		}
		/// <summary>
		/// Makes a shallow copy of every series' values. A null series or a null value array leaves
		/// its entry null.
		/// </summary>
		private static object[][] DelayAction(ChartSeries[] series)
		{
			object[][] c = new object[series.Length][];
			for (int i = 0; i < series.Length; i++)
			{
				if (series[i] != null && series[i].DataValues != null)
				{
					c[i] = new object[series[i].DataValues.Length];
					for (int j = 0; j < series[i].DataValues.Length; j++)
						c[i][j] = series[i].DataValues[j];
				}
			}
			return c;
		}

		/// <summary>
		/// Builds the two value axes and works out how many points each axis has, how many series
		/// each option group has, and the minimum and maximum of each value axis.
		/// </summary>
		private void UseSetting(TUIRectangle plotRect, ArraySeq data, ExcelChart chart, ChartSeries[] series, TChartOptions[] chartOptions, TChartAxis[] axes, out int[] pointCounts, out CompilerAssign[] valueAxes, out int[] seriesCounts, ref object[][] originalValues)
		{
			// Exactly two axes exist, so pointCounts, valueAxes and the init flags all have length
			// 2.
			pointCounts = new int[2];
			seriesCounts = new int[chartOptions.Length];
			valueAxes = new CompilerAssign[2];
			bool[] initMax = new bool[valueAxes.Length];
			bool[] initMin = new bool[valueAxes.Length];

			for (int i = 0; i < valueAxes.Length; i++)
			{
				valueAxes[i] = new CompilerAssign(0, 0, 0, 0, false, false, false, false);
				// A value axis that is missing from axes, or marked deleted, gets TimePrompt.
				if (i >= axes.Length || axes[i].ValueAxis.Deleted)
					valueAxes[i].TimePrompt = true;
				initMax[i] = true;
				initMin[i] = true;
			}

			double[][] baseOnTop;
			double[][] baseOnBottom;
			double[][] p2eBaseTop;
			double[][] p2eBaseBottom;
			baseOnTop = new double[chartOptions.Length][];
			baseOnBottom = new double[chartOptions.Length][];
			p2eBaseBottom = new double[chartOptions.Length][];
			p2eBaseTop = new double[chartOptions.Length][];

			// Pass 0 only counts, so point counts are final before pass 1 sizes the stack buffers
			// from them. The flag settings below run in both passes and give the same result each
			// time.
			for (int oscount = 0; oscount < 2; oscount++)
			{
				for (int i = 1; i <= series.Length; i++)
				{
					int currentSeriesOptionsIndex = series[i - 1].ChartOptionsIndex;
					if (oscount == 0)
						seriesCounts[currentSeriesOptionsIndex]++;

					TChartOptions options = chartOptions[currentSeriesOptionsIndex];
					if (AssertName(options.ChartType)) continue;

					int axisIndex = options.AxisNumber;

					if (options.ChartType == TChartType.Bubble)
						valueAxes[axisIndex].CompletedTask = ((TScatterChartOptions)options).BubblePercentRatio;

					valueAxes[axisIndex].GetEventsInit = true;
					if (options.ChartType == TChartType.Radar) valueAxes[axisIndex].PluginsPath = true;

					IStackedOptions sOptions = options as IStackedOptions;
					TStackedMode stackedMode = sOptions == null ? TStackedMode.Standard : sOptions.StackedMode;

					if (stackedMode == TStackedMode.Stacked100)
						valueAxes[axisIndex].MinRadix = true;
					else
						valueAxes[axisIndex].SessionKey = true;

					if (GetNextSegment(options.ChartType) && (options as TBarChartOptions).Horizontal)
						valueAxes[axisIndex].Deserialize = true;

					// Series without values still set the axis flags above but add nothing to the
					// counts or limits.
					if (series[i - 1].DataValues == null) continue;

					TCategoryAxis cat = (axisIndex < axes.Length) ? axes[axisIndex].CategoryAxis as TCategoryAxis : null;
					bool isDate = cat != null && ((cat.AxisOptions & TCategoryAxisOptions.DateAxis) != 0);

					if (oscount == 0)
					{
						// The point count grows only when the raw value count is larger, and never
						// drops below an earlier series' count.
						if (series[i - 1].DataValues.Length > pointCounts[axisIndex])
							pointCounts[axisIndex] = Math.Max(pointCounts[axisIndex], ToLongString(series[i - 1], isDate));
					}
					else
					{
						// On a date axis, only points that also have a category are used. For
						// example, 10 values with 8 categories gives 8.
						int d = ToLongString(series[i - 1], isDate);
						for (int j = 0; j < d; j++)
						{
							object value = series[i - 1].DataValues[j];
							// Empty cells count as zero only when the chart is set to plot them
							// that way. Otherwise they stay null.
							if (value == null && chart.PlotEmptyCells == TPlotEmptyCells.Zero)
								value = 0d;

							// Only double values go on, so nulls and any other type are left out
							// of the limits.
							if (value is double)
							{
								double val = System.Convert.ToDouble(value, CultureInfo.CurrentCulture);

								// On a log-scale axis, values of zero or less cannot be plotted,
								// so they are skipped.
								if (QueueTraffic(axes, axisIndex))
								{
									if (val <= 0)
										continue; //no point in plotting these values.
								}

								double[][] stackBuffer;
								// Only bars stack negative values downward; other types add them
								// to the top stack.
								if ((val < 0) && GetNextSegment(options.ChartType))
									stackBuffer = baseOnBottom;
								else
									stackBuffer = baseOnTop;

								if (GetNextSegment(options.ChartType))
								{
									// For bars, the stack buffers double as the totals that
									// TestPull reads. The p2e arrays point to the same arrays, not
									// to copies.
									if (baseOnTop[currentSeriesOptionsIndex] == null) baseOnTop[currentSeriesOptionsIndex] = new double[pointCounts[axisIndex]];
									if (baseOnBottom[currentSeriesOptionsIndex] == null) baseOnBottom[currentSeriesOptionsIndex] = new double[pointCounts[axisIndex]];
									p2eBaseTop[currentSeriesOptionsIndex] = baseOnTop[currentSeriesOptionsIndex];
									p2eBaseBottom[currentSeriesOptionsIndex] = baseOnBottom[currentSeriesOptionsIndex];
								}
								else if (stackedMode == TStackedMode.Stacked100)
								{
									if (p2eBaseTop[currentSeriesOptionsIndex] == null)
										p2eBaseTop[currentSeriesOptionsIndex] = new double[pointCounts[axisIndex]];
									if (p2eBaseBottom[currentSeriesOptionsIndex] == null)
										p2eBaseBottom[currentSeriesOptionsIndex] = new double[pointCounts[axisIndex]];
									// Non-bar 100% stacks keep separate sums: positive values go
									// to the top and zero or negative values go to the bottom.
									if (val > 0)
									{
										p2eBaseTop[currentSeriesOptionsIndex][j] += val;
									}
									else
									{
										p2eBaseBottom[currentSeriesOptionsIndex][j] += val;
									}
								}

								if (stackBuffer[currentSeriesOptionsIndex] == null) stackBuffer[currentSeriesOptionsIndex] = new double[pointCounts[axisIndex]];

								// The value is stacked on the buffer, but the buffer is written
								// back only in stacked modes. In Standard and Clustered the buffer
								// stays zero and the value is used as is.
								if (j < pointCounts[axisIndex])
								{
									val += stackBuffer[currentSeriesOptionsIndex][j];
									// For example, stacked bars A = [2, 3] and B = [4, -1] give
									// point 0 a top of 6 and point 1 a top of 3 and a bottom of
									// -1. The limits become 6 and -1.
									if (stackedMode != TStackedMode.Standard && stackedMode != TStackedMode.Clustered)
										stackBuffer[currentSeriesOptionsIndex][j] = val;
								}

								double topForVMinMax = val;
								double bottomForVMinMax = val;
								TChartErrorBars p2eValue4 = series[i - 1].VerticalErrorBars;
								// Instantiate may move the top and bottom of point j using the
								// series' vertical error bars before they feed the limits.
								Instantiate(j, ref topForVMinMax, ref bottomForVMinMax, p2eValue4);

								// 100% stacks get their limits from TestPull instead, once the
								// values are percentages.
								if (stackedMode != TStackedMode.Stacked100)
								{
									if (initMax[axisIndex] || (topForVMinMax > valueAxes[axisIndex].ExceptionRef))
									{
										valueAxes[axisIndex].ExceptionRef = topForVMinMax;
										initMax[axisIndex] = false;
									}
									if (initMin[axisIndex] || (bottomForVMinMax < valueAxes[axisIndex].OwnerTree))
									{
										valueAxes[axisIndex].OwnerTree = bottomForVMinMax;
										initMin[axisIndex] = false;
									}
								}
							}
						}
					}
				}
			}

			// Runs after both passes, because it needs the complete positive and negative sums of
			// every point.
			TestPull(series, chartOptions, pointCounts, valueAxes, initMax, initMin, p2eBaseBottom, p2eBaseTop, CharSetUnicode.OptionsDates1904, ref originalValues);

			for (int i = 0; i < valueAxes.Length; i++)
			{
				valueAxes[i].ContextMock2 = true;
				valueAxes[i].EmailTextBox = true;
				valueAxes[i].ExcludeNancy = true;
				valueAxes[i].FixedText = true;

				if (i < axes.Length)
				{
					TChartAxis axis = axes[i];
					CheckCondition(false, series, chartOptions, i, valueAxes[i], axis.ValueAxis);
				}

				if (valueAxes[i].DwSize == null)
				{
					// The axis font falls back to a clone of the chart default, with the size
					// scaled and rounded. For example, a Size20 of 200 with Scale 1.5 gives 300.
					valueAxes[i].DwSize = (TFlxChartFont)(chart.DefaultAxisFont.Clone());
					valueAxes[i].DwSize.Font.Size20 = (int)Math.Round(chart.DefaultAxisFont.Font.Size20 * chart.DefaultAxisFont.Scale);
				}

				// Adds the bubble padding to the range before the zero-range and inverted-range
				// fixes below.
				CreateListener(valueAxes[i]);

				bool fixMinMax = false;
				// A range of exactly 0 to 0 gets a maximum of 1 so that the axis has a span.
				if (valueAxes[i].EmailTextBox && valueAxes[i].OwnerTree == valueAxes[i].ExceptionRef && valueAxes[i].OwnerTree == 0)
				{
					valueAxes[i].ExceptionRef = valueAxes[i].OwnerTree + 1;
					fixMinMax = true;
				}
				// When the minimum is above the maximum, the maximum is set to twice the minimum.
				// For example, a minimum of 5 and a maximum of 3 give a maximum of 10.
				if (valueAxes[i].EmailTextBox && valueAxes[i].OwnerTree > valueAxes[i].ExceptionRef)
				{
					valueAxes[i].ExceptionRef = valueAxes[i].OwnerTree * 2;
					fixMinMax = true;
				}

				CreateApp(StateClient, plotRect, data, JsType, valueAxes[i], fixMinMax);
				MarshalParamTo(valueAxes, i);
			}
		}
		/// <summary>
		/// Pads the axis range for bubbles by CompletedTask percent of a fraction of the span. For
		/// example, a range of 0 to 66.6 with a ratio of 100 adds 10. That gives a maximum of 76.6
		/// when EmailTextBox is set, and a minimum of -10 when ContextMock2 is set.
		/// </summary>
		private static void CreateListener(CompilerAssign axisInfo)
		{
			if (axisInfo.CompletedTask != 0)
			{
				double kPercent = 6.66;
				double maxToAdd = ((axisInfo.ExceptionRef - axisInfo.OwnerTree) / kPercent) * axisInfo.CompletedTask / 100;

				if (axisInfo.EmailTextBox)
					axisInfo.ExceptionRef += maxToAdd;
				if (axisInfo.ContextMock2)
					axisInfo.OwnerTree -= maxToAdd;
			}
		}

		/// <summary>
		/// When CommandCaches is set, keeps the minimum positive and replaces a NaN maximum with
		/// double.MaxValue.
		/// </summary>
		private static void MarshalParamTo(CompilerAssign[] axes, int index)
		{
			if (axes[index].CommandCaches)
			{
				// NaN needs its own test because NaN <= 0 is false.
				if (axes[index].OwnerTree <= 0 || double.IsNaN(axes[index].OwnerTree))
					axes[index].OwnerTree = 1e-300;
			}
			if (axes[index].CommandCaches && double.IsNaN(axes[index].ExceptionRef))
				axes[index].ExceptionRef = double.MaxValue;
		}

		/// <summary>
		/// True only when the axis exists, is set to log scale, and has a log base of at least 2.
		/// </summary>
		private static bool QueueTraffic(TChartAxis[] axes, int axisIndex)
		{
			if (axisIndex >= axes.Length) return false;
			return (((JoinStrings(axes[axisIndex].ValueAxis) & TValueAxisOptions.LogScale) != 0) && (axes[axisIndex].ValueAxis.LogBase >= 2));
		}
		/// <summary>
		/// Gives the number of usable points of a series. On a date axis with categories, this is
		/// the smaller of the value and category counts.
		/// </summary>
		private static int ToLongString(ChartSeries series, bool isDateAxis)
		{
			if (series.CategoriesValues != null && isDateAxis)
				return Math.Min(series.DataValues.Length, series.CategoriesValues.Length);
			return series.DataValues.Length;
		}

		/// <summary>
		/// Builds the two category axes from the series, the chart options and the axis
		/// definitions. It needs valueAxes and pointCounts already filled, as UseSetting produces
		/// them, because it reads the value axis orientation and the point counts.
		/// </summary>
		private void InitEntities(TUIRectangle plotRect, ArraySeq data, ExcelChart chart, ChartSeries[] series, TChartOptions[] chartOptions, TChartAxis[] axes, int[] pointCounts, CompilerAssign[] valueAxes, out CompilerAssign[] categoryAxes)
		{
			categoryAxes = new CompilerAssign[2];
			for (int i = 0; i < categoryAxes.Length; i++)
			{
				// The seventh constructor argument is true here, while the value axes are built
				// with false.
				categoryAxes[i] = new CompilerAssign(0, 0, 0, 0, false, false, true, false);

				categoryAxes[i].ClientCorrId = true;
				// An axis uses the radar flag of the first option group on it, along with whether
				// any series on it has categories and the bubble ratio.
				categoryAxes[i].PluginsPath = RunWithTimeout(i, chartOptions);
				categoryAxes[i].Instance = NoFormatting(series, chartOptions, i);
				categoryAxes[i].CompletedTask = GetScale(series, chartOptions, i);
				if (i >= axes.Length || axes[i].CategoryAxis.Deleted)
					categoryAxes[i].TimePrompt = true;

				categoryAxes[i].ContextMock2 = true;
				categoryAxes[i].EmailTextBox = true;
				categoryAxes[i].FixedText = true;
				categoryAxes[i].ExcludeNancy = true;

				if (i < axes.Length)
				{
					// A category slot can hold either a value axis, as with scatter x axes, or a
					// true category axis, and each kind is set up by its own call.
					TValueAxis valAxis = axes[i].CategoryAxis as TValueAxis;
					if (valAxis != null)
					{
						CheckCondition(true, series, chartOptions, i, categoryAxes[i], valAxis);
						CloseEnum(categoryAxes, valAxis, i);
					}

					TCategoryAxis catAxis = axes[i].CategoryAxis as TCategoryAxis;
					if (catAxis != null)
					{
						SignRequest(series, chartOptions, i, categoryAxes[i], catAxis, CharSetUnicode.OptionsDates1904);
						CloseEnum(categoryAxes, catAxis, i);
						categoryAxes[i].RequestFormKey = catAxis.NumberFormatLinkedToSource;
					}

					// SpacesPath marks a category axis whose value axis in the same slot was never
					// used by a series, which is when GetEventsInit stays false.
					if (!categoryAxes[i].GetEventsInit)
						categoryAxes[i].SpacesPath = true;
				}
				else
				{
					// When no axis is defined for this slot, the four flags set above are turned
					// back off.
					categoryAxes[i].ContextMock2 = false;
					categoryAxes[i].EmailTextBox = false;
					categoryAxes[i].FixedText = false;
					categoryAxes[i].ExcludeNancy = false;
				}

				if (categoryAxes[i].DwSize == null)
				{
					categoryAxes[i].DwSize = (TFlxChartFont)(chart.DefaultAxisFont.Clone());
					categoryAxes[i].DwSize.Font.Size20 = (int)Math.Round(chart.DefaultAxisFont.Font.Size20 * chart.DefaultAxisFont.Scale);
				}

				// The category axis always runs across the value axis, so a horizontal bar's
				// vertical value axis gets a horizontal category axis, and the reverse.
				categoryAxes[i].Deserialize = !valueAxes[i].Deserialize;

				// ClientCorrId is set true above, so this branch runs only if a call in this loop
				// cleared it, or when RpElement and Instance are both set. Otherwise the axis is
				// laid out by point count in LookupToken.
				if (!categoryAxes[i].ClientCorrId || (categoryAxes[i].RpElement && categoryAxes[i].Instance))
				{
					OuterDest sHash = new OuterDest(CharSetUnicode);
					GetLength(categoryAxes[i], series, chartOptions, i, sHash);
					if (categoryAxes[i].RpElement)
						MakeCaption(data, categoryAxes[i], series, plotRect);
					else
					{
						CreateListener(categoryAxes[i]);
						CreateApp(StateClient, plotRect, data, JsType, categoryAxes[i], false);
					}
				}
				else
				{
					LookupToken(plotRect, categoryAxes[i], i, series, chartOptions, pointCounts);
				}
				MarshalParamTo(categoryAxes, i);
			}
		}

		/// <summary>
		/// Looks only at the first option group that uses the axis and reports whether it is a
		/// radar chart. It returns false when no group uses the axis.
		/// </summary>
		private static bool RunWithTimeout(int axisIndex, TChartOptions[] chartOptions)
		{
			for (int i = 0; i < chartOptions.Length; i++)
			{
				if (chartOptions[i].AxisNumber == axisIndex)
					return chartOptions[i].ChartType == TChartType.Radar;
			}
			return false;
		}

		/// <summary>
		/// True when any non-pie series on the axis has category values.
		/// </summary>
		private static bool NoFormatting(ChartSeries[] series, TChartOptions[] chartOptions, int axisIndex)
		{
			for (int i = 1; i <= series.Length; i++)
			{
				int csIdx = series[i - 1].ChartOptionsIndex;
				TChartOptions oriOpt = chartOptions[csIdx];
				if (AssertName(oriOpt.ChartType)) continue;

				if (oriOpt.AxisNumber != axisIndex)
					continue;
				if (series[i - 1].CategoriesValues != null)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Returns the bubble ratio of the first bubble series on the axis, or 0 when there is
		/// none, which turns the padding in CreateListener off.
		/// </summary>
		private static int GetScale(ChartSeries[] series, TChartOptions[] chartOptions, int axisIndex)
		{
			for (int i = 1; i <= series.Length; i++)
			{
				int ogOptionsIndex = series[i - 1].ChartOptionsIndex;
				TChartOptions perfectOpt = chartOptions[ogOptionsIndex];
				if (AssertName(perfectOpt.ChartType)) continue;

				if (perfectOpt.ChartType != TChartType.Bubble) continue;
				if (perfectOpt.AxisNumber != axisIndex)
					continue;

				return ((TScatterChartOptions)perfectOpt).BubblePercentRatio;
			}
			return 0;
		}
	}
}
