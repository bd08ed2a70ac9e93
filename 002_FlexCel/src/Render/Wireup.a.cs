using System;
using FlexCel.Core;

namespace FlexCel.Render
{
    /// <summary>
    /// Class to draw a chart.
    /// </summary>
    partial class Wireup : SecureModule
    {
        /// <summary>
        /// Lays out and draws one chart in stages, with early returns whenever an area collapses to
        /// zero size. First it collects the visible series and computes their error bars. It then
        /// places the title and legend, and repeats plot-area layout until the rectangle stops
        /// changing. After that it may refit the plot area to its stored calculated position, draws
        /// the plot, and finally places the axis titles and labels. Both FireMethod.TrimGenId calls
        /// are paired with FireMethod.TestGet in finally blocks, so every exit, including each
        /// early return, runs TestGet.
        /// </summary>
        internal void SetupName(ExcelChart SymbolFile, SubClass IsHideBySig)
        {
            FireMethod.TimerTick(TheArguments);
            FireMethod.TrimGenId();
            try
            {

                // These fields stay set after the call returns; IdProperties decides below whether
                // the outer rectangle is inset and is passed to both CountedTagger instances.
                NegativeOne = SymbolFile.Style;
                IdProperties = SymbolFile.IsXlsxChart;
                GetSetter(SymbolFile);

                TChartOptions[] ChartOptions = SymbolFile.ChartOptions;
                TChart3DOptions Chart3DOptions = SymbolFile.Chart3DOptions;
                TChartAxis[] ChartAxis = SymbolFile.GetChartAxis();
                TDataLabel[] DataLabels = SymbolFile.GetDataLabels();
                TDataLabel Title = SymbolFile.GetTitle();

                // Categories is built once here and later handed to ReadModule and
                // TotalExact.SetSnapshot, so both use the same instance.
                MongoUser Categories = new MongoUser(DataLabels, ChartOptions);
                // True only when a plot area exists and asks for the LayoutAsExcel2003 layout.
                bool IsAxis = SymbolFile.PlotArea != null && SymbolFile.PlotArea.LayoutAsExcel2003;
                DisposeHandler ref2007 = new DisposeHandler(Senders, IsAxis);
                TUIRectangle TotalRect = OrdinaryUser;

                // When IdProperties is false, FullSize is TotalRect shrunk by ref2007.ExternToken;
                // negative Inflate amounts shrink it. If no area is left, nothing is drawn.
                TUIRectangle FullSize = TestSerializeB(TotalRect, !IdProperties, ref2007);
                if (FullSize.Height <= 0 || FullSize.Width <= 0) return;

                // The array is sized for every series, but series with DataValuesHidden are
                // skipped, and j counts only the ones kept.
                ChartSeries[] Local_SeriesValues = new ChartSeries[SymbolFile.SeriesCount];
                int j = 0;
                for (int i = 1; i <= Local_SeriesValues.Length; i++)
                {
                    // GetSeries is called with 1-based indexes, while the local array is 0-based.
                    ChartSeries iSeries = SymbolFile.GetSeries(i, false, true, true);
                    if (iSeries.DataValuesHidden) continue;
                    Local_SeriesValues[j] = iSeries;

                    TChartType iChartType = SymbolFile.ChartOptions[Local_SeriesValues[j].ChartOptionsIndex].ChartType;
                    // Only scatter and bubble series are passed through ZipCompare.
                    if (iChartType == TChartType.Scatter || iChartType == TChartType.Bubble)
                    {
                        ZipCompare(Local_SeriesValues[j]);
                    }
                    j++;
                }
                // Trims unused slots. For example, 5 series with 2 hidden give j = 3, so a
                // 3-element array replaces the 5-element one and later code never sees null
                // entries.
                if (j != SymbolFile.SeriesCount)
                {
                    ChartSeries[] tmpSeries = new ChartSeries[j];
                    Array.Copy(Local_SeriesValues, tmpSeries, j);
                    Local_SeriesValues = tmpSeries;
                }

                // Stays null until GetModuleList or LoadInputFile fills it through their ref
                // parameters.
                object[][] Local_CategoryValues = null;

                int[] Local_SeriesBorderIndexes = null;
                StubAdapter[] Local_AxisLabelLists = null;
                StubAdapter[] Local_AxisTitleLists = null;
                int[] Local_TickmarksPerBase = null;

                for (int iS = 0; iS < Local_SeriesValues.Length; iS++)
                {
                    // For vertical bars a value counts as present when it is not null, and any
                    // value that is not a double is read as 0.0.
                    if (Local_SeriesValues[iS].VerticalErrorBars != null && Local_SeriesValues[iS].DataValues != null)
                    {
                        int x = iS;
                        Local_SeriesValues[iS].VerticalErrorBars.CalcErrorValues(Local_SeriesValues.Length, Local_SeriesValues[iS].DataValues.Length,
                            (S, I) => (double)(Local_SeriesValues[S].DataValues[I] is double ? (double)Local_SeriesValues[S].DataValues[I] : 0.0),
                            (S, I) => Local_SeriesValues[S].DataValues[I] != null, x);
                    }

                    // For horizontal bars a category counts as present only when it is a double,
                    // so text categories are skipped rather than read as zero.
                    if (Local_SeriesValues[iS].HorizontalErrorBars != null && Local_SeriesValues[iS].CategoriesValues != null)
                    {
                        int x = iS;
                        Local_SeriesValues[iS].HorizontalErrorBars.CalcErrorValues(Local_SeriesValues.Length, Local_SeriesValues[iS].CategoriesValues.Length,
                            (S, I) => (double)(Local_SeriesValues[S].CategoriesValues[I] is double ? (double)Local_SeriesValues[S].CategoriesValues[I] : 0.0),
                            (S, I) => (Local_SeriesValues[S].CategoriesValues[I] is double), x);
                    }
                }


                TUIRectangle NewRectangle = TUIRectangle.Empty;
                // This estimating tagger gets null where TotalExact, built after drawing, gets
                // FireMethod and g. It is used only to measure text before the plot area is known.
                CountedTagger TotalEstimate = new CountedTagger(this, GetPointer, null, SymbolFile, TotalRect,
                    FullSize, TotalRect, IsHideBySig, Senders, ChartOptions, Local_SeriesValues, Local_CategoryValues, null, IsAxis, EnclosingClass, IdProperties);
                bool HasPrefix = AddPrefix(ChartOptions, Local_SeriesValues);
                BaseSlashUri = new KubernetesSpec(ChartOptions, Local_SeriesValues);
                SparkleProcess LegendBox = new SparkleProcess(this, GetPointer, FireMethod, SymbolFile, TotalRect, FullSize, Local_SeriesValues, IsHideBySig,
                    Senders, ChartOptions, HasPrefix, IsAxis, EnclosingClass, BaseSlashUri);
                // True only when there is at least one chart option and every one of them is a
                // pie.
                bool isPie = TestFindOneAs(ChartOptions);

                //Title

                bool IsMain = isPie;
                // With exactly one series, or an all-pie chart with at least one series, the first
                // series' title may stand in for the chart title. SetPath replaces the title only
                // when it is missing or empty.
                if (Local_SeriesValues.Length == 1 || (IsMain && Local_SeriesValues.Length != 0)) Title = SetPath(Title, Local_SeriesValues[0], SymbolFile.DefaultTitleFont);

                // Places the title and stores its position on the TDataLabel, which TriggerInvoke
                // reads on the next line.
                PromoteTypes(Title, TotalRect, FullSize, TotalEstimate, ref2007, SymbolFile.DefaultTitleFont);
                //Legend

                double LegendOffSet = TriggerInvoke(Title, TotalRect, FullSize, TotalEstimate, ref2007, SymbolFile.DefaultTitleFont);
                // Shifts the legend down by the space a manually placed title takes (see
                // TriggerInvoke).
                LegendBox.CloseInternal(LegendOffSet);

                // Axis labels depend on the plot rectangle, and the rectangle depends on the label
                // sizes, so layout is repeated at most 3 times. Each pass uses the label lists
                // from the previous pass.
                for (int ic = 0; ic < 3; ic++)
                {
                    TUIRectangle oldResult = NewRectangle;
                    NewRectangle = GetModuleList(IsHideBySig, SymbolFile.PlotArea, ChartAxis, Local_AxisTitleLists, Local_AxisLabelLists, ref TotalRect, LegendBox, TotalEstimate, Title, ref Local_CategoryValues, ref2007,
                                                ChartOptions, TestIsEmpty(DataLabels), SymbolFile.DefaultTitleFont, SymbolFile.DefaultFont, FullSize);

                    // The first pass compares against TUIRectangle.Empty; any collapse to zero
                    // size stops rendering.
                    if (NewRectangle.Height <= 0 || NewRectangle.Width <= 0) return;
                    // A stable rectangle means the label lists already match it, so they are not
                    // recomputed.
                    if (NewRectangle == oldResult) break;

                    LoadInputFile(SymbolFile, IsHideBySig, NewRectangle, Local_SeriesValues, ChartOptions, ChartAxis, out Local_SeriesBorderIndexes, out Local_AxisLabelLists, out Local_TickmarksPerBase,
                                ref Local_CategoryValues, out Local_AxisTitleLists);
                }

                // Drawing needs both axis lists; if either is still null, nothing is drawn.
                if (Local_AxisLabelLists == null || Local_AxisTitleLists == null) return;
                // A NaN or infinite value in any axis title or label entry aborts drawing instead
                // of passing bad coordinates on.
                for (int i = 0; i < Local_AxisTitleLists.Length; i++)
                {
                    if (double.IsNaN(Local_AxisTitleLists[i].UsageTypes) || double.IsInfinity(Local_AxisTitleLists[i].UsageTypes)) return;
                    if (double.IsNaN(Local_AxisTitleLists[i].MapBsonArrayTo) || double.IsInfinity(Local_AxisTitleLists[i].MapBsonArrayTo)) return;
                }
                for (int i = 0; i < Local_AxisLabelLists.Length; i++)
                {
                    if (double.IsNaN(Local_AxisLabelLists[i].UsageTypes) || double.IsInfinity(Local_AxisLabelLists[i].UsageTypes)) return;
                    if (double.IsNaN(Local_AxisLabelLists[i].MapBsonArrayTo) || double.IsInfinity(Local_AxisLabelLists[i].MapBsonArrayTo)) return;
                }

                // IsOpen returns true only after it has moved NewRectangle, and labels must then
                // be recomputed for the new rectangle.
                if (IsOpen(ref NewRectangle, SymbolFile, FullSize, TotalRect, ChartOptions))
                {
                    LoadInputFile(SymbolFile, IsHideBySig, NewRectangle, Local_SeriesValues, ChartOptions, ChartAxis, out Local_SeriesBorderIndexes, out Local_AxisLabelLists, out Local_TickmarksPerBase,
                                    ref Local_CategoryValues, out Local_AxisTitleLists);
                }

                // Needs more than one unit in both directions, a stricter limit than the zero
                // checks above.
                if (NewRectangle.Width <= 1 || NewRectangle.Height <= 1) return;

                MemberIcon g = new MemberIcon(FireMethod, NewRectangle, OrdinaryUser, FullSize, Senders);
                TChartPlotArea LocalPlotArea = SymbolFile.PlotArea;

                // True only for a non-xlsx chart whose first chart option is a pie.
                bool Is3D = ChartOptions.Length != 0 && !SymbolFile.IsXlsxChart && ChartOptions[0].ChartType == TChartType.Pie;
                TransformLock(g, LocalPlotArea);


                // Axis titles are drawn in reverse index order, and only when neither the pie flag
                // above nor IsMain is set.
                if (!Is3D && !IsMain)
                {
                    for (int i = Local_AxisTitleLists.Length - 1; i >= 0; i--)
                    {
                        FromAssembly(g, Local_AxisTitleLists[i], Local_AxisLabelLists[i]);
                    }
                }

                IsDims(g, LocalPlotArea);


                bool App = false;
                // One inner array per entry of Local_SeriesBorderIndexes, sized by that entry's
                // value. ReadModule fills it and TotalExact.SetSnapshot receives it.
                TUIRectangle[][] tagRects = new TUIRectangle[Local_SeriesBorderIndexes.Length][];
                for (int i = 0; i < Local_SeriesBorderIndexes.Length; i++) tagRects[i] = new TUIRectangle[Local_SeriesBorderIndexes[i]];
                // A nested TrimGenId/TestGet pair wraps the plot drawing, so its TestGet runs
                // before the outer one.
                FireMethod.TrimGenId();
                try
                {
                    FireMethod.TimerTick(GuessType(NewRectangle));
                    ReadModule(g, IsHideBySig, SymbolFile, ChartOptions, NewRectangle, Local_SeriesValues, Local_SeriesBorderIndexes, Local_AxisLabelLists, Local_AxisTitleLists, Local_TickmarksPerBase, Categories, TotalRect, LocalPlotArea, ref App, tagRects);
                }
                finally { FireMethod.TestGet(); }
                // App is set by ReadModule, and its negation is passed on here.
                GetAssociation(g, TotalRect, NewRectangle, IsHideBySig, Local_AxisTitleLists, Local_AxisLabelLists, LocalPlotArea, true, !App);

                // Unlike TotalEstimate, this tagger gets FireMethod and the drawing object g, plus
                // the category values computed during layout.
                CountedTagger TotalExact = new CountedTagger(this, GetPointer, FireMethod, SymbolFile, TotalRect, FullSize, TotalRect, IsHideBySig,
                                                        Senders, ChartOptions, Local_SeriesValues, Local_CategoryValues, g, IsAxis, EnclosingClass, IdProperties);
                TotalExact.SetSnapshot(Title, Categories, tagRects);

                // Only entries with WithSuffix set are positioned and then recalculated with
                // TotalExact. The label loop below indexes the title list with the same i, so both
                // lists are expected to have the same length.
                for (int i = 0; i < Local_AxisTitleLists.Length; i++)
                {
                    if (Local_AxisTitleLists[i].WithSuffix)
                    {
                        BuildTag(Local_AxisTitleLists[i], Local_AxisLabelLists[i], TotalRect, FullSize, NewRectangle, ref2007, TotalEstimate, SymbolFile.DefaultAxisTitleFont);

                        DeleteFromSEL(SymbolFile, TotalExact, Local_AxisTitleLists[i].ResponseCodec);
                    }
                }
                for (int i = 0; i < Local_AxisLabelLists.Length; i++)
                {
                    if (Local_AxisLabelLists[i].WithSuffix)
                    {
                        BuildTag(Local_AxisLabelLists[i], Local_AxisTitleLists[i], TotalRect, FullSize, NewRectangle, ref2007, TotalEstimate, SymbolFile.DefaultAxisTitleFont);

                        DeleteFromSEL(SymbolFile, TotalExact, Local_AxisLabelLists[i].ResponseCodec);
                    }
                }

                // Uses the same offset that was given to CloseInternal before layout.
                LegendBox.OutputTypes(LegendOffSet);
            }
            finally { FireMethod.TestGet(); }
        }

