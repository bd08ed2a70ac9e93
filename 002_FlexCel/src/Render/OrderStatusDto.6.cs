/*
 * Scales chart axes and draws bar series from them. ReadComment finishes a value axis held in a
 * BundleObject. HighlightLine may snap a limit to zero, CheckAddPage picks the step in
 * Serializers, and the flagged limits are then rounded outward to that step before ParseUri clamps
 * BoolPrimitive. ResolveCurrent and JumpLine1 set up category-style axes, and ResolveCurrent trims
 * the category arrays through BuildNew. ConvertTo splits the plot into slots with GetSecondaries
 * and draws each point's bar. It keeps running stack totals, places labels through RemoveAll and
 * its helpers, and passes error-bar anchors to Permute. Every helper changes the BundleObject in
 * place, so the order of calls decides each result.
 */
namespace FlexCel.Render
{
    using System;
    using FlexCel.Core;
    using System.Globalization;
    internal partial class OrderStatusDto : MvxApplication
    {
        /// <summary>
        /// Returns the next step in a 2-5-10 ladder at the value's power of ten. The value splits
        /// into a power of ten and a leading factor in [1, 10), and the factor is raised to 2, 5 or
        /// 10. For example 3 gives 5, 20 gives 50, and 0.7 gives 1. For a positive input the result
        /// is always larger, which the spacing loops in CheckAddPage and JumpLine1 rely on to end.
        /// </summary>
        private static double DefineSection(double PrivateBinPath)
        {
            double Filter13 = Math.Pow(10, Math.Floor(Math.Log10(PrivateBinPath)));

            double UpdateView = PrivateBinPath / Filter13;

            double UpdateBy;
            if (UpdateView < 2) UpdateBy = 2;
            else if (UpdateView < 4) UpdateBy = 5;
            else UpdateBy = 10;
            UpdateBy *= Filter13;

            return UpdateBy;
        }

        /// <summary>
        /// Snaps a limit to zero unless the data sits close to the limit's side. With UpVotes, a
        /// positive TextEffects becomes 0 unless the span is at most a sixth of AccelGroup.
        /// AccelGroup 100 with TextEffects 90 has span 10, and 60 ≤ 100 keeps it; TextEffects 50
        /// has span 50, and 300 &gt; 100 snaps it. With ExceptionInfo, a negative AccelGroup is
        /// tested the same way against |TextEffects|. A zero span snaps too.
        /// </summary>
        private static void HighlightLine(BundleObject ObjectIdValue, bool UpVotes, bool ExceptionInfo)
        {
            double Unlicensed10Go = Math.Abs(ObjectIdValue.AccelGroup - ObjectIdValue.TextEffects);

            if (UpVotes && ObjectIdValue.TextEffects > 0)
            {
                if (Unlicensed10Go == 0 || Unlicensed10Go * 6 > ObjectIdValue.AccelGroup) ObjectIdValue.TextEffects = 0;
            }

            if (ExceptionInfo && ObjectIdValue.AccelGroup < 0)
            {
                if (Unlicensed10Go == 0 || Unlicensed10Go * 6 > Math.Abs(ObjectIdValue.TextEffects)) ObjectIdValue.AccelGroup = 0;
            }
        }
        /// <summary>
        /// Finishes a value axis with AccelGroup and TextEffects as the limit pair. Milliseconds
        /// governs AccelGroup and ReloadCounter governs TextEffects, both for snapping and for
        /// rounding. Each rounded limit moves outward to a multiple of the step.
        /// </summary>
        private static void ReadComment(IFlxGraphics IsMetaData, TUIRectangle KeyRemapMode, Provenance KeepDragging, double OnMono, BundleObject CurrentBlock, bool Manifest)
        {
            // With CurrentSize set, StepPart 1 and GetDone 0 make each limit land on the nearest
            // step multiple beyond it. Otherwise the span reaching away from zero is scaled by
            // PermToken, and PreReplica times the span is taken off limits lying toward zero.
            double StepPart = CurrentBlock.CurrentSize ? 1 : PermToken;
            double GetDone = CurrentBlock.CurrentSize ? 0 : PreReplica;
            // Must run before CheckAddPage, because the step is chosen from the snapped span.
            HighlightLine(CurrentBlock, CurrentBlock.ReloadCounter, CurrentBlock.Milliseconds);

            CheckAddPage(IsMetaData, KeyRemapMode, KeepDragging, OnMono, CurrentBlock);
            // With a zero step there is nothing to round to, and the divisions by Serializers
            // below would give non-finite limits.
            if (CurrentBlock.Serializers == 0) return;
            // Derives RecoveryAction from the step that was just chosen.
            AssertNotNull(CurrentBlock);

            if (CurrentBlock.Milliseconds && CurrentBlock.AccelGroup != 0 && !Manifest)
            {
                double LimitedLength = CurrentBlock.AccelGroup - Math.Max(0, CurrentBlock.TextEffects);
                double Line3Address = -CurrentBlock.TextEffects + Math.Min(0, CurrentBlock.AccelGroup);

                if (CurrentBlock.AccelGroup > 0)
                {
                    // Rounds a positive upper limit up. With CurrentSize set, AccelGroup 47 and
                    // step 10 give ceil(4.7) × 10 = 50.
                    CurrentBlock.AccelGroup = Math.Ceiling((Math.Max(0, CurrentBlock.TextEffects) + LimitedLength * StepPart) / CurrentBlock.Serializers) * CurrentBlock.Serializers;
                }
                else
                {
                    // Rounds a negative upper limit toward zero, which is still outward for an
                    // upper limit: -47 with step 10 gives floor(4.7) × -10 = -40. The clamp below
                    // keeps padding from pushing it past 0.
                    CurrentBlock.AccelGroup = Math.Floor((-CurrentBlock.AccelGroup - Line3Address * GetDone) / CurrentBlock.Serializers) * (-CurrentBlock.Serializers);
                    if (CurrentBlock.AccelGroup > 0) CurrentBlock.AccelGroup = 0;
                }
            }

            if (CurrentBlock.ReloadCounter && CurrentBlock.TextEffects != 0)
            {
                double MinPartSize = CurrentBlock.AccelGroup - Math.Max(0, CurrentBlock.TextEffects);
                double LastError = -CurrentBlock.TextEffects + Math.Min(0, CurrentBlock.AccelGroup);

                if (CurrentBlock.TextEffects < 0)
                {
                    // With StepPart 1 the terms reduce to ceil(-TextEffects / step) × -step, so
                    // TextEffects -47 with step 10 becomes -50.
                    CurrentBlock.TextEffects = Math.Ceiling((-Math.Min(0, CurrentBlock.AccelGroup) + LastError * StepPart) / CurrentBlock.Serializers) * (-CurrentBlock.Serializers);
                }
                else
                {
                    // Rounds a positive lower limit down: 47 with step 10 becomes 40. The clamp
                    // keeps padding from taking it below 0.
                    CurrentBlock.TextEffects = Math.Floor((CurrentBlock.TextEffects - MinPartSize * GetDone) / CurrentBlock.Serializers) * CurrentBlock.Serializers;
                    if (CurrentBlock.TextEffects < 0) CurrentBlock.TextEffects = 0;
                }
            }

            // Unless SecurePrompt is set, SystemLogger is capped at 100 and Encoders floored at
            // -100, under the same flags that govern the two limits.
            if (!CurrentBlock.SecurePrompt)
            {
                if (CurrentBlock.Milliseconds && CurrentBlock.SystemLogger > 100) CurrentBlock.SystemLogger = 100;
                if (CurrentBlock.ReloadCounter && CurrentBlock.Encoders < -100) CurrentBlock.Encoders = -100;
            }

            // An empty or inverted SystemLogger–Encoders range skips the ParseUri clamp.
            if (CurrentBlock.SystemLogger - CurrentBlock.Encoders <= 0) return;

            ParseUri(CurrentBlock);
        }

