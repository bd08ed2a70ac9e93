/*
 * Renders an Excel chart onto a drawing target and supplies the per-series styling it needs. The
 * static helpers turn a series or point index into a fill brush, pen, marker shape or number
 * format. TestSizeAndAll runs the drawing pipeline: it collects the visible series, computes error
 * bars, and measures the title. It then refines the plot rectangle over up to three layout passes
 * and draws the plot, axes, labels and titles. The drawing target in VoiceName is shared across
 * all steps, and the fields FileBlobType, ToExpression and UMINUS are set by TestSizeAndAll before
 * later members read them.
 */
namespace FlexCel.Render
{
    using System;
    using FlexCel.Core;
    internal partial class OrderStatusDto : MvxApplication
    {

        /// <summary>
        /// Picks a fill brush for the color index CloseCount. When BindingParser is false, indexes
        /// past the palette reuse the palette color as the foreground of a hatch on white, with one
        /// pattern per palette-sized band. For example, with 56 palette entries, index 120 is at
        /// least 112 but below 168, so it gets DarkDownwardDiagonal. Indexes below the palette
        /// size, or any index when BindingParser is true, fall through to a black-and-white hatch
        /// or a solid brush.
        /// </summary>
        internal static TUIBrush AddDistinct(ExcelFile InnerRoot, int CloseCount, bool BindingParser, ChartStyle InMainThread, int CurrentStepIn)
        {
            if (!BindingParser)
            {
                // In black-and-white printing the foreground is black, and RemoveTriggers is not
                // consulted for it.
                TUIColor SynchronizingObject = InnerRoot.PrintBlackAndWhite ? Colors.Black : RemoveTriggers(InnerRoot, CloseCount, 0, BindingParser, InMainThread, CurrentStepIn);

                // Bands are tested from the highest multiple down, so the first match is the
                // widest band the index reaches.
                if (CloseCount >= InnerRoot.ColorPaletteCount * 5)
                {
                    return TUIHatchBrush.Create(TUIHatchStyle.SmallCheckerBoard, Colors.White, SynchronizingObject);
                }
                else if (CloseCount >= InnerRoot.ColorPaletteCount * 4)
                {
                    return TUIHatchBrush.Create(TUIHatchStyle.DarkVertical, Colors.White, SynchronizingObject);
                }
                else if (CloseCount >= InnerRoot.ColorPaletteCount * 3)
                {
                    return TUIHatchBrush.Create(TUIHatchStyle.DarkHorizontal, Colors.White, SynchronizingObject);
                }
                else if (CloseCount >= InnerRoot.ColorPaletteCount * 2)
                {
                    return TUIHatchBrush.Create(TUIHatchStyle.DarkDownwardDiagonal, Colors.White, SynchronizingObject);
                }
                else if (CloseCount >= InnerRoot.ColorPaletteCount)
                {
                    return TUIHatchBrush.Create(TUIHatchStyle.Percent50, Colors.White, SynchronizingObject);
                }
            }

            // Reached only for indexes inside the palette or when BindingParser is true;
            // black-and-white output distinguishes series by hatch pattern instead of color.
            if (InnerRoot.PrintBlackAndWhite)
            {
                return ToParseable(CloseCount);
            }

            return TUISolidBrush.Create(RemoveTriggers(InnerRoot, CloseCount, 0, BindingParser, InMainThread, CurrentStepIn));
        }

        /// <summary>
        /// Spreads consecutive indexes over the hatch styles by stepping four at a time and
        /// wrapping at 52. Index 3 gives style 12, and index 13 gives 52 % 52 = 0, which is the
        /// same style as index 0.
        /// </summary>
        private static TUIBrush ToParseable(int IsFaulted)
        {
            return TUIHatchBrush.Create((TUIHatchStyle)((IsFaulted * 4) % 52), Colors.Black, Colors.White);
        }

        /// <summary>
        /// Builds a line pen of width DataUnitType in the series color, or black when printing in
        /// black and white. Round caps and joins are applied only when TUIPen.Create returned an
        /// object.
        /// </summary>
        internal static TUIPen TestMapUInt16(ExcelFile BarValue2, int Uppercase, bool DebuggeeState, double DataUnitType, ChartStyle InlineResults, int RenderContext)
        {
            TUIPen OrderTypeCanonical = TUIPen.Create(BarValue2.PrintBlackAndWhite ? Colors.Black : RemoveTriggers(BarValue2, Uppercase, 8, DebuggeeState, InlineResults, RenderContext), DataUnitType);

            if (OrderTypeCanonical != null)
            {
                OrderTypeCanonical.LineCap = TLineCap.Round;
                OrderTypeCanonical.LineJoin = TLineJoin.Round;
            }
            return OrderTypeCanonical;
        }


        /// <summary>
        /// Cycles through nine marker shapes by index, so index 10 maps to 1, which is Square. A
        /// negative index leaves a negative remainder, which matches no case and yields
        /// StandardDeviation.
        /// </summary>
        internal static TChartMarkerType RaiseEventPair(int FileID)
        {
            switch (FileID % 9)
            {
                case 0: return TChartMarkerType.Diamond;
                case 1: return TChartMarkerType.Square;
                case 2: return TChartMarkerType.Triangle;
                case 3: return TChartMarkerType.X;
                case 4: return TChartMarkerType.Star;
                case 5: return TChartMarkerType.Circle;
                case 6: return TChartMarkerType.Plus;
                case 7: return TChartMarkerType.DowJones;
                default: return TChartMarkerType.StandardDeviation;
            }
        }