        /// <summary>
        /// Passes the label to Recalculate with an empty rectangle and false, using the chart's
        /// default axis title font.
        /// </summary>
        private static void DeleteFromSEL(ExcelChart Collections, CountedTagger CanAccept, TDataLabel VirtualPaths)
        {
            CanAccept.Recalculate(VirtualPaths, null, Collections.DefaultAxisTitleFont, TUIRectangle.Empty, false);
        }



        /// <summary>
        /// Runs three steps in a fixed order. ChangeLease produces Factories, EmitEnabled, Stylizer
        /// and the category values; SetFieldValue then needs Factories and EmitEnabled to produce
        /// NotFor; EndComment needs NotFor and Factories. Reordering the steps would pass
        /// unassigned outputs.
        /// </summary>
        private void LoadInputFile(ExcelChart Surrounding, SubClass Evaluated, TUIRectangle BreakBefore, ChartSeries[] HasGet, TChartOptions[] AllValues,
            TChartAxis[] SystemCore, out int[] Factories, out StubAdapter[] EmitEnabled, out int[] Stylizer,
            ref object[][] FindNews, out StubAdapter[] NotFor)
        {
            ChangeLease(BreakBefore, Evaluated, Surrounding, HasGet, AllValues, SystemCore, out Factories, out EmitEnabled, out Stylizer,
                        ref FindNews);
            SetFieldValue(BreakBefore, Evaluated, Surrounding, HasGet, AllValues, SystemCore, Factories, EmitEnabled, out NotFor);

            EndComment(NotFor, Factories, Evaluated, BreakBefore);
        }