        /// <summary>
        /// Sets RecoveryAction to a fifth of the step when ProcessId is set, so step 10 gives 2.
        /// With StartCol it is raised to at least 1, so step 2 gives 0.4 and then 1.
        /// </summary>
        private static void AssertNotNull(BundleObject RealInput)
        {
            if (RealInput.ProcessId) RealInput.RecoveryAction = RealInput.Serializers / 5;
            if (RealInput.StartCol && RealInput.RecoveryAction < 1) RealInput.RecoveryAction = 1;
        }
        /// <summary>
        /// Chooses the step Serializers, but only when InvokeAccessor is set. Discover gives a
        /// first guess for the positive part and for the negative part of the span, and the larger
        /// one is kept. The step then grows through DefineSection until one step spans the label
        /// height in pixels. Example: 200 pixels over a span of 100 is 2 pixels per unit; with a
        /// 15-pixel label, steps 1, 2 and 5 give 2, 4 and 10 pixels, and step 10 gives 20, where
        /// the loop stops.
        /// </summary>
        private static void CheckAddPage(IFlxGraphics WarningAssert, TUIRectangle SkillEvents, Provenance IsToken, double IsDefaultValue, BundleObject IsAbsoluteUri)
        {
            double PollDeveloper = IsAbsoluteUri.CurrentSize ? 1 : PermToken;
            double DashboardServiceUri = IsAbsoluteUri.CurrentSize ? 0 : PreReplica;
            if (IsAbsoluteUri.InvokeAccessor)
            {
                double MinPartSize = 0;
                double LastError = 0;

                if (IsAbsoluteUri.AccelGroup > 0)
                {
                    if (IsAbsoluteUri.TextEffects > 0) MinPartSize = Discover((IsAbsoluteUri.AccelGroup - IsAbsoluteUri.TextEffects) * (PollDeveloper + DashboardServiceUri));
                    else MinPartSize = Discover(IsAbsoluteUri.AccelGroup * PollDeveloper);
                }

                if (IsAbsoluteUri.TextEffects < 0)
                {
                    if (IsAbsoluteUri.AccelGroup < 0) LastError = Discover((-IsAbsoluteUri.TextEffects + IsAbsoluteUri.AccelGroup) * (PollDeveloper + DashboardServiceUri));
                    else LastError = Discover(IsAbsoluteUri.TextEffects * PollDeveloper);
                }

                // When AccelGroup is not positive and TextEffects is not negative, both guesses
                // stay 0, so the step is 0 and ReadComment returns early.
                IsAbsoluteUri.Serializers = Math.Max(LastError, MinPartSize);

                if (IsAbsoluteUri.Serializers > 0 && IsAbsoluteUri.AccelGroup - IsAbsoluteUri.TextEffects > 0)
                {
                    double Line4Address = IsAbsoluteUri.Dissoc ? SkillEvents.Width : SkillEvents.Height;
                    // A plot with no length along the value direction keeps the first guess, and
                    // this return also skips the StartCol minimum below.
                    if (Line4Address <= 0) return;

                    TUIFont PartSize = IsToken.GetOrDefault(IsAbsoluteUri.Constants.Font, IsDefaultValue);
                    // Measures TTextAndUnicodeInfo.M in the axis font, adds 10%, and scales the
                    // result by the factor of 1 to 2.5 from AsyncCall.
                    double UpdateStage = WarningAssert.MeasureString(TTextAndUnicodeInfo.M, PartSize).Height * 1.1;
                    UpdateStage *= AsyncCall(IsAbsoluteUri);

                    // Pixels per axis unit; it is positive because the enclosing test requires a
                    // positive span.
                    double UpdateBy = Line4Address / (IsAbsoluteUri.AccelGroup - IsAbsoluteUri.TextEffects);

                    while (UpdateBy * IsAbsoluteUri.Serializers < UpdateStage)
                    {
                        IsAbsoluteUri.Serializers = DefineSection(IsAbsoluteUri.Serializers);
                    }
                }
                // StartCol axes get a step of at least 1.
                if (IsAbsoluteUri.StartCol && IsAbsoluteUri.Serializers < 1) IsAbsoluteUri.Serializers = 1;
            }
        }
        /// <summary>
        /// Sets up an axis whose range is the category count Progress[OverflowAction]. Encoders
        /// becomes 1 and SystemLogger that count when their flags are set, the step is 1, and
        /// RecoveryAction is half the step. Only the first series on this axis number whose chart
        /// type TryHandleUndo rejects supplies the category values and formats, and later series
        /// are ignored.
        /// </summary>
        private static void ResolveCurrent(TUIRectangle Pooled, BundleObject NuSpec, int OverflowAction, ChartSeries[] ErrorMessage, TChartOptions[] Flags32, int[] Progress)
        {
            if (NuSpec.ReloadCounter) NuSpec.Encoders = 1;
            if (NuSpec.Milliseconds) NuSpec.SystemLogger = Progress[OverflowAction];

            if (NuSpec.InvokeAccessor)
            {
                NuSpec.Serializers = 1;
                if (NuSpec.DwMinor != null) NuSpec.IsPrivate = NuSpec.DwMinor.TickFrequency;
            }

            if (NuSpec.ProcessId) NuSpec.RecoveryAction = NuSpec.Serializers / 2;
            int internalGapIfAnyBegin;

            for (int i = 1; i <= ErrorMessage.Length; i++)
            {
                int optionsIndex = ErrorMessage[i - 1].ChartOptionsIndex;
                TChartOptions verticalOrHorizontalWallCacheEntry = Flags32[optionsIndex];

                if (!TryHandleUndo(verticalOrHorizontalWallCacheEntry.ChartType) && verticalOrHorizontalWallCacheEntry.AxisNumber == OverflowAction)
                {
                    int onCommonCase, dataStartIndex;
                    // The column range found on the values grid is reused for the formats grid, so
                    // the two stay aligned.
                    NuSpec.PerTrial = BuildNew(ErrorMessage[i - 1].CategoriesValuesArray, out onCommonCase, out dataStartIndex);

                    // A null values grid leaves LabelPoint as it was and ends the search.
                    if (NuSpec.PerTrial == null) break;

                    NuSpec.LabelPoint = PointCount(ErrorMessage[i - 1].CategoriesFormatsArray, onCommonCase, dataStartIndex);

                    break;
                }
            }

            ParseUri(NuSpec);

            // Frozen is gap × slot / 2. For length 300, 3 categories and a WriteUInt64 result of
            // 1, the slot is 300 / 3 = 100 and Frozen is 50. With a result of 0 the slot is 300 /
            // 2 and Frozen is 0.
            internalGapIfAnyBegin = WriteUInt64(NuSpec);
            if (Progress[OverflowAction] - (1 - internalGapIfAnyBegin) > 0)
            {
                double Line1Address = NuSpec.Dissoc ? Pooled.Width : Pooled.Height;
                double Line2Address = Line1Address / (Progress[OverflowAction] - (1 - internalGapIfAnyBegin));
                NuSpec.Frozen = internalGapIfAnyBegin * Line2Address / 2;
            }
            if (NuSpec.StartCol && NuSpec.Serializers < 1) NuSpec.Serializers = 1;
        }
        /// <summary>
        /// Trims all-null columns from both ends of the grid and returns the kept column range
        /// through the out parameters. For 3 rows by 5 columns where only columns 0 and 4 are all
        /// null, the range is 1 to 3 and a 3-by-3 copy is returned. A null grid returns null with
        /// range 0 to 0.
        /// </summary>
        private static object[,] BuildNew(object[,] Details, out int OnceProperties, out int FillColor)
        {
            if (Details == null)
            {
                OnceProperties = 0;
                FillColor = 0;
                return Details;
            }

