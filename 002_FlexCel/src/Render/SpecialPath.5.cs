/*
 * Renders the bars of one chart series and the markers and lines of others into a drawing target.
 * CenterViewOn walks the data points and turns each into a rectangle measured from the plot edge.
 * It clips, fills, outlines and labels each rectangle, and adds it to the per-point stacking
 * totals. It records error-bar anchors and hands them to TestAbs at the end. CreationImpl draws
 * one marker per point: PutTimeout, ReadInt, GenAssignLocal and PerformQuery settle shape, size,
 * pen and brush, and OpenService draws it. Per-point formats come from the shared Unsubscribed
 * map, and TestQuartz640 draws a straight or smoothed line through a slice of points.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal partial class SpecialPath : Immortal
    {
        /// <summary>
        /// Format lookup shared by bars and markers: GetNodeTitle gives the per-point PortFinder,
        /// and NotSerialized picks which OtherMap index chooses the default marker shape.
        /// </summary>
        private TextMap Unsubscribed;
        /// <summary>
        /// Draws every point of one bar series. XrdsAutoAnswer and RefundAmount are per-point
        /// running totals for the positive and negative side, and they keep their values across
        /// calls. So with stacking, each series starts where the one before it stopped. When TpType
        /// is true, values run along X, measured leftward from the right edge; otherwise they run
        /// along Y, measured down from the top.
        /// </summary>
        private void CenterViewOn(ExcelChart ExceptionRef, ChartSeries HasBeenStopped, int OAuthVersion, int NodeValue, WarningRegions CacheDiscovery, TUIRectangle UrlData, TUIRectangle PrimalityTest, TBarChartOptions Streamable, MongoMessage RatingsCount, MongoMessage UsingAliases, int LastSegment, double[] XrdsAutoAnswer, double[] RefundAmount, SassServices ChildNodes, TUIRectangle[] BeginColumn, int Responses)
        {
            // A zero or negative LastSegment draws nothing; the same holds for a null series or a
            // series without data values.
            if (LastSegment <= 0)
            {
                return;
            }

            if (HasBeenStopped == null || HasBeenStopped.DataValues == null)
            {
                return;
            }

            // Terminated is passed on to IndexOfKey, which fills in the slot geometry. If
            // IndexOfKey returns false the series is skipped.
            int Terminated = SetHtml(RatingsCount);

            double OnPaidPlan, ItemView, QueryError, TimerInfo, NwscriptName;

            if (!IndexOfKey(PrimalityTest, Streamable, UsingAliases.TpType, LastSegment, NodeValue, Terminated, out ItemView, out OnPaidPlan, out QueryError, out TimerInfo, out NwscriptName))
            {
                return;
            }

            // IsDeleted is the running offset of the current category slot. It starts at the first
            // slot and grows by QueryError once per point, at the end of the loop.
            double IsDeleted = NwscriptName;

            // Offset of this series inside its category: series position times bar thickness,
            // scaled by the overlap percentage. For example, OAuthVersion 2, TimerInfo 10 and
            // BarOverlap -20 give 2*10*0.8 = 16.
            double Internally = OAuthVersion * TimerInfo * (1 + Streamable.BarOverlap / 100.0);

            // Port holds the far-end corner of the last drawn point, and only that. Series lines
            // join it to the next point.
            TPointF? Port = null;
            TPointF[] Period = null;
            int[] CollapsedRecord = null;

            // Error-bar anchors are only collected when plus values exist. CollapsedRecord starts
            // at -1 for every point, so points that never get drawn stay marked as absent.
            if (HasBeenStopped.VerticalErrorBars != null && HasBeenStopped.VerticalErrorBars.ValuesPlus != null)
            {
                Period = new TPointF[HasBeenStopped.DataValues.Length];
                CollapsedRecord = new int[Period.Length];
                for (int G14 = 0; G14 < CollapsedRecord.Length; G14++) CollapsedRecord[G14] = -1;
            }

            // Unrealized flags points that must not be joined or labelled. If it is null here,
            // GetXmlWrite creates it on demand later.
            bool[] Unrealized = Period == null ? null : new bool[Period.Length];
            if (Unrealized != null) for (int Unhandled = 0; Unhandled < Unrealized.Length; Unhandled++) Unrealized[Unhandled] = false;

            // BorderColor is the value the bars grow from. It is 0, except for a non-stacked chart
            // whose EnvPrefix is non-zero.
            double BorderColor = 0;
            if (!Streamable.IsStacked() && UsingAliases.EnvPrefix != 0) BorderColor = UsingAliases.EnvPrefix;

            double MImpl = BorderColor;

            // With MaxYear set, the raw base (MImpl) is raised to MergeChunks if it is lower. For
            // stacked charts it becomes double.Epsilon, the smallest positive double. The base is
            // then converted with DoResolveBase before any position math.
            if (UsingAliases.MaxYear)
            {
                if (!Streamable.IsStacked() && BorderColor < UsingAliases.MergeChunks) MImpl = UsingAliases.MergeChunks;
                if (Streamable.IsStacked()) MImpl = double.Epsilon;
                BorderColor = UsingAliases.DoResolveBase(MImpl);
            }

            // If the converted base is not a finite number, no position can be computed, so the
            // whole series is skipped.
            if (double.IsNaN(BorderColor) || double.IsInfinity(BorderColor)) return;

            for (int Encode = 0; Encode < HasBeenStopped.DataValues.Length; Encode++)
            {
                // PartFourFluid is the bar length in converted units, relative to the base.
                // SsoFlag is the raw value, and it starts at the base so that a skipped point has
                // zero length.
                double PartFourFluid = 0;
                double SsoFlag = MImpl;

                // Since && binds tighter than ||, a null value always takes this branch. Other
                // values only take it when the chart is stacked and OnReconnecting is true.
                if (HasBeenStopped.DataValues[Encode] == null || OnReconnecting(HasBeenStopped.DataValues[Encode]) && Streamable.IsStacked())
                {
                    if (ExceptionRef.PlotEmptyCells == TPlotEmptyCells.Zero)
                    {
                        // With empty cells plotted as zero, a length of -BorderColor puts the far
                        // end at value 0. In the position formula, IsCheckable - PartFourFluid -
                        // BorderColor then reduces to IsCheckable. Any other setting flags the
                        // point instead.
                        PartFourFluid = -BorderColor;
                        SsoFlag = 0;
                    }
                    else Unrealized = GetXmlWrite(HasBeenStopped, Unrealized, Encode);
                }
                else if (HasBeenStopped.DataValues[Encode] is double)
                {
                    SsoFlag = Convert.ToDouble(HasBeenStopped.DataValues[Encode], CultureInfo.CurrentCulture);
                    double ApartFourFluid = UsingAliases.DoResolveBase(SsoFlag);

                    // A value that converts to NaN or infinity is flagged and collapsed onto the
                    // base, so its bar has zero length.
                    if (double.IsNaN(ApartFourFluid) || double.IsInfinity(ApartFourFluid))
                    {
                        Unrealized = GetXmlWrite(HasBeenStopped, Unrealized, Encode);
                        SsoFlag = MImpl;
                        ApartFourFluid = BorderColor;
                    }

                    PartFourFluid = ApartFourFluid - BorderColor;
                }

                // A point whose value is below the base counts as negative and uses the negative
                // running total. It also clips and labels as the negative side.
                bool AmurContext = SsoFlag < MImpl;
                double[] AmurSysdig = AmurContext ? RefundAmount : XrdsAutoAnswer; //negative
                double AmurDocument = AmurSysdig == null ? 0 : AmurSysdig[Encode];

                double AmurWord, AmurLine;
                if (UsingAliases.MaxYear)
                {
                    // Positions are pixel distances from the top or right edge: (IsCheckable - v)
                    // * ItemView / (IsCheckable - HookFormSubmit). In this branch the stacked
                    // total is added in raw value units before conversion. For example,
                    // IsCheckable 100, HookFormSubmit 0 and ItemView 200 put v = 25 at 150.
                    AmurWord = (UsingAliases.IsCheckable - UsingAliases.DoResolveBase(AmurDocument + MImpl)) * ItemView / (UsingAliases.IsCheckable - UsingAliases.HookFormSubmit);
                    AmurLine = (UsingAliases.IsCheckable - UsingAliases.DoResolveBase(AmurDocument + SsoFlag)) * ItemView / (UsingAliases.IsCheckable - UsingAliases.HookFormSubmit);
                }
                else
                {
                    // Here the stacked total is already in pixels and is subtracted afterwards.
                    // With base 0, length 25, ItemView 200 over a 0–100 span and no total,
                    // AmurWord = 200 and AmurLine = 150.
                    AmurWord = (UsingAliases.IsCheckable - BorderColor) * ItemView / (UsingAliases.IsCheckable - UsingAliases.HookFormSubmit) - AmurDocument;
                    AmurLine = (UsingAliases.IsCheckable - PartFourFluid - BorderColor) * ItemView / (UsingAliases.IsCheckable - UsingAliases.HookFormSubmit) - AmurDocument;
                }

                TPointF ByProtocol, ByDeviceJwk;

                if (UsingAliases.TpType)
                {
                    // ByProtocol and ByDeviceJwk are the two corners across the bar's value end.
                    // Their midpoint becomes the label anchor, and ByProtocol becomes the next
                    // Port.
                    ByProtocol = new TPointF(PrimalityTest.Right - AmurLine, PrimalityTest.Bottom - (IsDeleted + Internally + TimerInfo));
                    ByDeviceJwk = new TPointF(ByProtocol.X, ByProtocol.Y + TimerInfo);
                }
                else
                {
                    ByProtocol = new TPointF(PrimalityTest.Left + IsDeleted + Internally + TimerInfo, PrimalityTest.Top + AmurLine);
                    ByDeviceJwk = new TPointF(PrimalityTest.Left + IsDeleted + Internally, ByProtocol.Y);
                }

                // The swap makes AmurWord the larger distance, so the width or height below is
                // never negative for bars on either side of the base.
                if (AmurWord < AmurLine)
                {
                    double Giphy = AmurWord;
                    AmurWord = AmurLine;
                    AmurLine = Giphy;
                }

                TUIRectangle MedicalRecordNumber;
                if (UsingAliases.TpType)
                {
                    MedicalRecordNumber = new TUIRectangle(PrimalityTest.Right - AmurWord, PrimalityTest.Bottom - (IsDeleted + Internally + TimerInfo), AmurWord - AmurLine, TimerInfo);
                }
                else
                {
                    MedicalRecordNumber = new TUIRectangle(PrimalityTest.Left + IsDeleted + Internally, PrimalityTest.Top + AmurLine, TimerInfo, AmurWord - AmurLine);
                }

                // Clips at most one end of the rectangle to the plot area, chosen by direction and
                // by side. PrimalityTest is passed by ref but SaveFileAs does not change it.
                TUIRectangle ModifiedRecently = SaveFileAs(UsingAliases.TpType, ref PrimalityTest, MedicalRecordNumber, !AmurContext);

                // Flagged points add nothing to the stacked bounds that AttachedEvent gathers in
                // BeginColumn.
                if (!OnPostScavenge(Unrealized, Encode))
                {
                    AttachedEvent(Streamable, ModifiedRecently, BeginColumn, Encode);
                }

                if (ChildNodes != null)
                {
                    // ChildNodes[Encode] is the label for this point, if one exists. Index -1 is
                    // the series-wide default. Without a label for this point, a new one is built
                    // from the default and stored with Logical4.
                    OrderTotal ProviderId = ChildNodes[Encode];
                    bool IsNode = ProviderId != null;
                    if (ProviderId == null) ProviderId = ChildNodes[-1];

                    if (ProviderId != null && !ProviderId.LastRead.LabelOptions.Deleted && !OnPostScavenge(Unrealized, Encode))
                    {
                        HandleGrouping(ChildNodes, ProviderId, out bool ChannelId, out ChartLineOptions CreatedAtColumn);
                        if (IsNode)
                        {
                            GetTags(ProviderId, ModifiedRecently, CacheDiscovery.Plugins, UrlData, PrimalityTest, UsingAliases.TpType, Streamable.IsStacked(), AmurContext);
                            ProviderId.DocA2 = RatingsCount;
                            ProviderId.Bottom = UsingAliases;
                            ProviderId.Ptrmode = ChannelId;
                            ProviderId.OrElse = CreatedAtColumn;
                            ProviderId.RealMemberName = Input6(ByProtocol, ByDeviceJwk);
                            ReadDecimal(Streamable, ProviderId, ModifiedRecently, Responses);
                        }
                        else
                        {
                            OrderTotal DestroySession = new OrderTotal(TUIRectangle.Empty, ProviderId.LastRead, 0, ChannelId, CreatedAtColumn);

                            GetTags(DestroySession, ModifiedRecently, CacheDiscovery.Plugins, UrlData, PrimalityTest, UsingAliases.TpType, Streamable.IsStacked(), AmurContext);
                            ChildNodes.Logical4(Encode, DestroySession);

                            DestroySession.DocA2 = RatingsCount;
                            DestroySession.Bottom = UsingAliases;
                            DestroySession.RealMemberName = Input6(ByProtocol, ByDeviceJwk);
                            ReadDecimal(Streamable, DestroySession, ModifiedRecently, Responses);
                        }
                    }
                }

                // TransferDatabase is worked out from the series-wide options and the point
                // options. It affects the brush, and it can add a fallback outline.
                bool TransferDatabase = RemoveBorder(HasBeenStopped.Options[-1], HasBeenStopped.Options[Encode], AmurContext);
                PortFinder NumKeys = Unsubscribed.GetNodeTitle(Streamable, Encode, HasBeenStopped);
                using (TUIBrush ChannelName = InfoMessage(CacheDiscovery.CbSyms, Calltype, MedicalRecordNumber, Streamable, Streamable.SeriesOptions, NumKeys.ClauseRole, NumKeys.MappingEngine, NumKeys.MessageBus, ExplicitLayout, NumKeys.StackDepth, TransferDatabase))
                {
                    using (TUIPen ForwardPacket = GetOccurrences(Streamable, Streamable.SeriesOptions, NumKeys.ClauseRole, NumKeys.MappingEngine, NumKeys.MessageBus, true, NumKeys.StackDepth))
                    {
                        TUIPen Deliver = ForwardPacket;
                        // If no pen was resolved and the fill is missing, has an empty colour or
                        // is white, a black pen 0.75 * EmptyRecords wide is made. This gives the
                        // bar a visible outline.
                        if (TransferDatabase && ForwardPacket == null && ProcessItems(ChannelName))
                        {
                            Deliver = TUIPen.Create(Colors.Black, .75 * EmptyRecords);
                        }

                        try
                        {
                            if (AddAllTypesOf(MedicalRecordNumber))
                            {
                                // A rectangle with a non-finite edge is not drawn at all.
                                if (Unrealized != null) Unrealized[Encode] = true; //to not join other bars.
                            }
                            else
                            {
                                CacheDiscovery.TicksPerUnit(UsingAliases, RatingsCount, Deliver, ChannelName, MedicalRecordNumber.X, MedicalRecordNumber.Y, MedicalRecordNumber.Width, MedicalRecordNumber.Height);

                                if (Period != null)
                                {
                                    // Anchors for error bars: the middle of the right edge when
                                    // TpType is true, otherwise the middle of the top edge. A
                                    // zero-size bar is flagged afterwards.
                                    CollapsedRecord[Encode] = Encode;

                                    if (UsingAliases.TpType)
                                    {
                                        Period[Encode] = new TPointF(MedicalRecordNumber.Right, MedicalRecordNumber.Y + MedicalRecordNumber.Height / 2);
                                    }
                                    else
                                    {
                                        Period[Encode] = new TPointF(MedicalRecordNumber.X + MedicalRecordNumber.Width / 2, MedicalRecordNumber.Y);
                                    }

                                    if (Unrealized != null)
                                    {
                                        if (UsingAliases.TpType) Unrealized[Encode] = MedicalRecordNumber.Width == 0;
                                        else Unrealized[Encode] = MedicalRecordNumber.Height == 0;
                                    }
                                }
                            }
                        }
                        finally
                        {
                            // Only a pen made in this method is disposed here. ForwardPacket is
                            // released by its using block, so disposing it here would release it
                            // twice.
                            if (!ReferenceEquals(Deliver, ForwardPacket) && Deliver != null) Deliver.Dispose();
                        }
                    }
                }

                // Series lines are drawn only for stacked charts. They need a previous point
                // (Port), so the first drawn point only sets Port.
                if (Streamable != null && Streamable.SeriesLines != null && Port.HasValue && Streamable.IsStacked() && !OnPostScavenge(Unrealized, Encode))
                {
                    CopyFrom(CacheDiscovery, Port.Value, ByDeviceJwk, Streamable.SeriesLines, RatingsCount, UsingAliases);
                }

                //if we are on, positive side the other will be on the same or negative side, and viceversa.
                //this is not always true on a moving average, but it does on average, either the start or the end of the bar.
                if (!OnPostScavenge(Unrealized, Encode)) Port = ByProtocol;


                // Adds this bar to the running totals for the next series. With MaxYear the raw
                // value above the base is added. Otherwise the pixel length is added, or
                // subtracted on the negative side. For example, a 50-pixel positive bar adds 50.
                if (AmurSysdig != null)
                {
                    if (UsingAliases.MaxYear)
                    {
                        AmurSysdig[Encode] += SsoFlag - MImpl;
                    }
                    else
                    {
                        if (AmurContext) AmurSysdig[Encode] -= AmurWord - AmurLine;
                        else AmurSysdig[Encode] += AmurWord - AmurLine;
                    }
                }

                // Moves to the next category slot; every point advances it, including skipped
                // ones.
                IsDeleted += QueryError;
            }

            if (Period != null)
            {
                if (UsingAliases.TpType)
                {
                    // Axes and error-bar sets are passed in swapped order, so that TestAbs always
                    // gets them in value-axis terms, whichever way the bars run.
                    TestAbs(PrimalityTest, UsingAliases, RatingsCount, CacheDiscovery, Period, Unrealized, HasBeenStopped.VerticalErrorBars, HasBeenStopped.HorizontalErrorBars, CollapsedRecord);
                }
                else
                {
                    TestAbs(PrimalityTest, RatingsCount, UsingAliases, CacheDiscovery, Period, Unrealized, HasBeenStopped.HorizontalErrorBars, HasBeenStopped.VerticalErrorBars, CollapsedRecord);
                }
            }
        }

        /// <summary>
        /// Copies into the label the bar rectangle, the stacked flag and the Responses value passed
        /// through from CenterViewOn.
        /// </summary>
        private static void ReadDecimal(TBarChartOptions PreviousPage, OrderTotal FontHeight, TUIRectangle IsBoundary, int IsExplicit)
        {
            FontHeight.GrowLimit = IsBoundary;
            FontHeight.AllBundles = PreviousPage.IsStacked();
            FontHeight.Application = IsExplicit;
        }

        /// <summary>
        /// Grows the stacked bounds for one point. Entries in DataWorkQ keep the absolute right and
        /// bottom edges in their Width and Height fields, not sizes. Every update must keep this,
        /// because the comparisons below rely on it. Non-stacked charts and out-of-range indexes
        /// change nothing.
        /// </summary>
        private static void AttachedEvent(TBarChartOptions SelectionBrush, TUIRectangle NotMapped2, TUIRectangle[] DataWorkQ, int ScheduledAt)
        {
            if (!SelectionBrush.IsStacked() || ScheduledAt < 0 || ScheduledAt >= DataWorkQ.Length) return;

            if (DataWorkQ[ScheduledAt] == TUIRectangle.Empty)
            {
                DataWorkQ[ScheduledAt] = new TUIRectangle(NotMapped2.X, NotMapped2.Y, NotMapped2.Right, NotMapped2.Bottom);
                return;
            }

            if (NotMapped2.Left < DataWorkQ[ScheduledAt].Left) DataWorkQ[ScheduledAt].X = NotMapped2.X;
            if (NotMapped2.Right > DataWorkQ[ScheduledAt].Width) DataWorkQ[ScheduledAt].Width = NotMapped2.Right;

            if (NotMapped2.Top < DataWorkQ[ScheduledAt].Top) DataWorkQ[ScheduledAt].Y = NotMapped2.Y;
            if (NotMapped2.Bottom > DataWorkQ[ScheduledAt].Height) DataWorkQ[ScheduledAt].Height = NotMapped2.Bottom;
        }

        /// <summary>
        /// Midpoint of two points. For example, (10,20) and (30,20) give (20,20).
        /// </summary>
        private TPointF Input6(TPointF HasRows, TPointF AcceptChanges)
        {
            return new TPointF((HasRows.X + AcceptChanges.X) / 2, (HasRows.Y + AcceptChanges.Y) / 2);
        }

        /// <summary>
        /// Sets one flag, creating the array, sized to the data values, on first use. Callers must
        /// keep the returned array, because it can be a new one. An out-of-range index leaves the
        /// flags as they are.
        /// </summary>
        private static bool[] GetXmlWrite(ChartSeries TestStreamName, bool[] DecimalRange, int SegmentCount)
        {
            if (DecimalRange == null) DecimalRange = new bool[TestStreamName.DataValues.Length];
            if (SegmentCount < DecimalRange.Length) DecimalRange[SegmentCount] = true;
            return DecimalRange;
        }

        /// <summary>
        /// A null array or an out-of-range index counts as not flagged.
        /// </summary>
        private bool OnPostScavenge(bool[] IsUnrealized, int IsArray)
        {
            if (IsUnrealized == null || IsArray >= IsUnrealized.Length) return false;
            return IsUnrealized[IsArray];
        }

        /// <summary>
        /// True when any edge of the rectangle is NaN or infinite.
        /// </summary>
        private bool AddAllTypesOf(TUIRectangle EmptyContent)
        {
            if (double.IsNaN(EmptyContent.Top) || double.IsInfinity(EmptyContent.Top)) return true;
            if (double.IsNaN(EmptyContent.Bottom) || double.IsInfinity(EmptyContent.Bottom)) return true;
            if (double.IsNaN(EmptyContent.Left) || double.IsInfinity(EmptyContent.Left)) return true;
            if (double.IsNaN(EmptyContent.Right) || double.IsInfinity(EmptyContent.Right)) return true;

            return false;
        }

        /// <summary>
        /// True for a null brush, for a solid brush with an empty colour, and for a solid brush
        /// whose RGB bits are all set (white, whatever the alpha). For example, 0x80FFFFFF &amp;
        /// 0xFFFFFF = 0xFFFFFF. Other brush types give false.
        /// </summary>
        private bool ProcessItems(TUIBrush CurrentContent)
        {
            if (CurrentContent == null) return true;

            TUISolidBrush CallWebI = CurrentContent as TUISolidBrush;
            if (CallWebI == null) return false;
            if (!CallWebI.Color.IsEmpty) return (CallWebI.Color.ToArgb() & 0xffffff) == 0xffffff;

            return true;
        }

        /// <summary>
        /// Trims one end of a rectangle that straddles a plot edge. For example, Left 90 and Width
        /// 20 against a plot Right of 100, with BehaviorType false, gives Width 10. Rectangles that
        /// lie entirely outside are returned unchanged.
        /// </summary>
        private static TUIRectangle SaveFileAs(bool CharacterSet, ref TUIRectangle TimeRangeType, TUIRectangle KnownKeys, bool BehaviorType)
        {
            var Report95 = KnownKeys;

            if (CharacterSet)
            {
                if (!BehaviorType && Report95.Right > TimeRangeType.Right && Report95.Left < TimeRangeType.Right) Report95.Width = TimeRangeType.Right - Report95.Left;
                if (BehaviorType && Report95.Left < TimeRangeType.Left && Report95.Right > TimeRangeType.Left) { Report95.Width = KnownKeys.Right - TimeRangeType.Left; Report95.X = TimeRangeType.Left; }
            }
            else
            {
                if (BehaviorType && Report95.Bottom > TimeRangeType.Bottom && Report95.Top < TimeRangeType.Bottom) Report95.Height = TimeRangeType.Bottom - Report95.Top;
                if (!BehaviorType && Report95.Top < TimeRangeType.Top && Report95.Bottom > TimeRangeType.Top) { Report95.Height = KnownKeys.Bottom - TimeRangeType.Top; Report95.Y = TimeRangeType.Top; }
            }

            return Report95;
        }

        /// <summary>
        /// Draws one marker centred on Generator. Its half-size is AdminDistrict / 40, so the
        /// default size 100 gives a square of 5 per side. None draws nothing. Image markers draw
        /// only when the brush is a texture brush.
        /// </summary>
        internal static void OpenService(WarningRegions IsAllDay, TPointF Generator, double AdminDistrict, TChartMarkerType DataTypeValue, TUISize MaxMessageSize, TUIPen ConditionType, TUIBrush IsBsonDocument, MongoMessage Comment, MongoMessage ReadMode, double CountryRegion)
        {
            if (DataTypeValue == TChartMarkerType.None) return;

            double GuessVisualType = AdminDistrict / 40;

            switch (DataTypeValue)
            {
                case TChartMarkerType.Circle:
                    // The circle is a full 0 to 2π ellipse outline, closed and filled by
                    // SetHotkey.
                    TPointF[] Gbuf = CecilType.EmitMoveNext(Generator.X, Generator.Y, GuessVisualType, GuessVisualType, 0, 0, 2 * Math.PI);

                    IsAllDay.SetHotkey(Comment, ReadMode, ConditionType, IsBsonDocument, Gbuf, true);
                    break;

                case TChartMarkerType.Diamond:
                    TPointF[] Usd = new TPointF[4];

                    Usd[0] = new TPointF(Generator.X - GuessVisualType, Generator.Y); //first point is on the left
                    Usd[1] = new TPointF(Generator.X, Generator.Y + GuessVisualType); //then we go down
                    Usd[2] = new TPointF(Generator.X + GuessVisualType, Generator.Y); //then right
                    Usd[3] = new TPointF(Generator.X, Generator.Y - GuessVisualType); //and finally up.

                    IsAllDay.FlushLog(Comment, ReadMode, ConditionType, IsBsonDocument, Usd);

                    break;

                case TChartMarkerType.DowJones:
                    // Draws a single horizontal stroke from the centre to the right edge of the
                    // marker box.
                    IsAllDay.GetDriveRoots(Comment, ReadMode, ConditionType, Generator.X, Generator.Y, Generator.X + GuessVisualType, Generator.Y);
                    break;

                case TChartMarkerType.Plus:
                    // Plus, Star and X first fill the box with the brush, then stroke their lines
                    // with the pen over it.
                    IsAllDay.BodyAsXml(Comment, ReadMode, IsBsonDocument, Generator.X - GuessVisualType, Generator.Y - GuessVisualType, 2 * GuessVisualType, 2 * GuessVisualType);
                    IsAllDay.GetDriveRoots(Comment, ReadMode, ConditionType, Generator.X, Generator.Y - GuessVisualType, Generator.X, Generator.Y + GuessVisualType);
                    IsAllDay.GetDriveRoots(Comment, ReadMode, ConditionType, Generator.X - GuessVisualType, Generator.Y, Generator.X + GuessVisualType, Generator.Y);
                    break;
                case TChartMarkerType.Square:
                    IsAllDay.TicksPerUnit(Comment, ReadMode, ConditionType, IsBsonDocument, Generator.X - GuessVisualType, Generator.Y - GuessVisualType, 2 * GuessVisualType, 2 * GuessVisualType);
                    break;

                case TChartMarkerType.StandardDeviation:
                    IsAllDay.GetDriveRoots(Comment, ReadMode, ConditionType, Generator.X - GuessVisualType, Generator.Y, Generator.X + GuessVisualType, Generator.Y);
                    break;

                case TChartMarkerType.Star:
                    IsAllDay.BodyAsXml(Comment, ReadMode, IsBsonDocument, Generator.X - GuessVisualType, Generator.Y - GuessVisualType, 2 * GuessVisualType, 2 * GuessVisualType);
                    IsAllDay.GetDriveRoots(Comment, ReadMode, ConditionType, Generator.X, Generator.Y - GuessVisualType, Generator.X, Generator.Y + GuessVisualType);
                    IsAllDay.GetDriveRoots(Comment, ReadMode, ConditionType, Generator.X - GuessVisualType, Generator.Y - GuessVisualType, Generator.X + GuessVisualType, Generator.Y + GuessVisualType);
                    IsAllDay.GetDriveRoots(Comment, ReadMode, ConditionType, Generator.X + GuessVisualType, Generator.Y - GuessVisualType, Generator.X - GuessVisualType, Generator.Y + GuessVisualType);
                    break;

                case TChartMarkerType.X:
                    IsAllDay.BodyAsXml(Comment, ReadMode, IsBsonDocument, Generator.X - GuessVisualType, Generator.Y - GuessVisualType, 2 * GuessVisualType, 2 * GuessVisualType);
                    IsAllDay.GetDriveRoots(Comment, ReadMode, ConditionType, Generator.X - GuessVisualType, Generator.Y - GuessVisualType, Generator.X + GuessVisualType, Generator.Y + GuessVisualType);
                    IsAllDay.GetDriveRoots(Comment, ReadMode, ConditionType, Generator.X + GuessVisualType, Generator.Y - GuessVisualType, Generator.X - GuessVisualType, Generator.Y + GuessVisualType);
                    break;

                case TChartMarkerType.Triangle:
                    TPointF[] Tris = new TPointF[3];
                    // The apex sits at Y - half-size, the base corners at Y + half-size.
                    Tris[0] = new TPointF(Generator.X - GuessVisualType, Generator.Y + GuessVisualType);
                    Tris[1] = new TPointF(Generator.X, Generator.Y - GuessVisualType);
                    Tris[2] = new TPointF(Generator.X + GuessVisualType, Generator.Y + GuessVisualType);
                    IsAllDay.FlushLog(Comment, ReadMode, ConditionType, IsBsonDocument, Tris);
                    break;

                case TChartMarkerType.Image:
                    TUITextureBrush Fpath = IsBsonDocument as TUITextureBrush;
                    if (Fpath != null)
                    {
                        double MacAddress = MaxMessageSize.Width;
                        double Cid = MaxMessageSize.Height;
                        // If either explicit size is zero, the image's own size in points is used.
                        // The result is scaled by CountryRegion and centred on the point.
                        if (MacAddress == 0 || Cid == 0)
                        {
                            MacAddress = Fpath.Image.WidthInPoints;
                            Cid = Fpath.Image.HeightInPoints;
                        }
                        MacAddress *= CountryRegion;
                        Cid *= CountryRegion;
                        IsAllDay.IndexerOnly(Comment, ReadMode, Fpath.Image, Generator.X - MacAddress / 2, Generator.Y - Cid / 2, MacAddress, Cid);
                    }
                    break;
            }
        }

        /// <summary>
        /// Chooses the marker pen and brush from explicit marker options. A null ResetPalette
        /// leaves both refs as they were. A line or fill explicitly turned off gives null.
        /// </summary>
        private void PerformQuery(TUIRectangle LOGOUT, int TryStart, ChartSeriesMarkerOptions ResetPalette, TChartMarkerType MapPathsToWeb, bool XmlEncode, ref TUIPen SendEmails, ref TUIBrush UndoStack, int Layers)
        {
            if (ResetPalette != null)
            {
                if (ResetPalette.LineFormat == null || ResetPalette.LineFormat.Line == null || ResetPalette.LineFormat.Line.HasLine)
                {
                    if (ResetPalette.AutomaticLineColors || ResetPalette.LineFormat == null) SendEmails = FindOne(Calltype, TryStart, XmlEncode, EmptyRecords, ExplicitLayout, Layers);
                    else SendEmails = GetPayload(Calltype, ResetPalette.LineFormat, TableType.WriteFloat, ExplicitLayout, false, EmptyRecords);
                }
                else SendEmails = null;

                if (ResetPalette.Fill == null || ResetPalette.Fill.FillStyleType != TChartFillStyleType.None)
                {
                    // Automatic fills use the colour index TryStart plus CreateLines, and only
                    // shapes accepted by LogOnAsync get a brush. For example, TryStart 3 with
                    // XmlEncode false gives index 11.
                    if (ResetPalette.AutomaticFillColors) UndoStack = LogOnAsync(MapPathsToWeb) ? ReadRegex(Calltype, TryStart + CreateLines(XmlEncode), XmlEncode, ExplicitLayout, Layers) : null;
                    else UndoStack = Pipelines.MakeNewVersion(LOGOUT, StateEquals, Calltype, ResetPalette.Fill, EmptyRecords, Sessionless);
                }
                else UndoStack = null;
            }
        }

        /// <summary>
        /// Shift added to the automatic colour index: 0 when the flag is set, 8 otherwise.
        /// </summary>
        private int CreateLines(bool PaddingBottom)
        {
            return PaddingBottom ? 0 : 8;
        }

        /// <summary>
        /// Draws markers for every point that is not flagged in Counter5 and lies inside TrueExpr,
        /// with a tolerance of EmptyRecords. CbSyms.BufferedOutput is replaced during drawing and
        /// restored in the finally block, even when drawing throws.
        /// </summary>
        private void CreationImpl(WarningRegions String3, TUIRectangle TrueExpr, TChartOptions[] Frontbrakes, ChartSeries Valufffff, ChartSeriesOptions IsLaunchingNew, TPointF[] IsDebuggable, MongoMessage MaxDocuments, MongoMessage ClientPassword, bool[] Counter5, bool PassedModules)
        {
            TUIPen ImEm;
            TUIBrush GexpreList;
            double Uncrapped;
            TChartMarkerType RespBody;
            TUISize ItemValues;

            TUIRectangle HasFlagSet = String3.CbSyms.BufferedOutput;

            String3.CbSyms.Test3x1(MixedUnits(String3.Plugins));

            try
            {
                for (int IntAsString = 0; IntAsString < IsDebuggable.Length; IntAsString++)
                {
                    if (Counter5 != null && Counter5[IntAsString])
                        continue;

                    if (!TrueExpr.Contains(IsDebuggable[IntAsString], 1 * EmptyRecords)) continue;

                    OtherMap Sanitize = new OtherMap(Valufffff.SeriesNumber, IntAsString);
                    TChartOptions DeleteKey = Frontbrakes[Valufffff.ChartOptionsIndex];

                    PortFinder ReadKeys = Unsubscribed.GetNodeTitle(DeleteKey, Sanitize.NextWriteID, Valufffff);

                    // Entries is -1, so the marker size comes from the formats and not from an
                    // explicit value.
                    PutTimeout(ReadKeys, IsLaunchingNew, Valufffff, Sanitize, PassedModules, IsDebuggable[IntAsString], -1, DeleteKey.ChangeColorsOnEachSeries, out ImEm, out GexpreList, out Uncrapped, out RespBody, out ItemValues);

                    try
                    {
                        OpenService(String3, IsDebuggable[IntAsString], Uncrapped, RespBody, ItemValues, ImEm, GexpreList, MaxDocuments, ClientPassword, EmptyRecords);
                    }
                    finally
                    {
                        // The pen and brush are made fresh for each point, so they are released
                        // right after its marker is drawn.
                        if (ImEm != null) ImEm.Dispose();
                        if (GexpreList != null) GexpreList.Dispose();
                    }
                }
            }
            finally
            {
                String3.CbSyms.Test3x1(HasFlagSet);
            }
        }

        /// <summary>
        /// Bounding square of a marker of the given size, with half-size Favicon / 40. For example,
        /// size 100 at (50,50) gives a 5×5 square from (47.5,47.5).
        /// </summary>
        private TUIRectangle ToList(double Favicon, TPointF IsByReference)
        {
            double SolidCssit = Favicon / 40;

            return new TUIRectangle(IsByReference.X - SolidCssit, IsByReference.Y - SolidCssit, SolidCssit * 2, SolidCssit * 2);
        }

        /// <summary>
        /// Resolves marker shape, size, image size, pen and brush. It starts from size 100 and a
        /// shape from ChangeData. Series options are applied first, then the ClauseRole marker
        /// options, then the MappingEngine marker options, so the last one set wins. If no format
        /// source exists, the pen and brush stay null.
        /// </summary>
        internal override void PutTimeout(PortFinder QuotedName, ChartSeriesOptions Signum, ChartSeries SecretLength, OtherMap IsToken, bool FloatRect, TPointF Drawable, double Entries, bool TimeFormatHour, out TUIPen FauxHomePath, out TUIBrush MessageHandler, out double EndDateTime, out TChartMarkerType Contacts, out TUISize TestValue)
        {
            FauxHomePath = null;
            MessageHandler = null;

            EndDateTime = 100;
            TestValue = new TUISize(0, 0);

            // The non-short-circuit & evaluates both flags. The point index is used only when both
            // are true; otherwise MisfireHandler picks the shape.
            int Deoptimize = Unsubscribed.NotSerialized & TimeFormatHour ? IsToken.NextWriteID : IsToken.MisfireHandler;

            Contacts = ChangeData(Deoptimize);

            if (QuotedName.ClauseRole == null && QuotedName.MappingEngine == null && Signum == null) return;

            if (QuotedName.ClauseRole == null)
            {
                // A line width of 1.0 gives (2+3)*20 = 100, and 0.75 gives 90.
                EndDateTime = (AddToHashtable(FloatRect, Signum) * 2 + 3) * 20; //Default symbol size depends on line width.
            }
            else
            {
                EndDateTime = (AddToHashtable(FloatRect, QuotedName.ClauseRole) * 2 + 3) * 20; //Default symbol size depends on line width.
            }

            ChartSeriesMarkerOptions Address2 = null;

            if (Signum != null && Signum.MarkerOptions != null)
            {
                Address2 = Signum.MarkerOptions;
                // A throwaway shape is used here, so series-level options can only turn the marker
                // off (None). Any other series-level shape leaves the default as it is.
                TChartMarkerType HTMLTag = TChartMarkerType.Circle;
                ReadInt(Address2, ref HTMLTag, ref EndDateTime, ref TestValue);
                if (HTMLTag == TChartMarkerType.None) Contacts = TChartMarkerType.None;
            }

            if (QuotedName.ClauseRole != null && QuotedName.ClauseRole.MarkerOptions != null)
            {
                Address2 = QuotedName.ClauseRole.MarkerOptions;
                ReadInt(Address2, ref Contacts, ref EndDateTime, ref TestValue);
            }

            if (QuotedName.MappingEngine != null && QuotedName.MappingEngine.MarkerOptions != null)
            {
                Address2 = QuotedName.MappingEngine.MarkerOptions;
                ReadInt(Address2, ref Contacts, ref EndDateTime, ref TestValue);
            }

            if (Address2 == null)
            {
                // With no explicit marker options, the automatic pen, brush and size are used. The
                // size is recomputed from ClauseRole.
                GenAssignLocal(QuotedName, FloatRect, out FauxHomePath, out MessageHandler, out EndDateTime, Contacts);
                return;
            }

            if (Contacts == TChartMarkerType.None) return;

            // A non-negative Entries is an explicit size in marker units, scaled by 20 to match
            // EndDateTime.
            double MarkerOptionsSize = Entries < 0 ? EndDateTime : Entries * 20;

            PerformQuery(ToList(MarkerOptionsSize, Drawable), QuotedName.MessageBus, Address2, Contacts, FloatRect, ref FauxHomePath, ref MessageHandler, QuotedName.StackDepth);
        }

        /// <summary>
        /// Overrides only what is set. The image size applies only if its width is positive, the
        /// marker size only if it is positive. The shape applies unless it is automatic and None.
        /// </summary>
        private void ReadInt(ChartSeriesMarkerOptions Address2, ref TChartMarkerType TextBackground, ref double DigitsValue, ref TUISize TargetFolder)
        {
            if (Address2.MarkerImageSize.Width > 0)
            {
                TargetFolder = Address2.MarkerImageSize;
            }

            if (Address2.MarkerSize > 0)
            {
                DigitsValue = Address2.MarkerSize;
            }

            if (!Address2.AutomaticShape || Address2.MarkerType != TChartMarkerType.None)
            {
                TextBackground = Address2.MarkerType;
            }
        }

        /// <summary>
        /// The automatic marker style: the pen comes from the series colour index, and the brush is
        /// given only when LogOnAsync accepts the shape.
        /// </summary>
        private void GenAssignLocal(PortFinder VisitorPlugins, bool EqualsSign, out TUIPen DeclaringType, out TUIBrush HasSymbols, out double ControlWorkQ, TChartMarkerType Telescope)
        {
            DeclaringType = FindOne(Calltype, VisitorPlugins.MessageBus, EqualsSign, EmptyRecords, ExplicitLayout, VisitorPlugins.StackDepth);

            HasSymbols = LogOnAsync(Telescope) ? ReadRegex(Calltype, VisitorPlugins.MessageBus + CreateLines(EqualsSign), EqualsSign, ExplicitLayout, VisitorPlugins.StackDepth) : null;

            ControlWorkQ = (AddToHashtable(EqualsSign, VisitorPlugins.ClauseRole) * 2 + 3) * 20; //Default symbol size depends on line width.

        }

        /// <summary>
        /// Returns the line width divided by 12700, so a raw width of 12700 gives 1.0. The default
        /// raw width is 12700, or the width of the DefaultStatus line style when LowestSeqNo is
        /// set. A series line's GetWidth falls back to that default.
        /// </summary>
        private double AddToHashtable(bool LowestSeqNo, ChartSeriesOptions NotFor)
        {
            bool MissStrategy = NotFor != null && NotFor.LineOptions != null && NotFor.LineOptions.Line != null;

            int BestAltitudeForTheYear = 12700;

            if (LowestSeqNo)
            {
                bool MyFilter;
                TLineStyle IsFriday = MissStrategy ? NotFor.LineOptions.Line.LineStyle : null;
                BestAltitudeForTheYear = TShapeLine.IsLowSurrogate(Calltype, LeafProc.SetParamProps(TableType.DefaultStatus, ExplicitLayout), IsFriday, true, out MyFilter).Width.Value;
            }

            if (MissStrategy) return NotFor.LineOptions.Line.GetWidth(Calltype, BestAltitudeForTheYear) / 12700.0;
            return BestAltitudeForTheYear / 12700.0;
        }

        /// <summary>
        /// Copies the inclusive range BookingPlace..IndexCount into a new array. For example, 2..5
        /// gives 4 points.
        /// </summary>
        private static TPointF[] EndOfWord2(TPointF[] TheString1, int BookingPlace, int IndexCount)
        {
            if (BookingPlace == 0 && IndexCount == TheString1.Length) return TheString1;

            TPointF[] Callv = new TPointF[IndexCount - BookingPlace + 1];

            Array.Copy(TheString1, BookingPlace, Callv, 0, Callv.Length);
            return Callv;
        }

        /// <summary>
        /// Strokes points BeepCount..MsgTypeId inclusive. It draws a straight polyline when there
        /// is no smoothing or there are two points or fewer; otherwise it draws a smoothed curve.
        /// </summary>
        private static void TestQuartz640(WarningRegions DefaultCreator, TUIPen IntoIdentifier, TPointF[] BaseDirectory, bool[] HasAwait, int BeepCount, int MsgTypeId, ChartSeriesOptions OpenRecent, MongoMessage Uppercase, MongoMessage VisualTop)
        {
            int FirstReplica = MsgTypeId - BeepCount + 1;

            if (OpenRecent == null || OpenRecent.MiscOptions == null || !OpenRecent.MiscOptions.SmoothedLines || BaseDirectory.Length <= 2)
            {
                if (BeepCount != 0 || MsgTypeId != BaseDirectory.Length - 1) BaseDirectory = EndOfWord2(BaseDirectory, BeepCount, MsgTypeId);
                DefaultCreator.QuotedString(Uppercase, VisualTop, IntoIdentifier, BaseDirectory);
                return;
            }

            // A smoothed curve through n points needs 3n - 2 entries: the start point, then three
            // per segment. For example, 4 points give 10. BalanceRight fills the entries of each
            // point by its index relative to BeepCount.
            TPointF[] IsMetadata = new TPointF[3 * FirstReplica - 2];
            for (int Claims = BeepCount; Claims <= MsgTypeId; Claims++)
                BalanceRight(IsMetadata, BaseDirectory, HasAwait, Claims, Claims - BeepCount);

            DefaultCreator.SetHotkey(Uppercase, VisualTop, IntoIdentifier, null, IsMetadata, false);
        }
    }
}
