/*
 * Computes screen positions for line, area and scatter series of a chart and passes them to the
 * drawing and label code. WhenStopped walks the categories of a line or area series and maps each
 * value through the value axis into the plot rectangle. It records empty or invalid cells in a
 * bool gap array that runs parallel to the points, and it positions each data label through Indent
 * and ValidateDate. Filled series get extra closing points and are drawn run by run through
 * ReplyTryAgain and ParseFile, while lines go through ToTypeSystem. ConvertCast does the same for
 * scatter and bubble series, mapping both coordinates through their axes. Stacked series pass
 * state between calls through the CommandNames accumulator and the ScopeVariables array, and each
 * call builds on what the previous series left there.
 */
using System;
using System.Drawing;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal partial class SsaVariable : ImageState
    {
        /// <summary>
        /// Places a data label next to the point MINUTES by writing a zero-size anchor rectangle to
        /// TheUrl and setting AnswerProperty and ColumnExtract. When CountryType is set, Left and
        /// Right swap; when Street1 is set, Above and Below swap, and the matching X or Y sign
        /// multiplier becomes -1. Fixed positions sit 5 units from the point. Any starts from
        /// ValidateDate's default anchor and then lets BsonToken.ExecuteCount adjust it against the
        /// three rectangles.
        /// </summary>
        private static void Indent(AbsFixture QueryCompleted, TPointF MINUTES, TUIRectangle NIndexesWas, TUIRectangle SendQueueSize, TUIRectangle HistorySize, bool TypeKeyword, double FauxPrefixPath, bool CountryType, bool Street1)
        {
            TDataLabelPosition Position = QueryCompleted.Cached.LabelOptions.Position;

            // When TypeKeyword is set, a position that holds the enum's zero value is replaced by
            // Center before any mirroring.
            if (TypeKeyword
                && Position == 0)
            {
                Position = TDataLabelPosition.Center;
            }

            if (CountryType)
            {
                if (Position == TDataLabelPosition.Right)
                    Position = TDataLabelPosition.Left;
                else if (Position == TDataLabelPosition.Left)
                    Position = TDataLabelPosition.Right;
            }

            if (Street1)
            {
                if (Position == TDataLabelPosition.Below)
                    Position = TDataLabelPosition.Above;
                else if (Position == TDataLabelPosition.Above)
                    Position = TDataLabelPosition.Below;
            }

            // Sign multipliers for the default placement and for the ExecuteCount adjustment, so a
            // default offset of +5 becomes -5 when CountryType is set.
            double XPosOffset = CountryType ? -1 : 1;
            double YPosOffset = Street1 ? -1 : 1;

            switch (Position)
            {
                case TDataLabelPosition.Any:
                    // Any: start from the default anchor, then replace it with the rectangle
                    // ExecuteCount returns for that anchor's CronEx value after FindWord5, passing
                    // both sign multipliers.
                    ValidateDate(TypeKeyword, FauxPrefixPath, QueryCompleted, MINUTES, CountryType, XPosOffset);
                    QueryCompleted.TheUrl = BsonToken.ExecuteCount(NIndexesWas, SendQueueSize, HistorySize, FindWord5(QueryCompleted.TheUrl.CronEx), QueryCompleted.Cached, XPosOffset, YPosOffset, false);
                    break;

                case TDataLabelPosition.Center:
                    // With TypeKeyword set, the anchor moves down by half of FauxPrefixPath, so a
                    // value of 40 puts it 20 units below the point; without it the anchor stays on
                    // the point.
                    double DisplayValue = TypeKeyword ? FauxPrefixPath : 0;

                    QueryCompleted.TheUrl = new DecimalLiteral(new TUIRectangle(MINUTES.X, MINUTES.Y + DisplayValue / 2, 0, 0));
                    QueryCompleted.AnswerProperty = StatController.NextItems;
                    QueryCompleted.ColumnExtract = MessageOpcode.Package;
                    break;

                case TDataLabelPosition.Above:
                    // Y grows downward here, as WhenStopped maps larger values to smaller Y, so
                    // Above subtracts 5 from Y and Below adds 5.
                    QueryCompleted.TheUrl = new DecimalLiteral(new TUIRectangle(MINUTES.X, MINUTES.Y - 5, 0, 0));
                    QueryCompleted.AnswerProperty = StatController.NextItems;
                    QueryCompleted.ColumnExtract = MessageOpcode.SourceId;
                    break;

                case TDataLabelPosition.Below:
                    QueryCompleted.TheUrl = new DecimalLiteral(new TUIRectangle(MINUTES.X, MINUTES.Y + 5, 0, 0));
                    QueryCompleted.AnswerProperty = StatController.NextItems;
                    QueryCompleted.ColumnExtract = MessageOpcode.Objmodel;
                    break;

                case TDataLabelPosition.Left:
                    QueryCompleted.TheUrl = new DecimalLiteral(new TUIRectangle(MINUTES.X - 5, MINUTES.Y, 0, 0));
                    QueryCompleted.AnswerProperty = StatController.Initobj;
                    QueryCompleted.ColumnExtract = MessageOpcode.Package;
                    break;

                case TDataLabelPosition.Right:
                    QueryCompleted.TheUrl = new DecimalLiteral(new TUIRectangle(MINUTES.X + 5, MINUTES.Y, 0, 0));
                    QueryCompleted.AnswerProperty = StatController.NextQueueNum;
                    QueryCompleted.ColumnExtract = MessageOpcode.Package;
                    break;

                // Any other position value gets the same default anchor as Any, but without the
                // ExecuteCount adjustment.
                default:
                    ValidateDate(TypeKeyword, FauxPrefixPath, QueryCompleted, MINUTES, CountryType, XPosOffset);
                    break;
            }
        }

        /// <summary>
        /// Anchors a label 15 times LineHeight away from DoubleNull, moving against CorProcess on X
        /// and EmptySubject on Y. With LineHeight 2, CorProcess 0.5 and EmptySubject 0, the offset
        /// is 30 and the anchor sits 15 units to the left. Only an Any position is then refined
        /// through BsonToken.ExecuteCount, with both sign multipliers fixed at 1.
        /// </summary>
        private static void RotateImage(AbsFixture Synthesized, TPointF DoubleNull, TUIRectangle PrimalityTest, TUIRectangle ZoomToWindow, TUIRectangle HasContent, double EmptySubject, double CorProcess, double LineHeight)
        {
            TDataLabelPosition Position = Synthesized.Cached.LabelOptions.Position;
            const double PieRotationRadiusMult = 15;
            double PosOffset = PieRotationRadiusMult * LineHeight;
            double EndX = DoubleNull.X - PosOffset * CorProcess;
            double EndY = DoubleNull.Y - PosOffset * EmptySubject;

            Synthesized.TheUrl = new DecimalLiteral(new TUIRectangle(EndX, EndY, 0, 0));
            Synthesized.AnswerProperty = StatController.NextItems;
            Synthesized.ColumnExtract = MessageOpcode.Package;

            if (Position == TDataLabelPosition.Any)
            {
                Synthesized.TheUrl = BsonToken.ExecuteCount(PrimalityTest, ZoomToWindow, HasContent, FindWord5(Synthesized.TheUrl.CronEx), Synthesized.Cached, 1, 1, false);
            }
        }

        /// <summary>
        /// Default label anchor used by Indent. With GetName set, the anchor stays on the point's X
        /// and moves down by half of OutputFiles; otherwise it moves 5 units along X times NoMatch,
        /// so NoMatch -1 gives X - 5. Without GetName, XrdsAutoAnswer picks the AnswerProperty
        /// value Indent uses for an explicit Left (Initobj) rather than Right (NextQueueNum), which
        /// matches the direction of the -1 multiplier Indent passes with it.
        /// </summary>
        private static void ValidateDate(bool GetName, double OutputFiles, AbsFixture Dialogs, TPointF BuiltinTypes, bool XrdsAutoAnswer, double NoMatch)
        {
            double YOffset = GetName ? OutputFiles : 0;
            double XOffset = GetName ? 0 : 5;

            Dialogs.TheUrl = new DecimalLiteral(new TUIRectangle(BuiltinTypes.X + XOffset * NoMatch, BuiltinTypes.Y + YOffset / 2, 0, 0));

            if (GetName)
            {
                Dialogs.AnswerProperty = StatController.NextItems;
            }
            else
            {
                if (XrdsAutoAnswer)
                {
                    Dialogs.AnswerProperty = StatController.Initobj;
                }
                else
                {
                    Dialogs.AnswerProperty = StatController.NextQueueNum;
                }
            }
            Dialogs.ColumnExtract = MessageOpcode.Package;
        }
       
        /// <summary>
        /// Lays out one series over ResponseStatus categories inside Caching, positions its labels,
        /// draws it, and feeds drop bars and DaysFormat. When FidOrder is set, the points are
        /// closed into a polygon and filled; otherwise they are drawn as a line. CommandNames,
        /// ScopeVariables, IsFlaged and the RpElement flag on OpenCount are both read and written,
        /// so they carry stacking and axis state from one series to the next.
        /// </summary>
        private void WhenStopped(ExcelChart IsDirty, ChartSeries Renderers, TransformToSsa BigNumber, TUIRectangle Caching, TChartOptions FoldingManager, TChartDropBars OverflowAction, CompilerAssign OpenCount, CompilerAssign IsGenericTask, bool FidOrder, int ResponseStatus, double[] CommandNames, ref TPointF[] ScopeVariables, BasicTagger TrueExpression, MainPage DaysFormat, bool LookAhead, bool Parameters, NLogApiMerger VerticalRuler, ref object[] IsFlaged)
        {
            // A series without data values draws nothing.
            if (Renderers is null || Renderers.DataValues is null) return;

            OuterDest VisualState = null;
            // With RpElement set on the category axis, X positions come from the category values
            // through an OuterDest mapper. IsFlaged falls back to the series' own category values
            // and is returned through the ref parameter.
            if (OpenCount.RpElement)
            {
                if (IsFlaged is null)
                {
                    IsFlaged = Renderers.CategoriesValues;
                }
                VisualState = new OuterDest(CharSetUnicode);
                // If there are no category values, or the mapper rejects them while InlineElement
                // is set, RpElement is cleared on the shared axis object itself, so this series
                // and later ones fall back to evenly spaced categories.
                if (IsFlaged is null || (!VisualState.ToUInt16(Renderers, OpenCount.ConferenceInfo, IsFlaged) && OpenCount.InlineElement))
                {
                    OpenCount.RpElement = false;
                    VisualState = null;
                }
            }

            //find max & min
            double RangeWidth = Caching.Width;
            double RangeHeight = Caching.Height;
            // 1 puts points in the middle of each category slot and 0 puts them on the slot edges;
            // see the stepX example below.
            int CateNo = VerifyISeqCons(OpenCount);

            // Filled series need two extra closing points. A stacked fill over an earlier series
            // needs ResponseStatus - 2 more, which gives 2 × ResponseStatus slots: room for the
            // earlier series copied in reverse.
            int Extra = FidOrder ? 1 : 0;
            int ExtraStacked = 0;
            if (FidOrder && FoldingManager.IsStacked() && ScopeVariables != null)
            {
                ExtraStacked = ResponseStatus - 2;
            }

            bool[] ValueTest = null;
            TPointF[] Points = new TPointF[ResponseStatus + Extra * 2 + ExtraStacked];
            int[] PointPositions = new int[Points.Length];
            // -1 marks a slot no category filled. TestFloat receives this map from slot to
            // category index.
            for (int i = 0; i < PointPositions.Length; i++)
            {
                PointPositions[i] = -1;
            }
            int npoints = 0;
            // max starts at the top edge and min at the bottom, so any Y inside the plot replaces
            // both. They end up bounding the gradient rectangle for fills.
            double max = Caching.Top;
            double min = Caching.Bottom;
            bool hidePoints = false;

            // With 4 categories in a plot 300 wide, CateNo 1 gives ncat 4 and stepX 75, placing
            // points at 37.5, 112.5, 187.5 and 262.5 from the left edge. CateNo 0 gives ncat 3 and
            // stepX 100, placing them at 0, 100, 200 and 300. A single category with CateNo 0 is
            // clamped to ncat 1, which keeps the division nonzero.
            int ncat = ResponseStatus - (1 - CateNo);
            if (ncat < 1) ncat = 1;
            double stepX = RangeWidth / ncat;

            // In stacked charts the empty-cell checks below are bypassed, so empty and #N/A cells
            // plot as zero and every layer keeps one point per category.
            bool ShowPoints = !FoldingManager.IsStacked();
            for (int i = 0; i < ResponseStatus; i++)
            {
                // With a category mapper, the slot comes from the mapper rather than from the
                // running count.
                int pIndex = VisualState is null ? npoints : VisualState.AddBeforeSelf(i);
                double Ycat = 0;
                double val = 0;

                if ((i < Renderers.DataValues.Length) && (!OpenCount.RpElement || Renderers.CategoriesValues is null || i < Renderers.CategoriesValues.Length))
                {
                    // On an unstacked line, #N/A is dropped without reserving a slot, so the line
                    // joins its neighbours. A null cell under NotPlotted instead reserves a
                    // flagged slot that breaks the line.
                    if (!FidOrder && ShowPoints && GetBaseImage(Renderers.DataValues[i]))
                    {
                        continue;
                    }

                    if (ShowPoints && (Renderers.DataValues[i] is null || GetBaseImage(Renderers.DataValues[i])))
                    {
                        // Interpolated skips the cell without a slot. NotPlotted reserves a slot
                        // and flags it as a gap. Any other mode falls through and plots the cell
                        // as zero.
                        switch (IsDirty.PlotEmptyCells)
                        {
                            case TPlotEmptyCells.Interpolated:
                                continue;

                            case TPlotEmptyCells.NotPlotted:
                                ValueTest ??= new bool[Points.Length];
                                ValueTest[pIndex] = true;
                                npoints++;
                                continue;
                        }
                    }

                    if (Renderers.DataValues[i] is double)
                    {
                        val = Convert.ToDouble(Renderers.DataValues[i], System.Globalization.CultureInfo.CurrentCulture);

                        // The value is transformed through the value axis first; a NaN or infinite
                        // result is flagged as a gap rather than plotted.
                        Ycat = IsGenericTask.OutlineMethod(val);
                        if (double.IsNaN(Ycat) || double.IsInfinity(Ycat))
                        {
                            ValueTest ??= new bool[Points.Length];
                            ValueTest[pIndex] = true;
                            npoints++;
                            continue;
                        }
                    }
                }
                else if (ShowPoints)
                {
                    // Categories past the end of the data, or past the category values when a
                    // mapper is used, follow the same empty-cell rules.
                    switch (IsDirty.PlotEmptyCells)
                    {
                        case TPlotEmptyCells.Interpolated:
                            continue;

                        case TPlotEmptyCells.NotPlotted:
                            ValueTest ??= new bool[Points.Length];
                            ValueTest[pIndex] = true;
                            npoints++;
                            continue;

                        default:
                            break;
                    }
                }

                double catStack = 0;
                // CommandNames is the stacking accumulator indexed by category and holds what
                // earlier series added at that category.
                if (CommandNames != null)
                {
                    catStack = CommandNames[i];
                }

                double Yval;
                // When CommandCaches is set, the accumulator holds raw values, so val + catStack
                // is transformed before mapping. Otherwise it holds pixel heights that are
                // subtracted from the mapped offset. The offset is (LogUserName - v) × RangeHeight
                // / (LogUserName - InitCount): with LogUserName 100, InitCount 0, a height of 200
                // and v 25, the point sits 150 below Top.
                if (catStack != 0 && IsGenericTask.CommandCaches)
                {
                    Yval = (IsGenericTask.LogUserName - IsGenericTask.OutlineMethod(val + catStack)) * RangeHeight / (IsGenericTask.LogUserName - IsGenericTask.InitCount);
                    if (double.IsNaN(Yval) || double.IsInfinity(Yval))
                    {
                        ValueTest ??= new bool[Points.Length];
                        ValueTest[pIndex] = true;
                        npoints++;
                        continue;
                    }
                }
                else
                {
                    Yval = (IsGenericTask.LogUserName - Ycat) * RangeHeight / (IsGenericTask.LogUserName - IsGenericTask.InitCount) - catStack;
                }

                if (OpenCount.RpElement)
                {
                    // With a category mapper, a slot whose category value is missing or not a
                    // number is left before npoints advances and before the slot receives a point.
                    if (IsFlaged is null || i >= IsFlaged.Length || !(IsFlaged[i] is double))
                        continue;

                    double VarPos = VisualState.BindThenBy((double)IsFlaged[i], OpenCount.ConferenceInfo);

                    // CreateHotel also rewrites stepX, so DaysFormat later receives the spacing
                    // the mapper produced. When the mapper has nothing to spread over, the point
                    // goes to the horizontal middle of the plot.
                    if (VisualState.FormValues > 0)
                    {
                        Points[pIndex].X = CreateHotel(Caching.Left, OpenCount, VisualState, RangeWidth, CateNo, ref stepX, VarPos);
                    }
                    else
                    {
                        Points[pIndex].X = (Caching.Left + Caching.Right) / 2;
                    }
                }
                else
                {
                    Points[pIndex].X = Caching.Left + (i + CateNo / 2.0) * stepX;
                }
                Points[pIndex].Y = Caching.Top + Yval;
                PointPositions[pIndex] = i;

                if (TrueExpression != null)
                {
                    // TrueExpression[i] is a label set for this point. Index -1 holds the
                    // series-wide default, which is used when the point has none.
                    AbsFixture E = TrueExpression[i];
                    bool ManualChart = E != null;
                    if (E is null)
                        E = TrueExpression[-1];

                    if ((!(E is null)) 
                        && (!E.Cached.LabelOptions.Deleted))
                    {
                        // CorEffect is the value's height in pixels on the axis scale.
                        // LogicalAndTest turns it into a rectangle whose Height becomes Indent's
                        // Center offset when FidOrder is set.
                        double CorEffect = Ycat * RangeHeight / (IsGenericTask.LogUserName - IsGenericTask.InitCount);
                        TUIRectangle RPos = LogicalAndTest(IsGenericTask.Deserialize, ref Caching, new TUIRectangle(0, Caching.Top + Yval, 0, CorEffect), (Ycat >= 0));
                        ReadSection(TrueExpression, E, out bool C2, out ChartLineOptions C3);

                        // A point's own label is positioned in place. For the default label, a new
                        // fixture is built from the default's cached settings and stored under
                        // this index, so the shared default itself is not moved.
                        if (ManualChart)
                        {
                            Indent(E, Points[pIndex], BigNumber.GitExeName, BigNumber.DefaultShown, Caching, FidOrder, RPos.Height, OpenCount.NestedTypes, IsGenericTask.NestedTypes);
                            E.Forced = OpenCount;
                            E.Stencil = IsGenericTask;
                            E.Alignment3 = C2;
                            E.PromptNow = C3;
                            E.PeekToken = Points[pIndex];
                        }
                        else
                        {
                            AbsFixture AF = new AbsFixture(TUIRectangle.Empty, E.Cached, 0, C2, C3);
                            Indent(AF, Points[pIndex], BigNumber.GitExeName, BigNumber.DefaultShown, Caching, FidOrder, RPos.Height, OpenCount.NestedTypes, IsGenericTask.NestedTypes);
                            TrueExpression.TakeShouldTake(i, AF);
                            AF.Forced = OpenCount;
                            AF.Stencil = IsGenericTask;
                            AF.PeekToken = Points[pIndex];
                        }
                    }
                }

                // Track the Y extent of the plotted points for the fill gradient.
                if (Points[pIndex].Y < min)
                    min = Points[pIndex].Y;
                if (Points[pIndex].Y > max)
                    max = Points[pIndex].Y;
                npoints++;

                // Add this series' share for the next stacked series, in the same unit the
                // accumulator uses: raw values with CommandCaches, pixel heights without it.
                if (CommandNames != null)
                {
                    if (IsGenericTask.CommandCaches)
                    {
                        CommandNames[i] += val;
                    }
                    else
                    {
                        CommandNames[i] += Ycat * RangeHeight / (IsGenericTask.LogUserName - IsGenericTask.InitCount);
                    }
                }

                // If any point's options satisfy GetWorkItem, hidePoints is set, and ToTypeSystem
                // later draws segment by segment with per-point pens.
                if (GetWorkItem(FoldingManager.ChangeColorsOnEachSeries, Renderers.Options[i]))
                    hidePoints = true;
            }

            // Fewer slots were filled than allocated. Lines drop the unused tail. Filled series
            // keep the array length so the closing slots from ResponseStatus on stay in place;
            // they copy the last plotted point (or slot 0 if none) into the unused data slots, so
            // 5 categories with 3 plotted copy slot 2 into slots 3 and 4.
            if (npoints < Points.Length)
            {
                if (!FidOrder)
                {
                    TPointF[] TmpPoints = new TPointF[npoints];
                    Array.Copy(Points, 0, TmpPoints, 0, TmpPoints.Length);
                    Points = TmpPoints;
                }
                else
                {
                    for (int i = npoints; i < ResponseStatus; i++)
                    {
                        int last = npoints > 0 ? npoints - 1 : 0;
                        Points[i] = Points[last];
                    }
                }
            }

            // Lines pass their error bars to TestFloat before drawing, and filled series pass them
            // after drawing. PointPositions maps each slot back to its category.
            if (!FidOrder) TestFloat(Caching, OpenCount, IsGenericTask, BigNumber, Points, ValueTest, Renderers.HorizontalErrorBars, Renderers.VerticalErrorBars, PointPositions);

            // -1 requests the series-level style, where ToTypeSystem passes a point index instead.
            EventBuffer Scope = SEALED.GetUsingScope(FoldingManager, -1, Renderers);
            using (TUIPen ChartLine = AddToArchive(FoldingManager, FoldingManager.SeriesOptions, Scope.ScrollOwner, Scope.ArrayTarget, Scope.SignedVersion, FidOrder, Scope.LogimelnoTrale))
            {
                if (FidOrder)
                {
                    // Stacked fill: close the polygon along the earlier series' points, walking
                    // them backwards so the outline returns right to left. With 3 categories,
                    // earlier points 2, 1 and 0 go to slots 3, 4 and 5.
                    if (FoldingManager.IsStacked() && ScopeVariables != null)
                    {
                        for (int i = ResponseStatus - 1; i >= 0; i--)
                        {
                            Points[ResponseStatus + ResponseStatus - 1 - i].X = ScopeVariables[i].X;
                            Points[ResponseStatus + ResponseStatus - 1 - i].Y = ScopeVariables[i].Y;
                            if (ScopeVariables[i].Y < min)
                                min = ScopeVariables[i].Y;
                            if (ScopeVariables[i].Y > max)
                                max = ScopeVariables[i].Y;
                        }
                    }
                    else
                    {
                        // Unstacked fill: close down to the Y of WriteCount3 on the value axis,
                        // first at the right end and then at the left end, inset by half a step
                        // when points are centred in their slots.
                        double val = IsGenericTask.WriteCount3;
                        Points[ResponseStatus].X = Caching.Right - CateNo * stepX / 2;
                        Points[ResponseStatus].Y = Caching.Top + (IsGenericTask.LogUserName - val) * RangeHeight / (IsGenericTask.LogUserName - IsGenericTask.InitCount);
                        Points[ResponseStatus + 1].X = Caching.Left + CateNo * stepX / 2;
                        Points[ResponseStatus + 1].Y = Points[ResponseStatus].Y;
                        if (Points[ResponseStatus].Y < min)
                            min = Points[ResponseStatus].Y;
                        if (Points[ResponseStatus].Y > max)
                            max = Points[ResponseStatus].Y;
                    }
                    // This array itself, not a copy, becomes the lower edge for the next stacked
                    // series.
                    ScopeVariables = Points;

                    TUIRectangle GradientRect = Caching;
                    // If no Y range was found, the gradient falls back to the whole plot
                    // rectangle.
                    if (min < max)
                        GradientRect = new TUIRectangle(Caching.Left, min, Caching.Width, max - min);

                    using TUIBrush FillBrush = GetParameters(BigNumber.AdditionRole, CharSetUnicode, GradientRect, FoldingManager, FoldingManager.SeriesOptions, Scope.ScrollOwner, Scope.ArrayTarget, Scope.SignedVersion, Attempt1, Scope.LogimelnoTrale);
                    ReplyTryAgain(BigNumber, OpenCount, IsGenericTask, ChartLine, FillBrush, Points, ValueTest);
                }
                else
                {
                    // FieldSelection false lets ToTypeSystem read the series' smoothing option.
                    ToTypeSystem(Renderers, BigNumber, FoldingManager, OpenCount, IsGenericTask, FidOrder, ChartLine, Points, ValueTest, hidePoints, VisualState, false);

                    // The points and their gap flags are also handed to VerticalRuler inside a
                    // LispReader.
                    VerticalRuler.OpenAssembly(new LispReader(Renderers, null, Points, ValueTest, FoldingManager, OpenCount, IsGenericTask));
                }
            }

            if (FidOrder) TestFloat(Caching, OpenCount, IsGenericTask, BigNumber, Points, ValueTest, Renderers.HorizontalErrorBars, Renderers.VerticalErrorBars, PointPositions);

            if (OverflowAction != null)
            {
                // Drop bars receive the Y of WriteCount3 on the value axis as their reference.
                SetUnchecked(BigNumber, Points, OverflowAction, OpenCount, IsGenericTask, Caching.Top + (IsGenericTask.LogUserName - IsGenericTask.WriteCount3) * RangeHeight / (IsGenericTask.LogUserName - IsGenericTask.InitCount));

                if (DaysFormat != null)
                    DeployElevated(Points, DaysFormat, ValueTest, OverflowAction);

                if (!(DaysFormat is null))
                {
                    // stepX, possibly rewritten by CreateHotel, is stored on DaysFormat.
                    DaysFormat.SpeedOrders = stepX;

                    // Clones, so later writes to Points do not reach what DaysFormat keeps.
                    if (LookAhead)
                        DaysFormat.TypeUsageCount = (TPointF[])Points.Clone();

                    if (Parameters)
                        DaysFormat.IsForced = (TPointF[])Points.Clone();

                    // Gap flags from several series are merged with OR over their common length,
                    // so a slot stays flagged if any series left a gap there.
                    if (ValueTest != null
                        && (LookAhead || Parameters))
                    {
                        if (DaysFormat.CurrentBlock is null)
                        {
                            DaysFormat.CurrentBlock = (bool[])ValueTest.Clone();
                        }
                        else
                        {
                            for (int i = 0; i < Math.Min(DaysFormat.CurrentBlock.Length, ValueTest.Length); i++)
                            {
                                if (ValueTest[i])
                                    DaysFormat.CurrentBlock[i] = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Leader line settings come only from the series-wide default label at index -1, and only
        /// for positions GetMethodGroup accepts; otherwise the outputs stay false and null.
        /// </summary>
        private static void ReadSection(BasicTagger LastKey, AbsFixture Nester, out bool RichStatus, out ChartLineOptions ArrayProperty)
        {
            RichStatus = false;
            ArrayProperty = null;
            if (!(GetMethodGroup(Nester.Cached.LabelOptions.Position))) return;

            AbsFixture SpecialLabel = LastKey[-1];
            if (!(SpecialLabel is null) &&
                !(SpecialLabel.Cached is null))
            {
                RichStatus = SpecialLabel.Cached.LeaderLines;
                ArrayProperty = SpecialLabel.Cached.LeaderLineStyle;
            }
        }

        /// <summary>
        /// Converts a mapper position to X. sc is extra room added to the mapper span when
        /// IsWriteable (CateNo) is 1, r is the width per mapper unit, and stepX is rewritten to r ×
        /// sc. With width 300, FormValues 10 and sc 2, r is 25 and stepX is 50; an IsPointer -
        /// Threads of 4 gives Left + 5 × 25 = Left + 125. With IsWriteable 0, sc and stepX are both
        /// 0.
        /// </summary>
        private static double CreateHotel(double Stacktrace, CompilerAssign BundleState, OuterDest TriggerFlags, double ConverterType, int IsWriteable, ref double Libexec, double IsPointer)
        {
            double sc = IsWriteable * OuterDest.FormatValue(BundleState.ConferenceInfo);
            double r = ConverterType / (TriggerFlags.FormValues + sc);
            Libexec = r * sc;

            return Stacktrace + (IsPointer - TriggerFlags.Threads + sc / 2) * r;
        }

        /// <summary>
        /// Returns 0, putting points on category edges, only when NameEscaped is present and
        /// OpenConnection reports false; a null NameEscaped always gives 1.
        /// </summary>
        private static int VerifyISeqCons(CompilerAssign RegisterUrl)
        {
            bool IsClustered = false;
            if (!(RegisterUrl.NameEscaped is null) && !OpenConnection(RegisterUrl))
                IsClustered = true;

            if (!IsClustered)
                return 1;

            return 0;
        }

        /// <summary>
        /// Returns true when GetUsername accepts the axis, and otherwise the
        /// ValueAxisBetweenCategories flag of NameEscaped. That flag is read without a null check,
        /// so callers must test NameEscaped first.
        /// </summary>
        private static bool OpenConnection(CompilerAssign UploadScript)
        {
            if (GetUsername(UploadScript))
                return true;
            return UploadScript.NameEscaped.ValueAxisBetweenCategories;
        }

        /// <summary>
        /// True only when PluginsPath is off, NameEscaped exists with MultiLevelLabels set, and
        /// ItemIdPrompt has more than one entry along its second dimension.
        /// </summary>
        private static bool GetUsername(CompilerAssign Frontbrakes)
        {
            if (Frontbrakes.PluginsPath)
                return false;
            if (Frontbrakes.NameEscaped is null)
                return false;
            if (!Frontbrakes.NameEscaped.MultiLevelLabels)
                return false;
            if (Frontbrakes.ItemIdPrompt is null ||
                Frontbrakes.ItemIdPrompt.GetLength(1) <= 1)
                return false;

            return true;
        }

        private static void ReplyTryAgain(TransformToSsa PreRequest, CompilerAssign GlobalLock, CompilerAssign NavPage2, TUIPen FieldsToSend, TUIBrush HasAwait, TPointF[] DummyDataTable, bool[] TokenValidator)
        {
            //In stacked lines we cannot plot line segments individually, as the segment has three points.
            //We will first create an array of all the line groups so they can be plotted one chunk at a time.
            //On each group, first and last points are connected with the rest.

            if (TokenValidator is null)
            {
                // Without gaps, the whole outline is drawn in one call.
                PreRequest.GetUsing(GlobalLock, NavPage2, FieldsToSend, HasAwait, DummyDataTable);
                return;
            }

            // With gaps, each maximal run of two or more unflagged slots is drawn on its own after
            // ParseFile closes it. For 6 slots with slot 2 flagged, runs 0–1 and 3–5 are drawn and
            // slot 2 is never included.
            int i = 0;
            while (i < DummyDataTable.Length - 1)
            {
                int j = i + 1;
                // A lone unflagged slot next to a gap cannot form a run and is passed over.
                if (TokenValidator[i] || TokenValidator[j])
                {
                    i++;
                    continue;
                }

                while (j < DummyDataTable.Length && !TokenValidator[j])
                    j++;

                if (j > i)
                {
                    // j - 1 is the last unflagged slot of the run.
                    TPointF[] Pts = ParseFile(DummyDataTable, i, j - 1);
                    PreRequest.GetUsing(GlobalLock, NavPage2, FieldsToSend, HasAwait, Pts);
                }

                i = j;
            }
        }

        /// <summary>
        /// Builds the outline for slots IsUnrealized..NodeView. An inner run is copied and closed
        /// with two points that take the Y of the array's last two entries, which are the baseline
        /// closing points for an unstacked fill, under the X of the run's last and first points. A
        /// run of slots 0–1 becomes 4 points, ending at (X1, Y of the second-to-last entry) and
        /// (X0, Y of the last entry).
        /// </summary>
        private static TPointF[] ParseFile(TPointF[] CreationTime, int IsUnrealized, int NodeView)
        {
            TPointF[] SignalEvent;

            if (NodeView == CreationTime.Length - 1)
            {
                // A run that reaches the array's end already holds the last two entries.
                // CreateHash's result only has the X of its last two entries overwritten, taking
                // the X of slot NodeView - 2 and of the run's first slot.
                SignalEvent = CreateHash(CreationTime, IsUnrealized, NodeView);
                if (NodeView - 2 >= 0)
                {
                    SignalEvent[SignalEvent.Length - 2].X = CreationTime[NodeView - 2].X;
                    SignalEvent[SignalEvent.Length - 1].X = CreationTime[IsUnrealized].X;
                }
                return SignalEvent;
            }


            SignalEvent = new TPointF[NodeView - IsUnrealized + 1 + 2];
            Array.Copy(CreationTime, IsUnrealized, SignalEvent, 0, NodeView - IsUnrealized + 1);
            if (SignalEvent.Length > 2)
            {
                SignalEvent[SignalEvent.Length - 2] = new TPointF(SignalEvent[SignalEvent.Length - 3].X, CreationTime[CreationTime.Length - 2].Y);
                SignalEvent[SignalEvent.Length - 1] = new TPointF(SignalEvent[0].X, CreationTime[CreationTime.Length - 1].Y);
            }

            return SignalEvent;
        }

        /// <summary>
        /// Draws a line through the points. One MoveSelection call over the whole array is used
        /// when there are no gaps and no point needs its own pen; otherwise each segment from slot
        /// i to i + 1 is drawn separately, skipping any segment that touches a flagged slot. A
        /// per-segment pen comes from the options of point i + 1 and is disposed after use unless
        /// it is SmartInterior, which stays owned by the caller.
        /// </summary>
        private void ToTypeSystem(ChartSeries Temperature, TransformToSsa ConnectionMode, TChartOptions Durable, CompilerAssign InMemorySize, CompilerAssign CurrentContent, bool EmitCount, TUIPen SmartInterior, TPointF[] IsWildcard, bool[] IsNoMangle, bool CacheEnabled, OuterDest TcpSecEndPoint, bool FieldSelection)
        {
            // Smoothed ends up false only when the series options request smoothed lines.
            // FieldSelection skips the lookup and keeps it true, and the flag goes to
            // MoveSelection as is.
            bool Smoothed = true;
            if (!FieldSelection)
            {
                ChartSeriesOptions SeriesOptions = SwitchOut(Durable.SeriesOptions, Temperature.Options, Temperature.SeriesNumber);
                Smoothed = SeriesOptions is null || SeriesOptions.MiscOptions is null || !SeriesOptions.MiscOptions.SmoothedLines;
            }
            if (!CacheEnabled && IsNoMangle is null)
            {
                MoveSelection(ConnectionMode, SmartInterior, IsWildcard, IsNoMangle, 0, IsWildcard.Length - 1, CurrentContent, InMemorySize, Smoothed);
                return;
            }

            int i = 0;
            while (i < IsWildcard.Length - 1)
            {
                int j = i + 1;

                if (!(IsNoMangle is null))
                {
                    if (IsNoMangle[i] || IsNoMangle[j])
                    {
                        i++;
                        continue;
                    }
                }

                EventBuffer Scope = SEALED.GetUsingScope(Durable, i + 1, Temperature);

                TUIPen Pen = SmartInterior;

                if (GetWorkItem(Durable.ChangeColorsOnEachSeries, Temperature.Options[i + 1]))
                    Pen = AddToArchive(Durable, Durable.SeriesOptions, Scope.ScrollOwner, Scope.ArrayTarget, Scope.SignedVersion, EmitCount, Scope.LogimelnoTrale);

                try
                {
                    MoveSelection(ConnectionMode, Pen, IsWildcard, IsNoMangle, i, j, CurrentContent, InMemorySize, Smoothed);
                }
                finally
                {
                    if (!(Pen is null) && !ReferenceEquals(Pen, SmartInterior))
                        Pen.Dispose();
                }

                i = j;
            }
        }

        
        /// <summary>
        /// Lays out a scatter or bubble series. Both coordinates go through their axes, gaps are
        /// flagged as in WhenStopped, and labels are positioned. Error bars are added, lines are
        /// drawn unless the chart is a bubble chart, and the points go to Component2 together with
        /// the bubble series.
        /// </summary>
        private void ConvertCast(ExcelChart Separator, ChartSeries ReplayFrom, ChartBubbleSeries Telescope, TransformToSsa DBPassword, TUIRectangle FormattingMode, TScatterChartOptions TotalBytes, CompilerAssign SpaRoom6, CompilerAssign StorageSize, BasicTagger MultiMedia, NLogApiMerger Component2)
        {
            if (ReplayFrom is null || ReplayFrom.DataValues is null || ReplayFrom.CategoriesValues is null)
                return;

            // The series is not laid out when either axis has an ExceptionRef that does not exceed
            // its OwnerTree.
            if (StorageSize.ExceptionRef <= (StorageSize.OwnerTree))
                return;

            if (SpaRoom6.ExceptionRef <= (SpaRoom6.OwnerTree))
                return;

            double RangeWidth = FormattingMode.Width;
            double RangeHeight = FormattingMode.Height;
            double Top = FormattingMode.Top;
            double Left = FormattingMode.Left;

            EventBuffer Scope = SEALED.GetUsingScope(TotalBytes, -1, ReplayFrom);
            using TUIPen PenSeries = AddToArchive(TotalBytes, TotalBytes.SeriesOptions, Scope.ScrollOwner, Scope.ArrayTarget, Scope.SignedVersion, false, Scope.LogimelnoTrale);
            // There is no category mapper here, so slots are always filled in order through
            // npoints.
            TPointF[] Points = new TPointF[ToLongString(ReplayFrom, true)];
            int[] PointPositions = new int[Points.Length];
            for (int i = 0; i < PointPositions.Length; i++)
            {
                PointPositions[i] = -1;
            }
            bool hidePoints = false;
            int npoints = 0;
            bool[] ValueTest = null;
            for (int i = 0; i < Points.Length; i++)
            {
                //check empty cells
                if (!GetBaseImage(ReplayFrom.DataValues[i]))
                {
                    if (ReplayFrom.DataValues[i] is null || ReplayFrom.CategoriesValues[i] is null)
                    {
                        switch (Separator.PlotEmptyCells)
                        {
                            case TPlotEmptyCells.Interpolated:
                                continue;

                            case TPlotEmptyCells.NotPlotted:
                                ValueTest ??= new bool[Points.Length];
                                ValueTest[npoints] = true;
                                npoints++;
                                continue;
                        }
                    }

                    double xVal = 0;
                    // X: numbers go through the X axis transform, booleans become 1 or 0, and any
                    // other type stays 0.
                    if (ReplayFrom.CategoriesValues[i] is double)
                    {
                        xVal = Convert.ToDouble(ReplayFrom.CategoriesValues[i], System.Globalization.CultureInfo.CurrentCulture);
                        xVal = SpaRoom6.OutlineMethod(xVal);
                        if (double.IsNaN(xVal) || double.IsInfinity(xVal))
                        {
                            ValueTest ??= new bool[Points.Length];
                            ValueTest[npoints] = true;
                            npoints++;
                            continue;
                        }
                    }
                    else if (ReplayFrom.CategoriesValues[i] is bool)
                    {
                        if ((bool)ReplayFrom.CategoriesValues[i])
                            xVal = 1;
                        else
                            xVal = 0;
                    }

                    double yVal = 0;
                    if (ReplayFrom.DataValues[i] is double)
                    {
                        yVal = Convert.ToDouble(ReplayFrom.DataValues[i], System.Globalization.CultureInfo.CurrentCulture);
                        yVal = StorageSize.OutlineMethod(yVal);
                        if (double.IsNaN(yVal) || double.IsInfinity(yVal))
                        {
                            ValueTest ??= new bool[Points.Length];
                            ValueTest[npoints] = true;
                            npoints++;
                            continue;
                        }
                    }

                    // X is measured from Left and Y downward from Top. With InitCount 0,
                    // LogUserName 10 and a width of 200 on the X axis, an xVal of 2.5 lands 50
                    // right of Left.
                    Points[npoints].X = Left + (xVal - SpaRoom6.InitCount) * RangeWidth / (SpaRoom6.LogUserName - SpaRoom6.InitCount);
                    Points[npoints].Y = Top + (StorageSize.LogUserName - yVal) * RangeHeight / (StorageSize.LogUserName - StorageSize.InitCount);
                    PointPositions[npoints] = i;

                    if (MultiMedia != null)
                    {
                        AbsFixture E = MultiMedia[i];
                        bool ManualChart = E != null;
                        if (E is null) E = MultiMedia[-1];


                        if ((E != null)
                            && (!E.Cached.LabelOptions.Deleted))
                        {
                            ReadSection(MultiMedia, E, out bool C2, out ChartLineOptions C3);

                            if (ManualChart)
                            {
                                // Scatter labels get no Center offset (TypeKeyword false, height
                                // 0), and unlike WhenStopped they are not given the axes through
                                // Forced and Stencil.
                                Indent(E, Points[npoints], DBPassword.GitExeName, DBPassword.DefaultShown, FormattingMode, false, 0, SpaRoom6.NestedTypes, StorageSize.NestedTypes);
                                E.Alignment3 = C2;
                                E.PromptNow = C3;
                                E.PeekToken = Points[npoints];
                            }
                            else
                            {
                                AbsFixture AF = new AbsFixture(TUIRectangle.Empty, E.Cached, 0, C2, C3);
                                Indent(AF, Points[npoints], DBPassword.GitExeName, DBPassword.DefaultShown, FormattingMode, false, 0, SpaRoom6.NestedTypes, StorageSize.NestedTypes);
                                MultiMedia.TakeShouldTake(i, AF);
                                AF.PeekToken = Points[npoints];
                            }
                        }
                    }
                    npoints++;

                    if (GetWorkItem(TotalBytes.ChangeColorsOnEachSeries, ReplayFrom.Options[i]))
                        hidePoints = true;
                }
            }

            // The unused tail is dropped; gap slots inside the array remain, marked in ValueTest.
            if (npoints < Points.Length)
            {
                TPointF[] TmpPoints = new TPointF[npoints];
                Array.Copy(Points, 0, TmpPoints, 0, TmpPoints.Length);
                Points = TmpPoints;
            }

            TestFloat(FormattingMode, SpaRoom6, StorageSize, DBPassword, Points, ValueTest, ReplayFrom.HorizontalErrorBars, ReplayFrom.VerticalErrorBars, PointPositions);

            // Bubble charts draw no connecting lines. hidePoints makes ToTypeSystem split the line
            // into per-point segments.
            if (TotalBytes.ChartType != TChartType.Bubble)
                ToTypeSystem(ReplayFrom, DBPassword, TotalBytes, SpaRoom6, StorageSize, false, PenSeries, Points, ValueTest, hidePoints, new OuterDest(null), false);

            Component2.OpenAssembly(new LispReader(ReplayFrom, Telescope, Points, ValueTest, TotalBytes, SpaRoom6, StorageSize));
        }

        /// <summary>
        /// True only for the #N/A error value; other errors and other types give false.
        /// </summary>
        private static bool GetBaseImage(object StreamsToSend)
        {
            return FlxUtils.IsValType<TFlxFormulaErrorValue>(StreamsToSend, out TFlxFormulaErrorValue ConfigNames) && ConfigNames == TFlxFormulaErrorValue.ErrNA;
        }
    }
}
