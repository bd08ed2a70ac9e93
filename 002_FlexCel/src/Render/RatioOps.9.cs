/*
 * Turns chart series values into plot-area coordinates, places each point's data label, and hands
 * the results to drawing helpers for line, area and scatter charts. OnEventAsync handles line and
 * area series and ShortenName handles scatter series. Each walks the values, maps them through the
 * axes into the plot rectangle, and marks empty or unusable cells as skipped or not plotted. It
 * then positions labels through SimpleEdit4 and AsClose, runs error bars, and draws through
 * TestIdentifier for filled areas or DemandAdmin for lines. Between calls on stacked series, state
 * is carried by the RatingsCount running offsets and by HasChanged, which holds the previous area
 * outline.
 */
using System;
using FlexCel.Core;
using System.Globalization;


namespace FlexCel.Render
{
    internal partial class RatioOps: ParentType
    {
        /// <summary>
        /// Sets a data label's anchor rectangle (TestMethod), AllKeys and Literal from the label's
        /// stored position. The position is first adjusted for area mode (OffLabel) and mirrored
        /// when CurrentEntries or Latitude is set. Fixed positions sit 5 units from the point.
        /// Center shifts down by half of IsInUpdate in area mode. Any and the remaining positions
        /// go through AsClose, and Any is then refined by GetCairoColor.
        /// </summary>
        private static void SimpleEdit4(TaggerUtil WeeklyToken, TPointF SmallInteger, TUIRectangle HandleColumn, TUIRectangle HttpConflict, TUIRectangle ActiveEvals, bool OffLabel, double IsInUpdate, bool CurrentEntries, bool Latitude)
        {
            TDataLabelPosition position = WeeklyToken.Upgrading.LabelOptions.Position;
            // In area mode a label with no explicit position is centred, and the centre case then
            // applies the IsInUpdate offset.
            if (OffLabel && position == TDataLabelPosition.Default) position = TDataLabelPosition.Center;

            // With CurrentEntries set, Left and Right swap, so a label stays on the same visual
            // side when the horizontal direction flips.
            if (CurrentEntries)
            {
                if (position == TDataLabelPosition.Right) position = TDataLabelPosition.Left;
                else if (position == TDataLabelPosition.Left) position = TDataLabelPosition.Right;
            }

            // With Latitude set, Above and Below swap in the same way for the vertical direction.
            if (Latitude)
            {
                if (position == TDataLabelPosition.Below) position = TDataLabelPosition.Above;
                else if (position == TDataLabelPosition.Above) position = TDataLabelPosition.Below;
            }

            // The ±1 factors give the sign of horizontal and vertical offsets in AsClose and
            // GetCairoColor.
            double directionPlotX = CurrentEntries ? -1 : 1;
            double directionPlotY = Latitude ? -1 : 1;

            switch (position)
            {
                case TDataLabelPosition.Below:
                    // Y grows downward in these coordinates (larger values get smaller Y in
                    // OnEventAsync), so +5 puts the anchor below the point.
                    WeeklyToken.TestMethod = new RedirectType(new TUIRectangle(SmallInteger.X, SmallInteger.Y + 5, 0, 0));
                    WeeklyToken.AllKeys = LeafOneMethod.Epochs;
                    WeeklyToken.Literal = MongoQueryable.BaseTypes;
                    break;

                case TDataLabelPosition.Above:
                    WeeklyToken.TestMethod = new RedirectType(new TUIRectangle(SmallInteger.X, SmallInteger.Y - 5, 0, 0));
                    WeeklyToken.AllKeys = LeafOneMethod.Epochs;
                    WeeklyToken.Literal = MongoQueryable.MonitoringBus;
                    break;

                case TDataLabelPosition.Right:
                    WeeklyToken.TestMethod = new RedirectType(new TUIRectangle(SmallInteger.X + 5, SmallInteger.Y, 0, 0));
                    WeeklyToken.AllKeys = LeafOneMethod.OriginalAsset;
                    WeeklyToken.Literal = MongoQueryable.ForwardTimeout;
                    break;

                case TDataLabelPosition.Left:
                    WeeklyToken.TestMethod = new RedirectType(new TUIRectangle(SmallInteger.X - 5, SmallInteger.Y, 0, 0));
                    WeeklyToken.AllKeys = LeafOneMethod.NegativeOne;
                    WeeklyToken.Literal = MongoQueryable.ForwardTimeout;
                    break;
                    
                case TDataLabelPosition.Center:
                    // For example, if IsInUpdate is 40 in area mode, the anchor lands 20 units
                    // below the point. On a line chart the offset is 0, so the anchor is the point
                    // itself.
                    double centerOffset = OffLabel? IsInUpdate : 0;
                    WeeklyToken.TestMethod = new RedirectType(new TUIRectangle(SmallInteger.X, SmallInteger.Y + centerOffset / 2, 0, 0));
                    WeeklyToken.AllKeys = LeafOneMethod.Epochs;
                    WeeklyToken.Literal = MongoQueryable.ForwardTimeout;                    
                    break;

                case TDataLabelPosition.Any:
                    AsClose(OffLabel, IsInUpdate, WeeklyToken, SmallInteger, CurrentEntries, directionPlotX);
                    // GetCairoColor recomputes the anchor from the three rectangles, starting from
                    // the provisional anchor AsClose just set.
                    WeeklyToken.TestMethod = NoopConsumer.GetCairoColor(HandleColumn, HttpConflict, ActiveEvals, CreateSeats(WeeklyToken.TestMethod.Deserializer), WeeklyToken.Upgrading, directionPlotX, directionPlotY, false);
                    break;

                default:
                    // Every position not listed above uses the AsClose placement beside or centred
                    // on the point.
                    AsClose(OffLabel, IsInUpdate, WeeklyToken, SmallInteger, CurrentEntries, directionPlotX);
                    break;
            }
        }

        
        /// <summary>
        /// Places a label at a distance of 15 × SelectedText from the point, opposite the direction
        /// (Dialogs, SourceContext). For example, SelectedText 1, Dialogs 0.6 and SourceContext 0.8
        /// give x = X − 9 and y = Y − 12. For the Any position it then refines the anchor through
        /// GetCairoColor with fixed direction factors of 1.
        /// </summary>
        private static void UnwrapPing(TaggerUtil NewLineType, TPointF LoginValidator, TUIRectangle DateRangeType, TUIRectangle Value2fff, TUIRectangle DefaultObject, double SourceContext, double Dialogs, double SelectedText)
		{
			TDataLabelPosition labelPosition = NewLineType.Upgrading.LabelOptions.Position;
			double distance = 15 * SelectedText;
			double x = LoginValidator.X - distance * Dialogs;
			double y = LoginValidator.Y - distance * SourceContext;

            NewLineType.TestMethod = new RedirectType(new TUIRectangle(x, y, 0, 0));
            NewLineType.AllKeys = LeafOneMethod.Epochs;
            NewLineType.Literal = MongoQueryable.ForwardTimeout;

            
            if (labelPosition == TDataLabelPosition.Any)
			{				
				NewLineType.TestMethod = NoopConsumer.GetCairoColor(DateRangeType, Value2fff, DefaultObject, CreateSeats(NewLineType.TestMethod.Deserializer), NewLineType.Upgrading, 1, 1, false);
			}			
        }

