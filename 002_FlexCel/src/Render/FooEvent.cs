/*
 * Lays out and draws a chart legend. The constructor stores the series and legend settings.
 * CalcLegendBounds turns the legend's position into a rectangle, picks the visible entries and
 * chooses the column count, and DrawLegend then draws the frame and each entry's marker and text.
 * CalcLegendBounds must run before DrawLegend, because DrawFrame and DrawItems read the
 * legendBounds, visibleItems, columnsPerLine and maxMarkerSize that it sets. The oneSeries flag,
 * set while entries are chosen, decides whether later indexes are point indexes of series 0 or
 * series indexes, and lastWasGreater widens the marker area.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class FooEvent: AboutPage
    {
        internal FooEvent(NodeSeq renderer, ExcelFile excelFile, OAuthPrincipal principal, ExcelChart excelChart, TUIRectangle pageBounds, TUIRectangle clientBounds, ChartSeries[] series,
            FindsEntity env, double defaultFontHeight, TChartOptions[] chartOptions)
            :
             base(renderer, excelFile, principal, excelChart, pageBounds, clientBounds, env, defaultFontHeight, chartOptions)

		{
			
			// chartLegend may be null; CalcLegendBounds and DrawLegend then do no work.
			chartLegend = ABSTRACT.GetChartLegend();
            plSeries = series;
		}
		
        internal TUIRectangle CalcLegendBounds()
		{
            // With no legend nothing is computed, and NamedEnum is returned as it stands.
            if (chartLegend == null) return NamedEnum;

            // Legend X, Y, Width and Height are in 4000ths of ClickPoint: with ClickPoint Left
            // 100, Width 800 and X 3000, the left edge is 100 + 800 * 3000 / 4000 = 700.
            legendBounds = new TUIRectangle(
                this.ClickPoint.Left + this.ClickPoint.Width * chartLegend.X  / 4000,
                this.ClickPoint.Top + this.ClickPoint.Height * chartLegend.Y  / 4000,
                this.ClickPoint.Width * chartLegend.Width / 4000,
                this.ClickPoint.Height * chartLegend.Height / 4000
                );

            // Besides choosing entries, this sets oneSeries and lastWasGreater, which every later
            // layout and drawing step reads.
            visibleItems = GetVisibleItems(RequestRefuse);

            // ResetLines needs both legendBounds and visibleItems, so it has to run after both are
            // set.
            ResetLines();
			return NamedEnum;
		}

        #region private
        /// <summary>
        /// Both constants are multiples of a measured "a" width. A marker starts one width into its
        /// cell, so with lastWasGreater the 3-width line marker ends at 4 and text starts at 4.5;
        /// otherwise a 1-width box ends at 2 and text starts at 2.5.
        /// </summary>
        private const double DistBetweenDataPointAndLegend = 4.5;
        private const double ItemWidthOnHorizontalLine = 2.5;
        private TChartLegend chartLegend;
        private ChartSeries[] plSeries;
        /// <summary>
        /// Legend entries chosen by GetVisibleItems; null until CalcLegendBounds runs.
        /// </summary>
        private ConvertUtils visibleItems;
        private TUIRectangle legendBounds;
        /// <summary>
        /// True when a visible line or scatter series draws a line; widens every entry's marker
        /// area and box marker.
        /// </summary>
        private bool lastWasGreater;
        /// <summary>
        /// Entries per row, at least 1 once a visible entry exists, and never more than the entry
        /// count.
        /// </summary>
        private int columnsPerLine;
        /// <summary>
        /// Size of "a" in the legend font, used as the marker unit.
        /// </summary>
        private TUISize maxMarkerSize;
        /// <summary>
        /// True when entries are data points of series 0 rather than whole series.
        /// </summary>
        private bool oneSeries;


        /// <summary>
        /// pointIndex -1 tests the series' own legend entry. An entry is hidden when the series
        /// index is out of range, the series has no DataValues, or its legend options exist and are
        /// marked EntryDeleted; missing options count as shown.
        /// </summary>
        private bool IsHidden(int serIndex, int pointIndex)
        {

            if (serIndex < 0 || serIndex >= plSeries.Length) return true;
            if (plSeries[serIndex].DataValues == null) return true;
            return !(plSeries[serIndex].LegendOptions[pointIndex] == null || !plSeries[serIndex].LegendOptions[pointIndex].EntryDeleted);
        }

        private static bool IsLine(TChartType chartType)
        {
            return (chartType == TChartType.Line || chartType == TChartType.Scatter);
        }

        /// <summary>
        /// Builds the pen only to test whether GetSeriesLine returns one, and disposes it at once.
        /// </summary>
        private bool ItemHasLine(TChartOptions chartOption, int seriesIndex)
        {
            using (TUIPen pen = GetSeriesLine(seriesIndex, chartOption, false))
                return (pen != null);
        }

        /// <summary>
        /// oneSeries stays true only if every series is a pie on chart options index 0, and also
        /// when there are no series. It then yields one entry per shown point of series 0,
        /// otherwise one entry per shown series.
        /// </summary>
        private ConvertUtils GetVisibleItems(TChartOptions[] chartOptions)
        {
            oneSeries = true;
            lastWasGreater = false;

            for (int i = 0; i < plSeries.Length; i++)
            {
                int chartOptionsIndex = plSeries[i].ChartOptionsIndex;
                if (chartOptions[chartOptionsIndex].ChartType != TChartType.Pie) oneSeries = false;
                if (chartOptionsIndex > 0) oneSeries = false;

                // One shown line or scatter series with a pen is enough to set lastWasGreater for
                // all entries, even in a chart that mixes chart types.
                if (IsLine(chartOptions[chartOptionsIndex].ChartType) && !IsHidden(i, -1) && ItemHasLine(chartOptions[chartOptionsIndex], i))
                    lastWasGreater = true;
            }

            if (oneSeries)
            {
                ConvertUtils vect = new ConvertUtils();
                if (plSeries.Length > 0 && plSeries[0].DataValues != null)
                {
                    for (int i = 0; i < plSeries[0].DataValues.Length; i++)
                    {
                        if (IsHidden(0, i)) continue;
                        // Without categories, points are labelled by 1-based position, so point 0
                        // shows "1"; with categories, points past the end of CategoriesValues get
                        // no entry.
                        if (plSeries[0].CategoriesValues == null)
                            vect.Add(new ArgModel((i + 1).ToString(NumberFormatInfo.CurrentInfo), i));
                        else if (i < plSeries[0].CategoriesValues.Length)
                            vect.Add(new ArgModel(GeoJsonObject.ResetSelection(plSeries[0].CategoriesValues[i]), i));
                    }
                }
                return vect;
            }
            else
            {
                ConvertUtils vect = new ConvertUtils();
                for (int i = 0; i < plSeries.Length; i++)
                {
                    int seriesIndex = i;
                    if (IsHidden(seriesIndex, -1)) continue;

                    // The index i given here is the series' position in plSeries, which DrawItems
                    // and DrawMarker later use to index plSeries.
                    vect.Add(new ArgModel(GetSeriesTitle(plSeries[seriesIndex].TitleValue, plSeries[seriesIndex].SeriesNumber), i));
                }
                return vect;
            }
        }

        /// <summary>
        /// A null title becomes the TxtSeries message followed by seriesNumber + 1, so series
        /// number 2 ends in "3"; any other title goes through GeoJsonObject.ResetSelection.
        /// </summary>
        internal static String GetSeriesTitle(object title, int seriesNumber)
        {
            if (title == null) return FlxMessages.GetString(FlxMessage.TxtSeries) + (seriesNumber + 1).ToString(NumberFormatInfo.CurrentInfo);
            return GeoJsonObject.ResetSelection(title);
        }

        private void ResetLines()
        {
            // Starts at the entry count, so a legend never gets more columns than entries; with no
            // entries it stays 0 and DrawItems draws nothing.
            columnsPerLine = visibleItems.Count;

            TUIFont font = GetLegendFont();

            maxMarkerSize = CursorIds.ToLongString("a", font);

            double markerWidth;
            if (lastWasGreater)
                markerWidth = maxMarkerSize.Width * DistBetweenDataPointAndLegend;
            else
                markerWidth = maxMarkerSize.Width * ItemWidthOnHorizontalLine;

            for (int i = 0; i < visibleItems.Count; i++)
            {
                TUISize sz = CursorIds.LoadSession(visibleItems[i].CsharpTreeView, font);
                if (sz.Width + markerWidth > 0)
                {
                    // Example: legend width 400, marker area 25 and text widths 50 and 100 give
                    // 400 / 75 = 5, then 400 / 125 = 3, so five entries end with 3 columns.
                    int linesPerItem = (int)(legendBounds.Width / (sz.Width + markerWidth));
                    if (linesPerItem < 1) linesPerItem = 1;
                    if (linesPerItem < columnsPerLine) columnsPerLine = linesPerItem;
                }

                // One column is the floor, so measuring the remaining entries cannot change the
                // result.
                if (columnsPerLine <= 1) break;
            }
        }

        /// <summary>
        /// The frame is drawn even when no entries are visible; DrawLegend depends on
        /// CalcLegendBounds having set visibleItems.
        /// </summary>
        internal void DrawLegend()
        {
            if (chartLegend == null) return;
            DrawFrame();
            if (visibleItems.Count <= 0) return;
            DrawItems(DoRTBootstrap);
        }

        internal void DrawFrame()
        {
            // The frame falls back to a black pen and a white brush; both are disposed once
            // StripQuotes has received the legend rectangle.
            using (TUIPen standardPen = AutoHide.ResolveBase(chartLegend.Frame, Colors.Black))
            using (TUIBrush standardBrush = NodeSeq.TestAndWithAll(CursorIds, NullCoalescing, legendBounds, chartLegend.Frame, Colors.White))
            {
                CursorIds.StripQuotes(standardPen, standardBrush, legendBounds.X, legendBounds.Y, legendBounds.Width, legendBounds.Height);
            }
        }

        /// <summary>
        /// Places entries row by row in a grid of columnsPerLine columns and numLines rows that
        /// divide legendBounds evenly. Each cell gets a marker at its left, with text starting
        /// markerWidth from the cell's left edge.
        /// </summary>
        internal void DrawItems(FindsEntity env)
        {
            if (visibleItems == null) return;
            if (columnsPerLine < 1 || visibleItems.Count <= 0) return;
            TUIFont font = GetLegendFont();
            TUIColor textColor = Colors.Black;
            if (chartLegend.TextOptions != null && chartLegend.TextOptions.TextColor != null) textColor = chartLegend.TextOptions.TextColor.FgColor;

            double widthPerColumn = legendBounds.Width / columnsPerLine;
            // Ceiling of count / columns: 7 entries in 3 columns give 6 / 3 + 1 = 3 lines.
            int numLines = (visibleItems.Count - 1) / columnsPerLine + 1;
            double heightPerLine = legendBounds.Height / numLines;

            int line = 0; //line and colum where we are drawing
            int column = 0;


            double markerWidth;
            if (lastWasGreater)
                markerWidth = maxMarkerSize.Width * DistBetweenDataPointAndLegend;
            else
                markerWidth = maxMarkerSize.Width * ItemWidthOnHorizontalLine;

            // The text width given to FindOrders below is widthPerColumn - markerWidth, so it has
            // to stay positive.
            if (widthPerColumn <= markerWidth) return; //we have no room to show the legends.

            for (int i = 0; i < visibleItems.Count; i++)
            {
                // An entry with null text draws nothing but still takes up its cell, because the
                // column advances for every entry.
                if (visibleItems[i].CsharpTreeView != null)
                {
                    TableType tb = new TableType();
                    TcpType textInfo = new TcpType();
                    TUISize measureResults;
                    // FindOrders fills tb for the text width left beside the marker; below, each
                    // tb entry's IsDependency is used as its height and FieldProps as its text.
                    QueryOrdering.FindOrders(CursorIds, env, NextLocalIndex, new TRichString(visibleItems[i].CsharpTreeView), font, widthPerColumn - markerWidth, tb, out measureResults, false, textInfo, null);
                    if (tb.Count > 0)
                    {
                        // Centres the measured text in its row: row height 30 and text height 20
                        // leave 5 above; text taller than the row starts at the top.
                        double linesToSkipOnTop = (legendBounds.Height / numLines - measureResults.Height) / 2.0;
                        if (linesToSkipOnTop < 0) linesToSkipOnTop = 0;

                        // The marker starts half a marker width into the cell and is centred
                        // vertically on the height of the first tb entry.
                        DrawMarker(
                            legendBounds.X + maxMarkerSize.Width / 2 + widthPerColumn * column,
                            legendBounds.Y + linesToSkipOnTop + heightPerLine * line + (tb[0].IsDependency - maxMarkerSize.Width) / 2,
                            maxMarkerSize.Width,
                            visibleItems[i].Combobox);

                        TLegendEntryOptions so = null;
                        // In oneSeries mode Combobox indexes a point of series 0; otherwise it
                        // indexes a series, whose series-level options (-1) apply.
                        if (oneSeries) so = plSeries[0].LegendOptions[visibleItems[i].Combobox];
                        else so = plSeries[visibleItems[i].Combobox].LegendOptions[-1];

                        // sb is null when the entry's text colour is transparent.
                        using (TUIBrush sb = GetSeriesText(textColor, so))
                        {
                            TUIFont thisFont = GetThisFont(font, so);

                            double ty = 0;
                            for (int j = 0; j < tb.Count; j++)
                            {
                                // ty accumulates entry heights and is used as the current entry's
                                // vertical offset.
                                ty += tb[j].IsDependency;
                                // The first entry that ends past the row height is drawn between
                                // CountedWrap, GetExtent with the cell rectangle, and CreateRegex;
                                // the loop then stops, so later entries of that text are not
                                // drawn.
                                if (ty > heightPerLine)
                                {
                                    CursorIds.CountedWrap();
                                    CursorIds.GetExtent(new TUIRectangle(legendBounds.X + column * widthPerColumn, legendBounds.Y + line * heightPerLine, widthPerColumn, heightPerLine));
                                }

                                CursorIds.GetRequestId(GeoJsonObject.ResetSelection(tb[j].FieldProps), thisFont, sb,
                                    this.legendBounds.X + markerWidth + widthPerColumn * column,
                                    this.legendBounds.Y + linesToSkipOnTop + ty + heightPerLine * line,
                                    TFlxReadingOrder.Context);

                                if (ty > heightPerLine)
                                {
                                    CursorIds.CreateRegex();
                                    break;
                                }
                            }
                        }


                    }
                }

                // Moves to the next cell, wrapping to column 0 of the next line after the last
                // column.
                column++;
                if (column >= columnsPerLine)
                {
                    column = 0;
                    line++;
                }
            }
        }

        /// <summary>
        /// Uses the legend's own text font when one is set, otherwise ABSTRACT.DefaultFont.
        /// ResetLines and DrawItems both use it, so measuring and drawing see the same font.
        /// </summary>
        private TUIFont GetLegendFont()
        {
            TUIFont font;
            if (chartLegend.TextOptions != null && chartLegend.TextOptions.Font != null)
                font = DoRTBootstrap.FindMembers(chartLegend.TextOptions.Font.Font, NextLocalIndex);
            else
                font = DoRTBootstrap.FindMembers(ABSTRACT.DefaultFont.Font, NextLocalIndex);
            return font;
        }

        /// <summary>
        /// When oneSeries is set, serieIndex is a point index, so chart options come from series 0.
        /// Line and scatter types get DrawSerieMarker; every other type gets DrawOnePointMarker.
        /// </summary>
        private void DrawMarker(double x, double y, double mWidth, int serieIndex)
        {
            int ser = oneSeries ? 0 : serieIndex;
            int chartOptionsIndex = plSeries[ser].ChartOptionsIndex;
            if (IsLine(this.RequestRefuse[chartOptionsIndex].ChartType))
                DrawSerieMarker(x, y, mWidth, serieIndex, this.RequestRefuse[chartOptionsIndex]);
            else
                DrawOnePointMarker(x, y, mWidth, serieIndex, this.RequestRefuse[chartOptionsIndex]);
        }

        /// <summary>
        /// In oneSeries mode seriesIndex is a point of series 0: that point's options go in as so,
        /// and the point index serves as seriesNumber. Otherwise so is null and the series' own
        /// SeriesNumber is used. The series-level options (-1) are passed in both cases.
        /// </summary>
        private TUIPen GetSeriesLine(int seriesIndex, TChartOptions chartOption, bool alwaysDrawLine)
        {
            int ser = seriesIndex;
            ChartSeriesOptions so = null;
            int seriesNumber = seriesIndex;
            if (oneSeries)
            {
                ser = 0;
                so = plSeries[0].Options[seriesIndex];
            }
            else
                seriesNumber = plSeries[ser].SeriesNumber;

            return AutoHide.CreateFromName(chartOption,
            chartOption.SeriesOptions, plSeries[ser].Options[-1], so,
            seriesNumber, alwaysDrawLine);
        }

        /// <summary>
        /// Resolves the index the same way as GetSeriesLine, then passes mrBounds on to
        /// NodeSeq.ChangeDatabase.
        /// </summary>
        private TUIBrush GetSeriesText(int seriesIndex, TChartOptions chartOption, TUIRectangle mrBounds)
        {
            int ser = seriesIndex;
            ChartSeriesOptions so = null;
            int seriesNumber = seriesIndex;
            if (oneSeries)
            {
                ser = 0;
                so = plSeries[0].Options[seriesIndex];
            }
            else
                seriesNumber = plSeries[ser].SeriesNumber;

            return NodeSeq.ChangeDatabase(CursorIds, NullCoalescing, mrBounds, chartOption,
            chartOption.SeriesOptions, plSeries[ser].Options[-1], so, seriesNumber);
        }

        /// <summary>
        /// Missing entry options or text colour keep the given colour; a transparent pattern
        /// returns null; otherwise the entry's foreground colour is used.
        /// </summary>
        private static TUIBrush GetSeriesText(TUIColor color, TLegendEntryOptions entryOptions)
        {
            if (entryOptions == null || entryOptions.TextFormat == null || entryOptions.TextFormat.TextColor == null) return TUISolidBrush.Create(color);
            if (entryOptions.TextFormat.TextColor.Pattern == TChartPattern.Transparent) return null;
            return TUISolidBrush.Create(entryOptions.TextFormat.TextColor.FgColor);
        }

        /// <summary>
        /// Keeps the legend font unless this entry has a font of its own.
        /// </summary>
        private TUIFont GetThisFont(TUIFont originalFont, TLegendEntryOptions entryOptions)
        {
            if (entryOptions == null || entryOptions.TextFormat == null || entryOptions.TextFormat.Font == null) return originalFont;
            TFlxChartFont flxFont = entryOptions.TextFormat.Font;
            return DoRTBootstrap.FindMembers(flxFont.Font, NextLocalIndex);
        }

        private void DrawSerieMarker(double x, double y, double mWidth, int seriesIndex, TChartOptions chartOption)
        {
            using (TUIPen tempPen = GetSeriesLine(seriesIndex, chartOption, false))
            {
                // The segment runs from 0.5 to 3.5 widths right of x at mid-height. Because x is
                // already half a width into the cell, it spans 1 to 4 widths, half a width short
                // of the text.
                CursorIds.WindowClosing(tempPen, x + mWidth * 0.5, y + mWidth / 2, x + mWidth * 3.5, y + mWidth / 2);

                if (!oneSeries)
                {
                    TUIPen areaPen = null;
                    TUIBrush areaBrush = null;
                    double lineWidth;
                    TChartMarkerType markerType;
                    // Puts the symbol at 2 widths, the middle of the segment, when lastWasGreater
                    // is set, and at 1 width otherwise.
                    double bubbleSpace = lastWasGreater ? 2 : 1;
                    try
                    {
                        TUISize dataLabelsBounds;
                        AutoHide.IsAltGr(plSeries[seriesIndex], chartOption.SeriesOptions, out areaPen, out areaBrush, out lineWidth, out markerType, out dataLabelsBounds);
                        // Forces the symbol to an mWidth square, whatever size IsAltGr returned.
                        dataLabelsBounds.Width = mWidth;
                        dataLabelsBounds.Height = mWidth;
                        NodeSeq.MaybeConvert(new AnalysisMode(CursorIds, TUIRectangle.Empty, ClickPoint), new TPointF(x + mWidth * bubbleSpace, y + mWidth / 2), mWidth * 20, markerType, dataLabelsBounds, areaPen, areaBrush, null, null, NextLocalIndex);
                    }
                    finally
                    {
                        // The cleanup sits in finally, so the pen and brush IsAltGr returned are
                        // released even if drawing throws.
                        if (areaPen != null) areaPen.Dispose();
                        if (areaBrush != null) areaBrush.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// The box starts at x + 0.5 widths and is one width high. It is 3 widths wide when
        /// lastWasGreater, matching the line segment, otherwise 1; the pen is requested with
        /// alwaysDrawLine true.
        /// </summary>
        private void DrawOnePointMarker(double x, double y, double mWidth, int Index, TChartOptions chartOption)
        {
            using (TUIPen pen = GetSeriesLine(Index, chartOption, true))
            {
                double markerWidth = lastWasGreater ? mWidth * 3 : mWidth;
                TUIRectangle ellipseBounds = new TUIRectangle(x + mWidth * 0.5, y, markerWidth, mWidth);

                using (TUIBrush brush = GetSeriesText(Index, chartOption, ellipseBounds))

                    CursorIds.StripQuotes(pen, brush, ellipseBounds.X, ellipseBounds.Y, ellipseBounds.Width, ellipseBounds.Height);
            }
        }

        #endregion

    }
}