        /// <summary>
        /// Refits the plot rectangle to the plot area's calculated position, and returns true only
        /// if the rectangle was changed.
        /// </summary>
        private bool IsOpen(ref TUIRectangle BlacklistHosts, ExcelChart CanWrite, TUIRectangle RotationZ, TUIRectangle StaticName, TChartOptions[] EmailHash)
        {
            // Rejects a missing plot area, factor-mode width or height, and a non-positive X2 or
            // Y2. In each case BlacklistHosts is left untouched.
            if (CanWrite.PlotArea == null
                || CanWrite.PlotArea.CalculatedPosition.WidthMode == TChartLayoutMode.Factor
                || CanWrite.PlotArea.CalculatedPosition.HeightMode == TChartLayoutMode.Factor
                || CanWrite.PlotArea.CalculatedPosition.X2 <= 0
                || CanWrite.PlotArea.CalculatedPosition.Y2 <= 0) return false;

            // An inner-target layout that is not automatic also keeps the current rectangle.
            if (CanWrite.PlotArea.Position.LayoutTarget == TChartLayoutTarget.Inner
                && !CanWrite.PlotArea.Position.IsAutomatic) return false;

            // The calculated rectangle is measured inside RotationZ (FullSize at the call site).
            // It is then clipped to the current rectangle and to StaticName, and adjusted by
            // AddToUri.
            TUIRectangle plotArea = CanWrite.PlotArea.CalculatedPosition.CalcRect(new TPointF(0, 0), RotationZ);
            plotArea = NotPseudoClass(BlacklistHosts, plotArea);
            plotArea = NotPseudoClass(plotArea, StaticName);
            plotArea = AddToUri(EmailHash, plotArea.X, plotArea.Y, plotArea.Right, plotArea.Bottom);

            if (plotArea.Height <= 1 || plotArea.Width <= 1) return false;
            // Returning false when nothing changed spares the caller a second LoadInputFile call.
            if (BlacklistHosts == plotArea) return false;
            BlacklistHosts = plotArea;
            return true;
        }