            OnceProperties = TryGetProvider(Details);
            FillColor = CtorNull(Details);
            return TestMapInt16(Details, OnceProperties, FillColor);
        }

        /// <summary>
        /// Index of the first column holding any non-null cell, or the column count when every
        /// column is empty.
        /// </summary>
        private static int TryGetProvider(object[,] Iteration)
        {
            for (int i = 0; i < Iteration.GetLength(1); i++)
            {
                if (!IsCompatible(Iteration, i)) return i;
            }
            return Iteration.GetLength(1);
        }

        /// <summary>
        /// Index of the last non-empty column, or -1 when all columns are empty. Paired with the
        /// column-count result of TryGetProvider, this puts first after last.
        /// </summary>
        private static int CtorNull(object[,] IsReadonly)
        {
            for (int i = IsReadonly.GetLength(1) - 1; i >= 0; i--)
            {
                if (!IsCompatible(IsReadonly, i)) return i;
            }
            return -1;
        }

        /// <summary>
        /// Copies columns SmtpUserName through FirstExtent into a new grid. An empty range or the
        /// full range returns the input itself, not a copy, so callers may receive the same array
        /// they passed in.
        /// </summary>
        private static object[,] TestMapInt16(object[,] ConferenceId, int SmtpUserName, int FirstExtent)
        {
            if (ConferenceId == null || SmtpUserName > FirstExtent) return ConferenceId;

            if (SmtpUserName == 0 && FirstExtent == ConferenceId.GetLength(1) - 1) return ConferenceId;

            object[,] HoverStyle = new object[ConferenceId.GetLength(0), FirstExtent - SmtpUserName + 1];
            for (int i = 0; i < ConferenceId.GetLength(0); i++)
            {
                for (int k = SmtpUserName; k <= FirstExtent; k++)
                {
                    HoverStyle[i, k - SmtpUserName] = ConferenceId[i, k];
                }
            }
            return HoverStyle;
        }

        /// <summary>
        /// Does the same trimming as TestMapInt16, for the format strings.
        /// </summary>
        private static string[,] PointCount(string[,] AsBoolean, int IsForwarder, int BaseIdentifier)
        {
            if (AsBoolean == null || IsForwarder > BaseIdentifier) return AsBoolean;

            if (IsForwarder == 0 && BaseIdentifier == AsBoolean.GetLength(1) - 1) return AsBoolean;

            string[,] HoverStyle = new string[AsBoolean.GetLength(0), BaseIdentifier - IsForwarder + 1];
            for (int i = 0; i < AsBoolean.GetLength(0); i++)
            {
                for (int k = IsForwarder; k <= BaseIdentifier; k++)
                {
                    HoverStyle[i, k - IsForwarder] = AsBoolean[i, k];
                }
            }
            return HoverStyle;
        }

