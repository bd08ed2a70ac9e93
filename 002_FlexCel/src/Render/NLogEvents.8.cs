/*
 * Renders one area or line series of a chart, plus per-category extras that span several series.
 * AddEffect turns a series' values into screen points, places data labels and error bars, then
 * either fills a polygon (stepped) or draws line segments. It hands its points back through
 * stepPosition so the next stacked area can close against them. Across calls it also fills an
 * AndMatcher: TestBookmark keeps the highest and lowest point per category, and two point
 * snapshots plus the category width are stored. TestAddRange (hi-lo lines) and CreateWriter
 * (up/down bars) then draw from what AddEffect gathered.
 */
using System;
using System.Drawing.Text;
using FlexCel.Core;
using FlexCel.Render;
using System.Globalization;
using FlexCel.XlsAdapter;

namespace FlexCel.Render
{
    internal partial class NLogEvents: PortableServer
    {
        #region Draw

        /// <summary>
        /// Merges one series' points into the running per-category extremes. ActualName keeps the
        /// point with the smallest Y (highest on screen) and Temporary the one with the largest. A
        /// true WButton entry means the category has no recorded point yet, so the next valid point
        /// is taken unconditionally and the flag is cleared; HasScopes marks points of this series
        /// to skip. Example: Y values 120 then 80 for category 0 leave ActualName[0].Y = 80 and
        /// Temporary[0].Y = 120.
        /// </summary>
        private void TestBookmark(TPointF[] p, AndMatcher info, bool[] HasScopes, TChartDropBars dropBars)
        {
            if (p == null || p.Length == 0)
                return;

            // On the first call, categories flagged in HasScopes start as unrecorded; without
            // flags every entry starts false and is compared against the existing extreme arrays.
            if (info.WButton == null)
            {
                if (HasScopes == null)
                    info.WButton= new bool[p.Length];
                else
                    info.WButton = (bool[])HasScopes.Clone();
            }

            ReadFatSection(ref info.Temporary, p);
            ReadFatSection(ref info.ActualName, p);
            // Grows the flag array so indexing by HasScopes and by p stays in range; the new
            // entries are false.
            if (HasScopes != null && info.WButton.Length < HasScopes.Length)
            {
                var tmp = new bool[HasScopes.Length];
                Array.Copy(info.WButton, 0, tmp, 0, info.WButton.Length);
                info.WButton = tmp;
            }

            if (info.WButton.Length < p.Length)
            {
                var tmpRemove = new bool[p.Length];
                Array.Copy(info.WButton, 0, tmpRemove, 0, info.WButton.Length);
                info.WButton = tmpRemove;
            }

            // Kept so TestAddRange can find the hi-lo line format.
            info.SutProvider = dropBars;
            for (int i = 0; i < p.Length; i++)
            {
                if (HasScopes == null || !HasScopes[i])
                {
                    if (info.WButton[i] || p[i].Y < info.ActualName[i].Y)
                    {
                        info.ActualName[i].Y = p[i].Y;
                        info.ActualName[i].X = p[i].X;
                    }

                    if (info.WButton[i] || p[i].Y > info.Temporary[i].Y)
                    {
                        info.Temporary[i].Y = p[i].Y;
                        info.Temporary[i].X = p[i].X;
                    }

                    info.WButton[i] = false;
                }
            }

        }

        /// <summary>
        /// Draws a hi-lo line per category from the highest to the lowest recorded point, using the
        /// HiLoLines format of the drop bars remembered by TestBookmark.
        /// </summary>
        private void TestAddRange(TraceModule g, AndMatcher info, UserCast cache, UserCast view)
        {
            if (info.SutProvider == null ||  info.SutProvider.HiLoLines == null)
                return;
            // The three per-category arrays are indexed together below, so any length mismatch
            // skips drawing entirely.
            if (info.ActualName.Length != info.Temporary.Length)
                return;
            if (info.ActualName.Length != info.WButton.Length)
                return;

            using (TUIPen aPen = OutlineParams(info.SutProvider.HiLoLines, InsideBehavior.Unauthorized, false))
            {
                for (int i = 0; i < info.Temporary.Length; i++)
                {
                    // Categories that never received a point keep their flag and get no line.
                    if (!info.WButton[i])
                        g.StartListener(cache, view, aPen, info.ActualName[i].X, info.ActualName[i].Y, info.Temporary[i].X, info.Temporary[i].Y);
                }
            }
        }

