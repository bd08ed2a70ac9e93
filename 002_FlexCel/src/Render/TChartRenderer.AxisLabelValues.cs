/*
 * Builds the text of chart axis labels and draws axis tick marks for the chart renderer. Repeat2
 * picks a number format for a label, taking a per-label format from ToggleBookmark first and
 * falling back to AppDotNLogTest. When the axis has no Cstyle array, it computes the value from
 * the axis minimum and scale (linear, logarithmic or date steps); otherwise TestMax reads the
 * values from that array. Both paths format through ReadEntity/OnLayerAdded, which call
 * TFlxNumberFormat.IsPluginLoaded with the invariant culture. UpdateAnchors gives the rectangles
 * that MapConstructor draws ticks into, and BeginAsync lays out the series, runs two passes over
 * the drop-bar data and then draws each series against a shared depth reference.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Globalization;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Render
{
	partial class TChartRenderer //Charts
	{
		#region Frequents
        /// <summary>
        /// The label colour starts as the theme's Dark1 colour and is replaced by
        /// FIsAggregated.LabelColor when that exists; legend stays null until a path assigns it.
        /// </summary>
        internal override void Repeat2(TAxisInfo mapObserver, int i, int j, string toolTip, double scale, out TUIColor color, out string legend)
        {
            legend = null;
            color = Workbook.GetColorTheme(TThemeColor.Dark1).ToColor(Workbook);

            // A null axis is replaced by a default TAxisInfo, so the member reads below never
            // dereference null.
            if (mapObserver == null) mapObserver = new TAxisInfo(1, 1, 1, 1, false, false, false, false);
            if (mapObserver.FIsAggregated != null) color = mapObserver.FIsAggregated.LabelColor.ToColor(Workbook);


            string hyperlink = ToggleBookmark(mapObserver, i, j);


            // An empty per-label format counts the same as a missing one and falls back to the
            // axis-wide format.
            if (string.IsNullOrEmpty(hyperlink))
            {
                hyperlink = AppDotNLogTest(mapObserver.LabelWidget, mapObserver.MaxSignature, mapObserver, IsExpandedForm);
            }
            
            if (mapObserver.Cstyle == null)
            {
                // Linear example: ParamMin 0, scale 0.5, i 3 gives 1.5; logarithmic example:
                // LogBase 10, ScaledMin 0, scale 1, i 2 gives 10^2 = 100.
                double y = (mapObserver.Logarithmic) ? Math.Pow(mapObserver.LogBase, mapObserver.ScaledMin + i * scale) : mapObserver.ParamMin + i * scale;
                if (mapObserver.FirstEvent)
                {
                    // The cast applies to scale alone, so scale 2.5 becomes 2 before multiplying;
                    // i 3 then steps 6 units from ParamMin.
                    y = TDateCategories.GetOperation(mapObserver.ParamMin, mapObserver.Transparency, (int)scale*i, Workbook.OptionsDates1904);
                }
                bool incompatibleWithSomeObjects; bool dateFound; int digits;
                TRichString result = OnLayerAdded(y, hyperlink, ref color, this.Workbook, out incompatibleWithSomeObjects, out dateFound, out digits, false);
                // With Users set, a format that reported digits above zero is applied again to
                // y/100; when it reported zero digits, a literal "%" is appended instead.
                if (mapObserver.Users && digits > 0) result = ReadEntity(y / 100, hyperlink, ref color, this.Workbook, false);

                legend = result == null ? string.Empty : result.ToString(CultureInfo.CurrentCulture);
                if (mapObserver.Users && digits == 0) legend += @"%";
				return;
            }

            // Axes with a Cstyle array take their label text from that array rather than from a
            // computed value.
            TestMax(mapObserver, i, j, toolTip, scale, ref color, out legend, hyperlink);
        }

		#endregion

        /// <summary>
        /// Formats one value and discards the extra outputs of OnLayerAdded.
        /// </summary>
        private static TRichString ReadEntity(object value, string format, ref TUIColor color, ExcelFile xls, bool sipFormatting)
        {
            bool incompatibleWithSomeObjects; bool dateFound; int digits;
            return OnLayerAdded(value, format, ref color, xls, out incompatibleWithSomeObjects, out dateFound, out digits, sipFormatting);
        }

        /// <summary>
        /// Formatting always uses CultureInfo.InvariantCulture; display culture is applied later,
        /// when callers convert the rich string to text.
        /// </summary>
        private static TRichString OnLayerAdded(object value, string format, ref TUIColor color, ExcelFile xls, out bool incompatibleWithSomeObjects, out bool dateFound, out int digits, bool sipFormatting)
        {
            TAdaptativeFormats adaptativeFormats;
            return TFlxNumberFormat.IsPluginLoaded(CultureInfo.InvariantCulture, value, format, ref color, xls, default(Disable), out incompatibleWithSomeObjects, out dateFound, out digits, out adaptativeFormats, sipFormatting, "", false);
        }

		private void TestMax(TAxisInfo mapObserver, int i, int j, string toolTip, double scale, ref TUIColor color, out string legend, string format)
        {
            // The row is the tick index times the scale, truncated: i 3 with scale 0.5 reads row
            // 1; rows past the end give an empty label.
            int jj = (int)(i * scale);
            if (jj >= mapObserver.Cstyle.GetLength(0)) { legend = string.Empty; return; }

            // A non-negative j selects one column, and a column out of range yields an empty
            // string.
            if (j >= 0)
            {
                if (j < mapObserver.Cstyle.GetLength(1))
                {
                    legend = ReactiveList.ValueToText(ReadEntity(mapObserver.Cstyle[jj, j], format, ref color, this.Workbook, false));
                }
                else
                    legend = @"";
                return;
            }

            // A negative j joins every column of the row, with toolTip as the separator.
            legend = @"";
            for (int jij = 0; jij < mapObserver.Cstyle.GetLength(1); jij++)
            {
                // Unless the separator is a single space, columns are visited in reverse: with 3
                // columns the order is 2, 1, 0.
                int jj2 = toolTip != @" " ? (mapObserver.Cstyle.GetLength(1) - 1) - jij : jij;
                // The format passed in is overwritten for each column, so every cell gets its own
                // per-label format or the axis-wide fallback.
                format = ToggleBookmark(mapObserver, i, jj2);
                if (string.IsNullOrEmpty(format))
                {
                    format = AppDotNLogTest(mapObserver.LabelWidget, mapObserver.MaxSignature, mapObserver, IsExpandedForm);
                }
                // The separator goes only between parts; while the text built so far is still
                // empty, no separator is added.
                if (legend != @"")
                    legend += toolTip;

                legend += ReactiveList.ValueToText(ReadEntity(mapObserver.Cstyle[jj, jj2], format, ref color, this.Workbook, false));
            }
        }

        #region Private methods

        /// <summary>
        /// Returns the format stored for cell (i1, j1), or null when there is no table, an index is
        /// out of range, or CreateSocket fails on an axis without NoCode.
        /// </summary>
        private static String ToggleBookmark(TAxisInfo mapObserver, int i1, int j1)
        {
            if (!mapObserver.NoCode) if (!CreateSocket(mapObserver)) return null;

            if (mapObserver.XapUri == null) return null;
            if (i1 >= mapObserver.XapUri.GetLength(0)) return null;
            if (j1 >= mapObserver.XapUri.GetLength(1)) return null;
            if (j1 < 0) return null;
            return mapObserver.XapUri[i1, j1];
        }

        /// <summary>
        /// Draws nothing when the axis has no UncachedChunk; the pen is disposed after the call,
        /// and debugRect is passed as both rectangle arguments.
        /// </summary>
        private void JobScheduled(TAxisCanvas styleCache, TUIRectangle debugRect, TAxisInfo axis, TAxisInfo otherAxis, double mask)
        {
            if (axis.UncachedChunk == null) return;

            using (TUIPen radar = GetAxisLinePen(axis.UncachedChunk))
            {
                AtLeastOne(styleCache, radar, debugRect, debugRect, mask, otherAxis, axis, TcpPackage.Separators);
            }
        }

        private static TUIRectangle UpdateAnchors(TTickType tickType, TUIRectangle domainRect, bool isHorizontal, double middle, double tickLength, bool normalDirection)
        {
            // a and b are offsets from middle: Inside gives [-L, 0], Outside [0, L], Cross [-L,
            // L], and any other type [0, 0].
            double a = 0;
            double b = 0;

            switch (tickType)
            {
                case TTickType.Inside:
                    a = -tickLength;
                    break;
                case TTickType.Outside:
                    b = tickLength;
                    break;
                case TTickType.Cross:
                    a = -tickLength;
                    b = tickLength;
                    break;
            }

            // Reversing the direction mirrors the span, (a, b) becoming (-b, -a); Outside (0, L)
            // turns into (-L, 0).
            if (!normalDirection)
            {
                double temp = b;
                b = -a;
                a = -temp;
            }

            if (isHorizontal)
            {
                return TUIRectangle.FromLTRB(domainRect.Left, middle + a, domainRect.Right, middle + b);
            }
            else
            {
                // Vertical axes subtract the offsets, so with middle 100 and Outside L 6 the tick
                // spans x 94 to 100, while a horizontal axis spans y 100 to 106.
                return TUIRectangle.FromLTRB(middle - a, domainRect.Top, middle - b, domainRect.Bottom);
            }
        }


        private void MapConstructor(TAxisCanvas styleCache, TUIRectangle dataGridRect, TAxisInfo axis, TAxisInfo otherAxis, double sizeA, double sizeB, bool normalDirection, double tickSize, bool hasSiblings)
        {
            // Axes without FIsAggregated get no ticks at all.
            if (axis.FIsAggregated == null) return;


            List<double> minorTicks = new List<double>();
            if (axis.FIsAggregated.MajorTickType != TTickType.None || axis.FIsAggregated.MinorTickType != TTickType.None)
            {
                // Major ticks are a third of sizeB long and minor ticks a fifth; sizeB 15 gives 5
                // and 3.
                TUIRectangle majorRect = UpdateAnchors(axis.FIsAggregated.MajorTickType, dataGridRect, axis.Horizontal, sizeA, sizeB / 3, normalDirection);
                TUIRectangle minorRect = UpdateAnchors(axis.FIsAggregated.MinorTickType, dataGridRect, axis.Horizontal, sizeA, sizeB / 5, normalDirection);

                using (var pen = GetAxisLinePen(axis.UncachedChunk))
                {
                    if (pen != null)
                    {
                        // Tick marks reuse the axis line pen with its arrow heads removed; the pen
                        // may be null and is still passed on.
                        pen.HeadArrow = TLineArrow.None;
                        pen.TailArrow = TLineArrow.None;
                    }

                    if (axis.FIsAggregated.MajorTickType != TTickType.None && !GetCsrfToken(axis, true))
                    {
                        // Major and minor ticks share the same minorTicks list, filled by the
                        // major call first; each call is skipped when GetCsrfToken reports
                        // matching grid lines on a single-line axis.
                        TestCAsA(styleCache, pen, dataGridRect, majorRect, axis, otherAxis, axis.RealMax, tickSize, minorTicks, hasSiblings, axis.Transparency, true, false, TcpPackage.Toplevel);
                    }

                    if (axis.FIsAggregated.MinorTickType != TTickType.None && !GetCsrfToken(axis, false))
                    {
                        TestCAsA(styleCache, pen, dataGridRect, minorRect, axis, otherAxis, axis.RealMin, tickSize, minorTicks, hasSiblings, axis.FailOperation, true, true, TcpPackage.Toplevel);
                    }
                }

            }
        }

        /// <summary>
        /// Returns true only when SingleLine is set and the axis has grid lines of the requested
        /// kind.
        /// </summary>
        private static bool GetCsrfToken(TAxisInfo axis, bool major)
        {
            if (!axis.SingleLine) return false;

            if (major)
                return axis.UncachedChunk != null && axis.UncachedChunk.MajorGridLines != null;
            else
                return axis.UncachedChunk != null && axis.UncachedChunk.MinorGridLines != null;
        }

        private void BeginAsync(TAxisCanvas styleCache, InputModel image, ExcelChart chart, TChartOptions[] chartOptions, TUIRectangle srcPlotRect,
            ChartSeries[] series, ChartBubbleSeries[] bubbleSeries, int[] defPoints,
            TAxisInfo[] scalingStrategy, TAxisInfo[] barForce, int[] axId, TChartLabels refundStatus,
            TUIRectangle chartArea, TChartPlotArea plotArea, ref bool clipApplied, TUIRectangle[][] axisArea)
        {
            // One TDropBarData per axis entry; AddDeleteRoute fills these and parentOperations.
            TDropBarData[] fakeReadIndexes = new TDropBarData[scalingStrategy.Length];
            TSeriesMarkersList parentOperations = new TSeriesMarkersList();

            for (int i = 0; i < fakeReadIndexes.Length; i++)
            {
                fakeReadIndexes[i] = new TDropBarData();
            }

            // AddDeleteRoute takes the chart area 5th and the plot rectangle 15th, the one it lays the series out in.
            AddDeleteRoute(styleCache, image, chart, chartOptions, chartArea,
                           series, bubbleSeries, defPoints,
                           scalingStrategy, barForce, axId, refundStatus,
                           fakeReadIndexes, parentOperations, srcPlotRect, plotArea,ref clipApplied, axisArea);

            // Every axis finishes the ClusterRecover pass before any axis starts TestGeoSpatial.
            for (int i = 0; i < scalingStrategy.Length; i++)
            {
                ClusterRecover(styleCache, fakeReadIndexes[i], barForce[i], scalingStrategy[i]);
            }

            for (int i = 0; i < scalingStrategy.Length; i++)
            {
                TestGeoSpatial(styleCache, fakeReadIndexes[i], barForce[i], scalingStrategy[i]);
            }

            // The depth reference is the largest EnsureIndexes result over series that have
            // points, never below 0, so every series is drawn against the same depth.
            double depthReference = 0;
            for (int i = 0; i < parentOperations.Count; i++)
            {
                var seriesIndex = parentOperations[i];

                TChartOptions options = chartOptions[parentOperations[i].Series.ChartOptionsIndex];

                if (seriesIndex.Points != null && seriesIndex.Points.Length > 0)
                {
                    double depth = EnsureIndexes(seriesIndex.Bubbles, seriesIndex.VariantBool, options);
                    if (depth > depthReference)
                        depthReference = depth;
                }

            }

            for (int i = 0; i < parentOperations.Count; i++)
            {
                var item = parentOperations[i];
                // Overrides combine the chart-options series settings with the series' Options
                // entry at index -1.
                var overrides = RemoveItemsAt(item.Options.SeriesOptions, item.Series.Options[-1], null);

                NameConflict3(styleCache, srcPlotRect, chartArea, chartOptions, item.Series, item.Options, item.Points, item.Invoking, item.Unsolicited, item.VariantBool, overrides, item.Bubbles, depthReference);
            }
        }

		#endregion
	}
}
