/*
 * Holds the cached state of one chart series and converts it in both directions. DoCallback takes
 * a FlexCel.Core.ChartSeries apart into a title (CombineMode), values (ExpandedButton), categories
 * (MyInputHandler), per-point options (TargetPos) and an index pair, and ReadUInt16 rebuilds a
 * ChartSeries from that state. Formulas are kept as token maps from CreateIdMap; ReadUInt16 turns
 * them back into text with IsPointerImpl and evaluates them, while cached literal lists are
 * expanded back into arrays. Copying and six other overrides run the base class first and then
 * each non-null component. Subclasses supply the series-wide options, the per-point misc flag and
 * hooks for error bars and extra series properties.
 */
using System;
namespace FlexCel.XlsAdapter
{
    internal abstract class CachedRequest : TBlackWhiteMode  {
        /// <summary>
        /// Category source, null when the series has no categories. FindContact tells what
        /// InvalidFlags holds: a formula (BulkInsertTask, or OldNode and TotalEvents on read), a
        /// cached value list (DarkResource) or a cached text list (EndpointOrder).
        /// </summary>
        internal WebPair MyInputHandler; 
        /// <summary>
        /// Value source built by AddAll. Luminosity true means BaseDtos.CallFilters holds a
        /// formula; false means the values sit in BaseDtos.Expected.EsRight.
        /// </summary>
        internal SourceRecorder ExpandedButton; 
        internal PathIsSlash StateMouseOver; 
        internal MathOperator DefaultMember; 
        /// <summary>
        /// Per-point option entries gathered by GetPositionFor and written back by CheckLiteral.
        /// The series-wide entry under key -1 is kept in CheckBlue, not here.
        /// </summary>
        internal PlaceGeoJson TargetPos; 
        public override void Test1747Case2(TBlackWhiteMode Supplier)
        {
                                // Supplier must be a CachedRequest, or the casts throw
                                // InvalidCastException. Each non-null component is replaced in
                                // Supplier by its own copy. A null component here leaves
                                // Supplier's field as it was instead of clearing it.
                                base.Test1747Case2(Supplier);if (MyInputHandler != null)
            {((CachedRequest)Supplier).MyInputHandler = MyInputHandler.TestIntCtor();
            }if (ExpandedButton != null)
            {((CachedRequest)Supplier).ExpandedButton = ExpandedButton.SetupFixtures();
            }if (StateMouseOver != null)
            {((CachedRequest)Supplier).StateMouseOver = StateMouseOver.StackAnalysis();
            }if (DefaultMember != null)
            {((CachedRequest)Supplier).DefaultMember = DefaultMember.Calculate();
            }if (TargetPos != null)
            {((CachedRequest)Supplier).TargetPos = TargetPos.DoSave();
            
            }
        }
        protected abstract FlexCel.Core.ChartSeriesOptions ToLinkedList();
                                internal override void Replace2(FlexCel.Core.TXlsCellRange HasText, int KindName, int IsBsonDocument, OperatorCast CompletionText)
        {
                                // The forwarding pattern shared by the overrides that follow: the
                                // base call runs first, then each non-null component is called in
                                // the fixed order MyInputHandler, ExpandedButton, StateMouseOver,
                                // DefaultMember. TargetPos takes no part.
                                base.Replace2(HasText, KindName, IsBsonDocument, CompletionText);if (MyInputHandler != null)
            {MyInputHandler.GetNestedTypes(HasText, KindName, IsBsonDocument, CompletionText);
            }if (ExpandedButton != null)
            {ExpandedButton.OptionsAsync(HasText, KindName, IsBsonDocument, CompletionText);
            }if (StateMouseOver != null)
            {StateMouseOver.LongStringTest(HasText, KindName, IsBsonDocument, CompletionText);
            }if (DefaultMember != null)
            {DefaultMember.WrapXml(HasText, KindName, IsBsonDocument, CompletionText);
            
            }
        }
        internal override void OnInlineSwitch(FlexCel.Core.TXlsCellRange CancelRoute, int String3, int IsAtSafePoint, OperatorCast AsBsonNull)
        {
                                base.OnInlineSwitch(CancelRoute, String3, IsAtSafePoint, AsBsonNull);if (MyInputHandler != null)
            {MyInputHandler.FromNewFormat(CancelRoute, String3, IsAtSafePoint, AsBsonNull);
            }if (ExpandedButton != null)
            {ExpandedButton.IsCapped(CancelRoute, String3, IsAtSafePoint, AsBsonNull);
            }if (StateMouseOver != null)
            {StateMouseOver.Authorize(CancelRoute, String3, IsAtSafePoint, AsBsonNull);
            }if (DefaultMember != null)
            {DefaultMember.ToHtmlString(CancelRoute, String3, IsAtSafePoint, AsBsonNull);
            
            }
        }
        internal override void TestOfTypeB(string WindowTitle, string MINUTE)
        {
                                base.TestOfTypeB(WindowTitle, MINUTE);if (MyInputHandler != null)
            {MyInputHandler.FlushLog(WindowTitle, MINUTE);
            }if (ExpandedButton != null)
            {ExpandedButton.ClearInternal(WindowTitle, MINUTE);
            }if (StateMouseOver != null)
            {StateMouseOver.NewSet(WindowTitle, MINUTE);
            }if (DefaultMember != null)
            {DefaultMember.ParseJSON(WindowTitle, MINUTE);
            
            }
        }
        internal override void AddToEnd(OperatorCast ListStore)
        {
                                base.AddToEnd(ListStore);if (MyInputHandler != null)
            {MyInputHandler.ExportKey(ListStore);
            }if (ExpandedButton != null)
            {ExpandedButton.ResetEnum(ListStore);
            }if (StateMouseOver != null)
            {StateMouseOver.BehaviorFor(ListStore);
            }if (DefaultMember != null)
            {DefaultMember.UnquoteToken(ListStore);
            
            }
        }
        internal override void Upload()
        {
                                base.Upload();if (MyInputHandler != null)
            {MyInputHandler.EditWikiPage();
            }if (ExpandedButton != null)
            {ExpandedButton.SetTags();
            }if (StateMouseOver != null)
            {StateMouseOver.Precalculate();
            }if (DefaultMember != null)
            {DefaultMember.EndBreakLease();
            
            }
        }
        internal override void IsChangeIntent(int GivenName, int IsChildContext, OperatorCast StartsWithAny)
        {
                                base.IsChangeIntent(GivenName, IsChildContext, StartsWithAny);if (MyInputHandler != null)
            {MyInputHandler.ConvertOrCast(GivenName, IsChildContext, StartsWithAny);
            }if (ExpandedButton != null)
            {ExpandedButton.RotateImage180(GivenName, IsChildContext, StartsWithAny);
            }if (StateMouseOver != null)
            {StateMouseOver.UpdateMetadata(GivenName, IsChildContext, StartsWithAny);
            }if (DefaultMember != null)
            {DefaultMember.CreateBuilder(GivenName, IsChildContext, StartsWithAny);
            
            }
        }
        internal override bool StartAccepting()
        {
                                // Checks short-circuit in that same order, with the base result
                                // first. The first true stops the checks, so later components are
                                // not asked.
                                if (base.StartAccepting()) return true;if (MyInputHandler != null && MyInputHandler.TestNone()) return true;if (ExpandedButton != null && ExpandedButton.GetLastLine()) return true;if (StateMouseOver != null && StateMouseOver.WriteJson()) return true;if (DefaultMember != null && DefaultMember.ToEditSpan()) return true;return false;
        
        }
        public override void DoCallback(FlexCel.Core.ExcelFile AppConfig, int LayoutName, FlexCel.Core.ChartSeries AllTargets, int LastSegment)
        {
                                // CombineMode is cleared first, so a series without a title keeps
                                // nothing from an earlier call.
                                CombineMode = null;if (AllTargets.TitleDefinition != null)
            {CombineMode = new ReplaySettings();if (AllTargets.TitleDefinition.Trim().StartsWith("="))
                {CombineMode.SubDelimeters = new PathIsSlash();
                // Reached only when the trimmed title starts with '='. For example, '  =Sheet1!A1'
                // counts as a formula, but CreateIdMap receives the untrimmed text. Any other
                // title is kept verbatim in Granted as a literal.
                CombineMode.SubDelimeters.CallFilters = TBlackWhiteMode.CreateIdMap(AppConfig, LayoutName, AllTargets.TitleDefinition);
                }
                else
                {CombineMode.Granted = AllTargets.TitleDefinition;
                }
            }ExpandedButton = AddAll(AppConfig, LayoutName, AllTargets.DataDefinition, AllTargets.DataValues, AllTargets.DataFormats);
            // Categories take the first source that applies. A non-empty formula becomes
            // BulkInsertTask. Otherwise literal values become a value list (DarkResource) when
            // LeafPreComp.SerializeNode returns true, and a text list (EndpointOrder) when it does
            // not. With neither source, MyInputHandler stays null.
            MyInputHandler = null;if (!String.IsNullOrEmpty(AllTargets.CategoriesDefinition))
            {MyInputHandler = new WebPair(TimeZoneUtil.BulkInsertTask);
            MyInputHandler.InvalidFlags = new FieldSig();
            ((FieldSig)MyInputHandler.InvalidFlags).Expected = new CloudBlockBlob();
            // Formula categories keep an empty cache in Expected beside the parsed tokens.
            MyInputHandler.InvalidFlags.CallFilters = TBlackWhiteMode.CreateIdMap(AppConfig, LayoutName, AllTargets.CategoriesDefinition);
            }else if (AllTargets.CategoriesValues != null)
            {if (LeafPreComp.SerializeNode(AllTargets.CategoriesValues))
                {MyInputHandler = new WebPair(TimeZoneUtil.DarkResource);
                MyInputHandler.InvalidFlags = new FieldSig();
                FieldSig categoryList = (FieldSig)MyInputHandler.InvalidFlags;
                categoryList.Expected = new CloudBlockBlob();
                // Entries are numbered 0 to n-1 with no gaps, so ClearItems later rebuilds an
                // array of the same length. Each value goes through ConvertToAllowedObject
                // together with the workbook's OptionsDates1904 flag.
                categoryList.Expected.EsRight = new MachineKey40[AllTargets.CategoriesValues.Length];
                for (int index = 0; index < AllTargets.CategoriesValues.Length; index++)
                {categoryList.Expected.EsRight[index] = new MachineKey40();
                categoryList.Expected.EsRight[index].Critical = index;
                categoryList.Expected.EsRight[index].CorProcess = FlexCel.Core.TExcelTypes.ConvertToAllowedObject(AllTargets.CategoriesValues[index], AppConfig.OptionsDates1904);
                // The number format goes on the matching category entry; index must be within the
                // category formats array.
                if (AllTargets.CategoriesFormats != null && AllTargets.CategoriesFormats.Length > index)
                {categoryList.Expected.EsRight[index].Scientific = AllTargets.CategoriesFormats[index];
                }
                }
                }else if (AllTargets.CategoriesValues != null)
                {MyInputHandler = new WebPair(TimeZoneUtil.EndpointOrder);
                MyInputHandler.InvalidFlags = new PathIsSlash();
                PathIsSlash categoryText = (PathIsSlash)MyInputHandler.InvalidFlags;
                categoryText.OrderReference = new NestedSource();
                // Text categories store each value after JsonException.IdentityTest1, indexed
                // without gaps in the same way for FatalTest. No number formats are kept for them.
                categoryText.OrderReference.ArgList = new ConversionType[AllTargets.CategoriesValues.Length];
                for (int index = 0; index < AllTargets.CategoriesValues.Length; index++)
                {categoryText.OrderReference.ArgList[index] = new ConversionType();
                categoryText.OrderReference.ArgList[index].NoCode = index;
                categoryText.OrderReference.ArgList[index].SourceProperty = FlexCel.Core.JsonException.IdentityTest1(AllTargets.CategoriesValues[index]);
                
                }
                }
            
            }if (AllTargets.Options != null)
            {GetPositionFor(AllTargets.Options);
            }GetInterface(AppConfig, LayoutName, AllTargets.HorizontalErrorBars, AllTargets.VerticalErrorBars);if (LastSegment >= 0)
            {GenDelimeters = LastSegment;
            // A negative LastSegment leaves both stored indexes unchanged. Otherwise the same
            // value goes into GenDelimeters and AskForAttendee, which ReadUInt16 returns as
            // SeriesIndex and SeriesNumber.
            AskForAttendee = LastSegment;
            
            }
        }
        /// <summary>
        /// A non-empty BoolNull is parsed as a formula and sets Luminosity true. Otherwise a
        /// non-null ADateTime is cached entry by entry with Luminosity false. When both are
        /// missing, the recorder has neither tokens nor entries, and CreateEventB then returns null
        /// for it.
        /// </summary>
        internal static SourceRecorder AddAll(FlexCel.Core.ExcelFile Posted, int IsTopLevel, string BoolNull, object[] ADateTime, string[] MsDateLocal)
        {
        SourceRecorder recorder = new SourceRecorder();
        recorder.BaseDtos = new FieldSig();
        recorder.BaseDtos.Expected = new CloudBlockBlob();
        if (!String.IsNullOrEmpty(BoolNull))
        {recorder.BaseDtos.CallFilters = TBlackWhiteMode.CreateIdMap(Posted, IsTopLevel, BoolNull);
        recorder.Luminosity = true;
        }
        else if (ADateTime != null)
        {recorder.Luminosity = false;
        recorder.BaseDtos.Expected.EsRight = new MachineKey40[ADateTime.Length];
        for (int index = 0; index < ADateTime.Length; index++)
        {recorder.BaseDtos.Expected.EsRight[index] = new MachineKey40();
        recorder.BaseDtos.Expected.EsRight[index].Critical = index;
        recorder.BaseDtos.Expected.EsRight[index].CorProcess = FlexCel.Core.TExcelTypes.ConvertToAllowedObject(ADateTime[index], Posted.OptionsDates1904);
        // Cached data values must be Doubles. If conversion yields anything else, such as a
        // string, the stored value is 0d.
        if (!(recorder.BaseDtos.Expected.EsRight[index].CorProcess is Double)) recorder.BaseDtos.Expected.EsRight[index].CorProcess = 0d;
        if (MsDateLocal != null && MsDateLocal.Length > index) recorder.BaseDtos.Expected.EsRight[index].Scientific = MsDateLocal[index];
        }
        }
        return recorder;
        }
        /// <summary>
        /// Splits the options list. The entry under key -1 goes to ExceptionTest4 as series-wide
        /// options, and every other non-null entry becomes a TYPTYPE keyed by its index. OnChanged
        /// and NestedAwait both write into ModelChildren, and WriteLiteralTo creates it only when
        /// null, so fill and line settings end up on one object. TargetPos is replaced on every
        /// call, even when no entries result.
        /// </summary>
        private void GetPositionFor(FlexCel.Core.TSeriesOptionsList ScrolledWindow)
        {
        System.Collections.Generic.List<TYPTYPE> entries = new System.Collections.Generic.List<TYPTYPE>();
        foreach(System.Collections.Generic.KeyValuePair<int, FlexCel.Core.ChartSeriesOptions> pair in ScrolledWindow)
        {
        if (pair.Value != null)
        {if (pair.Key == -1)
           ExceptionTest4(pair.Value);
         else
         {entries.Add(new TYPTYPE());
         TYPTYPE entry = entries[entries.Count - 1];
         entry.Direct = pair.Key;
         OnChanged(pair.Value, ref entry.ModelChildren);
         ReadJson(pair.Value, entry);
         NestedAwait(pair.Value, ref entry.ModelChildren);
         RepeatNoMagic(pair.Value, entry);
         PlaceOnNewLine(pair.Value, ref entry.TextWrapping);
         AddPoint(pair.Value, entry);
         }
        }
        }
        TargetPos = new PlaceGeoJson();
        TargetPos.CollectionType = entries.ToArray();
        }
        private static void ReadJson(FlexCel.Core.ChartSeriesOptions AdjustLocation, TYPTYPE Claims)
        {
        if (AdjustLocation.FillOptions != null) Claims.UpdateManager = AdjustLocation.FillOptions.InvertNegativeValues;
        }
        /// <summary>
        /// Copies Bubbles3D onto the entry and passes SmoothedLines to the subclass through
        /// GetMaximaPair, which TaskItem ignores.
        /// </summary>
        private void AddPoint(FlexCel.Core.ChartSeriesOptions ImageSource, TYPTYPE ConversationId)
        {
        if (ImageSource.MiscOptions != null)
        {ConversationId.PixelDepth = ImageSource.MiscOptions.Bubbles3D;
        GetMaximaPair(ImageSource.MiscOptions.SmoothedLines);
        }
        }
        /// <summary>
        /// When marker options exist, IsEmptyTag is always replaced by a fresh MemoryResponse, so
        /// no earlier marker data survives; otherwise it is left untouched. The fill's first
        /// constructor argument is false only for a TNoFill. Marker size is stored divided by 20
        /// and multiplied back by TopIntent, so 140 is kept as 7.
        /// </summary>
        protected static void PlaceOnNewLine(FlexCel.Core.ChartSeriesOptions HasBody, ref MemoryResponse IsEmptyTag)
        {
        if (HasBody.MarkerOptions != null)
        {IsEmptyTag = new MemoryResponse();
        WriteLiteralTo(ref IsEmptyTag.BlockSize);
        if (HasBody.MarkerOptions.Fill != null) IsEmptyTag.BlockSize.AddFlag = new FlexCel.Core.TShapeFill(!(HasBody.MarkerOptions.Fill is FlexCel.Core.TNoFill), HasBody.MarkerOptions.Fill.Clone());
        if (HasBody.MarkerOptions.LineFormat != null && HasBody.MarkerOptions.LineFormat.Line != null) IsEmptyTag.BlockSize.CallerFilePath = HasBody.MarkerOptions.LineFormat.Line.Clone();
        IsEmptyTag.TheRoute = HasBody.MarkerOptions.MarkerType;
        IsEmptyTag.AstCompileUnit = HasBody.MarkerOptions.MarkerSize / 20;
        IsEmptyTag.ParentModule = HasBody.MarkerOptions.AutomaticShape;
        }
        }
        private static void RepeatNoMagic(FlexCel.Core.ChartSeriesOptions BundleState, TYPTYPE Pathname)
        {
        // Only a positive SliceDistance is copied; zero or negative leaves CharSetTypeRef as it
        // was.
        if (BundleState.PieOptions != null && BundleState.PieOptions.SliceDistance > 0) Pathname.CharSetTypeRef = BundleState.PieOptions.SliceDistance;
        }
        private static void NestedAwait(FlexCel.Core.ChartSeriesOptions Chrome, ref FlexCel.Core.TObjectProperties UserStackFrame)
        {
        if (Chrome.LineOptions != null)
        {WriteLiteralTo(ref UserStackFrame);
        if (Chrome.LineOptions.Line != null) UserStackFrame.ShapeBorder = Chrome.LineOptions.Line.Clone();
        }
        }
        private static void OnChanged(FlexCel.Core.ChartSeriesOptions InlineResults, ref FlexCel.Core.TObjectProperties DataPath)
        {
        if (InlineResults.FillOptions != null)
        {WriteLiteralTo(ref DataPath);
        if (InlineResults.FillOptions.InvertedFill != null) DataPath.UnlockedValue = InlineResults.FillOptions.InvertedFill.Clone();
        if (InlineResults.FillOptions.Fill != null) DataPath.AddFlag = InlineResults.FillOptions.Fill.Clone();
        }
        }
        /// <summary>
        /// Creates a TObjectProperties with empty shape properties and an empty options list, but
        /// only when none exists yet. This lets several helpers add to one instance in turn.
        /// </summary>
        public static void WriteLiteralTo(ref FlexCel.Core.TObjectProperties BlockStack)
        {
        if (BlockStack != null) return;
        BlockStack = new FlexCel.Core.TObjectProperties();
        BlockStack.StepComplete = new FlexCel.Core.TShapeProperties();
        BlockStack.StepComplete.ShapeOptions = new FlexCel.Core.TShapeOptionList();
        }
        /// <summary>
        /// Rebuilds a ChartSeries from the cached state. LastListType asks for definition strings:
        /// formulas come back through IsPointerImpl and literal titles are returned as they are.
        /// ExpandedIcon asks for evaluated values with their formats, and SeatInfo asks for
        /// per-point options through CheckLiteral. valuesOk starts true and is passed by reference
        /// to each evaluation. IncrementTest, empty here, runs last with the finished series.
        /// </summary>
        public override FlexCel.Core.ChartSeries ReadUInt16(FlexCel.Core.ExcelFile QuotedValue, VimUtil AmountChanged, int CustomMapper, bool LastListType, bool ExpandedIcon, bool SeatInfo, double IsHoisted, FlexCel.Core.MyService IndexCount, bool Sharing, int PrimaryColor)
        {
        FlexCel.Core.ChartSeries series = new FlexCel.Core.ChartSeries();
        bool valuesOk = true;
        if (CombineMode != null)
        {if (LastListType)
            {if (CombineMode.SubDelimeters != null)
                series.TitleDefinition = IsPointerImpl(CombineMode.SubDelimeters.CallFilters, AmountChanged, IndexCount);
            else
                series.TitleDefinition = CombineMode.Granted;
            }
         if (ExpandedIcon)
         {string[] titleFormats;
         object[] titleValues = TestOneMinute(QuotedValue, CustomMapper, true, out titleFormats, ref valuesOk, Sharing);
         if (titleValues != null && titleValues.Length > 0)
         {System.Text.StringBuilder builder = new System.Text.StringBuilder();
         for (int index = 0; index < titleValues.Length; index++)
         {if (index > 0) builder.Append(' ');
         // A missing or short format array gives an empty format for the remaining values. Index 0
         // gets no leading space; every later value gets one.
         string format = (titleFormats == null || index >= titleFormats.Length)? String.Empty: titleFormats[index];
         FlexCel.Core.TUIColor color = FlexCel.Core.TUIColor.Empty;
         builder.Append(FlexCel.Core.TFlxNumberFormat.TotalCycle(titleValues[index], format, ref color, QuotedValue, false, "#######"));
         }
         series.TitleValue = builder.ToString();
         }
         }
        }
        // A formula series writes its definition back. A cached literal series gets a null
        // DataDefinition, so only DataValues carry its data.
        if (ExpandedButton != null)
        {if (LastListType && ExpandedButton.BaseDtos != null)
            {if (ExpandedButton.Luminosity)
                series.DataDefinition = IsPointerImpl(ExpandedButton.BaseDtos.CallFilters, AmountChanged, IndexCount);
            else
                series.DataDefinition = null;
            }
         if (ExpandedIcon)
         {string[] dataFormats;
         bool dataHidden;
         series.DataValues = CreateEventB(ExpandedButton, QuotedValue, CustomMapper, true, out dataFormats, ref valuesOk, Sharing, out dataHidden);
         series.DataFormats = dataFormats;
         series.DataValuesHidden = dataHidden;
         }
        }
        // Formula kinds (OldNode, TotalEvents, BulkInsertTask) get their formula text back and the
        // literal kinds get null. Any other FindContact leaves CategoriesDefinition unset.
        if (MyInputHandler != null)
        {if (LastListType && MyInputHandler.InvalidFlags != null)
            {switch (MyInputHandler.FindContact)
            {case TimeZoneUtil.OldNode:
             case TimeZoneUtil.TotalEvents:
             case TimeZoneUtil.BulkInsertTask:
                series.CategoriesDefinition = IsPointerImpl(MyInputHandler.InvalidFlags.CallFilters, AmountChanged, IndexCount);
                break;
             case TimeZoneUtil.EndpointOrder:
             case TimeZoneUtil.DarkResource:
                series.CategoriesDefinition = null;
                break;
            }
            }
         if (ExpandedIcon)
         {string[] categoryFormats;
         bool categoriesHidden;
         // FindType runs twice from the same starting flag. arrayValuesOk copies valuesOk so the
         // second call, with IsInvalid true, is unaffected by what the first call did to valuesOk.
         // OpenTruncate gets the first call's flag, and TestGreenInfo gets its negation.
         bool arrayValuesOk = valuesOk;
         series.CategoriesValues = (object[])FindType(QuotedValue, CustomMapper, true, out categoryFormats, ref valuesOk, Sharing, out categoriesHidden, false);
         series.CategoriesFormats = categoryFormats;
         string[] arrayFormats;
         series.CategoriesValuesArray = FermionTerm.OpenTruncate(valuesOk, FindType(QuotedValue, CustomMapper, true, out arrayFormats, ref arrayValuesOk, Sharing, out categoriesHidden, true));
         series.CategoriesFormatsArray = FermionTerm.TestGreenInfo(!valuesOk, series.CategoriesValuesArray, arrayFormats);
         }
        }
        series.ChartOptionsIndex = PrimaryColor;
        series.SeriesIndex = (int)GenDelimeters;
        series.SeriesNumber = (int)AskForAttendee;
        // Options are filled only when SeatInfo is set, and entry -1 is always written in that
        // case.
        if (SeatInfo) CheckLiteral(series.Options);
        IncrementTest(series, QuotedValue, CustomMapper, AmountChanged, IndexCount);
        return series;
        }
        protected virtual void IncrementTest(FlexCel.Core.ChartSeries YieldToken, FlexCel.Core.ExcelFile ClassOrder, int SubCategory, VimUtil IndexFilePath, FlexCel.Core.MyService HasSymbols)
        {
        }
        protected virtual void GetInterface(FlexCel.Core.ExcelFile TypeLoadHelper, int TabIndex, FlexCel.Core.TChartErrorBars InReceive, FlexCel.Core.TChartErrorBars ReadMore)
        {
        }
        /// <summary>
        /// Writes each cached TYPTYPE back under its own key, skipping null entries and keys
        /// outside 0 to 2147483646. It then sets key -1 from the subclass's ToLinkedList. Each
        /// entry's misc flag comes from SetIdGenerator.
        /// </summary>
        protected void CheckLiteral(FlexCel.Core.TSeriesOptionsList ArchiveEvery)
        {
        if (TargetPos != null)
        {foreach(TYPTYPE entry in TargetPos.CollectionType)
            {if (entry != null && entry.Direct >= 0 && entry.Direct < 2147483647) ArchiveEvery[(int)entry.Direct] = FillBuffer(SetIdGenerator(), (int)entry.Direct, entry);
            }
        }
        ArchiveEvery[-1] = ToLinkedList();
        }
        protected virtual void ExceptionTest4(FlexCel.Core.ChartSeriesOptions OAuthConsumers)
        {
        // Series-wide fill and line settings share the single object CheckBlue, which TaskItem's
        // ToLinkedList reads back.
        OnChanged(OAuthConsumers, ref CheckBlue);
        NestedAwait(OAuthConsumers, ref CheckBlue);
        }
        protected abstract bool SetIdGenerator();
        protected abstract void GetMaximaPair(bool Schedules);
        private FlexCel.Core.ChartSeriesOptions FillBuffer(bool HostScreen, int CamelCased, TYPTYPE IsImported)
        {
        // Assembles one option set from the cached pieces. Each converter returns null when its
        // piece is null; for example, an entry whose CharSetTypeRef is null gets null pie options.
        return FlexCel.Core.ChartSeriesOptions.UpdateSize(CamelCased, ToDictionaries(IsImported.ModelChildren, IsImported.UpdateManager), WriteStringTo(IsImported.ModelChildren), CreateServer(IsImported.CharSetTypeRef), TopIntent(IsImported.TextWrapping), UnlockUser(HostScreen, IsImported), true);
        }
        protected FlexCel.Core.ChartSeriesFillOptions ToDictionaries(FlexCel.Core.TObjectProperties Resident, bool IsVariadic)
        {
        if (Resident == null) return null;
        // Returns null for a missing object. The third constructor argument is true exactly when
        // ShapeFill is null.
        return new FlexCel.Core.ChartSeriesFillOptions(Resident.ShapeFill, Resident.InvertedFill, RegisterAction(Resident.ShapeFill), IsVariadic);
        }
        private bool RegisterAction(FlexCel.Core.TShapeFill ReverseOrder)
        {
        return ReverseOrder == null;
        }
        private bool TryGetType(FlexCel.Core.TShapeLine CommandTimeout)
        {
        return CommandTimeout == null;
        }
        protected FlexCel.Core.ChartSeriesLineOptions WriteStringTo(FlexCel.Core.TObjectProperties SessionMode)
        {
        if (SessionMode == null) return null;
        // Follows the same pattern for lines: null in gives null out, and the flag is true only
        // when ShapeBorder is null.
        return new FlexCel.Core.ChartSeriesLineOptions(SessionMode.ShapeBorder, TryGetType(SessionMode.ShapeBorder));
        }
        protected FlexCel.Core.ChartSeriesPieOptions CreateServer(System.Int64? DownVotes)
        {
        if (DownVotes == null) return null;
        // Distances outside 0 to int.MaxValue become 0. For example, 25 stays 25, while
        // 3,000,000,000 or -5 give 0.
        return new FlexCel.Core.ChartSeriesPieOptions((DownVotes.Value >= 0 && DownVotes.Value <= 2147483647)? (int)DownVotes.Value: 0);
        }
        protected FlexCel.Core.ChartSeriesMarkerOptions TopIntent(MemoryResponse RoomType)
        {
        if (RoomType == null) return null;
        FlexCel.Core.TShapeLine border = RoomType.BlockSize == null? null: RoomType.BlockSize.ShapeBorder;
        FlexCel.Core.TShapeFill fill = RoomType.BlockSize == null? null: RoomType.BlockSize.ShapeFill;
        FlexCel.Core.TFillStyle fillStyle = fill == null? null: fill.FillStyle;
        // The two boolean arguments are true when the fill, or the border, is missing or has no
        // style. Size is multiplied back by 20 (7 becomes 140), and the size argument is always 0
        // by 0.
        return new FlexCel.Core.ChartSeriesMarkerOptions(new FlexCel.Core.ChartLineOptions(border), fillStyle, RoomType.TheRoute, fill == null || fill.FillStyle == null, border == null || border.LineStyle == null, RoomType.AstCompileUnit * 20, new FlexCel.Core.TUISize(0, 0), RoomType.ParentModule);
        }
        private FlexCel.Core.ChartSeriesMiscOptions UnlockUser(bool EncodedName, TYPTYPE IsCSSHack)
        {
        return new FlexCel.Core.ChartSeriesMiscOptions(EncodedName, IsCSSHack.PixelDepth, false);
        }
        /// <summary>
        /// The caller has already checked that CombineMode is non-null. A formula title is
        /// evaluated; a literal title becomes a one-element array holding Granted, with no formats.
        /// </summary>
        private object[] TestOneMinute(FlexCel.Core.ExcelFile MapPathsToWeb, Int32 LogWriter, bool IsSerializable, out string[] NextInChain, ref bool PluralName, bool DebugModule)
        {
        NextInChain = null;
        if (CombineMode.SubDelimeters != null)
        {bool hidden;
        return (object[])CopySizeFrom(CombineMode.SubDelimeters.CallFilters, MapPathsToWeb, LogWriter, IsSerializable, ref NextInChain, false, ref PluralName, DebugModule, out hidden, false);
        }
        return new object[]{CombineMode.Granted};
        }
        private static object CopySizeFrom(GeoNearHits StartKey, FlexCel.Core.ExcelFile InvalidScheme, System.Int32 Repositories, bool CalculatedSize, ref string[] MoveLayerUp, bool AtTime, ref bool OnlyInC, bool IsBound, out bool RequiredText, bool LineContent)
        {
        RequiredText = false;
        // Null tokens give null with RequiredText false. Otherwise evaluation is passed to
        // FermionTerm.NoTimeout with the tokens' Encoded form.
        if (StartKey == null) return null;
        return FermionTerm.NoTimeout(StartKey.Encoded, InvalidScheme, Repositories, CalculatedSize, ref MoveLayerUp, AtTime, ref OnlyInC, IsBound, out RequiredText, LineContent, "");
        }
        protected static object[] CreateEventB(SourceRecorder CloseAll, FlexCel.Core.ExcelFile ControlName, int IsVector, bool IsBinary, out string[] NextRowKey, ref bool WindowIsOpen, bool LoginRequired, out bool SwitchToken)
        {
        SwitchToken = false;
        NextRowKey = null;
        if (CloseAll.BaseDtos == null) return null;
        // Only formula values can report hidden. Cached values go through ClearItems and always
        // leave SwitchToken false.
        if (CloseAll.Luminosity) return (object[])CopySizeFrom(CloseAll.BaseDtos.CallFilters, ControlName, IsVector, IsBinary, ref NextRowKey, false, ref WindowIsOpen, LoginRequired, out SwitchToken, false);
        return ClearItems(CloseAll.BaseDtos.Expected, IsBinary, out NextRowKey);
        }
        /// <summary>
        /// Called only when MyInputHandler is non-null. Dispatches on FindContact: formula
        /// evaluation, FatalTest for text lists or ClearItems for value lists, with null for any
        /// other kind. Only the formula path can set SpaRoom13 or uses IsInvalid.
        /// </summary>
        private object FindType(FlexCel.Core.ExcelFile BaseMarkTask, Int32 IsApproved, bool Rollovers, out string[] NeedLocation, ref bool ZoomCollection, bool MockTaskItems, out bool SpaRoom13, bool IsInvalid)
        {
        SpaRoom13 = false;
        NeedLocation = null;
        if (MyInputHandler.InvalidFlags == null) return null;
        switch (MyInputHandler.FindContact)
        {case TimeZoneUtil.OldNode:
         case TimeZoneUtil.TotalEvents:
         case TimeZoneUtil.BulkInsertTask:
            return CopySizeFrom(MyInputHandler.InvalidFlags.CallFilters, BaseMarkTask, IsApproved, Rollovers, ref NeedLocation, true, ref ZoomCollection, MockTaskItems, out SpaRoom13, IsInvalid);
         case TimeZoneUtil.EndpointOrder:
            return FatalTest(((PathIsSlash)MyInputHandler.InvalidFlags).OrderReference, Rollovers, out NeedLocation);
         case TimeZoneUtil.DarkResource:
            return ClearItems(((FieldSig)MyInputHandler.InvalidFlags).Expected, Rollovers, out NeedLocation);
        }
        return null;
        }
        /// <summary>
        /// Expands sparse entries into a dense array whose length is the last entry's Critical plus
        /// one; indexes with no entry become null. Entries must be in ascending Critical order, as
        /// DoCallback and AddAll build them. Example: entries at 0 and 2 holding A and B give [A,
        /// null, B], because at index 1 the scan moves to the entry at 2, which is greater. When
        /// formats are requested, every slot gets QsRsrcs.
        /// </summary>
        private static object[] ClearItems(CloudBlockBlob FakeEvents, bool PInvokeInfo, out string[] AdminDistrict2)
        {
        AdminDistrict2 = null;
        if (FakeEvents.EsRight == null || FakeEvents.EsRight.Length == 0) return null;
        int sourceIndex = 0;
        long count = FakeEvents.EsRight[FakeEvents.EsRight.Length - 1].Critical + 1;
        object[] result = new object[count];
        if (PInvokeInfo) AdminDistrict2 = new String[count];
        for (int index = 0; index < count; index++)
        {if (AdminDistrict2 != null) AdminDistrict2[index] = FakeEvents.QsRsrcs;
        while (index > FakeEvents.EsRight[sourceIndex].Critical)
         {sourceIndex++;
         }
        if (index < FakeEvents.EsRight[sourceIndex].Critical)result[index] = null;
        else
           result[index] = FakeEvents.EsRight[sourceIndex].CorProcess;
        }
        return result;
        }
        private object[] FatalTest(NestedSource RelatedSymbols, bool CorArrayValue, out string[] CamelCaseText)
        {
        CamelCaseText = null;
        // Performs the same expansion as ClearItems over ArgList by NoCode. Text lists carry no
        // formats, so CamelCaseText is always null.
        if (RelatedSymbols.ArgList == null || RelatedSymbols.ArgList.Length == 0) return null;
        int sourceIndex = 0;
        long count = RelatedSymbols.ArgList[RelatedSymbols.ArgList.Length - 1].NoCode + 1;
        object[] result = new object[count];
        for (int index = 0; index < count; index++)
        {while (index > RelatedSymbols.ArgList[sourceIndex].NoCode)
         {sourceIndex++;
         }
        if (index < RelatedSymbols.ArgList[sourceIndex].NoCode)result[index] = null;
        else
           result[index] = RelatedSymbols.ArgList[sourceIndex].SourceProperty;
        }
        return result;
        }
        public String IsPointerImpl(GeoNearHits IsEndTag, VimUtil IsFriend, FlexCel.Core.MyService ConventionPack)
        {
        // Turns stored formula tokens back into text; no tokens give an empty string.
        if (IsEndTag != null) return TCustomTableStyleList.GetValidator(IsEndTag.Encoded, 0, 0, IsFriend, ConventionPack);return "";
        }
    }
}