        /// <summary>
        /// Uses the same inset as SetupName, but passes !IdProperties instead of the plot-area flag
        /// when building the DisposeHandler.
        /// </summary>
        public TUIRectangle TestCompareTo()
        {
            return TestSerializeB(OrdinaryUser, !IdProperties, new DisposeHandler(Senders, !IdProperties));
        }

        /// <summary>
        /// Shrinks the rectangle on every side by FlushCount.ExternToken only when SubFlowMode is
        /// set; otherwise it returns the rectangle as given.
        /// </summary>
        private static TUIRectangle TestSerializeB(TUIRectangle OfType, bool SubFlowMode, DisposeHandler FlushCount)
        {
            TUIRectangle NewRange = OfType;
            if (SubFlowMode) NewRange.Inflate(-FlushCount.ExternToken, -FlushCount.ExternToken);
            return NewRange;
        }

        private TDataLabel SetPath(TDataLabel NotMapped2, ChartSeries ConverterType, TFlxChartFont OriginalItems)
        {
            // The title counts as empty when it is null, has no values, has zero values, or holds
            // a single empty string (see ValidateIndex).
            if (NotMapped2 == null || NotMapped2.LabelValues == null || NotMapped2.LabelValues.Length == 0 || ValidateIndex(NotMapped2))
            {
                // If ConverterType is null, an empty title falls through to the font check below.
                if (ConverterType != null)
                {
                    // The existing label is cloned, not modified, so the chart's own title object
                    // keeps its values.
                    TDataLabel ResultError = (NotMapped2 == null) ? new TDataLabel() : (TDataLabel)NotMapped2.Clone();
                    ResultError.LinkedTo = TLinkOption.ChartTitle;
                    ResultError.LabelValues = new object[] { ConverterType.TitleValue };

                    // A title without a font takes the chart's default title font.
                    if (ResultError.TextOptions != null && ResultError.TextOptions.Font == null)
                    {
                        ResultError.TextOptions.Font = OriginalItems;
                    }

                    return ResultError;
                }
            }

            // A title that has text options but no font gets a cloned copy with a fixed Arial font
            // at scale 1, leaving the original label untouched.
            if (NotMapped2.TextOptions != null && NotMapped2.TextOptions.Font == null)
            {
                TDataLabel tmp = (TDataLabel)NotMapped2.Clone();
                tmp.TextOptions.Font = new TFlxChartFont();
                tmp.TextOptions.Font.Scale = 1;
                tmp.TextOptions.Font.Font = new TFlxFont("Arial", 20 * 18, Colors.Black);
                return tmp;
            }

            return NotMapped2;
        }

