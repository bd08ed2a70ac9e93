/*
 * Computes the value and base axis ranges of a chart, then draws its series and axis tick marks.
 * CheckBytes scans the series twice: first for category counts, then for stack sums and the
 * minimum and maximum of each axis. It rescales 100% stacked data to percentages through
 * EscapeUnicode and finalizes each value axis. ToggleBookmark builds the matching base axis
 * ranges, and TestHsl can merge a secondary base axis into the first one marked VECTOR.
 * NoMoreSegments hands these arrays to SetResetPeriod, which sends each series by chart type to a
 * drawing method, and then runs per-axis passes and a final pass over the collected WeirdType
 * entries.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Render
{
    /// <summary>
    /// Renders a chart.
    /// </summary>
    internal partial class RatioOps : ParentType
    {
        /// <summary>
        /// Draws the major and minor tick marks of one axis, and does nothing when FileBasename is
        /// null or both tick types are None. Major marks use a third of tickLength and minor marks
        /// a fifth, so a tickLength of 15 gives 5 and 3. Both WithOptional calls share one
        /// tickPositions list and one pen, and the using block disposes the pen once both are
        /// drawn.
        /// </summary>
        private void AsSingleLine(ListItem clientItem, TUIRectangle axisRect, RpcTypes axisInfo, RpcTypes otherAxisInfo, double position, double tickLength, bool vertical, double scale, bool reversed)
        {
            if (axisInfo.FileBasename == null) return;

            List<double> tickPositions = new List<double>();
            if (axisInfo.FileBasename.MajorTickType != TTickType.None || axisInfo.FileBasename.MinorTickType != TTickType.None)
            {
                TUIRectangle majorTicks = GetScopeProps(axisInfo.FileBasename.MajorTickType, axisRect, axisInfo.NonExactMatch, position, tickLength / 3, vertical);
                TUIRectangle minorTicks = GetScopeProps(axisInfo.FileBasename.MinorTickType, axisRect, axisInfo.NonExactMatch, position, tickLength / 5, vertical);
                using (TUIPen pen = Inverse(axisInfo.StateReadOnly))
                {
                    // Inverse may return a null pen. Arrow heads are cleared only when a pen
                    // exists, and a null pen is still passed on to WithOptional.
                    if (pen != null)
                    {
                        pen.HeadArrow = TLineArrow.None;
                        pen.TailArrow = TLineArrow.None;
                    }

                    // OnMouseUp suppresses a tick kind on Padlock axes, which CheckBytes and
                    // ToggleBookmark set for radar charts, when grid lines of the same kind exist.
                    if (axisInfo.FileBasename.MajorTickType != TTickType.None && !OnMouseUp(axisInfo, true))
                    {
                        WithOptional(clientItem, pen, axisRect, majorTicks, axisInfo, otherAxisInfo, axisInfo.MultiLine, scale, tickPositions, reversed, axisInfo.VerFEBuild, true, false, TaskCheckpoint.CopyUnknownId);
                    }

                    if (axisInfo.FileBasename.MinorTickType != TTickType.None && !OnMouseUp(axisInfo, false))
                    {
                        // The minor call differs from the major one in taking BlendOp and Unused
                        // instead of MultiLine and VerFEBuild, and in its second-to-last flag
                        // being true.
                        WithOptional(clientItem, pen, axisRect, minorTicks, axisInfo, otherAxisInfo, axisInfo.BlendOp, scale, tickPositions, reversed, axisInfo.Unused, true, true, TaskCheckpoint.CopyUnknownId);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only for a Padlock axis whose StateReadOnly has grid lines of the requested
        /// kind. Any other axis, or a null StateReadOnly, gives false, and the ticks are drawn.
        /// </summary>
        private static bool OnMouseUp(RpcTypes axisInfo, bool major)
        {
            if (!axisInfo.Padlock) return false;
            if (major) return axisInfo.StateReadOnly != null && axisInfo.StateReadOnly.MajorGridLines != null;
            return axisInfo.StateReadOnly != null && axisInfo.StateReadOnly.MinorGridLines != null;
        }

        /// <summary>
        /// Draws all series of the chart and then the per-axis and collected items. One CtorReader
        /// per value-axis entry and a single WeirdType collector are created here and filled by
        /// SetResetPeriod, so they must exist before that call.
        /// </summary>
        private void NoMoreSegments(ListItem clientItem, UnknownType excelChart, ExcelChart original, TChartOptions[] chartOptions, TUIRectangle bounds, ChartSeries[] series, ChartBubbleSeries[] bubbleSeries, int[] seriesCount, RpcTypes[] vMinMax, RpcTypes[] baseMinMaxs, int[] registrationIds, CorTokenType visibility, TUIRectangle clipBounds, TChartPlotArea area, ref Boolean hasHiddenCategories, TUIRectangle[][] axisRects)
        {
            CtorReader[] rsa = new CtorReader[vMinMax.Length];
            WeirdType hs = new WeirdType();
            for (int aNo = 0; aNo < rsa.Length; aNo++) rsa[aNo] = new CtorReader();

            SetResetPeriod(clientItem, excelChart, original, chartOptions, bounds, series, bubbleSeries, seriesCount, vMinMax, baseMinMaxs, registrationIds, visibility, rsa, hs, clipBounds, area, ref hasHiddenCategories, axisRects);

            // The loops are separate rather than interleaved, so every axis runs StartWebHost
            // before any axis runs OnClear.
            for (int aNo = 0; aNo < vMinMax.Length; aNo++) StartWebHost(clientItem, rsa[aNo], baseMinMaxs[aNo], vMinMax[aNo]);
            for (int aNo = 0; aNo < vMinMax.Length; aNo++) OnClear(clientItem, rsa[aNo], baseMinMaxs[aNo], vMinMax[aNo]);

            // The largest EnsureType result is found before any FontFaceMixin call, so every call
            // gets the same maxSysLineLength. Entries with null or empty ReqParms don't count
            // toward it, and it stays 0 if no entry qualifies.
            Double maxSysLineLength = 0;
            for (int aNo = 0; aNo < hs.Repeatinterval; aNo++)
            {
                TChartOptions c = chartOptions[hs[aNo].Assemblies.ChartOptionsIndex];
                if (hs[aNo].ReqParms != null && hs[aNo].ReqParms.Length>0)
                {
                    Double curSysLineLength = EnsureType(hs[aNo].AutoGenerated, hs[aNo].IsVirtualCall, c);
                    if (curSysLineLength > maxSysLineLength) maxSysLineLength = curSysLineLength;
                }                
            }

            for (int aNo = 0; aNo < hs.Repeatinterval; aNo++)
            {
                Boolean ccAttached = TransferToCall(hs[aNo].Semantics.SeriesOptions, hs[aNo].Assemblies.Options[-1], null);

                FontFaceMixin(clientItem, bounds, clipBounds, chartOptions, hs[aNo].Assemblies, hs[aNo].Semantics, hs[aNo].ReqParms, hs[aNo].Tokens, hs[aNo].ArrayType, hs[aNo].IsVirtualCall, ccAttached, hs[aNo].AutoGenerated, maxSysLineLength);
            }
        }

        /// <summary>
        /// Loops over the chart options groups, one per registrationIds entry, and in each pass
        /// draws the series whose ChartOptionsIndex equals the group number, in series order. The
        /// stack arrays and lastPointInfo are reset for each group, so stacking never crosses
        /// groups, while lineState is shared by all groups.
        /// </summary>
        private void SetResetPeriod(ListItem clientItem, UnknownType excelChart, ExcelChart original, TChartOptions[] chartOptions, TUIRectangle bounds, ChartSeries[] series, ChartBubbleSeries[] bubbleSeries, int[] seriesCount, RpcTypes[] vMinMax, RpcTypes[] baseMinMaxs, int[] registrationIds, CorTokenType visibility, CtorReader[] rsa, WeirdType outLi, TUIRectangle clipBounds, TChartPlotArea area, ref Boolean hasHiddenCategories, TUIRectangle[][] axisRects)
        {
            // hiddenPointsPerAxis[index] counts how many series of the group came before the
            // current one without being skipped, and is passed to bar and pie drawing. Three drawn
            // bar series of one group therefore receive 0, 1 and 2.
            int[] hiddenPointsPerAxis = new int[registrationIds.Length];
            object[] lineState = null;
            for (int iAxis = 0; iAxis < registrationIds.Length; iAxis++)
            {
                    double[] stackMax = null;
                    double[] stackMin = null;
                    TPointF[] lastPointInfo = null;
                    Double maxTextHeight = 0;
                    for (int iSeries = 0; iSeries < series.Length; iSeries++)
                    {
                        int index = series[iSeries].ChartOptionsIndex;
                        int yAxis = chartOptions[index].AxisNumber;
                        if (index != iAxis) continue;
                        
                        // Category data come from the series' own axis only when that base axis is
                        // marked VECTOR. Otherwise axis 0 is used, so a secondary-axis series then
                        // takes its category count from the primary axis.
                        int yCatAxis = baseMinMaxs[yAxis].VECTOR ? yAxis : 0;

                        switch (chartOptions[index].ChartType)
                        {
                            case TChartType.Area:
                                if (vMinMax[yAxis].MultiLine <= 0) continue; //No Values Nothing to do.
                                // Stacked area series of a group share one stackMax array,
                                // allocated on first need with the category count, so the values
                                // of earlier series are still there for later ones.
                                if (chartOptions[index].IsStacked())
                                {
                                    if (stackMax == null) stackMax = new Double[seriesCount[yCatAxis]];                                    
                                }

                                // Area and line series share OnEventAsync. The true flag here and
                                // false for lines selects the mode, and area passes null where
                                // line passes rsa[yAxis].
                                OnEventAsync(original, series[iSeries], clientItem, bounds, chartOptions[index], ((TAreaLineChartOptions)chartOptions[index]).DropBars, baseMinMaxs[yCatAxis], vMinMax[yAxis], true, seriesCount[yCatAxis], stackMax, ref lastPointInfo, visibility.HandleMore(iSeries, index), null, iSeries == 0, iSeries == series.Length - 1, outLi, ref lineState);
                                break;

                            case TChartType.Bar:
                                if (vMinMax[yAxis].MultiLine <= 0) continue; //No Values Nothing to do.

                                // Stacked bars get stackMin as well as stackMax, matching
                                // CheckBytes, where negative bar values go into a separate stack.
                                if (chartOptions[index].IsStacked())
                                {
                                    if (stackMax == null) stackMax = new Double[seriesCount[yCatAxis]];
                                    if (stackMin == null) stackMin = new Double[seriesCount[yCatAxis]];
                                }

                                InputLoop(original, series[iSeries], hiddenPointsPerAxis[index], registrationIds[index], clientItem, clientItem.RetryPolicies, bounds, (TBarChartOptions)chartOptions[index], baseMinMaxs[yCatAxis], vMinMax[yAxis], seriesCount[yCatAxis], stackMax, stackMin, visibility.HandleMore(iSeries, index), axisRects[yCatAxis], yCatAxis);                                
                                break;

                            case TChartType.Line:
                                if (vMinMax[yAxis].MultiLine <= 0) continue; //No Values Nothing to do.

                                if (chartOptions[index].IsStacked())
                                {
                                    if (stackMax == null) stackMax = new Double[seriesCount[yCatAxis]];                                    
                                }

                                // Unlike area and radar, each line series starts with a fresh
                                // linePoints array instead of the group's shared lastPointInfo.
                                TPointF[] linePoints = null;

                                // TestComplement sets hasHiddenCategories to true, so it runs at
                                // most once across the line, radar and scatter cases. It doesn't
                                // run at all if the caller passed true.
                                if (!hasHiddenCategories)
                                {
                                    TestComplement(clientItem, excelChart, bounds, vMinMax, baseMinMaxs, clipBounds, area, out hasHiddenCategories);
                                }

                                OnEventAsync(original, series[iSeries], clientItem, bounds, chartOptions[index], ((TAreaLineChartOptions)chartOptions[index]).DropBars, baseMinMaxs[yCatAxis], vMinMax[yAxis], false, seriesCount[yCatAxis], stackMax, ref linePoints, visibility.HandleMore(iSeries, index), rsa[yAxis], iSeries == 0, iSeries == series.Length - 1, outLi, ref lineState);
                                break;

                            case TChartType.Pie:
                                // Pie drawing is bracketed by StringLength and AddFieldLayout on
                                // clientItem, after which the clip of AfterTaskAdded is set to
                                // bounds intersected with AddressOfRole. Pies skip the
                                // empty-values check that the other types make.
                                clientItem.StringLength();

                                Start2(series[iSeries], hiddenPointsPerAxis[index], registrationIds[index], original, clientItem, excelChart, bounds, (TPieChartOptions)chartOptions[index], ref maxTextHeight, visibility.HandleMore(iSeries, index));
                                clientItem.AddFieldLayout();
                                clientItem.AfterTaskAdded.SetClipReplace(NormalIf3(bounds));
                                break;

                            case TChartType.Radar:
                                // Radar, scatter and bubble series are also skipped when the base
                                // axis MultiLine is zero or below.
                                if (vMinMax[yAxis].MultiLine <= 0 || baseMinMaxs[yCatAxis].MultiLine <= 0) continue; //No Values Nothing to do.

                                if (!hasHiddenCategories) TestComplement(clientItem, excelChart, bounds, vMinMax, baseMinMaxs, clipBounds, area, out hasHiddenCategories);
                                TRadarChartOptions rc = (TRadarChartOptions)chartOptions[index];
                                EndAbortCopy(original, series[iSeries], clientItem, bounds, rc, rc.RadarStyle, baseMinMaxs[yCatAxis], vMinMax[yAxis], rc.RadarStyle == TChartRadarStyle.Filled, seriesCount[yCatAxis], ref lastPointInfo, visibility.HandleMore(iSeries, index), outLi);
                                break;

                            case TChartType.Scatter:
                            case TChartType.Bubble:
                                if (vMinMax[yAxis].MultiLine <= 0 || baseMinMaxs[yCatAxis].MultiLine <= 0) continue; //No Values Nothing to do.
                                if (!hasHiddenCategories) TestComplement(clientItem, excelChart, bounds, vMinMax, baseMinMaxs, clipBounds, area, out hasHiddenCategories);

                                // bubbleSeries is indexed with the same iSeries as series, so it
                                // must be at least as long.
                                ShortenName(original, series[iSeries], bubbleSeries[iSeries], clientItem, bounds, (TScatterChartOptions)chartOptions[index], baseMinMaxs[yCatAxis], vMinMax[yAxis], visibility.HandleMore(iSeries, index), outLi);
                                break;
                        }

                        // Reached only by series not skipped by a continue, which includes every
                        // pie series.
                        hiddenPointsPerAxis[index]++;                        
                    }                
            }
        }

        private TUIRectangle NormalIf3(TUIRectangle bounds)
        {
            // Clips bounds to AddressOfRole by calling Intersect on AddressOfRole.
            return AddressOfRole.Intersect(bounds);
        }

        private void TestComplement(ListItem clientItem, UnknownType excelChart, TUIRectangle bounds, RpcTypes[] vMinMax, RpcTypes[] baseMinMaxs, TUIRectangle clipBounds, TChartPlotArea area, out bool hasHiddenCategories)
        {
            // The out flag is set to true before TestBool runs. Clipping is switched to clipBounds
            // cut to AddressOfRole, and the finally block puts back the earlier clip of Archive
            // even when TestBool throws.
            hasHiddenCategories = true;
            TUIRectangle oldClip = Archive.ClipBounds;
            Archive.SetClipReplace(NormalIf3(clipBounds));
            try
            {
                TestBool(clientItem, clipBounds, bounds, excelChart, baseMinMaxs, vMinMax, area, false, true);
            }
            finally
            {
                Archive.SetClipReplace(oldClip);
            }
        }

        private static bool OnLeave(TChartType ct)
        {
            // Bar is the only type whose negative values get their own stack in CheckBytes and
            // whose 100% percentages use the stack extent in EscapeUnicode.
            return ct == TChartType.Bar;
        }

        /// <summary>
        /// Converts the values of 100% stacked series to percentages of the stack totals.
        /// </summary>
        static void EscapeUnicode(ChartSeries[] series, TChartOptions[] chartOptions, int[] seriesCount, RpcTypes[] vMinMax, Boolean[] isValueAxisNew, Boolean[] isCatAxisNew, Double[][] stackMin, Double[][] stackMax, Boolean matchCaseText, ref object[][] origSeriesData)
        {
            // Running percentage totals per chart options group, used only by non-bar types.
            double[][] stackDataMax = new double[chartOptions.Length][];
            for (int iSeries = 1; iSeries <= series.Length; iSeries++)
            {
                int index = series[iSeries - 1].ChartOptionsIndex;
                TChartOptions co = chartOptions[index];                
                
                // Pie series are never rescaled.
                if (co.ChartType == TChartType.Pie) continue;
                
                TStackedMode stackedMode;
                if (co is IStackedOptions) stackedMode = ((IStackedOptions)co).StackedMode;
                else stackedMode = TStackedMode.Standard;

                int axisNo = co.AxisNumber;
                
                // Only Stacked100 series change. Options that don't implement IStackedOptions
                // count as Standard.
                if (stackedMode == TStackedMode.Stacked100)
                {
                    if (!OnLeave(co.ChartType) && stackDataMax[index] == null) stackDataMax[index] = new double[seriesCount[axisNo]];
                    for (int i = 0; i < seriesCount[axisNo]; i++)
                    {
                        // Stops at the shorter of the axis seriesCount and the series' own value
                        // count, and leaves a series with null DataValues untouched.
                        if (series[iSeries - 1].DataValues == null || i >= series[iSeries - 1].DataValues.Length) break;
                        
                        Double cMin = stackMin[index] == null ? 0 : stackMin[index][i];
                        Double cMax = stackMax[index] == null ? 0 : stackMax[index][i];
                        // cSum is the full height of the stack at category i, since stackMin holds
                        // the sum of negative values. Positives summing to 30 and negatives to -10
                        // give 40.
                        Double cSum = cMax - cMin;
                                                
                        double val;
                        // A value DefineProxy can't turn into a number counts as 0, so it becomes
                        // 0%.
                        if (!CountComparer.DefineProxy(series[iSeries - 1].DataValues[i], out val, matchCaseText)) val = 0;
                        
                        // Categories whose stack total is zero or below keep their original values
                        // and leave the axis range alone.
                        if (cSum > 0)
                        {
                            Double percVal = val * 100 / cSum;
                            // The originals are copied once, before the first value is
                            // overwritten, so the caller can restore them. Later series reuse that
                            // copy through the ref parameter.
                            if (origSeriesData == null) origSeriesData = NotJson(series);
                            
                            series[iSeries - 1].DataValues[i] = percVal;

                            Double percMax;
                            Double percMin;
                            // Bars take the stack's own extent in percent. With totals of 30 and
                            // -10 (cSum 40), percMax is 75 and percMin -25.
                            if (OnLeave(co.ChartType))
                            {
                                percMax = cMax * 100 / cSum;
                                percMin = cMin * 100 / cSum;
                            }
                            else
                            {
                                // Other types stack the percentages as series arrive. Values 20
                                // and 60 over a total of 80 give 25 and then 100, and both ends of
                                // the range follow the running total.
                                stackDataMax[index][i] += percVal;

                                percMax = stackDataMax[index][i];
                                percMin = percMax;
                            }

                            // The two "new" flags carry over from CheckBytes, so the first value
                            // on an untouched axis replaces its range ends. CheckBytes skipped
                            // Stacked100 series, so their range is set only here, in percent.
                            if (isValueAxisNew[axisNo] || percMax > vMinMax[axisNo].NotInScriipt)
                            {
                                vMinMax[axisNo].NotInScriipt = percMax;
                                isValueAxisNew[axisNo] = false;
                            }

                            if (isCatAxisNew[axisNo] || percMin < vMinMax[axisNo].FHasLongJmp)
                            {
                                vMinMax[axisNo].FHasLongJmp = percMin;
                                isCatAxisNew[axisNo] = false;
                            }                            
                        }
                    }
                }
            }
        }

        static Boolean MediaFeatures(TChartType ct)
        {
            return ct == TChartType.Pie;
        }

        /// <summary>
        /// Clones the data values because we replace them with percentage values later.
        /// </summary>
        private static object[][] NotJson(ChartSeries[] series)
        {
            // Rows for null series or series without DataValues stay null. Each row is a new array
            // holding the same object references as the series.
            object[][] dt = new object[series.Length][];
            for (int i = 0; i < series.Length; i++)
            {
                if (series[i] != null && series[i].DataValues!=null)
                {
                    dt[i] = new object[series[i].DataValues.Length];
                    for (int j = 0; j < series[i].DataValues.Length; j++) dt[i][j] = series[i].DataValues[j];
                }
            }
            return dt;
        }

        /// <summary>
        /// Builds the value axis ranges (vMinMax) for two axes and counts series per chart options
        /// group into bubbleCount. The second scan depends on the first, because stack arrays are
        /// sized with the seriesCount found there.
        /// </summary>
        private void CheckBytes(TUIRectangle clipBounds, UnknownType excelChart, ExcelChart original, ChartSeries[] series, TChartOptions[] chartOptions, TChartAxis[] axis, out int[] seriesCount, out RpcTypes[] vMinMax, out int[] bubbleCount, ref object[][] origSeriesData)
        {
            int axisCount = 2;
            seriesCount = new int[axisCount];

            vMinMax = new RpcTypes[axisCount];
            bool[] isValueAxisNew = new bool[vMinMax.Length];
            bool[] isCatAxisNew = new bool[vMinMax.Length];

            for (int i = 0; i < vMinMax.Length; i++)
            {
                vMinMax[i] = new RpcTypes(0,0,0,0,false,false,false,false);

                // An axis past the end of the axis array, or with a deleted value axis, is marked
                // Importer but still gets a range.
                if (i >= axis.Length || axis[i].ValueAxis.Deleted)
                {
                    vMinMax[i].Importer = true;
                }

                isValueAxisNew[i] = true;
                isCatAxisNew[i] = true;
            }

            bubbleCount = new int[chartOptions.Length];

            double[][] stackMax = new double[chartOptions.Length][];
            double[][] stackMin = new double[chartOptions.Length][];
            double[][] stackDataMin = new double[chartOptions.Length][];
            double[][] stackDataMax = new double[chartOptions.Length][];

            // Pass 0 only counts, giving bubbleCount per options group and the longest plottable
            // series per axis. Pass 1 stacks values and updates the minimum and maximum. The axis
            // flags below are set again in pass 1 with the same values.
            for (int pass = 0; pass < 2; pass++)
            {
                for (int iSeries = 1; iSeries <= series.Length; iSeries++)
                {
                    int index = series[iSeries - 1].ChartOptionsIndex;
                    if (pass == 0) bubbleCount[index]++;
                    
                    TChartOptions co = chartOptions[index];
                    // Pie series add to bubbleCount but set no axis flags and no range.
                    if (co.ChartType == TChartType.Pie) continue;

                    int axisNo = co.AxisNumber;
                    // Bubble options copy their BubblePercentRatio into ReaderId, which GetChain
                    // later uses to pad the range.
                    if (co.ChartType == TChartType.Bubble) vMinMax[axisNo].ReaderId = ((TScatterChartOptions)co).BubblePercentRatio;
                    vMinMax[axisNo].VECTOR = true;
                    if (co.ChartType == TChartType.Radar) vMinMax[axisNo].Padlock = true;

                    IStackedOptions stckedOptions = co as IStackedOptions;
                    TStackedMode stackedMode = stckedOptions == null ? TStackedMode.Standard : stckedOptions.StackedMode;


                    // Stacked100 series set AgeLabel and all others set Doubleclick, so an axis
                    // shared by both kinds ends up with both flags.
                    if (stackedMode == TStackedMode.Stacked100)
                    {
                        vMinMax[axisNo].AgeLabel = true;
                    }
                    else
                    {
                        vMinMax[axisNo].Doubleclick = true;
                    }

                    // Horizontal bars set NonExactMatch here, and ToggleBookmark gives the base
                    // axis of the same number the opposite value.
                    if (OnLeave(co.ChartType) && ((TBarChartOptions)co).Horizontal) vMinMax[axisNo].NonExactMatch = true;

                    if (series[iSeries - 1].DataValues != null)
                    {
                        // On a date category axis only as many values as categories are used, as
                        // PushEach computes.
                        TCategoryAxis cAs = axisNo < axis.Length ? axis[axisNo].CategoryAxis as TCategoryAxis : null;
                        Boolean isDate = cAs != null && (cAs.AxisOptions & TCategoryAxisOptions.DateAxis) != 0;
                        if (pass == 0)
                        {
                            // seriesCount ends as the longest series on that axis, so lengths 5, 8
                            // and 3 give 8.
                            if (PushEach(series[iSeries - 1], isDate) > seriesCount[axisNo])
                            {
                                seriesCount[axisNo] = Math.Max(seriesCount[axisNo], PushEach(series[iSeries - 1], isDate));
                            }
                        }
                        else
                        {
                            int length = PushEach(series[iSeries - 1], isDate);
                            for (int i = 0; i < length; i++)
                            {
                                Object dt = series[iSeries - 1].DataValues[i];
                                // A missing value becomes 0.0 only when the chart plots empty
                                // cells as zero. Otherwise a null fails the Double test and is
                                // skipped, as is any non-Double value.
                                if (dt == null && original.PlotEmptyCells==TPlotEmptyCells.Zero) dt = 0.0;
                                if (dt is Double)
                                {
                                    double val = Convert.ToDouble(dt, CultureInfo.CurrentCulture);

                                    // On a log-scale axis with a base of 2 or more, zero and
                                    // negative values are left out of the stacks and the range.
                                    if (FixtureSetUp(axis, axisNo) && val <= 0) continue;

                                    Double[][] destStack;
                                    // Only bars split stacks by sign, so negative values of other
                                    // types go into stackMax.
                                    if (val < 0 && OnLeave(co.ChartType)) destStack = stackMin;
                                    else destStack = stackMax;

                                    if (destStack[index] == null) destStack[index] = new double[seriesCount[axisNo]];
                                    // For bars, stackDataMax and stackDataMin refer to the same
                                    // arrays as stackMax and stackMin, so EscapeUnicode sees the
                                    // bar stack totals. For other Stacked100 types the sums per
                                    // sign are kept apart, because their stackMax mixes signs.
                                    if (OnLeave(co.ChartType))
                                    {
                                        stackDataMax[index] = stackMax[index];
                                        stackDataMin[index] = stackMin[index];
                                    }
                                    else if (stackedMode == TStackedMode.Stacked100) // now we can stack them.
                                    {
                                        if (stackDataMax[index] == null) stackDataMax[index] = new double[seriesCount[axisNo]];
                                        if (stackDataMin[index] == null) stackDataMin[index] = new double[seriesCount[axisNo]];
                                        if (val > 0) stackDataMax[index][i] += val;
                                        else stackDataMin[index][i] += val;
                                    }

                                    // val becomes the top of the stack so far, so stacked values 4
                                    // then 6 at one category give 4 and 10. The array is written
                                    // only in modes other than default and Clustered, so in those
                                    // modes it stays zero and val is unchanged.
                                    if (i < seriesCount[axisNo])
                                    {
                                        val += destStack[index][i];
                                        if (stackedMode != default(TStackedMode) && stackedMode != TStackedMode.Clustered) destStack[index][i] = val;
                                    }

                                    // Copies of val are passed by ref to IsNullableInt together
                                    // with the series' vertical error bars, so any change it makes
                                    // affects only the range update, not val or the stack.
                                    double valMaxForMinMax = val;
                                    double valMinForMinMax = val;                                    
                                    TChartErrorBars cbs = series[iSeries - 1].VerticalErrorBars;
                                    IsNullableInt(i, ref valMaxForMinMax, ref valMinForMinMax, cbs);

                                    // Stacked100 series are left to EscapeUnicode, which updates
                                    // the range in percent.
                                    if (stackedMode != TStackedMode.Stacked100)
                                    {
                                        if (isValueAxisNew[axisNo] || valMaxForMinMax > vMinMax[axisNo].NotInScriipt)
                                        {
                                            vMinMax[axisNo].NotInScriipt = valMaxForMinMax;
                                            isValueAxisNew[axisNo] = false;
                                        }

                                        if (isCatAxisNew[axisNo] || valMinForMinMax < vMinMax[axisNo].FHasLongJmp)
                                        {
                                            vMinMax[axisNo].FHasLongJmp = valMinForMinMax;
                                            isCatAxisNew[axisNo] = false;
                                        } 
                                    }
                                }
                            }
                        }
                    }

                }
            }

            // Runs after both passes, when the stack sums are complete. It receives the per-sign
            // data stacks, not stackMax and stackMin.
            EscapeUnicode(series, chartOptions, seriesCount, vMinMax, isValueAxisNew, isCatAxisNew, stackDataMin, stackDataMax, SeqNoComparer.OptionsDates1904, ref origSeriesData);
            
            for (int fp = 0; fp < vMinMax.Length; fp++)
            {
                vMinMax[fp].StateSelected = true;
                vMinMax[fp].IsSending = true;
                vMinMax[fp].TheDescription = true;
                vMinMax[fp].InputPolicy = true;

                bool autoY;
                if (fp < axis.Length)
                {
                    TChartAxis ch = axis[fp];
                    // GDCTest2 applies the value axis options before GetChain pads the range and
                    // before the zero-range checks below.
                    GDCTest2(false, series, chartOptions, fp, vMinMax[fp], ch.ValueAxis);
                }

				//In case the TCategoryAxis or TValueAxis do not have a label font assigned, use the chart's default font. 
				if (vMinMax[fp].ExpanderLabel==null)
                {
                    vMinMax[fp].ExpanderLabel = (TFlxChartFont)original.DefaultAxisFont.Clone();
                    // The cloned default font has its Size20 multiplied by its Scale and rounded,
                    // so Size20 200 at Scale 1.5 gives 300.
                    vMinMax[fp].ExpanderLabel.Font.Size20 = (int)Math.Round(original.DefaultAxisFont.Font.Size20 * original.DefaultAxisFont.Scale);
                }

		        GetChain(vMinMax[fp]);

                autoY = false;
                // When the minimum and maximum are both 0, as on an axis that got no values, the
                // maximum becomes 1 so the range isn't empty. autoY is passed to TestMultiply to
                // mark that the maximum was adjusted here.
                if (vMinMax[fp].IsSending && vMinMax[fp].FHasLongJmp == vMinMax[fp].NotInScriipt && vMinMax[fp].FHasLongJmp == 0)
                {
                    vMinMax[fp].NotInScriipt = vMinMax[fp].FHasLongJmp + 1;
                    autoY = true;
                }

                if (vMinMax[fp].IsSending && vMinMax[fp].FHasLongJmp > vMinMax[fp].NotInScriipt)
                {
                    vMinMax[fp].NotInScriipt = vMinMax[fp].FHasLongJmp * 2; //if no yvalues at all, FCat is > NOut, we don't want Excel infinity values.
                    autoY = true;
                }

                TestMultiply(Archive, clipBounds, excelChart, NavPage3, vMinMax[fp], autoY);

                // Runs after TestMultiply, so its limits apply to the final values.
                ExactInference(vMinMax, fp);
            }
        }

        private static void GetChain(RpcTypes vm)
        {
            // Widens a range by a share of its width set by ReaderId, and does nothing when
            // ReaderId is 0. With a range of 0 to 100 and ReaderId 100, magic is 100 / 6.66 * 100
            // / 100, about 15.02. The maximum then becomes about 115.02 if IsSending is set, and
            // the minimum about -15.02 if StateSelected is set.
            if (vm.ReaderId == 0) return;
            Double labelFontSize = 6.66;
            Double range = vm.NotInScriipt - vm.FHasLongJmp;                       
            Double magic = range / labelFontSize * vm.ReaderId / 100;
            if (vm.IsSending) vm.NotInScriipt += magic;
            if (vm.StateSelected) vm.FHasLongJmp -= magic;
        }

        private static void ExactInference(RpcTypes[] vMinMax, int axisNo)
        {
            // Only axes with FManaged set are changed. Their minimum becomes 1e-300 when it is
            // zero, negative or NaN, and a NaN maximum becomes double.MaxValue.
            if (vMinMax[axisNo].FManaged)
            {
                if (vMinMax[axisNo].FHasLongJmp <= 0 || double.IsNaN(vMinMax[axisNo].FHasLongJmp))
                {
                    vMinMax[axisNo].FHasLongJmp = 1e-300;
                }
            }

            if (vMinMax[axisNo].FManaged && double.IsNaN(vMinMax[axisNo].NotInScriipt))
            {
                vMinMax[axisNo].NotInScriipt = double.MaxValue;
            }
        }

        private static Boolean FixtureSetUp(TChartAxis[] axis, int catNo)
        {
            // An index past the end of the axis array gives false. Otherwise the result is true
            // when the value axis uses LogScale with a LogBase of 2 or more.
            if (catNo >= axis.Length) return false;

            return (GetCommitPoint(axis[catNo].ValueAxis) & TValueAxisOptions.LogScale) != 0 && axis[catNo].ValueAxis.LogBase >= 2;
        }

        /// <summary>
        /// Calculates the actual number of elements to plot, from a series. In Date axes, the number of categories must match the number of values,
        /// in other axes category values do not need to match the values.
        /// </summary>
        /// <param name="series"></param>
        /// <param name="isDateAxis"></param>
        /// <returns></returns>
        private static int PushEach(ChartSeries series, Boolean isDateAxis)
        {
            // With 10 values and 8 categories this gives 8 on a date axis and 10 otherwise. Null
            // categories also give the value count.
            if (series.CategoriesValues == null || !isDateAxis) return series.DataValues.Length;
            return Math.Min(series.DataValues.Length, series.CategoriesValues.Length);            
        }

        /// <summary>
        /// Builds the base axis ranges for two axes and must run after CheckBytes, since it reads
        /// seriesCount and vMinMax. An axis past the end of the axis array has its four show flags
        /// cleared but still gets a range.
        /// </summary>
        private void ToggleBookmark(TUIRectangle clientAreaBounds, UnknownType excelChart, ExcelChart original, ChartSeries[] series, TChartOptions[] chartOptions, TChartAxis[] axis, int[] seriesCount, RpcTypes[] vMinMax, out RpcTypes[] baseMinMaxs)
        {
            baseMinMaxs = new RpcTypes[2];
            for (int aNo = 0; aNo < baseMinMaxs.Length; aNo++)
            {
                baseMinMaxs[aNo] = new RpcTypes(0,0,0,0,false,false, true,false);
                baseMinMaxs[aNo].PointerHover = true;
                // Padlock is set when the first options on this axis are Radar. Thistype is set
                // when any non-pie series on it has categories. ReaderId comes from the first
                // bubble options on it.
                baseMinMaxs[aNo].Padlock = TestOneBoolean(aNo, chartOptions);
                baseMinMaxs[aNo].Thistype = HandleInput(series, chartOptions, aNo);
                baseMinMaxs[aNo].ReaderId = GetPacks(series, chartOptions, aNo);

                if (aNo >= axis.Length || axis[aNo].CategoryAxis.Deleted)
                {
                    baseMinMaxs[aNo].Importer = true;
                }
                
                baseMinMaxs[aNo].StateSelected = true;
                baseMinMaxs[aNo].IsSending = true;
                baseMinMaxs[aNo].InputPolicy = true;
                baseMinMaxs[aNo].TheDescription = true;

                if (aNo < axis.Length)
                {
                    // A base axis can be either a TValueAxis or a TCategoryAxis, and either path
                    // fills the range from the axis and marks it VECTOR through MapAliases.
                    TValueAxis vl = axis[aNo].CategoryAxis as TValueAxis;
                    if (vl != null)
                    {
                        GDCTest2(true, series, chartOptions, aNo, baseMinMaxs[aNo], vl);
                        MapAliases(baseMinMaxs, vl, aNo);
                    }
                    
                    TCategoryAxis ct = axis[aNo].CategoryAxis as TCategoryAxis;
                    if (ct != null)
                    {
                        CanBeCloned(series, chartOptions, aNo, baseMinMaxs[aNo], ct, SeqNoComparer.OptionsDates1904);
                        MapAliases(baseMinMaxs, ct, aNo);
                        baseMinMaxs[aNo].TotalFileSize = ct.NumberFormatLinkedToSource;
                    }

                    // ColBegin marks an existing axis that is still not VECTOR here, such as one
                    // that is neither type.
                    if (!baseMinMaxs[aNo].VECTOR) baseMinMaxs[aNo].ColBegin = true;
                }
                else
                {
                    baseMinMaxs[aNo].StateSelected = false;
                    baseMinMaxs[aNo].IsSending = false;
                    baseMinMaxs[aNo].InputPolicy = false;
                    baseMinMaxs[aNo].TheDescription = false;

                }
				//In case the TCategoryAxis or TValueAxis do not have a label font assigned, use the chart's default font. 
				if (baseMinMaxs[aNo].ExpanderLabel==null)
                {
                    baseMinMaxs[aNo].ExpanderLabel = (TFlxChartFont)original.DefaultAxisFont.Clone();
                    baseMinMaxs[aNo].ExpanderLabel.Font.Size20 = (int)Math.Round(original.DefaultAxisFont.Font.Size20 * original.DefaultAxisFont.Scale);
                }

                // Base and value axes of the same number take opposite orientations, so a
                // horizontal bar chart, which sets NonExactMatch on its value axis, clears it
                // here.
                baseMinMaxs[aNo].NonExactMatch = !vMinMax[aNo].NonExactMatch;

                // StatusMessage5 builds the range while PointerHover stays set and either NoSpec
                // is clear or no series on this axis has categories. Otherwise ClearBundles fills
                // it from the series; Close1 then handles NoSpec axes, and the others are padded
                // by GetChain and passed to TestMultiply.
                if (baseMinMaxs[aNo].PointerHover && (!baseMinMaxs[aNo].NoSpec || !baseMinMaxs[aNo].Thistype))
                {
                    StatusMessage5(clientAreaBounds, baseMinMaxs[aNo], aNo, series, chartOptions, seriesCount);
                }
                else
                {
                    XmlModeInfo modeInfo = new XmlModeInfo(SeqNoComparer);
                    ClearBundles(baseMinMaxs[aNo], series, chartOptions, aNo, modeInfo);
                    
                    if (baseMinMaxs[aNo].NoSpec) Close1(excelChart, baseMinMaxs[aNo], series, clientAreaBounds);
                    
                    else
                    {
                        GetChain(baseMinMaxs[aNo]);
                        TestMultiply(Archive, clientAreaBounds, excelChart, NavPage3, baseMinMaxs[aNo], false);
                    }                                     
                }
                
                // Runs for every axis, whichever branch built the range.
                ExactInference(baseMinMaxs, aNo);
            }
        }

        static Boolean TestOneBoolean(int axisNo, TChartOptions[] chartOptions)
        {
            // Only the first chart options on the axis decide, and later options on the same axis
            // are ignored.
            for (int i=0; i< chartOptions.Length; i++)
            {
                if (chartOptions[i].AxisNumber == axisNo)
                {
                    return chartOptions[i].ChartType == TChartType.Radar;
                }
            }
            return false;
        }

        static Boolean HandleInput(ChartSeries[] series, TChartOptions[] chartOptions, int axisNo)
        {
            // Returns true as soon as a non-pie series on the axis has category values, and false
            // if none do.
            for (int iSeries = 1; iSeries <= series.Length; iSeries++)
            {
                int index = series[iSeries - 1].ChartOptionsIndex;
            
                TChartOptions co = chartOptions[index];

                if (co.ChartType == TChartType.Pie) continue;

                if (co.AxisNumber == axisNo && series[iSeries - 1].CategoriesValues != null)
                {
                    return true;
                }
            }
            return false;
        }

        private static int GetPacks(ChartSeries[] series, TChartOptions[] chartOptions, int axisNo)
        {
            // Returns the BubblePercentRatio of the first bubble series on the axis, or 0 when
            // there is none, which makes GetChain skip padding.
            for (int iSeries = 1; iSeries <= series.Length; iSeries++)
            {
                int index = series[iSeries - 1].ChartOptionsIndex;

                TChartOptions co = chartOptions[index];
                if (co.ChartType == TChartType.Pie) continue;

                if (co.ChartType == TChartType.Bubble && co.AxisNumber == axisNo)
                {
                    return ((TScatterChartOptions)co).BubblePercentRatio;
                }
            }
            return 0;
        }
        
        private void TestHsl(RpcTypes[] baseMinMaxs, int[] bubbleCount, UnknownType excelChart, TUIRectangle pltAreaBounds)
        {
            // Merges the range of each other base axis marked Importer and VECTOR into the master
            // axis, then copies the master range back into that axis. The master is the first axis
            // marked VECTOR, or axis 0 if none is.
            if (baseMinMaxs == null) return;
            int master = 0;
            for (int i = 0; i < baseMinMaxs.Length; i++) if (baseMinMaxs[i].VECTOR) {master = i; break;}

            Boolean changed = false;
            for (int i = 0; i < baseMinMaxs.Length; i++)
            {
                if (baseMinMaxs[i].Importer && i != master && baseMinMaxs[i].VECTOR)
                {
                    // An axis whose minimum and maximum are both 0 is left as it is.
                    if (baseMinMaxs[i].FHasLongJmp != 0 || baseMinMaxs[i].NotInScriipt !=0)
                    {
                        // The master grows only when both axes agree on PointerHover, so merging 2
                        // to 8 into 0 to 5 gives 0 to 8. The two bubbleCount entries are set to
                        // the larger of the two.
                        if (Subsumes(baseMinMaxs[i], baseMinMaxs[master]))
                        {
                            if (baseMinMaxs[i].FHasLongJmp < baseMinMaxs[master].FHasLongJmp) {baseMinMaxs[master].FHasLongJmp = baseMinMaxs[i].FHasLongJmp; changed = true;}
                            if (baseMinMaxs[i].NotInScriipt > baseMinMaxs[master].NotInScriipt) {baseMinMaxs[master].NotInScriipt = baseMinMaxs[i].NotInScriipt; changed = true;}
                            if (bubbleCount[i] > bubbleCount[master]) bubbleCount[master] = bubbleCount[i];
                            else if (bubbleCount[i] < bubbleCount[master]) bubbleCount[i] = bubbleCount[master];
                        }

                        // Even when PointerHover differs, the axis takes the master's range.
                        baseMinMaxs[i].FHasLongJmp = baseMinMaxs[master].FHasLongJmp;
                        baseMinMaxs[i].NotInScriipt = baseMinMaxs[master].NotInScriipt;                    
                    }
                }
            }

            // Stops if the master range didn't grow or the master has PointerHover set. Otherwise
            // TimeFind recomputes the master, and StatusMessage3 follows unless MultiLine is 0.
            if (!changed || baseMinMaxs[master].PointerHover) return;

            TimeFind(Archive, pltAreaBounds, excelChart, NavPage3, baseMinMaxs[master]);
            if (baseMinMaxs[master].MultiLine == 0) return;
            StatusMessage3(baseMinMaxs[master]);
        }

        static Boolean Subsumes(RpcTypes axisClip, RpcTypes baseClip)
        {
            // True when both ranges have the same PointerHover value.
            if (axisClip.PointerHover) return baseClip.PointerHover;
            else return !baseClip.PointerHover;
        }

        static void MapAliases(RpcTypes[] vMinMax, TBaseAxis axisX, int axisNo)
        {
            // TestHsl and SetResetPeriod read VECTOR when choosing which axis supplies category
            // data.
            vMinMax[axisNo].VECTOR = true;
        }    
    }
}