        /// <summary>
        /// True when the column has no non-null cell; in a grid with zero rows every column counts
        /// as empty.
        /// </summary>
        private static bool IsCompatible(object[,] Resource, int SelectionPath)
        {
            for (int i = 0; i < Resource.GetLength(0); i++)
            {
                if (Resource[i, SelectionPath] != null) return false;
            }
            return true;
        }
        /// <summary>
        /// Returns a factor from 1 to 2.5 that scales the measured label height. When DoFlush
        /// reports StrVal, the factor is 1 with Dissoc and 2.5 without. Otherwise the value is used
        /// as degrees, shifted by 90 when Dissoc is off, and mapped to 1 + 1.5 × |cos|. With
        /// Dissoc, 0 gives 2.5 and 90 gives 1; without it, 0 becomes -90 and gives 1.
        /// </summary>
        private static double AsyncCall(BundleObject NoSpellCheck)
        {
            bool DeleteEid, StrVal;
            double StrNum = PasteAction.DoFlush(WithVariables(NoSpellCheck, out DeleteEid), out StrVal, false);

            if (StrVal)
            {
                if (NoSpellCheck.Dissoc) return 1;
                else return 2.5;
            }
            if (!NoSpellCheck.Dissoc) StrNum -= 90;

            return 1 + 1.5 * Math.Abs(Math.Cos(StrNum * Math.PI / 180));
        }
        /// <summary>
        /// Sets up an axis from its SystemLogger–Encoders range. The step is picked as in
        /// CheckAddPage, but it starts at 1 and the pixels per unit are also scaled by
        /// ImportsClause.CreateMany(Newtable). BoolPrimitive is then reset through
        /// ImportsClause.NumberTest and clamped, and Frozen is set to half the padding that
        /// WriteUInt64 asks for.
        /// </summary>
        private void JumpLine1(Provenance JobKey, BundleObject NextRowKey, ChartSeries[] OptionalValue, TUIRectangle DBDatabase)
        {
            double Line1Address;
            double Line2Address;
            double TotalLength;

            if (NextRowKey.InvokeAccessor)
            {
                NextRowKey.Serializers = 1;

                if (NextRowKey.SystemLogger - NextRowKey.Encoders > 0)
                {
                    double UpdateView = NextRowKey.Dissoc ? DBDatabase.Width : DBDatabase.Height;

                    TUIFont PartSize = JobKey.GetOrDefault(NextRowKey.Constants.Font, Notebooks);
                    double MinPartSize = VoiceName.MeasureString(TTextAndUnicodeInfo.M, PartSize).Height * 1.1;
                    MinPartSize *= AsyncCall(NextRowKey);

                    double UpdateBy = UpdateView / (NextRowKey.SystemLogger - NextRowKey.Encoders) * ImportsClause.CreateMany(NextRowKey.Newtable);

                    // The UpdateBy > 0 test keeps the loop from running forever on zero or
                    // negative spacing, where no larger step could reach the label height.
                    while (UpdateBy > 0 && UpdateBy * NextRowKey.Serializers < MinPartSize)
                    {
                        NextRowKey.Serializers = DefineSection(NextRowKey.Serializers);
                    }
                }
            }

            // NumberTest receives the current BoolPrimitive minus one as an int, and ParseUri then
            // pulls the result back into the range.
            NextRowKey.BoolPrimitive = ImportsClause.NumberTest(NextRowKey.Encoders, NextRowKey.TextMiddle, (int)NextRowKey.BoolPrimitive - 1, TestModel.OptionsDates1904);
            ParseUri(NextRowKey);

            if (NextRowKey.SystemLogger <= NextRowKey.Encoders)
            {
                NextRowKey.Frozen = 0;
                return;
            }

            int Line3Address = WriteUInt64(NextRowKey);

            Line1Address = NextRowKey.Dissoc ? DBDatabase.Width : DBDatabase.Height;
            Line2Address = Line3Address * ImportsClause.CreateMany(NextRowKey.TextMiddle);
            // The padding units join the range before the division, so the padding lies inside the
            // plot. Length 300, range 10, a WriteUInt64 result of 1 and CreateMany 1 give 300 / 11
            // ≈ 27.3 per unit and Frozen ≈ 13.6, half a unit.
            TotalLength = Line1Address / (NextRowKey.SystemLogger - NextRowKey.Encoders + Line2Address);

            NextRowKey.Frozen = TotalLength * Line2Address / 2;
        }
        /// <summary>
        /// Clamps BoolPrimitive into [Encoders, SystemLogger], first forcing it to SystemLogger
        /// when ServiceLogPath is set. The lower bound is applied last, so when Encoders exceeds
        /// SystemLogger the result is Encoders.
        /// </summary>
        private static void ParseUri(BundleObject DurationType)
        {
            if (DurationType.ServiceLogPath) DurationType.BoolPrimitive = DurationType.SystemLogger;
            if (DurationType.BoolPrimitive > DurationType.SystemLogger) DurationType.BoolPrimitive = DurationType.SystemLogger;
            if (DurationType.BoolPrimitive < DurationType.Encoders) DurationType.BoolPrimitive = DurationType.Encoders;
        }

