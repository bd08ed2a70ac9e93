/*
 * Works out axis scaling and label placement for chart rendering, and passes every result through
 * a MongoMessage axis object that the methods read and update in turn. TestUnderflow copies a
 * TCategoryAxis definition into that object: explicit limits, the date-axis decision and the date
 * units. FromNewFormat then sizes a value axis, using the 1-2-5 step helpers and the measured
 * label height. MakeFrozenPen sizes a plain category axis and RecognizeAsync a date axis. All
 * three end with GetNewOffset, so the crossing point is clamped against the final minimum and
 * maximum. IndexOfKey gives bar widths and offsets, and GetTags, GetError and HasMoreData place a
 * data label around a bar rectangle.
 */
using System;
using System.ComponentModel;
using FlexCel.Core;
namespace FlexCel.Render
{
    internal partial class SpecialPath : Immortal
    {
        /// <summary>
        /// Copies JobInstance into TrackingCommit. Each Auto* flag in AxisOptions that is absent
        /// clears the matching flag (InsertCommand, IsVirtual, Active or IListOfT) and stores the
        /// explicit value. This method never sets those flags to true, so they keep their earlier
        /// value when the Auto* bit is present. For date axes it picks the base unit (DirectCall),
        /// the major unit (LoopBegin) and the minor unit (SourceSpan).
        /// </summary>
        private void TestUnderflow(ChartSeries[] HasEndTag, TChartOptions[] HandlerStart, int MainMenu, MongoMessage TrackingCommit, TCategoryAxis JobInstance, bool ViewModelType)
        {
            TrackingCommit.OpcodeBase = true;
            TrackingCommit.IsBlocked = JobInstance.Font;
            TrackingCommit.BsonType = JobInstance.NumberFormat;
            // Only the first element of the chosen series' CategoriesFormats is kept. A negative
            // index, a null array or an empty array leaves PipelineItems untouched.
            int seriesIndex = LoadFromXml(HasEndTag, HandlerStart, MainMenu);
            if (seriesIndex >= 0)
            {
                string[] formats = HasEndTag[seriesIndex].CategoriesFormats;
                if (formats != null && formats.Length > 0)
                {
                    TrackingCommit.PipelineItems = formats[0];
                }
            }
            TrackingCommit.ThreadRandom = JobInstance.AxisLineOptions;
            TrackingCommit.RealmLabel = JobInstance.TickOptions;
            TrackingCommit.PendingWaits = JobInstance.RangeOptions;
            TrackingCommit.OriginalSize = JobInstance.Caption;
            if (JobInstance.RangeOptions != null) TrackingCommit.Temporary = JobInstance.RangeOptions.ValueAxisAtMaxCategory;
            TCategoryAxisOptions options = JobInstance.AxisOptions;
            if ((options & TCategoryAxisOptions.AutoMin) == TCategoryAxisOptions.None)
            {
                TrackingCommit.InsertCommand = false;
                TrackingCommit.MergeChunks = JobInstance.Min;
            }
            if ((options & TCategoryAxisOptions.AutoMax) == TCategoryAxisOptions.None)
            {
                TrackingCommit.IsVirtual = false;
                TrackingCommit.LoopContinue = JobInstance.Max;
            }
            if ((options & TCategoryAxisOptions.AutoMajor) == TCategoryAxisOptions.None)
            {
                TrackingCommit.Active = false;
                TrackingCommit.IconFile = JobInstance.MajorValue;
            }
            if ((options & TCategoryAxisOptions.AutoMinor) == TCategoryAxisOptions.None)
            {
                TrackingCommit.IListOfT = false;
                TrackingCommit.MinimumValue = JobInstance.MinorValue;
            }
            // AutoDate lets the series data decide whether this is a date axis. Without AutoDate,
            // an explicit DateAxis bit forces it and also sets Repository. With neither bit,
            // Nternal is not assigned here.
            if ((options & TCategoryAxisOptions.AutoDate) != TCategoryAxisOptions.None)
            {
                TrackingCommit.Nternal = IsTimeIncluded(HasEndTag, HandlerStart, MainMenu);
            }
            else if ((options & TCategoryAxisOptions.DateAxis) != TCategoryAxisOptions.None)
            {
                TrackingCommit.Nternal = true;
                TrackingCommit.Repository = true;
            }
            if (TrackingCommit.Nternal)
            {
                // Days is the fallback when no units are detected: no auto step or auto base was
                // requested, or no series index was found.
                TDateUnits detectedUnit = TDateUnits.Days;
                bool autoBase = (options & TCategoryAxisOptions.AutoBase) != TCategoryAxisOptions.None;
                if ((TrackingCommit.Active || TrackingCommit.IListOfT) | autoBase)
                {
                    int dateSeriesIndex = LoadFromXml(HasEndTag, HandlerStart, MainMenu);
                    if (dateSeriesIndex >= 0)
                    {
                        detectedUnit = GetPayLoad(HasEndTag[dateSeriesIndex].CategoriesValues, Calltype.OptionsDates1904);
                    }
                }
                if (!autoBase)
                {
                    TrackingCommit.DirectCall = JobInstance.BaseUnit;
                }
                else
                {
                    TrackingCommit.DirectCall = detectedUnit;
                }
                if (TrackingCommit.Active)
                {
                    // An automatic step never uses a unit smaller than the detected or base unit,
                    // going by the enum's integer order, so the larger of the two is taken.
                    TrackingCommit.LoopBegin = (TDateUnits)Math.Max((int)detectedUnit, (int)TrackingCommit.DirectCall);
                }
                else
                {
                    TrackingCommit.LoopBegin = JobInstance.MajorUnit;
                }
                if (TrackingCommit.IListOfT)
                {
                    TrackingCommit.SourceSpan = (TDateUnits)Math.Max((int)detectedUnit, (int)TrackingCommit.DirectCall);
                }
                else
                {
                    TrackingCommit.SourceSpan = JobInstance.MinorUnit;
                }
                // These two checks keep the base unit from exceeding the minor or the major unit
                // in integer order. For example, if the base compares above the major unit, the
                // base becomes the major unit.
                if ((int)TrackingCommit.DirectCall > (int)TrackingCommit.SourceSpan) TrackingCommit.DirectCall = TrackingCommit.SourceSpan;
                if ((int)TrackingCommit.DirectCall > (int)TrackingCommit.LoopBegin) TrackingCommit.DirectCall = TrackingCommit.LoopBegin;
            }
            TrackingCommit.RetentionDays = JobInstance.CrossValue;
            if (JobInstance.RangeOptions != null) TrackingCommit.SystemCore = JobInstance.RangeOptions.ReverseCategories;
        }
        /// <summary>
        /// Returns a step of 1, 2 or 5 times a power of ten that splits |ArrayRank| into about five
        /// intervals. Worked example: 87 gives 87 / 5 = 17.4, magnitude 10, mantissa 1.74, step 10.
        /// Another: 230 gives 46, mantissa 4.6, step 50.
        /// </summary>
        private static double AddOAuthData(double ArrayRank)
        {
            double rawStep = Math.Abs(ArrayRank) / 5d;
            // Near-zero spans would make Log10 tend to minus infinity, so they return a fixed 10
            // instead.
            if (rawStep < 1.401298464324817e-44)
            {
                return 10d;
            }
            double magnitude = Math.Pow(10d, Math.Floor(Math.Log10(rawStep)));
            double mantissa = rawStep / magnitude;
            double step;
            if (mantissa < 2d)
            {
                step = 1d;
            }
            else if (mantissa < 4d)
            {
                step = 2d;
            }
            else
            {
                step = 5d;
            }
            step *= magnitude;
            return step;
        }
        /// <summary>
        /// Moves up to the next 1-2-5 step: 10 becomes 20, 20 becomes 50, and 50 becomes 100. Each
        /// call at least doubles the value, so the label-fitting loops that call it end. The input
        /// must be positive, because Log10 of zero or a negative number gives no usable magnitude.
        /// </summary>
        private static double VisitChoice(double ShouldReset)
        {
            double magnitude = Math.Pow(10d, Math.Floor(Math.Log10(ShouldReset)));
            double mantissa = ShouldReset / magnitude;
            double step;
            if (mantissa < 2d)
            {
                step = 2d;
            }
            else if (mantissa < 4d)
            {
                step = 5d;
            }
            else
            {
                step = 10d;
            }
            step *= magnitude;
            return step;
        }
        /// <summary>
        /// Pulls an automatic bound to zero when the data spread is large compared with that bound.
        /// Example: upper 100 and lower 50 give a range of 50, and 50 × 6 = 300 &gt; 100, so the
        /// lower bound becomes 0. With upper 100 and lower 90, 10 × 6 = 60 does not exceed 100, so
        /// 90 is kept. A zero range always snaps.
        /// </summary>
        private static void NDCTopTestTest(MongoMessage CommandType, bool IsEnabled, bool Screen)
        {
            double range = Math.Abs(CommandType.IsCheckable - CommandType.HookFormSubmit);
            if (IsEnabled & CommandType.HookFormSubmit > 0d)
            {
                if (range == 0d || range * 6d > CommandType.IsCheckable)
                {
                    CommandType.HookFormSubmit = 0d;
                }
            }
            if (Screen & CommandType.IsCheckable < 0d)
            {
                if (range == 0d || range * 6d > Math.Abs(CommandType.HookFormSubmit))
                {
                    CommandType.IsCheckable = 0d;
                }
            }
        }
        /// <summary>
        /// Sizes a value axis in a fixed order. First it snaps bounds to zero, then it chooses the
        /// major step and the minor step. Next it rounds the automatic bounds outward to whole
        /// steps, caps them when FileBlobType is off, and last it clamps the crossing value.
        /// </summary>
        private static void FromNewFormat(MvxConsoleView MaxDepth, TUIRectangle AsDouble, SetOperation LoggerOrdinal, double Postfixes, MongoMessage OffsetLayer, bool HasGet)
        {
            NDCTopTestTest(OffsetLayer, OffsetLayer.InsertCommand, OffsetLayer.IsVirtual);
            OnTextChanged(MaxDepth, AsDouble, LoggerOrdinal, Postfixes, OffsetLayer);
            // A major step of zero would divide by zero in the rounding below, so the method stops
            // before rounding or clamping the crossing value.
            if (OffsetLayer.PromptTags == 0d)
            {
                return;
            }
            ContainsPoint(OffsetLayer);
            // Rounds a nonzero automatic upper value outward to a multiple of PromptTags, after
            // adding headroom of positiveSpan scaled by TheProperties. HasGet suppresses this
            // rounding. When the upper value is negative, it is rounded toward zero using ListName
            // instead, and never ends above 0.
            if (OffsetLayer.IsVirtual && OffsetLayer.IsCheckable != 0d && !HasGet)
            {
                double positiveSpan = OffsetLayer.IsCheckable - Math.Max(0d, OffsetLayer.HookFormSubmit);
                double negativeSpan = -OffsetLayer.HookFormSubmit + Math.Min(0d, OffsetLayer.IsCheckable);
                if (OffsetLayer.IsCheckable > 0d)
                {
                    OffsetLayer.IsCheckable = Math.Ceiling((Math.Max(0d, OffsetLayer.HookFormSubmit) + positiveSpan * TheProperties) / OffsetLayer.PromptTags) * OffsetLayer.PromptTags;
                }
                else
                {
                    OffsetLayer.IsCheckable = Math.Floor((-OffsetLayer.IsCheckable - negativeSpan * ListName) / OffsetLayer.PromptTags) * -OffsetLayer.PromptTags;
                    if (OffsetLayer.IsCheckable > 0d)
                    {
                        OffsetLayer.IsCheckable = 0d;
                    }
                }
            }
            // This mirrors the upper-value rounding for the lower value. A negative lower value
            // moves further from zero by whole steps. A positive one moves toward zero and is
            // clamped at 0, so it never crosses to the negative side.
            if (OffsetLayer.InsertCommand && OffsetLayer.HookFormSubmit != 0d)
            {
                double positiveSpan = OffsetLayer.IsCheckable - Math.Max(0d, OffsetLayer.HookFormSubmit);
                double negativeSpan = -OffsetLayer.HookFormSubmit + Math.Min(0d, OffsetLayer.IsCheckable);
                if (OffsetLayer.HookFormSubmit < 0d)
                {
                    OffsetLayer.HookFormSubmit = Math.Ceiling((-Math.Min(0d, OffsetLayer.IsCheckable) + negativeSpan * TheProperties) / OffsetLayer.PromptTags) * -OffsetLayer.PromptTags;
                }
                else
                {
                    OffsetLayer.HookFormSubmit = Math.Floor((OffsetLayer.HookFormSubmit - positiveSpan * ListName) / OffsetLayer.PromptTags) * OffsetLayer.PromptTags;
                    if (OffsetLayer.HookFormSubmit < 0d)
                    {
                        OffsetLayer.HookFormSubmit = 0d;
                    }
                }
            }
            // When FileBlobType is false, automatic limits are kept within -100 to 100.
            if (!OffsetLayer.FileBlobType)
            {
                if (OffsetLayer.IsVirtual && OffsetLayer.LoopContinue > 100d)
                {
                    OffsetLayer.LoopContinue = 100d;
                }
                if (OffsetLayer.InsertCommand && OffsetLayer.MergeChunks < -100d)
                {
                    OffsetLayer.MergeChunks = -100d;
                }
            }
            // An empty or inverted range skips the clamp of the crossing value.
            if (OffsetLayer.LoopContinue - OffsetLayer.MergeChunks <= 0d)
            {
                return;
            }
            GetNewOffset(OffsetLayer);
        }
        /// <summary>
        /// An automatic minor step is a fifth of the major step. MaxYear then forces the minor step
        /// to at least 1, whether it was automatic or explicit.
        /// </summary>
        private static void ContainsPoint(MongoMessage HeaderView)
        {
            if (HeaderView.IListOfT)
            {
                HeaderView.PngContentType = HeaderView.PromptTags / 5d;
            }
            if (HeaderView.MaxYear && HeaderView.PngContentType < 1d)
            {
                HeaderView.PngContentType = 1d;
            }
        }
        /// <summary>
        /// Only runs when the major step is automatic. Positive and negative parts of the range
        /// each get a 1-2-5 step, and the larger one wins.
        /// </summary>
        private static void OnTextChanged(MvxConsoleView JobTitle, TUIRectangle Booking, SetOperation CorAppDomain, double ReferenceList, MongoMessage Checkin)
        {
            if (Checkin.Active)
            {
                double positiveStep = 0d;
                double negativeStep = 0d;
                if (Checkin.IsCheckable > 0d)
                {
                    if (Checkin.HookFormSubmit > 0d)
                    {
                        // When both values have the same sign, the step comes from the range,
                        // padded by 10%. Otherwise it comes from the one-sided value scaled by
                        // TheProperties.
                        positiveStep = AddOAuthData((Checkin.IsCheckable - Checkin.HookFormSubmit) * 1.1);
                    }
                    else
                    {
                        positiveStep = AddOAuthData(Checkin.IsCheckable * TheProperties);
                    }
                }
                if (Checkin.HookFormSubmit < 0d)
                {
                    if (Checkin.IsCheckable < 0d)
                    {
                        negativeStep = AddOAuthData((-Checkin.HookFormSubmit + Checkin.IsCheckable) * 1.1);
                    }
                    else
                    {
                        negativeStep = AddOAuthData(Checkin.HookFormSubmit * TheProperties);
                    }
                }
                Checkin.PromptTags = Math.Max(negativeStep, positiveStep);
                if (Checkin.PromptTags > 0d && Checkin.IsCheckable - Checkin.HookFormSubmit > 0d)
                {
                    // TpType selects whether the axis runs along the rectangle's width or its
                    // height. A non-positive length returns early, which also skips the MaxYear
                    // minimum below.
                    double axisLength = (Checkin.TpType ? Booking.Width : Booking.Height);
                    if ((axisLength <= 0d)) return;
                    TUIFont labelFont = CorAppDomain.IsEolChar(Checkin.IsBlocked.Font, ReferenceList);
                    // Label height is the measured text height, padded by 10% and multiplied by
                    // the rotation factor from ContainsAny. The step keeps growing until one step
                    // spans at least that many pixels, so that tick labels do not overlap.
                    double labelHeight = JobTitle.ProcessAllFor(CecilLoader.PrefixElement, labelFont, null).Height * 1.1;
                    labelHeight *= ContainsAny(Checkin);
                    double scale = axisLength / (Checkin.IsCheckable - Checkin.HookFormSubmit);
                    while (scale * Checkin.PromptTags < labelHeight)
                    {
                        Checkin.PromptTags = VisitChoice(Checkin.PromptTags);
                    }
                }
                if (Checkin.MaxYear && Checkin.PromptTags < 1d)
                {
                    Checkin.PromptTags = 1d;
                }
            }
        }
        /// <summary>
        /// Lays out a plain category axis whose units are category numbers. Automatic limits become
        /// 1 through the category count PrimaryMail[LoginValidator]. An automatic major step is 1,
        /// or the TickFrequency from PendingWaits when that is set, and an automatic minor step is
        /// half the major step.
        /// </summary>
        private static void MakeFrozenPen(TUIRectangle CredentialData, MongoMessage NumberUpdated, int LoginValidator, ChartSeries[] IsApproved, TChartOptions[] AddressLine, int[] PrimaryMail)
        {
            if (NumberUpdated.InsertCommand)
            {
                NumberUpdated.MergeChunks = 1d;
            }
            if (NumberUpdated.IsVirtual)
            {
                NumberUpdated.LoopContinue = PrimaryMail[LoginValidator];
            }
            if (NumberUpdated.Active)
            {
                NumberUpdated.PromptTags = 1d;
                if (NumberUpdated.PendingWaits != null) NumberUpdated.IconFile = NumberUpdated.PendingWaits.TickFrequency;
            }
            if (NumberUpdated.IListOfT)
            {
                NumberUpdated.PngContentType = NumberUpdated.PromptTags / 2d;
            }
            // Takes the category values from the first series on this axis number that is not a
            // pie chart. If no series matches, Repositories is left unchanged.
            for (int seriesNumber = 1; seriesNumber <= IsApproved.Length; seriesNumber++)
            {
                int optionsIndex = IsApproved[seriesNumber - 1].ChartOptionsIndex;
                TChartOptions chartOptions = AddressLine[optionsIndex];
                if (chartOptions.ChartType != TChartType.Pie)
                {
                    if (chartOptions.AxisNumber == LoginValidator)
                    {
                        NumberUpdated.Repositories = IsApproved[seriesNumber - 1].CategoriesValues;
                        break;
                    }
                }
            }
            GetNewOffset(NumberUpdated);
            int betweenFlag = SetHtml(NumberUpdated);
            // With betweenFlag 1, each category gets its own slot and labels shift by half a slot.
            // With 0, there are N - 1 gaps and no shift. Example: 300 px and 4 categories give 75
            // px slots and SubType 37.5 when the flag is 1, or 100 px gaps and SubType 0 when it
            // is 0. A zero or negative divisor, such as one category with flag 0, leaves SubType
            // unchanged.
            if (PrimaryMail[LoginValidator] - (1 - betweenFlag) > 0)
            {
                double categoryWidth = (NumberUpdated.TpType ? CredentialData.Width : CredentialData.Height) / (PrimaryMail[LoginValidator] - (1 - betweenFlag));
                NumberUpdated.SubType = betweenFlag * categoryWidth / 2d;
            }
            if (NumberUpdated.MaxYear && NumberUpdated.PromptTags < 1d)
            {
                NumberUpdated.PromptTags = 1d;
            }
        }
        /// <summary>
        /// Multiplier for label height that depends on the label angle. It is 1 + 1.5·cos(angle).
        /// Example: for a TpType axis, 0° gives 2.5 and 90° gives 1. For other axes the angle is
        /// shifted by 90° first, so 0° gives 1 and 90° gives 2.5.
        /// </summary>
        private static double ContainsAny(MongoMessage CurrentHeader)
        {
            bool notAngle;
            double angle = ImportAction.TryConvert(TestBuildInfo(CurrentHeader), out notAngle, false);
            // When the out flag comes back true, a fixed factor replaces the angle: 1 for TpType
            // axes and 2.5 otherwise.
            if (notAngle)
            {
                if (CurrentHeader.TpType) { return 1d; }
                else return 2.5d;
            }
            if (!CurrentHeader.TpType) { angle = Math.Abs(angle) - 90d; }
            return 1d + 1.5d * Math.Cos(Math.Abs(angle) * Math.PI / 180d);
        }
        /// <summary>
        /// Lays out a date axis. An automatic major step starts at 1 and grows until a step of
        /// LoopBegin units is at least one label high. Next, EnvPrefix is recomputed with
        /// AsUseSetting and clamped into range. Last, SubType is set to half of the betweenFlag
        /// offset, which is measured in base units.
        /// </summary>
        private void RecognizeAsync(SetOperation TestAnswers, MongoMessage NewAction, ChartSeries[] IntoKeyword, TUIRectangle ChildNode)
        {
            double axisLength;
            double offsetUnits;
            double scale;
            if (NewAction.Active)
            {
                NewAction.PromptTags = 1d;
                if (NewAction.LoopContinue - NewAction.MergeChunks > 0d)
                {
                    double length = NewAction.TpType ? ChildNode.Width : ChildNode.Height;
                    TUIFont labelFont = TestAnswers.IsEolChar(NewAction.IsBlocked.Font, EmptyRecords);
                    double labelHeight = StateEquals.ProcessAllFor(CecilLoader.PrefixElement, labelFont, null).Height * 1.1;
                    labelHeight *= ContainsAny(NewAction);
                    double stepSize = length / (NewAction.LoopContinue - NewAction.MergeChunks) * AXUtilities.GetResponse(NewAction.LoopBegin);
                    // The stepSize > 0 guard stops the loop from running forever when the length
                    // or the unit factor is zero or negative.
                    while (stepSize > 0 && stepSize * NewAction.PromptTags < labelHeight)
                    {
                        NewAction.PromptTags = VisitChoice(NewAction.PromptTags);
                    }
                }
            }
            NewAction.EnvPrefix = AXUtilities.AsUseSetting(NewAction.MergeChunks, NewAction.DirectCall, (int)NewAction.EnvPrefix - 1, Calltype.OptionsDates1904);
            GetNewOffset(NewAction);
            // With an empty or inverted range there is no scale, so the half-slot offset is
            // zeroed.
            if (NewAction.LoopContinue <= NewAction.MergeChunks)
            {
                NewAction.SubType = 0d;
                return;
            }
            int betweenFlag = SetHtml(NewAction);
            axisLength = NewAction.TpType ? ChildNode.Width : ChildNode.Height;
            offsetUnits = betweenFlag * AXUtilities.GetResponse(NewAction.DirectCall);
            // The extra offsetUnits widen the span so that the half-unit shifts at both ends fit.
            // For example, 400 px over a range of 30 with one offset unit gives 400 / 31 ≈ 12.9 px
            // per unit, and SubType ≈ 6.45.
            scale = axisLength / (NewAction.LoopContinue - NewAction.MergeChunks + offsetUnits);
            NewAction.SubType = scale * offsetUnits / 2d;
        }
        /// <summary>
        /// Clamps the crossing value EnvPrefix into the range MergeChunks to LoopContinue.
        /// Temporary forces it to the maximum. The minimum check runs last, so when the minimum
        /// exceeds the maximum the minimum wins.
        /// </summary>
        private static void GetNewOffset(MongoMessage Editor)
        {
            if (Editor.Temporary)
            {
                Editor.EnvPrefix = Editor.LoopContinue;
            }
            if (Editor.EnvPrefix > Editor.LoopContinue)
            {
                Editor.EnvPrefix = Editor.LoopContinue;
            }
            if (Editor.EnvPrefix < Editor.MergeChunks)
            {
                Editor.EnvPrefix = Editor.MergeChunks;
            }
        }
        private static bool IndexOfKey(TUIRectangle LockStatistics, TBarChartOptions ShowRoot, bool CodeValue1, int Cursor, int DirectionToken, int Sources, out double DefaultPoint, out double ProcessName, out double Rating, out double Changing, out double SubName)
        {
            // CodeValue1 swaps the axes: when it is true, categories run along the height and bars
            // extend along the width.
            ProcessName = CodeValue1 ? LockStatistics.Height : LockStatistics.Width;
            DefaultPoint = CodeValue1 ? LockStatistics.Width : LockStatistics.Height;
            // Rating is the pixel width of one category, using the same N or N-1 rule as category
            // axes, with at least one slot when there is a single category and Sources is 0.
            Rating = ProcessName / Math.Max(1, Cursor - (1 - Sources));
            // Worked in bar-width units: the gap plus n bars, each overlapping the next by
            // BarOverlap. For example a gap of 150 (1.5 bars), 3 bars and no overlap give 4.5 units, so each
            // bar is Rating / 4.5 wide.
            double totalUnits = ShowRoot.CategoriesGap / 100d + DirectionToken * (1d + ShowRoot.BarOverlap / 100d) - ShowRoot.BarOverlap / 100d;
            // A large negative BarOverlap can bring the total to zero or below. In that case both
            // outputs are zeroed and false is returned, so callers can skip drawing.
            if (totalUnits <= 0d)
            {
                Changing = 0d;
                SubName = 0d;
                return false;
            }
            Changing = Rating / totalUnits;
            // SubName is half of the gap measured in pixels. With Sources 0 it moves back half a
            // category, so the bar group is centred on the tick. Continuing the example: a 90 px
            // category gives 20 px bars, a gap of 20 × 1.5 / 2 = 15, and with Sources 0 the offset
            // is 15 − 45 = −30.
            SubName = Changing * ShowRoot.CategoriesGap / 100d / 2d;
            if (Sources == 0) SubName = SubName - Rating / 2d;
            return true;
        }
        /// <summary>
        /// Sets a data label's anchor point (HourOfDay), InternalField and OuterTryCount from the
        /// label position and the bar rectangle IsRoot. StartColor picks horizontal or vertical
        /// placement, and Forename flips which end of the bar is used. Automatic combined with
        /// KnownTypes becomes Center.
        /// </summary>
        private static void GetTags(OrderTotal AccessorFirst, TUIRectangle IsRoot, TUIRectangle DateWithAllDay, TUIRectangle BirthDay, TUIRectangle InReceive, bool StartColor, bool KnownTypes, bool Forename)
        {
            TDataLabelPosition position = AccessorFirst.LastRead.LabelOptions.Position;
            if (position == TDataLabelPosition.Automatic & KnownTypes)
            {
                position = TDataLabelPosition.Center;
            }
            switch (position)
            {
                case TDataLabelPosition.Center:
                    HasMoreData(AccessorFirst, IsRoot);
                    return;
                // Inside puts the anchor 2.5 units in from the far end of the bar. Axis puts it
                // 2.5 units in from the opposite end, with the alignment values swapped to match.
                case TDataLabelPosition.Inside:
                {
                    double x;
                    if (StartColor)
                    {
                        x = Forename ? IsRoot.Left + 2.5 : IsRoot.Right - 2.5;
                        AccessorFirst.HourOfDay = new FlushTimeMeter(new TUIRectangle(x, (IsRoot.Top + IsRoot.Bottom) / 2d, 0, 0));
                        AccessorFirst.InternalField = (Forename) ? LeafOct.Md5 : LeafOct.Ripemd160;
                        AccessorFirst.OuterTryCount = BaseDomain.MathContextVar;
                    }
                    else
                    {
                        double y = Forename ? IsRoot.Bottom - 2.5 : IsRoot.Top + 2.5;
                        AccessorFirst.HourOfDay = new FlushTimeMeter(new TUIRectangle((IsRoot.Left + IsRoot.Right) / 2d, y, 0, 0));
                        AccessorFirst.InternalField = LeafOct.InvalidMd5;
                        AccessorFirst.OuterTryCount = (Forename) ? BaseDomain.FixedParam : BaseDomain.CaptionString;
                    }
                    return;
                }
                case TDataLabelPosition.Axis:
                {
                    double x;
                    if (StartColor)
                    {
                        x = !Forename ? (IsRoot).Left + 2.5 : IsRoot.Right - 2.5;
                        AccessorFirst.HourOfDay = new FlushTimeMeter(new TUIRectangle(x, (IsRoot.Top + IsRoot.Bottom) / 2d, 0d, 0d));
                        AccessorFirst.InternalField = (Forename) ? LeafOct.Ripemd160 : LeafOct.Md5;
                        AccessorFirst.OuterTryCount = BaseDomain.MathContextVar;
                    }
                    else
                    {
                        double y = Forename ? IsRoot.Top + 2.5 : IsRoot.Bottom - 2.5;
                        AccessorFirst.HourOfDay = new FlushTimeMeter(new TUIRectangle((IsRoot.Left + IsRoot.Right) / 2d, y, 0d, 0d));
                        AccessorFirst.InternalField = LeafOct.InvalidMd5;
                        AccessorFirst.OuterTryCount = (Forename) ? BaseDomain.CaptionString : BaseDomain.FixedParam;
                    }
                    return;
                }
                // GetError must run first: it sets HourOfDay, and the top-left point of
                // HourOfDay.SaveProperty is then passed to ChunkFooter.ToMont along with the sign
                // flips.
                case TDataLabelPosition.Any:
                    GetError(AccessorFirst, StartColor, IsRoot, Forename, KnownTypes);
                    double xSign = 1d;
                    double ySign = 1d;
                    if (Forename)
                    {
                        if (!StartColor)
                        {
                            ySign = -ySign;
                        }
                        else
                        {
                            xSign = -xSign;
                        }
                    }
                    AccessorFirst.HourOfDay = ChunkFooter.ToMont(DateWithAllDay, BirthDay, InReceive, GetTheType(AccessorFirst.HourOfDay.SaveProperty), AccessorFirst.LastRead, xSign, ySign, StartColor);
                    return;
            }
            // Positions that are not handled above, including Automatic without KnownTypes, fall
            // back to placing the label just outside the bar.
            GetError(AccessorFirst, StartColor, IsRoot, Forename, KnownTypes);
        }
        /// <summary>
        /// Anchors the label at the centre of the rectangle as a zero-size rectangle, and sets the
        /// alignment used for centred text.
        /// </summary>
        private static void HasMoreData(OrderTotal ResponseUri, TUIRectangle DisposingField)
        {
            ResponseUri.HourOfDay = new FlushTimeMeter(new TUIRectangle((DisposingField.Left + DisposingField.Right) / 2d, (DisposingField.Top + DisposingField.Bottom) / 2d, 0d, 0d));
            ResponseUri.InternalField = LeafOct.InvalidMd5;
            ResponseUri.OuterTryCount = BaseDomain.MathContextVar;
        }
        private static TPointF GetTheType(TUIRectangle LoadedTriggers)
        {
            return new TPointF(LoadedTriggers.Left, LoadedTriggers.Top);
        }
        /// <summary>
        /// Places the label 2.5 units beyond the end of the bar: past Right or Left when StockCount
        /// is true, otherwise above Top or below Bottom. DateTimeLocal picks the opposite side.
        /// SymReader centres the label instead.
        /// </summary>
        private static void GetError(OrderTotal TestCollection, bool StockCount, TUIRectangle IndentCaseBody, bool DateTimeLocal, bool SymReader)
        {
            if (SymReader)
            {
                HasMoreData(TestCollection, IndentCaseBody);
                return;
            }
            if (StockCount)
            {
                double x = DateTimeLocal ? (IndentCaseBody).Left - 2.5 : IndentCaseBody.Right + 2.5;
                TestCollection.HourOfDay = new FlushTimeMeter(new TUIRectangle(x, (IndentCaseBody.Top + IndentCaseBody.Bottom) / 2d, 0d, 0d));
                TestCollection.InternalField = (DateTimeLocal) ? LeafOct.Ripemd160 : LeafOct.Md5;
                TestCollection.OuterTryCount = BaseDomain.MathContextVar;
            }
            else
            {
                double y = DateTimeLocal ? IndentCaseBody.Bottom + 2.5 : IndentCaseBody.Top - 2.5;
                TestCollection.HourOfDay = new FlushTimeMeter(new TUIRectangle((IndentCaseBody.Left + IndentCaseBody.Right) / 2d, y, 0d, 0d));
                TestCollection.InternalField = LeafOct.InvalidMd5;
                TestCollection.OuterTryCount = (DateTimeLocal) ? BaseDomain.CaptionString : BaseDomain.FixedParam;
            }
        }
    }
}