        /// <summary>
        /// Draws up/down bars: one rectangle per category between the opening points (StdOutStream)
        /// and closing points (InsertOrMerge) stored by AddEffect. Categories flagged in
        /// Percentile, where either snapshot had a gap, are skipped.
        /// </summary>
        private void CreateWriter(TraceModule g, AndMatcher info, UserCast cache, UserCast view)
        {
            if (info.SutProvider == null)
                return;
            if (info.StdOutStream == null ||  info.InsertOrMerge == null)
                return;

            for (int i = 0; i < info.StdOutStream.Length; i++)
            {
                if (info.Percentile == null || !info.Percentile[i])
                {
                    // Running past the closing snapshot also stops drawing all remaining
                    // categories.
                    if (i >= info.InsertOrMerge.Length)
                        return;
                    // Screen Y grows downward, so an opening point below the closing one means the
                    // value rose, and the up bar format applies.
                    bool positive = info.StdOutStream[i].Y > info.InsertOrMerge[i].Y;
                    TChartOneDropBar bar = positive ? info.SutProvider.UpBar : info.SutProvider.DownBar;
                    if (bar != null)
                    {
                        // Half the bar width is the category width saved in CryptoPassword divided
                        // by (1 + gap%) and then by 2. Example: width 60 and GapWidth 150 give 60
                        // / 2.5 / 2 = 12, so the bar spans 24 units.
                        double barWidth =  info.CryptoPassword / (1 + bar.GapWidth / 100d) / 2;
                        #region Draw
                        // Horizontally the bar runs from the opening X minus the half width to the
                        // closing X plus it; vertically it covers both Ys, whichever is higher.
                        TUIRectangle area = TUIRectangle.FromLTRB(info.StdOutStream[i].X - barWidth, Math.Min(info.StdOutStream[i].Y, info.InsertOrMerge[i].Y), info.InsertOrMerge[i].X + barWidth, Math.Max(info.StdOutStream[i].Y, info.InsertOrMerge[i].Y));

                        InsideBehavior position = positive ? InsideBehavior.AboveVisibleHigh : InsideBehavior.BelowVisibleLow;

                        using (TUIPen aPen = OutlineParams(bar.Frame.LineOptions, position, false))
                        using (TUIBrush aBrush = TestOneMaxKey(g.GoodXri, Conflict, area, bar.Frame.FillOptions, position, ExplicitRole, false))
                        {
                            g.ToSnakeCase(cache, view, aPen, aBrush, area.X, area.Y, area.Width, area.Height);
                        }
                        #endregion
                    }
                }
            }
        }
        #endregion

        #region DataLabels

