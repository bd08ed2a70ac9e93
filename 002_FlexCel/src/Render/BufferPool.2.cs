/*
 * Lays out and draws one chart from an ExcelChart onto the canvas held in BottomPadding, and
 * provides helpers for default pens, hatch brushes, marker cycling, axis number formats and title
 * placement. AsSucceeded drives the work: it gathers the visible series and their data label text,
 * computes error bars, places the chart title, then repeats plot-rectangle and axis layout until
 * the rectangle stops changing. After that it draws the plot area, series, labels and axis titles.
 * Title placement is written back into each TDataLabel as PositionZeroBased and EnclosingRect, and
 * later steps such as GetReplies read those values. Every canvas SaveState is paired with a
 * RestoreState in a finally block.
 */
using System;
using System.Drawing;
using System.Resources;
using FlexCel.Render;
using FlexCel.Core;


namespace FlexCel.Render
{
    #region BufferPool
    internal partial class BufferPool: BrushSorter
    {
        /// <summary>
        /// Picks a black-on-white hatch brush from an index: the style is (HandlerName*4)%52 cast
        /// to TUIHatchStyle, so 14 gives 56%52 = 4. A negative index gives a negative remainder,
        /// because C# % keeps the sign.
        /// </summary>
        private static TUIBrush GetHypothesis(int HandlerName)
        {
            return TUIHatchBrush.Create((TUIHatchStyle)((HandlerName*4) % 52), Colors.Black, Colors.White);
        }

        /// <summary>
        /// Builds a pen of width NewToken. It is black when the workbook prints in black and white;
        /// otherwise DeleteCalendar chooses the colour. Round caps and joins are set only when
        /// TUIPen.Create returned a pen.
        /// </summary>
        internal static TUIPen SafeGetTypes(ExcelFile GrantType, int Remaining, bool IsDeclared, double NewToken, ChartStyle MyAddress, int Lifetime)
        {
            TUIPen p = TUIPen.Create(GrantType.PrintBlackAndWhite ? Colors.Black : DeleteCalendar(GrantType, Remaining, 8, IsDeclared, MyAddress, Lifetime), NewToken);
            if (p != null)
            {
                p.LineCap = TLineCap.Round;
                p.LineJoin = TLineJoin.Round;
            }
            return p;
        }