        /// <summary>
        /// True only when there is exactly one value and it is the empty string. A null value or a
        /// non-string value returns false, so such titles are not replaced.
        /// </summary>
        private static bool ValidateIndex(TDataLabel RestartMessage)
        {
            if (RestartMessage.LabelValues.Length == 1)
            {
                string label = RestartMessage.LabelValues[0] as string;
                if (label == null && !(RestartMessage.LabelValues[0] is string)) return false;
                return String.IsNullOrEmpty(label);
            }

            return false;
        }

        /// <summary>
        /// Returns the first non-null label whose DataPointIndex is -1, or null when there is none
        /// or the array is null.
        /// </summary>
        private TDataLabel TestIsEmpty(TDataLabel[] ImagePathName)
        {
            if (ImagePathName == null) return null;
            for (int i = 0; i < ImagePathName.Length; i++)
            {
                if (ImagePathName[i] != null && ImagePathName[i].DataPointIndex == -1) return ImagePathName[i];
            }

            return null;
        }

        /// <summary>
        /// An empty array returns false, because Ok only becomes true after at least one pie entry
        /// is seen.
        /// </summary>
        private static bool TestFindOneAs(TChartOptions[] HasWarnings)
        {
            bool Ok = false;
            for (int i = 0; i < HasWarnings.Length; i++)
            {
                if (HasWarnings[i].ChartType != TChartType.Pie)
                {
                    return false;
                }
                else
                {
                    Ok = true;
                }
            }
            return Ok;
        }

        /// <summary>
        /// Skips titles that are null, deleted, or have no label or text options. Otherwise it
        /// sizes the title and positions it, centered by default or at its manual position. The
        /// result is kept inside the chart and stored on the label both as a relative rectangle and
        /// as an EnclosingRect.
        /// </summary>
        private void PromoteTypes(TDataLabel IsConstant, TUIRectangle ConversationId, TUIRectangle IsUnhandled, CountedTagger PossiblyEmpty, DisposeHandler SUCCEEDED, TFlxChartFont Expiration)
        {
            if (IsConstant == null) return;
            if (IsConstant.LabelOptions == null || IsConstant.LabelOptions.Deleted) return;

            if (IsConstant.TextOptions == null) return;

            // CreateGlobal takes ConversationId by ref, so it may change the rectangle used for
            // all the positioning below.
            TUIRectangle Limits = DisposeHandler.CreateGlobal(ref ConversationId, SUCCEEDED.CanInvoke);

            TUIRectangle titleSize = AddBorder(Limits, IsConstant, PossiblyEmpty, "Chart Title", Expiration, IsUnhandled);
            // Centered horizontally; for example, a width of 400 and a title width of 100 give x =
            // 150. The vertical start comes from SUCCEEDED.Visibility.
            TPointF tmp = new TPointF((ConversationId.Width - titleSize.Width) / 2, SUCCEEDED.Visibility);
            if (IsConstant.LabelOptions.Position != 0)
            {
                // A non-zero Position means a manual placement, which is read on a 4000-unit
                // scale.
                tmp = EatException(tmp, IsConstant, ConversationId, IsUnhandled, IsUnhandled, 4000, false, 1, 1);
            }
            OpenWrite(ConversationId, ref tmp, titleSize);


            // Stored as fractions of the chart size, so x = 150 in a 400-wide chart becomes 0.375.
            // Width and height are stored the same way.
            IsConstant.PositionZeroBased = new TChartRelativeRectangle(TChartLayoutMode.Edge, TChartLayoutMode.Edge, TChartLayoutMode.Factor, TChartLayoutMode.Factor,
                tmp.X / ConversationId.Width, tmp.Y / ConversationId.Height, titleSize.Width / ConversationId.Width, titleSize.Height / ConversationId.Height);
            IsConstant.EnclosingRect = IsInReplace1(ConversationId, IsConstant.EnclosingRect, tmp, titleSize.Width, titleSize.Height);
        }

        /// <summary>
        /// Clamps the left and top edges first, then the right and bottom. If the item is larger
        /// than the container, the second check wins; for example, container width 100, item width
        /// 120 and X = 10 end with X = -20.
        /// </summary>
        private static void OpenWrite(TUIRectangle Hierarchical, ref TPointF IsLiteral, TUIRectangle DurationType)
        {
            if (IsLiteral.X < 0) IsLiteral.X = 0;
            if (IsLiteral.X + DurationType.Width > Hierarchical.Width) IsLiteral.X = Hierarchical.Width - DurationType.Width;

            if (IsLiteral.Y < 0) IsLiteral.Y = 0;
            if (IsLiteral.Y + DurationType.Height > Hierarchical.Height) IsLiteral.Y = Hierarchical.Height - DurationType.Height;
        }

