/*
 * Computes axis ranges and tick steps for chart rendering. ClearRules builds one settings entry
 * for each of two axis slots and copies the chart's axis options into it through CompileModule or
 * CreateSeat. For numeric entries, EnableMenuItem scans each series' numeric category values,
 * widened by error bars, to seed the automatic limits. HasValidRule then rounds those limits to
 * multiples of a 1-2-5 major step that leaves room for the labels. Series are tied to a slot
 * through their ChartOptionsIndex and that options entry's AxisNumber. OnTextChanged can later
 * merge phantom slots into the first present one and recompute its step.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Charts;
using FlexCel.Render;


namespace FlexCel.Render
{
    internal partial class SnippetElement: CompilerAssign
    {

        /// <summary>
        /// On log-scale entries (AllValidators), a non-positive or NaN minimum in Textview becomes
        /// 1e-300 and a NaN maximum in NameField becomes double.MaxValue, so later logarithms stay
        /// defined; linear entries are left unchanged.
        /// </summary>
        private static void ThisParameter(SettingsModel[] AllowDropOrder, int Component1)
        {
            if (AllowDropOrder[Component1].AllValidators)
            {
                if (AllowDropOrder[Component1].Textview <= 0 || Double.IsNaN(AllowDropOrder[Component1].Textview)) AllowDropOrder[Component1].Textview = 1e-300;
            }

            if (AllowDropOrder[Component1].AllValidators && Double.IsNaN(AllowDropOrder[Component1].NameField)) AllowDropOrder[Component1].NameField = double.MaxValue;
        }

        /// <summary>
        /// True when the value axis in the given slot is log scale with base 2 or more, the same
        /// test CompileModule uses to set AllValidators; a slot past the end of the array counts as
        /// linear.
        /// </summary>
        private static bool PolySort(TChartAxis[] SpaFacial, int OptionalInput)
        {
            if (OptionalInput >= SpaFacial.Length) return false;


            return (Respond(SpaFacial[OptionalInput].ValueAxis) & TValueAxisOptions.LogScale) != 0 && SpaFacial[OptionalInput].ValueAxis.LogBase >= 2;
        }


        /// <summary>
        /// Number of points to plot for a series: all data values, or the shorter of the data and
        /// category arrays when categories exist and FieldsToSend is set, e.g. 10 values with 8
        /// categories gives 8.
        /// </summary>
        private static int BindSkip(ChartSeries HandlerStart, bool FieldsToSend)
        {
            if (HandlerStart.CategoriesValues == null || !FieldsToSend) return HandlerStart.DataValues.Length;
            return Math.Min(HandlerStart.DataValues.Length, HandlerStart.CategoriesValues.Length);
        }

        /// <summary>
        /// Fills exactly two entries, slot 0 and slot 1, matched against TChartOptions.AxisNumber.
        /// Each starts with every auto flag on and is then marked phantom or not. It receives the
        /// axis definition's options and a fallback font. Its range comes either from a data scan
        /// plus HasValidRule or TransSt, or from Nominate. The log guard in ThisParameter runs
        /// last, so it sees the final limits.
        /// </summary>
        private void ClearRules(TUIRectangle RotationY, OAuthReporting Maximumspeed, ExcelChart CustomKeys, ChartSeries[] InnerException, TChartOptions[] Extends, TChartAxis[] PictureUrl, int[] AllModifiers, SettingsModel[] StringProperty, out SettingsModel[] TextMarkers)
        {
            TextMarkers = new SettingsModel[2];
            for (int a = 0; a < TextMarkers.Length; a++)
            {
                #region Set Object properties
                // Every entry starts as a category-kind entry (ColumnDecProp2 true) with auto min,
                // max, major and minor enabled; CompileModule or CreateSeat overwrite these from
                // the axis definition.
                TextMarkers[a] = new SettingsModel(0, 0, 0, 0, false, false, true, false);
                TextMarkers[a].ColumnDecProp2 = true;
                TextMarkers[a].RxBool = EvaluateArray(a, Extends);
                TextMarkers[a].Person = TestAsObjectId(InnerException, Extends, a);
                TextMarkers[a].IsMemory = AddUnderscores(InnerException, Extends, a);

                if (a >= PictureUrl.Length || PictureUrl[a].CategoryAxis.Deleted) TextMarkers[a].Table1 = true; //It is a phantom axis.

                TextMarkers[a].DefaultRadius2 = true;
                TextMarkers[a].InputBindings = true;
                TextMarkers[a].AclRead = true;
                TextMarkers[a].Handled = true;

                if (a < PictureUrl.Length)
                {
                    // The CategoryAxis property can hold either a TValueAxis or a TCategoryAxis,
                    // and each kind gets its own option copy; OnHelp then marks the entry as
                    // present through Inputs.
                    TValueAxis MessageDialog = PictureUrl[a].CategoryAxis as TValueAxis;
                    if (MessageDialog != null)
                    {
                        // Passing true makes CompileModule take the label format from the series'
                        // CategoriesFormats rather than DataFormats.
                        CompileModule(true, InnerException, Extends, a, TextMarkers[a], MessageDialog);
                        OnHelp(TextMarkers, MessageDialog, a);
                    }

                    TCategoryAxis HandlerDone = PictureUrl[a].CategoryAxis as TCategoryAxis;
                    if (HandlerDone != null)
                    {
                        CreateSeat(InnerException, Extends, a, TextMarkers[a], HandlerDone, RegisterMap.OptionsDates1904);
                        OnHelp(TextMarkers, HandlerDone, a);
                        TextMarkers[a].YyRindex = HandlerDone.NumberFormatLinkedToSource;
                    }
                    // An axis object of neither type leaves Inputs false, and TypeToLog is then
                    // forced on.
                    if (!TextMarkers[a].Inputs) TextMarkers[a].TypeToLog = true;
                }
                else
                {
                    // With no axis definition for this slot, every auto flag is turned off, so
                    // nothing is derived automatically for it.
                    TextMarkers[a].DefaultRadius2 = false;
                    TextMarkers[a].InputBindings = false;
                    TextMarkers[a].AclRead = false;
                    TextMarkers[a].Handled = false;
                }
                // The default font is used only when neither copy step supplied one. It is cloned
                // with Size20 multiplied by its Scale and rounded, e.g. 200 × 1.5 = 300.
                if (TextMarkers[a].TheHttpMethod == null)
                {
                    TextMarkers[a].TheHttpMethod = (TFlxChartFont)CustomKeys.DefaultAxisFont.Clone();
                    TextMarkers[a].TheHttpMethod.Font.Size20 = (int)Math.Round(CustomKeys.DefaultAxisFont.Font.Size20 * CustomKeys.DefaultAxisFont.Scale);
                }
                // The orientation flag is the inverse of the matching StringProperty entry;
                // CreateHasher uses it to choose the rectangle width or height as the axis length.
                TextMarkers[a].PipeBusy = !StringProperty[a].PipeBusy;
                #endregion

                // Numeric entries, and date entries whose series have category values, get their
                // range from the data; other category entries go to Nominate.
                if (!TextMarkers[a].ColumnDecProp2 || (TextMarkers[a].RootStatement && TextMarkers[a].Person))
                {
                    DestValue KeywordModelElement = new DestValue(RegisterMap);
                    EnableMenuItem(TextMarkers[a], InnerException, Extends, a, KeywordModelElement);
                    // Date entries are handed to TransSt; numeric entries go through GetDbPathHash
                    // and then HasValidRule, which rounds limits and derives the steps.
                    if (TextMarkers[a].RootStatement) TransSt(Maximumspeed, TextMarkers[a], InnerException, RotationY);
                    else
                    {
                        GetDbPathHash(TextMarkers[a]);
                        HasValidRule(StateLocked, RotationY, Maximumspeed, UiDispatcher, TextMarkers[a], false);
                    }
                }
                else
                {
                    Nominate(RotationY, TextMarkers[a], a, InnerException, Extends, AllModifiers);
                }
                ThisParameter(TextMarkers, a);
            }
        }

        /// <summary>
        /// The first options entry whose AxisNumber equals the slot decides whether the slot is
        /// radar; with no match the result is false.
        /// </summary>
        private static bool EvaluateArray(int MojeIme, TChartOptions[] PrivateBinPath)
        {
            for (int a = 0; a < PrivateBinPath.Length; a++)
            {
                if (PrivateBinPath[a].AxisNumber == MojeIme) return PrivateBinPath[a].ChartType == TChartType.Radar;
            }
            return false;
        }

        /// <summary>
        /// True as soon as any series on the slot, whose chart type is not excluded by Input6, has
        /// category values. The loop runs from 1 to Length and indexes with a-1.
        /// </summary>
        private static bool TestAsObjectId(ChartSeries[] TextLines, TChartOptions[] BrushWidth, int EventTimestamp)
        {
            for (int a = 1; a <= TextLines.Length; a++)
            {
                int Index = TextLines[a - 1].ChartOptionsIndex;
                TChartOptions Opts = BrushWidth[Index];
                if (!Input6(Opts.ChartType) && Opts.AxisNumber == EventTimestamp &&
                    TextLines[a - 1].CategoriesValues != null)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Bubble size ratio of the first bubble series on the slot, read through a cast to
        /// TScatterChartOptions; 0 when the slot has no bubble series.
        /// </summary>
        private static int AddUnderscores(ChartSeries[] IsInReplace, TChartOptions[] SafeMode, int TriggerFlags)
        {
            for (int a = 1; a <= IsInReplace.Length; a++)
            {
                int Index = IsInReplace[a - 1].ChartOptionsIndex;
                TChartOptions Opts = SafeMode[Index];
                if (!Input6(Opts.ChartType) && Opts.ChartType == TChartType.Bubble &&
                    Opts.AxisNumber == TriggerFlags)
                {
                    return ((TScatterChartOptions)Opts).BubblePercentRatio;
                }
            }
            return 0;
        }

        /// <summary>
        /// Shares one scale between phantom entries and the first present entry. First stays 0 when
        /// no entry has Inputs set.
        /// </summary>
        private void OnTextChanged(SettingsModel[] CancelText, int[] Discard, OAuthReporting Participants, TUIRectangle BlobName)
        {
            if (CancelText == null) return;

            int First = 0;

            for (int r = 0; r < CancelText.Length; r++)
            {
                if (CancelText[r].Inputs)
                {
                    First = r;
                    break;
                }
            }

            bool HasConflict = false;
            for (int r = 0; r < CancelText.Length; r++)
            {
                // Only phantom entries that are present, are not First and have a nonzero min or
                // max take part.
                if (CancelText[r].Table1 && r != First && CancelText[r].Inputs &&
                    (CancelText[r].Textview != 0 || CancelText[r].NameField != 0))
                {
                    // When both entries are of the same kind, First's range widens to cover r's;
                    // e.g. First 0..50 and r -10..40 gives First -10..50. The larger Discard value
                    // is then copied to whichever of the two held less.
                    if (GetTitle(CancelText[r], CancelText[First]))
                    {
                        if (CancelText[r].Textview < CancelText[First].Textview)
                        {
                            CancelText[First].Textview = CancelText[r].Textview;
                            HasConflict = true;
                        }
                        if (CancelText[r].NameField > CancelText[First].NameField)
                        {
                            CancelText[First].NameField = CancelText[r].NameField;
                            HasConflict = true;

                        }
                        if (Discard[r] > Discard[First]) Discard[First] = Discard[r];
                        else if (Discard[r] < Discard[First]) Discard[r] = Discard[First];
                    }
                    // Whatever their kinds, r then takes First's range.
                    CancelText[r].Textview = CancelText[First].Textview;
                    CancelText[r].NameField = CancelText[First].NameField;
                }
            }

            // Only a widened numeric First gets its major step recomputed; a zero step returns
            // before the minor step is derived.
            if (HasConflict && !CancelText[First].ColumnDecProp2)
            {
                CreateHasher(StateLocked, BlobName, Participants, UiDispatcher, CancelText[First]);
                if (CancelText[First].ParsedFiles == 0) return;
                RemoveListener(CancelText[First]);
            }
        }

        /// <summary>
        /// True when both entries are category-kind or both are numeric.
        /// </summary>
        private static bool GetTitle(SettingsModel IsTypeBuilder, SettingsModel ScrolledWindow)
        {
            if (IsTypeBuilder.ColumnDecProp2) return ScrolledWindow.ColumnDecProp2;
            else return !ScrolledWindow.ColumnDecProp2;
        }

        /// <summary>
        /// Marks the slot as having a real axis; the axis argument is not read.
        /// </summary>
        private static void OnHelp(SettingsModel[] CustomerId, TBaseAxis ShowSpinner, int UpdateDelay)
        {
            CustomerId[UpdateDelay].Inputs = true;
        }

        /// <summary>
        /// Non-double categories are skipped. Date entries convert each value with ResetVisited at
        /// the base unit, and log entries drop values that are 0 or less after conversion. After
        /// GetHttpClient the first ref value holds the upper end and the second the lower. So auto
        /// max (NameField) keeps the largest upper end and auto min (Textview) the smallest lower
        /// end. The First flags make the first accepted value overwrite the field. With no numeric
        /// values both fields stay as they were.
        /// </summary>
        private static void EnableMenuItem(SettingsModel GotoToken, ChartSeries[] RankCode, TChartOptions[] Surrounding, int AsBsonValue, DestValue ExcludedDates)
        {
            bool FirstMinimum = true;
            bool FirstMaximum = true;
            for (int a = 1; a <= RankCode.Length; a++)
            {
                int Index = RankCode[a - 1].ChartOptionsIndex;
                TChartOptions Opts = Surrounding[Index];
                if (!Input6(Opts.ChartType) && Opts.AxisNumber == AsBsonValue)
                {
                    object[] Cat = RankCode[a - 1].CategoriesValues;
                    if (Cat != null)
                    {
                        for (int k = 0; k < Cat.Length; k++)
                        {
                            if (Cat[k] is double)
                            {
                                double ck = Convert.ToDouble(Cat[k], CultureInfo.CurrentCulture);
                                if (GotoToken.RootStatement) ck = ExcludedDates.ResetVisited(ck, GotoToken.Anchors);
                                if (GotoToken.AllValidators && ck <= 0) continue;

                                double min = ck;
                                double max = ck;
                                TChartErrorBars HorizontalErrorBars = RankCode[a - 1].HorizontalErrorBars;
                                GetHttpClient(k, ref min, ref max, HorizontalErrorBars);

                                if (GotoToken.InputBindings)
                                    if (FirstMinimum || min > GotoToken.NameField)
                                    { GotoToken.NameField = min; FirstMinimum = false; }
                                if (GotoToken.DefaultRadius2 && (FirstMaximum || max < GotoToken.Textview)) { GotoToken.Textview = max; FirstMaximum = false; }

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Widens one point's pair using the error bar at index Slider, leaving it unchanged when
        /// there are no bars. Non-StdDev bars replace the values with TraceTransfer and
        /// CreateUserData results. StdDev bars compute both around StdAvg and only move a value
        /// outward.
        /// </summary>
        private static void GetHttpClient(int Slider, ref double Border, ref double OriginalPath, TChartErrorBars BehaviorType)
        {
            if (BehaviorType != null)
            {
                if (BehaviorType.ErrorType != TChartErrorBarErrorType.StdDev)
                {
                    Border = BehaviorType.TraceTransfer(Border, Slider);
                    OriginalPath = BehaviorType.CreateUserData(OriginalPath, Slider);
                }
                else
                {
                    double AvgMax = BehaviorType.TraceTransfer(BehaviorType.StdAvg, Slider);
                    if (AvgMax > Border) Border = AvgMax;
                    double AvgMin = BehaviorType.CreateUserData(BehaviorType.StdAvg, Slider);
                    if (AvgMin < OriginalPath) OriginalPath = AvgMin;
                }
            }
        }

        /// <summary>
        /// Marks the entry as numeric and copies font, format, line, tick, log and caption settings
        /// from the axis. Each Auto flag missing from the options turns off the entry's matching
        /// auto flag and stores the manual value from InformToken. Reverse only ever sets
        /// GlobalMarkC; it never clears it.
        /// </summary>
        private static void CompileModule(bool Underscores, ChartSeries[] IntendedFiles, TChartOptions[] RouteName, int PathInfo, SettingsModel TimeRangeType, TBaseAxis WasProcessed)
        {
            TimeRangeType.ColumnDecProp2 = false;
            TimeRangeType.TheHttpMethod = WasProcessed.Font;
            TimeRangeType.Interactivity = WasProcessed.NumberFormat;

            // The label format comes from the first element of the first series on the slot; with
            // no such series or an empty array, BodyRole stays unchanged.
            int First = BgraToUInt32(IntendedFiles, RouteName, PathInfo);
            if (First >= 0)
            {
                string[] DataFormats = Underscores ? IntendedFiles[First].CategoriesFormats : IntendedFiles[First].DataFormats;

                if (DataFormats != null && DataFormats.Length > 0)
                {
                    TimeRangeType.BodyRole = DataFormats[0];
                }
            }

            TimeRangeType.ShowModifiers = WasProcessed.AxisLineOptions;
            TimeRangeType.Verify = WasProcessed.TickOptions;
            // Value axes store no range options; CreateSeat stores the category axis's
            // RangeOptions here.
            TimeRangeType.WholeWord = null;

            TValueAxisOptions AxisOptions = Respond(WasProcessed);
            if ((AxisOptions & TValueAxisOptions.LogScale) != 0 && WasProcessed.LogBase >= 2)
            {
                TimeRangeType.AllValidators = true;
                TimeRangeType.WcfName = WasProcessed.LogBase;
            }

            // The cross value is reset to 0; a manual cross value goes to CredUi32 when AutoCross
            // is off.
            TimeRangeType.UseRegexText = 0;
            TimeRangeType.TypeToLog = (AxisOptions & TValueAxisOptions.MaxCross) != 0;
            TimeRangeType.Event9 = WasProcessed.Caption;

            OverridesFor AllLegend = InformToken(WasProcessed);

            if ((AxisOptions & TValueAxisOptions.AutoMin) == 0)
            {
                TimeRangeType.DefaultRadius2 = false;
                TimeRangeType.Textview = AllLegend.GetKw;
            }
            if ((AxisOptions & TValueAxisOptions.AutoMax) == 0)
            {
                TimeRangeType.InputBindings = false;
                TimeRangeType.NameField = AllLegend.CDataName;
            }
            if ((AxisOptions & TValueAxisOptions.AutoMajor) == 0)
            {
                TimeRangeType.Handled = false;
                TimeRangeType.AutoIndexId = AllLegend.PropertyPtr;
            }
            if ((AxisOptions & TValueAxisOptions.AutoMinor) == 0)
            {
                TimeRangeType.AclRead = false;
                TimeRangeType.Subtype = AllLegend.RefName;
            }
            if ((AxisOptions & TValueAxisOptions.AutoCross) == 0)
            {
                TimeRangeType.CredUi32 = AllLegend.Vendor;
            }

            if ((AxisOptions & TValueAxisOptions.Reverse) != 0)
            {
                TimeRangeType.GlobalMarkC = true;
            }
        }


        /// <summary>
        /// Packs the manual values of a value or category axis in the order Max, Min, Major, Minor,
        /// Cross; any other axis type gives all zeros.
        /// </summary>
        private static OverridesFor InformToken(TBaseAxis RBracketToken)
        {
            TValueAxis FacebookId = RBracketToken as TValueAxis;
            if (FacebookId != null)
            {
                return new OverridesFor(FacebookId.Max, FacebookId.Min, FacebookId.Major, FacebookId.Minor, FacebookId.CrossValue);
            }

            TCategoryAxis Category = RBracketToken as TCategoryAxis;
            if (Category != null)
            {
                return new OverridesFor(Category.Max, Category.Min, Category.MajorValue, Category.MinorValue, Category.CrossValue);
            }

            return new OverridesFor(0, 0, 0, 0, 0);
        }

        /// <summary>
        /// Returns any axis's options as one TValueAxisOptions set, so callers test a single flag
        /// type. Category flags are mapped one by one, with AutoCrossDate becoming AutoCross, and
        /// reverse and max-cross come from RangeOptions when present. Other axis types get only the
        /// four auto flags, so they never count as log, reversed or manual.
        /// </summary>
        private static TValueAxisOptions Respond(TBaseAxis Scheduler)
        {
            TValueAxis AxisArray = Scheduler as TValueAxis;
            if (AxisArray != null) return AxisArray.AxisOptions;

            TValueAxisOptions Result = TValueAxisOptions.None;

            TCategoryAxis Axis = Scheduler as TCategoryAxis;
            if (Axis != null)
            {
                TCategoryAxisOptions o = Axis.AxisOptions;
                if ((o & TCategoryAxisOptions.AutoMin) != 0) Result |= TValueAxisOptions.AutoMin;
                if ((o & TCategoryAxisOptions.AutoMax) != 0) Result |= TValueAxisOptions.AutoMax;
                if ((o & TCategoryAxisOptions.AutoMinor) != 0) Result |= TValueAxisOptions.AutoMinor;
                if ((o & TCategoryAxisOptions.AutoMajor) != 0) Result |= TValueAxisOptions.AutoMajor;
                if ((o & TCategoryAxisOptions.AutoCrossDate) != 0) Result |= TValueAxisOptions.AutoCross;
                if (Axis.RangeOptions != null)
                {

                    if (Axis.RangeOptions.ReverseCategories) Result |= TValueAxisOptions.Reverse;
                    if (Axis.RangeOptions.ValueAxisAtMaxCategory) Result |= TValueAxisOptions.MaxCross;
                }
                return Result;
            }
            else
            {
                Result |= TValueAxisOptions.AutoMax;
                Result |= TValueAxisOptions.AutoMinor;
                Result |= TValueAxisOptions.AutoMajor;
                Result |= TValueAxisOptions.AutoMin;
                return Result;
            }
        }

        /// <summary>
        /// Picks the coarsest date unit the spacing of the sorted double values allows, starting at
        /// Years. Any consecutive gap under one month returns Days at once, and a gap under one
        /// year drops the result to Months. E.g. Jan 1, Mar 1, Jun 1 gives Months; two equal dates
        /// give Days; fewer than two values give Years; a null array gives Days. Pairs that fail
        /// conversion are skipped.
        /// </summary>
        private static TDateUnits GetAllModules(object[] PointerRank, bool LBraceToken)
        {
            if (PointerRank == null) return TDateUnits.Days;
            List<double> Dates = new List<double>();

            foreach (object o in PointerRank)
            {
                double d;
                if (o.IsValType<double>(out d)) Dates.Add(d);
            }

            Dates.Sort();

            TDateUnits Result = TDateUnits.Years;

            for (int i = 1; i < Dates.Count; i++)
            {
                DateTime CurrDate;
                DateTime NextDate;
                if (FlxDateTime.TryFromOADate(Dates[i - 1], LBraceToken, out CurrDate) &&
                    FlxDateTime.TryFromOADate(Dates[i], LBraceToken, out NextDate)) //AddMonths and AddYears don't work if NextDate is out of range.
                {
                    if (CurrDate.AddMonths(1) > NextDate) return TDateUnits.Days;
                    if (CurrDate.AddYears(1) > NextDate) Result = TDateUnits.Months;
                }
            }
            return Result;
        }

        /// <summary>
        /// Index of the first series whose options point to the slot, or -1 when none does.
        /// </summary>
        private static int BgraToUInt32(ChartSeries[] ExtraElements, TChartOptions[] FindBy, int PreviousNodes)
        {
            for (int a = 0; a < ExtraElements.Length; a++)
            {
                int Index = ExtraElements[a].ChartOptionsIndex;
                if (FindBy[Index].AxisNumber == PreviousNodes) return a;
            }
            return -1;
        }

        /// <summary>
        /// The first series on the slot decides: missing values or formats give false. Otherwise
        /// the first category with both a value and a format is checked by UpdateToken and its
        /// IsDate is returned. A series whose categories are all null lets the search go on to the
        /// next series.
        /// </summary>
        private bool OnBeginOpen(ChartSeries[] SchemaSet, TChartOptions[] MarkerColor, int JobInstance)
        {
            for (int a = 0; a < SchemaSet.Length; a++)
            {
                int Index = SchemaSet[a].ChartOptionsIndex;
                if (MarkerColor[Index].AxisNumber == JobInstance)
                {
                    if (SchemaSet[a].CategoriesValues == null || SchemaSet[a].CategoriesFormats == null) return false;
                    for (int b = 0; b < SchemaSet[a].CategoriesValues.Length; b++)
                    {
                        if (SchemaSet[a].CategoriesValues[b] != null && SchemaSet[a].CategoriesFormats[b] != null)
                        {
                            bool IsDate;
                            bool IsDateTime;
                            TUIColor FontColor = TUIColor.Empty;
                            int DecimalPosition;

                            UpdateToken(SchemaSet[a].CategoriesValues[b], SchemaSet[a].CategoriesFormats[b], ref FontColor, RegisterMap, out IsDate, out IsDateTime, out DecimalPosition, RegisterMap != null && RegisterMap.HideZeroValues);
                            return IsDate;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Marks the entry as category-kind and copies font, format, line, tick, range and caption
        /// settings. Manual limits and steps replace their auto flags, then date mode is decided
        /// and base, major and minor date units are chosen.
        /// </summary>
        private void CreateSeat(ChartSeries[] Locals, TChartOptions[] RelSeqPos, int ListTypeIds, SettingsModel HasCoordinates, TCategoryAxis DetailTable, bool DockItem)
        {
            HasCoordinates.ColumnDecProp2 = true;
            HasCoordinates.TheHttpMethod = DetailTable.Font;
            HasCoordinates.Interactivity = DetailTable.NumberFormat;

            int First = BgraToUInt32(Locals, RelSeqPos, ListTypeIds);
            if (First >= 0)
            {
                string[] DataFormats = Locals[First].CategoriesFormats;
                if (DataFormats != null && DataFormats.Length > 0)
                {
                    HasCoordinates.BodyRole = DataFormats[0];
                }
            }


            HasCoordinates.ShowModifiers = DetailTable.AxisLineOptions;
            HasCoordinates.Verify = DetailTable.TickOptions;
            HasCoordinates.WholeWord = DetailTable.RangeOptions;
            HasCoordinates.Event9 = DetailTable.Caption;
            if (DetailTable.RangeOptions != null)
            {
                HasCoordinates.TypeToLog = DetailTable.RangeOptions.ValueAxisAtMaxCategory;
            }

            TCategoryAxisOptions AxisOptions = DetailTable.AxisOptions;

            if ((AxisOptions & TCategoryAxisOptions.AutoMin) == 0)
            {
                HasCoordinates.DefaultRadius2 = false;
                HasCoordinates.Textview = DetailTable.Min;
            }
            if ((AxisOptions & TCategoryAxisOptions.AutoMax) == 0)
            {
                HasCoordinates.InputBindings = false;
                HasCoordinates.NameField = DetailTable.Max;
            }
            if ((AxisOptions & TCategoryAxisOptions.AutoMajor) == 0)
            {
                HasCoordinates.Handled = false;
                HasCoordinates.AutoIndexId = DetailTable.MajorValue;
            }
            if ((AxisOptions & TCategoryAxisOptions.AutoMinor) == 0)
            {
                HasCoordinates.AclRead = false;
                HasCoordinates.Subtype = DetailTable.MinorValue;
            }
            // With AutoDate the data decides through OnBeginOpen; otherwise the DateAxis flag
            // forces date mode and also sets InstanceField. With neither flag RootStatement keeps
            // its previous value.
            if ((AxisOptions & TCategoryAxisOptions.AutoDate) != 0)
            {
                HasCoordinates.RootStatement = OnBeginOpen(Locals, RelSeqPos, ListTypeIds);
            }
            else if ((AxisOptions & TCategoryAxisOptions.DateAxis) != 0)
            {
                HasCoordinates.RootStatement = true;
                HasCoordinates.InstanceField = true;
            }

            if (HasCoordinates.RootStatement)
            {
                // Detected units are needed only when some unit is automatic; otherwise
                // AllDateUnits stays Days.
                TDateUnits AllDateUnits = TDateUnits.Days;
                bool AutoBase = (AxisOptions & TCategoryAxisOptions.AutoBase) != 0;
                if (HasCoordinates.Handled || HasCoordinates.AclRead || AutoBase) //We need to find all used units.
                {
                    int FirstSeries = BgraToUInt32(Locals, RelSeqPos, ListTypeIds);
                    if (FirstSeries >= 0) AllDateUnits = GetAllModules(Locals[FirstSeries].CategoriesValues, RegisterMap.OptionsDates1904);
                }
                if (!AutoBase)
                {
                    HasCoordinates.Anchors = DetailTable.BaseUnit;
                }
                else
                {
                    HasCoordinates.Anchors = AllDateUnits;
                }

                if (HasCoordinates.Handled)
                {
                    // An automatic major unit is the larger, by integer value, of the detected
                    // unit and the base unit; the minor unit below follows the same rule.
                    HasCoordinates.IsectStart = (TDateUnits)Math.Max((int)AllDateUnits, (int)HasCoordinates.Anchors);
                }
                else
                {
                    HasCoordinates.IsectStart = DetailTable.MajorUnit;
                }

                if (HasCoordinates.AclRead)
                {
                    HasCoordinates.Batch = (TDateUnits)Math.Max((int)AllDateUnits, (int)HasCoordinates.Anchors);
                }
                else
                {
                    HasCoordinates.Batch = DetailTable.MinorUnit;
                }

                //This happens in strange files do not know if excel would complain or not. Just don't crash for now.
                if ((int)HasCoordinates.Anchors > (int)HasCoordinates.Batch)
                {
                    // The base unit is capped so that it never exceeds the minor or major unit by
                    // integer value; e.g. a base unit above a manual minor unit is lowered to that
                    // minor unit.
                    HasCoordinates.Anchors = HasCoordinates.Batch;
                }
                if ((int)HasCoordinates.Anchors > (int)HasCoordinates.IsectStart)
                {
                    HasCoordinates.Anchors = HasCoordinates.IsectStart;
                }
            }

            // The cross value comes straight from the category axis; reverse order is read only
            // when RangeOptions exists.
            HasCoordinates.UseRegexText = DetailTable.CrossValue;
            if (DetailTable.RangeOptions != null) HasCoordinates.GlobalMarkC = DetailTable.RangeOptions.ReverseCategories;
        }


        /// <summary>
        /// Rounds a fifth of a span to a 1-2-5 step. With a = |x|/5, b is the power of ten not
        /// above a and c = a/b lies in [1,10). The step is 1, 2 or 5 times b, and a near-zero a
        /// gives 10. E.g. 37 gives a 7.4, b 1, c 7.4, so the step is 5; 100 gives a 20, b 10, c 2,
        /// so the step is 20.
        /// </summary>
        private static double ToSlaveOk(double ErrorsCount)
        {
            double a = Math.Abs(ErrorsCount) / 5;

            if (a < 1.401298464324817e-44) return 10;

            double b = Math.Pow(10, Math.Floor(Math.Log10(a)));
            double c = a / b;
            double d;

            if (c < 2) d = 1;
            else if (c < 4) d = 2;
            else d = 5;
            d *= b;
            return d;
        }

        /// <summary>
        /// Next larger value in the 1-2-5 sequence: 1→2, 2→5, 5→10, 20→50; values off the sequence
        /// round up, e.g. 3→5 and 7→10.
        /// </summary>
        private static double SetBufferState(double SmtpUserName)
        {
            double b = Math.Pow(10, Math.Floor(Math.Log10(SmtpUserName)));
            double c = SmtpUserName / b;
            double d;

            if (c < 2) d = 2;
            else if (c < 4) d = 5;
            else d = 10;

            d *= b;
            return d;
        }

        /// <summary>
        /// Zero-baseline rule. With auto min, a positive lower bound drops to 0 when the bounds are
        /// equal or the span exceeds a sixth of the upper bound. E.g. 10..100 has span 90 and 540
        /// &gt; 100, so it drops to 0; 95..100 has span 5 and 30 &lt; 100, so it stays. Auto max
        /// mirrors this for a negative upper bound against |lower|.
        /// </summary>
        private static void EnsureEditable(SettingsModel OkCommand, bool Dashes, bool PhysicalPath)
        {
            double e = Math.Abs(OkCommand.BlacklistHosts - OkCommand.IdMemberMap);
            if (Dashes && OkCommand.IdMemberMap > 0 && (e == 0 || e * 6 > OkCommand.BlacklistHosts)) OkCommand.IdMemberMap = 0;
            if (PhysicalPath && OkCommand.BlacklistHosts < 0 && (e == 0 || e * 6 > Math.Abs(OkCommand.IdMemberMap))) OkCommand.BlacklistHosts = 0;
        }


        /// <summary>
        /// Applies the zero baseline and computes the major and minor steps. Each auto bound is
        /// then rounded outward to a multiple of the major step. The method returns early when the
        /// step is 0.
        /// </summary>
        private static void HasValidRule(IFlxGraphics FullJobName, TUIRectangle InputBuilders, OAuthReporting SimpleProperty, double InitCount, SettingsModel RegexValidator, bool ImagePathName)
        {
            // Radar entries use a multiplier of 1 and no extra, so bounds land on the next step
            // multiple; other entries use KeepCommit and QueryFlags.
            double WidthExtension = RegexValidator.RxBool ? 1 : KeepCommit;
            double ExcessSpace = RegexValidator.RxBool ? 0 : QueryFlags;

            EnsureEditable(RegexValidator, RegexValidator.DefaultRadius2, RegexValidator.InputBindings);

            CreateHasher(FullJobName, InputBuilders, SimpleProperty, InitCount, RegexValidator);
            if (RegexValidator.ParsedFiles == 0) return;

            RemoveListener(RegexValidator);
            // Auto max rounding is skipped when ImagePathName is set or the bound is 0. E.g. radar
            // 0..37 has step 5 and ceil(37/5)*5 = 40. A negative max moves toward zero and is
            // capped at 0: -12 with min -40 gives step 5 and floor(12/5)*-5 = -10.
            if (RegexValidator.InputBindings && RegexValidator.BlacklistHosts != 0 && !ImagePathName)
            {
                //Max
                double ExtraAtTop = RegexValidator.BlacklistHosts - Math.Max(0, RegexValidator.IdMemberMap);
                double ExtraAtBot = -RegexValidator.IdMemberMap + Math.Min(0, RegexValidator.BlacklistHosts);

                if (RegexValidator.BlacklistHosts > 0)
                {
                    RegexValidator.BlacklistHosts = Math.Ceiling((Math.Max(0, RegexValidator.IdMemberMap) + ExtraAtTop * WidthExtension) / RegexValidator.ParsedFiles) * RegexValidator.ParsedFiles;
                }
                else
                {
                    RegexValidator.BlacklistHosts = Math.Floor((-RegexValidator.BlacklistHosts - ExtraAtBot * ExcessSpace) / RegexValidator.ParsedFiles) * -RegexValidator.ParsedFiles;
                    if (RegexValidator.BlacklistHosts > 0) RegexValidator.BlacklistHosts = 0;
                }
            }

            // A negative auto min moves away from zero, e.g. radar -37..10 has step 5 and
            // ceil(37/5)*-5 = -40; a positive one is floored to a step multiple and capped at 0.
            if (RegexValidator.DefaultRadius2 && RegexValidator.IdMemberMap != 0)
            {
                //Min
                double ExtraAtTop = RegexValidator.BlacklistHosts - Math.Max(0, RegexValidator.IdMemberMap);
                double ExtraAtBot = -RegexValidator.IdMemberMap + Math.Min(0, RegexValidator.BlacklistHosts);

                if (RegexValidator.IdMemberMap < 0)
                {
                    RegexValidator.IdMemberMap = Math.Ceiling((-Math.Min(0, RegexValidator.BlacklistHosts) + ExtraAtBot * WidthExtension) / RegexValidator.ParsedFiles) * -RegexValidator.ParsedFiles;
                }
                else
                {
                    RegexValidator.IdMemberMap = Math.Floor((RegexValidator.IdMemberMap - ExtraAtTop * ExcessSpace) / RegexValidator.ParsedFiles) * RegexValidator.ParsedFiles;
                    if (RegexValidator.IdMemberMap < 0) RegexValidator.IdMemberMap = 0;
                }
            }


            // When GitCommitHash is off, automatic limits are clamped to -100..100.
            if (!RegexValidator.GitCommitHash)
            {
                if (RegexValidator.InputBindings && RegexValidator.NameField > 100) RegexValidator.NameField = 100;
                if (RegexValidator.DefaultRadius2 && RegexValidator.Textview < -100) RegexValidator.Textview = -100;
            }
            // CleanName runs only when the final range is positive.
            if (RegexValidator.NameField - RegexValidator.Textview <= 0) return;
            CleanName(RegexValidator);
        }

        /// <summary>
        /// An automatic minor step is a fifth of the major step, e.g. 20 gives 4; log entries get
        /// at least 1 whether or not the minor step is automatic.
        /// </summary>
        private static void RemoveListener(SettingsModel GitVersion)
        {
            if (GitVersion.AclRead) GitVersion.Minfos = GitVersion.ParsedFiles / 5; //Leave some room so every minor can fit.
            if (GitVersion.AllValidators && GitVersion.Minfos < 1) GitVersion.Minfos = 1;
        }

        /// <summary>
        /// Sets ParsedFiles only when the major step is automatic. A range wholly on one side of
        /// zero uses its span times (WidthExtension + ExcessSpace). A range crossing zero uses each
        /// side times WidthExtension. The larger resulting 1-2-5 step wins.
        /// </summary>
        private static void CreateHasher(IFlxGraphics IsOverridable, TUIRectangle OperatorName, OAuthReporting ResponseFlag, double AsByteArray, SettingsModel Uptime)
        {
            double WidthExtension = Uptime.RxBool ? 1 : KeepCommit;
            double ExcessSpace = Uptime.RxBool ? 0 : QueryFlags;
            if (Uptime.Handled)
            {
                double maxVal = 0;
                double minVal = 0;

                if (Uptime.BlacklistHosts > 0)
                {
                    if (Uptime.IdMemberMap > 0)
                    {
                        maxVal = ToSlaveOk((Uptime.BlacklistHosts - Uptime.IdMemberMap) * (WidthExtension + ExcessSpace));
                    }
                    else
                    {
                        maxVal = ToSlaveOk(Uptime.BlacklistHosts * WidthExtension);
                    }
                }
                if (Uptime.IdMemberMap < 0)
                {
                    if (Uptime.BlacklistHosts < 0)
                    {
                        minVal = ToSlaveOk((-Uptime.IdMemberMap + Uptime.BlacklistHosts) * (WidthExtension + ExcessSpace));
                    }
                    else
                    {
                        minVal = ToSlaveOk(Uptime.IdMemberMap * WidthExtension);
                    }
                }

                // Both bounds at 0 leave the step at 0, which callers treat as "nothing to draw".
                Uptime.ParsedFiles = Math.Max(minVal, maxVal);

                if (Uptime.ParsedFiles > 0 && Uptime.BlacklistHosts - Uptime.IdMemberMap > 0)
                {
                    double ziseInPix = Uptime.PipeBusy ? OperatorName.Width : OperatorName.Height;
                    // A non-positive axis length returns here, before the log floor below.
                    if (ziseInPix <= 0) return;

                    TUIFont f = ResponseFlag.ImportLessFile(Uptime.TheHttpMethod.Font, AsByteArray);

                    double textSize = IsOverridable.MeasureString(TTextAndUnicodeInfo.M, f, null).Height * 1.1; //10% extra space so there is less chance that it doesn't fit because of rounding.
                    textSize *= AddNode(Uptime); //Add space for ticks. ErrorBars don't need this because MeasureString already has some extra space.
                    // The step grows through SetBufferState until one step spans the label height.
                    // E.g. 200 px over 0..100 gives 2 px per unit, so a step of 20 (40 px) fits a
                    // 30 px label, but a 50 px label pushes it to 50 (100 px).
                    double pixPerVal = ziseInPix / (Uptime.BlacklistHosts - Uptime.IdMemberMap);

                    while (pixPerVal * Uptime.ParsedFiles < textSize) Uptime.ParsedFiles = SetBufferState(Uptime.ParsedFiles);
                }
                // Log entries never get a major step below 1.
                if (Uptime.AllValidators && Uptime.ParsedFiles < 1) Uptime.ParsedFiles = 1;
            }
        }
    }
}