        /// <summary>
        /// Works out the bar geometry for one category slot. Total width is count (gap 1) or count
        /// - 1 slots, but at least one. The slot holds TaskContentML bars, each overlapped by BarOverlap, plus
        /// CategoriesGap percent of a bar width of gap. For example, 3 bars with gap 150 and overlap 0 give 4.5
        /// bar widths per slot. Returns false when that sum is not positive, which avoids dividing
        /// by zero or going negative.
        /// </summary>
        private static bool GetSecondaries(TUIRectangle BaseMarkTask, TBarChartOptions Secure, bool IsAlive, int InferredType, int TaskContentML, int PreRequestHook, out double CreatesType, out double IsOther, out double InvalidScheme, out double ExternalTcpIp, out double Scores)
        {
            // With IsAlive set, categories run along the height and values along the width.
            IsOther = IsAlive ? BaseMarkTask.Height : BaseMarkTask.Width;
            CreatesType = IsAlive ? BaseMarkTask.Width : BaseMarkTask.Height;

            // Slot width: 300 pixels with 3 categories gives 100 when PreRequestHook is 1 and 150
            // when it is 0.
            InvalidScheme = IsOther / Math.Max(1, InferredType - (1 - PreRequestHook));
            double FeedBaseUrl = Secure.CategoriesGap / 100.0 + TaskContentML * (1 + Secure.BarOverlap / 100.0) - Secure.BarOverlap / 100.0;
            if (FeedBaseUrl <= 0)
            {
                ExternalTcpIp = 0;
                Scores = 0;
                return false;
            }

            // Bar width: a 90-pixel slot over 4.5 bar widths gives 20.
            ExternalTcpIp = InvalidScheme / FeedBaseUrl;
            // Offset of the first bar within its slot, which is half the gap: 20 × 150 / 100 / 2 =
            // 15. With PreRequestHook 0 the slot shifts back by half its width, to -30 for the
            // 90-pixel slot.
            Scores = ExternalTcpIp * Secure.CategoriesGap / 100.0 / 2;
            if (PreRequestHook == 0) Scores = Scores - InvalidScheme / 2;
            return true;
        }