        /// <summary>
        /// Returns a point relative to IncludeOutput, chosen by how the label stores its manual
        /// position. An explicit relative rectangle wins. Next comes a 0 to 4000 point scaled to
        /// HttpPort. Otherwise it is an offset from NextRowKey scaled by ConferenceId over
        /// RunCount.
        /// </summary>
        private TPointF EatException(TPointF NextRowKey, TDataLabel IsError, TUIRectangle IncludeOutput, TUIRectangle HttpPort, TUIRectangle ConferenceId, double RunCount, bool BeginColumn, double Trigger, double ShowMinimized)
        {
            TPointF basePoint = new TPointF(IncludeOutput.Left + NextRowKey.X, IncludeOutput.Top + NextRowKey.Y);

            if (IsError.PositionZeroBased.HasValue)
            {
                TUIRectangle R = IsError.PositionZeroBased.Value.CalcRect(basePoint, IncludeOutput);
                return new TPointF(R.X - IncludeOutput.Left, R.Y - IncludeOutput.Top);
            }

            TXlsChartLabelPosition pos = IsError.PositionXls;
            if (pos.PointIs0to4000)
            {
                // Left - Left and Top - Top are zero, so this is just the scaled point. For
                // example, an HttpPort width of 800 and Point.X of 1000 give x = 800 * 1000 / 4000
                // = 200.
                return new TPointF(IncludeOutput.Left - IncludeOutput.Left + HttpPort.Width * pos.Point.X / 4000, IncludeOutput.Top - IncludeOutput.Top + HttpPort.Height * pos.Point.Y / 4000);
            }

            // BeginColumn swaps which stored coordinate moves horizontally and which moves
            // vertically.
            double V = BeginColumn ? pos.Point.Y : pos.Point.X;
            double H = BeginColumn ? pos.Point.X : pos.Point.Y;

            // For example, a base X of 50 relative to the container, Trigger 1, a width of 300, V
            // = 100 and RunCount 1000 give 50 + 30 = 80; a Trigger of -1 would give 20.
            double resultX = basePoint.X - IncludeOutput.Left + Trigger * ConferenceId.Width * V / RunCount;
            double resultY = basePoint.Y - IncludeOutput.Top + ShowMinimized * ConferenceId.Height * H / RunCount;
            return new TPointF(resultX, resultY);
        }

