/*
 * Lays out and paints bar-chart series, their data labels and point markers. DoEncode sets three
 * values on an NLogger: a label step, a clamped Nanoseconds and a gap width. JoinInto draws one
 * series. NestedParens turns the plot rectangle and bar options into category width, bar width and
 * first offset. Each value then becomes a bar rectangle that GetDefault clips, and TablesHeap with
 * ForETag and AddParameters anchors its label. CreateRule receives the collected points at the
 * end. The stack offset arrays and the NamingStyle bounds are changed in place, so results depend
 * on the order in which series are drawn.
 */
using System;
using FlexCel.Core; namespace FlexCel.Render { internal partial class ClassOverrides : LoggedEndpoint {
    /// <summary>
    /// Fills three results on Flags32: MockScheduler, a label step that starts at 1 and is raised
    /// by TruncateAfter until labels in the measured font fit; Nanoseconds, rebuilt by HasBookmark
    /// and then clamped; and StructLayout, derived from the gap space in axis pixels.
    /// </summary>
    void DoEncode(BigDecimalOps DownVotes, NLogger Flags32, ChartSeries[] ClientSample, TUIRectangle TestDataFile) {
        if (Flags32.CacheProvider)
        {
            Flags32.MockScheduler = 1;
            if (Flags32.ColumnEndTime - Flags32.NLogTestUser > 0)
            {
                var axisSize = Flags32.Hashcode ? TestDataFile.Width : TestDataFile.Height;
                var font = DownVotes.SchedulePurge(Flags32.ContextType.Font, RunnerRaw);
                // The measured text height gets 10% headroom and is then scaled by StringPlusNull;
                // each label step must span at least this many pixels.
                var labelHeight = GlobalAlias.TransformLock(DefRangeSym.CreatedTables, font, null).Height * 1.1;
                labelHeight *= StringPlusNull(Flags32);
                // Pixels per unit of the axis range, times OnLoggingIn(JsonData). Example: axis
                // 300, range 0..30 and factor 1 give 10 pixels; with labelHeight 25 the loop keeps
                // going until MockScheduler times 10 reaches 25.
                double stepSize = axisSize / (Flags32.ColumnEndTime - Flags32.NLogTestUser) * TableAttribute.OnLoggingIn(Flags32.JsonData);
                // The stepSize > 0 test stops a zero or negative step from looping forever, since
                // zero times any step stays below labelHeight; otherwise the loop ends only once
                // TruncateAfter has lifted MockScheduler far enough.
                while (stepSize > 0 && stepSize * Flags32.MockScheduler < labelHeight)
                {
                    Flags32.MockScheduler = TruncateAfter(Flags32.MockScheduler);
                }
            }
        }
        // Nanoseconds is rebuilt from NLogTestUser, LinkTo and its own value minus one before
        // TestQRTZNET152 runs, so the clamp applies to the new value.
        Flags32.Nanoseconds = TableAttribute.HasBookmark(Flags32.NLogTestUser, Flags32.LinkTo, (int)Flags32.Nanoseconds - 1, EmptyStream.OptionsDates1904);

        TestQRTZNET152(Flags32);

        if (Flags32.ColumnEndTime <= Flags32.NLogTestUser)//min and max the same or negative range
        {
            // With an empty or inverted range no gap width is derived.
            Flags32.StructLayout = 0;
        }
        else
        {
            var clPlotEmpty = EmptyLineLoose(Flags32);
            var clWidth = Flags32.Hashcode ? TestDataFile.Width : TestDataFile.Height;
            var gapSpace = clPlotEmpty * TableAttribute.OnLoggingIn(Flags32.LinkTo);
            // Pixels per axis unit, with the gap space counted as extra units. Example: width 300,
            // range 0..4, EmptyLineLoose 1 and factor 2 give gapSpace 2, rulerlen 300 / 6 = 50 and
            // StructLayout 50 * 2 / 2 = 50.
            var rulerlen = clWidth / (Flags32.ColumnEndTime - Flags32.NLogTestUser + gapSpace);
            var clMinWidth = rulerlen * gapSpace / 2;
            Flags32.StructLayout = clMinWidth;
        }
    }

    /// <summary>
    /// Clamps Payload.Nanoseconds into NLogTestUser..ColumnEndTime, first forcing it to
    /// ColumnEndTime when ColonAssign is set. The lower clamp runs last, so when NLogTestUser
    /// exceeds ColumnEndTime the result is NLogTestUser. Example: range 0..10 turns 12 into 10 and
    /// -3 into 0.
    /// </summary>
    static void TestQRTZNET152(NLogger Payload) {
        if (Payload.ColonAssign) Payload.Nanoseconds = Payload.ColumnEndTime;

        if (Payload.Nanoseconds > Payload.ColumnEndTime) Payload.Nanoseconds = Payload.ColumnEndTime;
        if (Payload.Nanoseconds < Payload.NLogTestUser) Payload.Nanoseconds = Payload.NLogTestUser;
    }

    /// <summary>
    /// Derives bar geometry from the plot rectangle. ThreadCount gets Height when Version2 is set
    /// and Width otherwise, and HttpNotFound gets the other side. PrivateData is one category's
    /// width, Verify the bar width and Models the offset of the first bar. Returns false, with both
    /// zeroed, when gap and overlap leave no positive width.
    /// </summary>
    static bool NestedParens
 (TUIRectangle AllFoldings, TBarChartOptions EmptyMember, bool Version2, int Ruleset, int Unlucky, int HasReturnLabel, out double HttpNotFound, out double ThreadCount,
out double PrivateData,
out double Verify, out double Models) {
        ThreadCount = Version2 ? AllFoldings.Height : AllFoldings.Width;
        HttpNotFound = Version2 ? AllFoldings.Width : AllFoldings.Height;
        // ThreadCount is split among Ruleset slots when HasReturnLabel is 1, or Ruleset - 1 slots
        // when it is 0. Example: length 400 with 4 categories gives 100, or 400 / 3 ≈ 133.3.
        PrivateData = ThreadCount / (Ruleset - (1 - HasReturnLabel));
        // Category width in bar units: the gap plus each bar, less one overlap because the last
        // bar has no neighbour. Example: gap 150, 2 series, overlap -20 (percent) gives 1.5 + 1.6 + 0.2 =
        // 3.3 bar widths.
        double totalWidth = EmptyMember.CategoriesGap / 100.0 + Unlucky * (1 + EmptyMember.BarOverlap / 100.0) - EmptyMember.BarOverlap / 100.0;
        // A zero or negative total, from a large overlap with a small gap, would give an infinite
        // or negative bar width; the caller draws nothing for the series.
        if (totalWidth <= 0) {
            Verify = 0;
            Models = 0;
            return false;
        }
        Verify = PrivateData / totalWidth;
        // The first bar starts half a gap into the category. Continuing the example above,
        // category 100 and 3.3 bar widths give a bar of about 30.3 and an offset of about 30.3 *
        // 1.5 / 2 ≈ 22.7.
        Models = Verify * EmptyMember.CategoriesGap / 100.0 / 2;
        // With HasReturnLabel 0 the offset moves back half a category, 22.7 - 50 = -27.3, so the
        // first group begins before the axis start.
        if (HasReturnLabel == 0) Models = Models - PrivateData / 2;
        return true;
    }

    /// <summary>
    /// Anchors the label of one bar rectangle, InMemorySize, by setting NistTypeUri (a zero-size
    /// rectangle), Visitor and SwitchProxy. JoinInto passes horizontal orientation as
    /// ResolvedLinkTo, stacking as ExplainEndKey and a bar below the base as LongCaption. Inside
    /// sets the anchor 2.5 units inside the bar's value end and Axis 2.5 inside its base end. Other
    /// positions go to ForETag, and Any is then moved further by GradientType.AppendToLog.
    /// </summary>
    static void TablesHeap
(DockGroupType SpacePaths, TUIRectangle InMemorySize, TUIRectangle FieldsToSend, TUIRectangle Editor, TUIRectangle OPIdentifier, bool ResolvedLinkTo, bool ExplainEndKey, bool LongCaption) {
        TDataLabelPosition position = SpacePaths.StateInEquals.LabelOptions.Position;
        // Automatic becomes Center only for stacked bars; for other bars Automatic reaches the
        // default branch and ForETag.
        if (position == TDataLabelPosition.Automatic & ExplainEndKey) position = TDataLabelPosition.Center;

        switch (position) {
            case TDataLabelPosition.Center:
                AddParameters(SpacePaths, InMemorySize);
                break;

            case TDataLabelPosition.Inside:
                double insideX;

                if (ResolvedLinkTo) {
                    insideX = LongCaption ? InMemorySize.Left + 2.5 : InMemorySize.Right - 2.5;
                    SpacePaths.NistTypeUri = new ScriptBundle(new TUIRectangle(insideX, (InMemorySize.Top + InMemorySize.Bottom) / 2, 0, 0));
                    SpacePaths.Visitor = LongCaption ? FakeRegistry.Left : FakeRegistry.Right;
                    SpacePaths.SwitchProxy = _Child.NoAction;
                }
                else {
                    double insideY = LongCaption ? InMemorySize.Bottom - 2.5 : InMemorySize.Top + 2.5;
                    SpacePaths.NistTypeUri = new ScriptBundle(new TUIRectangle((InMemorySize.Left + InMemorySize.Right) / 2, insideY, 0, 0));
                    SpacePaths.Visitor = FakeRegistry.Writable;
                    SpacePaths.SwitchProxy = LongCaption ? _Child.Bottom : _Child.Top;
                }

                break;

            case TDataLabelPosition.Axis:
                double axisX;

                if (ResolvedLinkTo) {
                    axisX = !LongCaption ? InMemorySize.Left + 2.5 : InMemorySize.Right - 2.5;
                    SpacePaths.NistTypeUri = new ScriptBundle(new TUIRectangle(axisX, (InMemorySize.Top + InMemorySize.Bottom) / 2, 0, 0));
                    SpacePaths.Visitor = LongCaption ? FakeRegistry.Right : FakeRegistry.Left;
                    SpacePaths.SwitchProxy = _Child.NoAction;
                }
                else {
                    double axisY = LongCaption ? InMemorySize.Top + 2.5 : InMemorySize.Bottom - 2.5;
                    SpacePaths.NistTypeUri = new ScriptBundle(new TUIRectangle((InMemorySize.Left + InMemorySize.Right) / 2, axisY, 0, 0));
                    SpacePaths.Visitor = FakeRegistry.Writable;
                    SpacePaths.SwitchProxy = LongCaption ? _Child.Top : _Child.Bottom;
                }

                break;
            default:
                ForETag(SpacePaths, ResolvedLinkTo, InMemorySize, LongCaption, ExplainEndKey);
                // Only Any is adjusted further. The search direction flips on the value axis for
                // bars below the base (X for horizontal, Y for vertical), and AppendToLog starts
                // from the top-left of the anchor ForETag has just set.
                if (position == TDataLabelPosition.Any) {
                    double dirX = 1;
                    double dirY = 1;
                    if (LongCaption) {
                        if (ResolvedLinkTo) dirX = -dirX;
                        else dirY = -dirY;
                    }
                    SpacePaths.NistTypeUri = GradientType.AppendToLog(FieldsToSend, Editor, OPIdentifier, TestFetchDBRef(SpacePaths.NistTypeUri.ImageFileName), SpacePaths.StateInEquals, dirX, dirY, ResolvedLinkTo);
                }
                break;
        }
    }

    /// <summary>
    /// Centres a zero-size anchor in Highlight. Used for Center labels and for every stacked bar
    /// that reaches ForETag.
    /// </summary>
    static void AddParameters(DockGroupType OhlohUser, TUIRectangle Highlight) {
        OhlohUser.NistTypeUri = new ScriptBundle(new TUIRectangle((Highlight.Left + Highlight.Right) / 2, (Highlight.Top + Highlight.Bottom) / 2, 0, 0));
        OhlohUser.Visitor = FakeRegistry.Writable;
        OhlohUser.SwitchProxy = _Child.NoAction;
    }

    /// <summary>
    /// Top-left corner of Rulers, used as the starting point for the Any label search.
    /// </summary>
    static TPointF TestFetchDBRef(TUIRectangle Rulers) {
        return new TPointF(Rulers.Left, Rulers.Top);
    }

    /// <summary>
    /// Sets the label anchor 2.5 units outside the bar's value end, or centres it when IsoDateLocal
    /// (stacked) is set. FilterString selects horizontal bars and ErrorException bars below the
    /// base; both change the side and the alignment. Example: a positive vertical bar with Top 40
    /// gets its anchor at Y 37.5 with SwitchProxy Bottom.
    /// </summary>
    static void ForETag
(DockGroupType DatabaseReset, bool FilterString, TUIRectangle Localities, bool ErrorException, bool IsoDateLocal) {
        if (IsoDateLocal) {
            AddParameters(DatabaseReset, Localities);
            return;
        }
        double left;

        if (FilterString) {
            left = ErrorException ? Localities.Left - 2.5 : Localities.Right + 2.5;
            DatabaseReset.NistTypeUri = new ScriptBundle(new TUIRectangle(left, (Localities.Top + Localities.Bottom) / 2, 0, 0));
            DatabaseReset.Visitor = ErrorException ? FakeRegistry.Right : FakeRegistry.Left;
            DatabaseReset.SwitchProxy = _Child.NoAction;
        }
        else {
            double top = ErrorException ? Localities.Bottom + 2.5 : Localities.Top - 2.5;
            DatabaseReset.NistTypeUri = new ScriptBundle(new TUIRectangle((Localities.Left + Localities.Right) / 2, top, 0, 0));
            DatabaseReset.Visitor = FakeRegistry.Writable;
            DatabaseReset.SwitchProxy = ErrorException ? _Child.Top : _Child.Bottom;
        }
    }

    /// <summary>
    /// Draws each data value of one series, DefaultMessage, shifted by series index IsDocumentType
    /// among Values3 series, in plot rectangle InvalidEmail with widths sized for IsSubClass
    /// categories. Value2 and Geolocation hold per-category stack offsets for bars above and below
    /// the base. They are changed in place, so later series stack on earlier ones. Each point is
    /// turned into a bar, clipped for labels and stacked bounds, labelled, filled and outlined, and
    /// recorded for the error bars drawn at the end.
    /// </summary>
    void JoinInto
(ExcelChart TrimWhiteSpace, ChartSeries DefaultMessage, int IsDocumentType, int Values3, DynamicLoader PromptText, TUIRectangle Executor, TUIRectangle InvalidEmail,
TBarChartOptions FieldType,
NLogger Capabilities, NLogger TypeFullName, int IsSubClass, double[] Value2, double[] Geolocation, FloorFunction Managed, TUIRectangle[]
NamingStyle, int BeginCount) {
        if (IsSubClass <= 0) return;
        if (DefaultMessage == null || DefaultMessage.DataValues == null) return;
        // The result goes to NestedParens as HasReturnLabel, choosing between N and N - 1 category
        // slots.
        int gapCount = EmptyLineLoose(Capabilities);
        double categoryAxisLength;
        double valueAxisLength;
        double categoryWidth;
        double barWidth;
        double firstOffset;
        // The out values arrive in NestedParens' order: value-axis length, category-axis length,
        // category width, bar width, first offset.
        if (!NestedParens(InvalidEmail, FieldType, TypeFullName.Hashcode, IsSubClass, Values3, gapCount, out valueAxisLength, out categoryAxisLength, out categoryWidth, out barWidth, out firstOffset)) return;
        double offset = firstOffset;
        // Each earlier series moves this one by one bar plus its overlap. Example: series 2, bar
        // 10, overlap -50 gives 2 * 10 * 0.5 = 10.
        double seriesOffset = IsDocumentType * barWidth * (1 + FieldType.BarOverlap / 100.0);
        TPointF? lastPoint = new TPointF?();
        TPointF[] points = null;
        int[] pointIndexes = null;
        // Points are kept only when the series has vertical error bars with plus values; -1 in
        // pointIndexes marks a point that produced no drawn bar.
        if (DefaultMessage.VerticalErrorBars != null && DefaultMessage.VerticalErrorBars.ValuesPlus != null) {
            points = new TPointF[DefaultMessage.DataValues.Length];
            pointIndexes = new int[points.Length];
            for (int index = 0; index < pointIndexes.Length; index++) pointIndexes[index] = -1;
        }
        bool[] skipped = points == null ? null : new bool[points.Length];
        // Every point starts as live and is marked skipped when it is empty, cannot be mapped, or
        // its bar is drawn with zero length.
        if (skipped != null) for (int index = 0; index < skipped.Length; index++) skipped[index] = false;
        double baseValue = 0;
        // Non-stacked bars grow from Nanoseconds when it is non-zero; stacked bars start from 0
        // before the DeleteRoles adjustment.
        if (!FieldType.IsStacked() && TypeFullName.Nanoseconds != 0) baseValue = TypeFullName.Nanoseconds;
        double baseRaw = baseValue;
        // In DeleteRoles mode values go through SetDropDups before being mapped to pixels. The raw
        // base is raised to NLogTestUser for non-stacked bars, and stacked bars use
        // double.Epsilon, the smallest positive double, instead of zero.
        if (TypeFullName.DeleteRoles) {
            if (!FieldType.IsStacked() && baseValue < TypeFullName.NLogTestUser) baseRaw = TypeFullName.NLogTestUser;
            if (FieldType.IsStacked()) baseRaw = double.Epsilon;
            baseValue = TypeFullName.SetDropDups(baseRaw);
        }
        // A base that maps to NaN or infinity would make every bar coordinate non-finite, so the
        // series is abandoned.
        if (double.IsNaN(baseValue) || double.IsInfinity(baseValue)) return;
        for (int i = 0; i < DefaultMessage.DataValues.Length; i++) {
            double delta = 0;
            double value = baseRaw;
            // Null values count as empty, and so do values SetRawPosition flags, but only in
            // stacked charts, since && binds tighter than ||. With PlotEmptyCells Zero the bar
            // runs from the base to zero. Otherwise the point is marked skipped and keeps delta 0,
            // a zero-length bar.
            if (DefaultMessage.DataValues[i] == null || SetRawPosition(DefaultMessage.DataValues[i]) && FieldType.IsStacked()) {
                if (TrimWhiteSpace.PlotEmptyCells == TPlotEmptyCells.Zero) {
                    delta = -baseValue;
                    value = 0;
                }
                else
                    skipped = DoubleQuotes(DefaultMessage, skipped, i);
            }
            else if (DefaultMessage.DataValues[i] is double) {
                value = Convert.ToDouble(DefaultMessage.DataValues[i], System.Globalization.CultureInfo.CurrentCulture);
                double scaledValue = TypeFullName.SetDropDups(value);
                // A value SetDropDups cannot map to a finite number is skipped and reset to the
                // base, giving delta 0.
                if (double.IsNaN(scaledValue) || double.IsInfinity(scaledValue)) {
                    skipped = DoubleQuotes(DefaultMessage, skipped, i);
                    value = baseRaw;
                    scaledValue = baseValue;
                }
                delta = scaledValue - baseValue;
            }
            // Values that are neither null nor double keep delta 0 and value baseRaw, a
            // zero-length bar that is not marked skipped. A value below the raw base uses the
            // Geolocation offsets and others use Value2, so the two stacks grow apart.
            bool negative = value < baseRaw;
            double[] stackOffsets = negative ? Geolocation : Value2;
            double stackOffset = stackOffsets == null ? 0 : stackOffsets[i];
            double start;
            double end;
            if (TypeFullName.DeleteRoles) {
                // Here the stack offset is in raw value units and is added before SetDropDups.
                // Positions are measured from MapBsonArrayTo along the value axis and scaled by
                // valueAxisLength over the transformed range.
                start = (TypeFullName.MapBsonArrayTo - TypeFullName.SetDropDups(stackOffset + baseRaw)) * valueAxisLength / (TypeFullName.MapBsonArrayTo - TypeFullName.Descendents);
                end = (TypeFullName.MapBsonArrayTo - TypeFullName.SetDropDups(stackOffset + value)) * valueAxisLength / (TypeFullName.MapBsonArrayTo - TypeFullName.Descendents);
            }
            else {
                // In linear mode the stack offset is already in pixels and is subtracted after
                // scaling. Example: MapBsonArrayTo 100, Descendents 0, length 200, base 0, delta
                // 30 and stackOffset 0 give start 200 and end 140; with stackOffset 40 they become
                // 160 and 100.
                start = (TypeFullName.MapBsonArrayTo - baseValue) * valueAxisLength / (TypeFullName.MapBsonArrayTo - TypeFullName.Descendents) - stackOffset;
                end = (TypeFullName.MapBsonArrayTo - delta - baseValue) * valueAxisLength / (TypeFullName.MapBsonArrayTo - TypeFullName.Descendents) - stackOffset;
            }

            TPointF barEnd;
            TPointF topLeft;

            // barEnd and topLeft are the two corners at the value end of the bar. They are taken
            // before the swap below, so they follow end even for negative bars. Their midpoint
            // becomes the label's IdCounter, and barEnd starts the next series line.
            if (TypeFullName.Hashcode) {
                barEnd = new TPointF(InvalidEmail.Right - end, InvalidEmail.Bottom - (offset + seriesOffset + barWidth));
                topLeft = new TPointF(barEnd.X, barEnd.Y + barWidth);
            }
            else {
                barEnd = new TPointF(InvalidEmail.Left + offset + seriesOffset + barWidth, InvalidEmail.Top + end);
                topLeft = new TPointF(InvalidEmail.Left + offset + seriesOffset, barEnd.Y);
            }

            // For negative bars end lies past start; the swap keeps start - end non-negative,
            // since it is used as the rectangle's length.
            if (start < end) {
                double tmp = start;
                start = end;
                end = tmp;
            }

            TUIRectangle barRect;

            if (TypeFullName.Hashcode) {
                barRect = new TUIRectangle(InvalidEmail.Right - start, InvalidEmail.Bottom - (offset + seriesOffset + barWidth), start - end, barWidth);
            }
            else {
                barRect = new TUIRectangle(InvalidEmail.Left + offset + seriesOffset, InvalidEmail.Top + end, barWidth, start - end);
            }

            // The clipped rectangle feeds labels and stacked bounds, while the unclipped barRect
            // is what gets filled and used for error-bar points.
            TUIRectangle clippedRect = GetDefault(TypeFullName.Hashcode, ref InvalidEmail, barRect, !negative);
            // Skipped points add nothing to NamingStyle.
            if (!LoggedCatch(skipped, i)) ValuesEquals(FieldType, clippedRect, NamingStyle, i);

            if (Managed != null) {
                // Managed[i] is a label set for this point, and Managed[-1] holds the series
                // default. When the point has none, the default is copied into a new label stored
                // at i.
                DockGroupType label = Managed[i];
                bool ownLabel = label != null;
                if (!ownLabel) label = Managed[-1];
                // Deleted labels and skipped points get no label.
                if (label != null && !label.StateInEquals.LabelOptions.Deleted && !LoggedCatch(skipped, i)) {
                    CreateArgNames(Managed, label, out var lineFlag, out var lineOptions);
                    // An existing label keeps its object and has its line settings overwritten; a
                    // new one receives them through the constructor.
                    if (ownLabel) {
                        TablesHeap(label, clippedRect, PromptText.MasterColumn, Executor, InvalidEmail, TypeFullName.Hashcode, FieldType.IsStacked(), negative);
                        label.FIsParam = Capabilities;
                        label.MsilMetaData = TypeFullName;
                        label.OldBinary = lineFlag;
                        label.InlineKeyword = lineOptions;
                        label.IdCounter = EvaluateAs(barEnd, topLeft);
                        ActiveBuffer3(FieldType, label, clippedRect, BeginCount);
                    }
                    else {
                        var newLabel = new DockGroupType(TUIRectangle.Empty, label.StateInEquals, 0, lineFlag, lineOptions);
                        TablesHeap(newLabel, clippedRect, PromptText.MasterColumn, Executor, InvalidEmail, TypeFullName.Hashcode, FieldType.IsStacked(), negative);
                        Managed.WriteIntFixed(i, newLabel);
                        newLabel.FIsParam = Capabilities;
                        newLabel.MsilMetaData = TypeFullName;
                        newLabel.IdCounter = EvaluateAs(barEnd, topLeft);
                        ActiveBuffer3(FieldType, newLabel, clippedRect, BeginCount);
                    }
                }
            }

            // invert comes from OnPause, given the series default options, this point's options
            // and the sign, and is passed on to the fill brush.
            bool invert = OnPause(DefaultMessage.Options[-1], DefaultMessage.Options[i], negative);
            Native32 backColor = Isflat32.FindCombiner(FieldType, i, DefaultMessage);
            using (TUIBrush fill = PostJson(PromptText.Syncpoint, EmptyStream, barRect, FieldType, FieldType.SeriesOptions, backColor.CaptionText, backColor.ClassProps, backColor.ModifierNone, CurrentHi, backColor.ProgramStart, invert)) {
                using (TUIPen outline = ValidateSecret(FieldType, FieldType.SeriesOptions, backColor.CaptionText, backColor.ClassProps, backColor.ModifierNone, true, backColor.ProgramStart)) {
                    TUIPen pen = outline;
                    // An inverted bar with no outline whose fill is missing, empty or white gets a
                    // temporary black pen 0.75 * RunnerRaw wide. The finally block disposes only
                    // that pen, never the outline owned by the using.
                    if (invert && outline == null && FillType(fill)) pen = TUIPen.Create(Colors.Black, 0.75 * RunnerRaw);
                    try {
                        // A rectangle with any non-finite edge is not drawn, and when the skip
                        // array exists its point is marked skipped, so error bars and series lines
                        // leave it out.
                        if (GetXML(barRect)) {
                            if (skipped != null) {
                                skipped[i] = true;
                            }
                        }
                        else {
                            PromptText.RemoveApiKey(TypeFullName, Capabilities, pen, fill, barRect.X, barRect.Y, barRect.Width, barRect.Height);
                            // The error-bar point is the middle of the right edge for horizontal
                            // bars and the middle of the top edge for vertical ones.
                            if (points != null) {
                                pointIndexes[i] = i;
                                if (TypeFullName.Hashcode)
                                    points[i] = new TPointF(barRect.Right, barRect.Y + barRect.Height / 2);
                                else
                                    points[i] = new TPointF(barRect.X + barRect.Width / 2, barRect.Y);
                                // This overwrites any earlier mark: a drawn bar counts as skipped
                                // only when its length is zero.
                                if (skipped != null) {
                                    if (TypeFullName.Hashcode)
                                        skipped[i] = barRect.Width == 0;
                                    else
                                        skipped[i] = barRect.Height == 0;
                                }
                            }
                        }
                    }
                    finally {
                        if (!ReferenceEquals(pen, outline) && pen != null) pen.Dispose();
                    }
                }
                // Series lines join stacked bars, from the previous drawn bar's barEnd to this
                // bar's topLeft. lastPoint moves only past drawn points, so after a skipped point
                // the line continues from the last drawn one.
                if (FieldType != null && FieldType.SeriesLines != null && lastPoint.HasValue && FieldType.IsStacked() && !LoggedCatch(skipped, i))
                    DropsDatabase(PromptText, lastPoint.Value, topLeft, FieldType.SeriesLines, Capabilities, TypeFullName);
                if (!LoggedCatch(skipped, i)) lastPoint = barEnd;
                // Offsets accumulate in the unit each mode reads back: raw value above the base in
                // DeleteRoles mode, pixels otherwise, with pixels subtracted for bars below the
                // base.
                if (stackOffsets != null) {
                    if (TypeFullName.DeleteRoles) {
                        stackOffsets[i] += value - baseRaw;
                    }
                    else {
                        if (negative)
                            stackOffsets[i] -= start - end;
                        else
                            stackOffsets[i] += start - end;
                    }
                }
                // The category offset advances once per data value, skipped ones included, so each
                // bar keeps its category slot.
                offset += categoryWidth;
            }
        }

        if (points == null) return;

        // For horizontal bars the two axes and the two error-bar sets are passed to CreateRule in
        // the reverse order from vertical bars.
        if (TypeFullName.Hashcode)
        {
            CreateRule(InvalidEmail, TypeFullName, Capabilities, PromptText, points, skipped, DefaultMessage.VerticalErrorBars, DefaultMessage.HorizontalErrorBars, pointIndexes);
        }
        else
        {
            CreateRule(InvalidEmail, Capabilities, TypeFullName, PromptText, points, skipped, DefaultMessage.HorizontalErrorBars, DefaultMessage.VerticalErrorBars, pointIndexes);
        }
    }

    /// <summary>
    /// Copies the clipped bar rectangle, the stacked flag and CssRule onto a label after it has
    /// been placed.
    /// </summary>
    static void ActiveBuffer3(TBarChartOptions FormId, DockGroupType StaticProperty, TUIRectangle LastWarning, int CssRule) {
        StaticProperty.ServerInstance = LastWarning;
        StaticProperty.StaticField = FormId.IsStacked();
        StaticProperty.InsertColumns = CssRule;
    }

    /// <summary>
    /// Grows Bipart[ArrayProperty] to cover BuiltInClient, for stacked charts only, and ignores
    /// indexes out of range. Entries hold Left, Top, Right and Bottom in the X, Y, Width and Height
    /// fields, and TUIRectangle.Empty marks an unused slot. Example: (10, 20, w 5, h 30) is stored
    /// as 10, 20, 15, 50; adding (12, 5, w 5, h 15) raises Width to 17 and lowers Y to 5.
    /// </summary>
    static void ValuesEquals(TBarChartOptions SitePrecedence, TUIRectangle BuiltInClient, TUIRectangle[] Bipart, int ArrayProperty) {
        if (SitePrecedence.IsStacked() && ArrayProperty >= 0 && ArrayProperty < Bipart.Length) {
            if (Bipart[ArrayProperty] == TUIRectangle.Empty) {
                Bipart[ArrayProperty] = new TUIRectangle(BuiltInClient.X, BuiltInClient.Y, BuiltInClient.Right, BuiltInClient.Bottom);
                return;
            }

            if (BuiltInClient.Left < Bipart[ArrayProperty].Left) Bipart[ArrayProperty].X = BuiltInClient.X;
            if (BuiltInClient.Right > Bipart[ArrayProperty].Width) Bipart[ArrayProperty].Width = BuiltInClient.Right;
            if (BuiltInClient.Top < Bipart[ArrayProperty].Top) Bipart[ArrayProperty].Y = BuiltInClient.Y;
            if (BuiltInClient.Bottom > Bipart[ArrayProperty].Height) Bipart[ArrayProperty].Height = BuiltInClient.Bottom;
        }
    }

    /// <summary>
    /// Midpoint of two points; for a bar's barEnd and topLeft it is the middle of the bar's
    /// value-end edge.
    /// </summary>
    TPointF EvaluateAs(TPointF IsPartialOnly, TPointF InnerException) {
        return new TPointF((IsPartialOnly.X + InnerException.X) / 2, (IsPartialOnly.Y + InnerException.Y) / 2);
    }

    /// <summary>
    /// Marks index SpaRoom3 as skipped and creates the array, sized to the series' DataValues, when
    /// it is null. Callers must keep the returned array, because a null argument is replaced by a
    /// new one. Indexes past the end are ignored.
    /// </summary>
    static bool[] DoubleQuotes(ChartSeries Rollovers, bool[] FauxPrefixPath, int SpaRoom3) {
        if (FauxPrefixPath == null) FauxPrefixPath = new bool[Rollovers.DataValues.Length];
        if (SpaRoom3 < FauxPrefixPath.Length) FauxPrefixPath[SpaRoom3] = true;
        return FauxPrefixPath;
    }

    /// <summary>
    /// A null array or an index past its end counts as not skipped.
    /// </summary>
    bool LoggedCatch(bool[] Humidity, int RefreshToken) { if (Humidity == null || RefreshToken >= Humidity.Length) return false; return Humidity[RefreshToken]; }

    /// <summary>
    /// True when any edge is NaN or infinite; JoinInto then draws nothing for that bar.
    /// </summary>
    bool GetXML(TUIRectangle Greeting) {
        if (double.IsNaN(Greeting.Top) || double.IsInfinity(Greeting.Top)) return true;
        if (double.IsNaN(Greeting.Bottom) || double.IsInfinity(Greeting.Bottom)) return true;
        if (double.IsNaN(Greeting.Left) || double.IsInfinity(Greeting.Left)) return true;
        if (double.IsNaN(Greeting.Right) || double.IsInfinity(Greeting.Right)) return true;
        return false;
    }

    /// <summary>
    /// True for no brush, for a solid brush with an empty color, or for a solid brush whose RGB
    /// bits are all set, whatever its alpha; ARGB 0x80FFFFFF gives true. Other brush types give
    /// false.
    /// </summary>
    bool FillType(TUIBrush LongPrimitive) {
        if (LongPrimitive == null) return true;
        var sb = LongPrimitive as TUISolidBrush;
        if (sb == null) return false;
        if (!sb.Color.IsEmpty) return (sb.Color.ToArgb() & 0xffffff) == 0xffffff;
        return true;
    }

    /// <summary>
    /// Trims a bar on one edge of Synthesized. Horizontal bars use the Right edge when Journal is
    /// false and the Left edge when it is true; vertical bars use the Bottom edge when true and the
    /// Top edge when false. Only a bar that straddles that edge is trimmed, and one wholly outside
    /// comes back unchanged. Example: vertical, Journal false, Top 50 and a bar at Y 30 with height
    /// 40 give Y 50 and height 20.
    /// </summary>
    static TUIRectangle GetDefault(bool SpriteImage, ref TUIRectangle Synthesized, TUIRectangle Routes, bool Journal) {
        var rect = Routes;
        if (SpriteImage)//horizontal
        {
            if (!Journal && rect.Right > Synthesized.Right && rect.Left < Synthesized.Right)
                rect.Width = Synthesized.Right - rect.Left;

            if (Journal && rect.Left < Synthesized.Left && rect.Right > Synthesized.Left) {
                rect.Width = Routes.Right - Synthesized.Left;
                rect.X = Synthesized.Left;
            }
        }
        else {
            if (Journal && rect.Bottom > Synthesized.Bottom && rect.Top < Synthesized.Bottom)
                rect.Height = Synthesized.Bottom - rect.Top;

            if (!Journal && rect.Top < Synthesized.Top && rect.Bottom > Synthesized.Top) {
                rect.Height = Routes.Bottom - Synthesized.Top;
                rect.Y = Synthesized.Top;
            }
        }
        return rect;
    }

    /// <summary>
    /// Draws one marker of type UserInfo centred on AsBsonMinKey, with pen TypeCharacter and brush
    /// NotAString. size is half the marker's extent, RequestEmail / 40, so 200 gives a 10-by-10
    /// square. Plus, Star and X first pass only the brush over that square, then draw their lines.
    /// Circle is drawn again with Orientation as brush and no pen when Orientation is given. Image
    /// uses the texture brush's image, sized by ForeignKeys, or by the image when either side is
    /// zero, then scaled by ConsumerKey. With any other brush, Image draws nothing.
    /// </summary>
    internal static void TestUnixEpoch
(DynamicLoader ClientPassword, TPointF AsBsonMinKey, double RequestEmail, TChartMarkerType UserInfo, TUISize ForeignKeys, TUIPen TypeCharacter, TUIBrush NotAString,
TUIBrush Orientation,
NLogger SourceVersion, NLogger SearchTexts, double ConsumerKey) {
        if (UserInfo == TChartMarkerType.None) return;
        double size = RequestEmail / 40;
        switch (UserInfo) {
            case TChartMarkerType.Circle:
                var points1 = LastWritten.TestEmpty(AsBsonMinKey.X, AsBsonMinKey.Y, size, size, 0, 0, 2 * Math.PI);
                ClientPassword.CreateModel(SourceVersion, SearchTexts, TypeCharacter, NotAString, points1, true);
                if (Orientation != null)
                    ClientPassword.CreateModel(SourceVersion, SearchTexts, null, Orientation, points1, true);
                return;

            case TChartMarkerType.Diamond:
                var points2 = new TPointF[4];
                points2[0] = new TPointF(AsBsonMinKey.X - size, AsBsonMinKey.Y);
                points2[1] = new TPointF(AsBsonMinKey.X, AsBsonMinKey.Y + size);
                points2[2] = new TPointF(AsBsonMinKey.X + size, AsBsonMinKey.Y);
                points2[3] = new TPointF(AsBsonMinKey.X, AsBsonMinKey.Y - size);
                ClientPassword.ReadCallSite(SourceVersion, SearchTexts, TypeCharacter, NotAString, points2);
                return;

            case TChartMarkerType.DowJones:
                ClientPassword.TaggedError(SourceVersion, SearchTexts, TypeCharacter, AsBsonMinKey.X, AsBsonMinKey.Y, AsBsonMinKey.X + size, AsBsonMinKey.Y);
                return;

            case TChartMarkerType.Plus:
                ClientPassword.RouteCache(SourceVersion, SearchTexts, NotAString, AsBsonMinKey.X - size, AsBsonMinKey.Y - size, 2 * size, 2 * size);
                ClientPassword.TaggedError(SourceVersion, SearchTexts, TypeCharacter, AsBsonMinKey.X, AsBsonMinKey.Y - size, AsBsonMinKey.X, AsBsonMinKey.Y + size);
                ClientPassword.TaggedError(SourceVersion, SearchTexts, TypeCharacter, AsBsonMinKey.X - size, AsBsonMinKey.Y, AsBsonMinKey.X + size, AsBsonMinKey.Y);
                return;

            case TChartMarkerType.Square:
                ClientPassword.RemoveApiKey(SourceVersion, SearchTexts, TypeCharacter, NotAString, AsBsonMinKey.X - size, AsBsonMinKey.Y - size, 2 * size, 2 * size);
                return;

            case TChartMarkerType.StandardDeviation:
                ClientPassword.TaggedError
                    (SourceVersion, SearchTexts, TypeCharacter, AsBsonMinKey.X - size, AsBsonMinKey.Y, AsBsonMinKey.X + size, AsBsonMinKey.Y);
                return;

            case TChartMarkerType.Star:
                ClientPassword.RouteCache(SourceVersion, SearchTexts, NotAString, AsBsonMinKey.X - size, AsBsonMinKey.Y - size, 2 * size, 2 * size);
                ClientPassword.TaggedError(SourceVersion, SearchTexts, TypeCharacter, AsBsonMinKey.X, AsBsonMinKey.Y - size, AsBsonMinKey.X, AsBsonMinKey.Y + size);
                ClientPassword.TaggedError(SourceVersion, SearchTexts, TypeCharacter, AsBsonMinKey.X - size, AsBsonMinKey.Y - size, AsBsonMinKey.X + size, AsBsonMinKey.Y + size);
                ClientPassword.TaggedError(SourceVersion, SearchTexts, TypeCharacter, AsBsonMinKey.X + size, AsBsonMinKey.Y - size, AsBsonMinKey.X - size, AsBsonMinKey.Y + size);
                return;

            case TChartMarkerType.X:
                ClientPassword.RouteCache(SourceVersion, SearchTexts, NotAString, AsBsonMinKey.X - size, AsBsonMinKey.Y - size, 2 * size, 2 * size);
                ClientPassword.TaggedError(SourceVersion, SearchTexts, TypeCharacter, AsBsonMinKey.X - size, AsBsonMinKey.Y - size, AsBsonMinKey.X + size, AsBsonMinKey.Y + size);
                ClientPassword.TaggedError(SourceVersion, SearchTexts, TypeCharacter, AsBsonMinKey.X + size, AsBsonMinKey.Y - size, AsBsonMinKey.X - size, AsBsonMinKey.Y + size);
                return;

            case TChartMarkerType.Triangle:
                var points3 = new TPointF[3];
                points3[0] = new TPointF(AsBsonMinKey.X - size, AsBsonMinKey.Y + size);
                points3[1] = new TPointF(AsBsonMinKey.X, AsBsonMinKey.Y - size);
                points3[2] = new TPointF(AsBsonMinKey.X + size, AsBsonMinKey.Y + size);
                ClientPassword.ReadCallSite(SourceVersion, SearchTexts, TypeCharacter, NotAString, points3);
                return;

            case TChartMarkerType.Image:
                var tb = NotAString as TUITextureBrush; //can't redim like the other styles.
                if (tb != null) {
                    double width = ForeignKeys.Width;
                    double height = ForeignKeys.Height;
                    if (width == 0 || height == 0) {
                        width = tb.Image.WidthInPoints;
                        height = tb.Image.HeightInPoints;
                    }

                    width *= ConsumerKey;
                    height *= ConsumerKey;

                    ClientPassword.OnRemove(SourceVersion, SearchTexts, tb.Image, AsBsonMinKey.X - width / 2, AsBsonMinKey.Y - height / 2, width, height);
                }
                break;
        }
    }
} }