        /// <summary>
        /// Draws one bar series. Each point's bar runs from the base value to the point's value,
        /// offset within its slot by ClassOrder bars. Stacked bars build on the running totals in
        /// TwitterSearch for non-negative values and HasParameters for negative ones. A drawn bar
        /// may also get a data label, a series line to the previous bar, and an error-bar anchor
        /// handed to Permute at the end. Points that cannot be shown are marked in Optimize, and
        /// labels, lines and anchors skip them.
        /// </summary>
        private void ConvertTo(ExcelChart OrderDetails, ChartSeries CurrentLayout, int ClassOrder, int IsoDateUtc, OpenIdHelper ValueOne, TUIRectangle Certificate, TUIRectangle Column, TBarChartOptions MaxVersion, BundleObject TenantName, BundleObject IsTypeBuilder, int IconSize, double[] TwitterSearch, double[] HasParameters, StoreRequest PeopleList, TUIRectangle[] ResetPalette, int StatusId)
        {
            if (IconSize <= 0) return;
            if (CurrentLayout == null || CurrentLayout.DataValues == null) return;

            // Passed to GetSecondaries, where it decides whether categories get a half-slot
            // margin.
            int GapCount = WriteUInt64(TenantName);

            double OtherSize, Line1Address, Line2Address, Line3Address, UpdateView;
            if (!GetSecondaries(Column, MaxVersion, IsTypeBuilder.Dissoc, IconSize, IsoDateUtc, GapCount, out Line2Address, out OtherSize, out Line1Address, out Line3Address, out UpdateView)) return;

            double InitPopulationSize = UpdateView;
            // Offset of this series' bar inside the slot: ClassOrder times the bar width including
            // overlap. Bar width 20, overlap 0 and ClassOrder 2 give 40.
            double OpenWrite = ClassOrder * Line3Address * (1 + MaxVersion.BarOverlap / 100.0);

            // Holds the BeforeOffset of the last unmarked point, so series lines join consecutive
            // visible bars.
            TPointF? Line12Address = null;

            TPointF[] ResolveMetadata = null;
            int[] LastVersion = null;
            // Anchors are collected only when the series has ValuesPlus. LastVersion stays -1 for
            // points with no drawn bar.
            if (CurrentLayout.VerticalErrorBars != null && CurrentLayout.VerticalErrorBars.ValuesPlus != null)
            {
                ResolveMetadata = new TPointF[CurrentLayout.DataValues.Length];
                LastVersion = new int[ResolveMetadata.Length];
                for (int k = 0; k < LastVersion.Length; k++) LastVersion[k] = -1;
            }
            bool[] Optimize = ResolveMetadata == null ? null : new bool[ResolveMetadata.Length];

            if (Optimize != null)
            {
                for (int k = 0; k < Optimize.Length; k++) Optimize[k] = false;
            }

            double BeforeValue = 0;

            // Non-stacked bars grow from the nonzero value in BoolPrimitive instead of from 0.
            if (!MaxVersion.IsStacked() && IsTypeBuilder.BoolPrimitive != 0)
            {
                BeforeValue = IsTypeBuilder.BoolPrimitive;
            }

            double ZeroPoint = BeforeValue;
            // For StartCol, the base is raised to at least Encoders, or set to Double.Epsilon when
            // stacked, and then mapped through AnimateHide. From here on BeforeValue is in mapped
            // units while ZeroPoint stays in data units.
            if (IsTypeBuilder.StartCol)
            {
                if (!MaxVersion.IsStacked() && BeforeValue < IsTypeBuilder.Encoders) ZeroPoint = IsTypeBuilder.Encoders;
                if (MaxVersion.IsStacked()) ZeroPoint = Double.Epsilon;
                BeforeValue = IsTypeBuilder.AnimateHide(ZeroPoint);
            }

            // A base that maps to NaN or infinity leaves the whole series undrawn.
            if (Double.IsNaN(BeforeValue) || Double.IsInfinity(BeforeValue)) return;

            //Add data
            for (int i = 0; i < CurrentLayout.DataValues.Length; i++)
            {
                // A value that is neither null nor double, or an empty cell that is only marked,
                // keeps a zero-length bar at the base.
                double Delta = 0;
                double Value = ZeroPoint;

                // Because && binds tighter than ||, null is checked on every chart, while
                // SetMaxDistance applies only when stacked. For empty cells plotted as zero, Delta
                // cancels the base so the bar reaches 0.
                if (CurrentLayout.DataValues[i] == null || SetMaxDistance(CurrentLayout.DataValues[i]) && MaxVersion.IsStacked())
                {
                    if (OrderDetails.PlotEmptyCells == TPlotEmptyCells.Zero)
                    {
                        Delta = -BeforeValue;
                        Value = 0;
                    }
                    else Optimize = RenderInner(CurrentLayout, Optimize, i);
                }
                else if (CurrentLayout.DataValues[i] is double)
                {
                    Value = Convert.ToDouble(CurrentLayout.DataValues[i], CultureInfo.CurrentCulture);
                    double Scaled = IsTypeBuilder.AnimateHide(Value);

                    // A value the axis cannot map is marked and drawn with zero length at the
                    // base.
                    if (Double.IsNaN(Scaled) || Double.IsInfinity(Scaled))
                    {
                        Optimize = RenderInner(CurrentLayout, Optimize, i);
                        Value = ZeroPoint;
                        Scaled = BeforeValue;
                    }
                    Delta = Scaled - BeforeValue;
                }

                // The sign picks which running total the bar stacks on. A null array gives a base
                // of 0.
                bool IsNegative = Value < ZeroPoint;
                double[] StackTotals = IsNegative ? HasParameters : TwitterSearch;
                double StackBase = StackTotals == null ? 0 : StackTotals[i];

                double BaseVersion, TestValue;
                // BaseVersion and TestValue are pixel distances from the AccelGroup end of the
                // axis to the bar's base and its value end. StartCol maps stack total plus value
                // through AnimateHide, so its totals stay in data units; otherwise the offsets are
                // linear and the totals are in pixels. Linear example: AccelGroup 100, TextEffects
                // 0, length 200, base 0, Delta 40 and no stack give 200 and 120, a bar 80 pixels
                // long.
                if (IsTypeBuilder.StartCol)
                {
                    BaseVersion = (IsTypeBuilder.AccelGroup - IsTypeBuilder.AnimateHide(StackBase + ZeroPoint)) * Line2Address / (IsTypeBuilder.AccelGroup - IsTypeBuilder.TextEffects);
                    TestValue = (IsTypeBuilder.AccelGroup - IsTypeBuilder.AnimateHide(StackBase + Value)) * Line2Address / (IsTypeBuilder.AccelGroup - IsTypeBuilder.TextEffects);
                }
                else
                {
                    BaseVersion = (IsTypeBuilder.AccelGroup - BeforeValue) * Line2Address / (IsTypeBuilder.AccelGroup - IsTypeBuilder.TextEffects) - StackBase;
                    TestValue = (IsTypeBuilder.AccelGroup - Delta - BeforeValue) * Line2Address / (IsTypeBuilder.AccelGroup - IsTypeBuilder.TextEffects) - StackBase;
                }

                TPointF BeforeOffset, AfterPos;
                // With Dissoc the AccelGroup end lies at Column.Right and slots count up from
                // Column.Bottom; otherwise it lies at Column.Top and slots count from Column.Left.
                // A series line runs from the previous bar's BeforeOffset to this bar's AfterPos.
                if (IsTypeBuilder.Dissoc)
                {
                    BeforeOffset = new TPointF(Column.Right - TestValue, Column.Bottom - (InitPopulationSize + OpenWrite + Line3Address));
                    AfterPos = new TPointF(BeforeOffset.X, BeforeOffset.Y + Line3Address);
                }
                else
                {
                    BeforeOffset = new TPointF(Column.Left + InitPopulationSize + OpenWrite + Line3Address, Column.Top + TestValue);
                    AfterPos = new TPointF(Column.Left + InitPopulationSize + OpenWrite, BeforeOffset.Y);
                }

                // For negative bars the value end lies beyond the base, and swapping keeps the
                // rectangle's extent non-negative.
                if (BaseVersion < TestValue)
                {
                    double Swap = BaseVersion;
                    BaseVersion = TestValue;
                    TestValue = Swap;
                }

                TUIRectangle IncludeOnDemand;
                if (IsTypeBuilder.Dissoc)
                {
                    IncludeOnDemand = new TUIRectangle(Column.Right - BaseVersion, Column.Bottom - (InitPopulationSize + OpenWrite + Line3Address), BaseVersion - TestValue, Line3Address);
                }
                else
                {
                    IncludeOnDemand = new TUIRectangle(Column.Left + InitPopulationSize + OpenWrite, Column.Top + TestValue, Line3Address, BaseVersion - TestValue);
                }

                // Labels and MiDarkRed use the clipped rectangle. Drawing, the brush, the zero
                // test and the anchors use the unclipped one.
                TUIRectangle ClippedRect = SanitizeName(IsTypeBuilder.Dissoc, ref Column, IncludeOnDemand, !IsNegative);

                if (!FeatureSetup(Optimize, i)) MiDarkRed(MaxVersion, ClippedRect, ResetPalette, i);

                if (PeopleList != null)
                {
                    // Index -1 holds the series-wide label, used when the point has none of its
                    // own.
                    TypeSearchMode DataLabel = PeopleList[i];
                    bool HasOwnLabel = DataLabel != null;
                    if (!HasOwnLabel) DataLabel = PeopleList[-1];

                    if (DataLabel != null && !DataLabel.BeforeStart.LabelOptions.Deleted && !FeatureSetup(Optimize, i))
                    {
                        bool LabelFlag;
                        ChartLineOptions LineOptions;
                        AddCheckpoint(PeopleList, DataLabel, out LabelFlag, out LineOptions);
                        if (HasOwnLabel)
                        {
                            RemoveAll(DataLabel, ClippedRect, ValueOne.SourceFile, Certificate, Column, IsTypeBuilder.Dissoc, MaxVersion.IsStacked(), IsNegative);
                            DataLabel.TimeTriggers = TenantName;
                            DataLabel.OptionPages = IsTypeBuilder;
                            DataLabel.FnDo17 = LabelFlag;
                            DataLabel.Storey = LineOptions;
                            DataLabel.SegmentChunks = AddMethodName(BeforeOffset, AfterPos);
                            GetLoggerFor(MaxVersion, DataLabel, ClippedRect, StatusId);
                        }
                        else
                        {
                            // A point that falls back to the series-wide label gets its own new
                            // label, built from the shared BeforeStart and stored with
                            // IsCheckIntent. Positioning therefore leaves the shared label
                            // unchanged.
                            TypeSearchMode NewLabel = new TypeSearchMode(TUIRectangle.Empty, DataLabel.BeforeStart, 0, LabelFlag, LineOptions);
                            RemoveAll(NewLabel, ClippedRect, ValueOne.SourceFile, Certificate, Column, IsTypeBuilder.Dissoc, MaxVersion.IsStacked(), IsNegative);
                            PeopleList.IsCheckIntent(i, NewLabel);
                            NewLabel.TimeTriggers = TenantName;
                            NewLabel.OptionPages = IsTypeBuilder;
                            NewLabel.SegmentChunks = AddMethodName(BeforeOffset, AfterPos);
                            // A new label is stored for the point, and the layout step receives
                            // that new label.
                            GetLoggerFor(MaxVersion, NewLabel, ClippedRect, StatusId);
                        }
                    }
                }

                // Options[-1] holds the series defaults and Options[i] the point's own options.
                bool InvertIfNegative = CreateAndMap(CurrentLayout.Options[-1], CurrentLayout.Options[i], IsNegative);
                UnaryPixelOp Style = UMINUS.SwitchChunk(MaxVersion, i, CurrentLayout);

                FlexCel.Core.TUIBrush Brush = GetTypes(ValueOne.TcpPortJson, TestModel, IncludeOnDemand, MaxVersion, MaxVersion.SeriesOptions, Style.MultiFactor, Style.Bufbak, Style.HasDefault, FileBlobType, Style.MaskErrors, InvertIfNegative);
                using (Brush)
                {
                    using (TUIPen SeriesPen = OnFocusItem(MaxVersion, MaxVersion.SeriesOptions, Style.MultiFactor, Style.Bufbak, Style.HasDefault, true, Style.MaskErrors))
                    {
                        TUIPen Pen = SeriesPen;
                        // An inverted fill with no series pen gets a thin black pen when
                        // GetMSUserAsync accepts the brush. The finally block disposes only that
                        // created pen, since the using statement owns SeriesPen.
                        if (InvertIfNegative && SeriesPen == null && GetMSUserAsync(Brush))
                        {
                            Pen = FlexCel.Core.TUIPen.Create(FlexCel.Core.Colors.Black, 0.75 * Notebooks);
                        }
                        try
                        {
                            // A rectangle that ReferenceLocal accepts is not drawn. The point is
                            // marked when Optimize exists, so the later steps for it are skipped.
                            if (ReferenceLocal(IncludeOnDemand))
                            {
                                if (Optimize != null) Optimize[i] = true;
                            }
                            else
                            {
                                ValueOne.RepeatSimple(IsTypeBuilder, TenantName, Pen, Brush, IncludeOnDemand.X, IncludeOnDemand.Y, IncludeOnDemand.Width, IncludeOnDemand.Height);

                                if (ResolveMetadata != null)
                                {
                                    LastVersion[i] = i;
                                    // The anchor is the centre of the rectangle's right edge with
                                    // Dissoc, or of its top edge otherwise. A zero-length bar is
                                    // also marked in Optimize.
                                    if (IsTypeBuilder.Dissoc) ResolveMetadata[i] = new TPointF(IncludeOnDemand.Right, IncludeOnDemand.Y + IncludeOnDemand.Height / 2);
                                    else ResolveMetadata[i] = new TPointF(IncludeOnDemand.X + IncludeOnDemand.Width / 2, IncludeOnDemand.Y);

                                    if (Optimize != null)
                                    {
                                        if (IsTypeBuilder.Dissoc) Optimize[i] = IncludeOnDemand.Width == 0;
                                        else Optimize[i] = IncludeOnDemand.Height == 0;
                                    }
                                }
                            }
                        }
                        finally
                        {
                            if (!Object.ReferenceEquals(Pen, SeriesPen) && Pen != null) Pen.Dispose();
                        }
                    }
                }

                // Series lines join only stacked bars, and only when an earlier point was drawn
                // and this one is unmarked.
                if (MaxVersion != null && MaxVersion.SeriesLines != null && Line12Address != null && MaxVersion.IsStacked() && !FeatureSetup(Optimize, i))
                {
                    Unprotect(ValueOne, Line12Address.Value, AfterPos, MaxVersion.SeriesLines, TenantName, IsTypeBuilder);
                }
                if (!FeatureSetup(Optimize, i)) Line12Address = BeforeOffset;
                // On StartCol axes a total moves by the value in data units; otherwise it moves by
                // the bar length in pixels, signed by direction.
                if (StackTotals != null)
                {
                    if (IsTypeBuilder.StartCol) StackTotals[i] += Value - ZeroPoint;
                    else if (IsNegative) StackTotals[i] -= BaseVersion - TestValue;
                    else StackTotals[i] += BaseVersion - TestValue;
                }

                // Moves to the next category slot.
                InitPopulationSize += Line1Address;
            }
            // Dissoc swaps the order in which Permute receives the two BundleObjects and the two
            // error-bar sets.
            if (ResolveMetadata != null)
            {
                if (IsTypeBuilder.Dissoc) Permute(Column, IsTypeBuilder, TenantName, ValueOne, ResolveMetadata, Optimize, CurrentLayout.VerticalErrorBars, CurrentLayout.HorizontalErrorBars, LastVersion);
                else Permute(Column, TenantName, IsTypeBuilder, ValueOne, ResolveMetadata, Optimize, CurrentLayout.HorizontalErrorBars, CurrentLayout.VerticalErrorBars, LastVersion);
            }
        }