        /// <summary>
        /// Places one data label at point pos. It resolves the effective position, then sets the
        /// anchor rectangle and the EndColumnKey and Lifetime fields. AddEffect passes its stepped
        /// flag as reversed, and the category- and value-axis SdkVersion flags as r1 and r2.
        /// </summary>
        private static void SetAssign(ReadProcessor dl, TPointF pos, TUIRectangle actualChartArea, TUIRectangle areaPlot, TUIRectangle rPlotArea, bool reversed, double barHeight, bool r1, bool r2)
        {
            TDataLabelPosition position = dl.VirtualMethod.LabelOptions.Position;
            // A reversed label left at the enum's default position goes to Center.
            if (reversed && position == default(TDataLabelPosition))
                position = TDataLabelPosition.Center;

            // r1 mirrors horizontally by swapping Left and Right, and r2 mirrors vertically by
            // swapping Above and Below; the signs below flip offsets the same way.
            if (r1)
            {
                if (position == TDataLabelPosition.Right)
                    position = TDataLabelPosition.Left;
                else if (position == TDataLabelPosition.Left)
                    position = TDataLabelPosition.Right;
            }

            if (r2)
            {
                if (position == TDataLabelPosition.Below)
                    position = TDataLabelPosition.Above;
                else if (position == TDataLabelPosition.Above)
                    position = TDataLabelPosition.Below;
            }

            double hSign = r1 ? -1 : 1;
            double vSign = r2 ? -1 : 1;

            switch (position)
            {
                // Sets the default placement first, then lets ConfigB.SetAnchor compute the final
                // anchor from the chart area, plot areas, the current anchor's SummaryTypes and
                // the mirroring signs.
                case TDataLabelPosition.Any:
                    IdentityTest1(reversed, barHeight, dl, pos, r1, hSign);
                    dl.UnsafeScope = ConfigB.SetAnchor(actualChartArea, areaPlot, rPlotArea, CreateMany(dl.UnsafeScope.SummaryTypes), dl.VirtualMethod, hSign, vSign, false);
                    break;

                case TDataLabelPosition.Center:
                    // A reversed label drops by half the bar height. Example: barHeight 40 moves a
                    // label at Y 100 to Y 120.
                    double offset = reversed ? barHeight : 0;
                    dl.UnsafeScope = new CodeAction(new TUIRectangle(pos.X, pos.Y + offset / 2, 0, 0));
                    dl.EndColumnKey = Customer.Persist;
                    dl.Lifetime = UpdateHelper.Isinst;
                    break;

                case TDataLabelPosition.Above:
                    // Above, Below, Left and Right use fixed offsets of 5 units from the point,
                    // each as a zero-size rectangle at the target spot.
                    dl.UnsafeScope = new CodeAction(new TUIRectangle(pos.X, pos.Y - 5, 0, 0));
                    dl.EndColumnKey = Customer.Persist;
                    dl.Lifetime = UpdateHelper.CommitCountCmd;
                    break;

                case TDataLabelPosition.Below:
                    dl.UnsafeScope = new CodeAction(new TUIRectangle(pos.X, pos.Y + 5, 0, 0));
                    dl.EndColumnKey = Customer.Persist;
                    dl.Lifetime = UpdateHelper.AllVersions;
                    break;

                    
                case TDataLabelPosition.Left:
                    dl.UnsafeScope = new CodeAction(new TUIRectangle(pos.X - 5, pos.Y, 0, 0));
                    dl.EndColumnKey = Customer.AttributeUsage;
                    dl.Lifetime = UpdateHelper.Isinst;
                    break;


                case TDataLabelPosition.Right:
                    dl.UnsafeScope = new CodeAction(new TUIRectangle(pos.X + 5, pos.Y, 0, 0));
                    dl.EndColumnKey = Customer.ResponseTo;
                    dl.Lifetime = UpdateHelper.Isinst;
                    break;

                default:
                    // Any other position gets the default placement.
                    IdentityTest1(reversed, barHeight, dl, pos, r1, hSign);
                    break;

            }
        }

        /// <summary>
        /// Default label placement. Reversed labels sit half the bar height below the point with no
        /// horizontal pad. Others sit 5 units right of it, or 5 units left when r1 mirrors it
        /// (hSign -1). The alignment is Persist for reversed labels, AttributeUsage when mirrored,
        /// and ResponseTo otherwise.
        /// </summary>
        private static void IdentityTest1(bool reversed, double barHeight, ReadProcessor dl, TPointF pos, bool r1, double hSign)
        {
            double offset = reversed ? barHeight : 0;
            double pad = reversed ? 0 : 5 * hSign;
            dl.UnsafeScope = new CodeAction(new TUIRectangle(pos.X + pad, pos.Y + offset / 2, 0, 0));

            if (reversed)
                dl.EndColumnKey = Customer.Persist;
            else if (r1)
                dl.EndColumnKey = Customer.AttributeUsage;
            else
                dl.EndColumnKey = Customer.ResponseTo;

            dl.Lifetime = UpdateHelper.Isinst;
        }
        #endregion