        /// <summary>
        /// Returns false only for X, Star and Plus, and true for every other marker type.
        /// </summary>
        internal static bool Inject(TChartMarkerType CompareToValue)
        {
            if (CompareToValue == TChartMarkerType.X || CompareToValue == TChartMarkerType.Star || CompareToValue == TChartMarkerType.Plus)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Resolves the number format for an axis. AsOfUtc is used first, and Evaluated replaces it
        /// only when AsOfUtc is null and Services is missing or not date-based. A date format is
        /// generated only when the axis is date-based, VideoStream is false and no format was
        /// found. For example, AsOfUtc null, Profiles true and TextMiddle Months give "mmm-yy".
        /// </summary>
        internal static string AddMark(string AsOfUtc, string Evaluated, BundleObject Services, bool IsSerializable)
        {
            string Path = AsOfUtc;
            // Instance marks a date-based axis: Services must exist and have Profiles or
            // IsEnumerated set.
            bool Instance = Services != null && (Services.Profiles || Services.IsEnumerated);

            if (Path == null)
            {
                if (Services == null || (!Instance))
                {
                    Path = Evaluated;
                }
            }

            // VideoStream is true only when Services exists, FloatRE is off and IsSerializable was
            // passed. In that case the found path is returned even if it is null or empty.
            bool VideoStream = Services != null && !Services.FloatRE && IsSerializable;

            // An empty string counts as no format here, so a date-based axis with "" still gets a
            // generated date format.
            if (!Instance || VideoStream || !String.IsNullOrEmpty(Path))
            {
                return Path;
            }

            switch (Services.TextMiddle)
            {
                case TDateUnits.Months:
                    return "mmm-yy";

                case TDateUnits.Years:
                    return "yyyy";

                default:
                    return TFlxNumberFormat.RegionalDateString;
            }
        }

        /// <summary>
        /// Draws the whole chart. It measures the title, finds a stable plot rectangle, and
        /// validates the axis layouts. It then draws, in order, the plot area, the series clipped
        /// to the plot, the axes and extra elements, the titles and data labels, and finally the
        /// axis titles. Any empty or degenerate rectangle, or any non-finite layout value, ends
        /// drawing without output past that point.
        /// </summary>
        internal void TestSizeAndAll(ExcelChart TargetObject, Provenance TypeInstance)
        {
            // Both state saves are balanced by RestoreState calls in finally blocks, so every
            // return path below leaves the target restored.
            VoiceName.SetClipReplace(Isconst);
            VoiceName.SaveState();
            try
            {
                // These fields are read by other members during drawing; NormalizeLine depends on
                // ToExpression being set here.
                FileBlobType = TargetObject.Style;
                ToExpression = TargetObject.IsXlsxChart;
                GetHTMLLog(TargetObject);

                TChartOptions[] ChartOptions = TargetObject.ChartOptions;
                var Chart3DOptions = TargetObject.Chart3DOptions;
                TChartAxis[] axis = TargetObject.GetChartAxis();
                TDataLabel[] labels = TargetObject.GetDataLabels();
                TDataLabel title = TargetObject.GetTitle();

                // Bundles the data labels with the chart options; the result is later passed both
                // to series drawing and to label drawing.
                General dataLabels = new General(labels, ChartOptions);

                // A chart without a plot area is treated as not using the Excel 2003 layout.
                bool plotInnerAsDefaultInEmptyPosition = TargetObject.PlotArea != null && TargetObject.PlotArea.LayoutAsExcel2003;
                SpecialType position = new SpecialType(Notebooks, plotInnerAsDefaultInEmptyPosition);

                TUIRectangle part = LockErr;

                // For charts that are not xlsx, the usable area is shrunk by the margin from
                // SpecialType; a collapsed area ends drawing at once.
                TUIRectangle legendArea = AppendRow(part, !ToExpression, position);

                if (legendArea.Height <= 0 || legendArea.Width <= 0) return;

                // These arrays are sized for every series and trimmed after hidden series are
                // removed.
                ChartSeries[] SeriesValues = new ChartSeries[TargetObject.SeriesCount];
                ChartBubbleSeries[] bSeriesValues = new ChartBubbleSeries[TargetObject.SeriesCount];
                TRichString[][] DataLabelsVals = new TRichString[TargetObject.SeriesCount][];

                // Label ranges are gathered across all subcharts and their 1-based series,
                // including hidden series, so DataLabelsVals stays indexed by the original series
                // order.
                int sNo = 0;
                for (int i = 1; i <= TargetObject.SubchartCount; i++)
                {
                    for (int j = 1; j <= TargetObject.SeriesInSubchart(i); j++)
                    {
                        DataLabelsVals[sNo] = TargetObject.GetDataLabelsRange(i, j).Value;
                        sNo++;
                    }
                }

                // Hidden series are skipped, so k counts only visible ones. Scatter and bubble
                // series get extra preparation through RegisterSkills, and each bubble series is
                // stored at the same index k as its series.
                int k = 0;
                for (int i = 1; i <= SeriesValues.Length; i++)
                {
                    ChartSeries series = TargetObject.GetSeries(i, false, true, true);
                    if (series.DataValuesHidden) continue;
                    SeriesValues[k] = series;
                    TChartType CT = TargetObject.ChartOptions[SeriesValues[k].ChartOptionsIndex].ChartType;
                    if (CT == TChartType.Scatter || CT == TChartType.Bubble) RegisterSkills(SeriesValues[k]);

                    bSeriesValues[k] = TargetObject.GetBubbleSeries(i, false, true);
                    k++;
                }

                // Trims both arrays to the visible count. For example, 5 series with 2 hidden
                // leave arrays of length 3 holding the first 3 collected entries.
                if (k != TargetObject.SeriesCount)
                {
                    ChartSeries[] sv = new ChartSeries[k];
                    Array.Copy(SeriesValues, sv, k);
                    SeriesValues = sv;

                    ChartBubbleSeries[] vsv = new ChartBubbleSeries[k];
                    Array.Copy(bSeriesValues, vsv, k);
                    bSeriesValues = vsv;
                }

                // These start null and are filled by MakeJsonPut inside the layout loop.
                object[][] DataLabelsValues = null;
                int[] plotAreasRequired = null;
                BundleObject[] originalPlotAreaLayouts = null;
                BundleObject[] finalPlotAreaLayouts = null;
                int[] seriesRequired = null;


                // Error amounts are computed per series through callbacks that can read any
                // series. Vertical bars read DataValues and count a non-double as 0, with any
                // non-null value counted as present. Horizontal bars read category values through
                // IsValType and count a value as present only when it is a double.
                for (int i = 0; i < SeriesValues.Length; i++)
                {
                    ChartSeries ser = SeriesValues[i];
                    if (ser.VerticalErrorBars != null && ser.DataValues != null)
                    {
                        ser.VerticalErrorBars.CalcErrorValues(SeriesValues.Length, ser.DataValues.Length,
                            (sInterestedIn, pInterestedIn) => SeriesValues[sInterestedIn].DataValues[pInterestedIn] is double ? (double)SeriesValues[sInterestedIn].DataValues[pInterestedIn] : 0,
                            (sInterestedIn, pInterestedIn) => SeriesValues[sInterestedIn].DataValues[pInterestedIn] != null, i);
                    }
                    if (ser.HorizontalErrorBars != null && ser.CategoriesValues != null)
                    {
                        ser.HorizontalErrorBars.CalcErrorValues(SeriesValues.Length, ser.CategoriesValues.Length,
                            (sInterestedIn, pInterestedIn) => { object[] cv = SeriesValues[sInterestedIn].CategoriesValues; double dv; return cv != null && FlxUtils.IsValType(cv[pInterestedIn], out dv) ? dv : 0; },
                            (sInterestedIn, pInterestedIn) => { object[] cv = SeriesValues[sInterestedIn].CategoriesValues; return cv != null && cv[pInterestedIn] is double; }, i);
                    }

                }

                // Starts empty, so the first layout pass can never match the previous rectangle
                // and break early.
                TUIRectangle oldPlotArea = TUIRectangle.Empty;
                // This UrlNewTarget gets no drawing target and no label values; it is used to
                // measure the title. The one built later draws with the real objects.
                UrlNewTarget Position = new UrlNewTarget(this, TestModel, null, TargetObject, part, legendArea, part, TypeInstance, Notebooks, ChartOptions, SeriesValues, DataLabelsValues, null, plotInnerAsDefaultInEmptyPosition, EmptyTypeArray, ToExpression, DataLabelsVals, null);
                bool IsLockedMachine1 = TestPing(ChartOptions, SeriesValues);

                // Shared by the plot-area object here and the GeoJsonPolygon drawing step later.
                UMINUS = new InnerSource(ChartOptions, SeriesValues);
                ScaleFactor PlotArea = new ScaleFactor(this, TestModel, VoiceName, TargetObject, part, legendArea, SeriesValues, bSeriesValues, TypeInstance, Notebooks, ChartOptions, IsLockedMachine1, plotInnerAsDefaultInEmptyPosition, EmptyTypeArray, UMINUS);

                // OnlyCrc is true only for a non-empty set of options that are all pies. In that
                // case, or when there is a single series, the title can be derived from the first
                // series.
                bool OnlyCrc = ToStreamHead(ChartOptions);
                if (SeriesValues.Length == 1 || (OnlyCrc && SeriesValues.Length > 0))
                {
                    title = AddConstructor(title, SeriesValues[0], TargetObject.DefaultTitleFont);
                }

                //Get margins to draw the titles.
                CloseContainer(title, part, legendArea, Position, position, TargetObject.DefaultTitleFont);
                // The same margin is handed to ReadIntFixed now and to TestServer at the end of
                // drawing, which brackets everything drawn in between.
                double numMargin = Accepts(title, part, legendArea, Position, position, TargetObject.DefaultTitleFont);
                PlotArea.ReadIntFixed(numMargin);


                // Each pass asks DispatchCommit for a plot rectangle using the axis layouts from
                // the previous pass. The loop stops as soon as the rectangle stops changing, and
                // at most three passes run. For example, if pass 0 gives R and pass 1 gives R
                // again, the loop breaks and keeps the layouts already computed for R.
                for (int PeaceValue = 0; PeaceValue < 3; PeaceValue++)
                {
                    TUIRectangle OldValueshow = oldPlotArea;

                    oldPlotArea = DispatchCommit(TypeInstance, TargetObject.PlotArea, axis, finalPlotAreaLayouts, originalPlotAreaLayouts, ref part, PlotArea, Position, title, ref DataLabelsValues, position, ChartOptions, EvaluateImage(labels), TargetObject.DefaultTitleFont, TargetObject.DefaultFont, legendArea);

                    // A collapsed plot area means nothing can be drawn.
                    if (oldPlotArea.Height <= 0 || oldPlotArea.Width <= 0) return;

                    if (oldPlotArea == OldValueshow) break;

                    MakeJsonPut(TargetObject, TypeInstance, oldPlotArea, SeriesValues, ChartOptions, axis, out seriesRequired, out originalPlotAreaLayouts, out plotAreasRequired, ref DataLabelsValues, out finalPlotAreaLayouts);
                }

                // Ensures MakeJsonPut produced every layout array needed for drawing.
                if (finalPlotAreaLayouts == null || originalPlotAreaLayouts == null || seriesRequired == null) return;

                // A NaN or infinite value in any original or final layout stops drawing before
                // anything is painted.
                for (int i = 0; i < originalPlotAreaLayouts.Length; i++)
                {

                    if (Double.IsNaN(originalPlotAreaLayouts[i].TextEffects) || Double.IsInfinity(originalPlotAreaLayouts[i].TextEffects))
                    {
                        return;
                    }
                    if (Double.IsNaN(originalPlotAreaLayouts[i].AccelGroup) || Double.IsInfinity(originalPlotAreaLayouts[i].AccelGroup))
                    {
                        return;
                    }
                }
                for (int i = 0; i < finalPlotAreaLayouts.Length; i++)
                {

                    if (Double.IsNaN(finalPlotAreaLayouts[i].TextEffects) || Double.IsInfinity(finalPlotAreaLayouts[i].TextEffects))
                    {
                        return;
                    }
                    if (Double.IsNaN(finalPlotAreaLayouts[i].AccelGroup) || Double.IsInfinity(finalPlotAreaLayouts[i].AccelGroup))
                    {
                        return;
                    }
                }

                // A manual plot-area layout may replace the computed rectangle; when it does, the
                // axis layouts are recomputed for the new size.
                bool InnerObject = CreateContract(ref oldPlotArea, TargetObject, legendArea, part, ChartOptions);
                if (InnerObject)
                {
                    MakeJsonPut(TargetObject, TypeInstance, oldPlotArea, SeriesValues, ChartOptions, axis, out seriesRequired, out originalPlotAreaLayouts, out plotAreasRequired, ref DataLabelsValues, out finalPlotAreaLayouts);
                }

                //Draw actual plot area.
                if (oldPlotArea.Width <= 1 || oldPlotArea.Height <= 1) return;

                // DocObject1 carries the target, the final plot rectangle, the chart rectangle and
                // the legend area to every drawing step that follows.
                OpenIdHelper DocObject1 = new OpenIdHelper(VoiceName, oldPlotArea, LockErr, legendArea, Notebooks);

                TChartPlotArea settings1 = TargetObject.PlotArea;

                // Only a non-xlsx chart whose first option is a pie sets this flag, and the flag
                // suppresses axis drawing below.
                bool WasPrepared1 = false;
                if (ChartOptions.Length > 0 && !TargetObject.IsXlsxChart)
                {
                    WasPrepared1 = GetHostName(ChartOptions[0].ChartType);
                }


                SetAsIncoming(DocObject1, settings1);

                if (!WasPrepared1 && !OnlyCrc)
                {
                    // Layouts are drawn from last to first, so the first layout ends up painted on
                    // top.
                    for (int i = finalPlotAreaLayouts.Length - 1; i >= 0; i--) OnSizeMotion(DocObject1, finalPlotAreaLayouts[i], originalPlotAreaLayouts[i]);
                }
                OpenNextPage(DocObject1, settings1);

                bool ObjectName = false;
                // One bounds slot is allocated per required point of each series; series drawing
                // fills them and label drawing reads them.
                TUIRectangle[][] dataLabelsBounds = new TUIRectangle[seriesRequired.Length][];
                for (int svNum = 0; svNum < seriesRequired.Length; svNum++)
                {
                    dataLabelsBounds[svNum] = new TUIRectangle[seriesRequired[svNum]];
                }

                // Series drawing is clipped to the plot rectangle in a nested state save, which is
                // restored before axes and labels, so those can extend outside the plot.
                VoiceName.SaveState();
                try
                {
                    VoiceName.SetClipReplace(VariadicArgs3c(oldPlotArea));
                    // ObjectName is set by CreateModule and passed negated to the next step.
                    CreateModule(DocObject1, TypeInstance, TargetObject, ChartOptions, oldPlotArea, SeriesValues, bSeriesValues, seriesRequired, originalPlotAreaLayouts, finalPlotAreaLayouts, plotAreasRequired, dataLabels, part, settings1, ref ObjectName, dataLabelsBounds);
                }
                finally
                {
                    VoiceName.RestoreState();
                }

                GetXmlContents(DocObject1, part, oldPlotArea, TypeInstance, finalPlotAreaLayouts, originalPlotAreaLayouts, settings1, true, !ObjectName);

                new GeoJsonPolygon(this, DocObject1, TargetObject, ChartOptions, finalPlotAreaLayouts, originalPlotAreaLayouts, SeriesValues, oldPlotArea, UMINUS).GetVimCatalog();

                // The second UrlNewTarget has the drawing objects and the label values computed
                // during layout, so it actually draws.
                UrlNewTarget Item = new UrlNewTarget(this, TestModel, VoiceName, TargetObject, part, legendArea, part, TypeInstance, Notebooks, ChartOptions, SeriesValues, DataLabelsValues, DocObject1, plotInnerAsDefaultInEmptyPosition, EmptyTypeArray, ToExpression, DataLabelsVals, PlotArea);

                Item.GetMemberProps(title, dataLabels, dataLabelsBounds);
                // Axis titles are drawn for layouts flagged NoAttributes. Each call passes the
                // layout's partner at the same index as the opposite axis.
                for (int i = 0; i < finalPlotAreaLayouts.Length; i++)
                {
                    if (finalPlotAreaLayouts[i].NoAttributes)
                    {
                        HideWidget(finalPlotAreaLayouts[i], originalPlotAreaLayouts[i], part, legendArea, oldPlotArea, position, Position, TargetObject.DefaultAxisTitleFont);
                        GetAddressKind(TargetObject, Item, finalPlotAreaLayouts[i].FirstTimestamp);
                    }
                }

                for (int i = 0; i < originalPlotAreaLayouts.Length; i++)
                {
                    if (originalPlotAreaLayouts[i].NoAttributes)
                    {
                        HideWidget(originalPlotAreaLayouts[i], finalPlotAreaLayouts[i], part, legendArea, oldPlotArea, position, Position, TargetObject.DefaultAxisTitleFont);
                        GetAddressKind(TargetObject, Item, originalPlotAreaLayouts[i].FirstTimestamp);
                    }
                }

                // Closes the bracket opened with the same margin by ReadIntFixed.
                PlotArea.TestServer(numMargin);
            }
            finally
            {
                VoiceName.RestoreState();
            }
        }

        /// <summary>
        /// Only Pie counts here; every other chart type returns false.
        /// </summary>
        private static bool GetHostName(TChartType MyChild)
        {
            return MyChild == TChartType.Pie;
        }


        /// <summary>
        /// Draws a single axis title using the chart's default axis-title font and an empty
        /// rectangle.
        /// </summary>
        private static void GetAddressKind(ExcelChart SimpleProperty, UrlNewTarget Padding, TDataLabel GuidValue)
        {
            Padding.TestBackground(GuidValue, null, SimpleProperty.DefaultAxisTitleFont, TUIRectangle.Empty, false);
        }

        /// <summary>
        /// Recomputes the axis layouts for plot rectangle ShowError in three dependent steps.
        /// RefreshPad produces the series counts, the original layouts, the plot-area counts and
        /// the label values. TestGeoNear derives the final layouts from those. TypeResult then
        /// adjusts the final layouts, so the steps must run in this order.
        /// </summary>
        private void MakeJsonPut(ExcelChart Optimisation, Provenance LocalType, TUIRectangle ShowError, ChartSeries[] ExternAlias,
            TChartOptions[] Unloaded, TChartAxis[] TestClient, out int[] NormalizedUri, out BundleObject[] OnMissing, out int[] PrimalityTest, ref object[][] AnythingElse, out BundleObject[] ControlWorkQ)
        {

            RefreshPad(ShowError, LocalType, Optimisation, ExternAlias, Unloaded, TestClient, out NormalizedUri, out OnMissing, out PrimalityTest, ref AnythingElse);

            TestGeoNear(ShowError, LocalType, Optimisation, ExternAlias, Unloaded, TestClient, NormalizedUri, OnMissing, out ControlWorkQ);

            TypeResult(ControlWorkQ, NormalizedUri, LocalType, ShowError);
        }

        /// <summary>
        /// Applies a manual plot-area layout. It returns true and replaces BeginCount only when the
        /// plot area has manual width and height with positive X2 and Y2, and when the resulting
        /// rectangle is larger than 1 in both dimensions and differs from BeginCount. An
        /// inner-target layout is also rejected unless its position is automatic. Every other case
        /// leaves BeginCount unchanged and returns false.
        /// </summary>
        private static bool CreateContract(ref TUIRectangle BeginCount, ExcelChart SpaRoom1, TUIRectangle Repeatinterval, TUIRectangle MojeIme, TChartOptions[] SourceFooValue)
        {
            if (SpaRoom1.PlotArea == null || SpaRoom1.PlotArea.CalculatedPosition.WidthMode == TChartLayoutMode.Automatic ||
                SpaRoom1.PlotArea.CalculatedPosition.HeightMode == TChartLayoutMode.Automatic || SpaRoom1.PlotArea.CalculatedPosition.X2 <= 0 ||
                SpaRoom1.PlotArea.CalculatedPosition.Y2 <= 0)
            {
                return false;
            }

            if (SpaRoom1.PlotArea.Position.LayoutTarget == TChartLayoutTarget.Inner)
            {
                if (!SpaRoom1.PlotArea.Position.IsAutomatic) return false;
            }


            // The stored position is resolved against the legend area passed in as Repeatinterval.
            TUIRectangle candidatePlotArea = SpaRoom1.PlotArea.CalculatedPosition.CalcRect(new TPointF(0, 0), Repeatinterval);

            // The candidate is combined first with the current plot rectangle and then with the
            // chart rectangle MojeIme. CloseLayout then adjusts it for the chart options.
            candidatePlotArea = TestTakeWhile(BeginCount, candidatePlotArea);
            candidatePlotArea = TestTakeWhile(candidatePlotArea, MojeIme);

            candidatePlotArea = CloseLayout(SourceFooValue, candidatePlotArea.X, candidatePlotArea.Y, candidatePlotArea.Right, candidatePlotArea.Bottom);

            if (candidatePlotArea.Height <= 1 || candidatePlotArea.Width <= 1) return false;

            if (BeginCount == candidatePlotArea) return false;
            BeginCount = candidatePlotArea;

            return true;
        }

        /// <summary>
        /// Recomputes the usable chart area from the current fields; it relies on ToExpression
        /// having been set by TestSizeAndAll.
        /// </summary>
        public TUIRectangle NormalizeLine()
        {
            return AppendRow(LockErr, !ToExpression, new SpecialType(Notebooks, (!ToExpression)));
        }

        /// <summary>
        /// Returns the rectangle unchanged when FlowDirection is false; otherwise it inflates the
        /// rectangle by the negative of the SpecialType margin on both axes.
        /// </summary>
        private static TUIRectangle AppendRow(TUIRectangle PresetBorder, bool FlowDirection, SpecialType EventFilter)
        {
            TUIRectangle LoggerNames = PresetBorder;
            if (FlowDirection)
            {
                LoggerNames.Inflate(-EventFilter.Jobdatamap, -EventFilter.Jobdatamap);
            }

            return LoggerNames;
        }

        /// <summary>
        /// Chooses the title to draw. A missing title, one with no values, or one whose only value
        /// is an empty string becomes a title linked to the chart title, taking its text from the
        /// series. A title that has text options but no font gets a clone with a fixed black Arial
        /// font. Any other title is returned as given.
        /// </summary>
        private static TDataLabel AddConstructor(TDataLabel CreatingStream, ChartSeries AutoCrop, TFlxChartFont CascadeMode)
        {
            if (CreatingStream == null || CreatingStream.LabelValues == null || CreatingStream.LabelValues.Length == 0 || TestQuery(CreatingStream))
            {
                TDataLabel TestRegister = CreatingStream == null ? new TDataLabel() : (TDataLabel)CreatingStream.Clone();

                TestRegister.LinkedTo = TLinkOption.ChartTitle;
                if (AutoCrop != null)
                {
                    TestRegister.LabelValues = new object[] { AutoCrop.TitleValue };
                }
                // Fills in the chart's default title font only when the label has text options
                // without a font.
                if (TestRegister.TextOptions != null && TestRegister.TextOptions.Font == null) TestRegister.TextOptions.Font = CascadeMode;
                return TestRegister;
            }
            if (CreatingStream.TextOptions != null && CreatingStream.TextOptions.Font == null)
            {
                TDataLabel TestRegister = (TDataLabel)CreatingStream.Clone();
                TestRegister.TextOptions.Font = new TFlxChartFont();
                TestRegister.TextOptions.Font.Scale = 1.0; TestRegister.TextOptions.Font.Font = new TFlxFont(
                        "Arial",
                        360,
                        Colors.Black,
                        TFlxFontStyles.None,
                        TFlxUnderline.None,
                        0,
                        0,
                        TFontScheme.None);
                return TestRegister;
            }
            return CreatingStream;
        }

        /// <summary>
        /// True only for exactly one value that is an empty string. A null value fails the
        /// is-string test and returns false, and a non-empty string fails IsNullOrEmpty.
        /// </summary>
        private static bool TestQuery(TDataLabel NotMapped2)
        {
            if (NotMapped2.LabelValues.Length != 1) return false;
            string str = NotMapped2.LabelValues[0] as string;
            if (str == null && !(NotMapped2.LabelValues[0] is string)) return false; //not even a string
            return string.IsNullOrEmpty(str);
        }

        /// <summary>
        /// Returns the first label that applies to a whole series, or null when none does or the
        /// array is null.
        /// </summary>
        private static TDataLabel EvaluateImage(TDataLabel[] DateTimeUtc)
        {
            if (DateTimeUtc == null) return null;
            for (int i = 0; i < DateTimeUtc.Length; i++)
            {
                if (DateTimeUtc[i] != null && DateTimeUtc[i].DataPointIndex == -1) return DateTimeUtc[i]; //-1 -> whole series.
            }
            return null;
        }

        /// <summary>
        /// True only when there is at least one option and every option is a pie; an empty array
        /// returns false.
        /// </summary>
        private static bool ToStreamHead(TChartOptions[] FloatGlobalId)
        {
            bool Has3D = false;
            for (int i = 0; i < FloatGlobalId.Length; i++)
            {
                if (!GetHostName(FloatGlobalId[i].ChartType)) return false;
                Has3D = true;
            }

            return Has3D;
        }

        //title and axis to zero based layout coords.
        private void CloseContainer(TDataLabel MapReduce, TUIRectangle TestRegister, TUIRectangle Anchor, UrlNewTarget ReplaceMode, SpecialType PasswordFormat, TFlxChartFont BreakAfter)
        {
            // Skips titles that are missing, deleted or without text options.
            if (MapReduce == null) return;
            if (MapReduce.LabelOptions == null || MapReduce.LabelOptions.Deleted) return;
            if (MapReduce.TextOptions == null) return;

            // TestRegister becomes the title area reported by FindOrder, and all coordinates below
            // are relative to it.
            TUIRectangle FixIt1 = SpecialType.FindOrder(ref TestRegister, SpecialType.CommandType);
            TUIRectangle titleSz = JsonInput1(FixIt1, MapReduce, ReplaceMode, "Chart Title", BreakAfter, Anchor);

            // The title is centered horizontally by default. For example, an area 400 wide and a
            // title 100 wide give x = 150.
            TPointF xy = new TPointF((TestRegister.Width - titleSz.Width) / 2, PasswordFormat.Version1);

            if (MapReduce.LabelOptions.Position != TXlsChartLabelPositions.LeftBottom) //any other position
            {
                // Positions other than the default are scaled on a 4000-unit grid.
                xy = PutUser(xy, MapReduce, TestRegister, Anchor, Anchor, 4000, false, 1, 1);
            }

            IsHtmlResponse(TestRegister, ref xy, titleSz);

            // Stores the title box as fractions of the area. For example, x 150 in an area 400
            // wide is 0.375.
            MapReduce.PositionZeroBased = new TChartRelativeRectangle(TChartLayoutMode.Edge, TChartLayoutMode.Edge, TChartLayoutMode.Factor, TChartLayoutMode.Factor, xy.X / TestRegister.Width, xy.Y / TestRegister.Height, titleSz.Width / TestRegister.Width, titleSz.Height / TestRegister.Height);

            MapReduce.EnclosingRect = GetCsrfToken(TestRegister, MapReduce.EnclosingRect, xy, titleSz.Width, titleSz.Height, MapReduce.EnclosingRectRotation);
        }


        /// <summary>
        /// Clamps a point so a box of IsRoot's size stays inside Rollovers; the left and top edges
        /// are fixed before the right and bottom ones. For example, width 400, a box 100 wide and X
        /// 350 give X 300.
        /// </summary>
        private static void IsHtmlResponse(TUIRectangle Rollovers, ref TPointF IsUnix, TUIRectangle IsRoot)
        {
            if (IsUnix.X < 0) IsUnix.X = 0;
            if (IsUnix.X + IsRoot.Width > Rollovers.Width) IsUnix.X = Rollovers.Width - IsRoot.Width;

            if (IsUnix.Y < 0) IsUnix.Y = 0;
            if (IsUnix.Y + IsRoot.Height > Rollovers.Height) IsUnix.Y = Rollovers.Height - IsRoot.Height;
        }

        /// <summary>
        /// Converts a label offset into a point relative to AsBytes, handling three cases. An
        /// explicit relative position is resolved with CalcRect. A 0-to-4000 point is a fraction of
        /// HasOutput's size. Any other point is added to FirstName as an offset scaled by Recover's
        /// size divided by StringC, with signs applied and the axes swapped when HasBeenSet is
        /// true.
        /// </summary>
        private static TPointF PutUser(TPointF FirstName, TDataLabel EventLogHTML, TUIRectangle AsBytes, TUIRectangle HasOutput, TUIRectangle Recover, double StringC, bool HasBeenSet, double ButtonText, double IsHideBySig)
        {
            TPointF CutAfter = new TPointF(AsBytes.Left + FirstName.X, AsBytes.Top + FirstName.Y);
            if (EventLogHTML.PositionZeroBased.HasValue)
            {
                TUIRectangle DeletingUuid = EventLogHTML.PositionZeroBased.Value.CalcRect(CutAfter, AsBytes);
                return new TPointF(DeletingUuid.X - AsBytes.Left, DeletingUuid.Y - AsBytes.Top);
            }

            TXlsChartLabelPosition GetContent = EventLogHTML.PositionXls;
            if (GetContent.PointIs0to4000)
            {
                //offset is from edge to edge. Because of this no matter what the size of the element is, the
                //text should be inside the plot area.
                return new TPointF((AsBytes.Left) - AsBytes.Left + HasOutput.Width * GetContent.Point.X / 4000,
                    (AsBytes.Top) - AsBytes.Top + HasOutput.Height * GetContent.Point.Y / 4000);
            }

            // Swapping X and Y lets one formula serve both orientations of the caller.
            double piX = HasBeenSet ? GetContent.Point.Y : GetContent.Point.X;
            double piY = HasBeenSet ? GetContent.Point.X : GetContent.Point.Y;

            // For example, StringC 4000, a Recover width of 400, a point X of 100 and a sign of 1
            // shift x by 10.
            double xCorrected = (CutAfter.X - AsBytes.Left) + ButtonText * Recover.Width * piX / StringC;
            double yCorrected2 = (CutAfter.Y - AsBytes.Top) + IsHideBySig * Recover.Height * piY / StringC;

            return new TPointF(xCorrected, yCorrected2);
        }

        /// <summary>
        /// Places an axis title next to the plot rectangle CartIdPrompt and stores its position as
        /// fractions of GetIsSpecified. Titles that are missing, deleted or without text options
        /// are skipped. A box with zero size is measured first.
        /// </summary>
        private void HideWidget(BundleObject Megaphone, BundleObject Member1, TUIRectangle GetIsSpecified, TUIRectangle NewIntent, TUIRectangle CartIdPrompt, SpecialType TimeHours, UrlNewTarget JobName, TFlxChartFont BaseAddress)
        {
            if (Megaphone.FirstTimestamp == null) return;
            if (Megaphone.FirstTimestamp.LabelOptions == null || Megaphone.FirstTimestamp.LabelOptions.Deleted) return;
            if (Megaphone.FirstTimestamp.TextOptions == null) return;

            double left;
            double top;

            double w = Megaphone.ContentBox.Width;
            double h = Megaphone.ContentBox.Height;

            if (w == 0 || h == 0)
            {
                Megaphone.ContentBox = JsonInput1(GetIsSpecified, Megaphone.FirstTimestamp, JobName, "Axis Title", BaseAddress, NewIntent);
                w = Megaphone.ContentBox.Width;
                h = Megaphone.ContentBox.Height;
            }

            // ToCookie decides which side of the plot the title goes on.
            TChartLegendPos layout = ToCookie(Megaphone, Member1);

            // When Dissoc is false, the title sits left or right of the plot and is centered
            // vertically on it; otherwise it sits above or below and is centered horizontally.
            if (!Megaphone.Dissoc)
            {
                top = CartIdPrompt.Top + CartIdPrompt.Height / 2 - h / 2;
                if (layout == TChartLegendPos.Left)
                {
                    // Unless overlap is allowed, the title ends at the plot edge. For example, a
                    // plot left of 100 and a width of 20 give left = 80. A TmpPath coordinate
                    // lying further out pushes the title beyond it, with the extra gap GetMethod.
                    double marginToAlign = Megaphone.FirstTimestamp.LabelOptions != null && Megaphone.FirstTimestamp.LabelOptions.CanOverlapWithChart ? 0 : w;
                    if (Megaphone.TmpPath.GenericInst.HasValue && Megaphone.TmpPath.GenericInst.Value < CartIdPrompt.Left)
                    {
                        left = Megaphone.TmpPath.GenericInst.Value - marginToAlign - TimeHours.GetMethod;
                    }
                    else
                    {
                        left = CartIdPrompt.Left - marginToAlign;
                    }
                }
                else
                {
                    // On the right side the rule is reversed: allowing overlap pulls the title
                    // back by its own width.
                    double marginToAlign = Megaphone.FirstTimestamp.LabelOptions != null && Megaphone.FirstTimestamp.LabelOptions.CanOverlapWithChart ? w : 0;
                    if (Megaphone.TmpPath.GenericList.HasValue && Megaphone.TmpPath.GenericList.Value > CartIdPrompt.Right)
                    {
                        left = Megaphone.TmpPath.GenericList.Value - marginToAlign + TimeHours.GetMethod;
                    }
                    else
                    {
                        left = CartIdPrompt.Right - marginToAlign;
                    }
                }
            }
            else
            {
                left = CartIdPrompt.Left + CartIdPrompt.Width / 2 - w / 2;
                if (layout == TChartLegendPos.Top)
                {
                    // Above the plot, unless overlap is allowed, the title's bottom meets the plot
                    // top, or meets a Refire coordinate lying above it minus the gap
                    // PersistIfNull.
                    double marginToAlign = Megaphone.FirstTimestamp.LabelOptions != null && Megaphone.FirstTimestamp.LabelOptions.CanOverlapWithChart ? 0 : h;
                    if (Megaphone.TmpPath.Refire.HasValue && Megaphone.TmpPath.Refire.Value < CartIdPrompt.Top)
                    {
                        top = Megaphone.TmpPath.Refire.Value - marginToAlign - TimeHours.PersistIfNull;
                    }
                    else
                    {
                        top = CartIdPrompt.Top - marginToAlign;
                    }
                }
                else
                {
                    // Below the plot, allowing overlap pulls the title up by its height. An
                    // ImagePath coordinate beyond the bottom pushes it further down by
                    // PersistIfNull.
                    double marginToAlign = Megaphone.FirstTimestamp.LabelOptions != null && Megaphone.FirstTimestamp.LabelOptions.CanOverlapWithChart ? h : 0;

                    if (Megaphone.TmpPath.ImagePath.HasValue && Megaphone.TmpPath.ImagePath.Value > CartIdPrompt.Bottom)
                    {
                        top = Megaphone.TmpPath.ImagePath.Value - marginToAlign + TimeHours.PersistIfNull;
                    }
                    else
                    {
                        top = CartIdPrompt.Bottom - marginToAlign;
                    }
                }
            }

            // Converts the absolute position to coordinates relative to GetIsSpecified, as PutUser
            // and the clamp expect.
            TPointF CutAfter = new TPointF(left - GetIsSpecified.Left, top - GetIsSpecified.Top);

            if (Megaphone.FirstTimestamp.LabelOptions.Position != TXlsChartLabelPositions.LeftBottom) //any other position
            {
                // The offset signs depend on which of the two layouts has TopLeftOffset set. A
                // sign flips only when the flagged layout is Member1 rather than Megaphone itself.
                BundleObject service = Megaphone.Dissoc ? Megaphone : Member1;
                BundleObject instance = !Megaphone.Dissoc ? Megaphone : Member1;

                double sign1 = service.TopLeftOffset && service != Megaphone ? -1 : 1;
                double sign2 = instance.TopLeftOffset && instance != Megaphone ? +1 : -1;

                // Axis title offsets use a 1000-unit scale, unlike the 4000 used for the chart
                // title.
                CutAfter = PutUser(CutAfter, Megaphone.FirstTimestamp, GetIsSpecified, NewIntent, CartIdPrompt,
                    1000, Megaphone.Dissoc, sign1, sign2);
            }

            // Keeps the whole title box inside the chart area before storing it.
            IsHtmlResponse(GetIsSpecified, ref CutAfter, new TUIRectangle(0, 0, w, h));

            Megaphone.FirstTimestamp.PositionZeroBased = new TChartRelativeRectangle(TChartLayoutMode.Edge, TChartLayoutMode.Edge, TChartLayoutMode.Factor, TChartLayoutMode.Factor, CutAfter.X / GetIsSpecified.Width, CutAfter.Y / GetIsSpecified.Height, w / GetIsSpecified.Width, h / GetIsSpecified.Height);

            Megaphone.FirstTimestamp.EnclosingRect = GetCsrfToken(GetIsSpecified, Megaphone.FirstTimestamp.EnclosingRect, CutAfter, w, h, Megaphone.FirstTimestamp.EnclosingRectRotation);
        }
    }
}
