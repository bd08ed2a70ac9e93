/*
 * Lays out and draws one chart, with static helpers for series pens, marker cycling and axis
 * number formats. BeginExists computes a window inside the chart rectangle and gathers the visible
 * series, their data labels and error bars. It places the title, then runs up to three layout
 * passes until the plot rectangle stops moving, recomputing axis ranges after each pass. Then it
 * draws axes, plot and hit-test rectangles, and positions each axis title. Placed titles are
 * written back into their label as a fraction of the chart rectangle (PositionZeroBased) and as an
 * absolute EnclosingRect. BeginExists sets the fields LinkTo, ColorDodgeOp and ExitCode that later
 * helpers and InlineDefaults read.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal partial class MyClass : BooleanExpr
    {
        /// <summary>
        /// Builds a series line pen of the given width with round caps and joins; when the workbook
        /// prints in black and white the colour is black regardless of series, otherwise SetAnchor
        /// chooses it from the series index and style.
        /// </summary>
        internal static TUIPen FromXmlString(ExcelFile Workbook, int SeriesIndex, bool IsLine, double Width, ChartStyle Style, int SeriesCount)
        {
            TUIPen Result = TUIPen.Create(Workbook.PrintBlackAndWhite? Colors.Black : SetAnchor(Workbook, SeriesIndex, 8, IsLine, Style, SeriesCount), Width);
            Result.LineCap = TLineCap.Round;
            Result.LineJoin = TLineJoin.Round;
            
            return Result;
        }

        /// <summary>
        /// Cycles through nine marker types by index modulo 9, e.g. 10 % 9 = 1 gives Square and 8
        /// gives StandardDeviation; a negative index yields a negative remainder, e.g. -1, which
        /// falls to the default StandardDeviation.
        /// </summary>
        internal static TChartMarkerType CreateSalt(int Index)
        {
            switch (Index % 9)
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
        /// Returns false for X, Star and Plus and true for every other marker type.
        /// </summary>
        internal static bool GetTcpStats(TChartMarkerType MarkerType)
        {
            switch (MarkerType)
            {
                case TChartMarkerType.X: return false;
                case TChartMarkerType.Star: return false;
                case TChartMarkerType.Plus: return false;
                default: return true;
            }
        }
        
        /// <summary>
        /// Picks the number format for axis labels. A non-empty NumberFormat is returned as is.
        /// When it is null and the axis is not a date axis, SourceFormat is used instead. Only a
        /// date axis whose format is still null or empty gets a date pattern from its unit.
        /// </summary>
        internal static string GetIdentifier(string NumberFormat, string SourceFormat, FavoriteSite Axis, bool IsCategory)
        {
            string Result = NumberFormat;
            
            // The axis counts as a date axis when either RelativeUri or Watch is set; a null axis
            // never does.
            bool IsDateAxis = Axis != null && (Axis.RelativeUri || Axis.Watch);
            if (Result == null)
            {
                if (Axis == null || !IsDateAxis) Result = SourceFormat;
            }
            
            // A category axis with no axis, or whose Command2 is false, gets no date pattern, so a
            // null format stays null.
            bool NoDate =  (Axis == null || !Axis.Command2) && IsCategory;
                
            // Covers non-date axes, the no-date case and any non-empty format; only the remaining
            // date-axis cases reach the unit switch below.
            if ((Axis == null || !IsDateAxis) || NoDate || !string.IsNullOrEmpty(Result)) return Result;

            // Months gives "mmm-yy", Years gives "yyyy", and any other unit falls back to the
            // regional date string.
            switch (Axis.IntProperty2)
            {
                case TDateUnits.Months:
                    return "mmm-yy";

                case TDateUnits.Years:
                    return "yyyy";
            }
            return TFlxNumberFormat.RegionalDateString;
        }
        
        /// <summary>
        /// Renders the whole chart in a fixed order: window, series, title, iterative plot layout,
        /// axes, plot, hit-testing, axis titles and the final legend pass. Every early return below
        /// still runs the outer finally.
        /// </summary>
        internal void BeginExists(ExcelChart Chart, InputModel Context)
        {
            // These calls are balanced by IMPLICIT.AsNotFound in the outer finally, which runs on
            // every exit path including the early returns when a rectangle collapses.
            IMPLICIT.Create2DArray(IsEnumerable);
            IMPLICIT.ExceptionTest2();
            try
            {
                // Both values are stored in fields; ColorDodgeOp is true for xlsx charts and
                // decides below whether the window is shrunk.
                LinkTo = Chart.Style;
                ColorDodgeOp = Chart.IsXlsxChart;

                CreateHtml(Chart);

                TChartOptions[] ChartOptions = Chart.ChartOptions;
                TChart3dOptions Chart3dOptions = Chart.Chart3DOptions;
                TChartAxis[] Axis = Chart.GetChartAxis();
                TDataLabel[] Dl = Chart.GetDataLabels();

                TDataLabel Tl = Chart.GetTitle();

                // True only when a plot area exists and is flagged LayoutAsExcel2003; the same
                // flag reaches the spacing object and both drawers.
                bool AddPctToRounding = Chart.PlotArea != null && Chart.PlotArea.LayoutAsExcel2003; 
                StringCoda Spacing = new StringCoda(Vruler, AddPctToRounding);

                CsvQuotingMode Cp = new CsvQuotingMode(Dl, ChartOptions);

                TUIRectangle ChartRect = FakeDnsIpsCmd;
                // Non-xlsx charts lose Spacing.StockCount on every side, e.g. a 400 wide chart
                // with StockCount 5 gives a 390 wide window; an empty window means nothing is
                // drawn.
                TUIRectangle Window = SameContents(ChartRect, !ColorDodgeOp, Spacing);
                if (Window.Height <= 0 || Window.Width <= 0) return;
                
                ChartSeries[] SeriesValues = new ChartSeries[Chart.SeriesCount];
                TRichString[][] DataLabels = new TRichString[Chart.SeriesCount][];
                // rs runs across all subcharts, so DataLabels is one flat array in
                // subchart-then-series order; this indexing relies on the series of all subcharts
                // adding up to SeriesCount.
                int rs = 0;
                for (int i = 1; i <= Chart.SubchartCount; i++)
                {
                    for (int j = 1; j <= Chart.SeriesInSubchart(i); j++)
                    {
                        DataLabels[rs] = Chart.GetDataLabelsRange(i, j).Value;
                        rs++;
                    }
                }

                // sno counts only series whose data values are not hidden, so SeriesValues is
                // compacted while DataLabels keeps the full order.
                int sno = 0; 
                for (int i = 1; i <= SeriesValues.Length; i++)
                {
                    ChartSeries ser = Chart.GetSeries(i, false, true, true);
                    if (ser.DataValuesHidden) continue;
                    SeriesValues[sno] = ser;
                    
                    TChartType ChartType = Chart.ChartOptions[SeriesValues[sno].ChartOptionsIndex].ChartType;
                    
                    // Scatter and bubble series get the extra VisitElement pass; the chart type is
                    // read through the series' own ChartOptionsIndex.
                    if (ChartType == TChartType.Scatter || ChartType == TChartType.Bubble)
                    {
                        VisitElement(SeriesValues[sno]);
                    }
                    sno++;
                }
                
                // Trims the array to the visible series, e.g. 5 series with 2 hidden leaves an
                // array of 3 with no null gaps.
                if (sno != Chart.SeriesCount)
                {
                    ChartSeries[] NewValues = new ChartSeries[sno];
                    Array.Copy(SeriesValues, NewValues, sno);
                    SeriesValues = NewValues;
                }
                
                // These stay null until the first KeySet call inside the layout loop; the first
                // RunUndo call therefore gets null axis ranges.
                object[][] RangeValues = null;
                int[] PointCounts = null;
                FavoriteSite[] HAxisRang = null;
                FavoriteSite[] AxisRang = null;
                int[] SeriesGroups = null;
                
                // Error bars are computed from every visible series, since the callbacks index any
                // series j.
                for (int i = 0; i < SeriesValues.Length; i++)
                {
                    if (SeriesValues[i].VerticalErrorBars != null && SeriesValues[i].DataValues != null)
                    {
                        // Non-double data counts as 0, and any non-null value counts as present.
                        SeriesValues[i].VerticalErrorBars.CalcErrorValues(SeriesValues.Length, SeriesValues[i].DataValues.Length, (int j, int k) => SeriesValues[j].DataValues[k] is double ? (double)SeriesValues[j].DataValues[k] : 0, (int j, int k) => (SeriesValues[j].DataValues[k] != null), i);
                    }

                    if (SeriesValues[i].HorizontalErrorBars != null && SeriesValues[i].CategoriesValues != null)
                    {
                        // Unlike the vertical bars, a category value counts as present only when
                        // it is a double.
                        SeriesValues[i].HorizontalErrorBars.CalcErrorValues(SeriesValues.Length, SeriesValues[i].CategoriesValues.Length, (int j, int k) => SeriesValues[j].CategoriesValues[k] is double ? (double)SeriesValues[j].CategoriesValues[k] : 0, (int j, int k) => SeriesValues[j].CategoriesValues[k] is double, i);
                    }
                    
                }
                
                TUIRectangle Rect = TUIRectangle.Empty;
                

                // This drawer is built while RangeValues is still null and without a plot drawer;
                // it measures and places the chart and axis titles.
                MongoIdentity TitleDrawer = new MongoIdentity(this, TimeRange, null, 
                    Chart, ChartRect, Window, ChartRect, Context, Vruler, ChartOptions, SeriesValues, RangeValues, null, AddPctToRounding, 
                    CompiledType, ColorDodgeOp, DataLabels, null);

                bool ShowLegendKey = PagedQuery(ChartOptions, SeriesValues);

                // ExitCode must be set before MockDataReader is built, which receives it.
                ExitCode = new CommandScript(ChartOptions, SeriesValues);
                MockDataReader MyDrawer = new MockDataReader(this, TimeRange, IMPLICIT, 
                    Chart, ChartRect, Window, SeriesValues, Context, Vruler, ChartOptions, ShowLegendKey, AddPctToRounding, 
                    CompiledType, ExitCode);
                bool AllPies = ShowNextPage(ChartOptions);
                
                // With exactly one visible series, or a chart made only of pies, a missing or
                // blank title is replaced by the first series' title.
                if (SeriesValues.Length == 1 || (AllPies && SeriesValues.Length > 0) )
                {
                    Tl = CreateOptional(Tl, SeriesValues[0], Chart.DefaultTitleFont);
                }

                // LoadViewModel must run first because it sets PositionZeroBased, which
                // AddProfileArgs needs to give a non-zero height; that height goes to the legend
                // drawer now and again to GetJobDetail at the end.
                LoadViewModel(Tl, ChartRect, Window, TitleDrawer, Spacing, Chart.DefaultTitleFont);
                double TitleHeight = AddProfileArgs(Tl, ChartRect, Window, TitleDrawer, Spacing, Chart.DefaultTitleFont);
                MyDrawer.WriteBySize(TitleHeight);

                // Each pass lays out the plot using the axis ranges of the previous pass and then
                // recomputes ranges for the new rectangle. E.g. pass one (no ranges) gives rect A,
                // ranges are computed for A, and if pass two also gives A the loop stops. After
                // the third pass the ranges always match the last rectangle.
                for (int ii = 0; ii < 3; ii++) //human being cannot stand cycling endelessly
                {
                    TUIRectangle OldRect = Rect;
                    Rect = RunUndo(Context, Chart.PlotArea, Axis, AxisRang, HAxisRang, ref ChartRect, MyDrawer, TitleDrawer, Tl, ref RangeValues, Spacing,
                        ChartOptions, NotifyPaused(Dl), Chart.DefaultTitleFont, Chart.DefaultFont, Window);
                    if (Rect.Height <= 0 || Rect.Width <= 0) return;

                    if (Rect == OldRect) break;

                    KeySet(Chart, Context, Rect, SeriesValues, ChartOptions, Axis, out PointCounts, out HAxisRang, out SeriesGroups, ref RangeValues, out AxisRang);
      
                }

                // Ranges stay null only if no pass reached KeySet; then nothing is drawn.
                if (AxisRang == null || HAxisRang == null) return;

                // A NaN or infinite LastResult or OffsetTable on any axis stops rendering before
                // anything is plotted. The loops further down index AxisRang and HAxisRang with
                // one counter, so both arrays are expected to be the same length.
                for (int i = 0; i < HAxisRang.Length; i++)
                {
                    if (double.IsNaN(HAxisRang[i].LastResult) || double.IsInfinity(HAxisRang[i].LastResult)) return;
                    if (double.IsNaN(HAxisRang[i].OffsetTable) || double.IsInfinity(HAxisRang[i].OffsetTable)) return;
                }
                for (int i = 0; i < AxisRang.Length; i++)
                {
                    if (double.IsNaN(AxisRang[i].LastResult) || double.IsInfinity(AxisRang[i].LastResult)) return;
                    if (double.IsNaN(AxisRang[i].OffsetTable) || double.IsInfinity(AxisRang[i].OffsetTable)) return;
                }
                
                // A stored plot-area position may override the computed rectangle; the axis ranges
                // then have to be recomputed for it.
                if (NewObjectId(ref Rect, Chart, Window, ChartRect, ChartOptions))
                {
                    KeySet(Chart, Context, Rect, SeriesValues, ChartOptions, Axis, out PointCounts, out HAxisRang, out SeriesGroups, ref RangeValues, out AxisRang);
                }

                if (Rect.Width <= 1 || Rect.Height <= 1) return;

                ColorsFixture PlotDrawer = new ColorsFixture(IMPLICIT, Rect, FakeDnsIpsCmd, Window, Vruler);

                TChartPlotArea PlotArea = Chart.PlotArea;
                
                bool IsPie = false;
                // Only the first chart options entry is checked, and only for non-xlsx charts;
                // together with AllPies this decides whether axes are drawn.
                if (ChartOptions.Length > 0 && !Chart.IsXlsxChart) IsPie = SetIsUsed(ChartOptions[0].ChartType);

                GuessAstType(PlotDrawer, PlotArea);

                if (!IsPie && !AllPies)
                {
                    // Axes are drawn from the last range pair to the first.
                    for (int i = AxisRang.Length - 1; i >= 0; i--)
                    {
                        ReadAttributes(PlotDrawer, AxisRang[i], HAxisRang[i]);
                    }
                }

                AddDashes(PlotDrawer, PlotArea);

                bool PlotDrawn = false;
                // One hit-test rectangle per point of each series group, filled by AppendDigit
                // while plotting and read later by HitTestCore.
                TUIRectangle[][] HitTestRects = new TUIRectangle[PointCounts.Length][];
                for (int i = 0; i < PointCounts.Length; i++)
                {
                    HitTestRects[i] = new TUIRectangle[PointCounts[i]];
                }
                // A second setup scoped to the plot rectangle wraps only the plot drawing; the
                // inner finally releases it before the axis and label passes.
                IMPLICIT.ExceptionTest2();
                try
                {
                    IMPLICIT.Create2DArray(GetTreeHeight(Rect));
                    AppendDigit(PlotDrawer, Context, Chart, ChartOptions, Rect, SeriesValues, PointCounts, HAxisRang, AxisRang, SeriesGroups, Cp, ChartRect, PlotArea,  ref PlotDrawn, HitTestRects);    
                }
                finally
                {
                    IMPLICIT.AsNotFound();
                }
                // !PlotDrawn tells BeforeTest whether AppendDigit drew the plot.
                BeforeTest(PlotDrawer, ChartRect, Rect, Context, AxisRang, HAxisRang, PlotArea, true, !PlotDrawn);
                
                // Unlike TitleDrawer, this drawer has the filled RangeValues, the plot drawer and
                // the legend drawer, so data labels can be placed against the drawn plot.
                MongoIdentity Hit = new MongoIdentity(this, TimeRange, IMPLICIT, 
                    Chart, ChartRect, Window, ChartRect, Context, Vruler, ChartOptions, SeriesValues, RangeValues, PlotDrawer, AddPctToRounding, 
                    CompiledType, ColorDodgeOp, DataLabels, MyDrawer);
                Hit.HitTestCore(Tl, Cp, HitTestRects);

                // Axis titles are placed after the plot so their position can use the final plot
                // rectangle; each one is drawn through Hit with an empty rectangle.
                for (int i = 0; i < AxisRang.Length; i++)
                {
                    if (AxisRang[i].SiteUrl)
                    {
                        MixedMethod(AxisRang[i], HAxisRang[i], ChartRect, Window, Rect, Spacing, TitleDrawer, Chart.DefaultAxisTitleFont);
                        GetReturnee(Chart, Hit, AxisRang[i].Managed);
                    }
                }

                for (int i = 0; i < HAxisRang.Length; i++)
                {
                    if (HAxisRang[i].SiteUrl)
                    {
                        MixedMethod(HAxisRang[i], AxisRang[i], ChartRect, Window, Rect, Spacing, TitleDrawer, Chart.DefaultAxisTitleFont);
                        GetReturnee(Chart, Hit, HAxisRang[i].Managed);
                    }
                }

                // Finishes the legend with the same title height it was given before layout.
                MyDrawer.GetJobDetail(TitleHeight);
            }
            finally
            {
                IMPLICIT.AsNotFound();
            }
        }
		
        /// <summary>
        /// Only Pie counts here; no other chart type is treated as a pie by this check.
        /// </summary>
        private static bool SetIsUsed(TChartType ChartType)
        {
            return ChartType == TChartType.Pie;
        }

        private static void GetReturnee(ExcelChart Chart, MongoIdentity Drawer, TDataLabel Label)
        {
            Drawer.IsMapped(Label, null, Chart.DefaultAxisTitleFont, TUIRectangle.Empty, false);
        }
        
        /// <summary>
        /// The order matters: MakeRequestFor produces the point counts and HAxisRang that
        /// SelectItem needs to build AxisRang, and GetCompilation then works on AxisRang.
        /// </summary>
        private void KeySet(ExcelChart Chart, InputModel Context, TUIRectangle PlotRect, ChartSeries[] SeriesValues, TChartOptions[] ChartOptions,
            TChartAxis[] Axis, out int[] PointCounts, out FavoriteSite[] HAxisRang, out int[] SeriesGroups, ref object[][] RangeValues, out FavoriteSite[] AxisRang)
        {
            MakeRequestFor(PlotRect, Context, Chart, SeriesValues, ChartOptions, Axis, out PointCounts, out HAxisRang, out SeriesGroups, ref RangeValues);
            SelectItem(PlotRect, Context, Chart, SeriesValues, ChartOptions, Axis, PointCounts, HAxisRang, out AxisRang);
            GetCompilation(AxisRang, PointCounts, Context, PlotRect);
        }

        /// <summary>
        /// Returns true and replaces PlotRect only when the plot area has a usable calculated
        /// position that yields a different rectangle larger than 1 by 1. A null plot area, a None
        /// layout mode or a non-positive X2 or Y2 returns false. So does a non-automatic layout
        /// that targets the inner area.
        /// </summary>
        private bool NewObjectId(ref TUIRectangle PlotRect, ExcelChart Chart, TUIRectangle Window, TUIRectangle ChartRect, TChartOptions[] ChartOptions)
        {
            if (Chart.PlotArea == null || Chart.PlotArea.CalculatedPosition.WidthMode == TChartLayoutMode.None
                || Chart.PlotArea.CalculatedPosition.HeightMode == TChartLayoutMode.None
                || Chart.PlotArea.CalculatedPosition.X2 <= 0 || Chart.PlotArea.CalculatedPosition.Y2 <= 0) return false;

            if (Chart.PlotArea.Position.LayoutTarget == TChartLayoutTarget.Inner && !Chart.PlotArea.Position.IsAutomatic) return false;


            // The calculated position is resolved against the window, then combined with the
            // current plot rectangle and the chart rectangle through SetupCookies before
            // CreateProcess adjusts it for the chart options.
            TUIRectangle Rect = Chart.PlotArea.CalculatedPosition.CalcRect(new TPointF(0, 0), Window);
            Rect = SetupCookies(PlotRect, Rect);   
            Rect = SetupCookies(Rect, ChartRect);
            Rect = CreateProcess(ChartOptions, Rect.X, Rect.Y, Rect.Right, Rect.Bottom);
            if (Rect.Height <= 1 || Rect.Width <= 1) return false;

            if (PlotRect == Rect) return false;

            PlotRect = Rect;
            return true;
        }


        /// <summary>
        /// Recomputes the drawing window from the ColorDodgeOp field set by BeginExists; the
        /// spacing here gets !ColorDodgeOp as its second argument, where BeginExists passes
        /// AddPctToRounding.
        /// </summary>
        public TUIRectangle InlineDefaults()
        {
            return SameContents(FakeDnsIpsCmd, !ColorDodgeOp, new StringCoda(Vruler, !ColorDodgeOp));
        }

        /// <summary>
        /// With Shrink set, Inflate is called with -StockCount on both axes, so each side moves in
        /// by StockCount; otherwise the rectangle is returned as given.
        /// </summary>
        private static TUIRectangle SameContents(TUIRectangle ChartRect, bool Shrink, StringCoda Spacing)
        {
            TUIRectangle Window = ChartRect;
            if (Shrink) Window.Inflate(-Spacing.StockCount, -Spacing.StockCount);
            return Window;
        }

        /// <summary>
        /// Chooses the title to draw. A missing title, an empty value list or a single empty string
        /// is replaced, when a series is given, by a label linked to the chart title that holds the
        /// series title. A title whose text options lack a font gets a black Arial font. Otherwise
        /// the title is returned unchanged.
        /// </summary>
        private TDataLabel CreateOptional(TDataLabel Title, ChartSeries Series, TFlxChartFont DefaultFont)
        {
            if (Title == null || Title.LabelValues == null || Title.LabelValues.Length == 0 || GetParameters(Title))
            {
                if (Series != null)
                {
                    TDataLabel Result = Title == null ? new TDataLabel() : (TDataLabel)Title.Clone();
                    Result.LinkedTo = TLinkOption.ChartTitle;
                    Result.LabelValues = new object[] { Series.TitleValue };
                    // Only a missing font is filled in; a label without text options is left as it
                    // is.
                    if (Result.TextOptions != null && Result.TextOptions.Font == null) Result.TextOptions.Font = DefaultFont;

                    return Result;
                }
            }

            if (Title.TextOptions != null && Title.TextOptions.Font== null)
            {
                TDataLabel Result = (TDataLabel)Title.Clone();
                Result.TextOptions.Font = new TFlxChartFont();
                Result.TextOptions.Font.Scale = 1;
                // The size and other font arguments are used as given here.
                Result.TextOptions.Font.Font = new TFlxFont("Arial", 360, (TExcelColor)Colors.Black, TFlxFontStyles.None, TFlxUnderline.None, 0, 0, TFontScheme.None);
                return Result;


            }

            return Title;
        }

        /// <summary>
        /// True only when the label has exactly one value and that value is an empty string; a null
        /// value or any non-string gives false.
        /// </summary>
        private static bool GetParameters(TDataLabel Label)
        {
            if (Label.LabelValues.Length != 1) return false;
            string Result = Label.LabelValues[0] as string;

            // This is true whenever the value is not a string, including null.
            if (Result == null && !(Label.LabelValues[0] is string)) return false;
            
            return (string.IsNullOrEmpty(Result));
        }

        /// <summary>
        /// Returns the first non-null label whose DataPointIndex is -1, or null when there is none
        /// or the array is null.
        /// </summary>
        private TDataLabel NotifyPaused(TDataLabel[] Labels)
        {
            if (Labels == null) return null;
            for (int i = 0; i < Labels.Length; i++)
            {
                if (Labels[i] != null && Labels[i].DataPointIndex == -1) return Labels[i];
            }

            return null;
        }

        /// <summary>
        /// True only when there is at least one options entry and every entry is a pie; an empty
        /// array gives false.
        /// </summary>
        private static bool ShowNextPage(TChartOptions[] ChartOptions)
        {
            bool Result = false;
            for (int i = 0; i < ChartOptions.Length; i++)
            {
                if (!SetIsUsed(ChartOptions[i].ChartType)) return false;
                Result = true;
            }

            return Result;
        }

		

        /// <summary>
        /// Places the chart title and stores its placement in the label. Missing, deleted or
        /// text-less titles are skipped and keep their old placement.
        /// </summary>
        private void LoadViewModel(TDataLabel Title, TUIRectangle ChartRect, TUIRectangle Window, MongoIdentity Drawer, StringCoda Spacing, TFlxChartFont DefaultFont)
        {
            if (Title == null) return;
            if (Title.LabelOptions == null || Title.LabelOptions.Deleted) return;
            if (Title.TextOptions == null) return;

            // TestWhereBIsD gets the local ChartRect by reference along with the title spacing and
            // returns the area the title is measured in.
            TUIRectangle TitleArea = StringCoda.TestWhereBIsD(ref ChartRect, Spacing.SecondOne);

            TUIRectangle TitleRect = Redden(TitleArea, Title, Drawer, "Chart Title", DefaultFont, Window);
            // The default position centres the title horizontally at Spacing.BestFriend from the
            // top, e.g. a 100 wide title in a 400 wide chart starts at X 150.
            TPointF TitlePos = new TPointF((ChartRect.Width - TitleRect.Width) / 2, Spacing.BestFriend);
            if (Title.LabelOptions.Position != TAxisElementPosition.LayoutAsInExcel)
            {
                // Any position other than LayoutAsInExcel is resolved through FailMismatch with
                // the window as plot rectangle and scale 4000.
                TitlePos = FailMismatch(TitlePos, Title, ChartRect, Window, Window, 4000, false, 1, 1);
            }

            AnyIsHiddenBy(ChartRect, ref TitlePos, TitleRect);
            
            // Stored as fractions of the chart rectangle, e.g. X 150 in a 400 wide chart becomes
            // 0.375.
            Title.PositionZeroBased = new TChartRelativeRectangle(TChartLayoutMode.Edge, TChartLayoutMode.Edge, TChartLayoutMode.Factor, TChartLayoutMode.Factor, TitlePos.X / ChartRect.Width, TitlePos.Y / ChartRect.Height, TitleRect.Width / ChartRect.Width, TitleRect.Height / ChartRect.Height);
            Title.EnclosingRect = IsUnicode(ChartRect, Title.EnclosingRect, TitlePos, TitleRect.Width, TitleRect.Height, Title.EnclosingRectRotation);

        }

        /// <summary>
        /// Clamps the position so the box stays inside the chart rectangle. If the box is larger
        /// than the chart the second test wins and the position goes negative, e.g. width 500 in a
        /// 400 chart gives X -100.
        /// </summary>
        private static void AnyIsHiddenBy(TUIRectangle ChartRect, ref TPointF Pos, TUIRectangle Size)
        {
            if (Pos.X < 0) Pos.X = 0;
            if (Pos.X + Size.Width > ChartRect.Width) Pos.X = ChartRect.Width - Size.Width;

            if (Pos.Y < 0) Pos.Y = 0;
            if (Pos.Y + Size.Height > ChartRect.Height) Pos.Y = ChartRect.Height - Size.Height;
        }

        /// <summary>
        /// Turns a label's stored position into a point relative to the chart rectangle. An
        /// explicit PositionZeroBased wins; otherwise the Xls position is read in one of two ways.
        /// </summary>
        private TPointF FailMismatch(TPointF Pos, TDataLabel Label, TUIRectangle ChartRect, TUIRectangle Window, TUIRectangle PlotRect, double Scale, bool Rotated, double XFactor, double YFactor)
        {
            TPointF Ref = new TPointF(ChartRect.Left + Pos.X, ChartRect.Top + Pos.Y);
            if (Label.PositionZeroBased != null)
            {
                TUIRectangle PosOverride = Label.PositionZeroBased.Value.CalcRect(Ref, ChartRect);
                return new TPointF(PosOverride.X - ChartRect.Left, PosOverride.Y - ChartRect.Top);
            }

            TXlsChartLabelPosition XlsPos = Label.PositionXls;
            // In 0 to 4000 units the point is a share of the window size, e.g. Point.X 2000 in an
            // 800 wide window gives 400; the Left - Left terms cancel to 0.
            if (XlsPos.PointIs0to4000) return new TPointF(ChartRect.Left - ChartRect.Left + Window.Width * XlsPos.Point.X / 4000, ChartRect.Top - ChartRect.Top + Window.Height * XlsPos.Point.Y / 4000);
            
            // When rotated the Xls point's X and Y are swapped before use.
            double x = Rotated ? XlsPos.Point.Y : XlsPos.Point.X; 
            double y = Rotated ? XlsPos.Point.X : XlsPos.Point.Y;

            // Otherwise the point is an offset from the default position scaled by the plot size,
            // e.g. plot width 300, x 100, Scale 1000 and XFactor -1 moves it by -30.
            double FinalX = Ref.X - ChartRect.Left + XFactor * PlotRect.Width * x / Scale;
            double FinalY = Ref.Y - ChartRect.Top + YFactor * PlotRect.Height * y / Scale;

            return new TPointF(FinalX, FinalY);
        }
        
        /// <summary>
        /// Places an axis title next to the plot rectangle and writes the result into the axis
        /// label, as LoadViewModel does for the chart title.
        /// </summary>
        private void MixedMethod(FavoriteSite Axis, FavoriteSite OtherAxis, TUIRectangle ChartRect, TUIRectangle Window, TUIRectangle PlotRect, StringCoda Spacing, MongoIdentity Drawer, TFlxChartFont DefaultFont)
        {
            if (Axis.Managed == null) return;
            if (Axis.Managed.LabelOptions == null || Axis.Managed.LabelOptions.Deleted) return;
            if (Axis.Managed.TextOptions == null) return;

            double X, Y;
            double TitleWidth = Axis.UseCookies.Width;
            double TitleHeight = Axis.UseCookies.Height;
            // The cached size in UseCookies is measured only when its width or height is 0, and
            // the measurement is kept on the axis.
            if (TitleWidth == 0 || TitleHeight == 0)
            {
                Axis.UseCookies = Redden(ChartRect, Axis.Managed, Drawer, "Axis Title", DefaultFont, Window);
                TitleWidth = Axis.UseCookies.Width;
                TitleHeight = Axis.UseCookies.Height;
            }

            TChartLegendPos Placement = Passes(Axis, OtherAxis);

            // With Colorizer set the title is centred horizontally above or below the plot,
            // otherwise centred vertically to its left or right.
            if (Axis.Colorizer)
            {

                X = PlotRect.Left + PlotRect.Width / 2 - TitleWidth / 2;
                if (Placement == TChartLegendPos.Top)
                {
                    // Above the plot a title that may not overlap ends at the plot top; one that
                    // may overlap starts there.
                    double Offset = Axis.Managed.LabelOptions != null && Axis.Managed.LabelOptions.CanOverlapWithChart ? 0 : TitleHeight;
                    if (Axis.EnglishOnly.Adapter != null && Axis.EnglishOnly.Adapter.Value < PlotRect.Top) Y = Axis.EnglishOnly.Adapter.Value - Offset - Spacing.FloatProperty; //Overlapping with legend

                    else Y = PlotRect.Top - Offset;
                }
                else
                {
                    // Below the plot the rule is reversed: a title that may not overlap starts at
                    // the plot bottom, one that may overlap ends there.
                    double Offset = Axis.Managed.LabelOptions != null && Axis.Managed.LabelOptions.CanOverlapWithChart ? TitleHeight : 0;
                    if (Axis.EnglishOnly.FileSystemRaw != null && Axis.EnglishOnly.FileSystemRaw.Value > PlotRect.Bottom) Y = Axis.EnglishOnly.FileSystemRaw.Value - Offset + Spacing.FloatProperty; //Overlapping with legend

                    else Y = PlotRect.Bottom - Offset;
                }
            }
            else
            {
                Y = PlotRect.Top + PlotRect.Height / 2 - TitleHeight / 2;
                if (Placement == TChartLegendPos.Left)
                {
                    // Left of the plot a title that may not overlap ends at the plot's left edge;
                    // one that may overlap starts there.
                    double Offset = Axis.Managed.LabelOptions != null && Axis.Managed.LabelOptions.CanOverlapWithChart ? 0 : TitleWidth;
                    if (Axis.EnglishOnly.CheckLinked != null && Axis.EnglishOnly.CheckLinked.Value < PlotRect.Left) X = Axis.EnglishOnly.CheckLinked.Value - Offset - Spacing.LayoutNames; //Overlapping with legend

                    else X = PlotRect.Left - Offset;
                }
                else
                {
                    // Right of the plot a title that may not overlap starts at the plot's right
                    // edge; one that may overlap ends there.
                    double Offset = Axis.Managed.LabelOptions != null && Axis.Managed.LabelOptions.CanOverlapWithChart ? TitleWidth : 0;
                    if (Axis.EnglishOnly.RawMap != null && Axis.EnglishOnly.RawMap.Value > PlotRect.Right) X = Axis.EnglishOnly.RawMap.Value - Offset + Spacing.LayoutNames; //Overlapping with legend

                    else X = PlotRect.Right - Offset;
                }
            }

            TPointF Pos = new TPointF(X - ChartRect.Left, Y - ChartRect.Top);

            // Only positions other than LayoutAsInExcel are resolved through FailMismatch, at
            // scale 1000 and rotated when Colorizer is set.
            if (Axis.Managed.LabelOptions.Position != TAxisElementPosition.LayoutAsInExcel)
            {
                FavoriteSite CPartner = Axis.Colorizer ? Axis : OtherAxis;
                FavoriteSite BPartner = !Axis.Colorizer ? Axis : OtherAxis;
                
                // A factor is flipped only by the partner axis's ModifierTable, never by this
                // axis's own flag: X is -1 in that case and 1 otherwise, Y is 1 in that case and
                // -1 otherwise.
                double BXlsFactor = CPartner.ModifierTable && (object)CPartner != (object)Axis ? -1 : 1;
                double BYlsFactor = BPartner.ModifierTable && (object)BPartner != (object)Axis ? 1 : -1;
                Pos = FailMismatch(Pos, Axis.Managed, ChartRect, Window, PlotRect, 1000, Axis.Colorizer, BXlsFactor, BYlsFactor);
            }
            
            AnyIsHiddenBy(ChartRect, ref Pos, new TUIRectangle(0, 0, TitleWidth, TitleHeight));
            
            // Same storage as the chart title: fractions of the chart rectangle plus an absolute
            // enclosing rectangle.
            Axis.Managed.PositionZeroBased = new TChartRelativeRectangle(TChartLayoutMode.Edge, TChartLayoutMode.Edge, TChartLayoutMode.Factor, TChartLayoutMode.Factor, Pos.X / ChartRect.Width, Pos.Y / ChartRect.Height, TitleWidth / ChartRect.Width, TitleHeight / ChartRect.Height);
            Axis.Managed.EnclosingRect = IsUnicode(ChartRect, Axis.Managed.EnclosingRect, Pos, TitleWidth, TitleHeight, Axis.Managed.EnclosingRectRotation);

        }

        /// <summary>
        /// Returns OldRect's size moved so its centre sits at the title's centre, in absolute
        /// coordinates. E.g. Pos (100, 50) and size 80 by 20 give centre (140, 60). A rotated size
        /// of 80 by 20 then gives left ChartRect.Left + 100.
        /// </summary>
        private TUIRectangle IsUnicode(TUIRectangle ChartRect, TUIRectangle OldRect, TPointF Pos, double Width, double Height, double Rotation)
        {
            double Left = Pos.X + Width / 2;
            double Top = Pos.Y + Height / 2;

            // The rotation is in degrees, converted to radians for Sin and Cos.
            double Sin = Math.Sin(Rotation * Math.PI / 180);
            double Cos = Math.Cos(Rotation * Math.PI / 180);

            TUIRectangle NewSize = MongoIdentity.AwaitInForEach(OldRect, Sin, Cos);

            return new TUIRectangle(ChartRect.Left + Left - NewSize.Width / 2, ChartRect.Top + Top - NewSize.Height / 2, OldRect.Width, OldRect.Height);

        }

        /// <summary>
        /// Height the title takes from the top of the chart: 0 for a missing, deleted, text-less,
        /// overlapping or unpositioned title. Otherwise it is Y2 times the chart height, plus the
        /// BestFriend gap when Y2 is not 0. E.g. Y2 0.1, height 300 and gap 5 give 35.
        /// </summary>
        private double AddProfileArgs(TDataLabel Title, TUIRectangle ChartRect, TUIRectangle Window, MongoIdentity Drawer, StringCoda Spacing, TFlxChartFont DefaultFont)
        {
            if (Title == null) return 0;
            if (Title.LabelOptions == null || Title.LabelOptions.Deleted) return 0;
            if (Title.TextOptions == null) return 0;
            if (Title.LabelOptions.CanOverlapWithChart) return 0;
            if (Title.PositionZeroBased == null) return 0;

            double Offset = Title.PositionZeroBased.Value.Y2 == 0 ? 0 : Spacing.BestFriend;

            return Title.PositionZeroBased.Value.Y2 * ChartRect.Height + Offset;


        }
    }
}
