/*
 * Works out value ranges for a chart's series and then draws them. TestTwoMaxKeys reads every
 * series twice. The first pass counts series and categories for each axis. The second pass stacks
 * values and collects minimum and maximum bounds. GetCommands then turns 100%-stacked series into
 * percentages in place, after saving the raw values into actions. The resulting two-entry
 * TAxisInfo array is padded and normalised per axis. AddDeleteRoute walks the series one
 * chart-options group at a time and sends each to a routine for its chart type, drawing the plot
 * area once before the first line, radar, scatter or bubble series.
 */
using System;
using System.Drawing;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal partial class TChartRenderer: TBaseChartRenderer
	{
		/// <summary>
		/// Groups are handled in ascending options index, so series that share an options entry are
		/// drawn one after another, in their original order. The i == 0 and i == series.Length - 1
		/// flags mark the first and last series of the whole array, not of the group.
		/// </summary>
		private void AddDeleteRoute(TAxisCanvas g, InputModel imp, ExcelChart chart, TChartOptions[] chartOptions, TUIRectangle plotArea, 
			ChartSeries[] series, ChartBubbleSeries[] bubbleSeries, int[] countSeriesForEachAxis, TAxisInfo[] rsOptions, TAxisInfo[] psOptions, int[] keySeries, 
			TChartLabels insertObject, TDropBarData[] auxReaders, TSeriesMarkersList callBackAction, TUIRectangle clipArea, 
			TChartPlotArea plotAreaInfo, ref bool plotAreaReleased, TUIRectangle[][] pieSlicesTheta)
		{
			// Per options group, this counts the series passed to a drawing routine so far, giving
			// each series its position within its group.
			int[] currentSLength = new int[keySeries.Length];

			// Shared by reference across every ComputeStats call in all groups; it starts null.
			object[] actions = null;
			for (int j = 0; j < keySeries.Length; j++)
			{
				// Stacking buffers and the area polygon are reset for each group, so stacking
				// never carries over between different options entries.
				double[] minRange = null, maxRange = null;
				TPointF[] ptsPoly = null;
				double ril = 0;
				for (int i = 0; i < series.Length; i++)
				{
                    int optionIndex = series[i].ChartOptionsIndex;
					int axisIndex = chartOptions[optionIndex].AxisNumber;
					if (optionIndex != j) continue;
                    // Axis ranges fall back to entry 0 unless TestTwoMaxKeys flagged this axis as
                    // used by a non-pie series.
                    int ax = psOptions[axisIndex].Oauth2Version ? axisIndex : 0;
                    switch (chartOptions[optionIndex].ChartType)
					{
						case TChartType.Area:
							// A continue inside the switch skips the whole loop body, including
							// the increment at the bottom, so skipped series get no position in
							// their group.
							if (rsOptions[axisIndex].RealMax <= 0) continue;
							// For stacked areas, minRange holds one running base per category,
							// sized to the axis category count, and every series of the group adds
							// to it.
							if (chartOptions[optionIndex].IsStacked() && minRange == null) minRange = new double[countSeriesForEachAxis[ax]];
							ComputeStats(chart, series[i], g, clipArea, chartOptions[optionIndex], ((TAreaLineChartOptions)chartOptions[optionIndex]).DropBars, psOptions[ax], rsOptions[axisIndex], true, countSeriesForEachAxis[ax], minRange, ref ptsPoly, insertObject.GetSeriesLabels(i, optionIndex), null, i == 0, i == series.Length - 1, callBackAction, ref actions);
							break;

						case TChartType.Bar:
							if (rsOptions[axisIndex].RealMax <= 0) continue;
							if (chartOptions[optionIndex].IsStacked())
							{
								if (minRange == null) minRange = new double[countSeriesForEachAxis[ax]];
                                if (maxRange == null) maxRange = new double[countSeriesForEachAxis[ax]];
							}

							// Bars get both a lower and an upper stacking buffer, plus the series'
							// position within its group and the group's key count.
							CreateKey(chart, series[i], currentSLength[optionIndex], keySeries[optionIndex],
								g, g.ClipRect, clipArea, (TBarChartOptions)chartOptions[optionIndex],
								psOptions[ax], rsOptions[axisIndex], countSeriesForEachAxis[ax], minRange, maxRange, insertObject.GetSeriesLabels(i, optionIndex), pieSlicesTheta[ax], ax);
							break;

						case TChartType.Line:
							if (rsOptions[axisIndex].RealMax <= 0) continue;
                            if (chartOptions[optionIndex].IsStacked() && minRange == null) minRange = new double[countSeriesForEachAxis[ax]];
							TPointF[] rt = null;

							// The plot area is drawn at most once, just before the first series
							// that needs it; plotAreaReleased records that it has been done.
							if (!plotAreaReleased)
							{
								ReleaseChunk(g, imp, clipArea, rsOptions, psOptions, plotArea, plotAreaInfo, out plotAreaReleased);
							}
                            // Lines use a fresh polygon for each series, unlike areas, which pass
                            // ptsPoly through the whole group.
                            ComputeStats(chart, series[i], g, clipArea, chartOptions[optionIndex], ((TAreaLineChartOptions)chartOptions[optionIndex]).DropBars, psOptions[ax], rsOptions[axisIndex], false, countSeriesForEachAxis[ax], minRange, ref rt, insertObject.GetSeriesLabels(i, optionIndex), auxReaders[axisIndex], i == 0, i == series.Length - 1, callBackAction, ref actions);
							break;

						case TChartType.Pie:
							// The canvas state is restored before the pie is drawn and saved again
							// afterwards, so the pie draws without the plot clip. The clip is then
							// put back to the chart bounds intersected with clipArea.
							g.RestoreState();
							GetRegion(series[i], currentSLength[optionIndex], keySeries[optionIndex], chart,
								g, imp, clipArea, (TPieChartOptions)chartOptions[optionIndex], 
								ref ril, insertObject.GetSeriesLabels(i, optionIndex));
							g.SaveState();
							g.Canvas.SetClipReplace(CreateDelegate(clipArea));
							break;

						case TChartType.Radar:
							// Radar, scatter and bubble need both axis ranges to be positive,
							// because they place points along both axes.
							if (rsOptions[axisIndex].RealMax <= 0 || psOptions[ax].RealMax <= 0) continue;
							if (!plotAreaReleased)
							{
								ReleaseChunk(g, imp, clipArea, rsOptions, psOptions, plotArea, plotAreaInfo, out plotAreaReleased);
							}
							TRadarChartOptions ro = (TRadarChartOptions)chartOptions[optionIndex];
							TestScope(chart, series[i], g, clipArea, 
								ro, ro.RadarStyle, psOptions[ax], rsOptions[axisIndex], ro.RadarStyle == TChartRadarStyle.Filled, 
								countSeriesForEachAxis[ax], ref ptsPoly, insertObject.GetSeriesLabels(i, optionIndex), callBackAction);
							break;

						case TChartType.Scatter:
						case TChartType.Bubble:
							if (rsOptions[axisIndex].RealMax <= 0 || psOptions[ax].RealMax <= 0) continue;
							if (!plotAreaReleased)
							{
								ReleaseChunk(g, imp, clipArea, rsOptions, psOptions, plotArea, plotAreaInfo, out plotAreaReleased);
							}
							AsPostAsync(chart, series[i], bubbleSeries[i], g, clipArea, (TScatterChartOptions)chartOptions[optionIndex], 
								psOptions[ax], rsOptions[axisIndex], insertObject.GetSeriesLabels(i, optionIndex), callBackAction);
							break;
					}
					// Reached only by series that were not skipped.
					currentSLength[optionIndex]++;
				}
			}
		}

		/// <summary>
		/// Clips a rectangle to the renderer's Bounds.
		/// </summary>
		private TUIRectangle CreateDelegate(TUIRectangle iRec)
		{
			return Bounds.Intersect(iRec);
		}

		/// <summary>
		/// Draws the plot area under a clip of Bounds intersected with plotArea. The caller's flag
		/// is set first, and the previous clip is put back in the finally block even if drawing
		/// throws.
		/// </summary>
		private void ReleaseChunk(TAxisCanvas g, InputModel imp, TUIRectangle pAp, TAxisInfo[] rsOptions, TAxisInfo[] psOptions, 
			TUIRectangle plotArea, TChartPlotArea plotAreaInfo, out bool insertObjectReleased)
		{
			insertObjectReleased = true;
			TUIRectangle oldClip = Canvas.ClipBounds;
			Canvas.SetClipReplace(CreateDelegate(plotArea));
			try
			{
				ConstructUsing(g, plotArea, pAp, imp, psOptions, rsOptions, plotAreaInfo, false, true);
			}
			finally
			{
				Canvas.SetClipReplace(oldClip);
			}
		}

		/// <summary>
		/// True only for bar charts; bars stack positive and negative values separately.
		/// </summary>
		private static bool HandleSubAny(TChartType v)
		{
			return v == TChartType.Bar;
		}

		/// <summary>
		/// Rescales 100%-stacked series in place. Each value becomes 100 * value / (positive total
		/// - negative total) for its category, and the axis bounds grow to match. Example: with
		/// accP 30 and accN -10 the total is 40, so a value of 20 becomes 50. For bars the bounds
		/// are 75 and -25. Other types use a running sum: values 30 and 10 with total 40 give 75
		/// and then 100.
		/// </summary>
		private static void GetCommands(ChartSeries[] series, TChartOptions[] chartOptions, int[] countSeriesForEachAxis, TAxisInfo[] psOptions, bool[] overMax, bool[] underMin, double[][] accumNeg, double[][] accumPos, bool dates1904, ref object[][] actions)
		{
			double[][] accum=new double[chartOptions.Length][];
			for (int seriesNumber = 1; seriesNumber <= series.Length; seriesNumber++)
			{
				int optionIndex=series[seriesNumber - 1].ChartOptionsIndex;
				TChartOptions o = chartOptions[optionIndex];
				// Pie series never take part in axis scaling.
				if (IsKnownType(o.ChartType)) continue;

			    if (o is IStackedOptions sto && sto.StackedMode == TStackedMode.Stacked100)
			    {
			        int axisIndex = o.AxisNumber;
			        // The running percentage sum is kept only for non-bar types; bars take their
			        // bounds from the positive and negative totals instead.
			        if (!HandleSubAny(o.ChartType) && accum[optionIndex] == null) accum[optionIndex] = new double[countSeriesForEachAxis[axisIndex]];
			        for (int j = 0; j < countSeriesForEachAxis[axisIndex]; j++)
			        {
			            // Stops at the end of a series that is shorter than the axis category
			            // count, or that has no values.
			            if (series[seriesNumber - 1].DataValues == null || j >= series[seriesNumber - 1].DataValues.Length)
			                break;
			            double accN = accumNeg[optionIndex] == null ? 0 : accumNeg[optionIndex][j];
			            double accP = accumPos[optionIndex] == null ? 0 : accumPos[optionIndex][j];

			            double totalPerStep = accP - accN; //pa - ne. Can be 0
			            double currentVal;
			            // Values that TryHandleChar cannot read count as zero.
			            if (!TParsedToken.TryHandleChar(series[seriesNumber - 1].DataValues[j], out currentVal,
			                    dates1904))
			                currentVal = 0;

			            // Categories with a zero or negative total keep their raw values and leave
			            // the bounds unchanged.
			            if (totalPerStep > 0)
			            {
			                double newValue = 100 * currentVal / totalPerStep;
			                // The raw values are saved only once, before the first overwrite.
			                if (actions == null) actions = PerformEnd(series);

			                series[seriesNumber - 1].DataValues[j] = newValue;
			                double curPositiveAccum;
			                double curNegativeAccum;
			                if (HandleSubAny(o.ChartType))
			                {
			                    curPositiveAccum = 100 * accP / totalPerStep;
			                    curNegativeAccum = 100 * accN / totalPerStep;
			                }
			                else
			                {
			                    accum[optionIndex][j] += newValue;
			                    curNegativeAccum = accum[optionIndex][j];
			                    curPositiveAccum = curNegativeAccum;
			                }

			                // An overMax or underMin flag that is still set means no bound has
			                // been recorded yet, so the first percentage sets it outright.
			                if (overMax[axisIndex] || curPositiveAccum > psOptions[axisIndex].ParamMax)
			                {
			                    psOptions[axisIndex].ParamMax = curPositiveAccum;
			                    overMax[axisIndex] = false;
			                }

			                if (underMin[axisIndex] || curNegativeAccum < psOptions[axisIndex].ParamMin)
			                {
			                    psOptions[axisIndex].ParamMin = curNegativeAccum;
			                    underMin[axisIndex] = false;
			                }
			            }

			        }
			    }
			}
		}

		/// <summary>
		/// True only for pie charts.
		/// </summary>
		private static bool IsKnownType(TChartType v)
		{
			return v == TChartType.Pie;
		}

		/// <summary>
		/// Copies every series' DataValues element by element. A null series, or one with null
		/// values, leaves its row null.
		/// </summary>
		private static object[][] PerformEnd(ChartSeries[] series)
		{
			object[][] actions = new object[series.Length][];
			for (int i = 0; i < series.Length; i++)
			{
				if (series[i] != null && series[i].DataValues != null)
				{
					actions[i] = new object[series[i].DataValues.Length];
					for (int j = 0; j < series[i].DataValues.Length; j++)
					{
						actions[i][j]=series[i].DataValues[j];
					}
				}
			}
			return actions;
		}

		/// <summary>
		/// psOptions always has two entries. longestFormulaForEachAxis counts series per options
		/// index, not per axis.
		/// </summary>
		private void TestTwoMaxKeys(TUIRectangle cellArea, InputModel imp, ExcelChart chartObject, ChartSeries[] series, TChartOptions[] co, 
			TChartAxis[] axis, out int[] countSeriesForEachAxis, out TAxisInfo[] psOptions, out int[] longestFormulaForEachAxis, 
			ref object[][] actions)
		{
			countSeriesForEachAxis=new int[2];
			psOptions=new TAxisInfo[2];
			bool[] reCalculateMax = new bool[psOptions.Length]; 
			bool[] reCalculateMin = new bool[psOptions.Length]; 
			double[][] accumNeg, accumPos;

			for (int i = 0; i < psOptions.Length; i ++)
			{
				psOptions[i]=new TAxisInfo(0,0,0,0, false, false, false, false);
				// An axis is marked TheRights when it is missing from axis or its value axis is
				// deleted.
				if (i >= axis.Length || axis[i].ValueAxis.Deleted) psOptions[i].TheRights = true;
				reCalculateMax[i]=true;
				reCalculateMin[i] = true;
			}

			longestFormulaForEachAxis = new int[co.Length];
			accumNeg = new double[co.Length][];
			accumPos = new double[co.Length][];
			double[][] accumNeg2 = new double[co.Length][];
			double[][] accumPos2 = new double[co.Length][];

			// Pass 0 fixes the category count for each axis, so the stacking arrays allocated in
			// pass 1 have their final size.
			for (int first = 0; first < 2; first ++)
			{
				for (int seriesNumber = 1; seriesNumber <= series.Length; seriesNumber++)
				{
					int optionIndex=series[seriesNumber - 1].ChartOptionsIndex;
					if (first == 0) longestFormulaForEachAxis[optionIndex]++; //count series in the first round.

					TChartOptions o = co[optionIndex];
					if (IsKnownType(o.ChartType)) continue;
						int axisIndex=o.AxisNumber;

					// The bubble size ratio stored here is what AddRef later uses to pad the
					// range.
					if (o.ChartType == TChartType.Bubble)
						psOptions[axisIndex].IUnknown = ((TScatterChartOptions)o).BubblePercentRatio;
					psOptions[axisIndex].Oauth2Version = true;

					if (o.ChartType == TChartType.Radar) psOptions[axisIndex].SingleLine = true;
					IStackedOptions so = o as IStackedOptions;
					TStackedMode stackedMode = so == null ? TStackedMode.Standard : so.StackedMode;

					if (stackedMode == TStackedMode.Stacked100)
						psOptions[axisIndex].Users = true;
					else 
						psOptions[axisIndex].CompletedEvent = true;
					if (HandleSubAny(o.ChartType)) 
					{
						if (((TBarChartOptions)o).Horizontal)
								psOptions[axisIndex].Horizontal = true;
					}
					if (series[seriesNumber - 1].DataValues != null)
					{
						TCategoryAxis ca = axisIndex < axis.Length ? axis[axisIndex].CategoryAxis as TCategoryAxis : null;
						bool dateAxis = ca != null && (ca.AxisOptions & TCategoryAxisOptions.DateAxis) != 0;

						if (first == 0)
						{
						    // The count only grows, taking the larger of the current count and
						    // MediaMixin2's count for the series.
						    if (series[seriesNumber - 1].DataValues.Length > countSeriesForEachAxis[axisIndex])
						        countSeriesForEachAxis[axisIndex] = Math.Max(countSeriesForEachAxis[axisIndex], MediaMixin2(series[seriesNumber - 1], dateAxis));
						}
						else
						{
						    for (int j = 0, valueCount = MediaMixin2(series[seriesNumber - 1], dateAxis); j < valueCount; j++)
						    {
						        object nextValu = series[seriesNumber - 1].DataValues[j];
						        // Empty cells count as 0.0 only when the chart plots them as zero;
						        // other non-double values are skipped.
						        if (nextValu == null && chartObject.PlotEmptyCells == TPlotEmptyCells.Zero) nextValu = 0.0;

						        if (nextValu is double)
						        {
						            double nv = Convert.ToDouble(nextValu, CultureInfo.CurrentCulture);

						            // On a logarithmic value axis, zero and negative values do not
						            // affect the range.
						            if (ParseComment(axis, axisIndex) && nv <= 0) continue;
						            double[][] acc;

						            // Bars stack negatives apart from positives; every other type
						            // stacks into a single positive buffer.
						            if (nv < 0 && HandleSubAny(o.ChartType))
						                acc = accumNeg2;
						            else
						                acc = accumPos2;
						             
						            if (acc[optionIndex] == null) acc[optionIndex] = new double[countSeriesForEachAxis[axisIndex]];
						            // For bars, accumNeg and accumPos point at the stacking
						            // buffers themselves, so GetCommands reads the category totals
						            // without a second copy.
						            if (HandleSubAny(o.ChartType)) //avoided create both arrays for clustered bar
						            {
						                accumNeg[optionIndex] = accumNeg2[optionIndex];
						                accumPos[optionIndex] = accumPos2[optionIndex];
						            }
						            else if (stackedMode == TStackedMode.Stacked100)
						            {
						                // Non-bar 100%-stacked series keep separate positive and
						                // negative totals that are used only for the percentage
						                // step.
						                if (accumNeg[optionIndex] == null) accumNeg[optionIndex] = new double[countSeriesForEachAxis[axisIndex]];
						                if (accumPos[optionIndex] == null) accumPos[optionIndex] = new double[countSeriesForEachAxis[axisIndex]];
						                if (nv > 0)
						                    accumPos[optionIndex][j] += nv;
						                else
						                    accumNeg[optionIndex][j] += nv;
						            }



						            // Adds the running stack for the category, and stores it back
						            // only for modes other than the default and Clustered.
						            if (j < countSeriesForEachAxis[axisIndex])
						            {
						                nv = nv + acc[optionIndex][j];

						                if (stackedMode != default(TStackedMode) && stackedMode != TStackedMode.Clustered)
						                {
						                    acc[optionIndex][j] = nv;
						                }
						            }

						            double cMax = nv;
						            double cMin = nv;

						            TChartErrorBars eb = series[seriesNumber - 1].VerticalErrorBars;
						            // ChunkMessage receives the vertical error bars and may widen
						            // cMax and cMin around the point.
						            ChunkMessage(j, ref cMax, ref cMin, eb);

						            // 100%-stacked bounds are left to GetCommands, which works on
						            // percentages rather than raw sums.
						            if (stackedMode != TStackedMode.Stacked100)
						            {
						                if (reCalculateMax[axisIndex] || cMax > psOptions[axisIndex].ParamMax)
						                {
						                    psOptions[axisIndex].ParamMax = cMax;
						                    reCalculateMax[axisIndex] = false;
						                }

						                if (reCalculateMin[axisIndex] || cMin < psOptions[axisIndex].ParamMin)
						                {
						                    psOptions[axisIndex].ParamMin = cMin;
						                    reCalculateMin[axisIndex] = false;
						                }
						            }
						        }
						    }
						}
					}
				}
			}

			GetCommands(series, co, countSeriesForEachAxis, psOptions, reCalculateMax, reCalculateMin, accumNeg, accumPos, Workbook.OptionsDates1904, ref actions);

			for (int i = 0; i < psOptions.Length; i ++)
			{
				// These four flags start out true; TestOrWithAll may change them from the axis
				// settings.
				psOptions[i].TheFilePath = true;
				psOptions[i].CmapType = true;
				psOptions[i].RecordRead = true;
				psOptions[i].Preferred32Bit = true;

				if (i < axis.Length)
				{
					TChartAxis ch = axis[i];
					TestOrWithAll(false, series, co, i, psOptions[i], ch.ValueAxis);
				}

				if (psOptions[i].Graph1 == null)
				{
					psOptions[i].Graph1 = (TFlxChartFont)chartObject.DefaultAxisFont.Clone();
					// The font size is scaled and rounded; for example, Size20 200 with Scale 1.5
					// gives 300.
					psOptions[i].Graph1.Font.Size20 = (int)Math.Round(chartObject.DefaultAxisFont.Font.Size20 * chartObject.DefaultAxisFont.Scale);
				}
				AddRef(psOptions[i]);

				bool added = false;
				// Padding runs before these checks. A zero range of 0..0 becomes 0..1. An inverted
				// range such as min 5 and max 3 becomes 5..10. The added flag goes to TestDateUTC.
				if (psOptions[i].CmapType && psOptions[i].ParamMin == psOptions[i].ParamMax && psOptions[i].ParamMin == 0)
				{
					psOptions[i].ParamMax = psOptions[i].ParamMin + 1;
					added = true;
				}

				if (psOptions[i].CmapType && psOptions[i].ParamMin > psOptions[i].ParamMax)
				{
					psOptions[i].ParamMax = psOptions[i].ParamMin * 2;
					added = true;
				}
				TestDateUTC(Canvas, cellArea, imp, Zoom, psOptions[i], added);

				ReadSemantics(psOptions, i);
			}

		}

		/// <summary>
		/// Pads the range by a fraction of its span that grows with the bubble ratio. For example,
		/// min 0, max 100 and ratio 100 give 100 / 6.66 ≈ 15.02, so the range becomes
		/// -15.02..115.02 when both flags are set.
		/// </summary>
		private static void AddRef(TAxisInfo op)
		{
			if (op.IUnknown == 0) return;
		    const double BX = 6.66;
		    double add = (op.ParamMax - op.ParamMin) / BX * op.IUnknown / 100;
			if (op.CmapType) op.ParamMax += add;
			if (op.TheFilePath) op.ParamMin -= add;
		}

		/// <summary>
		/// When Logarithmic is set, a non-positive or NaN min becomes 1e-300 and a NaN max becomes
		/// double.MaxValue, so the later calculations get finite positive bounds.
		/// </summary>
		private static void ReadSemantics(TAxisInfo[] psOptions, int axisIndex)
		{
			if (psOptions[axisIndex].Logarithmic && 
				(psOptions[axisIndex].ParamMin <= 0 || double.IsNaN(psOptions[axisIndex].ParamMin)))
			{
				psOptions[axisIndex].ParamMin =  1e-300;
			}

			if (psOptions[axisIndex].Logarithmic && double.IsNaN(psOptions[axisIndex].ParamMax))
			{
				psOptions[axisIndex].ParamMax = double.MaxValue;
			}

		}


		/// <summary>
		/// True only when the axis exists, its options include LogScale, and LogBase is at least 2.
		/// </summary>
		private static bool ParseComment(TChartAxis[] axis, int axisIndex)
		{
			if (axisIndex >= axis.Length) return false;
		    return (GetQueryByName(axis[axisIndex].ValueAxis) & TValueAxisOptions.LogScale) != 0 && 
                   axis[axisIndex].ValueAxis.LogBase >= 2;
		}

	}
}