        /// <summary>
        /// Cycles through nine marker shapes by index modulo 9: 10 gives 1 (Square) and 17 gives 8
        /// (StandardDeviation through default). A negative index gives a negative remainder, so it
        /// also falls to the default.
        /// </summary>
        internal static TChartMarkerType ConvertValue(int ObjectsLoaded)
        {
            switch (ObjectsLoaded % 9)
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
        /// Returns false for the X, Star and Plus markers and true for every other marker type,
        /// including any not listed.
        /// </summary>
        internal static bool GetAge(TChartMarkerType ValueProvider)
        {
            if (ValueProvider == TChartMarkerType.X || ValueProvider == TChartMarkerType.Star || ValueProvider == TChartMarkerType.Plus) return false;
            return true;
        }

        /// <summary>
        /// Chooses an axis number format. An explicit format (Surrounding) wins. A null format
        /// falls back to NumberOfFiles only when the axis is not date-time. An empty string is kept
        /// as "", because the fallback tests only for null.
        /// </summary>
        internal static string GetSafeModel(string Surrounding, string NumberOfFiles, TypeNameObject Jobname, bool Participant)
        {
            string fmt = Surrounding;
            bool axisIsDateTime = Jobname != null && (Jobname.Writing || Jobname.ConfirmPrompt);
            if (fmt == null && (Jobname == null || !axisIsDateTime))
            {
                fmt = NumberOfFiles;
            }
            // When the axis is date-time and isDateAxis is true, a null Surrounding passes through
            // this block unchanged and is returned as null.
            bool isDateAxis = Jobname != null && !Jobname.MaxAgeToken && Participant;
            if (Jobname != null && axisIsDateTime && !isDateAxis && string.IsNullOrEmpty(fmt))
            {
                // The default date format follows the axis unit. For example, a null Surrounding
                // on a Writing axis with Participant false and UsedTypes Months returns "mmm-yy".
                switch (Jobname.UsedTypes)
                {
                    case TDateUnits.Months:
                        return "mmm-yy";
                    case TDateUnits.Years:
                        return "yyyy";
                    default:
                        return TFlxNumberFormat.RegionalDateString;
                }
            }
            return fmt;
        }

        internal void AsSucceeded(ExcelChart SpacePaths, UdtSym RootNamespaces)
        {
            BottomPadding.SetClipReplace(BadGateway);
            // The matching RestoreState is in the outer finally, so every early return below still
            // restores the canvas.
            BottomPadding.SaveState();
            try
            {


                // Both values are stored on the instance. Columns decides below whether
                // ReadMapping shrinks the rectangle, and it is passed on to ClientMessage and
                // Viewport.
                GlobalIgnore = SpacePaths.Style;
                Columns = SpacePaths.IsXlsxChart;

                TextChanged(SpacePaths);

                TChartOptions[] OuterOptions = SpacePaths.ChartOptions;
                TChart3DOptions GlobalOuterOptions = SpacePaths.Chart3DOptions;
                TChartAxis[] ChartAxes = SpacePaths.GetChartAxis();
                TDataLabel[] OriginalDataLabels = SpacePaths.GetDataLabels();
                TDataLabel OriginalChartTitle = SpacePaths.GetTitle();

                // Built once from the original labels and options, then handed to ReadData and
                // GetCalendar during drawing.
                CV_CFL_DATA NameSubsumed = new CV_CFL_DATA(OriginalDataLabels, OuterOptions);

                // Counts as false when the chart has no plot area.
                bool LattLayoutAsExcel2003 = (SpacePaths.PlotArea != null && SpacePaths.PlotArea.LayoutAsExcel2003);
                OptionsBase Names = new OptionsBase(FoundIssues, LattLayoutAsExcel2003);


                // r is the full chart rectangle. MaxSize is r inflated by -TheBool1 in both
                // directions for non-xlsx charts. Nothing is drawn when that leaves no area.
                TUIRectangle r = Nickname;
                TUIRectangle MaxSize = ReadMapping(r, !Columns, Names);

                if (MaxSize.Height <= 0 || MaxSize.Width <= 0) return;
                // Both arrays are sized for every series. Hidden series are skipped below and the
                // arrays are trimmed afterwards.
                ChartSeries[] Local_SeriesValues = new ChartSeries[SpacePaths.SeriesCount];
                ChartBubbleSeries[] BubbleSeries = new ChartBubbleSeries[SpacePaths.SeriesCount];
                TRichString[][] OriginalDataLabelText = new TRichString[SpacePaths.SeriesCount][];

                //DataLabels      
                int j = 0;
                // Walks each subchart's series in order. j counts all series, hidden or not, so
                // OriginalDataLabelText stays indexed by the original series position and is never
                // trimmed.
                for (int oo = 1; oo <= SpacePaths.SubchartCount; oo++)
                    for (int p = 1; p <= SpacePaths.SeriesInSubchart(oo); p++)
                    {
                        OriginalDataLabelText[j] = SpacePaths.GetDataLabelsRange(oo, p).Value;
                        j++;
                    }

                int i = 0;

                // g is 1-based and counts every series, while i counts only visible ones, so the
                // visible series fill the arrays densely. With three series and the second hidden,
                // i ends at 2, and slots 0 and 1 hold series 1 and 3.
                for (int g = 1; g <= Local_SeriesValues.Length; g++)
                {
                    ChartSeries Local_SeriesValue = SpacePaths.GetSeries(g, false, true, true);
                    if (Local_SeriesValue.DataValuesHidden) continue;

                    Local_SeriesValues[i] = Local_SeriesValue;

                    TChartType CurrentChartType = SpacePaths.ChartOptions[Local_SeriesValues[i].ChartOptionsIndex].ChartType;
                    // Only scatter and bubble series go through ResolveAsType. The chart type
                    // comes from the options entry the series points to.
                    if (CurrentChartType == TChartType.Scatter || CurrentChartType == TChartType.Bubble) ResolveAsType(Local_SeriesValues[i]);

                    BubbleSeries[i] = SpacePaths.GetBubbleSeries(g, false, true);

                    i++;
                }

                // Trims both arrays to the visible count so later steps see no null slots. In the
                // example above, both arrays get length 2.
                if (i != SpacePaths.SeriesCount)
                {
                    ChartSeries[] NewSeriesValues = new ChartSeries[i];
                    System.Array.Copy(Local_SeriesValues, NewSeriesValues, i);
                    Local_SeriesValues = NewSeriesValues;

                    ChartBubbleSeries[] NewBubbleValues = new ChartBubbleSeries[i];
                    System.Array.Copy(BubbleSeries, NewBubbleValues, i);
                    BubbleSeries = NewBubbleValues;
                }


                // These layout results stay null until TestClassName fills them inside the layout
                // loop. The check after the loop returns if any is still missing.
                TypeNameObject[] Local_Rectangles = null;
                int[] SeriesInSubChart = null;
                TypeNameObject[] AxisInSeries = null;
                object[][] AxisValues = null;

                int[] SeriesOnSecondaryAxis = null;
                // Error bars are computed per series. The delegates let the error-bar object read
                // point l of any series k. Vertical bars use DataValues, with non-double entries
                // read as 0 and null entries counted as absent. Horizontal bars use
                // CategoriesValues through FlxUtils.IsValType, and a null category array gives 0
                // and false. nn tells the object which series it belongs to.
                for (int nn = 0; nn < Local_SeriesValues.Length; nn++)
                {
                    ChartSeries jSeries = Local_SeriesValues[nn];
                    if (jSeries.VerticalErrorBars != null && jSeries.DataValues != null)
                    {
                        jSeries.VerticalErrorBars.CalcErrorValues(Local_SeriesValues.Length, jSeries.DataValues.Length,  
                            delegate(int k, int l) {return Local_SeriesValues[k].DataValues[l] is double ? (double)Local_SeriesValues[k].DataValues[l]: 0;},
                            delegate(int k, int l) {return Local_SeriesValues[k].DataValues[l] != null;}, nn);
                    }

                    if (jSeries.HorizontalErrorBars != null && jSeries.CategoriesValues != null)
                    {
                        jSeries.HorizontalErrorBars.CalcErrorValues(Local_SeriesValues.Length, jSeries.CategoriesValues.Length,
                            delegate(int k, int l) { double d; object[] vals = Local_SeriesValues[k].CategoriesValues; return vals != null && FlxUtils.IsValType(vals[l], out d) ? d : 0; },
                            delegate(int k, int l) { object[] vals = Local_SeriesValues[k].CategoriesValues; return vals != null && vals[l] is double; }, nn);
                    }
                }
                // Starts empty, so the first layout pass can match OldR only if its result is
                // empty, and that case returns first.
                TUIRectangle Local_PreferredRectangle = TUIRectangle.Empty;

                // This ClientMessage has no canvas and no axis drawing. It is used to measure
                // titles before the plot layout exists. A second one with both is built for
                // drawing.
                ClientMessage Local_ChartDrawing = new ClientMessage(this, BaseCommit, null, SpacePaths, r, MaxSize, r, RootNamespaces, FoundIssues, OuterOptions, Local_SeriesValues, null, null, LattLayoutAsExcel2003, ScanInterval, Columns, 
                    OriginalDataLabelText, null);

                bool ChartIsDoughnut = IsReplica(OuterOptions, Local_SeriesValues);

                // Stored on the instance and shared with Viewport and AirportInfo, so both see the
                // same series order.
                Factorys = new SourceWithList(OuterOptions, Local_SeriesValues);


                Viewport Local_PlotHandler = new Viewport(this, BaseCommit, BottomPadding, SpacePaths, r, MaxSize, Local_SeriesValues, BubbleSeries,
                RootNamespaces, FoundIssues, OuterOptions, ChartIsDoughnut, LattLayoutAsExcel2003, ScanInterval, Factorys);


                // ChartIsPie is true only when every options entry is Pie and at least one entry
                // exists.
                bool ChartIsPie = OnEmit(OuterOptions);

                // With a single series, or a pie chart with series, a missing or empty chart title
                // is replaced by the first series' TitleValue through HandleEsc.
                if (Local_SeriesValues.Length == 1 || (ChartIsPie && Local_SeriesValues.Length > 0))
                {
                    OriginalChartTitle = HandleEsc(OriginalChartTitle, Local_SeriesValues[0], SpacePaths.DefaultTitleFont);
                }
                // LoadWordList writes the title's PositionZeroBased, and GetReplies reads it on
                // the next line, so these two calls must stay in this order.
                LoadWordList(OriginalChartTitle, r, MaxSize, Local_ChartDrawing, Names, SpacePaths.DefaultTitleFont);
                double SideTitleW = GetReplies(OriginalChartTitle, r, MaxSize, Local_ChartDrawing, Names, SpacePaths.DefaultTitleFont);

                // The value from GetReplies is given to the plot handler here and again through
                // AddMoreTask at the very end.
                Local_PlotHandler.FromCategory(SideTitleW);


                // Each pass computes the preferred plot rectangle. If it matches the previous
                // pass, the layout is final. Otherwise TestClassName rebuilds axes and z-order for
                // the new rectangle. After a third change the loop still ends, with the layout
                // computed for the last rectangle.
                for (int k = 0; k < 3; k++) //3 tries is usually enough to get the results we need.
                {
                    TUIRectangle OldR = Local_PreferredRectangle;
                    Local_PreferredRectangle = ColumnText16(RootNamespaces, SpacePaths.PlotArea, ChartAxes, Local_Rectangles, AxisInSeries, ref r, Local_PlotHandler, Local_ChartDrawing, OriginalChartTitle, ref AxisValues, Names, OuterOptions, ContainsItem(OriginalDataLabels), SpacePaths.DefaultTitleFont, SpacePaths.DefaultFont, MaxSize);
                    if (Local_PreferredRectangle.Height <= 0 || Local_PreferredRectangle.Width <= 0) return;

                    if (Local_PreferredRectangle == OldR) break;

                    //looks like PreferedRectangle is going to change. This means that data label space is going to change and we need to recalculate the Z order.
                    TestClassName(SpacePaths, RootNamespaces, Local_PreferredRectangle, Local_SeriesValues, OuterOptions, ChartAxes, out SeriesInSubChart, out AxisInSeries, out SeriesOnSecondaryAxis, ref AxisValues, out Local_Rectangles);
                }

                // No axis layout means nothing can be drawn. A NaN or infinite MockTaskItems or
                // MaxDisplaySize on any axis also aborts drawing.
                if (Local_Rectangles == null || AxisInSeries == null || SeriesInSubChart == null) return;
                for (int nn = 0; nn < AxisInSeries.Length; nn++)
                {
                    if (double.IsNaN(AxisInSeries[nn].MockTaskItems) || double.IsInfinity(AxisInSeries[nn].MockTaskItems)) return;
                    if (double.IsNaN(AxisInSeries[nn].MaxDisplaySize) || double.IsInfinity(AxisInSeries[nn].MaxDisplaySize)) return;
                }
                for (int nn = 0; nn < Local_Rectangles.Length; nn++)
                {
                    if (double.IsNaN(Local_Rectangles[nn].MockTaskItems) || double.IsInfinity(Local_Rectangles[nn].MockTaskItems)) return;
                    if (double.IsNaN(Local_Rectangles[nn].MaxDisplaySize) || double.IsInfinity(Local_Rectangles[nn].MaxDisplaySize)) return;
                }


                // When the plot area has a manual layout that moves the rectangle, axes and
                // z-order are rebuilt for the new rectangle.
                if (AutoDetect(ref Local_PreferredRectangle, SpacePaths, MaxSize, r, OuterOptions))
                {
                    TestClassName(SpacePaths, RootNamespaces, Local_PreferredRectangle, Local_SeriesValues, OuterOptions, ChartAxes, out SeriesInSubChart, out AxisInSeries, out SeriesOnSecondaryAxis, ref AxisValues, out Local_Rectangles);
                }

                if (Local_PreferredRectangle.Width <= 1 || Local_PreferredRectangle.Height <= 1) return;

                OcticonPath Local_AxisDrawing = new OcticonPath(BottomPadding, Local_PreferredRectangle, Nickname, MaxSize, FoundIssues);

                TChartPlotArea PlotArea = SpacePaths.PlotArea;

                // True only for non-xlsx charts whose first options entry is Pie. In that case, as
                // with ChartIsPie, the per-axis Setting calls are skipped.
                bool DonoutMaxSizeCalculation = false;
                if (OuterOptions.Length > 0 && !SpacePaths.IsXlsxChart)
                {
                    DonoutMaxSizeCalculation = OpenConnection(OuterOptions[0].ChartType);
                }

                AsReadOnly(Local_AxisDrawing, PlotArea);
                if (!DonoutMaxSizeCalculation && !ChartIsPie)
                {
                    for (int k = Local_Rectangles.Length - 1; k >= 0; k--) //Must respect the zorder: back to front.
                    {
                        Setting(Local_AxisDrawing, Local_Rectangles[k], AxisInSeries[k]);
                    }
                }

                GetFolder(Local_AxisDrawing, PlotArea);

                bool AxisLabelsDrawn = false;
                // One row per subchart, each sized to that subchart's series count. ReadData fills
                // it and GetCalendar reads it when drawing labels.
                TUIRectangle[][] DataLabelRectangle = new TUIRectangle[SeriesInSubChart.Length][];
                for (int k = 0; k < SeriesInSubChart.Length; k++) DataLabelRectangle[k] = new TUIRectangle[SeriesInSubChart[k]];

                // This inner save and restore limits the plot-rectangle clip to ReadData. Axes,
                // labels and titles drawn later are not clipped to the plot.
                BottomPadding.SaveState();
                try
                {
                    BottomPadding.SetClipReplace(AcceptsAny(Local_PreferredRectangle));
                    ReadData(Local_AxisDrawing, RootNamespaces, SpacePaths, OuterOptions, Local_PreferredRectangle, Local_SeriesValues,
                        BubbleSeries, SeriesInSubChart, AxisInSeries, Local_Rectangles, SeriesOnSecondaryAxis, NameSubsumed, r, PlotArea, ref AxisLabelsDrawn, DataLabelRectangle);
                }
                finally
                {
                    BottomPadding.RestoreState();
                }

                // The last argument is !AxisLabelsDrawn, so axis labels are drawn here only if
                // ReadData did not draw them.
                ExpectAllNodes(Local_AxisDrawing, r, Local_PreferredRectangle, RootNamespaces, Local_Rectangles, AxisInSeries,  PlotArea, true, !AxisLabelsDrawn);

                // Runs after axes and series are drawn and before the labelled ClientMessage is
                // built; CreateAllman uses the same Factorys as the plot handler.
                AirportInfo ChartExecution = new AirportInfo(this, Local_AxisDrawing, SpacePaths, OuterOptions, Local_Rectangles, AxisInSeries, Local_SeriesValues, Local_PreferredRectangle, Factorys);
                ChartExecution.CreateAllman();

                ClientMessage Local_ChartDrawingWithLabels = new ClientMessage(this, BaseCommit, BottomPadding, SpacePaths, r, MaxSize, r, RootNamespaces, FoundIssues, OuterOptions, Local_SeriesValues, AxisValues, Local_AxisDrawing, LattLayoutAsExcel2003, ScanInterval, Columns,
                    OriginalDataLabelText, Local_PlotHandler);

                // Draws the chart title and data labels, using the rectangles ReadData stored in
                // DataLabelRectangle.
                Local_ChartDrawingWithLabels.GetCalendar(OriginalChartTitle, NameSubsumed, DataLabelRectangle);

                // Local_Rectangles[k] and AxisInSeries[k] are paired by index. Each axis title is
                // placed against its partner axis using the measuring ClientMessage, then drawn
                // with the labelled one.
                for (int k = 0; k < Local_Rectangles.Length; k++)
                {
                    if (Local_Rectangles[k].DbPathDescr)
                    {
                        EnumParamProps(Local_Rectangles[k], AxisInSeries[k], r, MaxSize, Local_PreferredRectangle, Names, Local_ChartDrawing, SpacePaths.DefaultAxisTitleFont);
                        Whitespace2(SpacePaths, Local_ChartDrawingWithLabels, Local_Rectangles[k].DwMinor);
                    }
                }
                for (int k = 0; k < AxisInSeries.Length; k++)
                {
                    if (AxisInSeries[k].DbPathDescr)
                    {
                        EnumParamProps(AxisInSeries[k], Local_Rectangles[k], r, MaxSize, Local_PreferredRectangle, Names, Local_ChartDrawing, SpacePaths.DefaultAxisTitleFont);
                        Whitespace2(SpacePaths, Local_ChartDrawingWithLabels, AxisInSeries[k].DwMinor);
                    }
                }

                Local_PlotHandler.AddMoreTask(SideTitleW);
            }
            finally
            {
                BottomPadding.RestoreState();
            }
		}

        /// <summary>
        /// True only for Pie. Doughnut and other types give false.
        /// </summary>
        private static bool OpenConnection(TChartType CreationTime)
        {
            return CreationTime == TChartType.Pie;
        }

        /// <summary>
        /// Draws one axis-title label in the chart's default axis title font, with an empty
        /// rectangle.
        /// </summary>
        private static void Whitespace2(ExcelChart NameChanged, ClientMessage PlaParent, TDataLabel ContinueKind)
        {
            PlaParent.SendNull(ContinueKind, null, NameChanged.DefaultAxisTitleFont, TUIRectangle.Empty, false);
        }

        /// <summary>
        /// The three steps must run in this order. ToCode produces series counts, axes,
        /// secondary-axis series and axis values. Unindent builds FormIndex from those.
        /// AppendChange then works on both results for the given rectangle.
        /// </summary>
        private void TestClassName(ExcelChart OutputFiles, UdtSym NestedSource, TUIRectangle DeviceId, ChartSeries[] NullPointer, TChartOptions[] TrueBool, TChartAxis[] PauseRequested, out int[] IsCharSetAnsi, out TypeNameObject[] RequestUri, out int[] EmptyTemplate, ref object[][] FindAppData, out TypeNameObject[] FormIndex)
        {
            ToCode(DeviceId, NestedSource, OutputFiles, NullPointer, TrueBool, PauseRequested, out IsCharSetAnsi, out RequestUri, out EmptyTemplate, ref FindAppData);
            Unindent(DeviceId, NestedSource, OutputFiles, NullPointer, TrueBool, PauseRequested, IsCharSetAnsi, RequestUri, out FormIndex);
            AppendChange(FormIndex, IsCharSetAnsi, NestedSource, DeviceId);
        }

        /// <summary>
        /// Applies a manual plot-area layout. It returns false and leaves the rectangle unchanged
        /// when there is no plot area, either size is automatic, X2 or Y2 is not positive, or an
        /// inner-target layout is not automatic.
        /// </summary>
        private static bool AutoDetect(ref TUIRectangle StatsPeriodSec, ExcelChart MasterStatus, TUIRectangle TagName, TUIRectangle InitString, TChartOptions[] ReturnValue)
        {
            if (MasterStatus.PlotArea == null || MasterStatus.PlotArea.CalculatedPosition.WidthMode == TChartLayoutMode.Automatic ||
                MasterStatus.PlotArea.CalculatedPosition.HeightMode == TChartLayoutMode.Automatic ||
                MasterStatus.PlotArea.CalculatedPosition.X2 <= 0 ||
                MasterStatus.PlotArea.CalculatedPosition.Y2 <= 0) return false;


            if (MasterStatus.PlotArea.Position.LayoutTarget == TChartLayoutTarget.Inner && !MasterStatus.PlotArea.Position.IsAutomatic)
                return false;

            // The stored layout is resolved against the chart rectangle from the origin, then
            // combined with the current rectangle and MaxSize, then adjusted for the chart
            // options. The rectangle is replaced only when the result is larger than 1 in each
            // direction and differs from the current one.
            TUIRectangle MaxSize = MasterStatus.PlotArea.CalculatedPosition.CalcRect(new TPointF(0, 0), TagName);
            MaxSize = DumpSummary(StatsPeriodSec, MaxSize);
            MaxSize = DumpSummary(MaxSize, InitString);
            MaxSize = TestDivide(ReturnValue, MaxSize.X, MaxSize.Y, MaxSize.Right, MaxSize.Bottom);
            if (MaxSize.Height <= 1 || MaxSize.Width <= 1 || StatsPeriodSec == MaxSize) return false;

            StatsPeriodSec = MaxSize;
            return true;
        }

        /// <summary>
        /// Returns the size of the chart area calculated by flexcel.
        /// </summary>
        public TUIRectangle HasParameters()
        {
            // Recomputes the chart area from the instance's Nickname and Columns, which
            // AsSucceeded also sets. Non-xlsx charts are inflated by -TheBool1.
            return ReadMapping(Nickname, !Columns, new OptionsBase(FoundIssues, !Columns));
        }

        /// <summary>
        /// Returns the rectangle as given when ChildProperty is false.
        /// </summary>
        private static TUIRectangle ReadMapping(TUIRectangle Centimeters, bool ChildProperty, OptionsBase IsEventBus)
        {
            TUIRectangle r = Centimeters;
            if (ChildProperty) r.Inflate(-IsEventBus.TheBool1, -IsEventBus.TheBool1);
            return r;
        }

        /// <summary>
        /// Has three outcomes. A missing title, or one with no values or a single empty string,
        /// becomes a label linked to the chart title whose only value is the series' TitleValue. A
        /// title with text options but no font gets a clone with a scale-1 Arial font. Otherwise
        /// the label is returned as is.
        /// </summary>
        private static TDataLabel HandleEsc(TDataLabel Salary, ChartSeries NodeView, TFlxChartFont Heading)
        {
            if ((Salary == null || Salary.LabelValues == null || Salary.LabelValues.Length == 0) || ReadSemantics(Salary))
            {
                TDataLabel title = Salary == null ? new TDataLabel() : (TDataLabel)Salary.Clone();
                title.LinkedTo = TLinkOption.ChartTitle;
                if (NodeView != null) title.LabelValues = new object[] { NodeView.TitleValue };

                // Fills in the caller's default title font only when text options exist without a
                // font.
                if (title.TextOptions != null && title.TextOptions.Font == null) title.TextOptions.Font = Heading;
                return title;
            }
            if (Salary.TextOptions != null && Salary.TextOptions.Font == null)
            {
                TDataLabel title = (TDataLabel)Salary.Clone();
                title.TextOptions.Font = new TFlxChartFont();
                title.TextOptions.Font.Scale = 1;
                title.TextOptions.Font.Font = new TFlxFont("Arial", 360, Colors.Black);

                return title;
            }
            return Salary;
        }

        /// <summary>
        /// Callers must ensure LabelValues is not null. The result is true only for exactly one
        /// value that is an empty string, because a null element fails the is-string test.
        /// </summary>
        private static bool ReadSemantics(TDataLabel UniqueColumns)
        {
            if (UniqueColumns.LabelValues.Length != 1) return false;
            if (!(UniqueColumns.LabelValues[0] is string)) return false;
            string s = (string)UniqueColumns.LabelValues[0];
            return string.IsNullOrEmpty(s);
        }

        /// <summary>
        /// Returns the first non-null label whose DataPointIndex is -1. It returns null when the
        /// array is null or has no such label.
        /// </summary>
        private static TDataLabel ContainsItem(TDataLabel[] ToolItem)
        {
            if (ToolItem == null) return null;
            for (int k = 0; k < ToolItem.Length; k++)
            {
                if (ToolItem[k] == null) continue;
                if (ToolItem[k].DataPointIndex == -1) return ToolItem[k];
            }

            return null;
        }

        /// <summary>
        /// returns true if all options are Pie, false if any of them is different.
        /// </summary>
        private static bool OnEmit(TChartOptions[] PersistIfNull)
        {
            // Starts false, so an empty options array counts as not pie.
            bool Modes = false;
            for (int r = 0; r < PersistIfNull.Length; r++)
            {
                if (!OpenConnection(PersistIfNull[r].ChartType)) return false;
                Modes = true;
            }
            return Modes;
        }

        /// <summary>
        /// Places the chart title and stores where it goes. It does nothing when the title is
        /// missing, deleted or has no text options. The measured title is centred horizontally at
        /// height ItemsMoved.
        /// </summary>
        private void LoadWordList(TDataLabel DoIndent, TUIRectangle IsCapped, TUIRectangle ServerUrl, ClientMessage Extrainfo, OptionsBase DateTime2, TFlxChartFont InvalidDSig)
        {
            if (DoIndent == null) return;
            if (DoIndent.LabelOptions == null || DoIndent.LabelOptions.Deleted) return;
            if (DoIndent.TextOptions == null) return;

            TUIRectangle InflatedS = OptionsBase.CreateBlobs(ref IsCapped, OptionsBase.DatabaseReset);

            TUIRectangle Temp = CreateHandle(InflatedS, DoIndent, Extrainfo, "Chart Title", InvalidDSig, ServerUrl);
            // Example: a chart 400 wide and a title 120 wide give X = (400 - 120) / 2 = 140.
            TPointF Loc = new TPointF((IsCapped.Width - Temp.Width) / 2, DateTime2.ItemsMoved);

            if (DoIndent.LabelOptions.Position != TDataLabelPosition.Automatic)
            {
                // A non-automatic position is resolved by ShowErrorBox on its 0 to 4000 scale
                // against the full chart rectangle.
                Loc = ShowErrorBox(Loc, DoIndent, IsCapped, ServerUrl, ServerUrl, 4000, false, 1, 1);
            }

            IsInMemory(IsCapped, ref Loc, Temp);
            // The location is stored as fractions of the chart: X 140 on a 400-wide chart becomes
            // 0.35.
            DoIndent.PositionZeroBased = new TChartRelativeRectangle(TChartLayoutMode.Edge, TChartLayoutMode.Edge, TChartLayoutMode.Factor, TChartLayoutMode.Factor,
                (double)Loc.X / IsCapped.Width, (double)Loc.Y / IsCapped.Height, Temp.Width / IsCapped.Width, Temp.Height / IsCapped.Height);

            DoIndent.EnclosingRect = TestDBRef(IsCapped, DoIndent.EnclosingRect, Loc, Temp.Width, Temp.Height, DoIndent.EnclosingRectRotation);
        }

        /// <summary>
        /// Clamps the box inside the container, left and top first, then right and bottom. A box
        /// wider than the container ends up with negative X: container 100, box 120 and X 10 give X
        /// = -20.
        /// </summary>
        private static void IsInMemory(TUIRectangle BackContent, ref TPointF IsBsonMinKey, TUIRectangle ConnectTimeout)
        {
            if (IsBsonMinKey.X < 0) IsBsonMinKey.X = 0;
            if (IsBsonMinKey.X + ConnectTimeout.Width > BackContent.Width) IsBsonMinKey.X = BackContent.Width - ConnectTimeout.Width;

            if (IsBsonMinKey.Y < 0) IsBsonMinKey.Y = 0;
            if (IsBsonMinKey.Y + ConnectTimeout.Height > BackContent.Height) IsBsonMinKey.Y = BackContent.Height - ConnectTimeout.Height;
        }

        /// <summary>
        /// Converts a manual label position into a location relative to NeedLocation.
        /// PositionZeroBased wins when present. Otherwise the stored Xls point is used.
        /// </summary>
        private static TPointF ShowErrorBox(TPointF IsCustom, TDataLabel OnlyInB, TUIRectangle NeedLocation, TUIRectangle MaxRecursions, TUIRectangle Decorator, double Surname, bool BlargPlus3, double Website, double IsFrozen)
        {
            TPointF CalculatedLocation = new TPointF(NeedLocation.Left + IsCustom.X, NeedLocation.Top + IsCustom.Y);
            if (OnlyInB.PositionZeroBased != null)
            {
                TUIRectangle MaxSize = OnlyInB.PositionZeroBased.Value.CalcRect(CalculatedLocation, NeedLocation);
                return new TPointF(MaxSize.X - NeedLocation.Left, MaxSize.Y - NeedLocation.Top);
            }
            else
            {
                TXlsChartLabelPosition Vals = OnlyInB.PositionXls;
                // Absolute points are on a 0 to 4000 scale of MaxRecursions. Point.X 2000 on a
                // width of 300 gives X = 150. The Left and Top terms cancel out.
                if (Vals.PointIs0to4000) return new TPointF(NeedLocation.Left - NeedLocation.Left + (MaxRecursions.Width * Vals.Point.X / 4000.0),
                    NeedLocation.Top - NeedLocation.Top + (MaxRecursions.Height * Vals.Point.Y / 4000.0));

                // Relative points offset the default location. BlargPlus3 swaps the point's X and
                // Y. Example: Website 1, Decorator width 400, DValue 200 and Surname 4000 add 20
                // to X.
                double DValue = BlargPlus3 ? Vals.Point.Y : Vals.Point.X;
                double DWidth = BlargPlus3 ? Vals.Point.X : Vals.Point.Y;

                double NewX = CalculatedLocation.X - NeedLocation.Left + (Website * Decorator.Width * DValue / Surname);
                double NewY = CalculatedLocation.Y - NeedLocation.Top + (IsFrozen * Decorator.Height * DWidth / Surname);
                return new TPointF(NewX, NewY);
            }
        }

        /// <summary>
        /// Places one axis title against its partner axis. A title that is missing, deleted or has
        /// no text options is skipped. A zero cached size is remeasured with CreateHandle and kept
        /// in ReceivedTotal.
        /// </summary>
        private void EnumParamProps(TypeNameObject NavigateBack, TypeNameObject Between, TUIRectangle WrittenEvents, TUIRectangle ValueIUser, TUIRectangle RealInput, OptionsBase Verbose, ClientMessage Exponent, TFlxChartFont Protected)
        {
            if (NavigateBack.DwMinor == null) return;
            if (NavigateBack.DwMinor.LabelOptions == null || NavigateBack.DwMinor.LabelOptions.Deleted) return;
            if (NavigateBack.DwMinor.TextOptions == null) return;

            double TextWidth = NavigateBack.ReceivedTotal.Width;
            double TextHeight = NavigateBack.ReceivedTotal.Height;

            if (TextWidth == 0 || TextHeight == 0)
            {
                NavigateBack.ReceivedTotal = CreateHandle(WrittenEvents, NavigateBack.DwMinor, Exponent, "Axis Title", Protected, ValueIUser);

                TextWidth = NavigateBack.ReceivedTotal.Width;
                TextHeight = NavigateBack.ReceivedTotal.Height;
            }

            TChartLegendPos LegendPlacement = TestNotNull(NavigateBack, Between);
            double NewX;
            double NewY;
            // When Advapi32 is set, the title is centred horizontally over the plot and placed
            // above or below it. Otherwise it is centred vertically and placed left or right.
            // TestNotNull picks the side.
            if (NavigateBack.Advapi32)
            {
                NewX = RealInput.Left + RealInput.Width / 2 - TextWidth / 2;
                if (LegendPlacement == TChartLegendPos.Top)
                {
                    // A title that cannot overlap the chart sits fully above the top edge. Top 50
                    // and height 12 give Y = 38. An axis bound outside the plot moves the title
                    // beyond that bound, by TimeHours more.
                    double Height2 = (NavigateBack.DwMinor.LabelOptions != null && NavigateBack.DwMinor.LabelOptions.CanOverlapWithChart ? 0 : TextHeight);
                    if (NavigateBack.NoPeriod.ScrollPause != null && NavigateBack.NoPeriod.ScrollPause.Value < RealInput.Top) NewY = NavigateBack.NoPeriod.ScrollPause.Value - Height2 - Verbose.TimeHours;
                        else NewY = RealInput.Top - Height2;
                }
                else
                {
                    // For the bottom side, a title that cannot overlap starts at the plot bottom.
                    // One that can overlap ends at the bottom instead.
                    double Height2 = (NavigateBack.DwMinor.LabelOptions != null && NavigateBack.DwMinor.LabelOptions.CanOverlapWithChart ? TextHeight : 0);
                    if (NavigateBack.NoPeriod.Eclass != null && NavigateBack.NoPeriod.Eclass.Value > RealInput.Bottom) NewY = NavigateBack.NoPeriod.Eclass.Value - Height2 + Verbose.TimeHours;
                    else NewY = RealInput.Bottom - Height2;
                }
            }
            else
            {
                NewY = RealInput.Top + RealInput.Height / 2 - TextHeight / 2;
                if (LegendPlacement == TChartLegendPos.Left)
                {
                    // The same rules apply horizontally, using text width and RetrieveRowKey
                    // spacing, with CacheManager and AssyGen as the bounds.
                    double Width2 = (NavigateBack.DwMinor.LabelOptions != null && NavigateBack.DwMinor.LabelOptions.CanOverlapWithChart ? 0 : TextWidth);
                    if (NavigateBack.NoPeriod.CacheManager != null && NavigateBack.NoPeriod.CacheManager.Value < RealInput.Left) NewX = NavigateBack.NoPeriod.CacheManager.Value - Width2 - Verbose.RetrieveRowKey;
                        else NewX = RealInput.Left - Width2;
                }
                else
                {
                    double Width2 = (NavigateBack.DwMinor.LabelOptions != null && NavigateBack.DwMinor.LabelOptions.CanOverlapWithChart ? TextWidth : 0);
                    if (NavigateBack.NoPeriod.AssyGen != null && NavigateBack.NoPeriod.AssyGen.Value > RealInput.Right) NewX = NavigateBack.NoPeriod.AssyGen.Value - Width2 + Verbose.RetrieveRowKey;
                    else NewX = RealInput.Right - Width2;
                }
            }

            // Converts to coordinates relative to the chart rectangle, which ShowErrorBox,
            // IsInMemory and the stored fractions all expect.
            TPointF Loc = new TPointF(NewX - WrittenEvents.Left , NewY - WrittenEvents.Top);

            if (NavigateBack.DwMinor.LabelOptions.Position != TDataLabelPosition.Automatic)
            {
                // VLegend is the title's own axis when Advapi32 is set, otherwise the partner
                // axis, and HLegend is the other one.
                TypeNameObject VLegend = NavigateBack.Advapi32 ? NavigateBack : Between;             
                TypeNameObject HLegend = NavigateBack.Advapi32 ? Between : NavigateBack;

                // NWidth is -1 only when VLegend is the partner axis with Notebooks set. NHeight
                // defaults to -1 and becomes 1 only when HLegend is the partner axis with
                // Notebooks set. These signs scale the manual offset that ShowErrorBox applies on
                // its 1000 scale.
                double NWidth = VLegend.Notebooks && VLegend != NavigateBack ? -1 : 1; 
                double NHeight = HLegend.Notebooks && HLegend != NavigateBack ? 1 : -1;

                Loc = ShowErrorBox(Loc, NavigateBack.DwMinor, WrittenEvents, ValueIUser, RealInput, 1000, NavigateBack.Advapi32, NWidth, NHeight);
            }
            IsInMemory(WrittenEvents, ref Loc, new TUIRectangle(0, 0, TextWidth, TextHeight));
            NavigateBack.DwMinor.PositionZeroBased = new TChartRelativeRectangle(TChartLayoutMode.Edge, TChartLayoutMode.Edge, TChartLayoutMode.Factor, TChartLayoutMode.Factor,
                Loc.X / WrittenEvents.Width, Loc.Y / WrittenEvents.Height, TextWidth / WrittenEvents.Width, TextHeight / WrittenEvents.Height);

            NavigateBack.DwMinor.EnclosingRect = TestDBRef(WrittenEvents, NavigateBack.DwMinor.EnclosingRect, Loc, TextWidth, TextHeight, NavigateBack.DwMinor.EnclosingRectRotation);
        }
 
        /// <summary>
        /// Finds the box centre as location plus half the measured size. It then offsets by half of
        /// the rectangle MakeGoTo returns for the existing EnclosingRect at DateOnly degrees. The
        /// result keeps the existing EnclosingRect's width and height. With angle 0, location (140,
        /// 10) and size 120 by 20, the centre is (200, 20).
        /// </summary>
        private static TUIRectangle TestDBRef(TUIRectangle Schedules, TUIRectangle Value2, TPointF CustomKeys, double IsInValidState, double RunningSince, double DateOnly)
        {
            double width =  CustomKeys.X  + IsInValidState / 2;
            double height = CustomKeys.Y + RunningSince / 2;

            double SinAngle = Math.Sin(DateOnly * Math.PI / 180);
            double CosAngle = Math.Cos(DateOnly * Math.PI / 180);

            TUIRectangle Rotated = ClientMessage.MakeGoTo(Value2, SinAngle, CosAngle);
            return new TUIRectangle(Schedules.Left + width - (Rotated.Width / 2),
                Schedules.Top + height - (Rotated.Height / 2),
                Value2.Width, Value2.Height);
        }

        /// <summary>
        /// Checks how much the plot area title will move due to an overlay title.
        /// </summary>
        private static double GetReplies(TDataLabel DefaultStatus, TUIRectangle FilterString, TUIRectangle HttpWebRequest, ClientMessage IsResolved, OptionsBase MoreBlarg, TFlxChartFont Formatters)
        {
            // Returns 0 when the title is missing, deleted, has no text options, may overlap the
            // chart, or has no stored position.
            if (DefaultStatus == null) return 0;
            if (DefaultStatus.LabelOptions == null || DefaultStatus.LabelOptions.Deleted) return 0;
            if (DefaultStatus.TextOptions == null) return 0;
            if (DefaultStatus.LabelOptions.CanOverlapWithChart) return 0;
            if (DefaultStatus.PositionZeroBased == null) return 0; //not likely to happen as we are running after CalcPos
            // Otherwise the result is Y2 times the chart height, plus ItemsMoved unless Y2 is 0.
            // Y2 = 0.1, height 300 and ItemsMoved 5 give 35.
            double FixedSpace = DefaultStatus.PositionZeroBased.Value.Y2 == 0 ? 0 : MoreBlarg.ItemsMoved;
            return DefaultStatus.PositionZeroBased.Value.Y2 * FilterString.Height + FixedSpace;
        }
    }
	#endregion
}