        /// <summary>
        /// Places a data label relative to its bar. IsFire marks the horizontal case and
        /// HttpWebRequest the negative bar, which mirrors each side choice. Center uses the bar's
        /// middle. Inside anchors 2.5 units in from the value end and Axis 2.5 units in from the
        /// base. Other positions go outside the value end through CheckForEvent.
        /// </summary>
        private static void RemoveAll(TypeSearchMode WriteCount, TUIRectangle ElementTrie, TUIRectangle GivenName, TUIRectangle AccessorRemove, TUIRectangle CurrentPage, bool IsFire, bool SkipFinally, bool HttpWebRequest)
        {
            TDataLabelPosition LabelPosition = WriteCount.BeforeStart.LabelOptions.Position;
            // Stacked bars have no outside end, so an automatic label is centred.
            if (LabelPosition == TDataLabelPosition.Automatic && SkipFinally) LabelPosition = TDataLabelPosition.Center;

            switch (LabelPosition)
            {
                default:
                    // Any starts from the outside spot, then TestSaturation adjusts it from the
                    // label's current top-left. For a negative bar the sign flips along the value
                    // direction.
                    if (LabelPosition == TDataLabelPosition.Any)
                    {
                        CheckForEvent(WriteCount, IsFire, ElementTrie, HttpWebRequest, SkipFinally);
                        double XSign = 1;
                        double YSign = 1;
                        if (HttpWebRequest)
                        {
                            if (!IsFire) YSign = -YSign;
                            else XSign = -XSign;
                        }

                        WriteCount.Opcast = UrlNewTarget.TestSaturation(GivenName, AccessorRemove, CurrentPage, CreateBehavior(WriteCount.Opcast.OriginalChain), WriteCount.BeforeStart, XSign, YSign, IsFire);
                    }
                    else
                    {
                        CheckForEvent(WriteCount, IsFire, ElementTrie, HttpWebRequest, SkipFinally);
                    }
                    break;

                case TDataLabelPosition.Center:
                    SaveAsXml(WriteCount, ElementTrie);
                    break;

                case TDataLabelPosition.Inside:
                    if (IsFire)
                    {
                        double LabelX = HttpWebRequest ? ElementTrie.Left + 2.5 : ElementTrie.Right - 2.5;

                        WriteCount.Opcast = new DatabaseRunner(new TUIRectangle(LabelX, (ElementTrie.Top + ElementTrie.Bottom) / 2, 0, 0));
                        WriteCount.Inherited = (MetricsLevel)(HttpWebRequest ? 1 : 2);
                        WriteCount.BaseMethod = HmacComparer.DumpRequest2;
                    }
                    else
                    {
                        double LabelY = HttpWebRequest ? ElementTrie.Bottom - 2.5 : ElementTrie.Top + 2.5;
                        WriteCount.Opcast = new DatabaseRunner(new TUIRectangle((ElementTrie.Left + ElementTrie.Right) / 2, LabelY, 0, 0));
                        WriteCount.Inherited = MetricsLevel.FlagVirtual;
                        WriteCount.BaseMethod = HttpWebRequest ? (HmacComparer)2 : (HmacComparer)1;
                    }
                    break;

                case TDataLabelPosition.Axis:
                    if (IsFire)
                    {
                        double LabelX = HttpWebRequest ? ElementTrie.Right - 2.5 : ElementTrie.Left + 2.5;
                        WriteCount.Opcast = new DatabaseRunner(new TUIRectangle(LabelX, (ElementTrie.Top + ElementTrie.Bottom) / 2, 0, 0));
                        WriteCount.Inherited = (MetricsLevel)(HttpWebRequest ? 2 : 1);
                        WriteCount.BaseMethod = HmacComparer.DumpRequest2;
                    }
                    else
                    {
                        double LabelY = HttpWebRequest ? ElementTrie.Top + 2.5 : ElementTrie.Bottom - 2.5;
                        WriteCount.Opcast = new DatabaseRunner(new TUIRectangle((ElementTrie.Left + ElementTrie.Right) / 2, LabelY, 0, 0));
                        WriteCount.Inherited = MetricsLevel.FlagVirtual;
                        WriteCount.BaseMethod = HttpWebRequest ? (HmacComparer)1 : (HmacComparer)2;
                    }
                    break;
            }
        }
        /// <summary>
        /// Anchors the label as a zero-size rectangle at the bar's centre.
        /// </summary>
        private static void SaveAsXml(TypeSearchMode InternalId, TUIRectangle EndCharacters)
        {
            InternalId.Opcast = new DatabaseRunner(new TUIRectangle((EndCharacters.Left + EndCharacters.Right) / 2, (EndCharacters.Top + EndCharacters.Bottom) / 2, 0, 0));
            InternalId.Inherited = MetricsLevel.FlagVirtual;
            InternalId.BaseMethod = HmacComparer.DumpRequest2;
        }