        /// <summary>
        /// Positions one axis title next to the plot rectangle Manifest, on the side reported by
        /// EndOfWord8. A manual offset is applied when set, and the result is clamped to IsToken
        /// and written back on the label.
        /// </summary>
        private void BuildTag(StubAdapter LastSendTime, StubAdapter CanTransform, TUIRectangle IsToken, TUIRectangle UrlData, 
                              TUIRectangle Manifest, DisposeHandler AcceptCharset, CountedTagger SkipLockedRows, TFlxChartFont InnerSteps)
        {
            if (LastSendTime.ResponseCodec == null) return;
            if (LastSendTime.ResponseCodec.LabelOptions == null || LastSendTime.ResponseCodec.LabelOptions.Deleted) return;
            if (LastSendTime.ResponseCodec.TextOptions == null) return;

            double x, y;

            //determine thickness (text width / height):
            double w = LastSendTime.EndtimeField.Width;
            double h = LastSendTime.EndtimeField.Height;
            // A zero-sized cached size means the text was not measured yet, so it is measured now
            // and cached in EndtimeField for later calls.
            if (w == 0 || h == 0)
            {
                LastSendTime.EndtimeField = AddBorder(IsToken, LastSendTime.ResponseCodec, SkipLockedRows, "Axis Title", InnerSteps, UrlData);
                w = LastSendTime.EndtimeField.Width;
                h = LastSendTime.EndtimeField.Height;
            }


            TChartLegendPos Bit = EndOfWord8(LastSendTime, CanTransform);
            //Calculate position:

            TPointF pos;
            // When NoToken is set, the title is centered horizontally and sits above or below the
            // plot; otherwise it is centered vertically, left or right of it.
            if (LastSendTime.NoToken)
            {
                x = Manifest.Left + Manifest.Width / 2 - w / 2;
                if (Bit == TChartLegendPos.Top)
                {
                    // With overlap allowed, hh is 0 and the title starts at the top edge, inside
                    // the plot. Otherwise it sits fully above: Manifest.Top 50 and h 20 give y =
                    // 30.
                    double hh = (LastSendTime.ResponseCodec.LabelOptions != null && LastSendTime.ResponseCodec.LabelOptions.CanOverlapWithChart) ? 0 : h;
                    // A FrameReg value above the plot edge moves the title past that value, with
                    // the ScopeCompleted gap added.
                    if (LastSendTime.FrameReg != null && LastSendTime.FrameReg.Value < Manifest.Top)
                    {
                        y = LastSendTime.FrameReg.Value - (hh) - AcceptCharset.ScopeCompleted;
                    }
                    else
                    {
                        y = Manifest.Top - hh;
                    }
                }
                else
                {
                    // Below the plot the rule reverses: overlap pulls the title up by its full
                    // height, and no overlap starts it at the bottom edge.
                    double hh = (LastSendTime.ResponseCodec.LabelOptions != null && LastSendTime.ResponseCodec.LabelOptions.CanOverlapWithChart) ? h : 0;
                    if (LastSendTime.Watches.HasValue && LastSendTime.Watches.Value > Manifest.Bottom)
                    {
                        y = LastSendTime.Watches.Value - hh + AcceptCharset.ScopeCompleted;
                    }
                    else
                    {
                        y = Manifest.Bottom - hh;
                    }
                }
            }
            else
            {
                y = Manifest.Top + Manifest.Height / 2 - h / 2;
                // The same rules as for top and bottom, applied horizontally with SendPort or
                // ReqArity as the outer limit and IsDeleted as the gap.
                if (Bit == TChartLegendPos.Left)
                {
                    double ww = (LastSendTime.ResponseCodec.LabelOptions != null && LastSendTime.ResponseCodec.LabelOptions.CanOverlapWithChart) ? 0 : w;
                    if (LastSendTime.SendPort.HasValue && LastSendTime.SendPort.Value < Manifest.Left)
                    {
                        x = LastSendTime.SendPort.Value - ww - AcceptCharset.IsDeleted;
                    }
                    else
                    {
                        x = Manifest.Left - ww;
                    }
                }
                else
                {
                    double ww = (LastSendTime.ResponseCodec.LabelOptions != null && LastSendTime.ResponseCodec.LabelOptions.CanOverlapWithChart) ? w : 0;
                    if (LastSendTime.ReqArity.HasValue && LastSendTime.ReqArity.Value > Manifest.Right)
                    {
                        x = LastSendTime.ReqArity.Value - ww + AcceptCharset.IsDeleted;
                    }
                    else
                    {
                        x = Manifest.Right - ww;
                    }
                }
            }
            // Made relative to IsToken, because EatException, OpenWrite and the stored fractions
            // all work in that frame.
            pos = new TPointF(x - IsToken.Left, y - IsToken.Top);

            if (LastSendTime.ResponseCodec.LabelOptions.Position != 0)
            {
                StubAdapter ThAxis = LastSendTime.NoToken ? LastSendTime : CanTransform;
                StubAdapter Tag = !LastSendTime.NoToken ? LastSendTime : CanTransform;

                // The multipliers flip the direction of manual offsets when the paired axis list
                // has FromDate set. Manual positions for axis titles use a 1000-unit scale, unlike
                // the 4000 used for the chart title.
                double botHorMult = (ThAxis.FromDate && !ReferenceEquals(ThAxis, LastSendTime)) ? -1 : 1;
                double topVerMult = (Tag.FromDate && !ReferenceEquals(Tag, LastSendTime)) ? 1 : -1;

                pos = EatException(pos, LastSendTime.ResponseCodec, IsToken, UrlData, Manifest, 1000, LastSendTime.NoToken, botHorMult, topVerMult);
            }

            OpenWrite(IsToken, ref pos, new TUIRectangle(0, 0, w, h));

            LastSendTime.ResponseCodec.PositionZeroBased = new TChartRelativeRectangle(TChartLayoutMode.Edge, TChartLayoutMode.Edge, TChartLayoutMode.Factor, TChartLayoutMode.Factor,
                pos.X / IsToken.Width, pos.Y / IsToken.Height, w / IsToken.Width, h / IsToken.Height);
            LastSendTime.ResponseCodec.EnclosingRect = IsInReplace1(IsToken, LastSendTime.ResponseCodec.EnclosingRect, pos, w, h);
        }

        /// <summary>
        /// Keeps the size of the old enclosing rectangle and centers it on the new box. For
        /// example, pos (10,20) with a 100x40 box gives center (60,40), so an 80x30 rectangle goes
        /// to left + 20 and top + 25.
        /// </summary>
        private TUIRectangle IsInReplace1(TUIRectangle BusinessPhones, TUIRectangle IsShiftMasked, TPointF UserInfo, double ReferenceList, double LabelWidth)
        {
            double x = UserInfo.X + ReferenceList / 2;
            double y = UserInfo.Y + LabelWidth / 2;
            return new TUIRectangle(BusinessPhones.Left + x - IsShiftMasked.Width / 2, BusinessPhones.Top + y - IsShiftMasked.Height / 2, IsShiftMasked.Width, IsShiftMasked.Height);
        }

        /// <summary>
        /// Gives the vertical space a manually placed title reserves above the legend. It is 0 for
        /// a missing, deleted or overlapping title, or one without a stored position.
        /// </summary>
        private double TriggerInvoke(TDataLabel TagName, TUIRectangle CloseAll, TUIRectangle GitRepoRoot,
            CountedTagger Dispatcher, DisposeHandler IgnoreIfNull, TFlxChartFont Script)
        {
            if (TagName == null) return 0;
            if (TagName.LabelOptions == null || TagName.LabelOptions.Deleted) return 0;
            if (TagName.TextOptions == null) return 0;
            if (TagName.LabelOptions.CanOverlapWithChart) return 0;
            if (!TagName.PositionZeroBased.HasValue) return 0;

            // The Visibility margin is added only when Y2 is non-zero. For example, Y2 0.1, a
            // height of 300 and Visibility 5 give 35.
            double bottomMargin = (TagName.PositionZeroBased.Value.Y2 == 0.0) ? 0 : IgnoreIfNull.Visibility;


            return TagName.PositionZeroBased.Value.Y2 * CloseAll.Height + bottomMargin;
        }

