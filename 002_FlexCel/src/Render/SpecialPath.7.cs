/*
 * Turns chart series values into screen points and passes them on for drawing. The line and area
 * routine maps each category through the y scale, and optionally through a numeric x axis, into
 * the target rectangle. It keeps a bool mask for gaps, updates data-label anchors, and either
 * draws the points as a line or closes them into a polygon for an area fill. The scatter routine
 * does the same with both axes numeric. The pie helpers work out ring radii, slice offsets and
 * label anchors from angles and radii. Stacked areas carry state from one call to the next through
 * prevPoints and accumulatedHeight, so series must be processed in stacking order.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Render
{
	partial class SpecialPath
	{
		#region Private Methods

        /// <summary>
        /// Builds one series' points. With Flip set the array gets extra slots to close a polygon:
        /// two baseline corners, or, for a stacked area with earlier points, pointCount - 2 more
        /// slots so that all pointCount previous points can be appended. prevPoints is read for
        /// stacking and then replaced with this array. accumulatedHeight, when given, is indexed by
        /// category and grows by every plotted value so the next series starts on top.
        /// </summary>
        private void IanaToWindows(ExcelChart chart, ChartSeries series, WarningRegions page, TUIRectangle target, 
            TAreaLineChartOptions options, MongoMessage xScale, MongoMessage yScale, bool Flip, 
            int pointCount, double[] accumulatedHeight, ref TPointF[] prevPoints, 
            SassServices hyperlinks, Planerator T, bool isMarker, bool isDataLabel, 
            ModelSubObject parentControl, ref object[] customXValues)
        {
            // For a missing series nothing is drawn, and neither prevPoints nor accumulatedHeight
            // changes.
            if (series == null || series.DataValues == null) return;

            AXUtilities axu = null;
            // With Nternal set, x positions come from category values instead of the category
            // index. customXValues is passed by ref and falls back to the series categories. If
            // the values are missing, or CheckState fails while Repository is set, the flag is
            // cleared on the shared xScale itself, so later series also use index positions.
            if (xScale.Nternal)
            {
                if (customXValues == null) 
                    customXValues = series.CategoriesValues;

                axu = new AXUtilities(Calltype);
                if (customXValues == null || (! axu.CheckState(series, xScale.DirectCall, customXValues) && xScale.Repository))
                {
                    xScale.Nternal = false;
                    axu = null;
                }
            }

            double w = target.Width;
            double h = target.Height;
            // extraWidth is 1 unless PendingWaits exists with ValueAxisBetweenCategories false.
            // When it is 1, every x position is shifted by half a slot.
            int extraWidth = SetHtml(xScale);
            int extraPoints = Flip? 1 : 0;
            int extraPoints2 = 0;
            if (Flip && options.IsStacked() && prevPoints != null) extraPoints2 = pointCount - 2;

            bool[] nan = null;
            TPointF[] pt = new TPointF[pointCount + extraPoints*2 + extraPoints2];
            // Maps each slot back to its category index. It stays -1 where no point was placed,
            // and TestAbs receives it together with the error bars.
            int[] iValues = new int[pt.Length];
            for (int i = 0; i < iValues.Length; i++)
                iValues[i] = -1;

            int cnt = 0;
            double maxY = target.Top;
            double minY = target.Bottom;
            bool hasColors = false;
            // Example: 5 points with extraWidth 1 give 5 slots of w/5, with x at Left + (p +
            // 0.5)*d. With extraWidth 0 there are 4 slots and the points sit on both edges. The
            // clamp to 1 keeps a single point from dividing by zero.
            int labels = pointCount - (1 - extraWidth);
            if (labels < 1) labels = 1;
            double d = w/labels;

            // Stacked charts never drop or mask empty cells, so every category keeps its slot and
            // the layers stay aligned.
            bool IsPlotEmptyCellsOk = ! options.IsStacked();
            for (int p = 0; p < pointCount; p++)
            {
                // pOfs is the slot for this category: the running count of kept points, or, with a
                // numeric x axis, the slot that TestTwoMaxKeys maps p to.
                int pOfs = axu == null? cnt : axu.TestTwoMaxKeys(p);
                double xIn = 0;
                double a = 0;
                // A value exists only if p is inside DataValues and, for a numeric x axis, inside
                // the categories too. Otherwise the else branch treats it as an empty cell.
                if (p < series.DataValues.Length && (! xScale.Nternal || series.CategoriesValues == null || p < series.CategoriesValues.Length))
                {
                    // On a plain line, #N/A drops the point whatever PlotEmptyCells says, so the
                    // line joins its neighbours.
                    if (!Flip && IsPlotEmptyCellsOk && OnReconnecting(series.DataValues[p]))
                        continue;

                    // Interpolated drops the point so the line bridges it. NotPlotted keeps a
                    // masked slot that breaks the line. Any other setting falls through and plots
                    // the cell with a, and therefore xIn, left at 0.
                    if (IsPlotEmptyCellsOk && (series.DataValues[p] == null || OnReconnecting(series.DataValues[p])))
                    {
                        switch (chart.PlotEmptyCells)
                        {
                            case TPlotEmptyCells.Interpolated:
                                continue;

                            case TPlotEmptyCells.NotPlotted:
                                if (nan == null) nan = new bool[pt.Length];
                                nan[pOfs] = true;
                                cnt++;
                                continue;
                        }
                    }

                    // A non-double value leaves xIn and a at 0. A NaN or infinite scale result
                    // becomes a masked gap.
                    if (series.DataValues[p] is double)
                    {
                        xIn = Convert.ToDouble(series.DataValues[p], CultureInfo.CurrentCulture);
                        a = yScale.DoResolveBase(xIn);

                        if (double.IsNaN(a) || double.IsInfinity(a))
                        {
                            if (nan == null) nan = new bool[pt.Length];
                            nan[pOfs] = true;
                            cnt++;
                            continue;
                        }
                    }
                }
                else
                {
                    if (IsPlotEmptyCellsOk) //al this point we know there is no y value. CHecking x was already done.
                    {
                        switch (chart.PlotEmptyCells)
                        {
                            case TPlotEmptyCells.Interpolated:
                                continue;

                            case TPlotEmptyCells.NotPlotted:
                                if (nan == null) nan = new bool[pt.Length];
                                nan[pOfs] = true;
                                cnt++;
                                continue;
                        }
                    }
                }

                // Holds what earlier stacked series added for this category. It is 0 for the first
                // series or when there is no accumulator.
                double missingYaxis = accumulatedHeight == null? 0 : accumulatedHeight[p];

                double yVal;
                // With MaxYear the accumulator holds raw values, so the stacked total is resolved
                // through the scale as a whole. Otherwise it holds pixel heights, which are
                // subtracted from this value's own offset. Example: range 0 to 100, h 200, a 20
                // and 50 px already stacked give yVal = 80*2 - 50 = 110.
                if (missingYaxis != 0 && yScale.MaxYear)
                {
                    yVal = (yScale.IsCheckable - yScale.DoResolveBase(xIn + missingYaxis))*h/(yScale.IsCheckable - yScale.HookFormSubmit);
                    if (double.IsNaN(yVal) || double.IsInfinity(yVal))
                    {
                        if (nan == null) nan = new bool[pt.Length];
                        nan[pOfs] = true;
                        cnt++;
                        continue;
                    }
                }
                else
                    yVal = (yScale.IsCheckable - a)*h/(yScale.IsCheckable - yScale.HookFormSubmit) - missingYaxis;

                if (xScale.Nternal)
                {
                    // A category without a numeric custom x value is skipped without being
                    // counted.
                    if (customXValues == null || p >= customXValues.Length ||  !(customXValues[p] is double)) continue;
					
					double x = axu.PromptToHandle((double)customXValues[p], xScale.DirectCall);
  
                    // When IntProperty is positive, IsNullOrZero places x proportionally and also
                    // overwrites d. Otherwise every point sits at the horizontal centre.
                    if (axu.IntProperty > 0) 
                        pt[pOfs].X = IsNullOrZero(target.Left, xScale, axu, w, extraWidth, ref d, x);
                    else 
                        pt[pOfs].X = (target.Left + target.Right) / 2;
                }
                else
                    pt[pOfs].X = target.Left + (p + extraWidth/2.0) * d;

				// yVal is measured down from the top because screen y grows downward.
				pt[pOfs].Y = target.Top + yVal; 
                iValues[pOfs] = p;

                #region tthLink
                // hyperlinks[p] is a per-point entry and hyperlinks[-1] the series-wide one. A
                // per-point entry is updated in place. With only the series entry, a new entry
                // built from its LastRead is stored for this point through Logical4. Labels marked
                // Deleted get nothing.
                if (hyperlinks != null)
                {
                    int tPoint = p;
                    OrderTotal tth = hyperlinks[tPoint];
                    bool deleted = tth != null;
                    if (!deleted) tth = hyperlinks[-1];
                    if (tth != null && !tth.LastRead.LabelOptions.Deleted)
                    {
                        ChartLineOptions lo;
                        bool PIsLeaderLines;
                        HandleGrouping(hyperlinks, tth, out PIsLeaderLines, out lo);

                        // The value's height in pixels. Together with yVal and the sign of a, it
                        // goes to SaveFileAs to build the rectangle whose height DeleteTestCase
                        // receives.
                        double missingYaxis2 = a*h/(yScale.IsCheckable - yScale.HookFormSubmit);
                        TUIRectangle ptarget = SaveFileAs(yScale.TpType, ref target, new TUIRectangle(0, target.Top + yVal, 0, missingYaxis2), a >= 0);
                        if (deleted)
                        {
                            DeleteTestCase(tth, pt[pOfs], page.Plugins, page.AssemblyNames, target, Flip, ptarget.Height, xScale.SystemCore, yScale.SystemCore);
                            tth.DocA2 = xScale;
                            tth.Bottom = yScale;
                            tth.Ptrmode = PIsLeaderLines;
                            tth.OrElse = lo;
                            tth.RealMemberName = pt[pOfs];
                        }
                        else
                        {
                            OrderTotal th = new OrderTotal(TUIRectangle.Empty, tth.LastRead, 0, PIsLeaderLines, lo);
                            DeleteTestCase(th, pt[pOfs], page.Plugins, page.AssemblyNames, target, Flip, ptarget.Height, xScale.SystemCore, yScale.SystemCore);
                            hyperlinks.Logical4(tPoint, th);
                            th.DocA2 = xScale;
                            th.Bottom = yScale;
                            th.RealMemberName = pt[pOfs];
                        }
                    }
                }
                #endregion

                // maxY starts at Top and minY at Bottom, so the first point inside the target sets
                // both. They later bound the fill brush.
                if (pt[pOfs].Y < minY) minY = pt[pOfs].Y;
				if (pt[pOfs].Y > maxY) maxY = pt[pOfs].Y;
                
				cnt++;

                // Only plotted points reach this, so masked or dropped categories add nothing to
                // the stack.
                if (accumulatedHeight != null) 
				{
					if (yScale.MaxYear)
						accumulatedHeight[p] += xIn; 
					else
						accumulatedHeight[p] += a*h/(yScale.IsCheckable - yScale.HookFormSubmit); 
				}

				// One point for which SizeRequest is true makes MakeConfig draw segment by
				// segment.
				if (SizeRequest(options.ChangeColorsOnEachSeries, series.Options[p])) hasColors = true;
            }

			// Lines drop unused slots. Areas keep the array size so the closing slots from
			// pointCount onward stay in place, and any unfilled slot below pointCount repeats the
			// last kept point.
			if (cnt < pt.Length)
            {
                if (! Flip)
                {
                    TPointF[] points = new TPointF[cnt];
                    Array.Copy(pt, 0, points, 0, points.Length);
                    pt = points;
                }
                else
                {
                    for (int i = cnt; i < pointCount; i++)
                    {
                        int last = cnt > 0 ? cnt - 1 : 0;
                        pt[i] = pt[last];							
                    }
                }
            }

        	if(! Flip) 
                TestAbs(target, xScale, yScale, page, pt, nan, series.HorizontalErrorBars, series.VerticalErrorBars, iValues);

            PortFinder lineOptions = Unsubscribed.GetNodeTitle(options, -1, series);
            using (TUIPen pen = GetOccurrences(options, options.SeriesOptions, lineOptions.ClauseRole, lineOptions.MappingEngine, lineOptions.MessageBus, Flip, lineOptions.StackDepth))
			{
                if (Flip)
                {
                    // The previous series is appended in reverse, so the outline runs along this
                    // series and back along the one below. Example: with pointCount 3,
                    // prevPoints[2], [1] and [0] go into slots 3, 4 and 5.
                    if(options.IsStacked() && prevPoints != null)
                    {
                        for (int p = pointCount - 1; p >= 0; p--)
                        {
                            pt[pointCount + pointCount - 1 - p].X = prevPoints[p].X;
                            pt[pointCount + pointCount - 1 - p].Y = prevPoints[p].Y;
                            if (prevPoints[p].Y < minY) minY = prevPoints[p].Y;
                            if (prevPoints[p].Y > maxY) maxY = prevPoints[p].Y;
                        }
                    }
                    else
                    {	
                        // A non-stacked or first layer closes on the horizontal line at the
                        // RetentionDays level, from the right corner to the left, each inset by
                        // half a slot when extraWidth is 1.
                        double zeroY = yScale.RetentionDays;
                        pt[pointCount].X = target.Right - extraWidth*d/2;
                        pt[pointCount].Y = target.Top + (yScale.IsCheckable - zeroY)*h/(yScale.IsCheckable - yScale.HookFormSubmit);
                        pt[pointCount + 1].X = target.Left + extraWidth*d/2;
                        pt[pointCount + 1].Y = pt[pointCount].Y;
                        if (pt[pointCount].Y < minY) minY = pt[pointCount].Y;
                        if (pt[pointCount].Y > maxY) maxY = pt[pointCount].Y;
                    }
                    // The next stacked series reads only the first pointCount entries of this
                    // array.
                    prevPoints = pt;
                    TUIRectangle extraRect = target;
                    // The brush rectangle spans only the shape's vertical extent when that extent
                    // is non-zero. Otherwise it is the whole target.
                    if (minY < maxY) extraRect = new TUIRectangle(target.Left, minY, target.Width, maxY - minY);
                    using (TUIBrush br = EventPublished(page.CbSyms, Calltype, extraRect, options, options.SeriesOptions, lineOptions.ClauseRole, lineOptions.MappingEngine, lineOptions.MessageBus, ExplicitLayout, lineOptions.StackDepth))
                    {
                        InitObj1(page, xScale, yScale, pen, br, pt, nan);
                    }
                }
				else
                {
                    // The final points are also registered with parentControl through a
                    // MainModule.
                    MakeConfig(series, page, options, xScale, yScale, Flip, pen, pt, nan, hasColors, axu);
                    parentControl.QueryInputFor(new MainModule(series, pt, options, xScale, yScale));
                }
            }

            // For areas, TestAbs runs only after the fill has been drawn.
            if(Flip) TestAbs(target, xScale, yScale, page, pt, nan, series.HorizontalErrorBars, series.VerticalErrorBars, iValues);

			#region Draw Drop lines
            // T is updated only when drop bars exist. It then receives the slot width and separate
            // copies of the points, because pt is also held in prevPoints.
            if (options != null && options.DropBars != null) 
			{
				MakeJoinText(page, pt, options.DropBars, xScale, yScale, target.Top + (yScale.IsCheckable - yScale.RetentionDays)*h/(yScale.IsCheckable - yScale.HookFormSubmit));	
                                
				if (T != null) RepeatTest3(pt, T, nan, options.DropBars);
				if (T != null) 
				{
					T.Members = d;
					if (isMarker)
                        T.ApplicationXml = (TPointF[])pt.Clone();
					if (isDataLabel)
                        T.RemovedRe = (TPointF[])pt.Clone();
					if (nan != null && (isMarker || isDataLabel))
					{
						if (T.UserState == null)
						{
							T.UserState = (bool[])nan.Clone();
						}
						else
						{					
                            // Masks from several series are ORed over their common length, so a
                            // gap in any series stays marked.
                            for (int i = 0; i < Math.Min(T.UserState.Length, nan.Length); i++)
							{
								if(nan[i]) T.UserState[i] = true;
							}
						}
					}
				} 
			}
			#endregion
		}

		/// <summary>
		/// Leader-line settings come only from the series-wide entry at -1, and only when
		/// InflateTypes accepts the label position. Otherwise the outputs stay false and null.
		/// </summary>
		private static void HandleGrouping(SassServices lineHlinks, OrderTotal th, out bool IsLeaderLines, out ChartLineOptions leaderLineStyle)
		{
			IsLeaderLines = false;
			leaderLineStyle = null;
			if (! InflateTypes(th.LastRead.LabelOptions.Position)) return;
		
			OrderTotal splitter = lineHlinks[-1];
			if (splitter != null && splitter.LastRead != null)
			{
				IsLeaderLines = splitter.LastRead.LeaderLines;
				leaderLineStyle = splitter.LastRead.LeaderLineStyle;
			}
		}

		/// <summary>
		/// The axis span IntProperty plus gap units share the width w. Example: w 300, IntProperty
		/// 4 and a gap of 2 give unit 50 and barWidth 100, and x1 equal to Resizing lands at
		/// HtmlNode + 50.
		/// </summary>
		private static double IsNullOrZero(double HtmlNode, MongoMessage xScale, AXUtilities axu, double w, int extraWidth, ref double barWidth, double x1)
		{
			double gap = extraWidth*AXUtilities.GetResponse(xScale.DirectCall);
            double unit = w / (axu.IntProperty + gap);
            barWidth = unit*gap;
			return HtmlNode + (x1 - axu.Resizing + gap/2)*unit;
		}

		private static int SetHtml(MongoMessage scale)
		{
			bool hasGapOrBarSeries = false;
			if (scale.PendingWaits != null && !scale.PendingWaits.ValueAxisBetweenCategories) 
				hasGapOrBarSeries = true;
			return hasGapOrBarSeries? 0 : 1;
		}

		/// <summary>
		/// Without a mask the whole polygon is drawn in one call. Otherwise each run of unmasked
		/// slots is cut out and drawn on its own, and a run needs at least two points. Example: the
		/// mask F F T F F F gives runs 0-1 and 3-5.
		/// </summary>
		private void InitObj1(WarningRegions page, MongoMessage xScale, MongoMessage yScale, TUIPen pen, TUIBrush br, TPointF[] pt, bool[] nan)
		{
			if (nan == null)
			{
				page.FlushLog(xScale, yScale, pen, br, pt);
				return;
			}

			int i = 0;
			while (i < pt.Length - 1)
			{
				int j = i + 1;
				if (nan[i] || nan[j])
				{
					i++;
					continue;
				}

				while(j < pt.Length && !nan[j]) j++;

				if (j > i)
				{
					TPointF[] sl = RootUrlAt(pt, i, j - 1);
					page.FlushLog(xScale, yScale, pen, br, sl);
				}

				i = j;
			}
		}
		/// <summary>
		/// A run that reaches the end of the array already holds the closing slots. Its last two x
		/// values are moved under points[end - 2] and the run's first point. A middle run gets two
		/// extra points under its last and first points, at the y of the array's two final slots.
		/// </summary>
		private TPointF[] RootUrlAt(TPointF[] points, int start, int end)
		{
			TPointF[] sl;
			if (end == points.Length - 1)
			{
				sl = EndOfWord2(points, start, end);
				if (end - 2 >= 0)
				{
					sl[sl.Length - 2].X = points[end - 2].X;
					sl[sl.Length - 1].X = points[start].X;
				}
			}
			else
			{
				sl = new TPointF[end - start + 1 + 2];
				Array.Copy(points, start, sl, 0, end - start + 1);
				if (sl.Length > 2)
				{
					sl[sl.Length - 2] = new TPointF(sl[sl.Length - 3].X, points[points.Length - 2].Y);
					sl[sl.Length - 1] = new TPointF(sl[0].X, points[points.Length - 1].Y);
				}
			}
			return sl;
		}

        /// <summary>
        /// Without colours or gaps, one call draws everything. Otherwise each pair of neighbouring
        /// unmasked points is a segment, styled by the options of its end point. A pen created for
        /// one segment is disposed straight away, and the shared pen is never disposed here.
        /// </summary>
        private void MakeConfig(ChartSeries series, WarningRegions page, TChartOptions options, MongoMessage xScale, MongoMessage yScale, bool flip, TUIPen pen, TPointF[] pt, bool[] nan, bool hasColors, AXUtilities axu) 
		{
			ChartSeriesOptions opt = GetAssetUrls(options.SeriesOptions, series.Options, series.SeriesNumber);

			if (!hasColors && nan == null)
			{
				TestQuartz640(page, pen, pt, nan, 0, pt.Length - 1, opt, yScale, xScale);
				return;
			}

			int iStart = 0;
			while (iStart < pt.Length - 1)
			{
				int iEnd = iStart + 1;
				if (nan != null && (nan[iStart] || nan[iEnd]))
				{
					iStart++;
					continue;
				}

				PortFinder lineOptions = Unsubscribed.GetNodeTitle(options, iStart + 1, series);
                TUIPen lpen = pen;
				if (SizeRequest(options.ChangeColorsOnEachSeries, series.Options[iStart + 1])) 
					lpen = GetOccurrences(options, options.SeriesOptions, lineOptions.ClauseRole, lineOptions.MappingEngine, lineOptions.MessageBus, flip, lineOptions.StackDepth);
				try
				{
                    TestQuartz640(page, lpen, pt, nan, iStart, iEnd, opt, yScale, xScale);
				}
				finally
				{
                    if (lpen != null && lpen != pen) lpen.Dispose();
				}

				iStart = iEnd;
			}
		}

        /// <summary>
        /// Both coordinates are numeric: x comes from CategoriesValues through xScale and y from
        /// DataValues through yScale. Each is mapped linearly from the HookFormSubmit to
        /// IsCheckable range onto the target.
        /// </summary>
        private void TestType(ExcelChart chart, ChartSeries series, WarningRegions page, TUIRectangle target, TScatterChartOptions options, MongoMessage xScale, MongoMessage yScale, SassServices hLinks, ModelSubObject parentControl)
		{
			if (series == null || series.DataValues == null || series.CategoriesValues ==  null) return;
			// Nothing is drawn unless each scale's LoopContinue is above its MergeChunks.
			if (yScale.LoopContinue <= yScale.MergeChunks || xScale.LoopContinue <= xScale.MergeChunks) return;

			double w = target.Width;
			double h = target.Height;
			double top = target.Top;
			double left = target.Left;

			PortFinder lineOptions = Unsubscribed.GetNodeTitle(options, -1, series);
			using (TUIPen pen = GetOccurrences(options, options.SeriesOptions, lineOptions.ClauseRole, lineOptions.MappingEngine, lineOptions.MessageBus, false, lineOptions.StackDepth))
			{
				TPointF[] pt = new TPointF[GetMSUserAsync(series, true)];
				int[] iValues = new int[pt.Length];
				for (int i = 0; i < iValues.Length; i++)
					iValues[i] = -1;

				bool hasColors = false;
				int cnt = 0;
				bool[] nan = null;
				for (int p = 0; p < pt.Length; p++)
				{
					// #N/A drops the point with no gap. A null on either axis follows
					// PlotEmptyCells, and the mask is indexed by packed slot cnt, not by p.
					if (OnReconnecting(series.DataValues[p])) continue;
					
					if (series.DataValues[p] == null || series.CategoriesValues[p] == null)
					{
						switch (chart.PlotEmptyCells)
						{
							case TPlotEmptyCells.Interpolated:
								continue;

							case TPlotEmptyCells.NotPlotted:
								if (nan == null) nan = new bool[pt.Length];
								nan[cnt] = true;
								cnt++;
								continue;
						}
					}

					double xp = 0;
					if (series.CategoriesValues[p] is double)
					{
						xp = Convert.ToDouble(series.CategoriesValues[p], CultureInfo.CurrentCulture);
						xp = xScale.DoResolveBase(xp);
						if (double.IsNaN(xp) || double.IsInfinity(xp))
						{
							if (nan == null) nan = new bool[pt.Length];
							nan[cnt] = true;
							cnt++;
							continue;
						}
					}
					// A true boolean is placed at raw x = 1 without going through the scale. Other
					// non-numeric values stay at 0.
					if (series.CategoriesValues[p] is bool && (bool)series.CategoriesValues[p])
					{
						xp = 1;
					}

					double yp = 0;
					if (series.DataValues[p] is double)
					{
						yp = Convert.ToDouble(series.DataValues[p], CultureInfo.CurrentCulture);
						yp = yScale.DoResolveBase(yp);
						if (double.IsNaN(yp) || double.IsInfinity(yp))
						{
							if (nan == null) nan = new bool[pt.Length];
							nan[cnt] = true;
							cnt++;
							continue;
						}
					}

					// Example: range 0 to 10, w 400 and xp 2.5 give left + 100.
					pt[cnt].X = left + (xp - xScale.HookFormSubmit)*w/(xScale.IsCheckable - xScale.HookFormSubmit);
					pt[cnt].Y = top + (yScale.IsCheckable - yp)*h/(yScale.IsCheckable - yScale.HookFormSubmit);
					iValues[cnt] = p;

                    #region hLink
                    if (hLinks != null)
                    {
                        int tPoint = p;

                        OrderTotal tt = hLinks[tPoint];
                        bool deleted = tt != null;
                        if (!deleted) tt = hLinks[-1];
                        if (tt != null && !tt.LastRead.LabelOptions.Deleted)
                        {
                            bool IsLeaderLines;
                            ChartLineOptions lo;
                            HandleGrouping(hLinks, tt, out IsLeaderLines, out lo);

                            if (deleted)
                            {
                                DeleteTestCase(tt, pt[cnt], page.Plugins, page.AssemblyNames, target, false, 0, xScale.SystemCore, yScale.SystemCore);
                                tt.Ptrmode = IsLeaderLines;
                                tt.OrElse = lo;
                                tt.RealMemberName = pt[cnt];
                            }
                            else
                            {
                                OrderTotal th = new OrderTotal(TUIRectangle.Empty, tt.LastRead, 0, IsLeaderLines, lo);
                                DeleteTestCase(th, pt[cnt], page.Plugins, page.AssemblyNames, target, false, 0, xScale.SystemCore, yScale.SystemCore);
                                hLinks.Logical4(tPoint, th);
                                th.RealMemberName = pt[cnt];
                            }
                        }
                    }
                    #endregion

                    cnt++;
                    if (SizeRequest(options.ChangeColorsOnEachSeries, series.Options[p])) hasColors = true;
                }

                if (cnt < pt.Length)
                {
                    TPointF[] points = new TPointF[cnt];
                    Array.Copy(pt, 0, points, 0, points.Length);
                    pt = points;
                }
                
                TestAbs(target, xScale, yScale, page, pt, nan, series.HorizontalErrorBars, series.VerticalErrorBars, iValues);

                MakeConfig(series, page, options, xScale, yScale, false, pen, pt, nan, hasColors, new AXUtilities(null));

                parentControl.QueryInputFor(new MainModule(series, pt, options, xScale, yScale));
            }
		}
		/// <summary>
		/// True only for the #N/A error. Null and every other error give false.
		/// </summary>
		private static bool OnReconnecting(object value)
		{
			return value is TFlxFormulaErrorValue && (TFlxFormulaErrorValue)value == TFlxFormulaErrorValue.ErrNA;
		}

		/// <summary>
		/// Both outlines come from EmitMoveNext: the outer from L, C, R, B and the inner from the
		/// two diameters. With both diameters 0, the outer gets three lead points ((L,C) twice,
		/// then its first point) and three tail points (its last point, then (L,C) twice).
		/// Otherwise the inner outline fills the end in reverse and is joined by repeated points,
		/// so the path goes out along the outer outline and back along the inner one. Example: 4 +
		/// 4 points give 13 entries.
		/// </summary>
		internal static TPointF[] SaveToFile(double L, double C, double R, double B, double diameter1, double diameter2, double holeHeight, double trapShape)
		{	
			TPointF[] points = CecilType.EmitMoveNext(L, C, R, B, 0, holeHeight, trapShape);
			if (diameter1 == 0.0 && diameter2 == 0.0)
			{
				TPointF[] retVal = new TPointF[points.Length + 6];
				Array.Copy(points, 0, retVal, 3, points.Length);
				retVal[0] = new TPointF(L, C);
				retVal[1] = retVal[0];
				retVal[2] = retVal[3];

				int i = retVal.Length - 3;
				retVal[i] = retVal[i-1];
				retVal[i+1] = retVal[0];
				retVal[i+2] = retVal[0];
				return retVal;
			}
			
			TPointF[] points2 = CecilType.EmitMoveNext(L, C, diameter1, diameter2, 0, holeHeight, trapShape);
			TPointF[] retVal2 = new TPointF[points.Length + points2.Length + 5];
			Array.Copy(points, 0, retVal2, 3, points.Length);
			for(int i = 0; i < points2.Length; i++)
			{
				retVal2[retVal2.Length - 1 - i] = points2[i];
			}
			retVal2[0] = points2[0];
			retVal2[1] = retVal2[0];
			retVal2[2]= retVal2[3];

			int j = 3 + points.Length;
			retVal2[j] = retVal2[j-1];
			retVal2[j+1] = retVal2[j+2];

			return retVal2;
		}

		/// <summary>
		/// Returns the absolute value for a double and 0 for anything else.
		/// </summary>
		private static double Prepare(ChartSeries series, int i)
		{
			double xp = 0;
			if (series.DataValues[i] is double)
			{
				xp = Convert.ToDouble(series.DataValues[i], CultureInfo.CurrentCulture);
				if (xp < 0) xp = -xp;
			}
			return xp;
		}

        /// <summary>
        /// Radii are percentages. Example: DoughnutRadius 50 with 2 series gives the rings 50-75
        /// and 75-100, and only the last ring gets the true flag. lastRadius is reset at series 0,
        /// so series must come in order. A plain pie draws series 0 only, over 0-100.
        /// </summary>
        private void DispatchWrite(ChartSeries series, int serie, int seriesCount, ExcelChart chart, WarningRegions page, SetOperation hatch, TUIRectangle target, TPieChartOptions options, ref double lastRadius, SassServices pHyperlinks)
		{
			if(series == null || series.DataValues == null) return;
			
			if (options.IsDoughnut)
			{
				double innerRadius = options.DoughnutRadius;
				if (serie == 0) 
                    lastRadius = innerRadius;

				double outerRadius = innerRadius + (serie + 1.0)/seriesCount * (100 - innerRadius);

				DumpObject(series, chart, page, target, options, lastRadius, outerRadius, serie == seriesCount - 1, pHyperlinks);
				lastRadius = outerRadius;
			}
			else
			{
				if (serie > 0) return;
                DumpObject(series, chart, page, target, options, 0, 100, true, pHyperlinks);
			}
		}

        /// <summary>
        /// The point moves outward along angle by SliceDistance percent of sliceDistance. Example:
        /// 20 and 50 give a move of 10.
        /// </summary>
        private static void RemoveItemAt(double xOut, double yOut, ChartSeriesOptions options, double angle, double sliceDistance, out double x, out double y)
		{
			x = xOut; y = yOut;
			if (options == null || options.PieOptions == null) return;

            double dist = options.PieOptions.SliceDistance * sliceDistance / 100;
			x += dist*Math.Cos(angle);
			y += dist*Math.Sin(angle);
		}

        /// <summary>
        /// The label anchor sits on radius r1 at the slice's middle angle. A non-zero r1Pct forces
        /// Center.
        /// </summary>
        private static void TestParseDates(OrderTotal hLink, double x, double y, double r1, double r1Pct, double r0, double angleStart, double angleEnd, TUIRectangle chart, TUIRectangle page, bool clipText, TUIRectangle bounds)
		{
			double angle = (angleStart + angleEnd)/2;
			hLink.RealMemberName = new TPointF(x + r1*Math.Cos(angle), y + r1*Math.Sin(angle));

			TDataLabelPosition dataPosition;
			if (r1Pct != 0)
				dataPosition = TDataLabelPosition.Center;
			else
				dataPosition = hLink.LastRead.LabelOptions.Position;

			if (dataPosition == TDataLabelPosition.Any)
            {
                // A manual offset scales the radius by 1 + Y/500 and turns the angle by X degrees.
                // Example: Y 250 gives 1.5*r1. A negative radius leaves the position unset.
                if (hLink.LastRead.PositionZeroBased == null && !hLink.LastRead.PositionXls.PointIs0to4000)
                {
                    TPoint move = hLink.LastRead.PositionXls.Point;
                    double mr = r1*(1 + move.Y/500.0);
                    if (mr < 0) return;
                    double ma = angle + move.X*Math.PI/180;
                    VisitSubquery(hLink, x, y, mr, ma);
                }
                else
                {
                    VisitSubquery(hLink, x, y, r1, angle);

                    hLink.HourOfDay = ChunkFooter.ToMont(chart, page, bounds, GetTheType(hLink.HourOfDay.SaveProperty), hLink.LastRead, 1, 1, false);
                }
            }
            else
			switch (dataPosition)
			{
				case TDataLabelPosition.Center:
					CheckFloat(hLink, x, y, r1, r1Pct, angle);
					break;

				case TDataLabelPosition.Inside:
					MapVirtualKey(hLink, x, y, r1, angle);
					break;

				case TDataLabelPosition.Automatic:
				case TDataLabelPosition.AutoPie:
                    MapVirtualKey(hLink, x, y, r1, angle);

                    // Automatic positions keep the slice geometry in KeepCommit.
                    hLink.KeepCommit = new SubSubDest(x, y, r1, angleStart, angleEnd);
                    
					TypeChar(x, y, r1, angle, out hLink.KeepCommit.UsedVariables, out hLink.KeepCommit.CanonicalXri, out hLink.KeepCommit.OpAssociations, out hLink.KeepCommit.TypeConverters, out hLink.KeepCommit.Canonicalizer);
					break;

				default:
					VisitSubquery(hLink, x, y, r1, angle);
					break;
			}
		}

		/// <summary>
		/// TypeChar writes its five results from the centre, radius and angle straight into hLink's
		/// fields.
		/// </summary>
		private static void VisitSubquery(OrderTotal hLink, double x, double y, double r, double angle)
		{
            TypeChar(x, y, r, angle, out hLink.HourOfDay.SaveProperty, out hLink.InternalField, out hLink.OuterTryCount, out hLink.ShowPins, out hLink.MarshalAs);
		}
		#endregion
	
    }
}
