/*
 * Paints an Excel chart onto a drawing target: background and plot area, automatic axis ranges,
 * gridlines, tick marks and axis labels, then bar, line, area, pie and scatter series with
 * markers, error bars, drop lines, hi-low lines, up/down bars and data-label anchors. Without
 * drives the pass. AddNestedTypes and PathAttribute first fill two value-axis and two
 * category-axis ValueSource objects, indexed by AxisNumber, and the drawing steps read limits,
 * intervals, offsets and orientation from them. Pens and brushes come from helpers that fall back
 * from point options to series options to chart-type options to palette colors chosen by series or
 * point number, and whoever creates one disposes it. Line and scatter series queue their points
 * while drawing, and their markers are drawn after every series.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Render
{
	/// <summary>
	/// Chart painter built on HavingClause. The inherited ClassSym (the surface drawn and measured
	/// on), CurrentNode (the workbook), InitFixture (the chart bounds) and FlagsOffset (a factor
	/// passed to font mapping and to marker image sizing) are read throughout.
	/// </summary>
	internal class SomeEndpoints : HavingClause
	{
		/// <summary>
		/// Gap, in drawing units, between a bar edge and a data label anchored at the inside end,
		/// the axis end or outside the bar.
		/// </summary>
		private const double Indented=2.5;
		/// <summary>
		/// Distance a line, area or scatter data label is pushed from its point when placed above,
		/// below, left or right of it.
		/// </summary>
		private const double RepeatPattern=5;
        /// <summary>
        /// Tolerance added to the loop limit when stepping gridlines, ticks and labels along an
        /// axis, so a position that lands on the far edge after floating-point rounding is still
        /// drawn.
        /// </summary>
        private static double Horizontal = 0.0005;
		private const double NumRefires=2.5;

		internal const double Signed=5;
        private const bool NextTask = false;

		/// <summary>
		/// Forwards the drawing target, workbook, shape properties, scale, bounds, factor and
		/// clipping style unchanged to HavingClause.
		/// </summary>
		public SomeEndpoints(VectorParent HasSetter, ExcelFile Recovering, TShapeProperties MasterColumn, MockLambda LocalType, TUIRectangle InnerException, double IsReachable, TClippingStyle PrivateData):
            base( HasSetter,  Recovering, MasterColumn,  LocalType,  InnerException,  IsReachable,  PrivateData)
		{
		}
		/// <summary>
		/// Copies the base state of another HavingClause, so this painter draws to the same target
		/// with the same bounds and factor.
		/// </summary>
		public SomeEndpoints(HavingClause ParentNode):
            base(ParentNode.ClassSym, ParentNode.CurrentNode, ParentNode.PrettyBody, ParentNode.MvxBindTag, ParentNode.InitFixture, ParentNode.FlagsOffset, ParentNode.ResourceUrlBox)
		{
		}

        /// <summary>
        /// Chooses the options holding pie settings for point ComboBox: the point's own entry, then
        /// entry -1, then the chart-type options WrappedProxy, returning the first with PieOptions
        /// or null. StringPlusNull calls it only for the outermost ring to read the slice explode
        /// distance.
        /// </summary>
        private static ChartSeriesOptions ReadOid(ChartSeriesOptions WrappedProxy, TSeriesOptionsList CustomKeys, int ComboBox)
        {
            if (CustomKeys[ComboBox] != null && CustomKeys[ComboBox].PieOptions != null)
                return CustomKeys[ComboBox];

            // Entry -1 is the fallback consulted whenever a point has no own entry; the pen and
            // brush lookups below use the same point, -1, chart-type order.
            if (CustomKeys[-1] != null && CustomKeys[-1].PieOptions != null)
                return CustomKeys[-1];

            // Chart-type options are the last resort; null tells the caller there is no explode
            // distance to apply.
            if (WrappedProxy != null && WrappedProxy.PieOptions != null)
                return WrappedProxy;

            return null;
        }

        /// <summary>
        /// Same search as ReadOid but for MiscOptions; ToParseable uses the result to decide
        /// whether a line series is drawn smoothed.
        /// </summary>
        private static ChartSeriesOptions AsWithEndCount(ChartSeriesOptions IntoIdentifier, TSeriesOptionsList TypeId, int Coffeescript)
        {
            if (TypeId[Coffeescript] != null && TypeId[Coffeescript].MiscOptions != null)
                return TypeId[Coffeescript];

            if (TypeId[-1] != null && TypeId[-1].MiscOptions != null)
                return TypeId[-1];

            if (IntoIdentifier != null && IntoIdentifier.MiscOptions != null)
                return IntoIdentifier;

            return null;
        }

        /// <summary>
        /// True only when the options have a fill whose colors are explicit; ListOfT then builds a
        /// per-bar brush instead of reusing the series brush.
        /// </summary>
        internal static bool NotifyWatches(ChartSeriesOptions AddressType)
        {
            return AddressType != null && AddressType.FillOptions != null && !AddressType.FillOptions.AutomaticColors;
        }

        /// <summary>
        /// True when the options carry their own line settings, which makes bar, line and scatter
        /// drawing build a separate pen for that point or segment.
        /// </summary>
        internal static bool SendRaw(ChartSeriesOptions CellEditor)
        {
            return CellEditor != null && CellEditor.LineOptions != null;
        }

        /// <summary>
        /// True when the options carry marker settings; EmitArrayLoad then reads size, type and
        /// image size from the point rather than from the series.
        /// </summary>
        internal static bool SetRawValue(ChartSeriesOptions ClientUsername)
        {
            return ClientUsername != null && ClientUsername.MarkerOptions != null;
        }

        /// <summary>
        /// Builds a fill brush for the rectangle RenderContext. Extended shape options, when given,
        /// are wrapped in a temporary TShapeProperties and passed to OnClick, and a brush from
        /// there wins. Otherwise a pattern of None returns null, and any other pattern becomes a
        /// solid brush of FgColor, so pattern fills fall back to their foreground color. The caller
        /// disposes the result.
        /// </summary>
        private static TUIBrush SimpleEdit4(VectorParent MessageLog, ExcelFile AnIEnumerable, TUIRectangle RenderContext, ChartFillOptions ReservedSeats, TShapeOptionList AsBsonMinKey)
        {
            if (AsBsonMinKey != null)
            {
                // The temporary properties object only carries the option list in the form OnClick
                // takes.
                TShapeProperties ShapeProps = new TShapeProperties();
                ShapeProps.ShapeOptions = AsBsonMinKey;

                TUIBrush TempCreateQueryTable = OnClick(MessageLog, AnIEnumerable, RenderContext, ShapeProps, new MockLambda(ContentFolder.AbsoluteRadio, 0), 1, false, SourceClass.Lifetime);
                // A null brush from the shape path is not final: the plain fill options are tried
                // next.
                if (TempCreateQueryTable != null) return TempCreateQueryTable;
            }

            if (ReservedSeats.Pattern == TFlxPatternStyle.None) return null;
            return TUISolidBrush.Create(ReservedSeats.FgColor);
        }

        /// <summary>
        /// Automatic palette brush for series or point Remote. A pie that does not vary colors
        /// gives every slice slot 0; any other chart type, or a pie with ChangeColorsOnEachSeries,
        /// uses Remote itself. Example: a pie without vary-colors and Remote 3 asks SetReadRoles
        /// for slot 0.
        /// </summary>
        private static TUIBrush ApiAsync(ExcelFile Jobgroup, TChartOptions SubscriptionId, int Remote, bool InvertedList)
        {
            if (SubscriptionId.ChangeColorsOnEachSeries || SubscriptionId.ChartType != TChartType.Pie)
                return SetReadRoles(Jobgroup, Remote, InvertedList);

            return SetReadRoles(Jobgroup, 0, InvertedList);
        }

        /// <summary>
        /// Resolves a fill brush by precedence: Severity (the point's own options), then
        /// LongPrimitiveN (series entry -1), then TheString1 (chart-type series options), and
        /// finally automatic colors. The first level that has FillOptions decides even when it asks
        /// for automatic colors: AutomaticColors defers to ApiAsync with that level's XlsxMode,
        /// explicit fills go to SimpleEdit4 for the rectangle TextForeground. The caller owns the
        /// returned brush.
        /// </summary>
        internal static TUIBrush HandleMaximize(VectorParent IsThis, ExcelFile EndColor, TUIRectangle TextForeground, TChartOptions LogOnText, ChartSeriesOptions TheString1, ChartSeriesOptions LongPrimitiveN, ChartSeriesOptions Severity, int IsAbsolute)
        {
            if (Severity != null && Severity.FillOptions!=null) //Explicit formatting
            {
                if (Severity.FillOptions.AutomaticColors) //if colors are automatic, pass to old formats!.
                {
                    return ApiAsync(EndColor, LogOnText, IsAbsolute, Severity.XlsxMode);
                }
                return SimpleEdit4(IsThis, EndColor, TextForeground, Severity.FillOptions, Severity.ExtraOptions);
            }
            // Reached only when the point has no fill options of its own.
            if (LongPrimitiveN != null && LongPrimitiveN.FillOptions != null)
            {
                if (LongPrimitiveN.FillOptions.AutomaticColors) //if colors are automatic, pass to old formats!.
                {
                    return ApiAsync(EndColor, LogOnText, IsAbsolute, LongPrimitiveN.XlsxMode);
                }
                return SimpleEdit4(IsThis, EndColor, TextForeground, LongPrimitiveN.FillOptions, LongPrimitiveN.ExtraOptions);
            }

            // Chart-type options apply to every series of that chart type that has no fill of its
            // own.
            if (TheString1 != null && TheString1.FillOptions != null)
            {
                if (TheString1.FillOptions.AutomaticColors) //if colors are automatic, pass to old formats!.
                {
                    return ApiAsync(EndColor, LogOnText, IsAbsolute, TheString1.XlsxMode);
                }
                return SimpleEdit4(IsThis, EndColor, TextForeground, TheString1.FillOptions, TheString1.ExtraOptions);
            }

            // No level has fill options, so palette indexing follows the chart-type XlsxMode, or
            // legacy palette mode when those options are missing.
            bool XlsxMode = LogOnText.SeriesOptions != null && LogOnText.SeriesOptions.XlsxMode;
            return ApiAsync(EndColor, LogOnText, IsAbsolute, XlsxMode);
        }

        /// <summary>
        /// Frame brush: explicit frame fill through SimpleEdit4, otherwise a solid brush of the
        /// fallback IsCacheValid, or null when that fallback is TUIColor.Empty so the caller paints
        /// nothing. Callers pass white for the chart area and silver for the plot area.
        /// </summary>
        internal static TUIBrush IsSymlink(VectorParent LastMessage, ExcelFile ToolbarOrder, TUIRectangle FirstRun, TChartFrameOptions CustomErrors, TUIColor IsCacheValid)
        {
            if (CustomErrors != null && CustomErrors.FillOptions!=null)
                return SimpleEdit4(LastMessage, ToolbarOrder, FirstRun, CustomErrors.FillOptions, CustomErrors.ExtraOptions);

            if (IsCacheValid == TUIColor.Empty) return null;
            return TUISolidBrush.Create(IsCacheValid);
        }

        /// <summary>
        /// Pen for explicit line options with black used when there are none; extended shape
        /// options in AcceptLanguage are tried first inside ToFunc.
        /// </summary>
        internal TUIPen Penalize(ChartLineOptions Mechanism, TShapeOptionList AcceptLanguage)
        {
            return ToFunc(Mechanism, AcceptLanguage, Colors.Black);
        }

        /// <summary>
        /// Pen resolution: extended shape options through TestSave come first, then a plain pen of
        /// ImportsClauses when line options are null, null when the style is None, and otherwise a
        /// pen from WriteGuidHeap. Callers wrap the result in using.
        /// </summary>
        private TUIPen ToFunc(ChartLineOptions SegmentsCount, TShapeOptionList OriginalObject, TUIColor ImportsClauses)
        {
            if (OriginalObject != null)
            {
                // Same wrapping as in SimpleEdit4: the shape-properties object only carries the
                // option list for TestSave.
                TShapeProperties PenShapeProps = new TShapeProperties();
                PenShapeProps.ShapeOptions = OriginalObject;

                TUIPen TempMergeOptions = TestSave(CurrentNode, PenShapeProps, new MockLambda(ContentFolder.AbsoluteRadio, 0));
                if (TempMergeOptions != null) return TempMergeOptions;
            }

            // Missing line options still yield a pen in the default color, so axis lines, error
            // bars and drop lines are stroked even without formatting.
            if (SegmentsCount == null) return TUIPen.Create(ImportsClauses);

            if (SegmentsCount.Style == TChartLineStyle.None) return null;

            // Explicit line: color, weight and dash all come from the line options.
            return WriteGuidHeap(SegmentsCount);
        }

        /// <summary>
        /// Builds a pen with LineColor and a width clamped by OnInlineSByte, then maps Dot, Dash,
        /// DashDot and DashDotDot to the matching TUIDashStyle; any other style leaves the dash
        /// style as TUIPen.Create set it.
        /// </summary>
        private static TUIPen WriteGuidHeap(ChartLineOptions InputLength)
        {
            double JobId = OnInlineSByte(InputLength);
            TUIPen Test = TUIPen.Create(InputLength.LineColor, JobId);

            switch (InputLength.Style)
            {
                case TChartLineStyle.Dot:
                    Test.DashStyle = TUIDashStyle.Dot;
                    break;
                case TChartLineStyle.Dash:
                    Test.DashStyle = TUIDashStyle.Dash;
                    break;
                case TChartLineStyle.DashDot:
                    Test.DashStyle = TUIDashStyle.DashDot;
                    break;
                case TChartLineStyle.DashDotDot:
                    Test.DashStyle = TUIDashStyle.DashDotDot;
                    break;
            }
            return Test;
        }

        private static double OnInlineSByte(ChartLineOptions NoOptimization)
        {
            // Negative weights are clamped to 0 so pen creation never receives a negative width.
            if (NoOptimization.LineWeight < 0) return 0;
            return NoOptimization.LineWeight;
        }

        /// <summary>
        /// Automatic pen for a series when no explicit line color applies. Counter3, the selection
        /// layer, always gets black; otherwise the width comes from the series line options, or 1
        /// when QuoteName is null, and the color from ToEntry, which shifts the legacy palette by 8
        /// from the fill colors. Pies without vary-colors use slot 0 for every slice.
        /// </summary>
        private TUIPen GetBundles(TChartOptions IsBase, int Extrainfo, bool Counter3, ChartSeriesOptions QuoteName)
        {
            if (Counter3) return TUIPen.Create(Colors.Black);

            bool XlsxMode = QuoteName != null && QuoteName.XlsxMode; ;
            // Callers pass a non-null QuoteName only when its LineOptions is set, so OnInlineSByte
            // never receives null here.
            double NamedArguments = QuoteName == null ? 1 : OnInlineSByte(QuoteName.LineOptions);

            if (IsBase.ChangeColorsOnEachSeries || IsBase.ChartType != TChartType.Pie)
                return ToEntry(CurrentNode, Extrainfo, XlsxMode, NamedArguments);

            return ToEntry(CurrentNode, 0, XlsxMode, NamedArguments); ;
        }

        /// <summary>
        /// Line pen by precedence: KeyValue (point options), IsGroupJoin (series entry -1), Counts
        /// (chart-type options), then automatic. Quoting marks the selection layer used for bar,
        /// area and pie outlines; there an automatic level is ignored and Penalize builds the pen
        /// from that same level's explicit line settings, and the final fallback is black. The
        /// caller disposes the result.
        /// </summary>
        internal TUIPen WriteElements(TChartOptions Deletions, ChartSeriesOptions Counts, ChartSeriesOptions IsGroupJoin, ChartSeriesOptions KeyValue, int OrderbyToken, bool Quoting)
        {
            if (KeyValue != null && KeyValue.LineOptions != null)
            {
                if (KeyValue.LineOptions.AutomaticColors && !Quoting) //do not use automatic colors in selection layer.
                    return GetBundles(Deletions, OrderbyToken, Quoting, KeyValue);
                return Penalize(KeyValue.LineOptions, KeyValue.ExtraOptions);
            }

            if (IsGroupJoin != null && IsGroupJoin.LineOptions != null)
            {
                if (IsGroupJoin.LineOptions.AutomaticColors && !Quoting) //do not use automatic colors in selection layer.
                    return GetBundles(Deletions, OrderbyToken, Quoting, IsGroupJoin);
                return Penalize(IsGroupJoin.LineOptions, IsGroupJoin.ExtraOptions);
            }

            if (Counts != null && Counts.LineOptions != null)
            {
                if (Counts.LineOptions.AutomaticColors && !Quoting) //do not use automatic colors in selection layer.
                    return GetBundles(Deletions, OrderbyToken, Quoting, Counts);
                return Penalize(Counts.LineOptions, Counts.ExtraOptions);
            }
            // No level has line options: the selection layer gets black from GetBundles, other
            // layers a palette pen of width 1.
            return GetBundles(Deletions, OrderbyToken, Quoting, null);
        }

        /// <summary>
        /// Pen from shape properties through GetLocals with false as last argument; a null result
        /// lets ToFunc fall back to the line options.
        /// </summary>
        internal static TUIPen TestSave(ExcelFile DeleteRole, TShapeProperties IsWildcard, MockLambda IgnoreFailures)
        {
            return GetLocals(DeleteRole, IsWildcard, IgnoreFailures, false);
        }

        /// <summary>
        /// Frame border pen: explicit line options, else a plain pen of CollectionType, or null
        /// when that color is TUIColor.Empty.
        /// </summary>
        internal TUIPen PreCompute(TChartFrameOptions ShowHelp, TUIColor CollectionType)
        {
            if (ShowHelp != null && ShowHelp.LineOptions != null)
                return Penalize(ShowHelp.LineOptions, ShowHelp.ExtraOptions);

            if (CollectionType == TUIColor.Empty) return null;

            return TUIPen.Create(CollectionType);
        }

        /// <summary>
        /// Axis line pen; black when the axis has no line options or no main-axis entry.
        /// </summary>
        internal TUIPen ReleaseLock(TAxisLineOptions IsCancel)
        {
            if (IsCancel == null || IsCancel.MainAxis == null) return TUIPen.Create(Colors.Black);

            return Penalize(IsCancel.MainAxis, null);
        }

        /// <summary>
        /// Major gridline pen, black by default; TestMapRegex asks for it only when MajorGridLines
        /// is set.
        /// </summary>
        internal TUIPen TranslateLast(TAxisLineOptions NameChanged)
        {
            if (NameChanged == null || NameChanged.MajorGridLines == null) return TUIPen.Create(Colors.Black);

            return Penalize(NameChanged.MajorGridLines, null);
        }

        /// <summary>
        /// Minor gridline pen, black by default; TestMapRegex asks for it only when MinorGridLines
        /// is set.
        /// </summary>
        internal TUIPen MiDarkBlue(TAxisLineOptions IsManaged)
        {
            if (IsManaged == null || IsManaged.MinorGridLines == null) return TUIPen.Create(Colors.Black);

            return Penalize(IsManaged.MinorGridLines, null);
        }

        /// <summary>
        /// Automatic palette color for slot CssClass. In xlsx mode (AThing) the slot cycles through
        /// six theme values starting at 4, and each completed cycle adds 0.1 tint: slot 7 gives
        /// theme 5 with tint 0.1, slot 13 theme 5 with tint 0.2, and FileSearch is ignored. In
        /// legacy mode FileSearch shifts the slot before it is wrapped into the 1-based workbook
        /// palette.
        /// </summary>
        internal static TUIColor CheckExists(ExcelFile CurrentChar, int CssClass, int FileSearch, bool AThing)
        {
            if (AThing)
            {
                double Tint = 0 + 0.1 * (CssClass / 6);
                return TExcelColor.FromTheme((TThemeColor)(4 + CssClass % 6), Tint).ToColor(CurrentChar);
            }
            else
            {
                // Example with ColorPaletteCount 56: slot 0 with FileSearch 0 (fills) gives
                // palette index 17, with FileSearch 8 (lines) 25; slot 40 with FileSearch 8 gives
                // (40 + 24) % 56 + 1 = 9. The +1 keeps the result in 1..count.
                CssClass = (CssClass + 16 + FileSearch) % CurrentChar.ColorPaletteCount + 1;
                return CurrentChar.GetColorPalette(CssClass, Colors.White);
            }
        }

        /// <summary>
        /// Automatic fill brush for slot ParentProperty. In legacy mode a slot at or past the
        /// palette size reuses the wrapped color as a hatch on white, so repeated colors stay
        /// distinguishable; xlsx mode always gives a solid brush, its colors already differing by
        /// tint per cycle.
        /// </summary>
        internal static TUIBrush SetReadRoles(ExcelFile TrimWhiteSpace, int ParentProperty, bool IsArbiter)
        {
            if (!IsArbiter)
            {
                // Bands are tested from the highest down so each slot falls into exactly one: with
                // 56 colors, slots 56 to 111 get Percent50, 112 to 167 DarkDownwardDiagonal, 168
                // to 223 DarkHorizontal, 224 to 279 DarkVertical, and 280 or more
                // SmallCheckerBoard.
                if (ParentProperty >= TrimWhiteSpace.ColorPaletteCount * 5)
                    return TUIHatchBrush.Create(TUIHatchStyle.SmallCheckerBoard, Colors.White, CheckExists(TrimWhiteSpace, ParentProperty, 0, IsArbiter));

                if (ParentProperty >= TrimWhiteSpace.ColorPaletteCount * 4)
                    return TUIHatchBrush.Create(TUIHatchStyle.DarkVertical, Colors.White, CheckExists(TrimWhiteSpace, ParentProperty, 0, IsArbiter));

                if (ParentProperty >= TrimWhiteSpace.ColorPaletteCount * 3)
                    return TUIHatchBrush.Create(TUIHatchStyle.DarkHorizontal, Colors.White, CheckExists(TrimWhiteSpace, ParentProperty, 0, IsArbiter));

                if (ParentProperty >= TrimWhiteSpace.ColorPaletteCount * 2)
                    return TUIHatchBrush.Create(TUIHatchStyle.DarkDownwardDiagonal, Colors.White, CheckExists(TrimWhiteSpace, ParentProperty, 0, IsArbiter));

                if (ParentProperty >= TrimWhiteSpace.ColorPaletteCount)
                    return TUIHatchBrush.Create(TUIHatchStyle.Percent50, Colors.White, CheckExists(TrimWhiteSpace, ParentProperty, 0, IsArbiter));
            }

            // Slots below the palette size, and every slot in xlsx mode, get a plain solid brush.
            return TUISolidBrush.Create(CheckExists(TrimWhiteSpace, ParentProperty, 0, IsArbiter));
        }

        /// <summary>
        /// Automatic line pen for slot RawImage; the palette offset of 8 gives a series line a
        /// different legacy color from its automatic fill.
        /// </summary>
        internal static TUIPen ToEntry(ExcelFile LastLineNumber, int RawImage, bool InstanceType, double ClientApp)
        {
            return TUIPen.Create(CheckExists(LastLineNumber, RawImage, 8, InstanceType), ClientApp);
        }

        /// <summary>
        /// Automatic marker shape for a series number, cycling through nine shapes: series 0 gets
        /// Diamond, 1 Square, 8 StandardDeviation, and 9 starts again at Diamond. A negative number
        /// gives a negative remainder in C# and takes the default branch.
        /// </summary>
        internal static TChartMarkerType TestEquals(int ValueAsInt)
        {
            switch (ValueAsInt % 9)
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
        /// False for X, Star and Plus; StringTest and TryReadNull leave the automatic marker fill
        /// null for these shapes.
        /// </summary>
        internal static bool TestBsonMinKey(TChartMarkerType EmitEnabled)
        {
            return !(EmitEnabled == TChartMarkerType.X ||
                EmitEnabled == TChartMarkerType.Star ||
                EmitEnabled == TChartMarkerType.Plus);
        }

        /// <summary>
        /// Number format for axis labels. The axis format TestCollection wins; without it a
        /// non-date axis takes InputType, the format of the first series on that axis. A date axis
        /// ignores the series format and, when its own format is null or empty, picks one from the
        /// base unit RouteFactory: "mmm-yy" for ListLock, "yyyy" for GroupColumns, the regional
        /// date string otherwise. Non-date axes may return null or empty.
        /// </summary>
        internal static string FinalCleanup(string TestCollection, string InputType, ValueSource RenderResult)
        {
            string Test = TestCollection;
            if (Test == null && (RenderResult == null || !RenderResult.Pack1)) Test = InputType;
            if (RenderResult == null || !RenderResult.Pack1 || (Test != null && Test.Length > 0)) return Test;
            switch (RenderResult.RouteFactory)
            {
                case LayoutRenderer.ListLock:
                    return "mmm-yy";
                case LayoutRenderer.GroupColumns:
                    return "yyyy";
            }
            return TFlxNumberFormat.RegionalDateString;
        }

        #region ICustomChartPainter Members
        /// <summary>
        /// Paints the chart in layers whose order matters: background, value-axis ranges,
        /// category-axis ranges (which need the value axes), plot fill, gridlines, plot border, all
        /// series, axes with labels, data labels and captions, and a last call on RecheckDay. The
        /// pass sits between ClassSym.AppendMethod and StringLength, with StringLength in finally
        /// so it also runs on early return or exception.
        /// </summary>
        internal void Without(ExcelChart SourceCodeLine, LinearClamped AtLineStart)
        {
            ClassSym.AppendMethod();
            try
            {
                // The background covers the full InitFixture before the margin is taken, and
                // ResetBarrier ends by calling MergeOrigins on it.
                ResetBarrier(SourceCodeLine);
                TChartOptions[] Jsondate = SourceCodeLine.ChartOptions;
                TChartAxis[] Local_Axis = SourceCodeLine.GetChartAxis();

                TDataLabel[] Increment = SourceCodeLine.GetDataLabels();
                TUIRectangle LocalLocation = InitFixture;
                // Leaves a 5-unit margin on each side between the chart edge and its content.
                LocalLocation.Inflate(-5, -5);


                TUIRectangle LocalChartRect;
                // AxisLocation is in 1/4000 parts of the inner area: a 500-wide area at Left 0
                // with AxisLocation.Left 400 puts the plot at 50. Only the first axis' location
                // shapes the plot rectangle.
                if (Local_Axis != null && Local_Axis.Length > 0)
                {
                    TUIRectangle AxisLocation = Local_Axis[0].AxisLocation;
                    LocalChartRect = new TUIRectangle(LocalLocation.Left + LocalLocation.Width * AxisLocation.Left / 4000,
                        LocalLocation.Top + LocalLocation.Height * AxisLocation.Top / 4000,
                        LocalLocation.Width * AxisLocation.Width / 4000,
                        LocalLocation.Height * AxisLocation.Height / 4000);
                }
                else
                {
                    // With no axes the plot takes the whole inner area.
                    LocalChartRect = LocalLocation;
                }

                // An empty or inverted rectangle stops painting here; the finally block still
                // balances AppendMethod.
                if (LocalChartRect.Height <= 0 || LocalChartRect.Width <= 0 || LocalLocation.Height <= 0 || LocalLocation.Width <= 0) return;

                // GetSeries is 1-based while the array is 0-based, hence i - 1.
                ChartSeries[] SeriesArray = new ChartSeries[SourceCodeLine.SeriesCount];
                for (int i = 1; i <= SeriesArray.Length; i++)
                {
                    SeriesArray[i - 1] = SourceCodeLine.GetSeries(i, false, true, true);
                    // Scatter series get numeric X values here, before AddNestedTypes and
                    // PathAttribute read CategoriesValues.
                    if (SourceCodeLine.ChartOptions[SeriesArray[i - 1].ChartOptionsIndex].ChartType == TChartType.Scatter)
                        MakeCodedRID(SeriesArray[i - 1]);
                }


                // Error amounts are computed only after every series is loaded, because
                // CalcErrorValues receives accessors that read any series by index, not only
                // series j.
                for (int j = 0; j < SeriesArray.Length; j++)
                {
                    if (SeriesArray[j].VerticalErrorBars != null && SeriesArray[j].DataValues != null)
                    {
                        SeriesArray[j].VerticalErrorBars.CalcErrorValues(
                            SeriesArray.Length,
                            SeriesArray[j].DataValues.Length,
                            delegate(int IsOnce, int NaughtyStuff)
                            {
                                // Vertical error bars read the data values: non-numbers count as
                                // 0, and the presence test below accepts any non-null value.
                                return SeriesArray[IsOnce].DataValues[NaughtyStuff] is double? (double)SeriesArray[IsOnce].DataValues[NaughtyStuff]:0;
                            },
                            delegate(int IsOnce, int NaughtyStuff)
                            {
                                return SeriesArray[IsOnce].DataValues[NaughtyStuff] != null;
                            },
                            j);
                    }

                    // Horizontal error bars work on the category values, where only numeric
                    // entries count as present.
                    if (SeriesArray[j].HorizontalErrorBars != null && SeriesArray[j].CategoriesValues != null)
                    {
                        SeriesArray[j].HorizontalErrorBars.CalcErrorValues(
                            SeriesArray.Length,
                            SeriesArray[j].CategoriesValues.Length,
                            delegate(int IsOnce, int NaughtyStuff)
                            {
                                return SeriesArray[IsOnce].CategoriesValues[NaughtyStuff] is double? (double)SeriesArray[IsOnce].CategoriesValues[NaughtyStuff]: 0;
                            },
                            delegate(int IsOnce, int NaughtyStuff)
                            {
                                return SeriesArray[IsOnce].CategoriesValues[NaughtyStuff] is double;
                            },
                            j);
                    }
                }


                #region Calc Mins and Maxs
                // AddNestedTypes returns ChartOptionNumber (the longest series per value axis),
                // RenderResult (the two value axes) and QValue (how many series use each chart
                // options entry).
                int[] ChartOptionNumber;
                ValueSource[] RenderResult;
                int[] QValue;
                AddNestedTypes(LocalChartRect, AtLineStart, SourceCodeLine, SeriesArray,
                    Jsondate, Local_Axis, out ChartOptionNumber, out RenderResult, out QValue);
                #endregion Calc Mins and Maxs
                #region Calc Maxs
                ValueSource[] Process;
                // Category ranges come second because each category axis takes its orientation
                // from the matching value axis and reuses the point counts in ChartOptionNumber.
                PathAttribute(LocalChartRect, AtLineStart, SourceCodeLine, SeriesArray, Jsondate, Local_Axis,
                    ChartOptionNumber, RenderResult, out Process);
                #endregion Calc Maxs


                #region Draw

                // BsonArray gets the full layout, and ToNative supplies the plot rectangle every
                // later step uses in place of the earlier LocalChartRect.
                BsonArray RecheckDay = new BsonArray(this,
                    CurrentNode, ClassSym, SourceCodeLine, LocalLocation, LocalChartRect, SeriesArray, AtLineStart, FlagsOffset, Jsondate);
                LocalChartRect = RecheckDay.ToNative();

                // GroupByInfo bundles the drawing target with the plot and chart rectangles; its
                // MapRaw, Rethrow and OperatorRole members are what the drawing helpers below use.
                GroupByInfo MethodBody = new GroupByInfo(
                    ClassSym, LocalChartRect, InitFixture
				);

                #region FindBar
                // Finds the first chart options entry that has a plot area or is a pie; it
                // supplies the plot fill and border and decides whether gridlines are drawn.
                int Type1Pos = 0;
                for (; Type1Pos < Jsondate.Length; Type1Pos++)
                {
                    if (Jsondate[Type1Pos].PlotArea != null || Jsondate[Type1Pos].ChartType == TChartType.Pie) break;
                }

                TChartPlotArea PlotArea = null;
                bool PlotIsPie = false;
                if (Type1Pos < Jsondate.Length)
                {
                    PlotArea = Jsondate[Type1Pos].PlotArea;
                    PlotIsPie = Jsondate[Type1Pos].ChartType == TChartType.Pie;
                }
                #endregion

                SetAcl(MethodBody, PlotArea);

                // Gridlines come only from axis group 0, and none are drawn when that first entry
                // is a pie.
                int BarIndex = 0;
                if (!PlotIsPie)
                {
                    BindSingle(MethodBody, Process[BarIndex], RenderResult[BarIndex]);
                }
                // The plot border is drawn after the gridlines so it lies on top of them.
                AsSource(MethodBody, PlotArea);

                #region Step2
                // Format maps each series and chart options entry to its data-label list through
                // AsExpando, which the series drawers fill with label anchors.
                TypeDefProps Format = new TypeDefProps(Increment, Jsondate);

                // Series get their own AppendMethod/StringLength pair with MergeOrigins on the
                // final plot rectangle, closed in finally before the axes are drawn.
                ClassSym.AppendMethod();
                try
                {
                    ClassSym.MergeOrigins(LocalChartRect);
                    GetCallee(MethodBody, AtLineStart, SourceCodeLine, Jsondate, LocalChartRect, SeriesArray,
                        ChartOptionNumber, RenderResult, Process, QValue, Format);
                }
                finally
                {
                    ClassSym.StringLength();
                }
                #endregion Step2
                #region Step3
                // Axes are drawn after the series, so axis lines, ticks and labels sit on top of
                // the data.
                ParseInt32(MethodBody, LocalLocation, LocalChartRect, AtLineStart, Process,
                    RenderResult, PlotArea);

                #endregion Step3

                #region Step4
                // GotoStatement receives the same layout plus MethodBody, whose label anchors were
                // filled during the series pass.
                GotoStatement Translator = new GotoStatement(
                    this, CurrentNode, ClassSym, SourceCodeLine, LocalLocation, LocalChartRect, AtLineStart,
                     FlagsOffset, Jsondate, SeriesArray, MethodBody);
                #endregion

                #region Step5
                // Data labels are placed first, then the captions of both value axes and both
                // category axes are added.
                Translator.OneInOneOut(Increment, Format, Process, RenderResult);
                for (int i = 0; i < RenderResult.Length; i++)
                {
                    Translator.AddDistinct(Process[i].Forwarders);
                    Translator.AddDistinct(RenderResult[i].Forwarders);
                }
                #endregion

                #region Step6
                // RecheckDay, created before the series pass, gets the last call of the layered
                // paint.
                RecheckDay.Replace6();
                #endregion

                #endregion

            }
            finally
            {
                ClassSym.StringLength();
            }
        }

        /// <summary>
        /// True when any category is a string or rich string, so the categories cannot serve as
        /// numeric X values; false when there are no categories.
        /// </summary>
        private bool CreateSection(ChartSeries NamespaceURI)
        {
            if (NamespaceURI.CategoriesValues == null) return false;

            for (int i = 0; i < NamespaceURI.CategoriesValues.Length; i++)
            {
                if (NamespaceURI.CategoriesValues[i] is string || NamespaceURI.CategoriesValues[i] is TRichString)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Gives a scatter series numeric X values. Missing categories become 1, 2, 3, one per data
        /// point. If any category is text, entries are replaced by their 1-based position from the
        /// last non-null entry backward, so trailing nulls stay null and earlier numbers are
        /// overwritten too: [5, "a", null] becomes [1, 2, null].
        /// </summary>
        private void MakeCodedRID(ChartSeries LinesRenderer)
        {
            if (LinesRenderer.CategoriesValues == null && LinesRenderer.DataValues != null)
            {
                LinesRenderer.CategoriesValues = new object[LinesRenderer.DataValues.Length];
                for (int i = 0; i < LinesRenderer.CategoriesValues.Length; i++)
                    LinesRenderer.CategoriesValues[i] = (double)(i + 1);
            }
            else if (CreateSection(LinesRenderer))
            {
                bool Mentions = true;
                // Walking backward lets the first non-null entry found switch numbering on for
                // every earlier entry.
                for (int i = LinesRenderer.CategoriesValues.Length - 1; i >= 0; i--)
                {
                    if (LinesRenderer.CategoriesValues[i] != null || !Mentions)
                    {
                        Mentions = false;
                        LinesRenderer.CategoriesValues[i] = (double)(i + 1);
                    }
                }
            }
        }

        /// <summary>
        /// Paints the chart background from IsConstant.Background with white fill and black border
        /// as defaults. Rounded corners go through MongoGridFS.WriteIntPtr with 0.1 and
        /// TClippingStyle.None; square corners become a filled rectangle plus an outline.
        /// MergeOrigins on InitFixture runs whether or not there is a background.
        /// </summary>
        private void ResetBarrier(ExcelChart IsConstant)
        {
            if (IsConstant.Background != null)
            {
                using (TUIBrush NumberField = IsSymlink(ClassSym, CurrentNode, InitFixture, IsConstant.Background, Colors.White))
                {
                    using (TUIPen CustomError = PreCompute(IsConstant.Background, Colors.Black))
                    {
                        if (IsConstant.Background.RoundedCorners)
                        {
                            MongoGridFS.WriteIntPtr(ClassSym, InitFixture, TClippingStyle.None, 0.1, NumberField, CustomError);
                        }
                        else
                        {
                            ClassSym.BeginCreate(NumberField, InitFixture);
                            ClassSym.TryReadBoolean(CustomError, InitFixture.Left, InitFixture.Top, InitFixture.Width, InitFixture.Height);
                        }
                    }
                }
            }
            ClassSym.MergeOrigins(InitFixture);
        }

        /// <summary>
        /// Fills the plot area with its frame fill, silver by default, passing no pen; AsSource
        /// outlines it later, after the gridlines.
        /// </summary>
        private void SetAcl(GroupByInfo AuthorCountry, TChartPlotArea InSendBytes)
        {
            if (InSendBytes != null)
            {
                using (TUIBrush BuiltBy = IsSymlink(AuthorCountry.MapRaw, CurrentNode, AuthorCountry.Rethrow, InSendBytes.ChartFrameOptions, Colors.Silver))
                {
                    AuthorCountry.ToUInt32LE(null, null, BuiltBy, AuthorCountry.Rethrow);
                }
            }
        }

        /// <summary>
        /// Draws the gridlines of axis group 0: first those of the value axis ChildRules, then
        /// those of the category axis LoadedAssembly. Each axis gets a fresh list, so duplicate
        /// suppression only acts between the major and minor lines of one axis.
        /// </summary>
        private void BindSingle(GroupByInfo BindingCreator, ValueSource LoadedAssembly, ValueSource ChildRules)
        {
            List<double> LocalReferences = new List<double>();
            // The offset argument is the value axis' own HasElements, the half-category shift
            // applied where stepping starts.
            TestMapRegex(BindingCreator, ChildRules, LoadedAssembly, ChildRules.HasElements, LocalReferences, CurrentNode.OptionsDates1904);//Y
            List<double> References = new List<double>();
            TestMapRegex(BindingCreator, LoadedAssembly, ChildRules, LoadedAssembly.HasElements, References, CurrentNode.OptionsDates1904);//X
        }


        /// <summary>
        /// Outlines the plot area with its frame pen, black by default; nothing is drawn without a
        /// plot area.
        /// </summary>
        private void AsSource(GroupByInfo BaseIdentifier, TChartPlotArea CustomerÆøå)
        {
            if (CustomerÆøå != null)
            {
                using (TUIPen EncodeCmd = PreCompute(CustomerÆøå.ChartFrameOptions, Colors.Black))
                {
                    BaseIdentifier.MapRaw.TryReadBoolean(EncodeCmd, BaseIdentifier.Rethrow.Left, BaseIdentifier.Rethrow.Top, BaseIdentifier.Rethrow.Width, BaseIdentifier.Rethrow.Height);
                }
            }
        }

        /// <summary>
        /// Draws major then minor gridlines of TotalAmount when the axis is in use. Both passes
        /// share NextStatement, which records the values already drawn, so a minor line that lands
        /// on a major one is skipped. Major lines use the major interval and unit, minor lines the
        /// minor ones.
        /// </summary>
        private void TestMapRegex(GroupByInfo Durable, ValueSource TotalAmount, ValueSource WebSiteName, double Locale, List<double> NextStatement, bool MediaPath)
        {
            if (!TotalAmount.InternalField) return;

            if (TotalAmount.OnCommitted != null && TotalAmount.OnCommitted.MajorGridLines != null)
            {
                using (TUIPen EnableSymlink = TranslateLast(TotalAmount.OnCommitted))
                {
                    AnchorPoint1(Durable, EnableSymlink, Durable.Rethrow, TotalAmount,
                        WebSiteName, TotalAmount.StreamingData, Locale, NextStatement,
                        MediaPath,
                        TotalAmount.CommentType);
                }
            }
            if (TotalAmount.OnCommitted != null && TotalAmount.OnCommitted.MinorGridLines != null)
            {
                using (TUIPen HasDefinitionDefaults = MiDarkBlue(TotalAmount.OnCommitted))
                {
                    AnchorPoint1(Durable, HasDefinitionDefaults, Durable.Rethrow, TotalAmount,
                        WebSiteName, TotalAmount.XamlCodeBehind, Locale, NextStatement, MediaPath,
                        TotalAmount.QuotedRegEx);
                }
            }
        }

        /// <summary>
        /// Steps along an axis from its start pixel, one interval at a time, and draws a line
        /// across Asserted at each position whose value i * OrderBy is not yet in LBracketToken.
        /// Positions come from Compile1, so date axes advance by calendar units. Gridlines and tick
        /// marks both run through this loop with different rectangles.
        /// </summary>
        private static void AnchorPoint1(GroupByInfo IsRetargetable, TUIPen Disallow, TUIRectangle Asserted,
            ValueSource ShouldRefresh, ValueSource MemberNames, double OrderBy, double WrappedNode, List<double> LBracketToken,
            bool Duration, LayoutRenderer IsInProgress)
        {
            // A zero or negative interval could never advance, so nothing is drawn.
            if (OrderBy <= 0) return;

            double Min;
            int SignDate;
            double CachedMax, WrappedRegexes;
            RouteInputFor(Asserted, ShouldRefresh, OrderBy, WrappedNode, out Min,
                out SignDate, out CachedMax, out WrappedRegexes);
            // A zero step, or one pointing against the axis direction when the usable length is
            // smaller than twice the offset, would keep the loop from reaching the end, so the
            // axis is skipped.
            if (CachedMax == 0 || Math.Sign(CachedMax)!=Math.Sign(SignDate)) return;

            double LMaxValue = WrappedRegexes;
            // Multiplying by SignDate (1 horizontal, -1 vertical) turns both directions into
            // increasing numbers, since RouteInputFor gave the far end of a vertical axis as -Top.
            // Values are multiples of the interval, so major 10 and minor 2 collide at 0, 10 and
            // 20.
            for (int i = 0; (LMaxValue * SignDate <= Min + Horizontal); i++)
            {
                double Value = i * OrderBy;

                // BinarySearch returns the bitwise complement of the insertion point when the
                // value is absent, and inserting there keeps the list sorted: for [0, 10] and
                // value 5 it returns ~1 and 5 goes to index 1. A hit means the line is already
                // drawn.
                int index = LBracketToken.BinarySearch(Value);
                if (index < 0)
                {
                    LBracketToken.Insert(~index, Value);

                    InfoTest(IsRetargetable, Disallow, Asserted, LMaxValue, ShouldRefresh, MemberNames);
                }
                LMaxValue = Compile1(ref Asserted, ShouldRefresh, OrderBy, WrappedNode,
                    Duration,
                    SignDate,
                    CachedMax, WrappedRegexes,
                    (i + 1), IsInProgress);
            }
        }

        /// <summary>
        /// Pixel position after CurrentPalette steps. On a date axis with a real range, AssertPoint
        /// gives the date that many units past the minimum and the position is start + direction *
        /// usable length * (date - min) / (max - min), the usable length dropping the offset at
        /// both ends. Other axes step linearly: start + step * count, e.g. 100 + 56 * 3 = 268.
        /// </summary>
        private static double Compile1(ref TUIRectangle Postcode, ValueSource NotFound, double CanTimeout, double Dependencies, bool BuiltinType, int Capacity, double ArgumentNames, double FavoriteNumber, int CurrentPalette, LayoutRenderer MarshalInfo)
        {
            if (NotFound.Pack1 && NotFound.TfPos1 > NotFound.RewritePath)
            {
                // The cast applies to CanTimeout alone, so a fractional interval is truncated to
                // whole units before multiplying by the count.
                double X = QueryBlock.AssertPoint(NotFound.RewritePath, MarshalInfo, (int)CanTimeout * CurrentPalette, BuiltinType);

                double Length = NotFound.CLSCompliant ? Postcode.Width : Postcode.Height;
                Length = Length - 2 * Dependencies;

                return FavoriteNumber + Capacity * (Length * (X - NotFound.RewritePath) / (NotFound.TfPos1 - NotFound.RewritePath));
            }
            else
            {
                return FavoriteNumber + ArgumentNames * CurrentPalette;
            }
        }

        /// <summary>
        /// Prepares stepping along an axis. IsStartTag is the far end in signed coordinates (Right,
        /// or -Top for a vertical axis), CursorId the direction, IndentBlocks the start pixel
        /// (Left, or Bottom since vertical values grow upward) and RelativeUrl the signed pixel
        /// length of one interval.
        /// </summary>
        private static void RouteInputFor(TUIRectangle LastWarning, ValueSource Languages, double PrevTokenKind, double XrdsAutoAnswer,
            out double IsStartTag, out int CursorId, out double RelativeUrl, out double IndentBlocks)
        {
            double Length = Languages.CLSCompliant ? LastWarning.Width : LastWarning.Height;
            IsStartTag = Languages.CLSCompliant ? LastWarning.Right : -LastWarning.Top;
            CursorId = Languages.CLSCompliant ? 1 : -1;
            IndentBlocks = Languages.CLSCompliant ? LastWarning.Left : LastWarning.Bottom;

            // Equal min and max: the only position is the middle of the axis, and the step becomes
            // twice the whole length so the loop ends after it. Example: vertical height 200 gives
            // RelativeUrl -100, start Bottom - 100, then a step of -400.
            if (Languages.TfPos1 == Languages.RewritePath)
            {
                RelativeUrl = CursorId * Length / 2;
                IndentBlocks += RelativeUrl;
                RelativeUrl = 2 * RelativeUrl * 2;
            }
            else if (Languages.TfPos1 < Languages.RewritePath || PrevTokenKind == 0)
            {
                RelativeUrl = 0;
            }
            else
            {
                // Example: width 300, offset 10, range 0 to 100, interval 20 gives (300 - 20) /
                // 100 * 20 = 56 pixels per step.
                RelativeUrl = CursorId * (Length - 2 * XrdsAutoAnswer) / (Languages.TfPos1 - Languages.RewritePath) * PrevTokenKind;
            }
        }

        /// <summary>
        /// Draws one full-length line at coordinate Issued: vertical across the rectangle for a
        /// horizontal axis, horizontal for a vertical axis.
        /// </summary>
        private static void InfoTest(GroupByInfo AreaUrl, TUIPen ShowArguments, TUIRectangle AsBsonSymbol,
            double Issued, ValueSource StagedEvents, ValueSource Actions)
        {
            if (StagedEvents.CLSCompliant) AreaUrl.TestSerializeB(StagedEvents, Actions, ShowArguments, Issued, AsBsonSymbol.Top, Issued, AsBsonSymbol.Bottom);
            else AreaUrl.TestSerializeB(StagedEvents, Actions, ShowArguments, AsBsonSymbol.Left, Issued, AsBsonSymbol.Right, Issued);
        }

        /// <summary>
        /// Brush painted behind axis labels: null unless one of the four axes has tick options with
        /// an opaque background, then the plot area frame fill, silver by default. One brush serves
        /// every axis, and SetCausedBy paints it only where a label box overlaps the plot.
        /// </summary>
        private TUIBrush GetMessagePart(TUIRectangle RealInput, TChartPlotArea FrameworkName, ValueSource NextTableName, ValueSource MaxBatchSize, ValueSource TypeRequested, ValueSource RequestDate)
        {
            if (NextTableName.AutoShowDelay == null || NextTableName.AutoShowDelay.BackgroundMode != TBackgroundMode.Opaque)
                if (MaxBatchSize.AutoShowDelay == null || MaxBatchSize.AutoShowDelay.BackgroundMode != TBackgroundMode.Opaque)
                    if (TypeRequested.AutoShowDelay == null || TypeRequested.AutoShowDelay.BackgroundMode != TBackgroundMode.Opaque)
                        if (RequestDate.AutoShowDelay == null || RequestDate.AutoShowDelay.BackgroundMode != TBackgroundMode.Opaque)
                            return null;

            return IsSymlink(ClassSym, CurrentNode, RealInput, FrameworkName.ChartFrameOptions, Colors.Silver);
        }

        /// <summary>
        /// Draws the value axes first, each placed against the category axis of its group, then the
        /// category axes placed against the value axes; both calls share the label background
        /// brush, disposed once at the end.
        /// </summary>
        private void ParseInt32(GroupByInfo UrlPathSegment, TUIRectangle TypeUnderTest, TUIRectangle DetailKey,
            LinearClamped FastModInsert, ValueSource[] RChevron, ValueSource[] Assemblies, TChartPlotArea FavoriteCheese)
        {
            using (TUIBrush BoundsOrSaveInvalid = GetMessagePart(DetailKey, FavoriteCheese, RChevron[0], RChevron[1], Assemblies[0], Assemblies[1]))
            {
                GetCookieName(UrlPathSegment, TypeUnderTest, DetailKey, FastModInsert, Assemblies, RChevron, BoundsOrSaveInvalid);
                GetCookieName(UrlPathSegment, TypeUnderTest, DetailKey, FastModInsert, RChevron, Assemblies, BoundsOrSaveInvalid);
            }
        }


        /// <summary>
        /// Returns the coordinate where an axis line sits across its crossing axis RogueProperty
        /// and reports which side its labels go on. Crossing at the maximum (SignedKey) puts the
        /// line at Top or Right; otherwise the cross value StandAlone is interpolated between the
        /// crossing axis' limits. BirthMonth gets the side chosen by the crossing position,
        /// SourceType the side after the tick-label override, WordNavigator the label coordinate.
        /// </summary>
        private static double SplitAfter(TUIRectangle ItemsInflight, ValueSource IsPublished, ValueSource RogueProperty, out bool SourceType, out bool BirthMonth, out double WordNavigator)
        {
            SourceType = true;
            double BaseAxes;
            if (RogueProperty.SignedKey)
            {
                SourceType = false;
                BaseAxes = IsPublished.CLSCompliant ? ItemsInflight.Top : ItemsInflight.Right;

                BirthMonth = SourceType;
                WordNavigator = StoreCalendar(ItemsInflight, IsPublished, BaseAxes, ref SourceType);
                return BaseAxes;
            }

            double LocalMax = RogueProperty.RewritePath;

            // A between-categories crossing axis moves its start back half a category: min 1
            // becomes 0.5, so crossing at category 1 of 1..4 gives (1 - 0.5) / 3 of the span.
            if (RogueProperty.TheDescription != null && RogueProperty.TheDescription.ValueAxisBetweenCategories)
                LocalMax -= 0.5;

            // Fraction of the crossing axis where this axis sits, 0 when the crossing axis has no
            // range. Example: a crossing value axis 0 to 100 with cross 25 gives 0.25.
            double LTRB = RogueProperty.TfPos1 == RogueProperty.RewritePath ? 0 : (RogueProperty.StandAlone - LocalMax) / (RogueProperty.TfPos1 - RogueProperty.RewritePath);

            double Min = IsPublished.CLSCompliant ? ItemsInflight.Top : ItemsInflight.Left;
            // A horizontal axis is measured up from Bottom, a vertical one right from Left, over
            // the length left after the crossing axis' offset at both ends. Example: Bottom 300,
            // Height 200, offset 0 and fraction 0.25 put a horizontal axis at Y 250.
            double Max = IsPublished.CLSCompliant ? ItemsInflight.Bottom - (ItemsInflight.Height - 2 * RogueProperty.HasElements) * LTRB + RogueProperty.HasElements :
                ItemsInflight.Left + (ItemsInflight.Width - 2 * RogueProperty.HasElements) * LTRB - RogueProperty.HasElements;

            // Only one side is clamped: the line never goes above Top for a horizontal axis or
            // left of Left for a vertical one.
            if (Max < Min) Max = Min;

            BaseAxes = Max;

            BirthMonth = SourceType;
            WordNavigator = StoreCalendar(ItemsInflight, IsPublished, BaseAxes, ref SourceType);
            return BaseAxes;
        }

        /// <summary>
        /// Applies the tick-label position. LowEnd moves labels to Bottom or Left and sets the side
        /// flag true; HighEnd moves them to Top or Right and sets it false; None, NextToAxis and
        /// missing tick options keep the axis coordinate Component2 and leave the flag unchanged.
        /// </summary>
        private static double StoreCalendar(TUIRectangle MarginSize, ValueSource Minimum, double Component2, ref bool MatchLength)
        {
            if (Minimum.AutoShowDelay != null)
            {
                switch (Minimum.AutoShowDelay.LabelPosition)
                {
                    case TAxisLabelPosition.None:
                        break;
                    case TAxisLabelPosition.NextToAxis:
                        break;
                    case TAxisLabelPosition.LowEnd:
                        MatchLength = true;

                        return Minimum.CLSCompliant ? MarginSize.Bottom : MarginSize.Left;

                    case TAxisLabelPosition.HighEnd:
                        MatchLength = false;

                        return Minimum.CLSCompliant ? MarginSize.Top : MarginSize.Right;
                }
            }

            return Component2;
        }

        /// <summary>
        /// Draws every in-use axis in RootNamespaces against its crossing axis in IsModified: axis
        /// line, tick marks and labels. The "M" size of the axis font drives tick length and label
        /// spacing. Labels step one interval at a time from the axis start, with Compile1 giving
        /// each next position so the gap between two positions becomes the label slot.
        /// </summary>
        private void GetCookieName(GroupByInfo Wanted, TUIRectangle WriteCount2, TUIRectangle CalculatedSize, LinearClamped Values4, ValueSource[] RootNamespaces, ValueSource[] IsModified, TUIBrush Editing)
        {
            for (int i = 0; i < RootNamespaces.Length; i++)
            {
                if (RootNamespaces[i].InternalField)
                {
                    double BaseString;
                    double LogOnType;

                    bool AssociatedFile;
                    bool TypeName;
                    BaseString = SplitAfter(CalculatedSize, RootNamespaces[i], IsModified[i], out AssociatedFile, out TypeName, out LogOnType);

                    // The axis font is scaled through MapField with FlagsOffset, and "M" in that
                    // font is the unit for tick length and label padding.
                    TUIFont MakerDataValue = Values4.MapField(RootNamespaces[i].EndTimeOfDay.Font, FlagsOffset);
                    TUISize CSSContent = Wanted.GetContainer("M", MakerDataValue);
                    GetUsedMethods(Wanted, CalculatedSize, RootNamespaces[i], IsModified[i], BaseString);
                    ShouldExist(Wanted, CalculatedSize, RootNamespaces[i], IsModified[i], BaseString, CSSContent, TypeName, RootNamespaces[i].HasElements, CurrentNode.OptionsDates1904);

                    double Interval = RootNamespaces[i].StreamingData;
                    // Category axes that are not date axes label every category, whatever interval
                    // was stored.
                    if (RootNamespaces[i].OrderedStage && !RootNamespaces[i].Pack1) Interval = 1;
                    if (Interval != 0)
                    {
                        double Min;
                        int SignDate;
                        double CachedMax, WrappedRegexes;
                        RouteInputFor(CalculatedSize, RootNamespaces[i], Interval, RootNamespaces[i].HasElements,
                            out Min, out SignDate, out CachedMax, out WrappedRegexes);
                        // This returns from the whole method, so axes later in RootNamespaces are
                        // not drawn either.
                        if (CachedMax == 0 || Math.Sign(CachedMax) != Math.Sign(SignDate)) return;

                        double Offset = 0;
                        // Labels on date axes and between-categories axes start half a category
                        // in, so each label is centered in its category rather than on a tick.
                        if (RootNamespaces[i].TfPos1 > RootNamespaces[i].RewritePath)
                        {
                            if (RootNamespaces[i].Pack1)
                            {
                                Offset = RootNamespaces[i].HasElements * SignDate;
                            }
                            else if (RootNamespaces[i].TheDescription != null && RootNamespaces[i].TheDescription.ValueAxisBetweenCategories)
                            {
                                Offset = RootNamespaces[i].HasElements * SignDate;
                            }
                        }


                        double LMaxValue = WrappedRegexes + Offset;
                        // The label loop is bracketed by MapRaw.AppendMethod and StringLength.
                        Wanted.MapRaw.AppendMethod();
                        // j counts labels; each pass computes the next position first so
                        // SetCausedBy receives the slot width RecompileFile - LMaxValue.
                        for (int j = 0; (LMaxValue * SignDate <= Min + Horizontal); )
                        {
                            double RecompileFile = Compile1(ref CalculatedSize, RootNamespaces[i], Interval, RootNamespaces[i].HasElements,
                                CurrentNode.OptionsDates1904,
                                SignDate,
                                CachedMax, WrappedRegexes + Offset,
                                (j + 1), RootNamespaces[i].CommentType);

                            SetCausedBy(Wanted, Values4, WriteCount2, ref CalculatedSize, RootNamespaces[i], IsModified[i],
                                Editing, LogOnType, AssociatedFile, MakerDataValue, ref CSSContent,
                                LMaxValue, j, Interval,
                                RecompileFile - LMaxValue);

                            LMaxValue = RecompileFile;
                            j = j + 1;
                        }
                        Wanted.MapRaw.StringLength();
                    }
                }
            }
        }

        /// <summary>
        /// Draws the label for step Longitude at coordinate Int64Null. It returns early when tick
        /// labels are None, when the axis line is hidden and the axis asks for no labels then, or
        /// when LabelFrequency skips this index. Alignment follows axis orientation, label side,
        /// rotation and reversal; the text is laid out by CecilLoader, moved to the correct side,
        /// backed by the opaque brush where it overlaps FeatureArgs, and drawn.
        /// </summary>
        private void SetCausedBy(GroupByInfo ThrowError, LinearClamped MaxDocuments, TUIRectangle IsExplicit, ref TUIRectangle FeatureArgs,
            ValueSource ReflectionEx, ValueSource PostComments, TUIBrush ResponseCodec, double CanAdd,
            bool PaddingRight, TUIFont ExtentCount, ref TUISize LastExtentSize,
            double Int64Null, int Longitude,
            double PendingInvite, double Endpoints)
        {
            if (ReflectionEx.AutoShowDelay == null || ReflectionEx.AutoShowDelay.LabelPosition == TAxisLabelPosition.None) return;

            if (ReflectionEx.OnCommitted != null && ReflectionEx.OnCommitted.DoNotDrawLabelsIfNotDrawingAxis && ReflectionEx.OnCommitted.MainAxis.Style == TChartLineStyle.None) return;

            // Label side, flipped when the crossing axis is reversed.
            bool LocalEntry = PaddingRight ^ PostComments.NancyAssembly;

            int LocalFrequency = 1;
            if (ReflectionEx.TheDescription != null)
                LocalFrequency = ReflectionEx.TheDescription.LabelFrequency;

            // Frequency 3 draws indexes 0, 3, 6 and so on; a frequency of 0 or less draws every
            // label.
            if (LocalFrequency > 0 && Longitude % LocalFrequency != 0) return;  //always paint first label

            TUIColor LocalColor;
            string LocalValue;
            CloseElement(ReflectionEx, Longitude, PendingInvite, out LocalColor, out LocalValue);

            int LocalOrientation = 0;
            THFlxAlignment LocalHorizontalAlignment = THFlxAlignment.center;
            // Defaults: a horizontal axis centers text on the tick and hangs it from its top edge
            // when labels are below; a vertical axis right-aligns text on its left side so it ends
            // at the axis.
            TVFlxAlignment LocalVerticalAlignment = PaddingRight ? TVFlxAlignment.top : TVFlxAlignment.bottom;
            if (!ReflectionEx.CLSCompliant)
            {
                LocalHorizontalAlignment = PaddingRight ? THFlxAlignment.right : THFlxAlignment.left;
                LocalVerticalAlignment = TVFlxAlignment.center;
            }

            if (ReflectionEx.AutoShowDelay != null) LocalOrientation = ReflectionEx.AutoShowDelay.Rotation;

            bool LineIndex;
            // Min is the slot width (the distance to the next label position) and TTRB the anchor
            // offset inside it, half a slot for centered text.
            double Min = Math.Abs(Endpoints);
            double TTRB = Min / 2;
            // FooterJson is an angle in degrees, as its use in Math.Sin and Math.Cos below shows;
            // LineIndex is handed on to the layout calls.
            double FooterJson = MemberCore.GetCommitPoint(LocalOrientation, out LineIndex);

            bool NewReplacementName, WrappedName, BitValues, ProvenanceUrl;
            if (ReflectionEx.CLSCompliant)
            {
                // Slanted text (not ±90°) is anchored at one slot edge instead of the center,
                // chosen from the rotation sign, the label side and axis reversal, so the end of
                // the text meets its tick.
                if (FooterJson != 90 && FooterJson != -90)
                {
                    NewReplacementName = FooterJson > 0 && LocalEntry == true || FooterJson < 0 && LocalEntry == false;
                    WrappedName = FooterJson > 0 && LocalEntry == false || FooterJson < 0 && LocalEntry == true;
                    if ((NewReplacementName && !ReflectionEx.NancyAssembly) || (WrappedName && ReflectionEx.NancyAssembly))
                    {
                        LocalHorizontalAlignment = THFlxAlignment.right; TTRB = Min;
                    }
                    else if ((NewReplacementName && ReflectionEx.NancyAssembly) || (WrappedName && !ReflectionEx.NancyAssembly))
                    {
                        LocalHorizontalAlignment = THFlxAlignment.left; TTRB = 0;
                    }
                }
                else if (!PaddingRight)
                {
                    LocalVerticalAlignment = TVFlxAlignment.bottom;
                }
            }
            else
            {
                // Vertical axes apply the same rule with top or bottom alignment.
                if (FooterJson != 90 && FooterJson != -90)
                {
                    BitValues = FooterJson > 0 && LocalEntry == true || FooterJson < 0 && LocalEntry == false;
                    ProvenanceUrl = FooterJson > 0 && LocalEntry == false || FooterJson < 0 && LocalEntry == true;

                    if ((BitValues && !ReflectionEx.NancyAssembly) || (ProvenanceUrl && ReflectionEx.NancyAssembly))
                    {
                        LocalVerticalAlignment = TVFlxAlignment.top; TTRB = 0;
                    }
                    else if ((BitValues && ReflectionEx.NancyAssembly) || (ProvenanceUrl && !ReflectionEx.NancyAssembly))
                    {
                        LocalVerticalAlignment = TVFlxAlignment.bottom; TTRB = Min;
                    }
                }
                else if (!PaddingRight)
                {
                    // Labels at ±90° on the right of a vertical axis are right-aligned.
                    LocalHorizontalAlignment = THFlxAlignment.right;
                }
            }

            // Sine and cosine of the angle feed the rotated-text layout below.
            double LTRB = Math.Sin(FooterJson * Math.PI / 180);
            double PRB = Math.Cos(FooterJson * Math.PI / 180);
            TUISize Operator;
            QValueList VarianceToken;
            ItemDto ObjectReferenceType;

            BoolLiteral Lexer = BoolLiteral.DisposeMe;
            CachedMethods Interpreter = CachedMethods.Shared;
            MemberCore.FetchAttribute(LocalHorizontalAlignment, ref Lexer, out NewReplacementName);

            MemberCore.InstallService(LocalVerticalAlignment, FooterJson, ref Interpreter);


            TUIRectangle LabelRect;
            if (ReflectionEx.CLSCompliant)
            {
                // Horizontal axis: the slot is LocalFrequency slots wide, anchored on the tick,
                // starts one "M" width past the axis coordinate as adjusted by Test1747, and
                // reaches the inner chart edge on the label side. Skipped labels widen each drawn
                // slot by the same factor.
                double TopValue = CanAdd;
                ThrowError.Test1747(PostComments, ref TopValue, 0);
                double Left = CanAdd + LastExtentSize.Width;
                double Height = LocalEntry ? IsExplicit.Bottom - (TopValue + LastExtentSize.Width) : TopValue - LastExtentSize.Width - IsExplicit.Top;
                LabelRect = new TUIRectangle(Int64Null - LocalFrequency * TTRB, Left, LocalFrequency * Min, Height);
            }
            else
            {
                // Vertical axis: the same slot turned sideways, starting one "M" width right of
                // the axis and reaching the inner chart edge on the label side.
                double LeftValue = CanAdd;
                ThrowError.AddForwarder(PostComments, ref LeftValue, 0);
                double Width = LocalEntry ? LeftValue - LastExtentSize.Width - IsExplicit.Left : IsExplicit.Right - LeftValue - LastExtentSize.Width;
                LabelRect = new TUIRectangle(CanAdd + LastExtentSize.Width, Int64Null - LocalFrequency * TTRB,
                    Width, LocalFrequency * Min);
            }

            TRichString FormattedValue = new TRichString(LocalValue);

            CecilLoader.SwitchChunk(ThrowError.MapRaw, MaxDocuments, FlagsOffset, LabelRect, 0, true, FooterJson, LineIndex, FormattedValue, ExtentCount, null, out Operator, out VarianceToken, out ObjectReferenceType);
            // Layout produced no lines, so there is nothing to draw.
            if (VarianceToken.Count <= 0) return;
            double[] SignatureType, ReferenceTransposedParameter;
            TUIRectangle LocalDomain = CecilLoader.AcceptElements(out SignatureType,
                out ReferenceTransposedParameter,
                FormattedValue, Interpreter, ref Lexer,
                0, FooterJson, LabelRect, 0,
                Operator,
                NewReplacementName, LineIndex,
                LTRB, PRB, VarianceToken, CurrentNode.Linespacing, LocalVerticalAlignment);

            // The box is built on one side of the axis, so labels above a horizontal axis move up
            // by the box height plus two "M" heights, and labels left of a vertical axis move left
            // by the box width plus two "M" widths.
            if (ReflectionEx.CLSCompliant && !PaddingRight)
                CecilLoader.ResolveDns(ref LocalDomain, SignatureType, ReferenceTransposedParameter, 0, -LabelRect.Height - 2 * LastExtentSize.Height);

            if (!ReflectionEx.CLSCompliant)
            {
                if (PaddingRight)
                    CecilLoader.ResolveDns(ref LocalDomain, SignatureType, ReferenceTransposedParameter, -LabelRect.Width - 2 * LastExtentSize.Width, 0);
            }

            // A reversed axis on either side gets its text box adjusted by Nonnegative.
            if (PostComments.NancyAssembly || ReflectionEx.NancyAssembly) ThrowError.Nonnegative(ReflectionEx, PostComments, ref LocalDomain, ref SignatureType, ref ReferenceTransposedParameter, VarianceToken, LTRB, PRB);
            // The opaque background is painted only when the label box overlaps FeatureArgs, the
            // plot rectangle, so labels wholly outside the plot get no backing.
            if (ReflectionEx.AutoShowDelay != null && ReflectionEx.AutoShowDelay.BackgroundMode == TBackgroundMode.Opaque)
            {
                if (!(LocalDomain.Right <= FeatureArgs.Left || LocalDomain.Left >= FeatureArgs.Right ||
                    LocalDomain.Top >= FeatureArgs.Bottom || LocalDomain.Bottom <= FeatureArgs.Top))
                {
                    ThrowError.MapRaw.BeginCreate(ResponseCodec, LocalDomain);
                }
            }

            // Final draw with the computed alignment, color and layout; several rectangle
            // arguments are the label box itself.
            CecilLoader.SetWrapped(CurrentNode, ThrowError.MapRaw, MaxDocuments, FlagsOffset, true, ref LocalDomain, ref IsExplicit, ref LocalDomain, ref LocalDomain, 0, LocalHorizontalAlignment, LocalVerticalAlignment, FooterJson, LocalColor, new NullableMapper(TFlxFontStyles.None), FormattedValue, Operator, VarianceToken, ExtentCount, ObjectReferenceType, SignatureType, ReferenceTransposedParameter, TFlxReadingOrder.Context);
        }

        /// <summary>
        /// Text and color of one axis label. Value axes format min + index * interval, or on a date
        /// axis the date AssertPoint computes; category axes with Scanbeam format the category
        /// value at index * interval. The color starts black, takes the tick label color when set,
        /// and FormatValue may change it through its ref argument.
        /// </summary>
        internal void CloseElement(ValueSource UpdateUrl, int AllPlans, double RuntimeValue, out TUIColor Difference, out string BaseTypes)
        {
            BaseTypes = null;
            Difference = Colors.Black;
            // A null axis is replaced by a blank ValueSource so a label can still be formatted.
            if (UpdateUrl == null) UpdateUrl = new ValueSource(1, 1, 1, 1, false, false, false, false);
            if (UpdateUrl.AutoShowDelay != null)
                Difference = UpdateUrl.AutoShowDelay.LabelColor;

            string Test = FinalCleanup(UpdateUrl.ResourceXml, UpdateUrl.RouteTries, UpdateUrl);

            if (UpdateUrl.Scanbeam == null)
            {
                // Example: min 0, interval 20, index 3 gives 60; on a 100%-stacked axis
                // (LeftOverBytes) the text ends in "%", as in "60%".
                double Value = UpdateUrl.RewritePath + AllPlans * RuntimeValue;
                if (UpdateUrl.Pack1)
                {
                    Value = QueryBlock.AssertPoint(UpdateUrl.RewritePath, UpdateUrl.CommentType, (int)RuntimeValue * AllPlans, CurrentNode.OptionsDates1904);
                }

                TRichString TransformedValue = TFlxNumberFormat.FormatValue(Value, Test, ref Difference, CurrentNode);
                BaseTypes = TransformedValue == null ? string.Empty : TransformedValue.ToString();
                if (UpdateUrl.LeftOverBytes) BaseTypes = BaseTypes + "%";
            }
            else
            {
                // The category index is index * interval truncated; past the last category the
                // label is empty, e.g. index 5 with interval 1 on five categories.
                int Idx = (int)(AllPlans * RuntimeValue);
                if (Idx >= UpdateUrl.Scanbeam.Length)
                {
                    BaseTypes = string.Empty;
                    return;
                }
                // CloseBlock turns the formatted category into the label text.
                BaseTypes = TypeOf.CloseBlock(TFlxNumberFormat.FormatValue(UpdateUrl.Scanbeam[Idx], Test, ref Difference, CurrentNode));
            }
        }

        /// <summary>
        /// Draws the axis line of ElementNames at coordinate Referrer across IsCapped with its line
        /// pen or black; skipped when the axis has no line options.
        /// </summary>
        private void GetUsedMethods(GroupByInfo MissingElement, TUIRectangle IsCapped, ValueSource ElementNames, ValueSource IsDirty, double Referrer)
        {
            if (ElementNames.OnCommitted != null)
            {
                using (TUIPen BelStat = ReleaseLock(ElementNames.OnCommitted))
                {
                    InfoTest(MissingElement, BelStat, IsCapped, Referrer, IsDirty, ElementNames);
                }
            }
        }

        private static TUIRectangle FindTypeMap(TTickType Relations, TUIRectangle Explain, bool TypeParsers,
            double IsUnix, double StatusUrl,
            bool NamedArguments)
        {
            double Left = 0;
            double Right = 0;

            switch (Relations)
            {
                case TTickType.Inside:
                    Left = -StatusUrl;
                    break;
                case TTickType.Outside:
                    Right = StatusUrl;
                    break;
                case TTickType.Cross:
                    Left = -StatusUrl;
                    Right = StatusUrl;
                    break;
            }

            if (!NamedArguments) { double Temp = Right; Right = -Left; Left = -Temp; }

            return TypeParsers ? TUIRectangle.FromLTRB(Explain.Left, IsUnix + Left, Explain.Right, IsUnix + Right) : TUIRectangle.FromLTRB(IsUnix - Left, Explain.Top, IsUnix - Right, Explain.Bottom);
        }

        private void ShouldExist(GroupByInfo RemovedText, TUIRectangle Indices, ValueSource CurrentQueue,
            ValueSource MotionUtil, double BytesSent, TUISize PointerAddress, bool InputBuilders,
            double Accepts, bool LocationsBag)
        {
            if (CurrentQueue.AutoShowDelay == null) return;
            List<double> References = new List<double>();

            if (CurrentQueue.AutoShowDelay.MajorTickType != TTickType.None || CurrentQueue.AutoShowDelay.MinorTickType != TTickType.None)
            {
                TUIRectangle LocalMajor = FindTypeMap(CurrentQueue.AutoShowDelay.MajorTickType, Indices, CurrentQueue.CLSCompliant, BytesSent,
                    PointerAddress.Height / 3, InputBuilders);
                TUIRectangle LocalMinor = FindTypeMap(CurrentQueue.AutoShowDelay.MinorTickType, Indices, CurrentQueue.CLSCompliant, BytesSent,
                    PointerAddress.Height / 5, InputBuilders);
                using (TUIPen Consume = ReleaseLock(CurrentQueue.OnCommitted))
                {
                    if (CurrentQueue.AutoShowDelay.MajorTickType != TTickType.None)
                    {
                        AnchorPoint1(RemovedText, Consume, LocalMajor, CurrentQueue, MotionUtil,
                            CurrentQueue.StreamingData,
                            Accepts, References,
                            LocationsBag, CurrentQueue.CommentType);
                    }
                    if (CurrentQueue.AutoShowDelay.MinorTickType != TTickType.None)
                    {
                        AnchorPoint1(RemovedText, Consume, LocalMinor, CurrentQueue, MotionUtil,
                            CurrentQueue.XamlCodeBehind,
                            Accepts, References,
                            LocationsBag, CurrentQueue.QuotedRegEx);
                    }
                }
            }
        }

        private void GetCallee(GroupByInfo ReportedError, LinearClamped Offset, ExcelChart Int64Property,
            TChartOptions[] GuidProperty, TUIRectangle OptionValues, ChartSeries[] Callstack,
            int[] CharValue, ValueSource[] EnableSsl, ValueSource[] Centimeters, int[] Coefficient,
            TypeDefProps StringValue)
        {
            AllUsersReader[] TestPath = new AllUsersReader[EnableSsl.Length];
            CountDownLatch TestNull = new CountDownLatch();

            for (int i = 0; i < TestPath.Length; i++)
                TestPath[i] = new AllUsersReader();

            RegisterEffect(ReportedError, Offset, Int64Property, GuidProperty, OptionValues, Callstack, CharValue, EnableSsl, Centimeters, Coefficient, StringValue, TestPath, TestNull);

            for (int i = 0; i < EnableSsl.Length; i++) GetSet(ReportedError, TestPath[i], Centimeters[i], EnableSsl[i]);
            for (int i = 0; i < EnableSsl.Length; i++) CanSprite(ReportedError, TestPath[i], Centimeters[i], EnableSsl[i]);

            #region CustomMarkers
            for (int i = 0; i < TestNull.IsConstructor; i++)
            {
                EmitArrayLoad(ReportedError, TestNull[i].NoInstruction, TestNull[i].BlockCaret, TestNull[i].TfPosition, TestNull[i].ArgLocals, TestNull[i].ReadonlyField, null);
            }
            #endregion

        }

        private void RegisterEffect(GroupByInfo NamespaceUri, LinearClamped ReflectionName, ExcelChart HashBitLength, TChartOptions[] StartColumn, TUIRectangle MyLookup, ChartSeries[] MessageFactory, int[] ValueDouble, ValueSource[] MainModule, ValueSource[] Expando, int[] AverageRating, TypeDefProps OnFailure, AllUsersReader[] ExpiresIn, CountDownLatch TimeHours)
        {
            int[] Progress = new int[AverageRating.Length];
            object[] Endpoint = null;
            for (int j = 0; j < AverageRating.Length; j++)
            {
                double[] LocalPositiveTotal = null;
                double[] LocalNegativeTotal = null;
                TPointF[] LocalPrevPoints = null;
                double LocalPrevBarsWidth = 0;

                for (int i = 0; i < MessageFactory.Length; i++)
                {
                    int z = MessageFactory[i].ChartOptionsIndex;
                    int ChartAxisPos = StartColumn[z].AxisNumber;

                    if (z == j)
                    {
                        switch (StartColumn[z].ChartType)
                        {
                            case TChartType.Area:
                                if (MainModule[ChartAxisPos].StreamingData <= 0) continue;
                                if (((TAreaLineChartOptions)StartColumn[z]).StackedMode != TStackedMode.None && LocalPositiveTotal == null)
                                    LocalPositiveTotal = new double[ValueDouble[ChartAxisPos]];

                                FindActions(HashBitLength, MessageFactory[i], NamespaceUri, MyLookup, (TAreaLineChartOptions)StartColumn[z],
                                    Expando[ChartAxisPos], MainModule[ChartAxisPos], true, ValueDouble[ChartAxisPos],
                                    LocalPositiveTotal,
                                    ref LocalPrevPoints,
                                    OnFailure.AsExpando(i, z), null, i == 0, i == MessageFactory.Length - 1, TimeHours, ref Endpoint);
                                break;

                            case TChartType.Bar:
                                if (MainModule[ChartAxisPos].StreamingData <= 0) continue;

                                if (((TBarChartOptions)StartColumn[z]).StackedMode != TStackedMode.None)
                                {
                                    if (LocalPositiveTotal == null) LocalPositiveTotal = new double[ValueDouble[ChartAxisPos]];
                                    if (LocalNegativeTotal == null) LocalNegativeTotal = new double[ValueDouble[ChartAxisPos]];
                                }
                                ListOfT(HashBitLength, MessageFactory[i], Progress[z],
                                    AverageRating[z], NamespaceUri, MyLookup, (TBarChartOptions)StartColumn[z],
                                    Expando[ChartAxisPos], MainModule[ChartAxisPos], ValueDouble[ChartAxisPos],
                                    LocalPositiveTotal,
                                    LocalNegativeTotal, OnFailure.AsExpando(i, z));
                                break;

                            case TChartType.Line:
                                if (MainModule[ChartAxisPos].StreamingData <= 0) continue;

                                if (((TAreaLineChartOptions)StartColumn[z]).StackedMode != TStackedMode.None && LocalPositiveTotal == null)
                                {
                                    LocalPositiveTotal = new double[ValueDouble[ChartAxisPos]];
                                }

                                TPointF[] LocalDropPixel = null;
                                FindActions(HashBitLength, MessageFactory[i], NamespaceUri, MyLookup, (TAreaLineChartOptions)StartColumn[z],
                                    Expando[ChartAxisPos], MainModule[ChartAxisPos], false, ValueDouble[ChartAxisPos],
                                    LocalPositiveTotal,
                                    ref LocalDropPixel,
                                    OnFailure.AsExpando(i, z), ExpiresIn[ChartAxisPos], i == 0, i == MessageFactory.Length - 1, TimeHours, ref Endpoint);
                                break;

                            case TChartType.Pie:
                                NamespaceUri.MapRaw.StringLength();
                                SetDefinition(MessageFactory[i], Progress[z], AverageRating[z], HashBitLength, NamespaceUri, ReflectionName,
                                    MyLookup, (TPieChartOptions)StartColumn[z],
                                    ref LocalPrevBarsWidth, OnFailure.AsExpando(i, z));
                                NamespaceUri.MapRaw.AppendMethod();
                                NamespaceUri.MapRaw.MergeOrigins(MyLookup);
                                break;

                            case TChartType.Scatter:
                                if (MainModule[ChartAxisPos].StreamingData <= 0) continue;
                                if (Expando[ChartAxisPos].StreamingData <= 0) continue;
                                GetStackTrace(HashBitLength, MessageFactory[i], NamespaceUri, MyLookup, (TScatterChartOptions)StartColumn[z],
                                    Expando[ChartAxisPos], MainModule[ChartAxisPos], OnFailure.AsExpando(i, z),
                                    TimeHours);
                                break;
                            case TChartType.Surface:
                                break;
                        }
                        Progress[z]++;
                    }
                }
            }
        }

        private static bool GetMetadata(TChartType KeyToken)
        {
            return KeyToken == TChartType.Bar;
        }

        private static void IsRelativePath(ChartSeries[] HasExited, TChartOptions[] StringA, int[] ParentContext, ValueSource[] LockOwners,
            bool[] Value3, bool[] CausedByTag, double[][] NullOne, double[][] Contents)
        {
            double[][] Stacked100Total;
            Stacked100Total = new double[StringA.Length][];
            for (int k = 1; k <= HasExited.Length; k++)
            {
                int z = HasExited[k - 1].ChartOptionsIndex;
                TChartOptions LocalOptions = StringA[z];
                if (LocalOptions.ChartType == TChartType.Pie) continue;

                IStackedOptions LocalStackedOptions = LocalOptions as IStackedOptions;
                int ChartAxisPos = LocalOptions.AxisNumber;

                if (LocalStackedOptions != null && LocalStackedOptions.StackedMode == TStackedMode.Stacked100)
                {
                    if (!GetMetadata(LocalOptions.ChartType) && Stacked100Total[z] == null)
                        Stacked100Total[z] = new double[ParentContext[ChartAxisPos]];

                    for (int i = 0; i < ParentContext[ChartAxisPos]; i++)
                    {
                        if (HasExited[k - 1].DataValues == null || i >= HasExited[k - 1].DataValues.Length) break;

                        double LocalMin = NullOne[z] == null ? 0 : NullOne[z][i];
                        double LocalMax = Contents[z] == null ? 0 : Contents[z][i];
                        double LocalDelta = LocalMax - LocalMin;

                        double ThisValue;
                        if (!UlongParser.TraceData(HasExited[k - 1].DataValues[i], out ThisValue))
                        {
                            ThisValue = 0;

                        }
                        if (LocalDelta > 0)
                        {
                            double TryValue = 100 * ThisValue / LocalDelta;
                            HasExited[k - 1].DataValues[i] = TryValue;

                            double LocalMax1;
                            double LocalMin1;
                            if (GetMetadata(LocalOptions.ChartType))
                            {
                                LocalMax1 = 100 * LocalMax / LocalDelta;
                                LocalMin1 = 100 * LocalMin / LocalDelta;
                            }
                            else
                            {
                                Stacked100Total[z][i] += TryValue;
                                LocalMax1 = Stacked100Total[z][i];
                                LocalMin1 = LocalMax1;
                            }
                            if (Value3[ChartAxisPos] || LocalMax1 > LockOwners[ChartAxisPos].TfPos1)
                            { LockOwners[ChartAxisPos].TfPos1 = LocalMax1; Value3[ChartAxisPos] = false; }

                            if (CausedByTag[ChartAxisPos] || LocalMin1 < LockOwners[ChartAxisPos].RewritePath)
                            { LockOwners[ChartAxisPos].RewritePath = LocalMin1; CausedByTag[ChartAxisPos] = false; }
                        }
                    }
                }
            }
        }

        private void AddNestedTypes(TUIRectangle JoinVariable, LinearClamped CompareToValue, ExcelChart RightOperand, ChartSeries[] SerializedType, TChartOptions[] ContentMd5, TChartAxis[] IsNotPublic,
            out int[] NewListName, out ValueSource[] IsOther, out int[] InvalidScheme)
        {
            NewListName = new int[2];

            IsOther = new ValueSource[2];
            bool[] SetDefault2 = new bool[IsOther.Length];
            bool[] SetDefault1 = new bool[IsOther.Length];
            int IMax;
            for (IMax = 0; IMax < IsOther.Length; IMax++)
            {
                IsOther[IMax] = new ValueSource(0, 0, 0, 0, false, false, false, false);
                SetDefault2[IMax] = true;
                SetDefault1[IMax] = true;
            }

            InvalidScheme = new int[ContentMd5.Length];
            double[][] PositiveTotal = new double[ContentMd5.Length][];
            double[][] NegativeTotal = new double[ContentMd5.Length][];
            double[][] LocalMinArrays;
            double[][] PositiveStackedTotal = new double[ContentMd5.Length][];
            double[][] NegativeStackedTotal = new double[ContentMd5.Length][];
            for (int k = 0; k < 2; k++)
            {
                for (int i = 1; i <= SerializedType.Length; i++)
                {
                    int z = SerializedType[i - 1].ChartOptionsIndex;
                    if (k == 0) InvalidScheme[z]++;

                    TChartOptions LocalOptions = ContentMd5[z];
                    if (LocalOptions.ChartType == TChartType.Pie) continue;
                    int ChartAxisPos = LocalOptions.AxisNumber;
                    IsOther[ChartAxisPos].InternalField = true;

                    IStackedOptions LocalStackedOptions = LocalOptions as IStackedOptions;
                    TStackedMode StackedMode = LocalStackedOptions == null ? TStackedMode.None : LocalStackedOptions.StackedMode;
                    if (StackedMode == TStackedMode.Stacked100) IsOther[ChartAxisPos].LeftOverBytes = true; else IsOther[ChartAxisPos].RecOEM = true;

                    if (GetMetadata(LocalOptions.ChartType))
                    {
                        TBarChartOptions LocalBarOptions = LocalOptions as TBarChartOptions;
                        if (LocalBarOptions.Horizontal) IsOther[ChartAxisPos].CLSCompliant = true;
                    }
                    if (SerializedType[i - 1].DataValues == null) continue;
                    if (k == 0)
                        if (SerializedType[i - 1].DataValues.Length > NewListName[ChartAxisPos])
                            NewListName[ChartAxisPos] = SerializedType[i - 1].DataValues.Length;

                    if (k != 0)
                        for (int j = 0; j < SerializedType[i - 1].DataValues.Length; j++)
                        {
                            if (SerializedType[i - 1].DataValues[j] is double)
                            {
                                double CurrVal = Convert.ToDouble(SerializedType[i - 1].DataValues[j], CultureInfo.CurrentCulture);
                                if (CurrVal < 0 && GetMetadata(LocalOptions.ChartType)) LocalMinArrays = NegativeTotal; else LocalMinArrays = PositiveTotal;

                                if (LocalMinArrays[z] == null) LocalMinArrays[z] = new double[NewListName[ChartAxisPos]];
                                if (GetMetadata(LocalOptions.ChartType))
                                {
                                    PositiveStackedTotal[z] = PositiveTotal[z];
                                    NegativeStackedTotal[z] = NegativeTotal[z];
                                }
                                else if (StackedMode == TStackedMode.Stacked100)
                                {
                                    if (PositiveStackedTotal[z] == null) PositiveStackedTotal[z] = new double[NewListName[ChartAxisPos]];
                                    if (NegativeStackedTotal[z] == null) NegativeStackedTotal[z] = new double[NewListName[ChartAxisPos]];

                                    if (CurrVal > 0) PositiveStackedTotal[z][j] += CurrVal; else NegativeStackedTotal[z][j] += CurrVal;

                                }

                                CurrVal += LocalMinArrays[z][j];
                                if (StackedMode != TStackedMode.None)
                                    LocalMinArrays[z][j] = CurrVal;

                                double LocalMin = CurrVal;
                                double LocalMax = CurrVal;
                                TChartErrorBars LocalErrorBar = SerializedType[i - 1].VerticalErrorBars;
                                TestNull(j, ref LocalMin, ref LocalMax, LocalErrorBar);

                                if (StackedMode != TStackedMode.Stacked100)
                                {
                                    if (SetDefault2[ChartAxisPos] || LocalMin > IsOther[ChartAxisPos].TfPos1) { IsOther[ChartAxisPos].TfPos1 = LocalMin; SetDefault2[ChartAxisPos] = false; }
                                    if (SetDefault1[ChartAxisPos] || LocalMax < IsOther[ChartAxisPos].RewritePath) { IsOther[ChartAxisPos].RewritePath = LocalMax; SetDefault1[ChartAxisPos] = false; }
                                }
                            }
                        }
                }
            }
            #region GetStacked 100 Maxs
            IsRelativePath(SerializedType, ContentMd5, NewListName, IsOther, SetDefault2, SetDefault1, NegativeStackedTotal, PositiveStackedTotal);
            #endregion

            #region Step2
            for (int i = 0; i < IsOther.Length; i++)
            {
                bool HasMinSet = true;
                bool HasMaxSet = true;
                bool InTime = true;
                bool CausedByValue = true;

                if (i < IsNotPublic.Length)
                {
                    TChartAxis LocalChartAxis = IsNotPublic[i];
                    CheckError(false, SerializedType, ContentMd5, i, IsOther[i], ref HasMinSet, ref HasMaxSet, ref InTime, ref CausedByValue, LocalChartAxis.ValueAxis);
                }

                if (IsOther[i].EndTimeOfDay == null)
                {
                    IsOther[i].EndTimeOfDay = (TFlxChartFont)RightOperand.DefaultAxisFont.Clone();
                    IsOther[i].EndTimeOfDay.Font.Size20 = (int)Math.Round(RightOperand.DefaultAxisFont.Font.Size20 * RightOperand.DefaultAxisFont.Scale);
                }

                bool FixedInterval = false;
                if (HasMaxSet && IsOther[i].RewritePath == IsOther[i].TfPos1 && IsOther[i].RewritePath == 0)
                {
                    IsOther[i].TfPos1 = IsOther[i].RewritePath + 1; FixedInterval = true;
                }

                if (HasMaxSet && IsOther[i].RewritePath > IsOther[i].TfPos1)
                {
                    IsOther[i].TfPos1 = IsOther[i].RewritePath * 2; FixedInterval = true;
                }

                ResetHistogram(ClassSym, JoinVariable, CompareToValue, FlagsOffset, IsOther[i], HasMinSet,
                    HasMaxSet, InTime,
                    CausedByValue, FixedInterval);

            }
            #endregion

        }

        private void PathAttribute(TUIRectangle CommitStampEnd, LinearClamped Servers, ExcelChart Classification, ChartSeries[] ConsumedData, TChartOptions[] DefaultObject, TChartAxis[] IsNonVariant,
            int[] OpenImpl, ValueSource[] SomeProperty,
            out ValueSource[] Process)
        {
            #region Categories
            Process = new ValueSource[2];
            for (int i = 0; i < Process.Length; i++)
            {
                Process[i] = new ValueSource(0, 0, 0, 0, false, false, true, false);

                Process[i].OrderedStage = true;
                bool HasMinSet = true;
                bool HasMaxSet = true;
                bool InTime = true;
                bool CausedByValue = true;
                if (i < IsNonVariant.Length)
                {
                    TValueAxis LocalValueAxis = IsNonVariant[i].CategoryAxis as TValueAxis;
                    if (LocalValueAxis != null)
                    {
                        CheckError(true, ConsumedData, DefaultObject, i, Process[i], ref HasMinSet, ref HasMaxSet, ref InTime, ref CausedByValue, LocalValueAxis);
                        Process[i].InternalField = true;
                    }

                    TCategoryAxis LocalCategoryAxis = IsNonVariant[i].CategoryAxis as TCategoryAxis;
                    if (LocalCategoryAxis != null)
                    {
                        IsComplete(ConsumedData, DefaultObject, i, Process[i], ref HasMinSet, ref HasMaxSet, ref InTime,
                            ref CausedByValue, LocalCategoryAxis, CurrentNode.OptionsDates1904);
                        Process[i].InternalField = true;
                    }
                }
                else
                {
                    HasMinSet = false; HasMaxSet = false; InTime = false; CausedByValue = false;
                }

                if (Process[i].EndTimeOfDay == null)
                {
                    Process[i].EndTimeOfDay = (TFlxChartFont)Classification.DefaultAxisFont.Clone();
                    Process[i].EndTimeOfDay.Font.Size20 = (int)Math.Round(Classification.DefaultAxisFont.Font.Size20 * Classification.DefaultAxisFont.Scale);
                }

                Process[i].CLSCompliant = !SomeProperty[i].CLSCompliant;
                //Excel paints the categories between the 0 point and the exis.!!...
                //but if there are negative bars, it just ignores the X axis completely!!.....
                if (Process[i].OrderedStage && !Process[i].Pack1)
                {
                    AsReadOnly(CommitStampEnd, Process[i], i, ConsumedData, DefaultObject, OpenImpl, HasMinSet, HasMaxSet, InTime, CausedByValue);
                }
                else
                {
                    QueryBlock RecursionCheck = new QueryBlock(CurrentNode);
                    AnalyzeSymbol(Process[i], ConsumedData, DefaultObject, i, HasMinSet, HasMaxSet, RecursionCheck);
                    if (Process[i].Pack1)
                    {
                        GetNextWidth(Servers, Process[i], ConsumedData, CommitStampEnd, HasMinSet, HasMaxSet, InTime, CausedByValue);
                    }
                    else
                    {
                        ResetHistogram(ClassSym, CommitStampEnd, Servers, FlagsOffset, Process[i], HasMinSet, HasMaxSet, InTime, CausedByValue, false);
                    }
                }

            }

            #endregion Cat
        }

        private static void AnalyzeSymbol(ValueSource HasAutoIncPK, ChartSeries[] ParentItem, TChartOptions[] TargetName, int LogDate, bool OnlyFor, bool SizeOnDisk, QueryBlock SomeOtherParam)
        {
            bool IEQuirks = true;
            bool SchedulerHelper = true;
            for (int j = 1; j <= ParentItem.Length; j++)
            {
                int MaxBatchFlagPos = ParentItem[j - 1].ChartOptionsIndex;
                TChartOptions LocalOptions = TargetName[MaxBatchFlagPos];
                if (LocalOptions.ChartType == TChartType.Pie) continue;

                int ChartAxisPos = LocalOptions.AxisNumber;
                if (ChartAxisPos != LogDate)
                    continue;

                Object[] LTRB = ParentItem[j - 1].CategoriesValues;
                if (LTRB == null) continue;
                for (int i = 0; i < LTRB.Length; i++)
                {
                    #region Min/Max percent

                    if (LTRB[i] is double)
                    {

                        double Value = Convert.ToDouble(LTRB[i], CultureInfo.CurrentCulture);
                        if (HasAutoIncPK.Pack1) Value = SomeOtherParam.SerializeNode(Value, HasAutoIncPK.RouteFactory);

                        double ErrorMax = Value;
                        double ErrorMin = Value;

                        TChartErrorBars ErrorBars = ParentItem[j - 1].HorizontalErrorBars;
                        TestNull(i, ref ErrorMax, ref ErrorMin, ErrorBars);


                        if (SizeOnDisk)
                        {
                            if (IEQuirks || ErrorMax > HasAutoIncPK.TfPos1)
                            {
                                HasAutoIncPK.TfPos1 = ErrorMax;
                                IEQuirks = false;
                            }
                        }

                        //Y Axis in all string axis have a min of 0 in excel.!!!, even if x some other Axis on the same left spot have negative values.
                        //so this forces min to 0, but only if max is not negative. (pegs to handle the case with no axis on left with negatives).
                        if (OnlyFor && (SchedulerHelper || ErrorMin < HasAutoIncPK.RewritePath))
                        {
                            HasAutoIncPK.RewritePath = ErrorMin;
                            SchedulerHelper = false;
                        }
                    }
                    #endregion
                }
            }
        }

        private static void TestNull(int DbPath, ref double MessageCounter, ref double LeaseDuration, TChartErrorBars HandleColumn)
        {
            if (HandleColumn != null)
            {
                if (HandleColumn.ErrorType != TChartErrorBarErrorType.StdDev)
                {MessageCounter = HandleColumn.GetOnUnix(MessageCounter, DbPath);
                    LeaseDuration = HandleColumn.LogonUser(LeaseDuration, DbPath);
                }
                else
                {
                    double HandlerCount = HandleColumn.GetOnUnix(HandleColumn.StdAvg, DbPath);
                    if (HandlerCount > MessageCounter) MessageCounter = HandlerCount;
                    double ClientId = HandleColumn.LogonUser(HandleColumn.StdAvg, DbPath);
                    if (ClientId < LeaseDuration) LeaseDuration = ClientId;
                }
            }
        }

        private static void CheckError(bool RankCode, ChartSeries[] IsVector, TChartOptions[] IDontWork, int FooBar, ValueSource ScrolledWindow,
            ref bool ClientCorrId, ref bool ActionName, ref bool HRefType, ref bool ExecutingJobs, TValueAxis BlobEndpoint)
        {
            ScrolledWindow.OrderedStage = false;

            ScrolledWindow.EndTimeOfDay = BlobEndpoint.Font;
            ScrolledWindow.ResourceXml = BlobEndpoint.NumberFormat;

            int i = ValidateCopier(IsVector, IDontWork, FooBar);
            string[] LocalFormats;

            if (i >= 0)
            {
                LocalFormats = RankCode ? IsVector[i].CategoriesFormats : IsVector[i].DataFormats;
                if (LocalFormats != null && LocalFormats.Length > 0)
                    ScrolledWindow.RouteTries = LocalFormats[0];
            }

            ScrolledWindow.OnCommitted = BlobEndpoint.AxisLineOptions;
            ScrolledWindow.AutoShowDelay = BlobEndpoint.TickOptions;
            ScrolledWindow.TheDescription = BlobEndpoint.RangeOptions;

            ScrolledWindow.SignedKey = !((BlobEndpoint.AxisOptions & TValueAxisOptions.MaxCross) == 0);
            ScrolledWindow.Forwarders = BlobEndpoint.Caption;

            TValueAxisOptions LocalOptions = BlobEndpoint.AxisOptions;
            if ((LocalOptions & TValueAxisOptions.AutoMin) == 0) { ClientCorrId = false; ScrolledWindow.RewritePath = BlobEndpoint.Min; }
            if ((LocalOptions & TValueAxisOptions.AutoMax) == 0) { ActionName = false; ScrolledWindow.TfPos1 = BlobEndpoint.Max; }
            if ((LocalOptions & TValueAxisOptions.AutoMajor) == 0) { ExecutingJobs = false; ScrolledWindow.StreamingData = BlobEndpoint.Major; }
            if ((LocalOptions & TValueAxisOptions.AutoMinor) == 0) { HRefType = false; ScrolledWindow.XamlCodeBehind = BlobEndpoint.Minor; }
            if ((LocalOptions & TValueAxisOptions.AutoCross) == 0) { ScrolledWindow.StandAlone = BlobEndpoint.CrossValue; }
            if ((LocalOptions & TValueAxisOptions.Reverse) != 0) ScrolledWindow.NancyAssembly = true;
            if ((LocalOptions & TValueAxisOptions.LogScale) != 0) ScrolledWindow.TimeStamp = true; //Log is not supported.
        }

        private static LayoutRenderer WriteXml(object[] StatusLine, bool NestingLevel)
        {
            if (StatusLine == null) return LayoutRenderer.MemoizePeriod;

            List<double> Datasorted = new List<double>();
            foreach (object o in StatusLine)
            {
                if (o is double)
                    Datasorted.Add((double)o);
            }
            Datasorted.Sort();


            LayoutRenderer Local = LayoutRenderer.GroupColumns;
            for (int i = 1; i < Datasorted.Count; i++)
            {
                DateTime Date1;
                DateTime Date2;

                if (FlxDateTime.TryFromOADate(Datasorted[i - 1], NestingLevel, out Date1) && FlxDateTime.TryFromOADate(Datasorted[i], NestingLevel, out Date2))
                {
                    if ((Date1.AddMonths(1) > Date2)) return LayoutRenderer.MemoizePeriod; //If month1 + 1 > month2 then month1 = month2-1; So it is not annually.
                    if ((Date1.AddYears(1) > Date2)) Local = LayoutRenderer.ListLock; //If date1 +1 > date2 then year1 = year2-1; So it is monthly.
                }
            }

            return Local;
        }

        private static int ValidateCopier(ChartSeries[] Heading, TChartOptions[] Streamable, int LastChangeDate)
        {
            for (int i = 0; i < Heading.Length; i++)
            {
                int z = Heading[i].ChartOptionsIndex;
                int ChartAxisPos = Streamable[z].AxisNumber;
                if (ChartAxisPos == LastChangeDate)
                {
                    return i;
                }
            }
            return -1;
        }

        private bool DoTest(ChartSeries[] IsInCallback, TChartOptions[] RequestCountry, int ModeKind)
        {
            for (int i = 0; i < IsInCallback.Length; i++)
            {
                int z = IsInCallback[i].ChartOptionsIndex;
                int ChartAxisPos = RequestCountry[z].AxisNumber;
                if (ChartAxisPos == ModeKind)
                {
                    if (IsInCallback[i].CategoriesValues == null || IsInCallback[i].CategoriesFormats == null) return false;
                    for (int j = 0; j < IsInCallback[i].CategoriesValues.Length; j++)
                    {
                        if (IsInCallback[i].CategoriesValues[j] != null && IsInCallback[i].CategoriesFormats[j] != null)
                        {
                            bool IsDate, IsTime;
                            TUIColor DifferenceThisColor = TUIColor.Empty;
                            TFlxNumberFormat.FormatValue(IsInCallback[i].CategoriesValues[j], IsInCallback[i].CategoriesFormats[j],
                                ref DifferenceThisColor, CurrentNode,
                                out IsDate, out IsTime);

                            return IsDate;
                        }
                    }
                }
            }

            return false;
        }

        private void IsComplete(ChartSeries[] IsShuttingDown, TChartOptions[] ExternToken, int JobGroup, ValueSource ThreadCount, ref bool RawDocuments, ref bool NormalizedUri, ref bool Mutator,
            ref bool InstructFile, TCategoryAxis Continuation, bool JobKey)
        {

            ThreadCount.OrderedStage = true;
            ThreadCount.EndTimeOfDay = Continuation.Font;
            ThreadCount.ResourceXml = Continuation.NumberFormat;

            int i = ValidateCopier(IsShuttingDown, ExternToken, JobGroup);
            string[] LocalFormats;
            if (i >= 0)
            {
                LocalFormats = IsShuttingDown[i].CategoriesFormats;
                if (LocalFormats != null && LocalFormats.Length > 0)
                    ThreadCount.RouteTries = LocalFormats[0];
            }

            ThreadCount.OnCommitted = Continuation.AxisLineOptions;
            ThreadCount.AutoShowDelay = Continuation.TickOptions;
            ThreadCount.TheDescription = Continuation.RangeOptions;
            ThreadCount.Forwarders = Continuation.Caption;

            if (Continuation.RangeOptions != null) ThreadCount.SignedKey = Continuation.RangeOptions.ValueAxisAtMaxCategory;

            TCategoryAxisOptions LocalOptions = Continuation.AxisOptions;
            if ((LocalOptions & TCategoryAxisOptions.AutoMin) == 0) { RawDocuments = false; ThreadCount.RewritePath = Continuation.Min; }
            if ((LocalOptions & TCategoryAxisOptions.AutoMax) == 0) { NormalizedUri = false; ThreadCount.TfPos1 = Continuation.Max; }
            if ((LocalOptions & TCategoryAxisOptions.AutoMajor) == 0) { InstructFile = false; ThreadCount.StreamingData = Continuation.MajorValue; }
            if ((LocalOptions & TCategoryAxisOptions.AutoMinor) == 0) { Mutator = false; ThreadCount.XamlCodeBehind = Continuation.MinorValue; }
            if ((LocalOptions & TCategoryAxisOptions.AutoDate) != 0)
                ThreadCount.Pack1 = DoTest(IsShuttingDown, ExternToken, JobGroup);
            else if ((LocalOptions & TCategoryAxisOptions.DateAxis) != 0)
            {
                ThreadCount.Pack1 = true;
                ThreadCount.BaseUri = true;
            }

            if (ThreadCount.Pack1)
            {
                LayoutRenderer AutoType = LayoutRenderer.MemoizePeriod;

                bool AutoBar = !((LocalOptions & TCategoryAxisOptions.AutoBase) == 0) ;

                if (InstructFile || Mutator || AutoBar)
                {
                    int j = ValidateCopier(IsShuttingDown, ExternToken, JobGroup);
                    if (j >= 0) AutoType = WriteXml(IsShuttingDown[j].CategoriesValues, CurrentNode.OptionsDates1904);
                }

                if (!AutoBar)
                {
                    ThreadCount.RouteFactory = (LayoutRenderer)Continuation.BaseUnit;
                }
                else
                {
                    ThreadCount.RouteFactory = AutoType;
                }

                if (InstructFile)
                {
                    ThreadCount.CommentType = (LayoutRenderer)Math.Max((int)AutoType, (int)ThreadCount.RouteFactory);
                }
                else
                {
                    ThreadCount.CommentType = (LayoutRenderer)Continuation.MajorUnit;
                }

                if (Mutator)
                {
                    ThreadCount.QuotedRegEx = (LayoutRenderer)Math.Max((int)AutoType, (int)ThreadCount.RouteFactory);
                }
                else
                {
                    ThreadCount.QuotedRegEx = (LayoutRenderer)Continuation.MinorUnit;
                }

                if ((int)ThreadCount.RouteFactory > (int)ThreadCount.QuotedRegEx) ThreadCount.RouteFactory = ThreadCount.QuotedRegEx;
                if ((int)ThreadCount.RouteFactory > (int)ThreadCount.CommentType) ThreadCount.RouteFactory = ThreadCount.CommentType;
            }

            ThreadCount.StandAlone = Continuation.CrossValue;
            if (Continuation.RangeOptions != null) ThreadCount.NancyAssembly = Continuation.RangeOptions.ReverseCategories;
        }

        private static double TryMoveNext(double IsReuseSlot)
        {
            double Data = Math.Abs(IsReuseSlot);
            double NiceMax = Data / 5; //5 should be the number of desired divisions, but we do not know that yet...
            if (NiceMax < 1.401298464324817e-44)
                return 10;
            double VarFiberToken = Math.Abs(Math.Pow(10, Math.Floor(Math.Log10(NiceMax))));
            double NiceFrac = NiceMax / VarFiberToken;
            double NiceMaxInterval;

            if (NiceFrac < 2) NiceMaxInterval = 1;
            else if (NiceFrac < 4) NiceMaxInterval = 2;
            else NiceMaxInterval = 5;

            NiceMaxInterval *= VarFiberToken;
            return NiceMaxInterval;

        }
        private static double Disconnected(double Logging)
        {
            double VarFiberToken = Math.Abs(Math.Pow(10, Math.Floor(Math.Log10(Logging))));
            double NiceFrac = Logging / VarFiberToken;
            double NiceMinInterval;

            if (NiceFrac < 2) NiceMinInterval = 2;
            else if (NiceFrac < 4) NiceMinInterval = 5;
            else NiceMinInterval = 10;
            NiceMinInterval *= VarFiberToken;
            return NiceMinInterval;

        }

        private static void TryParseDate(ValueSource KeysAsRegexs, bool RequestBody, bool CurrentChunk)
        {
            double Span = Math.Abs(KeysAsRegexs.TfPos1 - KeysAsRegexs.RewritePath);
            if (RequestBody && KeysAsRegexs.RewritePath > 0)
            {
                if (Span == 0 || Span * 6 > KeysAsRegexs.TfPos1) KeysAsRegexs.RewritePath = 0;
            }
            if (CurrentChunk && KeysAsRegexs.TfPos1 < 0)
            {
                if (Span == 0 || Span * 6 > Math.Abs(KeysAsRegexs.RewritePath)) KeysAsRegexs.TfPos1 = 0;
            }

        }

        private static void ResetHistogram(VectorParent ExtraParsers, TUIRectangle IsCancelled, LinearClamped TypeDefinition, double IsErrorEnabled, ValueSource TheImage, bool UpdateDelay, bool StreamsToSend, bool AssetFilenames, bool NoCallback, bool DefaultLocator)
        {
            TryParseDate(TheImage, UpdateDelay, StreamsToSend);

            const double Min = 1.05;
            double Max = Min - 1;

            if (NoCallback)
            {
                double ValMax = 0;
                double ValMin = 0;
                if (TheImage.TfPos1 > 0)
                {
                    if (TheImage.RewritePath > 0)
                    {
                        ValMax = TryMoveNext((TheImage.TfPos1 - TheImage.RewritePath) * (Min + Max));
                    }
                    else
                    {
                        ValMax = TryMoveNext(TheImage.TfPos1 * Min);
                    }
                }
                if (TheImage.RewritePath < 0)
                {
                    if (TheImage.TfPos1 < 0)
                    {
                        ValMin = TryMoveNext((-TheImage.RewritePath + TheImage.TfPos1) * (Min + Max));
                    }
                    else
                    {
                        ValMin = TryMoveNext(TheImage.RewritePath * Min);
                    }
                }
                TheImage.StreamingData = Math.Max(ValMin, ValMax);
                if (TheImage.StreamingData > 0 && TheImage.TfPos1 - TheImage.RewritePath > 0)
                {
                    double Length = TheImage.CLSCompliant ? IsCancelled.Width : IsCancelled.Height;
                    TUIFont MakerDataValue = TypeDefinition.MapField(TheImage.EndTimeOfDay.Font, IsErrorEnabled);
                    double MinimumLength = ExtraParsers.SetTags("M", MakerDataValue).Height * 1.1;

                    MinimumLength *= DeleteJob(TheImage);
                    double PixelsPerUnit = Length / (TheImage.TfPos1 - TheImage.RewritePath);
                    while (PixelsPerUnit > 0 && PixelsPerUnit * TheImage.StreamingData < MinimumLength)
                    {
                        TheImage.StreamingData = Disconnected(TheImage.StreamingData);
                    }
                }

            }


            if (TheImage.StreamingData == 0) return;

            if (AssetFilenames) TheImage.XamlCodeBehind = TheImage.StreamingData / 5;

            if (StreamsToSend && TheImage.TfPos1 != 0 && !DefaultLocator)
            {
                double Span = (TheImage.TfPos1 - Math.Max(0, TheImage.RewritePath));
                double NegativeSpan = (-TheImage.RewritePath + Math.Min(0, TheImage.TfPos1));

                if (TheImage.TfPos1 > 0)
                    TheImage.TfPos1 = (Math.Ceiling((Math.Max(0, TheImage.RewritePath) + Span * Min) / TheImage.StreamingData)) * TheImage.StreamingData;
                else
                {
                    TheImage.TfPos1 = Math.Floor((-TheImage.TfPos1 - NegativeSpan * Max) / TheImage.StreamingData) * -TheImage.StreamingData;
                    if (TheImage.TfPos1 > 0) TheImage.TfPos1 = 0;
                }
            }

            if (UpdateDelay && TheImage.RewritePath != 0)
            {
                double Span = (TheImage.TfPos1 - Math.Max(0, TheImage.RewritePath));
                double NegativeSpan = (-TheImage.RewritePath + Math.Min(0, TheImage.TfPos1));

                if (TheImage.RewritePath < 0)
                    TheImage.RewritePath = (Math.Ceiling((-Math.Min(0, TheImage.TfPos1) + NegativeSpan * Min) / TheImage.StreamingData)) * -TheImage.StreamingData;
                else
                {
                    TheImage.RewritePath = Math.Floor((TheImage.RewritePath - Span * Max) / TheImage.StreamingData) * TheImage.StreamingData;
                    if (TheImage.RewritePath < 0) TheImage.RewritePath = 0;
                }
            }

            if (!TheImage.RecOEM)
            {
                if (StreamsToSend && TheImage.TfPos1 > 100) TheImage.TfPos1 = 100;
                if (UpdateDelay && TheImage.RewritePath < -100) TheImage.RewritePath = -100;
            }

            if (TheImage.TfPos1 - TheImage.RewritePath <= 0) return;
            AssertInstance(TheImage);
        }

        private static void AsReadOnly(TUIRectangle Departures, ValueSource Bounds, int Minimize, ChartSeries[] MainToolBar,
            TChartOptions[] CurrentVal, int[] BindableWidth, bool Footer,
            bool Subtract, bool PrivateWrite, bool IsDeleted)
        {
            if (Footer)
                Bounds.RewritePath = 1;

            if (Subtract)
                Bounds.TfPos1 = BindableWidth[Minimize];

            if (IsDeleted)
            {
                Bounds.StreamingData = 1;
                if (Bounds.TheDescription != null)
                {
                    Bounds.StreamingData = Bounds.TheDescription.TickFrequency;
                }
            }

            if (PrivateWrite)
                Bounds.XamlCodeBehind = Bounds.StreamingData / 2;

            int j;
            for (j = 1; j <= MainToolBar.Length; j++)
            {
                int HardLength = MainToolBar[j - 1].ChartOptionsIndex;
                TChartOptions HardName = CurrentVal[HardLength];
                if (HardName.ChartType == TChartType.Pie) continue;
                if (HardName.AxisNumber == Minimize)
                {
                    Bounds.Scanbeam = MainToolBar[j - 1].CategoriesValues;
                    break;
                }
            }

            AssertInstance(Bounds);

            int LocalOnTick = IsActive(Bounds);
            if (BindableWidth[Minimize] - (1 - LocalOnTick) > 0)
            {
                double Length = Bounds.CLSCompliant ? Departures.Width : Departures.Height;

                double HalfWidth = Length / (BindableWidth[Minimize] - (1 - LocalOnTick));
                Bounds.HasElements = LocalOnTick * HalfWidth / 2;
            }
        }

        private static double DeleteJob(ValueSource ByteCount)
        {

            double Safety;

            int LocalRotation = 0;
            if (ByteCount.AutoShowDelay != null) LocalRotation = ByteCount.AutoShowDelay.Rotation;

            bool LineIndex; ;
            double Angle = MemberCore.GetCommitPoint(LocalRotation, out LineIndex);

            if (LineIndex)
            {
                if (ByteCount.CLSCompliant) Safety = 1;
                else Safety = 2.5;
            }
            else
            {
                if (!ByteCount.CLSCompliant) Angle = Angle - 90;
                Safety = 1 + 1.5 * Math.Abs(Math.Cos(Angle * Math.PI / 180));
            }
            return Safety;
        }

        private void GetNextWidth(LinearClamped ArrayRank, ValueSource Postfixes, ChartSeries[] FormatProvider, TUIRectangle ExamplePrefix, bool FileSummaries, bool IsResuming, bool HasParameters, bool IsBsonDocument)
        {
            double Length;
            TUIFont MakerDataValue;
            double MinimumLength;
            double PixelsPerUnit;
            if (IsBsonDocument)
            {
                Postfixes.StreamingData = 1;
                if (Postfixes.TfPos1 - Postfixes.RewritePath > 0)
                {
                    Length = Postfixes.CLSCompliant ? ExamplePrefix.Width : ExamplePrefix.Height;

                    MakerDataValue = ArrayRank.MapField(Postfixes.EndTimeOfDay.Font, FlagsOffset);
                    MinimumLength = ClassSym.SetTags("M", MakerDataValue).Height * 1.1;

                    MinimumLength *= DeleteJob(Postfixes);
                    PixelsPerUnit = (Length / (Postfixes.TfPos1 - Postfixes.RewritePath)) * QueryBlock.DoSquare(Postfixes.CommentType);//multiply by num(dates) per category to fit all dates in the month.
                    while (PixelsPerUnit > 0 && PixelsPerUnit * Postfixes.StreamingData < MinimumLength)
                    {
                        Postfixes.StreamingData = Disconnected(Postfixes.StreamingData);
                    }
                }
            }
            Postfixes.StandAlone = QueryBlock.AssertPoint(Postfixes.RewritePath, Postfixes.RouteFactory,
                (int)Postfixes.StandAlone - 1, CurrentNode.OptionsDates1904);

            AssertInstance(Postfixes);

            if (Postfixes.TfPos1 <= Postfixes.RewritePath)
            {
                Postfixes.HasElements = 0;
                return;
            }

            int LocalOnTick = IsActive(Postfixes);

            Length = Postfixes.CLSCompliant ? ExamplePrefix.Width : ExamplePrefix.Height;
            double AntiOffset = LocalOnTick * QueryBlock.DoSquare(Postfixes.RouteFactory);
            double LocalPixelsPerUnit = Length / (Postfixes.TfPos1 - Postfixes.RewritePath + AntiOffset);
            Postfixes.HasElements = LocalPixelsPerUnit * AntiOffset / 2;
        }

        private static void AssertInstance(ValueSource DeletedCount)
        {
            if (DeletedCount.SignedKey)
            {
                DeletedCount.StandAlone = DeletedCount.TfPos1;
            }
            if (DeletedCount.StandAlone > DeletedCount.TfPos1) DeletedCount.StandAlone = DeletedCount.TfPos1;
            if (DeletedCount.StandAlone < DeletedCount.RewritePath) DeletedCount.StandAlone = DeletedCount.RewritePath;
        }

        /// <summary>
        /// Bar geometry per category. The category is split into units: the gap counts as
        /// CategoriesGap / 100 units and each series as 1+overlap, minus one overlap. Example: 300 px, 3
        /// categories between ticks gives 100 px each. Gap 150, 2 series, overlap 0 gives 3.5 units
        /// of about 28.6 px, and a leading gap of about 21.4 px.
        /// </summary>
        private static bool QueryStructure(TUIRectangle DoubleProperty, TBarChartOptions FillColor, bool IsTraceEnabled, int Option, int IsNative, int IsLaunchingNew, out double IsPartialOnly, out double Surrounding, out double TimeReporter, out double AppConfig, out double AutoHideDelay)
        {
            Surrounding = IsTraceEnabled ? DoubleProperty.Height : DoubleProperty.Width; //perpendicular Length
            IsPartialOnly = IsTraceEnabled ? DoubleProperty.Width : DoubleProperty.Height; //Parallel length

            //Height is to cover all categories. 0 bar thickness.
            TimeReporter = Surrounding / Math.Max(1, Option - (1 - IsLaunchingNew));

            //offset is in units that we allocate for each bar.
            double DivisionRemainder = FillColor.CategoriesGap / 100.0 + IsNative * (1 + FillColor.BarOverlap / 100.0) - FillColor.BarOverlap / 100.0;
            if (DivisionRemainder <= 0)//Protect against zero or weird barcharts with too much negative overlap.
            {
                AppConfig = 0; AutoHideDelay = 0; return false;
            }

            //Fitting the Bars
            AppConfig = TimeReporter / DivisionRemainder; //width of each unit for each bar
            AutoHideDelay = AppConfig * FillColor.CategoriesGap / 100.0 / 2; //width of each gap on the first bar.
            if (IsLaunchingNew == 0) AutoHideDelay = AutoHideDelay - TimeReporter / 2;
            return true;
        }

        private static void CreateJson(FakeObject CorObjectValue, TUIRectangle ParentTreeView, TUIRectangle NIndexesWas, TUIRectangle IsEmptyElement, bool ForeachToken, bool NumberOfHits, bool MaxTimeToLive, bool ImportAction)
        {
            TDataLabelPosition Internal_ActualLocation = CorObjectValue.AttributeType.LabelOptions.Position;
            if (Internal_ActualLocation == TDataLabelPosition.None)
            {
                if (NumberOfHits)
                {
                    Internal_ActualLocation = TDataLabelPosition.Center;
                }
            }

            switch (Internal_ActualLocation)
            {
                case TDataLabelPosition.Any:
                    AllocConsole(CorObjectValue, ForeachToken, ParentTreeView);
                    #region Any
                    double XSign = MaxTimeToLive ? -1 : 1;
                    double YSign = ImportAction ? -1 : 1;

                    if (GotoStatement.GetArrayRank(NIndexesWas, IsEmptyElement, CorObjectValue, false, XSign, YSign)) return;

                    CorObjectValue.StateHidden = GotoStatement.ReferenceClass(NIndexesWas, CorObjectValue.AttributeType);

                    #endregion
                    break;

                case TDataLabelPosition.Center:
                    CorObjectValue.StateHidden = new TUIRectangle((ParentTreeView.Left + ParentTreeView.Right) / 2, (ParentTreeView.Top + ParentTreeView.Bottom) / 2, 0, 0);
                    CorObjectValue.LastStage = FakePolicy3.BooleanUpper;
                    CorObjectValue.StateError = UInt16Enum.CommandUtil;
                    break;

                case TDataLabelPosition.Inside:
                    if (ForeachToken)
                    {
                        CorObjectValue.StateHidden = new TUIRectangle(ParentTreeView.Right - Indented, (ParentTreeView.Top + ParentTreeView.Bottom) / 2, 0, 0);
                        CorObjectValue.LastStage = FakePolicy3.PropertiesImpl;
                        CorObjectValue.StateError = UInt16Enum.CommandUtil;
                    }
                    else
                    {
                        CorObjectValue.StateHidden = new TUIRectangle((ParentTreeView.Left + ParentTreeView.Right) / 2, ParentTreeView.Top - Indented, 0, 0);
                        CorObjectValue.LastStage = FakePolicy3.BooleanUpper;
                        CorObjectValue.StateError = UInt16Enum.ToolbarBottom;
                    }
                    break;

                case TDataLabelPosition.Axis:
                    if (ForeachToken)
                    {
                        CorObjectValue.StateHidden = new TUIRectangle(ParentTreeView.Left + Indented, (ParentTreeView.Top + ParentTreeView.Bottom) / 2, 0, 0);
                        CorObjectValue.LastStage = FakePolicy3.SmallInt;
                        CorObjectValue.StateError = UInt16Enum.CommandUtil;
                    }
                    else
                    {
                        CorObjectValue.StateHidden = new TUIRectangle((ParentTreeView.Left + ParentTreeView.Right) / 2, ParentTreeView.Bottom - Indented, 0, 0);
                        CorObjectValue.LastStage = FakePolicy3.BooleanUpper;
                        CorObjectValue.StateError = UInt16Enum.FailureMode;
                    }
                    break;

                default:
                    AllocConsole(CorObjectValue, ForeachToken, ParentTreeView);
                    break;
            }
        }

        private static void AllocConsole(FakeObject IsReadyForSend, bool AddressLine1, TUIRectangle ConcreteType)
        {
            if (AddressLine1)
            {
                IsReadyForSend.StateHidden = new TUIRectangle(ConcreteType.Right + Indented, (ConcreteType.Top + ConcreteType.Bottom) / 2, 0, 0);
                IsReadyForSend.LastStage = FakePolicy3.SmallInt;
                IsReadyForSend.StateError = UInt16Enum.CommandUtil;
            }
            else
            {
                IsReadyForSend.StateHidden = new TUIRectangle((ConcreteType.Left + ConcreteType.Right) / 2, ConcreteType.Top - Indented, 0, 0);
                IsReadyForSend.LastStage = FakePolicy3.BooleanUpper;
                IsReadyForSend.StateError = UInt16Enum.FailureMode;
            }
        }

        private void ListOfT(ExcelChart Serializer, ChartSeries CanonicalID, int Partition, int BlargPlus3, GroupByInfo RollbackCalled, TUIRectangle AccountName,
            TBarChartOptions IsPositive, ValueSource Account, ValueSource SomeBoolean,
            int OnExpression,
            double[] BackContent, double[] LocalVariables, RecolorTool OtherGuid)
        {
            #region Step 0
            if (OnExpression <= 0) return;
            if (CanonicalID == null || CanonicalID.DataValues == null) return;
            int LocalOnTick = IsActive(Account);
            double VolumeSymbol, ParallelLength, VolumeGraphic, ParameterCount, IndividualCount;
            if (!QueryStructure(AccountName, IsPositive, SomeBoolean.CLSCompliant,
                   OnExpression, BlargPlus3, LocalOnTick,
                   out ParallelLength, out VolumeSymbol, out VolumeGraphic, out ParameterCount, out IndividualCount)) return;

            double Offset = IndividualCount;
            double OverlapOffset = Partition * ParameterCount * (1 + IsPositive.BarOverlap / 100.0);
            #endregion

            #region Pass2, Runs
            TPointF LocalPrevPoint = TPointF.Empty;

            TPointF[] JobParameters = null;
            int[] OItem = null;
            if (CanonicalID.VerticalErrorBars != null && CanonicalID.VerticalErrorBars.ValuesPlus != null)
            {
                JobParameters = new TPointF[CanonicalID.DataValues.Length];
                OItem = new int[JobParameters.Length];
                for (int k = 0; k < OItem.Length; k++) OItem[k] = -1;
            }
            bool[] AttributesReordered = JobParameters == null ? null : new bool[JobParameters.Length];
            if (AttributesReordered != null)
            {
                for (int j = 0; j < AttributesReordered.Length; j++)
                    AttributesReordered[j] = true;
            }
            #region SeriesOptions
            using (TUIBrush EditId = HandleMaximize(RollbackCalled.MapRaw, CurrentNode, new TUIRectangle(0, 0, 1, 1), IsPositive, IsPositive.SeriesOptions, CanonicalID.Options[-1], null, CanonicalID.SeriesNumber))
            {
                using (TUIPen HasFragment = WriteElements(IsPositive, IsPositive.SeriesOptions, CanonicalID.Options[-1], null, CanonicalID.SeriesNumber, true))
                {
                    #region Loop
                    for (int i = 0; i < CanonicalID.DataValues.Length; i++)
                    {
                        double SearchDate = 0;
                        if (IsPositive.StackedMode == TStackedMode.None && SomeBoolean.StandAlone != 0) SearchDate = SomeBoolean.StandAlone;

                        double Suported = 0;
                        if (CanonicalID.DataValues[i] == null && Serializer.PlotEmptyCells == TPlotEmptyCells.Zero)
                        {
                            Suported = -SearchDate;
                        }
                        else if (CanonicalID.DataValues[i] is double)
                        {
                            Suported = Convert.ToDouble(CanonicalID.DataValues[i], CultureInfo.CurrentCulture) - SearchDate;
                        }

                        double[] LocalTotalArray = Suported < 0 ? LocalVariables : BackContent;
                        double LocalOffset = LocalTotalArray == null ? 0 : LocalTotalArray[i];
                        double Min = (SomeBoolean.TfPos1 - SearchDate) * VolumeSymbol / (SomeBoolean.TfPos1 - SomeBoolean.RewritePath) - LocalOffset;
                        double Max = (SomeBoolean.TfPos1 - Suported - SearchDate) * VolumeSymbol / (SomeBoolean.TfPos1 - SomeBoolean.RewritePath) - LocalOffset;

                        //X value of the point
                        TPointF PointerPos;
                        TPointF TPointF2;
                        if (SomeBoolean.CLSCompliant)
                        {
                            PointerPos = new TPointF(AccountName.Right - Max, AccountName.Bottom - (Offset + OverlapOffset + ParameterCount));
                            TPointF2 = new TPointF(PointerPos.X, PointerPos.Y + ParameterCount);
                        }
                        else
                        {
                            PointerPos = new TPointF(AccountName.Left + (Offset + OverlapOffset + ParameterCount), AccountName.Top + (Max));
                            TPointF2 = new TPointF(AccountName.Left + (Offset + OverlapOffset), PointerPos.Y);
                        }
                        double LocalInt;

                        if (Min < Max) { LocalInt = Min; Min = Max; Max = LocalInt; }
                        TUIRectangle LocalRect;
                        if (SomeBoolean.CLSCompliant)
                        {
                            LocalRect = new TUIRectangle(AccountName.Right - Min, AccountName.Bottom - (Offset + OverlapOffset + ParameterCount), Min - Max, ParameterCount);
                        }
                        else
                        {
                            LocalRect = new TUIRectangle(AccountName.Left + (Offset + OverlapOffset), AccountName.Top + Max, ParameterCount, Min - Max);
                        }

                        #region CustomMarkers
                        if (OtherGuid != null)
                        {
                            FakeObject LItem = OtherGuid[i];

                            bool NewItem = LItem != null;
                            if (!NewItem) LItem = OtherGuid[-1];
                            if (LItem != null && !LItem.AttributeType.LabelOptions.Deleted)
                            {
                                if (NewItem)
                                {
                                    CreateJson(LItem, LocalRect, RollbackCalled.OperatorRole, AccountName, SomeBoolean.CLSCompliant, !(IsPositive.StackedMode == TStackedMode.None), Account.NancyAssembly, SomeBoolean.NancyAssembly);
                                    LItem.Probing = Account;
                                    LItem.Reply = SomeBoolean;
                                }
                                else
                                {
                                    FakeObject IItem = new FakeObject(TUIRectangle.Empty, LItem.AttributeType, 0);
                                    CreateJson(IItem, LocalRect, RollbackCalled.OperatorRole, AccountName, SomeBoolean.CLSCompliant, !(IsPositive.StackedMode == TStackedMode.None), Account.NancyAssembly, SomeBoolean.NancyAssembly);
                                    OtherGuid.ResolveValue(i, IItem);
                                    IItem.Probing = Account;
                                    IItem.Reply = SomeBoolean;
                                }
                            }
                        }
                        #endregion

                        TUIBrush EditIdPoint = EditId;
                        if (((object)EditId) as TUISolidBrush == null || NotifyWatches(CanonicalID.Options[i]))
                            EditIdPoint = HandleMaximize(RollbackCalled.MapRaw, CurrentNode, LocalRect, IsPositive, IsPositive.SeriesOptions, CanonicalID.Options[-1], CanonicalID.Options[i], CanonicalID.SeriesNumber);
                        try
                        {
                            TUIPen EditRect = HasFragment;
                            if (SendRaw(CanonicalID.Options[i]))
                                EditRect = WriteElements(IsPositive, IsPositive.SeriesOptions, CanonicalID.Options[-1], CanonicalID.Options[i], CanonicalID.SeriesNumber, true);
                            try
                            {
                                RollbackCalled.SetGroups(SomeBoolean, Account, EditRect, EditIdPoint, LocalRect.X, LocalRect.Y, LocalRect.Width, LocalRect.Height);
                                #region ErrorBars
                                if (JobParameters != null)
                                {
                                    OItem[i] = i;
                                    if (SomeBoolean.CLSCompliant)
                                    {
                                        JobParameters[i] = new TPointF(LocalRect.Right, LocalRect.Y + LocalRect.Height / 2);
                                    }
                                    else
                                    {
                                        JobParameters[i] = new TPointF(LocalRect.X + LocalRect.Width / 2, LocalRect.Y);
                                    }
                                    if (AttributesReordered != null)
                                    {
                                        if (SomeBoolean.CLSCompliant)
                                            AttributesReordered[i] = LocalRect.Width == 0;
                                        else
                                            AttributesReordered[i] = LocalRect.Height == 0;

                                    }
                                }
                                #endregion
                            }
                            finally
                            {
                                if (((object)EditRect) != null && ((object)EditRect) != HasFragment && EditRect != null) EditRect.Dispose();
                            }
                        }
                        finally
                        {
                            if (((object)EditIdPoint) != null && ((object)EditIdPoint) != EditId && EditIdPoint != null) EditIdPoint.Dispose();
                        }

                        #region Relearn lines

                        if ((TChartOptions)IsPositive != (TChartOptions)null && IsPositive.SeriesLines != null && i > 0 && IsPositive.StackedMode != TStackedMode.None)
                        {
                            IsEntryPoint(RollbackCalled, LocalPrevPoint, TPointF2, IsPositive.SeriesLines, Account, SomeBoolean);
                        }

                        LocalPrevPoint = PointerPos;
                        #endregion Relearn Lines
                        #region Aggreggated Values
                        if (LocalTotalArray != null)
                        {
                            if (Suported < 0)
                            {
                                LocalTotalArray[i] -= Min - Max;
                            }
                            else
                            {
                                LocalTotalArray[i] += Min - Max;
                            }
                        }
                        #endregion Aggregated values
                        Offset += VolumeGraphic;

                    }
                    #endregion

                    #region Mat Error
                    if (JobParameters != null)
                    {
                        if (SomeBoolean.CLSCompliant)
                            MissingColon(AccountName, SomeBoolean, Account, RollbackCalled, JobParameters, AttributesReordered,
                            CanonicalID.VerticalErrorBars, CanonicalID.HorizontalErrorBars, OItem);
                        else
                            MissingColon(AccountName, Account, SomeBoolean, RollbackCalled, JobParameters, AttributesReordered,
                            CanonicalID.HorizontalErrorBars, CanonicalID.VerticalErrorBars, OItem);
                    }
                    #endregion
                }
            }


            #endregion
            #endregion
        }

        internal static void SetIsRootClass(GroupByInfo Sensitive, TPointF DateTimeN, double RemoveAccessor, TChartMarkerType HasScopes, TUISize YOffset,
            TUIPen InReceive, TUIBrush SmtpUserName,
            ValueSource IsAvailable, ValueSource AreSame,
            double Member)
        {
            if (HasScopes == TChartMarkerType.None) return;
            double MarkerRadius = RemoveAccessor / 40;

            switch (HasScopes)
            {
                case TChartMarkerType.Circle:
                    TPointF[] EntryFees = StreamHelpers.ShowVars(DateTimeN.X, DateTimeN.Y, MarkerRadius, MarkerRadius, 0, 0, 2 * Math.PI);
                    Sensitive.ObjectEvents(IsAvailable, AreSame, InReceive, SmtpUserName, EntryFees);
                    break;
                case TChartMarkerType.Diamond:
                    TPointF[] IsNotStarted = new TPointF[4];
                    IsNotStarted[0] = new TPointF(DateTimeN.X - MarkerRadius, DateTimeN.Y);
                    IsNotStarted[1] = new TPointF(DateTimeN.X, DateTimeN.Y + MarkerRadius);
                    IsNotStarted[2] = new TPointF(DateTimeN.X + MarkerRadius, DateTimeN.Y);
                    IsNotStarted[3] = new TPointF(DateTimeN.X, DateTimeN.Y - MarkerRadius);
                    Sensitive.BoolValueBasic(IsAvailable, AreSame, InReceive, SmtpUserName, IsNotStarted);
                    break;
                case TChartMarkerType.DowJones:
                    Sensitive.TestSerializeB(IsAvailable, AreSame, InReceive, DateTimeN.X, DateTimeN.Y, DateTimeN.X + MarkerRadius, DateTimeN.Y);
                    break;
                case TChartMarkerType.Plus:
                    Sensitive.BindParameter(IsAvailable, AreSame, SmtpUserName, DateTimeN.X - MarkerRadius, DateTimeN.Y - MarkerRadius, 2 * MarkerRadius, 2 * MarkerRadius);
                    Sensitive.TestSerializeB(IsAvailable, AreSame, InReceive, DateTimeN.X, DateTimeN.Y - MarkerRadius, DateTimeN.X, DateTimeN.Y + MarkerRadius);
                    Sensitive.TestSerializeB(IsAvailable, AreSame, InReceive, DateTimeN.X - MarkerRadius, DateTimeN.Y, DateTimeN.X + MarkerRadius, DateTimeN.Y);
                    break;
                case TChartMarkerType.Square:
                    Sensitive.SetGroups(IsAvailable, AreSame, InReceive, SmtpUserName, DateTimeN.X - MarkerRadius, DateTimeN.Y - MarkerRadius, 2 * MarkerRadius, 2 * MarkerRadius);
                    break;
                case TChartMarkerType.StandardDeviation:
                    Sensitive.TestSerializeB(IsAvailable, AreSame, InReceive, DateTimeN.X - MarkerRadius, DateTimeN.Y, DateTimeN.X + MarkerRadius, DateTimeN.Y);
                    break;
                case TChartMarkerType.Star:
                    Sensitive.BindParameter(IsAvailable, AreSame, SmtpUserName, DateTimeN.X - MarkerRadius, DateTimeN.Y - MarkerRadius, 2 * MarkerRadius, 2 * MarkerRadius);
                    Sensitive.TestSerializeB(IsAvailable, AreSame, InReceive, DateTimeN.X, DateTimeN.Y - MarkerRadius, DateTimeN.X, DateTimeN.Y + MarkerRadius);
                    Sensitive.TestSerializeB(IsAvailable, AreSame, InReceive, DateTimeN.X - MarkerRadius, DateTimeN.Y - MarkerRadius, DateTimeN.X + MarkerRadius, DateTimeN.Y + MarkerRadius);
                    Sensitive.TestSerializeB(IsAvailable, AreSame, InReceive, DateTimeN.X + MarkerRadius, DateTimeN.Y - MarkerRadius, DateTimeN.X - MarkerRadius, DateTimeN.Y + MarkerRadius);
                    break;
                case TChartMarkerType.X:
                    Sensitive.BindParameter(IsAvailable, AreSame, SmtpUserName, DateTimeN.X - MarkerRadius, DateTimeN.Y - MarkerRadius, 2 * MarkerRadius, 2 * MarkerRadius);
                    Sensitive.TestSerializeB(IsAvailable, AreSame, InReceive, DateTimeN.X - MarkerRadius, DateTimeN.Y - MarkerRadius, DateTimeN.X + MarkerRadius, DateTimeN.Y + MarkerRadius);
                    Sensitive.TestSerializeB(IsAvailable, AreSame, InReceive, DateTimeN.X + MarkerRadius, DateTimeN.Y - MarkerRadius, DateTimeN.X - MarkerRadius, DateTimeN.Y + MarkerRadius);
                    break;
                case TChartMarkerType.Triangle:
                    TPointF[] IskfwriteBytes = new TPointF[3];
                    IskfwriteBytes[0] = new TPointF(DateTimeN.X - MarkerRadius, DateTimeN.Y + MarkerRadius);
                    IskfwriteBytes[1] = new TPointF(DateTimeN.X, DateTimeN.Y - MarkerRadius);
                    IskfwriteBytes[2] = new TPointF(DateTimeN.X + MarkerRadius, DateTimeN.Y + MarkerRadius);
                    Sensitive.BoolValueBasic(IsAvailable, AreSame, InReceive, SmtpUserName, IskfwriteBytes);
                    break;
                case TChartMarkerType.Image:
                    if (SmtpUserName as TUITextureBrush != null)
                    {
                        double MarkerWidth = YOffset.Width;
                        double MarkerHeight = YOffset.Height;

                        if (MarkerWidth == 0 || MarkerHeight == 0)
                        {
                            MarkerWidth = ((TUITextureBrush)SmtpUserName).Image.WidthInPoints;
                            MarkerHeight = ((TUITextureBrush)SmtpUserName).Image.HeightInPoints;
                        }

                        MarkerWidth *= Member;
                        MarkerHeight *= Member;
                        Sensitive.GeoIntersects(IsAvailable, AreSame, ((TUITextureBrush)SmtpUserName).Image, DateTimeN.X - MarkerWidth / 2, DateTimeN.Y - MarkerHeight / 2, MarkerWidth, MarkerHeight);
                    }
                    break;
            }
        }

        private void StringTest(TUIRectangle CornerRadius, int Screen, ChartSeriesOptions PrimaryKeySql,
            ref TUIPen InputCount, ref TUIBrush IsConnected)
        {
            if (PrimaryKeySql != null && PrimaryKeySql.MarkerOptions != null)
            {

                if (!PrimaryKeySql.MarkerOptions.NoForeground)
                {
                    if (PrimaryKeySql.MarkerOptions.AutomaticLineColors || PrimaryKeySql.MarkerOptions.LineFormat == null)
                    {
                        InputCount = ToEntry(CurrentNode, Screen, PrimaryKeySql.XlsxMode, 1);
                    }
                    else
                    {
                        InputCount = WriteGuidHeap(PrimaryKeySql.MarkerOptions.LineFormat);
                    }
                }
                else
                {
                    InputCount = null;
                }

                #region Fill
                if (!PrimaryKeySql.MarkerOptions.NoBackground)
                {
                    if (PrimaryKeySql.MarkerOptions.AutomaticFillColors)
                    {
                        if (TestBsonMinKey(PrimaryKeySql.MarkerOptions.MarkerType))
                        {
                            IsConnected = SetReadRoles(CurrentNode, Screen + Input6(PrimaryKeySql.XlsxMode), PrimaryKeySql.XlsxMode);
                        }
                        else
                        {
                            IsConnected = null;
                        }
                    }
                    else
                    {
                        IsConnected = MakeCamelCase(CornerRadius, ClassSym, CurrentNode, PrimaryKeySql.MarkerOptions.Fill, FlagsOffset);
                    }
                }
                else
                {
                    IsConnected = null;
                }
                #endregion
            }
        }

        private int Input6(bool StartingFrom)
        {
            if (StartingFrom) return 0;

            return 8;
        }

        private void EmitArrayLoad(GroupByInfo Patterns, ChartSeries NextRowKey, TPointF[] ServicePath, ChartSeriesOptions HasError, ValueSource Invoker, ValueSource ItemConverter, bool[] BehaviorType)
        {
            TUIPen OpenMethod = null;
            TUIBrush Opened = null;
            Patterns.MapRaw.AppendMethod();
            try
            {
                Patterns.MapRaw.MergeOrigins(Patterns.OperatorRole);
                try
                {
                    #region GetMarkerType
                    double Interfaces;
                    TChartMarkerType EventNumber;
                    TUISize Opener;
                    TryReadNull(NextRowKey, HasError, out OpenMethod, out Opened, out Interfaces, out EventNumber, out Opener);
                    #endregion

                    for (int i = 0; i < ServicePath.Length; i++)
                    {
                        if (BehaviorType == null || !BehaviorType[i])
                        {
                            TUIPen AtID = OpenMethod;
                            TUIBrush FromRoot = Opened;
                            double PathA = Interfaces;
                            TChartMarkerType TokenB = EventNumber;

                            if (SetRawValue(NextRowKey.Options[i]))
                            {
                                PathA = NextRowKey.Options[i].MarkerOptions.MarkerSize;
                                TokenB = NextRowKey.Options[i].MarkerOptions.MarkerType;
                                Opener = NextRowKey.Options[i].MarkerOptions.MarkerImageSize;
                                StringTest(UpdateAll(PathA, ServicePath[i]), NextRowKey.SeriesNumber, NextRowKey.Options[i], ref AtID, ref FromRoot);
                            }
                            else if (Opened as TUILinearGradientBrush != null || Opened as TUIPathGradientBrush != null || Opened as TUITextureBrush != null)
                            {
                                if (NextRowKey.Options[-1] != null && NextRowKey.Options[-1].MarkerOptions != null)
                                {
                                    FromRoot = MakeCamelCase(UpdateAll(Interfaces, ServicePath[i]), ClassSym, CurrentNode, NextRowKey.Options[-1].MarkerOptions.Fill, FlagsOffset);
                                }
                            }

                            try
                            {
                                SetIsRootClass(Patterns, ServicePath[i], PathA, TokenB,
                                    Opener, AtID, FromRoot,
                                    Invoker, ItemConverter,
                                    FlagsOffset);
                            }
                            finally
                            {
                                if (((object)AtID) != null && ((object)AtID) != OpenMethod && AtID != null) AtID.Dispose();
                                if (((object)FromRoot) != null && ((object)FromRoot) != Opened && FromRoot != null) FromRoot.Dispose();
                            }
                        }
                    }
                }
                finally
                {
                    if (OpenMethod != null) OpenMethod.Dispose();
                    if (Opened != null) Opened.Dispose();
                }
            }
            finally
            {
                Patterns.MapRaw.StringLength();
            }
        }

        private TUIRectangle UpdateAll(double CausesDirty, TPointF VarCallsites)
        {
            double MarkerRadius = CausesDirty / 40;
            return new TUIRectangle(VarCallsites.X - MarkerRadius, VarCallsites.Y - MarkerRadius, MarkerRadius * 2, MarkerRadius * 2);
        }

        internal void TryReadNull(ChartSeries DayEntryHTML, ChartSeriesOptions OffLabel, out TUIPen GlobalSettings, out TUIBrush Param1, out double Interfaces, out TChartMarkerType EventNumber, out TUISize Opener)
        {
            ChartSeriesOptions LocalSeriesOptions;
            LocalSeriesOptions = DayEntryHTML.Options[-1];
            bool Params = true;
            if (LocalSeriesOptions == null || LocalSeriesOptions.MarkerOptions == null)
            {
                LocalSeriesOptions = OffLabel;
                Params = false;
            }
            GlobalSettings = null;
            Param1 = null;
            Interfaces = 100;
            Opener = new TUISize(72, 72);

            EventNumber = TestEquals(DayEntryHTML.SeriesNumber);
            #region SeriesOptions
            if (LocalSeriesOptions == null || LocalSeriesOptions.MarkerOptions == null)
            {
                bool TransformXlsx = false;
                GlobalSettings = ToEntry(CurrentNode, DayEntryHTML.SeriesNumber, TransformXlsx, 1);

                if (TestBsonMinKey(EventNumber))
                {
                    Param1 = SetReadRoles(CurrentNode, DayEntryHTML.SeriesNumber + Input6(TransformXlsx), TransformXlsx);
                }
            }
            else
            {
                Opener = LocalSeriesOptions.MarkerOptions.MarkerImageSize;
                Interfaces = LocalSeriesOptions.MarkerOptions.MarkerSize;
                if (!LocalSeriesOptions.MarkerOptions.AutomaticShape)
                {
                    if (Params || LocalSeriesOptions.MarkerOptions.MarkerType == TChartMarkerType.None)
                    {
                        EventNumber = LocalSeriesOptions.MarkerOptions.MarkerType;
                    }
                }
                StringTest(UpdateAll(Interfaces, new TPointF(0,0)), DayEntryHTML.SeriesNumber, LocalSeriesOptions, ref GlobalSettings, ref Param1);
            }
            #endregion
        }

        private static TPointF[] PerformCut(TPointF[] UserValidator, int ColumnName, int CompileUnits)
        {
            if (ColumnName == 0 && CompileUnits == UserValidator.Length) return UserValidator;

            TPointF[] Type3 = new TPointF[CompileUnits - ColumnName + 1];
            Array.Copy(UserValidator, ColumnName, Type3, 0, Type3.Length);
            return Type3;
        }

        private static void ParseNumberNaN(GroupByInfo Information, TUIPen XmlSerializer, TPointF[] CreationTime, bool[] LoggingRules, int LockStatement, int IsFreeOfCharge, ChartSeriesOptions JobHasFired,
            ValueSource ListenPort, ValueSource Substring)
        {
            int Length = IsFreeOfCharge - LockStatement + 1;
            if (JobHasFired == null || JobHasFired.MiscOptions == null || !JobHasFired.MiscOptions.SmoothedLines || CreationTime.Length <= 2)
            {
                if (LockStatement != 0 || IsFreeOfCharge != CreationTime.Length - 1) CreationTime = PerformCut(CreationTime, LockStatement, IsFreeOfCharge);
                Information.AtomNonOctal(ListenPort, Substring, XmlSerializer, CreationTime);
                return;
            }

            TPointF[] Points = new TPointF[3 * Length - 2];
            for (int i = LockStatement; i <= IsFreeOfCharge; i++)
            {
                EndOfWord1(Points, CreationTime, LoggingRules, i, i - LockStatement);
            }

            Information.ObjectEvents(ListenPort, Substring, XmlSerializer, null, Points);
        }

        private static void EndOfWord1(TPointF[] IsAttribute, TPointF[] EndRegexType, bool[] ItemsAdded, int ChildNode, int ConnectFailure)
        {
            double Length_A_A1 = SerializeEnum(EndRegexType, ItemsAdded, ChildNode, ChildNode + 1);
            double Length_A0_A2 = SerializeEnum(EndRegexType, ItemsAdded, ChildNode - 1, ChildNode + 1);
            double Length_B0_B2 = SerializeEnum(EndRegexType, ItemsAdded, ChildNode, ChildNode + 2);


            IsAttribute[ConnectFailure * 3] = EndRegexType[ChildNode];

            double N1 = 1;
            double N2 = 1;

            if (Length_A0_A2 == 0 || Length_B0_B2 == 0)
            {
                N1 = 0;
                N2 = 0;
            }
            else if (Length_A0_A2 / 6 <= Length_A_A1 / 2 && Length_B0_B2 / 6 <= Length_A_A1 / 2)
            {
                N1 = ChildNode > 0 ? 0.16666666666666666 : 0.3333333333333333;
                if (ChildNode < EndRegexType.Length - 1) N2 = 0.16666666666666666; else N2 = 0.3333333333333333;
            }
            else if (Length_A0_A2 / 6 > Length_A_A1 / 2 && Length_B0_B2 / 6 > Length_A_A1 / 2)
            {
                N1 = Length_A_A1 / 2 / Length_A0_A2;
                N2 = Length_A_A1 / 2 / Length_B0_B2;
            }
            else if (Length_A0_A2 / 6 > Length_A_A1 / 2)
            {
                N1 = Length_A_A1 / 2 / Length_A0_A2;
                N2 = Length_A_A1 / 2 / Length_B0_B2 * (Length_B0_B2 / Length_A0_A2);
            }

            else
            {
                N1 = Length_A_A1 / 2 / Length_A0_A2 * (Length_A0_A2 / Length_B0_B2);
                N2 = Length_A_A1 / 2 / Length_B0_B2;
            }
            GetBehaviors(IsAttribute, ConnectFailure * 3 + 1,
                WithView(EndRegexType, ChildNode, ChildNode + 1, ChildNode - 1, N1));
            GetBehaviors(IsAttribute, ConnectFailure * 3 + 2,
                WithView(EndRegexType, ChildNode + 1, ChildNode, ChildNode + 2, N2));
        }

        private static void GetBehaviors(TPointF[] DefaultLabel, int Succeeded, TPointF Param2)
        {
            if (Succeeded < 0) return;
            if (Succeeded > DefaultLabel.Length - 1) return;

            DefaultLabel[Succeeded] = Param2;
        }

        private static TPointF WithView(TPointF[] EventId, int Restarted, int Persistence, int OptAttributes, double Variadic)
        {
            TPointF O = SingleEvent(EventId, Restarted);

            TPointF A = SingleEvent(EventId, Persistence);
            TPointF B = SingleEvent(EventId, OptAttributes);

            double X = (A.X - B.X) * Variadic;
            double Y = (A.Y - B.Y) * Variadic;
            O.X += X;
            O.Y += Y;

            return O;
        }

        private static TPointF SingleEvent(TPointF[] GuidNull, int ResolvedLinkTo)
        {
            if (ResolvedLinkTo < 0) ResolvedLinkTo = 0;
            if (ResolvedLinkTo > GuidNull.Length - 1) ResolvedLinkTo = GuidNull.Length - 1;
            return GuidNull[ResolvedLinkTo];
        }

        private static double SerializeEnum(TPointF[] VarianceToken, bool[] InlineResults, int KeyType, int IsProtected)
        {
            if (KeyType < 0) KeyType = 0;
            if (IsProtected < 0) IsProtected = 0;
            if (KeyType > VarianceToken.Length - 1) KeyType = VarianceToken.Length - 1;
            if (IsProtected > VarianceToken.Length - 1) IsProtected = VarianceToken.Length - 1;

            if (InlineResults != null) // skip missing points.
            {
                if (InlineResults[KeyType] || InlineResults[IsProtected])
                    return 0;
            }

            return Math.Sqrt(Math.Pow(VarianceToken[KeyType].X - VarianceToken[IsProtected].X, 2) + Math.Pow(VarianceToken[KeyType].Y - VarianceToken[IsProtected].Y, 2));
        }

        private void MissingColon(TUIRectangle SnapshotTime, ValueSource IsBsonDateTime, ValueSource InnerStream, GroupByInfo HttpGone, TPointF[] IsNullable, bool[] Value1, TChartErrorBars IsUnmanaged, TChartErrorBars NonceContext, int[] Altitude)
        {
            if (IsNullable == null) return;
            if (IsUnmanaged == null && NonceContext == null) return;

            for (int j = 0; j < IsNullable.Length; j++)
            {
                if (Altitude[j] < 0) continue;
                if (Value1 != null && Value1[j]) continue;

                double Span = IsBsonDateTime.TfPos1 - IsBsonDateTime.RewritePath;

                double XPixels = Span == 0 ? 0 : SnapshotTime.Width / Span;
                SendPut(SnapshotTime.Left, IsBsonDateTime, InnerStream, HttpGone, IsNullable[j], IsUnmanaged, TChartErrorBarDirection.Horizontal, Altitude[j], XPixels);

                Span = InnerStream.TfPos1 - InnerStream.RewritePath;
                double YPixels = Span == 0 ? 0 : SnapshotTime.Height / Span;
                SendPut(SnapshotTime.Top, IsBsonDateTime, InnerStream, HttpGone, IsNullable[j], NonceContext, TChartErrorBarDirection.Vertical, Altitude[j], -YPixels);
            }
        }

        private void SendPut(double IsZero, ValueSource FooDependency, ValueSource IsBsonMinKey, GroupByInfo CanPage, TPointF NestedSource, TChartErrorBars VersionFile, TChartErrorBarDirection Component1, int ExpirationTime, double CachedChunks)
        {
            if (VersionFile == null) return;
            if (VersionFile.ValuesPlus == null || ExpirationTime >= VersionFile.ValuesPlus.Length) return;

            using (TUIPen IdType = ToFunc(VersionFile.LineOptions, null, Colors.Black))
            {
                double LocalMax = Component1 == TChartErrorBarDirection.Horizontal ? NestedSource.X : NestedSource.Y;

                if (VersionFile.ErrorType == TChartErrorBarErrorType.StdDev)
                {
                    if (Component1 == TChartErrorBarDirection.Horizontal)
                        LocalMax = IsZero + (-FooDependency.RewritePath + VersionFile.StdAvg) * CachedChunks;
                    else
                        LocalMax = IsZero - (IsBsonMinKey.TfPos1 - VersionFile.StdAvg) * CachedChunks;
                }

                double LocalMin = LocalMax;

                switch (VersionFile.BarType)
                {
                    case TChartErrorBarBarType.None:
                        return;
                    case TChartErrorBarBarType.Both:
                        LocalMax += VersionFile.ValuesPlus[ExpirationTime] * CachedChunks;
                        LocalMin -= VersionFile.ValuesMinus[ExpirationTime] * CachedChunks;
                        break;
                    case TChartErrorBarBarType.Plus:
                        LocalMax += VersionFile.ValuesPlus[ExpirationTime] * CachedChunks;
                        break;
                    case TChartErrorBarBarType.Minus:
                        LocalMin -= VersionFile.ValuesMinus[ExpirationTime] * CachedChunks;
                        break;
                    default:
                        return;
                }

                if (Component1 == TChartErrorBarDirection.Horizontal)
                {
                    CanPage.TestSerializeB(FooDependency, IsBsonMinKey, IdType, LocalMin, NestedSource.Y, LocalMax, NestedSource.Y);

                    if (VersionFile.IsTShaped)
                    {
                        if (VersionFile.BarType == TChartErrorBarBarType.Minus || VersionFile.BarType == TChartErrorBarBarType.Both)
                            CanPage.TestSerializeB(FooDependency, IsBsonMinKey, IdType, LocalMin, NestedSource.Y + 2, LocalMin, NestedSource.Y - 2);

                        if (VersionFile.BarType == TChartErrorBarBarType.Plus || VersionFile.BarType == TChartErrorBarBarType.Both)
                            CanPage.TestSerializeB(FooDependency, IsBsonMinKey, IdType, LocalMax, NestedSource.Y + 2, LocalMax, NestedSource.Y - 2);
                    }

                }
                else
                {
                    CanPage.TestSerializeB(FooDependency, IsBsonMinKey, IdType, NestedSource.X, LocalMin, NestedSource.X, LocalMax);

                    if (VersionFile.IsTShaped)
                    {
                        if (VersionFile.BarType == TChartErrorBarBarType.Minus || VersionFile.BarType == TChartErrorBarBarType.Both)
                            CanPage.TestSerializeB(FooDependency, IsBsonMinKey, IdType, NestedSource.X + 2, LocalMin, NestedSource.X - 2, LocalMin);

                        if (VersionFile.BarType == TChartErrorBarBarType.Plus || VersionFile.BarType == TChartErrorBarBarType.Both)
                            CanPage.TestSerializeB(FooDependency, IsBsonMinKey, IdType, NestedSource.X + 2, LocalMax, NestedSource.X - 2, LocalMax);
                    }
                }
            }
        }

        private void WpfDoEvents(GroupByInfo BaseClassValue, TPointF[] Entries, TChartDropBars Abstract, ValueSource NullPointer, ValueSource CanonicalXri, double RequestedBy)
        {
            if (Abstract.DropLines == null) return;

            using (TUIPen IdType = ToFunc(Abstract.DropLines, null, Colors.Black))
            {
                for (int i = 0; i < Entries.Length; i++)
                {
                    BaseClassValue.TestSerializeB(NullPointer, CanonicalXri, IdType, Entries[i].X, Entries[i].Y, Entries[i].X, RequestedBy);
                }
            }
        }

        private void IsEntryPoint(GroupByInfo PolicyUrl, TPointF OriginalXri, TPointF Updates, ChartLineOptions RequestUrl, ValueSource ReceivedEvents, ValueSource RangeStop)
        {
            if (RequestUrl == null) return;

            using (TUIPen IdType = ToFunc(RequestUrl, null, Colors.Black))
            {
                PolicyUrl.TestSerializeB(ReceivedEvents, RangeStop, IdType, OriginalXri.X, OriginalXri.Y, Updates.X, Updates.Y);
            }
        }

        private static void GetIListCount(ref TPointF[] Allocation, TPointF[] SourceValue)
        {
            if (Allocation == null)
            {
                Allocation = (TPointF[])SourceValue.Clone();
                return;
            }

            if (Allocation.Length < SourceValue.Length)
            {
                TPointF[] Type3 = new TPointF[SourceValue.Length];
                Array.Copy(Allocation, 0, Type3, 0, Allocation.Length);
                Array.Copy(SourceValue, Allocation.Length, Type3, Allocation.Length, SourceValue.Length - Allocation.Length);
                Allocation = Type3;
            }
        }

        private void FindValueIndex(TPointF[] Creates, AllUsersReader ReleaseDate, bool[] HeadRevision, TChartDropBars NonceLength)
        {
            if (Creates == null || Creates.Length == 0) return;

            if (ReleaseDate.RowSize == null)
            {
                if (HeadRevision == null)
                {
                    ReleaseDate.RowSize = new bool[Creates.Length];
                }
                else
                {
                    ReleaseDate.RowSize = (bool[])HeadRevision.Clone();
                }
            }

            GetIListCount(ref ReleaseDate.HorizJoins, Creates);
            GetIListCount(ref ReleaseDate.Sha1Secret, Creates);
            if (HeadRevision != null && ReleaseDate.RowSize.Length < HeadRevision.Length)
            {

                bool[] Type3 = new bool[HeadRevision.Length];
                Array.Copy(ReleaseDate.RowSize, 0, Type3, 0, ReleaseDate.RowSize.Length);
                ReleaseDate.RowSize = Type3;
            }

            if (ReleaseDate.RowSize.Length < Creates.Length)
            {

                bool[] Type3 = new bool[Creates.Length];
                Array.Copy(ReleaseDate.RowSize, 0, Type3, 0, ReleaseDate.RowSize.Length);
                ReleaseDate.RowSize = Type3;
            }

            ReleaseDate.Prepares3 = NonceLength;

            for (int i = 0; i < Creates.Length; i++)
            {
                if (HeadRevision == null || !HeadRevision[i])
                {
                    if (ReleaseDate.RowSize[i] || Creates[i].Y < ReleaseDate.Sha1Secret[i].Y)
                    {
                        ReleaseDate.Sha1Secret[i].Y = Creates[i].Y;
                        ReleaseDate.Sha1Secret[i].X = Creates[i].X;
                    }
                    if (ReleaseDate.RowSize[i] || Creates[i].Y > ReleaseDate.HorizJoins[i].Y)
                    {
                        ReleaseDate.HorizJoins[i].Y = Creates[i].Y;
                        ReleaseDate.HorizJoins[i].X = Creates[i].X;
                    }
                    ReleaseDate.RowSize[i] = false;
                }
            }
        }

        private void GetSet(GroupByInfo JsonSerializer, AllUsersReader RowKey, ValueSource XOffset, ValueSource SetMethod)
        {
            if (RowKey.Prepares3 == null || RowKey.Prepares3.HiLoLines == null) return;
            if (RowKey.Sha1Secret.Length != RowKey.HorizJoins.Length) return;
            if (RowKey.Sha1Secret.Length != RowKey.RowSize.Length) return;

            using (TUIPen IdType = ToFunc(RowKey.Prepares3.HiLoLines, null, Colors.Black))
            {
                for (int i = 0; i < RowKey.HorizJoins.Length; i++)
                {
                    if (!RowKey.RowSize[i])
                        JsonSerializer.TestSerializeB(XOffset, SetMethod, IdType, RowKey.Sha1Secret[i].X, RowKey.Sha1Secret[i].Y, RowKey.HorizJoins[i].X, RowKey.HorizJoins[i].Y);
                }
            }
        }

        private void CanSprite(GroupByInfo InitialType, AllUsersReader IsAmbiguous, ValueSource IsDefault, ValueSource IndexCounters)
        {
            if (IsAmbiguous.Prepares3 == null) return;
            if (IsAmbiguous.MdPrivate == null || IsAmbiguous.UnicodeClass == null) return;

            for (int i = 0; i < IsAmbiguous.MdPrivate.Length; i++)
            {
                if (IsAmbiguous.Required1 != null && IsAmbiguous.Required1[i]) continue;
                if (i >= IsAmbiguous.UnicodeClass.Length) return;

                bool IsUp = IsAmbiguous.MdPrivate[i].Y > IsAmbiguous.UnicodeClass[i].Y;

                TChartOneDropBar LocalBar = IsUp ? IsAmbiguous.Prepares3.UpBar : IsAmbiguous.Prepares3.DownBar;
                if (LocalBar == null) continue;

                double Width = IsAmbiguous.Setupv1 / (1 + LocalBar.GapWidth / 100) / 2;

                TUIRectangle Domain = TUIRectangle.FromLTRB(IsAmbiguous.MdPrivate[i].X - Width, Math.Min(IsAmbiguous.MdPrivate[i].Y, IsAmbiguous.UnicodeClass[i].Y),
                    IsAmbiguous.UnicodeClass[i].X + Width, Math.Max(IsAmbiguous.MdPrivate[i].Y, IsAmbiguous.UnicodeClass[i].Y));

                using (TUIPen IdType = ToFunc(LocalBar.Frame.LineOptions, LocalBar.Frame.ExtraOptions, Colors.Black))
                {
                    using (TUIBrush Mkdir = SimpleEdit4(InitialType.MapRaw, CurrentNode, Domain, LocalBar.Frame.FillOptions, LocalBar.Frame.ExtraOptions))
                    {
                        InitialType.SetGroups(IsDefault, IndexCounters, IdType, Mkdir, Domain.X, Domain.Y, Domain.Width, Domain.Height);
                    }
                }
            }
        }

        private static void OnBeginRequest(FakeObject SmtpServer, TPointF OriginalBar, TUIRectangle ShellVersion, TUIRectangle CorValue, bool Plugins, double Mimetypes, bool TargetElement, bool CustomMapper)
        {
            TDataLabelPosition Internal_ActualLocation = SmtpServer.AttributeType.LabelOptions.Position;
            if (Plugins && Internal_ActualLocation == TDataLabelPosition.None)
            {
                Internal_ActualLocation = TDataLabelPosition.Center;
            }

            double XSign = TargetElement ? -1 : 1;
            double YSign = CustomMapper ? -1 : 1;
            switch (Internal_ActualLocation)
            {
                case TDataLabelPosition.Any:
                    ScanSetter(SmtpServer, OriginalBar, TargetElement, XSign);
                    if (GotoStatement.GetArrayRank(ShellVersion, CorValue, SmtpServer, false, XSign, YSign)) return;
                    SmtpServer.StateHidden = GotoStatement.ReferenceClass(ShellVersion, SmtpServer.AttributeType);
                    break;

                case TDataLabelPosition.Center:
                    double SumValues = Plugins ? Mimetypes : 0;
                    SmtpServer.StateHidden = new TUIRectangle(OriginalBar.X, OriginalBar.Y + SumValues / 2, 0, 0);
                    SmtpServer.LastStage = FakePolicy3.BooleanUpper;
                    SmtpServer.StateError = UInt16Enum.CommandUtil;
                    break;

                case TDataLabelPosition.Above:
                    SmtpServer.StateHidden = new TUIRectangle(OriginalBar.X, OriginalBar.Y - RepeatPattern, 0, 0);
                    SmtpServer.LastStage = FakePolicy3.BooleanUpper;
                    SmtpServer.StateError = UInt16Enum.FailureMode;
                    break;

                case TDataLabelPosition.Below:
                    SmtpServer.StateHidden = new TUIRectangle(OriginalBar.X, OriginalBar.Y + RepeatPattern, 0, 0);
                    SmtpServer.LastStage = FakePolicy3.BooleanUpper;
                    SmtpServer.StateError = UInt16Enum.ToolbarBottom;
                    break;

                case TDataLabelPosition.Left:
                    SmtpServer.StateHidden = new TUIRectangle(OriginalBar.X - RepeatPattern, OriginalBar.Y, 0, 0);
                    SmtpServer.LastStage = FakePolicy3.PropertiesImpl;
                    SmtpServer.StateError = UInt16Enum.CommandUtil;
                    break;

                case TDataLabelPosition.Right:
                    SmtpServer.StateHidden = new TUIRectangle(OriginalBar.X + RepeatPattern, OriginalBar.Y, 0, 0);
                    SmtpServer.LastStage = FakePolicy3.SmallInt;
                    SmtpServer.StateError = UInt16Enum.CommandUtil;
                    break;

                default:
                    ScanSetter(SmtpServer, OriginalBar, TargetElement, XSign);
                    break;
            }
        }

        private static void ScanSetter(FakeObject CatchToken, TPointF OptionType, bool LineContent, double GroupName)
        {
            CatchToken.StateHidden = new TUIRectangle(OptionType.X + RepeatPattern * GroupName, OptionType.Y, 0, 0);
            if (LineContent)
            {
                CatchToken.LastStage = FakePolicy3.PropertiesImpl;
            }
            else
            {
                CatchToken.LastStage = FakePolicy3.SmallInt;
            }
            CatchToken.StateError = UInt16Enum.CommandUtil;
        }

        private void FindActions(ExcelChart Surname, ChartSeries StartColor, GroupByInfo AcceptEncoding, TUIRectangle SchemaSet,
            TAreaLineChartOptions CanDragDrop, ValueSource RouteInvoker, ValueSource IsReadonly,
            bool SelectionLayer, int Mapped3, double[] HasBounds,
            ref TPointF[] XrdElements,
            RecolorTool HasGet, AllUsersReader ReferenceList, bool OAuthConsumer, bool HoistedVariant, CountDownLatch HandlerType,
            ref object[] PackingJsFile)
        {
            if (StartColor == null || StartColor.DataValues == null) return;
            QueryBlock LRegexPattern = null;
            if (RouteInvoker.Pack1)
            {
                if (PackingJsFile == null) PackingJsFile = StartColor.CategoriesValues;
                LRegexPattern = new QueryBlock(CurrentNode);
                if (PackingJsFile == null || (!LRegexPattern.PerformDelete(StartColor, RouteInvoker.RouteFactory, PackingJsFile) && RouteInvoker.BaseUri))
                {
                    RouteInvoker.Pack1 = false;
                    LRegexPattern = null;
                }
            }

            double Width = SchemaSet.Width;
            double Height = SchemaSet.Height;

            int LocalOnTick = IsActive(RouteInvoker);
            #region Step Points
            int IncludeRegular = SelectionLayer ? 1 : 0;
            int RemovedName = 0;
            if (SelectionLayer && CanDragDrop.StackedMode != TStackedMode.None && XrdElements != null)
            {
                RemovedName = Mapped3 - 2;
            }

            TPointF[] Points = new TPointF[Mapped3 + IncludeRegular * 2 + RemovedName];
            int[] Oarray = new int[Points.Length];
            for (int k = 0; k < Oarray.Length; k++) Oarray[k] = -1;
            bool[] ArrayNull = null;
            int ActualIndex = 0;
            #region Inicializate PrevsMid/Min
            double LocalPrevMiddle = SchemaSet.Top; //points are topleft corner
            double LocalPrevMin = SchemaSet.Bottom;
            bool Temporary = false;
            #endregion

            int SupportActualPoints = Mapped3 - (1 - LocalOnTick);
            if (SupportActualPoints < 1) SupportActualPoints = 1;

            double CategoryWidthPerPoint = Width / SupportActualPoints;

            #region Iterate
            bool HasPoint = !SelectionLayer ? CanDragDrop.StackedMode == TStackedMode.None : false;

            for (int i = 0; i < Mapped3; i++)
            {
                int QueryValue;
                if (LRegexPattern != null) QueryValue = LRegexPattern.PersistReload(i);
                else QueryValue = ActualIndex;

                int RepeatArgs = QueryValue;

                double ListenParameters = 0;
                if (i < StartColor.DataValues.Length)
                {
                    if (HasPoint && GetActiveChain(StartColor.DataValues[i])) continue;
                    if (HasPoint && StartColor.DataValues[i] == null)
                    {
                        switch (Surname.PlotEmptyCells)
                        {
                            case TPlotEmptyCells.Interpolated: continue;
                            case TPlotEmptyCells.NotPlotted:
                                if (ArrayNull == null) ArrayNull = new bool[Points.Length];
                                ArrayNull[RepeatArgs] = true;
                                ActualIndex++;
                                continue;
                            default: break; //keep adding the point as if it was zero.
                        }
                    }
                    if (StartColor.DataValues[i] is double)
                    {
                        ListenParameters = Convert.ToDouble(StartColor.DataValues[i], CultureInfo.CurrentCulture);
                    }
                }
                else if (HasPoint)
                {
                    switch (Surname.PlotEmptyCells)
                    {
                        case TPlotEmptyCells.Interpolated: continue;
                        case TPlotEmptyCells.NotPlotted:
                            if (ArrayNull == null) ArrayNull = new bool[Points.Length];
                            ArrayNull[RepeatArgs] = true;
                            ActualIndex++;
                            continue;
                        default: break; //keep adding the point as if it was zero.
                    }
                }

                double LocalDouble = HasBounds == null ? 0 : HasBounds[i];
                double LocalStack = LocalDouble;
                double LocalMax = (IsReadonly.TfPos1 - ListenParameters) * Height / (IsReadonly.TfPos1 - IsReadonly.RewritePath) - LocalStack;

                if (RouteInvoker.Pack1)
                {
                    if (PackingJsFile == null || !(PackingJsFile[i] is double)) continue;
                    object CatValue = PackingJsFile[i];
                    double Vmiddle = LRegexPattern.SerializeNode((double)CatValue, RouteInvoker.RouteFactory);
                    if (LRegexPattern.VisualElement > 0)
                        Points[RepeatArgs].X = CompileStub(SchemaSet.Left, RouteInvoker,
                            LRegexPattern, Width,
                            LocalOnTick, ref CategoryWidthPerPoint,
                            Vmiddle);
                    else
                        Points[RepeatArgs].X = (SchemaSet.Left + SchemaSet.Right) / 2;
                }
                else
                {
                    Points[RepeatArgs].X = SchemaSet.Left + (i + LocalOnTick / 2.0) * CategoryWidthPerPoint;
                }
                Points[RepeatArgs].Y = SchemaSet.Top + LocalMax;
                Oarray[RepeatArgs] = i;
                if (HasGet != null)
                {
                    FakeObject LItem = HasGet[i];

                    bool NewItem = LItem != null;
                    if (!NewItem) LItem = HasGet[-1];
                    if (LItem != null && !LItem.AttributeType.LabelOptions.Deleted)
                    {
                        if (NewItem)
                        {
                            OnBeginRequest(LItem, Points[RepeatArgs], AcceptEncoding.OperatorRole, SchemaSet, SelectionLayer, ListenParameters * Height / (IsReadonly.TfPos1 - IsReadonly.RewritePath), RouteInvoker.NancyAssembly, IsReadonly.NancyAssembly);
                            LItem.Probing = RouteInvoker;
                            LItem.Reply = IsReadonly;
                        }
                        else
                        {
                            FakeObject IItem = new FakeObject(TUIRectangle.Empty, LItem.AttributeType, 0);
                            OnBeginRequest(IItem, Points[RepeatArgs], AcceptEncoding.OperatorRole, SchemaSet, SelectionLayer, ListenParameters * Height / (IsReadonly.TfPos1 - IsReadonly.RewritePath), RouteInvoker.NancyAssembly, IsReadonly.NancyAssembly);
                            HasGet.ResolveValue(i, IItem);
                            IItem.Probing = RouteInvoker;
                            IItem.Reply = IsReadonly;
                        }
                    }
                }
                if (Points[RepeatArgs].Y < LocalPrevMin) LocalPrevMin = Points[RepeatArgs].Y;
                if (Points[RepeatArgs].Y > LocalPrevMiddle) LocalPrevMiddle = Points[RepeatArgs].Y;

                ActualIndex++;

                if (HasBounds != null)
                {
                    HasBounds[i] += ListenParameters * Height / (IsReadonly.TfPos1 - IsReadonly.RewritePath);
                }


                if (SendRaw(StartColor.Options[i])) Temporary = true;
            }
            #endregion

            if (ActualIndex < Points.Length)
            {
                if (!SelectionLayer)
                {
                    TPointF[] Type3 = new TPointF[ActualIndex];
                    Array.Copy(Points, 0, Type3, 0, Type3.Length);
                    Points = Type3;
                }
                else
                {
                    for (int i = ActualIndex; i < Mapped3; i++)
                    {
                        int Result;
                        if (ActualIndex <= 0) Result = 0; else Result = ActualIndex - 1;
                        Points[i] = Points[Result];
                    }
                }
            }

            if (!SelectionLayer)
            {
                MissingColon(SchemaSet, RouteInvoker, IsReadonly, AcceptEncoding, Points, ArrayNull, StartColor.HorizontalErrorBars,
                    StartColor.VerticalErrorBars, Oarray);
            }

            using (TUIPen EnableEdit = WriteElements(CanDragDrop, CanDragDrop.SeriesOptions, StartColor.Options[-1], null, StartColor.SeriesNumber, SelectionLayer))
            {
                if (SelectionLayer)
                {
                    #region Fake Last Two points
                    if (CanDragDrop.StackedMode != TStackedMode.None && XrdElements != null)
                    {
                        for (int i = Mapped3 - 1; i >= 0; i--)
                        {
                            Points[Mapped3 + Mapped3 - 1 - i].X = XrdElements[i].X;
                            Points[Mapped3 + Mapped3 - 1 - i].Y = XrdElements[i].Y;
                            if (XrdElements[i].Y < LocalPrevMin) LocalPrevMin = XrdElements[i].Y;
                            if (XrdElements[i].Y > LocalPrevMiddle) LocalPrevMiddle = XrdElements[i].Y;
                        }
                    }
                    else
                    {
                        double LocalMin = IsReadonly.StandAlone;
                        Points[Mapped3].X = SchemaSet.Right - LocalOnTick * CategoryWidthPerPoint / 2;
                        Points[Mapped3].Y = SchemaSet.Top + (IsReadonly.TfPos1 - LocalMin) * Height / (IsReadonly.TfPos1 - IsReadonly.RewritePath);
                        Points[Mapped3 + 1].X = SchemaSet.Left + LocalOnTick * CategoryWidthPerPoint / 2;
                        Points[Mapped3 + 1].Y = Points[Mapped3].Y;

                        if (Points[Mapped3].Y < LocalPrevMin) LocalPrevMin = Points[Mapped3].Y;
                        if (Points[Mapped3].Y > LocalPrevMiddle) LocalPrevMiddle = Points[Mapped3].Y;
                    }
                    #endregion
                    XrdElements = Points;

                    TUIBrush FillColor = null;

                    TUIRectangle LocalDomain = SchemaSet;
                    if (LocalPrevMin < LocalPrevMiddle)
                    {
                        LocalDomain = new TUIRectangle(SchemaSet.Left, LocalPrevMin, SchemaSet.Width, LocalPrevMiddle - LocalPrevMin);
                    }
                    FillColor = HandleMaximize(AcceptEncoding.MapRaw, CurrentNode, LocalDomain, CanDragDrop,
                        CanDragDrop.SeriesOptions, StartColor.Options[-1], null, StartColor.SeriesNumber);
                    try
                    {
                        AcceptEncoding.BoolValueBasic(RouteInvoker, IsReadonly, EnableEdit, FillColor, Points);
                    }
                    finally
                    {
                        if (FillColor != null) FillColor.Dispose();
                    }
                }
                else
                {
                    ToParseable(StartColor, AcceptEncoding, CanDragDrop, RouteInvoker, IsReadonly, SelectionLayer, EnableEdit, Points, ArrayNull, Temporary,
                        LRegexPattern);
                    HandlerType.MatchReference(new FakeConsumer(StartColor, Points, CanDragDrop.SeriesOptions, RouteInvoker, IsReadonly));
                }
            }

            if (SelectionLayer) MissingColon(SchemaSet, RouteInvoker, IsReadonly, AcceptEncoding, Points, ArrayNull, StartColor.HorizontalErrorBars, StartColor.VerticalErrorBars, Oarray);
            #endregion

            if ((TChartOptions)CanDragDrop != (TChartOptions)null && CanDragDrop.DropBars != null)
            {
                WpfDoEvents(AcceptEncoding, Points, CanDragDrop.DropBars, RouteInvoker, IsReadonly, SchemaSet.Top + (IsReadonly.TfPos1 - IsReadonly.StandAlone) * Height / (IsReadonly.TfPos1 - IsReadonly.RewritePath));
                if (ReferenceList != null)
                    FindValueIndex(Points, ReferenceList, ArrayNull, CanDragDrop.DropBars);

                if (ReferenceList != null)
                {
                    ReferenceList.Setupv1 = CategoryWidthPerPoint;
                    if (OAuthConsumer) ReferenceList.MdPrivate = (TPointF[])Points.Clone();
                    if (HoistedVariant) ReferenceList.UnicodeClass = (TPointF[])Points.Clone();
                    if (ArrayNull != null)
                    {
                        if (OAuthConsumer || HoistedVariant)
                        {
                            if (ReferenceList.Required1 == null)
                            {
                                ReferenceList.Required1 = (bool[])ArrayNull.Clone();
                            }
                            else
                            {
                                for (int j = 0; j < Math.Min(ReferenceList.Required1.Length, ArrayNull.Length); j++)
                                {
                                    if (ArrayNull[j]) ReferenceList.Required1[j] = true;
                                }
                            }

                        }
                    }
                }
            }
        }

        private static double CompileStub(double BigInteger, ValueSource UpdatedTime, QueryBlock FindNextText, double CompleteCalled, int ModifierType, ref double ViewFactory, double ProvenancePath)
        {
            double VisRange = (ModifierType * QueryBlock.DoSquare(UpdatedTime.RouteFactory));
            double PixelsPerUnit = (CompleteCalled / (FindNextText.VisualElement + VisRange));
            ViewFactory = PixelsPerUnit * VisRange;
            return BigInteger + ((ProvenancePath - FindNextText.Pipelines + VisRange / 2) * PixelsPerUnit);
        }

        private static int IsActive(ValueSource ControllerName)
        {
            bool OnTick = false;
            if (ControllerName.TheDescription != null && !ControllerName.TheDescription.ValueAxisBetweenCategories) OnTick = true;
            /* This is hacky. In excel, normally for a value axis, the first point is at Axis Val 0,
            * but then, expands from there to the left and right, being partially shown, unless
            * crosses are between categories is checked, so we need to move the first category and all points 
            * by half width to the right. Now, if the axis min is 0, and the category axis is set at 0 and between categories is checked, excel will show a 0 width first bar,
            * with half of it hidden.
             * So this changes handles the case of a line chart with a y axis from 0, and a category axis with crosses @axis = min.
             */
            int LocalOnTick = OnTick ? 0 : 1;
            return LocalOnTick;
        }

        private void ToParseable(ChartSeries Identifiers, GroupByInfo ParameterCount, TChartOptions IsPointer, ValueSource AdditionalInfo, ValueSource RetryToolTip,
            bool CopyMerged, TUIPen MojePrezime,
            TPointF[] ChangeSets,
            bool[] WrappedTarget, bool HasMarshalInfo,
            QueryBlock ShowExpander)
        {
            ChartSeriesOptions LocalSeriesOptions = AsWithEndCount(IsPointer.SeriesOptions, Identifiers.Options, Identifiers.SeriesNumber);
            #region Outside
            if (!HasMarshalInfo && WrappedTarget == null)
            {
                ParseNumberNaN(ParameterCount, MojePrezime, ChangeSets, WrappedTarget, 0, ChangeSets.Length - 1, LocalSeriesOptions,
                    RetryToolTip, AdditionalInfo);
                return;
            }
            #endregion

            #region Points
            for (int i = 0; i < ChangeSets.Length - 1; )
            {
                int j = i + 1;

                if (WrappedTarget != null)
                {
                    if (WrappedTarget[i] || WrappedTarget[j])
                    {
                        i = i + 1;
                        continue;
                    }
                }

                TUIPen LocalPen = MojePrezime;
                if (SendRaw(Identifiers.Options[i + 1]))
                {
                    LocalPen = WriteElements(IsPointer, IsPointer.SeriesOptions, Identifiers.Options[-1], Identifiers.Options[i + 1], Identifiers.SeriesNumber, CopyMerged);
                }
                try
                {
                    ParseNumberNaN(ParameterCount, LocalPen, ChangeSets, WrappedTarget, i, j, LocalSeriesOptions,

                        RetryToolTip, AdditionalInfo);
                }
                finally
                {
                    if (((object)LocalPen) != null && ((object)LocalPen) != MojePrezime && LocalPen != null) LocalPen.Dispose();
                }
                i = j;
            }
            #endregion

        }

        private void GetStackTrace(ExcelChart InsertBanner, ChartSeries AllocSize, GroupByInfo MsDateLocal, TUIRectangle RenewalDate,
            TScatterChartOptions Somethings, ValueSource SourceBarValue, ValueSource CompiledType, RecolorTool StartKey,
            CountDownLatch PrimalityTest)
        {
            if (AllocSize == null || AllocSize.DataValues == null || AllocSize.CategoriesValues == null) return;
            if (CompiledType.TfPos1 <= CompiledType.RewritePath) return;
            if (SourceBarValue.TfPos1 <= SourceBarValue.RewritePath) return;

            double LocalWidth = RenewalDate.Width;
            double LocalHeight = RenewalDate.Height;
            double LocalTop = RenewalDate.Top;
            double LocalLeft = RenewalDate.Left;
            #region SeriesOptions
            using (TUIPen LocalPen = WriteElements(Somethings, Somethings.SeriesOptions, AllocSize.Options[-1], null, AllocSize.SeriesNumber, false))
            {

                TPointF[] LocalPoints = new TPointF[Math.Min(AllocSize.DataValues.Length, AllocSize.CategoriesValues.Length)];
                int[] Oarray = new int[LocalPoints.Length];
                int m;
                for (m = 0; m < Oarray.Length; m++) Oarray[m] = -1;

                bool Temporary = false;
                int i2 = 0;
                bool[] ArrayNull = null;

                for (int i = 0; i < LocalPoints.Length; i++)
                {
                    if (!GetActiveChain(AllocSize.DataValues[i]))
                    {
                        if (AllocSize.DataValues[i] == null || AllocSize.CategoriesValues[i] == null)
                        {
                            switch (InsertBanner.PlotEmptyCells)
                            {
                                case TPlotEmptyCells.Interpolated: continue;
                                case TPlotEmptyCells.NotPlotted:
                                    if (ArrayNull == null) ArrayNull = new bool[LocalPoints.Length];
                                    ArrayNull[i2] = true;
                                    i2++;
                                    continue;
                            }
                        }
                        double X = 0;
                        if (AllocSize.CategoriesValues[i] is double)
                        {
                            X = Convert.ToDouble(AllocSize.CategoriesValues[i], CultureInfo.CurrentCulture);
                        }
                        if (AllocSize.CategoriesValues[i] is bool && (bool)AllocSize.CategoriesValues[i]) X = 1;
                        double Y = 0;
                        if (AllocSize.DataValues[i] is double)
                        {
                            Y = Convert.ToDouble(AllocSize.DataValues[i], CultureInfo.CurrentCulture);
                        }

                        LocalPoints[i2].X = LocalLeft + (X - SourceBarValue.RewritePath) * LocalWidth / (SourceBarValue.TfPos1 - SourceBarValue.RewritePath);
                        LocalPoints[i2].Y = LocalTop + (CompiledType.TfPos1 - Y) * LocalHeight / (CompiledType.TfPos1 - CompiledType.RewritePath);
                        Oarray[i2] = i;

                        if (StartKey != null)
                        {
                            FakeObject LItem = StartKey[i];

                            bool NewItem = LItem != null;
                            if (!NewItem) LItem = StartKey[-1];
                            if (LItem != null && !LItem.AttributeType.LabelOptions.Deleted)
                            {
                                if (NewItem)
                                {
                                    OnBeginRequest(LItem, LocalPoints[i2], MsDateLocal.OperatorRole, RenewalDate, false, 0, SourceBarValue.NancyAssembly, CompiledType.NancyAssembly);
                                }
                                else
                                {
                                    FakeObject IItem = new FakeObject(TUIRectangle.Empty, LItem.AttributeType, 0);
                                    OnBeginRequest(IItem, LocalPoints[i2], MsDateLocal.OperatorRole, RenewalDate, false, 0, SourceBarValue.NancyAssembly, CompiledType.NancyAssembly);
                                    StartKey.ResolveValue(i, IItem);
                                }
                            }
                        }
                        i2++;
                        if (SendRaw(AllocSize.Options[i])) Temporary = true;
                    }
                }

                if (i2 < LocalPoints.Length)
                {
                    TPointF[] Type3 = new TPointF[i2];
                    Array.Copy(LocalPoints, 0, Type3, 0, Type3.Length);
                    LocalPoints = Type3;
                }

                MissingColon(RenewalDate, SourceBarValue, CompiledType, MsDateLocal, LocalPoints, ArrayNull, AllocSize.HorizontalErrorBars, AllocSize.VerticalErrorBars, Oarray);



                ToParseable(AllocSize, MsDateLocal, Somethings, SourceBarValue, CompiledType, false, LocalPen, LocalPoints, ArrayNull, Temporary, new QueryBlock(null));
                PrimalityTest.MatchReference(new FakeConsumer(AllocSize, LocalPoints, Somethings.SeriesOptions, SourceBarValue, CompiledType));
            }

            #endregion
        }

        private static bool GetActiveChain(object NewNode)
        {
            return NewNode is TFlxFormulaErrorValue && (TFlxFormulaErrorValue)NewNode == TFlxFormulaErrorValue.ErrNA;
        }

        internal static TPointF[] Unindent(double LowerCase, double Sprites, double BlargMinus2, double Available, double CryptoKey, double Boolean1, double ShowSelection, double HandlerStart)
        {
            TPointF[] Type3 = StreamHelpers.ShowVars(LowerCase, Sprites, BlargMinus2, Available, 0, ShowSelection, HandlerStart);

            if ((CryptoKey) == (0) && (Boolean1) == (0))
            {
                TPointF[] FirstItem = new TPointF[Type3.Length + 6];
                Array.Copy(Type3, 0, FirstItem, 3, Type3.Length);
                FirstItem[0] = new TPointF(LowerCase, Sprites);

                FirstItem[1] = FirstItem[0];
                FirstItem[2] = FirstItem[3];
                int SecondLength = FirstItem.Length - 3;
                FirstItem[SecondLength] = FirstItem[SecondLength - 1];
                FirstItem[SecondLength + 1] = FirstItem[0];
                FirstItem[SecondLength + 2] = FirstItem[0];
                return FirstItem;
            }
            else
            {
                TPointF[] SecondItem = StreamHelpers.ShowVars(LowerCase, Sprites, CryptoKey, Boolean1, 0, ShowSelection, HandlerStart);

                TPointF[] Type3x = new TPointF[Type3.Length + SecondItem.Length + 5];
                Array.Copy(Type3, 0, Type3x, 3, Type3.Length);
                for (int i = 0; i < SecondItem.Length; i++)
                {
                    Type3x[Type3x.Length - 1 - i] = SecondItem[i];
                }
                Type3x[0] = SecondItem[0];
                Type3x[1] = Type3x[0];
                Type3x[2] = Type3x[3];
                int Type3xLength = 3 + Type3.Length;
                Type3x[Type3xLength] = Type3x[Type3xLength - 1];
                Type3x[Type3xLength + 1] = Type3x[Type3xLength + 2];
                return Type3x;
            }
        }

        private static double TryRemoveRule(ChartSeries DomainWildcard, int TopFrames)
        {
            double LocalTotal = 0;
            if (DomainWildcard.DataValues[TopFrames] is double)
            {
                LocalTotal = Convert.ToDouble(DomainWildcard.DataValues[TopFrames], CultureInfo.CurrentCulture);
                if (LocalTotal < 0) LocalTotal = -LocalTotal;
            }
            return LocalTotal;
        }

        private void SetDefinition(ChartSeries CommitCalled, int Provenance, int IsModifiable, ExcelChart ElementTrie, GroupByInfo ThreadId, LinearClamped ArgumentCount, TUIRectangle LineTotal,
            TPieChartOptions StateReason,
            ref double IsSparse, RecolorTool IsShutdown)
        {
            if (CommitCalled == null || CommitCalled.DataValues == null) return;
            if (StateReason.DonutRadius == 0)
            {
                if (Provenance > 0) return;
                StringPlusNull(CommitCalled, ElementTrie, ThreadId, LineTotal, StateReason, StateReason.DonutRadius, 100, true, IsShutdown);
                return;
            }
            double DonutRadius = StateReason.DonutRadius;
            if (Provenance == 0) IsSparse = DonutRadius;

            double LocalMid = DonutRadius + ((double)(Provenance + 1) / (double)IsModifiable) * (100 - DonutRadius);
            StringPlusNull(CommitCalled, ElementTrie, ThreadId, LineTotal, StateReason, IsSparse, LocalMid, Provenance == IsModifiable - 1, IsShutdown);
            IsSparse = LocalMid;
        }

        private static void FindIdMember(double QueryCompleted, double SyncingFolder, ChartSeriesOptions DefaultRadius,
            double AsBsonValue, double LoadPalette, out double BaseString, out double LogOnType)
        {
            BaseString = QueryCompleted;
            LogOnType = SyncingFolder;
            if (DefaultRadius == null || DefaultRadius.PieOptions == null)
            {
                return;
            }

            double SliceDist = DefaultRadius.PieOptions.SliceDistance * LoadPalette / 100;
            BaseString += SliceDist * Math.Cos(AsBsonValue);
            LogOnType += SliceDist * Math.Sin(AsBsonValue);
        }

        private static void MultipleMixins(FakeObject Iteration, double OpenFailed, double LongPrimitive,
            double SampleSize, double IsInMemory, double IsFixedSize, TUIRectangle Command1)
        {
            Iteration.RsaSha1 = new TPointF(OpenFailed + SampleSize * Math.Cos(IsFixedSize), LongPrimitive + SampleSize * Math.Sin(IsFixedSize));



            TDataLabelPosition LPos = IsInMemory != 0 ? TDataLabelPosition.Center : Iteration.AttributeType.LabelOptions.Position;

            if (LPos == TDataLabelPosition.Any)
            {
                Iteration.StateHidden = GotoStatement.ReferenceClass(Command1, Iteration.AttributeType);
            }
            else
            {
                double SD;
                double Sin, Cos, KSin;

                switch (LPos)
                {
                    case TDataLabelPosition.Center:
                        SD = (IsInMemory + SampleSize) / 2;
                        Iteration.StateHidden = new TUIRectangle(OpenFailed + SD * Math.Cos(IsFixedSize), LongPrimitive + SD * Math.Sin(IsFixedSize), 0, 0);
                        Iteration.LastStage = FakePolicy3.BooleanUpper;
                        Iteration.StateError = UInt16Enum.CommandUtil;
                        break;
                    case TDataLabelPosition.Inside:
                        SD = SampleSize * 4 / 5;
                        Iteration.StateHidden = new TUIRectangle(OpenFailed + SD * Math.Cos(IsFixedSize), LongPrimitive + SD * Math.Sin(IsFixedSize), 0, 0);
                        Iteration.LastStage = FakePolicy3.BooleanUpper;
                        Iteration.StateError = UInt16Enum.CommandUtil;
                        break;
                    default:
                        SD = SampleSize * 1.05;
                        Sin = Math.Sin(IsFixedSize);
                        Cos = Math.Cos(IsFixedSize);
                        KSin = Math.Sin(Math.PI / 4);
                        Iteration.StateHidden = new TUIRectangle(OpenFailed + SD * Cos, LongPrimitive + SD * Sin, 0, 0);
                        if (Math.Abs(Sin) < KSin)
                        {
                            if (Cos > 0) Iteration.LastStage = FakePolicy3.SmallInt;
                            else Iteration.LastStage = FakePolicy3.PropertiesImpl;
                        }
                        else
                        {
                            Iteration.LastStage = FakePolicy3.SmallInt;
                            Iteration.LogicalMask = (1 - Cos / KSin) / 2;
                        }

                        if (Math.Abs(Cos) < KSin)
                        {
                            if (Sin > 0) Iteration.StateError = UInt16Enum.ToolbarBottom; else Iteration.StateError = UInt16Enum.FailureMode;
                        }
                        else
                        {
                            Iteration.StateError = UInt16Enum.ToolbarBottom;
                            Iteration.Available = (1 - Sin / KSin) / 2;
                        }
                        break;
                }
            }
        }

        private void StringPlusNull(ChartSeries HasValues, ExcelChart SelectedText, GroupByInfo ResourceHash, TUIRectangle UseV1MD5, TPieChartOptions ConnectionMode, double ExpandedIcon, double ReadMode, bool ADateTime, RecolorTool JustAInt32)
        {
            if (HasValues == null || HasValues.DataValues == null || HasValues.DataValues.Length == 0) return;
            double LocalTotal = 0;
            int b;
            double LocalDouble;

            for (b = 0; b < HasValues.DataValues.Length; b++)
            {
                LocalDouble = TryRemoveRule(HasValues, b);
                LocalTotal += LocalDouble;
            }

            if (LocalTotal == 0) return;

            double LocalStartAngle = (ConnectionMode.FirstSliceAngle - 90) * Math.PI / 180;

            double LocalX = UseV1MD5.Left + UseV1MD5.Width / 2;
            double LocalY = UseV1MD5.Top + UseV1MD5.Height / 2;
            double LocalMaxRadius = Math.Min(UseV1MD5.Width / 2, UseV1MD5.Height / 2);
            double ExplodeParameter = 0;
            if (ConnectionMode.SeriesOptions != null && ConnectionMode.SeriesOptions.PieOptions != null) ExplodeParameter = ConnectionMode.SeriesOptions.PieOptions.SliceDistance;
            double LocalRadius = LocalMaxRadius / (1 + ExplodeParameter / 100);
            double FinalRadius = LocalRadius;
            double LocalDropRadius = ExpandedIcon * LocalRadius / 100;

            for (int i = 0; i < HasValues.DataValues.Length; i++)
            {
                using (TUIPen IdType = WriteElements(ConnectionMode, ConnectionMode.SeriesOptions, HasValues.Options[-1], HasValues.Options[i], i, true))
                {
                    double LocalA = TryRemoveRule(HasValues, i);
                    double LocalAngle = LocalStartAngle + LocalA / LocalTotal * 2 * Math.PI;
                    double LocalXC;
                    double LocalYC;
                    ChartSeriesOptions LocalSeriesOptions = ADateTime ? ReadOid(ConnectionMode.SeriesOptions, HasValues.Options, i) : null;
                    FindIdMember(LocalX, LocalY, LocalSeriesOptions,
                        (LocalStartAngle + LocalAngle) / 2,
                        LocalRadius * ReadMode / 100,
                        out LocalXC, out LocalYC);
                    if (JustAInt32 != null)
                    {
                        FakeObject LItem = JustAInt32[i];

                        bool NewItem = LItem != null;
                        if (!NewItem) LItem = JustAInt32[-1];
                        if (LItem != null && !LItem.AttributeType.LabelOptions.Deleted)
                        {
                            if (NewItem)
                            {
                                MultipleMixins(LItem, LocalXC, LocalYC, LocalRadius * ReadMode / 100, LocalDropRadius, (LocalStartAngle + LocalAngle) / 2, ResourceHash.OperatorRole);
                                LItem.Releases = LocalA / LocalTotal;
                                if (LItem.AttributeType.LabelOptions.Position == TDataLabelPosition.Any)
                                {
                                    LItem.ServerInfo = ConnectionMode.LeaderLines;
                                    LItem.Extractor = ConnectionMode.LeaderLineStyle;
                                }
                            }
                            else
                            {
                                FakeObject IItem = new FakeObject(TUIRectangle.Empty, LItem.AttributeType, 0);
                                MultipleMixins(IItem, LocalXC, LocalYC, LocalRadius * ReadMode / 100, LocalDropRadius, (LocalStartAngle + LocalAngle) / 2, ResourceHash.OperatorRole);
                                JustAInt32.ResolveValue(i, IItem);
                                IItem.Releases = LocalA / LocalTotal;

                                LItem.ServerInfo = ConnectionMode.LeaderLines;
                                LItem.Extractor = ConnectionMode.LeaderLineStyle;
                            }
                        }
                    }
                    using (TUIBrush EditId = HandleMaximize(ResourceHash.MapRaw, CurrentNode, UseV1MD5, ConnectionMode,
                        ConnectionMode.SeriesOptions, HasValues.Options[-1], HasValues.Options[i], i))
                    {
                        ResourceHash.ObjectEvents(null, null, IdType, EditId, Unindent(LocalXC, LocalYC, LocalRadius * ReadMode / 100, FinalRadius * ReadMode / 100, LocalDropRadius, LocalDropRadius, LocalStartAngle, LocalAngle));
                        LocalStartAngle = LocalAngle;
                    }
                }
            }
        }
        #endregion ICustomChartPainter Members
    }
}