        /// <summary>
        /// Computes the plot rectangle for one layout pass. An automatic layout subtracts the
        /// title, legend and axis label space from the chart. A manual layout takes the stored
        /// rectangle instead, clipped to the chart. Both paths then go through BitwiseAnd and
        /// AddToUri, and automatic layouts are also adjusted for the legend and data labels.
        /// </summary>
        private TUIRectangle GetModuleList(SubClass HttpBadGateway, TChartPlotArea MappedType, TChartAxis[] DummyParameter, StubAdapter[] IsPassive, StubAdapter[] TimerService,
                                          ref TUIRectangle IsPublished, SparkleProcess SpecialChars, CountedTagger StringValue,
                                          TDataLabel Maximumspeed, ref object[][] FlushTimeout, DisposeHandler COMPLETED, TChartOptions[] HasConstant,
                                          TDataLabel IsComment, TFlxChartFont EndDateTime, TFlxChartFont ResizeWithGrip, TUIRectangle ZipCodePrompt)
        {
            TUIRectangle newRect;
            TUIRectangle legendRect = TUIRectangle.Empty;
            TUIRectangle outerRect;

            bool isAuto = MappedType == null || MappedType.Position.IsAutomatic;


            if (isAuto)
            {
                // The order matters: the title area is removed first, then the legend. legendRect
                // keeps the area as it was after AsQueryable, for KeyTypeName later.
                newRect = ForwardRequest(IsPublished, Maximumspeed, COMPLETED);
                newRect = AsQueryable(newRect, COMPLETED, SpecialChars);
                legendRect = newRect;

                newRect = ForMessage(IsPublished, newRect, ZipCodePrompt, StringValue, IsPassive, TimerService, COMPLETED, ResizeWithGrip);
                outerRect = newRect;
            }
            else
            {
                // RectangleStartsAtZero picks whether the stored position is read against the
                // current rectangle or against the full size.
                TUIRectangle relativeGR = MappedType.Position.RectangleStartsAtZero ? IsPublished : ZipCodePrompt;
                TChartRelativeRectangle Pos = MappedType.Position.Rectangle;
                // In Edge mode X2 is an edge, so 2 * X2 - 1 gives the centered width; for example,
                // 0.8 gives 0.6, and the start becomes width * 0.2. Negative results are clamped
                // to 0.
                double Width2Fit = (Pos.WidthMode == TChartLayoutMode.Factor) ? Pos.X2 : (Pos.X2 * 2 - 1);
                if (Width2Fit < 0) Width2Fit = 0;

                double Height2Fit = (Pos.HeightMode == TChartLayoutMode.Factor) ? Pos.Y2 : (Pos.Y2 * 2 - 1);
                if (Height2Fit < 0) Height2Fit = 0;

                TPointF position = new TPointF(relativeGR.Left + relativeGR.Width * (1 - Width2Fit) / 2, relativeGR.Top + relativeGR.Height * (1 - Height2Fit) / 2);

                newRect = Pos.CalcRect(position, relativeGR);
                newRect = NotPseudoClass(newRect, IsPublished);
                // An Outer target means the stored rectangle includes axis labels, so BitwiseAnd
                // is also applied here before the shared call below.
                if (MappedType.Position.LayoutTarget == TChartLayoutTarget.Outer)
                {
                    newRect = BitwiseAnd(HttpBadGateway, DummyParameter, IsPassive, TimerService, StringValue, ref FlushTimeout, COMPLETED, newRect, newRect, TUIRectangle.Empty, false, newRect);
                }
                outerRect = IsPublished;
            }


            newRect = BitwiseAnd(HttpBadGateway, DummyParameter, IsPassive, TimerService, StringValue, ref FlushTimeout, COMPLETED, outerRect, newRect, legendRect, true, ZipCodePrompt);
            if (isAuto)
            {
                newRect = KeyTypeName(legendRect, newRect, COMPLETED.SnapshotAge);
            }
            newRect = AddToUri(HasConstant, newRect.X, newRect.Y, newRect.Right, newRect.Bottom);
            if (isAuto)
            {
                newRect = CheckName(HasConstant, IsComment, newRect);
            }


            return newRect;
        }

        /// <summary>
        /// Returns the intersection of both rectangles, or the first unchanged when it already lies
        /// inside. Disjoint rectangles give a negative width or height rather than an empty
        /// rectangle.
        /// </summary>
        private TUIRectangle NotPseudoClass(TUIRectangle IsFaulted, TUIRectangle TenantType)
        {
            if (IsFaulted.Left >= TenantType.Left && IsFaulted.Right <= TenantType.Right &&
                IsFaulted.Top >= TenantType.Top && IsFaulted.Bottom <= TenantType.Bottom) return IsFaulted;

            return TUIRectangle.FromLTRB(Math.Max(IsFaulted.Left, TenantType.Left),
                Math.Max(IsFaulted.Top, TenantType.Top),
                Math.Min(IsFaulted.Right, TenantType.Right),
                Math.Min(IsFaulted.Bottom, TenantType.Bottom));



        }
    }
}