        #region drawAreaBar
        /// <summary>
        /// Computes and draws one series. Each category i becomes a point p[ip]; zone records which
        /// category each slot came from (-1 if unused), and nan flags slots left as gaps. barSum
        /// accumulates stacked totals per category across series. stepPosition brings in the
        /// previous area's outline and carries this one's out, and fill caches category values
        /// between calls.
        /// </summary>
        private void AddEffect(ExcelChart parentChart, ChartSeries series, TraceModule g, TUIRectangle plotArea, TAreaLineChartOptions csto1, UserCast userHeaders,
    UserCast valueAxis, bool stepped, int count, double[] barSum, ref TPointF[] stepPosition, LiHSimulation dataLabels, AndMatcher info, bool get3DOptions,  bool canHide, ToggleSwitch orderMgr,
            ref object[] fill)
        {
            if (series == null || series.DataValues == null)
                return;

            TBaseObjectRenderer d = null;
            // In SentBytesTotal mode, X positions come from category values through a
            // TBaseObjectRenderer. If there are no values, or GetFloatValue fails while
            // MethodCalls is set, the mode is switched off on userHeaders itself, so later series
            // also use evenly spaced categories.
            if (userHeaders.SentBytesTotal)
            {
                if (fill == null)
                    fill = series.CategoriesValues;

                d = new TBaseObjectRenderer(Conflict);
                if (fill == null || (!d.GetFloatValue(series, userHeaders.DrainSessions, fill) && userHeaders.MethodCalls))
                {
                    userHeaders.SentBytesTotal = false;
                    d = null; 
                }
            }

            double width = plotArea.Width;
            double height = plotArea.Height;

            // ME is 1 when points sit in the middle of categories and 0 when they sit on the
            // category edges.
            int ME = NamedRegister1(userHeaders);
            // Reserves extra slots. A stepped area needs two closing baseline points, and one
            // stacked on a previous area needs count - 2 more so the previous outline can be
            // appended reversed. Example: count 5 gives 7 slots, or 10 when stacked.
            int stepped2 = stepped ? 1 : 0;
            int stepped3 = 0;
            if (stepped && csto1.IsStacked() && stepPosition != null)
                stepped3 = count - 2;

            bool[] nan = null;

            TPointF[] p = new TPointF[count + stepped2 * 2 + stepped3];
            int[] zone = new int[p.Length];
            for (int ii = 0; ii < zone.Length; ii++)
                zone[ii] = -1;

            int j = 0;
            // Seeded inverted so that with no points min < max fails and the fill area falls back
            // to the whole plot; otherwise they end as the topmost and bottommost point Y.
            double max = plotArea.Top;
            double min = plotArea.Bottom;
            bool get3DOptions2 = false;

            // Category width. Example: width 300 and count 5 give 60 with ME 1 (points at 30, 90,
            // ...) and 75 with ME 0 (points at 0, 75, ..., 300).
            int nn = count - (1 - ME);
            if (nn < 1) nn = 1;

            double xSquash = width / nn;
            bool notStacked = !csto1.IsStacked();
            for (int i = 0; i < count; i++)
            {
                // j counts slots used so far. A category skipped without j++ leaves no slot, so
                // the polygon or line joins its neighbours.
                int ip = d == null ? j : d.AppendChild(i);

                double z = 0;
                double z2 = 0;
                if (i < series.DataValues.Length && (!userHeaders.SentBytesTotal || series.CategoriesValues == null || i < series.CategoriesValues.Length))
                {
                    // Unstacked line series drop values that Announce flags entirely.
                    if (!stepped && notStacked && Announce(series.DataValues[i]))
                        continue;

                    bool treatAsZero = false;
                    if (notStacked)
                    {
                        if (series.DataValues[i] == null || Announce(series.DataValues[i]))
                        {
                            // For empty cells, Interpolated skips the point so neighbours connect,
                            // NotPlotted keeps a flagged slot to break the line, and any other
                            // setting plots the cell as zero.
                            switch (parentChart.PlotEmptyCells)
                            {
                                case TPlotEmptyCells.Interpolated:
                                    continue;

                              
                                case TPlotEmptyCells.NotPlotted:
                                    if (nan == null) nan = new bool[p.Length];
                                    nan[ip] = true;
                                    j++;
                                    continue;
                            }
                            treatAsZero = true;
                        }
                    }
                    
                    if (!treatAsZero && series.DataValues[i] is double)
                    {
                        z2 = Convert.ToDouble(series.DataValues[i], CultureInfo.CurrentCulture);
                        // z is the value mapped through the value axis; non-finite results become
                        // gaps.
                        z = valueAxis.TransformBlock(z2);
                        if (double.IsNaN(z) || double.IsInfinity(z))
                        {
                            nan ??= new bool[p.Length];

                            nan[ip] = true;
                            j++;
                            continue;
                        }
                    }
                }
                else if (notStacked)
                {
                    switch (parentChart.PlotEmptyCells)
                    {
                        case TPlotEmptyCells.Interpolated:
                            continue;

                        case TPlotEmptyCells.NotPlotted:
                            if (nan == null) nan = new bool[p.Length];
                            nan[ip] = true;
                            j++;
                            continue;
                    }
                }


                // y2 is the stack below this series. With valueAxis.Opcode the raw sum is mapped,
                // so barSum holds raw values; otherwise barSum holds pixel heights and is
                // subtracted. Example: MaxValueCount 100, Duration 0, height 200, z 30 and y2 40
                // give y = 70 * 2 - 40 = 100.
                double y2 = barSum == null ? 0 : barSum[i];
                double y;
                if (y2 != 0 && valueAxis.Opcode)
                {
                    y = (valueAxis.MaxValueCount - valueAxis.TransformBlock(z2 + y2)) * height / (valueAxis.MaxValueCount - valueAxis.Duration);
                    if (double.IsNaN(y) || double.IsInfinity(y))
                    {
                        nan ??= new bool[p.Length];

                        nan[ip] = true;
                        j++;
                        continue;
                    }
                }
                else
                    y = (valueAxis.MaxValueCount - z) * height / (valueAxis.MaxValueCount - valueAxis.Duration) - y2;

                if (userHeaders.SentBytesTotal)
                {
                    // Without a numeric category value the point is skipped and its slot left
                    // unfilled.
                    if (fill == null || i >= fill.Length || !(fill[i] is double))
                        continue;
                    double xx = d.ReadTypeID((double)fill[i], userHeaders.DrainSessions);
                    
                    // Without positive CustomKeys the point goes to the plot's horizontal centre.
                    if (d.CustomKeys > 0)
                    {
                        p[ip].X = ValidateUser(plotArea.Left, userHeaders, d, width, ME, ref xSquash, xx);
                    }
                    else
                        p[ip].X = (plotArea.Left + plotArea.Right) / 2;
                }
                else
                    p[ip].X = plotArea.Left + (i + ME / 2d) * xSquash;

                p[ip].Y = plotArea.Top + y;
                zone[ip] = i;

               
                #region DataLabels
              

                // A per-point label is repositioned in place. Otherwise the series default label
                // (index -1) is copied into a new label for this point and stored with
                // GetMethodSpec.
                if (dataLabels != null)
                {
                    var dl = dataLabels[i];
                    bool custom = dl != null;
                    if (!custom)
                        dl = dataLabels[-1];

                    if (dl != null && !dl.VirtualMethod.LabelOptions.Deleted)
                    {
                        // Pixel height of the value, used for the half-bar offset of reversed
                        // labels.
                        double barHeight = z * height / (valueAxis.MaxValueCount - valueAxis.Duration);
                        
                        TUIRectangle thinBarArea = EnumMemberRefs(valueAxis.NativeColor, ref plotArea, new TUIRectangle(0, plotArea.Top + y, 0, barHeight), z >= 0);

                        bool editing3;
                        ChartLineOptions line;
                        SaveLayouts(dataLabels, dl, out editing3, out line);

                        if (custom)
                        {
                            SetAssign(dl, p[ip], g.Minimum, g.GetModules, plotArea, stepped, thinBarArea.Height, userHeaders.SdkVersion, valueAxis.SdkVersion);
                            dl.StaticField = userHeaders;
                            dl.Remove = valueAxis;
                            dl.PtMinTrackSize = editing3;
                            dl.InternalIpJson = line;
                            dl.FakeDnsIpsJson = p[ip];
                        }
                        else
                        {
                            var l = new ReadProcessor(TUIRectangle.Empty, dl.VirtualMethod, 0, editing3, line);
                            SetAssign(l, p[ip], g.Minimum, g.GetModules, plotArea, stepped, thinBarArea.Height, userHeaders.SdkVersion, valueAxis.SdkVersion);
                            dataLabels.GetMethodSpec(i, l);
                            l.StaticField = userHeaders;
                            l.Remove = valueAxis;
                            l.FakeDnsIpsJson = p[ip];
                        }
                    }
                }
                #endregion

                if (p[ip].Y < min)
                    min = p[ip].Y;

                if (p[ip].Y > max)
                    max = p[ip].Y;

                j++;

                // Adds to the stack in the same unit used for y2 above.
                if (barSum != null)
                {
                    if (valueAxis.Opcode)
                        barSum[i] += z2;
                    else
                        barSum[i] += z * height / (valueAxis.MaxValueCount - valueAxis.Duration);
                }

                // Any point with its own format forces IsInvocable to draw segment by segment.
                if (FormatValue(csto1.ChangeColorsOnEachSeries, series.Options[i]))
                    get3DOptions2 = true;
            }

            // Some categories produced no point. Lines are shortened to the used slots. Stepped
            // areas keep their fixed layout: empty slots take the last placed point (or slot 0),
            // so the closing points stay at index count.
            if (j < p.Length)
            {
                if (!stepped)
                {
                    var temp = new TPointF[j];
                    Array.Copy(p, 0, temp, 0, temp.Length);
                    p = temp;
                }
                else
                {
                    for (int i = j; i < count; i++)
                    {
                        int ec = j > 0 ? j - 1 : 0;
                        p[i] = p[ec];
                    }
                }
            }


            // Lines get error bars before the line is drawn; stepped areas get them after the
            // fill, further down.
            if (!stepped)
                    GetMsgTypeId(plotArea, userHeaders, valueAxis, g, p, nan, series.HorizontalErrorBars, series.VerticalErrorBars, zone);
                
            

            // Series-level format (index -1), used for the series pen and the area brush.
            MixinsFixture businessType2 = ReduceFunc.MergeTo(csto1, -1, series);
            
            using (TUIPen fPen = BoolBasic(csto1, csto1.SeriesOptions, businessType2.SelectForLock, businessType2.AudioGreeting, businessType2.Declare, stepped, businessType2.Editing)) 
            {
                if (stepped)
                {
                    // For a stacked area, the previous series' points are appended in reverse, so
                    // the polygon's lower edge follows the area below. Example: count 5 puts
                    // stepPosition[4]..[0] into p[5]..p[9].
                    if (csto1.IsStacked() && stepPosition != null)
                    {
                        for (int i = count - 1; i>=0; i--)
                        {
                            p[count +count - 1 - i].X = stepPosition[i]. 
                                X;

                            p[count + count - 1 - i].Y = stepPosition[i].Y;

                            if (stepPosition[i].Y < min)
                                min = stepPosition[i].Y;

                            if (stepPosition[i].Y > max)
                                max = stepPosition[i].Y;
                        }
                    }
                    else
                    {
                        // An unstacked area closes along the line where the value axis crosses
                        // (DefaultOffset): one point at the right and one at the left, inset by
                        // half a category when ME is 1.
                        double y = valueAxis.DefaultOffset;
                        p[count].X = plotArea.Right - ME * xSquash / 2;
                        p[count].Y = plotArea.Top + (valueAxis.MaxValueCount - y) * height / (valueAxis.MaxValueCount - valueAxis.Duration);

                        p[count + 1].X = plotArea.Left + ME * xSquash / 2;
                        p[count + 1].Y = p[count].Y;

                        if (p[count].Y < min)
                            min = p[count].Y;

                        if (p[count].Y > max)
                            max = p[count].Y;
                    }

                    // Returned to the caller so the next stacked series can close against this
                    // outline.
                    stepPosition = p;
                    TUIRectangle maxArea = plotArea;
                    // The brush area spans the points' vertical extent, so the fill fits the shape
                    // rather than the plot.
                    if (min < max)
                        maxArea = new TUIRectangle(plotArea.Left, min, plotArea.Width, max - min);

                    using (TUIBrush aBrush = WriteRID(g.GoodXri,Conflict, maxArea, csto1, csto1.SeriesOptions, businessType2.SelectForLock, businessType2.AudioGreeting, businessType2.Declare, ExplicitRole, businessType2.Editing))
                    {
                        Test1x0(g, userHeaders, valueAxis, fPen, aBrush, stepPosition, nan);
                    }
                }
                else
                {
                    // Draws the line, then hands the points and settings to orderMgr through a
                    // Target2.
                    IsInvocable(series, g, csto1, userHeaders, valueAxis, stepped, fPen, p, nan, get3DOptions2, d);
                    orderMgr.NewNonceRow(new Target2(series, p, csto1, userHeaders, valueAxis));
                }
            }

            if (stepped)
                GetMsgTypeId(plotArea, userHeaders, valueAxis, g, p, nan, series.HorizontalErrorBars, series.VerticalErrorBars, zone);

            if (csto1 != null && csto1.DropBars != null)
            {
                // Drop-bar drawing receives the points and the screen Y of the axis crossing.
                GetSchemaTable(g, p, csto1.DropBars, userHeaders, valueAxis, plotArea.Top + (valueAxis.MaxValueCount - valueAxis.DefaultOffset) * height / (valueAxis.MaxValueCount - valueAxis.Duration));
                if (info != null) TestBookmark(p, info, nan, csto1.DropBars);                

                if (info != null)
                {
                    info.CryptoPassword = xSquash; //Save it to know how to draw up/down bars.

                    // With get3DOptions this series becomes the opening set for CreateWriter's
                    // bars, and with canHide the closing set. Both are cloned because p is also
                    // kept in stepPosition and Target2.
                    if (get3DOptions)
                        info.StdOutStream = (TPointF[])p.Clone();

                    if (canHide)
                        info.InsertOrMerge = (TPointF[])p.Clone();

                    
                    // Gaps in either snapshot flag the category in Percentile, merged by OR, so
                    // CreateWriter skips it.
                    if (nan != null && ((get3DOptions || canHide)))
                    {
                        if (info.Percentile == null)
                            info.Percentile = (bool[])nan.Clone();
                        else
                        {
                            for (int i = 0; i < Math.Min(info.Percentile.Length, nan.Length); i++)
                                if (nan[i])
                                    info.Percentile[i] = true;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Leader-line settings come from the series default label, and only for positions IsInsert
        /// accepts; otherwise leader lines stay off with no style.
        /// </summary>
        private static void SaveLayouts(LiHSimulation dataLabels, ReadProcessor l, out bool editing3, out ChartLineOptions line)
        {
            editing3 = false;
            line = null;
            if (!IsInsert(l.VirtualMethod.LabelOptions.Position))
                return;


            var def = dataLabels[-1];
            if (def != null && def.VirtualMethod != null)
            {
                editing3 = def.VirtualMethod.LeaderLines;
                line = def.VirtualMethod.LeaderLineStyle;
            }
        }

        /// <summary>
        /// Places a point from its category value xx in SentBytesTotal mode. The width is split
        /// into CustomKeys + s units, where s is ME times the SearchWraps width, so points can be
        /// inset by half of s. xSquash becomes s units wide and flows back to the closing points
        /// and up/down bars. Example: width 300, CustomKeys 9 and s 1 give 30 per unit, and xx -
        /// OAuthPanel = 2 lands at left + 75.
        /// </summary>
        private static double ValidateUser(double left, UserCast userHeaders, TBaseObjectRenderer d, double width, int ME, ref double xSquash, double xx)
        {
            double s = ME * TBaseObjectRenderer.SearchWraps(userHeaders.DrainSessions);
            double barGap = width / (d.CustomKeys + s);
            xSquash= barGap * s;
            return left + (xx - d.OAuthPanel + s / 2) * barGap;

        }

        #endregion

        /// <summary>
        /// Returns 0 when userHeaders.ReceiveQueue exists and FindField is false, and 1 otherwise,
        /// including when ReceiveQueue is null.
        /// </summary>
        private static int NamedRegister1(UserCast userHeaders)
        {
            bool xyStep = false;
            if (userHeaders.ReceiveQueue != null && !FindField(userHeaders))
                xyStep = true;

            if (!xyStep)
                return 1;

            return 0;
        }



        /// <summary>
        /// True for multi-level labels (ComputeIndex) or when ValueAxisBetweenCategories is set;
        /// callers reach it only with ReceiveQueue non-null.
        /// </summary>
        private static bool FindField(UserCast userHeaders)
        {
            if (ComputeIndex(userHeaders)) return true;

            return userHeaders.ReceiveQueue.ValueAxisBetweenCategories;
        }

        /// <summary>
        /// Multi-level labels count only when enabled and when LanguageRow has more than one entry
        /// in its second dimension.
        /// </summary>
        private static bool ComputeIndex(UserCast userHeaders)
        {
            if (userHeaders.ReceiveQueue == null) return false;
            if (!userHeaders.ReceiveQueue.MultiLevelLabels) return false;
            if (userHeaders.LanguageRow == null || userHeaders.LanguageRow.GetLength(1) <= 1) return false;
            return true;
        }

        /// <summary>
        /// Fills the area polygon once when there are no gap flags, or otherwise once per run of
        /// consecutive unflagged points, each run closed by InvocableRule2.
        /// </summary>
        private void Test1x0(TraceModule g, UserCast userHeaders, UserCast csto1, TUIPen fPen, TUIBrush fBrush, TPointF[] p, bool[] pmn)
        {
            if (pmn == null)
            {
                g.StartOf(userHeaders, csto1,fPen, fBrush, p);
                return;
            }

            int i = 0;
            while (i < p.Length - 1)
            {

                int j = i+1;
                // A segment touching a gap starts no run, so step past it.
                if (pmn[i] || pmn[j])
                {
                    i++;
                    continue;
                }

                // Extends the run so that j ends at the first flagged slot or the end. Since i and
                // i + 1 are both unflagged, each run has at least two points; it can reach into
                // the unflagged closing points.
                while (j< p.Length && !pmn[j])
                    j++;

                if (j > i)
                {
                    var pr = InvocableRule2(p, i, j - 1);
                    g.StartOf(userHeaders, csto1, fPen, fBrush, pr);
                }

                i = j;
            }
        }

        /// <summary>
        /// Builds a closed polygon for points begin..end. A run reaching the array end already
        /// holds the closing points; it is copied, and its last two X values are set from p[end -
        /// 2] and the run's first point. A run inside the array gets two extra points under its
        /// last and first X, at the Ys of p's last two entries. Example: run 2..4 in 9 points gives
        /// p2, p3, p4, (p4.X, p7.Y), (p2.X, p8.Y).
        /// </summary>
        private TPointF[] InvocableRule2(TPointF[] p, int begin, int end)
        {

            TPointF[] tmp;
            if (end == p.Length - 1)
            {
                tmp = CtorBlank(p, begin, end);
                if (end - 2 >= 0)
                {
                    tmp[tmp.Length - 2].X = p[end- 2].X;
                    tmp[tmp.Length - 1].X = p[begin].X;
                }
                return tmp;
            }

            tmp = new TPointF[end - begin + 1 + 2];
            Array.Copy(p, begin, tmp, 0, end - begin + 1);
            if (tmp.Length > 2)
            {
                tmp[tmp.Length - 2] = new TPointF(tmp[tmp.Length - 3].X, p[p.Length - 2].Y);
                tmp[tmp.Length - 1] = new TPointF(tmp[0].X, p[p.Length - 1].Y);
            }
            return tmp;
        }

        /// <summary>
        /// Draws a line series. Without per-point formats or gaps, one GetJMCStatus call covers all
        /// points. Otherwise each segment i to i + 1 is drawn alone, skipping segments that touch a
        /// gap and using a pen for the end point's format when it has one.
        /// </summary>
        private void IsInvocable(ChartSeries series, TraceModule g, TChartOptions parentGroup, UserCast userHeaders, UserCast csto1, bool get3DOptions, TUIPen fPen, TPointF[] p, bool[] nan, 
            bool changedColors, TBaseObjectRenderer d)
        {
            ChartSeriesOptions mask = GetDefinition(parentGroup.SeriesOptions, series.Options, series.SeriesNumber);

            if (!changedColors && nan == null)
            {
                GetJMCStatus(g, fPen, p, nan, 0, p.Length - 1, mask, csto1, userHeaders);
                return;
            }



            int i = 0;
            while (i < p.Length - 1)
            {
                int j = i + 1;
                if (nan != null)
                {
                    if (nan[i] || nan[j])
                    {
                        i = i + 1;
                        continue;
                    }
                }

                var type2 = ReduceFunc.MergeTo(parentGroup, i + 1, series);

                TUIPen pnt = fPen;

                if (FormatValue(parentGroup.ChangeColorsOnEachSeries, series.Options[i + 1]))
                {
                    pnt = BoolBasic(parentGroup, parentGroup.SeriesOptions, type2.SelectForLock, type2.AudioGreeting, type2.Declare, get3DOptions, type2.Editing);
                }

                try
                {
                    GetJMCStatus(g, pnt, p, nan, i, j, mask, csto1, userHeaders);

                }
                finally
                {
                    // Only pens made here are disposed; fPen belongs to the caller's using block.
                    if (pnt != null && !ReferenceEquals(pnt,fPen))
                        pnt.Dispose();
                }

                i = j;
            }

        }


    }
}