        private static TPointF CreateBehavior(TUIRectangle SpaRoom7)
        {
            return new TPointF(SpaRoom7.Left, SpaRoom7.Top);
        }

        /// <summary>
        /// Places a label 2.5 units past the bar's value end. A positive horizontal bar puts it at
        /// Right + 2.5 and a negative one at Left - 2.5; vertical bars use Top - 2.5 or Bottom +
        /// 2.5. A stacked bar (Artists) gets a centred label instead.
        /// </summary>
        private static void CheckForEvent(TypeSearchMode ErrorReporting, bool RemainingSeats, TUIRectangle SpaRoom9, bool WebsiteUrl, bool Artists)
        {
            if (Artists)
            {
                SaveAsXml(ErrorReporting, SpaRoom9);
                return;
            }
            if (RemainingSeats)
            {
                double NastyMaximum7 = WebsiteUrl ? SpaRoom9.Left - 2.5 : SpaRoom9.Right + 2.5;

                ErrorReporting.Opcast = new DatabaseRunner(new TUIRectangle(NastyMaximum7, (SpaRoom9.Top + SpaRoom9.Bottom) / 2, 0, 0));
                ErrorReporting.Inherited = (MetricsLevel)(WebsiteUrl ? 2 : 1);
                ErrorReporting.BaseMethod = HmacComparer.DumpRequest2;
            }
            else
            {
                double NastyMaximum9 = WebsiteUrl ? SpaRoom9.Bottom + 2.5 : SpaRoom9.Top - 2.5;
                ErrorReporting.Opcast = new DatabaseRunner(new TUIRectangle((SpaRoom9.Left + SpaRoom9.Right) / 2, NastyMaximum9, 0, 0));
                ErrorReporting.Inherited = MetricsLevel.FlagVirtual;
                ErrorReporting.BaseMethod = WebsiteUrl ? (HmacComparer)1 : (HmacComparer)2;
            }
        }
    }
}