        /// <summary>
        /// Fallback label placement. In area mode (RawValue) the anchor keeps X and drops by
        /// Schema/2. Otherwise it moves 5 × MonthlyToken horizontally, so a MonthlyToken of −1 puts
        /// it 5 units to the left.
        /// </summary>
        private static void AsClose(bool RawValue, double Schema, TaggerUtil DefaultTag, TPointF SaveAs, bool OnFirstWrite, double MonthlyToken)
		{
            double centerOffset = RawValue ? Schema : 0;
            double directionOffsetX = RawValue ? 0 : 5 * MonthlyToken;
            DefaultTag.TestMethod = new RedirectType(new TUIRectangle(SaveAs.X + directionOffsetX, SaveAs.Y + centerOffset / 2, 0, 0));

			
            // AllKeys follows the side chosen. Area mode takes Epochs, a left shift (OnFirstWrite,
            // which SimpleEdit4 passes together with a −1 direction) takes NegativeOne, and a
            // right shift takes OriginalAsset.
            if (RawValue) DefaultTag.AllKeys = LeafOneMethod.Epochs;
			else if (OnFirstWrite) DefaultTag.AllKeys = LeafOneMethod.NegativeOne;
			else DefaultTag.AllKeys = LeafOneMethod.OriginalAsset;

            DefaultTag.Literal = MongoQueryable.ForwardTimeout;
        }

 
        /// <summary>
        /// Computes and draws one line or area series. FieldHandle selects area mode.
        /// YesterdayLower is the category axis and Foreground the value axis. RatingsCount
        /// accumulates stacking offsets across series, and HasChanged passes the previous area
        /// outline in and this one out. Points go to a fixed-size array, are then trimmed or
        /// padded, drawn, and finally recorded into WarningAssert when it is given.
        /// </summary>
        private void OnEventAsync(ExcelChart ViewportWidth, ChartSeries Variables, ListItem IsSynthetic, TUIRectangle IsReadonly, TChartOptions TabSize, TChartDropBars SpaRoom1, RpcTypes YesterdayLower, RpcTypes Foreground, bool FieldHandle, int YadisLocation, double[] RatingsCount, ref TPointF[] HasChanged, EndArgSym ByteProperty, CtorReader WarningAssert, bool ProfileName, bool ReferenceCount, WeirdType Telescope, ref object[] Mechanism)
        {
            if (Variables == null || Variables.DataValues == null) return;

            XmlModeInfo labelManager = null;

            // With NoSpec set, X positions come from numeric category values rather than point
            // indexes. If there are no category values, or ShowUsing fails while Unloaded is set,
            // NoSpec is cleared on the axis object itself, so later users of that axis see index
            // layout too.
            if (YesterdayLower.NoSpec)
            {
                if (Mechanism == null) Mechanism = Variables.CategoriesValues;
                labelManager = new XmlModeInfo(SeqNoComparer);
                if (Mechanism == null || !labelManager.ShowUsing(Variables, YesterdayLower.WindowsDash, Mechanism) && YesterdayLower.Unloaded)
                {
                    YesterdayLower.NoSpec = false;
                    labelManager = null;
                }
            }

            double width = IsReadonly.Width;
            double height = IsReadonly.Height;
            // columnSize is 1 when points sit in the middle of category slots and 0 when they sit
            // on slot edges.
            int columnSize = TestUnmap(YesterdayLower);
            int duplicateFirst = FieldHandle ? 1 : 0;

            //When truncating we need 2 more points for the curve.
            int plusTrunc = 0;
            // A stacked area with a previous outline needs room for that outline reversed. 2 +
            // (YadisLocation − 2) extra slots make the array 2 × YadisLocation long.
            if (FieldHandle && TabSize.IsStacked() && HasChanged != null)
                plusTrunc = YadisLocation - 2;

            bool[] pointsNotPlotted = null;
            // Length is YadisLocation for lines. For an unstacked area it is YadisLocation + 2,
            // which leaves room for the two baseline points that close the polygon.
            TPointF[] points = new TPointF[YadisLocation + duplicateFirst * 2 + plusTrunc];
            int[] mapPoints = new int[points.Length];//Tells which chart point corresponds to which cell in the series.
            // A value of −1 marks a slot that no series cell produced. GetStackRange uses the
            // mapping to match points back to error-bar cells.
            for (int i = 0; i < mapPoints.Length; i++) mapPoints[i] = -1;

            int n = 0;
            double top = IsReadonly.Top;
            double bottom = IsReadonly.Bottom;
            bool doSmooth = false;



            // There is one slot per point when centred and one fewer when on edges. For example, 5
            // points across a width of 500 give slots of 100 (x = 50, 150, …) when columnSize is
            // 1, and slots of 125 (x = 0 … 500) when it is 0.
            int nPoints = YadisLocation - (1 - columnSize);
            if (nPoints < 1) nPoints = 1; //Negative or 0
            double segmentUnit = width / nPoints;
            bool dataFromMiddle = !TabSize.IsStacked();

            for (int i = 0; i < YadisLocation; i++)
            {
                // In index layout the point goes to the next free slot n. In category-value layout
                // the slot comes from the label manager.
                int pos = labelManager == null ? n : labelManager.PreProcess(i);
                double dataValue = 0;
                double dataValueY = 0;
                if (true)
                {
                    // An index past the data values, or past the category values in NoSpec mode,
                    // is an empty cell. On stacked charts it falls through and plots as 0.
                    if (i >= Variables.DataValues.Length || YesterdayLower.NoSpec && Variables.CategoriesValues != null && i >= Variables.CategoriesValues.Length)
                    {
                        if (dataFromMiddle)
                        {
                            switch (ViewportWidth.PlotEmptyCells)
                            {
                                // Interpolated drops the point so the line joins its neighbours.
                                // NotPlotted keeps the slot but flags it. Any other mode falls
                                // through with a value of 0.
                                case TPlotEmptyCells.Interpolated: continue;
                                case TPlotEmptyCells.NotPlotted: if (pointsNotPlotted == null) pointsNotPlotted = new bool[points.Length]; pointsNotPlotted[pos] = true; n++; continue;
                            }
                        }
                    }
                    else
                    {
                        // On unstacked line charts #N/A is always dropped, whatever PlotEmptyCells
                        // says. Areas send it to the empty-cell handling below.
                        if (!FieldHandle && dataFromMiddle && StepIn(Variables.DataValues[i]))
                            continue;

                        if (dataFromMiddle && (Variables.DataValues[i] == null || StepIn(Variables.DataValues[i])))
                        {
                            switch (ViewportWidth.PlotEmptyCells)
                            {
                                case TPlotEmptyCells.Interpolated: continue;
                                case TPlotEmptyCells.NotPlotted: if (pointsNotPlotted == null) pointsNotPlotted = new bool[points.Length]; pointsNotPlotted[pos] = true; n++; continue;
                            }
                        }
                        else if (Variables.DataValues[i] is double)
                        {
                            dataValueY = Convert.ToDouble(Variables.DataValues[i], CultureInfo.CurrentCulture);
                            dataValue = Foreground.GetViewFolder(dataValueY);
                            if (double.IsNaN(dataValue) || double.IsInfinity(dataValue))
                            {
                                if (pointsNotPlotted == null) pointsNotPlotted = new bool[points.Length];
                                pointsNotPlotted[pos] = true;
                                n++;
                                continue;
                            }
                        }
                    }
                }

                double deltaVal;
                // RatingsCount[i] holds what earlier stacked series added at this index. It is 0
                // when nothing is stacked.
                if (RatingsCount != null)
                {
                    deltaVal = RatingsCount[i];
                }
                else deltaVal = 0;

                double digitY;
                // The value axis maps AllRules to the top edge and ConditionType to the bottom
                // edge. When FManaged is set, stacking adds in value space before the axis
                // transform. Otherwise it subtracts a pixel height. For example, with an axis of 0
                // to 100, a height of 200, a value of 30 and a pixel delta of 40: 70 × 200 / 100 −
                // 40 = 100.
                if (deltaVal != 0 && Foreground.FManaged)
                {
                    digitY = (Foreground.AllRules - Foreground.GetViewFolder(dataValueY + deltaVal)) * height / (Foreground.AllRules - Foreground.ConditionType);
                    if (double.IsNaN(digitY) || double.IsInfinity(digitY))
                    {
                        if (pointsNotPlotted == null) pointsNotPlotted = new bool[points.Length];
                        pointsNotPlotted[pos] = true;
                        n++;
                        continue;
                    }

                }
                else digitY = (Foreground.AllRules - dataValue) * height / (Foreground.AllRules - Foreground.ConditionType) - deltaVal;

                if (YesterdayLower.NoSpec)
                {
                    // In category-value layout, a point whose category is not a double is dropped
                    // without taking a slot or advancing n.
                    if (Mechanism == null || i >= Mechanism.Length || !(Mechanism[i] is double)) continue;
                    double categoryPos = labelManager.AddLabel((double)Mechanism[i], YesterdayLower.WindowsDash);
                    // With no category span (KeyContainer ≤ 0) the point is centred horizontally.
                    // Otherwise SetMax positions it and also rewrites segmentUnit.
                    if (labelManager.KeyContainer <= 0) points[pos].X = (IsReadonly.Left + IsReadonly.Right) / 2;
                    else points[pos].X = SetMax(IsReadonly.Left, YesterdayLower, labelManager, width, columnSize, ref segmentUnit, categoryPos);
                }
                else points[pos].X = IsReadonly.Left + (i + columnSize / 2.0) * segmentUnit;

                points[pos].Y = IsReadonly.Top + digitY;
                mapPoints[pos] = i;

                if (ByteProperty != null)
                {
                    // Index i holds a per-point label, if any, and index −1 holds the series-wide
                    // label used as a template.
                    TaggerUtil thisDl = ByteProperty[i];
                    bool realDl = thisDl != null;
                    if (!realDl) thisDl = ByteProperty[-1];

                    if (thisDl != null && !thisDl.Upgrading.LabelOptions.Deleted)
                    {
                        // labelHeight uses only this series' value, not the stacked offset. The
                        // rectangle built from it supplies the area-mode centre offset passed to
                        // SimpleEdit4.
                        double labelHeight = dataValue * height / (Foreground.AllRules - Foreground.ConditionType);
                        TUIRectangle errorRect = RenameTeam(Foreground.NonExactMatch, ref IsReadonly, new TUIRectangle(0, IsReadonly.Top + digitY, 0, labelHeight), dataValue >= 0);
                        bool leaderLines;
                        ChartLineOptions leaderStyle;
                        CreateVim(ByteProperty, thisDl, out leaderLines, out leaderStyle);

                        // An existing per-point label is updated in place. Otherwise a new label
                        // is built from the template's settings and stored at index i with
                        // ImportField.
                        if (realDl)
                        {
                            SimpleEdit4(thisDl, points[pos], IsSynthetic.ContextMock2, IsSynthetic.RetryPolicies, IsReadonly, FieldHandle, errorRect.Height, YesterdayLower.Occupancy, Foreground.Occupancy);
                            thisDl.FakeDnsJson = YesterdayLower;
                            thisDl.Executing = Foreground;
                            thisDl.EnclosingClass = leaderLines;
                            thisDl.GenderLabel = leaderStyle;
                            thisDl.StreamId = points[pos];
                        }
                        else
                        {
                            TaggerUtil dl = new TaggerUtil(TUIRectangle.Empty, thisDl.Upgrading, 0, leaderLines, leaderStyle);
                            SimpleEdit4(dl, points[pos], IsSynthetic.ContextMock2, IsSynthetic.RetryPolicies, IsReadonly, FieldHandle, errorRect.Height, YesterdayLower.Occupancy, Foreground.Occupancy);
                            ByteProperty.ImportField(i, dl);
                            dl.FakeDnsJson = YesterdayLower;
                            dl.Executing = Foreground;
                            dl.StreamId = points[pos];
                        }
                    }
                }

                // bottom falls to the smallest Y and top rises to the largest, starting from the
                // rectangle's Bottom and Top. They bound the gradient area used for area fills.
                if (points[pos].Y < bottom) bottom = points[pos].Y;
                if (points[pos].Y > top) top = points[pos].Y;
                n++;
                if (RatingsCount != null)
                {
                    // The accumulated offset must use the same units that the digitY branch above
                    // reads back: raw values when FManaged is set, pixel heights otherwise.
                    if (Foreground.FManaged) RatingsCount[i] += dataValueY;
                    else RatingsCount[i] += dataValue * height / (Foreground.AllRules - Foreground.ConditionType);
                }

                // One point with varied colours is enough to make DemandAdmin draw segment by
                // segment with per-point pens.
                if (IsSaneTest(TabSize.ChangeColorsOnEachSeries, Variables.Options[i])) doSmooth = true;
            }
            
            if (n < points.Length)
            {
                // Lines drop the unused tail slots. pointsNotPlotted keeps its original length.
                if (!FieldHandle)
                {
                    TPointF[] ptsNoEmpty = new TPointF[n];
                    Array.Copy(points, 0, ptsNoEmpty, 0, ptsNoEmpty.Length);
                    points = ptsNoEmpty;
                    //could leave it, but tooltips would break
                }
                else
                {
                    for (int i = n; i < YadisLocation; i++)
                    {
                        // Areas must keep the array size so the closing slots at YadisLocation and
                        // beyond stay valid. Unfilled data slots repeat the last filled point, or
                        // slot 0 when none was filled.
                        int copyPos = n > 0 ? n - 1 : 0;
                        points[i] = points[copyPos];
                        //Not so elegant, but simpler.
                    }
                }
            }

            //ErrorBars
            if (!FieldHandle)
            {
                // Lines run error bars before the line is drawn. Areas run them after the fill
                // (below).
                GetStackRange(IsReadonly, YesterdayLower, Foreground, IsSynthetic, points, pointsNotPlotted, Variables.HorizontalErrorBars, Variables.VerticalErrorBars, mapPoints);
            }

            //Line and area must paint without smoothing
            //all series first and then paint curves, to get the exact chart look
            TypeCast eDataPoint = DbPathDescr.FindBy(TabSize, -1, Variables);
            // The series pen is disposed when the block ends. DemandAdmin disposes only the
            // per-point pens it creates itself.
            using (TUIPen pen = ClusterRecover(TabSize, TabSize.SeriesOptions, eDataPoint.GitCommitHash, eDataPoint.SEALED, eDataPoint.RequestCodec, FieldHandle, eDataPoint.ForKeywordRole))
            {
                if (FieldHandle)
                {
                    if (TabSize.IsStacked() && HasChanged != null)
                    {
                        // The previous series' points are written in reverse after this series'
                        // points, so the polygon runs along this outline and back along the one
                        // below. For example, with YadisLocation 3, HasChanged[2], [1] and [0] go
                        // to slots 3, 4 and 5.
                        for (int i = YadisLocation - 1; i >= 0; i--)
                        {
                            points[YadisLocation + YadisLocation - 1 - i].X = HasChanged[i].X;
                            points[YadisLocation + YadisLocation - 1 - i].Y = HasChanged[i].Y;
                            if (HasChanged[i].Y < bottom) bottom = HasChanged[i].Y;
                            if (HasChanged[i].Y > top) top = HasChanged[i].Y;
                        }
                    }
                    else
                    {
                        // An unstacked area closes on the HandlerStart value line, right end first
                        // and then left end. Both ends are inset by half a slot when points are
                        // centred.
                        double startValue = Foreground.HandlerStart;
                        points[YadisLocation].X = IsReadonly.Right - columnSize * segmentUnit / 2;
                        points[YadisLocation].Y = IsReadonly.Top + (Foreground.AllRules - startValue) * height / (Foreground.AllRules - Foreground.ConditionType);
                        points[YadisLocation + 1].X = IsReadonly.Left + columnSize * segmentUnit / 2;
                        points[YadisLocation + 1].Y = points[YadisLocation].Y;
                        if (points[YadisLocation].Y < bottom) bottom = points[YadisLocation].Y;
                        if (points[YadisLocation].Y > top) top = points[YadisLocation].Y;
                    }

                    // The next stacked area series reads slots 0 to YadisLocation − 1 of this
                    // array as its lower outline.
                    HasChanged = points;
                    TUIRectangle gradientArea = IsReadonly;
                    // The gradient spans only the vertical range actually used. For example, with
                    // Top 0, Bottom 200 and points between Y 50 and 150, it covers 50 to 150. If
                    // bottom is not below top, the whole plot rectangle is used instead.
                    if (bottom < top) gradientArea = new TUIRectangle(IsReadonly.Left, bottom, IsReadonly.Width, top - bottom);
                    using (TUIBrush brush = IsReferencedBy(IsSynthetic.AfterTaskAdded, SeqNoComparer, gradientArea, TabSize, TabSize.SeriesOptions, eDataPoint.GitCommitHash, eDataPoint.SEALED, eDataPoint.RequestCodec, ModulusRole, eDataPoint.ForKeywordRole))
                    {
                        TestIdentifier(IsSynthetic, YesterdayLower, Foreground, pen, brush, points, pointsNotPlotted);
                    }
                }
                else
                {
                    // The series is also recorded through Telescope together with its points and
                    // not-plotted flags.
                    DemandAdmin(Variables, IsSynthetic, TabSize, YesterdayLower, Foreground, FieldHandle, pen, points, pointsNotPlotted, doSmooth, labelManager, false);
                    Telescope.GetContent(new LinqToMongo(Variables, null, points, pointsNotPlotted, TabSize, YesterdayLower, Foreground));
                }
            }

            //ErrorBars
            if (FieldHandle)
            {
                GetStackRange(IsReadonly, YesterdayLower, Foreground, IsSynthetic, points, pointsNotPlotted, Variables.HorizontalErrorBars, Variables.VerticalErrorBars, mapPoints);
            }

            if (SpaRoom1 != null)
            {
                // Drop bars are measured against the Y of the HandlerStart value, the same
                // baseline used to close unstacked areas.
                GetSafeModel(IsSynthetic, points, SpaRoom1, YesterdayLower, Foreground, IsReadonly.Top + (Foreground.AllRules - Foreground.HandlerStart) * height / (Foreground.AllRules - Foreground.ConditionType));

                //For chart tests.
                if (WarningAssert != null) AsImage(points, WarningAssert, pointsNotPlotted, SpaRoom1);
                if (WarningAssert != null)
                {
                    // When several series record into the same WarningAssert, not-plotted flags
                    // are OR-ed over the shared length rather than replaced.
                    WarningAssert.NewType = segmentUnit;
                    if (ProfileName) WarningAssert.NewBsonString = (TPointF[])points.Clone();
                    if (ReferenceCount) WarningAssert.LineString = (TPointF[])points.Clone();
                    if (pointsNotPlotted != null && (ProfileName || ReferenceCount))
                    {
                        if (WarningAssert.TimerMessages == null)

                            WarningAssert.TimerMessages = (bool[])pointsNotPlotted.Clone();
                        else
                        {
                            for (int i = 0; i < Math.Min(WarningAssert.TimerMessages.Length, pointsNotPlotted.Length); i++)
                                if (pointsNotPlotted[i]) WarningAssert.TimerMessages[i] = true;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Leader-line settings are read only from the series-wide label at index −1, and only when
        /// Compare accepts this label's position. In every other case the outputs are false and
        /// null.
        /// </summary>
        private static void CreateVim(EndArgSym GroupType, TaggerUtil MyChild, out bool AggregateId, out ChartLineOptions TimeFormatDays)
		{
            AggregateId = false; TimeFormatDays = null;
            if (!Compare(MyChild.Upgrading.LabelOptions.Position)) return;

			TaggerUtil forAll = GroupType[-1];
			if (forAll != null && forAll.Upgrading != null)
			{
                AggregateId = forAll.Upgrading.LeaderLines;
                TimeFormatDays = forAll.Upgrading.LeaderLineStyle;
            }
		}

        /// <summary>
        /// Converts a numeric category into an X position. labelWidth is DivisibleBy ×
        /// ReadFromQueue(WindowsDash). The unit bg spreads the width over KeyContainer +
        /// labelWidth, and segmentUnit becomes one label width in units. For example, a width of
        /// 600, KeyContainer 10 and labelWidth 2 give bg = 50 and segmentUnit = 100. A category 3
        /// above SassCompiler then lands at left + (3 + 1) × 50 = left + 200.
        /// </summary>
        private static double SetMax(double InferenceScore, RpcTypes RightMost, XmlModeInfo AllValues, double ToplevelTypes, int DivisibleBy, ref double InstructFile, double CountChanged)
		{
            double labelWidth = DivisibleBy * XmlModeInfo.ReadFromQueue(RightMost.WindowsDash);
            double bg = ToplevelTypes / (AllValues.KeyContainer + labelWidth);
            InstructFile = bg * labelWidth;
            return InferenceScore + (CountChanged - AllValues.SassCompiler + labelWidth / 2) * bg;
		}

		/// <summary>
		/// Returns 0 (points on slot edges) only when PropertyTest exists and TestDayOfMonth is
		/// false. In every other case it returns 1 (points centred in slots).
		/// </summary>
		private static int TestUnmap(RpcTypes PropInt)
		{
			bool errorBars = false;
			if (PropInt.PropertyTest != null && !TestDayOfMonth(PropInt)) errorBars = true;
            if (!errorBars) return 1;
            return 0;
		}

		/// <summary>
		/// TestOut being true wins. Otherwise the axis option ValueAxisBetweenCategories decides.
		/// The caller has already checked that PropertyTest is not null.
		/// </summary>
		private static bool TestDayOfMonth(RpcTypes UserId)
		{
            if (TestOut(UserId)) return true;
			return UserId.PropertyTest.ValueAxisBetweenCategories;
		}

		/// <summary>
		/// True only when Padlock is off, MultiLevelLabels is on, and MaxFileAge has more than one
		/// entry in its second dimension.
		/// </summary>
		private static bool TestOut(RpcTypes IsStaticCache)
		{
            if (IsStaticCache.Padlock) return false;
            if (IsStaticCache.PropertyTest == null) return false;
            if (!IsStaticCache.PropertyTest.MultiLevelLabels) return false;

			//Data is not surrounded by empty categories.
            if (IsStaticCache.MaxFileAge == null || IsStaticCache.MaxFileAge.GetLength(1) <= 1) return false;
			
			//There is an empty value between 2 not-empty values (no total range)
			return true;
		}
        /// <summary>
        /// Draws an area polygon. Without not-plotted flags the whole array is drawn at once.
        /// Otherwise each run of consecutive plotted points is closed by UpdateRegistry and drawn
        /// on its own. For example, flags [F, F, T, F, F, F] draw slots 0–1 and then 3–5.
        /// </summary>
        private static void TestIdentifier(ListItem ColorOutLow, RpcTypes CacheDecorator, RpcTypes NoCallback, TUIPen SegmentsCount, TUIBrush ConsumerId, TPointF[] TokenPosition, bool[] Component1)
        {
            if (Component1 == null)
            {
                ColorOutLow.DoDecode(CacheDecorator, NoCallback, SegmentsCount, ConsumerId, TokenPosition);
                return;
            }

            int i = 0;
            while (i < TokenPosition.Length - 1)
            {
                int j = i + 1;
                // A flagged slot at i or i + 1 cannot start a run, so the scan moves on by one.
                if (Component1[i] || Component1[j])
                {
                    i++;
                    continue;
                }
                while (j < TokenPosition.Length && !Component1[j]) j++;

                if (j > i)
                {
                    TPointF[] tempPoints = UpdateRegistry(TokenPosition, i, j - 1);
                    ColorOutLow.DoDecode(CacheDecorator, NoCallback, SegmentsCount, ConsumerId, tempPoints);
                }

                i = j;
            }
        }

        /// <summary>
        /// Builds a closed polygon for points Passives to SourceCount. When the run reaches the
        /// array end it takes HoldItem's result and aligns the last two X values to the last data
        /// point and the run's first point. Otherwise it appends two points that drop to the Y
        /// values of the array's final two closing points. For example, run 0–1 in a 6-slot array
        /// gives p0, p1, (p1.X, p[4].Y) and (p0.X, p[5].Y).
        /// </summary>
        private static TPointF[] UpdateRegistry(TPointF[] PolicyUrl, int Passives, int SourceCount)
        {
            TPointF[] result;
            if (SourceCount == PolicyUrl.Length - 1)
            {
                result = HoldItem(PolicyUrl, Passives, SourceCount);
                if (SourceCount - 2 >= 0)
                {
                    result[result.Length - 2].X = PolicyUrl[SourceCount - 2].X;
                    result[result.Length - 1].X = PolicyUrl[Passives].X;
                }
                return result;
            }

            result = new TPointF[SourceCount - Passives + 1 + 2];

            Array.Copy(PolicyUrl, Passives, result, 0, SourceCount - Passives + 1);
            if (result.Length > 2)
            {
                result[result.Length - 2] = new TPointF(result[result.Length - 3].X, PolicyUrl[PolicyUrl.Length - 2].Y);
                result[result.Length - 1] = new TPointF(result[0].X, PolicyUrl[PolicyUrl.Length - 1].Y);
            }
            return result;
        }

        //Iterate points, with correct color for markers.
        private void DemandAdmin(ChartSeries IsRetargetable, ListItem GuidProperty, TChartOptions IsGuid, RpcTypes Pooled, RpcTypes ThrowError, bool VimBuffer, TUIPen OriginalEvent, TPointF[] Neighborhood, bool[] ClientType, bool HasIntent, XmlModeInfo SyncingFolder, bool OperationState)
        {
            // smooth stays true when OperationState is set or no options are found. Otherwise it
            // is the negation of SmoothedLines, and CheckContext receives it as is.
            bool smooth = true;
            ChartSeriesOptions sop;
            if (!OperationState)
            {
                sop = AsQueryable(IsGuid.SeriesOptions, IsRetargetable.Options, IsRetargetable.SeriesNumber);
                smooth = sop == null || sop.MiscOptions == null || !sop.MiscOptions.SmoothedLines;
            }

            // With neither per-point colours nor flags, the series is drawn in a single
            // CheckContext call over all points.
            if (!HasIntent && ClientType == null)
            {
                CheckContext(GuidProperty, OriginalEvent, Neighborhood, ClientType, 0, Neighborhood.Length - 1, ThrowError, Pooled, smooth);
                return;
            }
            
            int i = 0;
            while (i < Neighborhood.Length - 1)
            {
                int j = i + 1;
                // Segments touching a flagged point are skipped, which leaves gaps in the line.
                if (ClientType != null && (ClientType[i] || ClientType[j]))
                {
                    i++;
                    continue;
                }

                TypeCast es = DbPathDescr.FindBy(IsGuid, i + 1, IsRetargetable);
                TUIPen pen = OriginalEvent;
                // A segment uses the colours of its end point (i + 1) when varied colours apply to
                // that point.
                if (IsSaneTest(IsGuid.ChangeColorsOnEachSeries, IsRetargetable.Options[i + 1]))
                {
                    pen = ClusterRecover(IsGuid, IsGuid.SeriesOptions, es.GitCommitHash, es.SEALED, es.RequestCodec, VimBuffer, es.ForKeywordRole);
                }

                try
                {
                    CheckContext(GuidProperty, pen, Neighborhood, ClientType, i, j, ThrowError, Pooled, smooth);
                }
                finally
                {
                    // Only a pen created for this segment is disposed. The shared series pen
                    // belongs to the caller.
                    if (pen != null && pen != OriginalEvent) pen.Dispose();
                }
                i = j;
            }

        }


        /// <summary>
        /// Plots a Scatter Series.
        /// This method is really similar to OnEventAsync, but we can't mix code,
        /// as there are some subtle differences in the calculations and tiny changes in the
        /// algorithms to make the differences in the input type ignorable.
        /// </summary>
        private void ShortenName(ExcelChart InputStream, ChartSeries ServiceType, ChartBubbleSeries Object1, ListItem MemberFinder, TUIRectangle ThreadPoolType, TScatterChartOptions TotalBytesSent, RpcTypes HasArglist, RpcTypes TablePrefix, EndArgSym MidName, WeirdType TestProperty1)
        {
            // Scatter counterpart of OnEventAsync. X comes from category values through HasArglist
            // and Y from data values through TablePrefix. Unlike the line version, not-plotted
            // flags are indexed by the compact counter n, there is no stacking, and labels always
            // use line-mode placement.
            if (ServiceType == null || ServiceType.DataValues == null || ServiceType.CategoriesValues == null) return;
            if (TablePrefix.NotInScriipt <= TablePrefix.FHasLongJmp) return; //empty axis
            if (HasArglist.NotInScriipt <= HasArglist.FHasLongJmp) return; //empty axis

            double width = ThreadPoolType.Width;
            double height = ThreadPoolType.Height;
            double top = ThreadPoolType.Top;
            double left = ThreadPoolType.Left;


            TypeCast es = DbPathDescr.FindBy(TotalBytesSent, -1, ServiceType);
            using (TUIPen pen = ClusterRecover(TotalBytesSent, TotalBytesSent.SeriesOptions, es.GitCommitHash, es.SEALED, es.RequestCodec, false, es.ForKeywordRole))
            {
                // The array length comes from PushEach. Every cell gets a chance at a slot, and
                // the array is trimmed to n afterwards.
                TPointF[] points = new TPointF[PushEach(ServiceType, true)]; // no data series is smaller than 2.
                int[] mapPoints = new int[points.Length];//Tells which chart point corresponds to which cell in the series.
                for (int i = 0; i < mapPoints.Length; i++) mapPoints[i] = -1;

                bool doSmooth = false;

                int n = 0;
                bool[] pointsNotPlotted = null;
                for (int i = 0; i < points.Length; i++)
                {
                    // #N/A cells are always dropped. Other null X or Y cells follow
                    // PlotEmptyCells, and a mode other than Interpolated or NotPlotted plots them
                    // as 0.
                    if (StepIn(ServiceType.DataValues[i])) continue;
                    if (ServiceType.DataValues[i] == null || ServiceType.CategoriesValues[i] == null)
                    {
                        switch (InputStream.PlotEmptyCells)
                        {
                            case TPlotEmptyCells.Interpolated: continue;
                            case TPlotEmptyCells.NotPlotted: if (pointsNotPlotted == null) pointsNotPlotted = new bool[points.Length]; pointsNotPlotted[n] = true; n++; continue;
                        }
                    }

                    double dataValueX = 0;
                    if (ServiceType.CategoriesValues[i] is double)
                    {
                        dataValueX = Convert.ToDouble(ServiceType.CategoriesValues[i], CultureInfo.CurrentCulture);
                        dataValueX = HasArglist.GetViewFolder(dataValueX);
                        if (double.IsNaN(dataValueX) || double.IsInfinity(dataValueX))
                        {
                            if (pointsNotPlotted == null) pointsNotPlotted = new bool[points.Length];
                            pointsNotPlotted[n] = true;
                            n++;
                            continue;
                        }
                    }
                    // A boolean category of true plots at X = 1. False, strings and other
                    // non-numeric X values plot at 0.
                    if (ServiceType.CategoriesValues[i] is bool && ((bool)ServiceType.CategoriesValues[i]))
                    {
                        dataValueX = 1;
                    }

                    double dataValueY = 0;
                    if (ServiceType.DataValues[i] is double)
                    {
                        dataValueY = Convert.ToDouble(ServiceType.DataValues[i], CultureInfo.CurrentCulture);
                        dataValueY = TablePrefix.GetViewFolder(dataValueY);
                        if (double.IsNaN(dataValueY) || double.IsInfinity(dataValueY))
                        {
                            if (pointsNotPlotted == null) pointsNotPlotted = new bool[points.Length];
                            pointsNotPlotted[n] = true;
                            n++;
                            continue;
                        }

                    }


                    // Linear map: ConditionType goes to the left or bottom edge and AllRules to
                    // the right or top edge. For example, an X axis from 0 to 10 with a width of
                    // 500 puts 4 at left + 200.
                    points[n].X = left + (dataValueX - HasArglist.ConditionType) * width / (HasArglist.AllRules - HasArglist.ConditionType);
                    points[n].Y = top + (TablePrefix.AllRules - dataValueY) * height / (TablePrefix.AllRules - TablePrefix.ConditionType);
                    mapPoints[n] = i;
                    
                    if (MidName != null)
                    {
                        TaggerUtil thisDl = MidName[i];
                        bool realDl = thisDl != null;
                        if (!realDl) thisDl = MidName[-1];

                        if (thisDl != null && !thisDl.Upgrading.LabelOptions.Deleted)
                        {
                            bool leaderLines;
                            ChartLineOptions leaderStyle;
                            CreateVim(MidName, thisDl, out leaderLines, out leaderStyle);

                            if (realDl)
                            {
                                SimpleEdit4(thisDl, points[n], MemberFinder.ContextMock2, MemberFinder.RetryPolicies, ThreadPoolType, false, 0, HasArglist.Occupancy, TablePrefix.Occupancy);
                                thisDl.FakeDnsJson = HasArglist;
                                thisDl.Executing = TablePrefix;
                                thisDl.EnclosingClass = leaderLines;
                                thisDl.GenderLabel = leaderStyle;
                                thisDl.StreamId = points[n];
                            }
                            else
                            {
                                var dl = new TaggerUtil(TUIRectangle.Empty, thisDl.Upgrading, 0, leaderLines, leaderStyle);
                                dl.FakeDnsJson = HasArglist;
                                dl.Executing = TablePrefix;
                                // The new label gets its axes before SimpleEdit4 runs, and the
                                // label is stored at index i so it is reused on later passes.
                                SimpleEdit4(dl, points[n], MemberFinder.ContextMock2, MemberFinder.RetryPolicies, ThreadPoolType, false, 0, HasArglist.Occupancy, TablePrefix.Occupancy);
                                MidName.ImportField(i, dl);
                                dl.StreamId = points[n];
                            }


                        }
                    }

                    n++;
                    if (IsSaneTest(TotalBytesSent.ChangeColorsOnEachSeries, ServiceType.Options[i])) doSmooth = true;
                }

                if (n < points.Length)
                {
                    TPointF[] ptsNoEmpty = new TPointF[n];
                    Array.Copy(points, 0, ptsNoEmpty, 0, ptsNoEmpty.Length);
                    points = ptsNoEmpty;
                }

                //ErrorBars
                GetStackRange(ThreadPoolType, HasArglist, TablePrefix, MemberFinder, points, pointsNotPlotted, ServiceType.HorizontalErrorBars, ServiceType.VerticalErrorBars, mapPoints);

                //we do not draw curves if there is a bubble chart. Those curves are plotted over the bubbles.
                if (TotalBytesSent.ChartType != TChartType.Bubble)
                {
                    // doSmooth reaches DemandAdmin as HasIntent, which forces segment-by-segment
                    // drawing with per-point pens.
                    DemandAdmin(ServiceType, MemberFinder, TotalBytesSent, HasArglist, TablePrefix, false, pen, points, pointsNotPlotted, doSmooth, new XmlModeInfo(null), false);
                }
                TestProperty1.GetContent(new LinqToMongo(ServiceType, Object1, points, pointsNotPlotted, TotalBytesSent, HasArglist, TablePrefix));

            }
        }

      

        /// <summary>
        /// True only when the value reads as a formula error equal to ErrNA. Numbers, null, and
        /// other error values give false.
        /// </summary>
        static bool StepIn(object CanTransform)
        {
            TFlxFormulaErrorValue en;
            if (!FlxUtils.IsValType<TFlxFormulaErrorValue>(CanTransform, out en)) return false;
            return (en == TFlxFormulaErrorValue.ErrNA);
        }



    }
}
