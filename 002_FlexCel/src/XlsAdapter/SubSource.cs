/*
 * Decodes a run of bytes into a list of built items. VersionHeader walks the range through
 * RaiseChanged, which hands each code byte to LoadNameIndex; that switch reads the code's
 * operands, calls an emitter method and advances the cursor past the bytes it used. Every emitter
 * passes its item to the shared EventBus through GenKeyword, and after the range is done
 * MultiPoint turns the byte offsets stored in items into item positions, using the offset map
 * built during the walk. VersionHeader copies its flags and JumpList into instance fields that the
 * helpers read later, so it must run before them, and two overlapping calls on one instance would
 * overwrite each other's settings.
 */
namespace FlexCel.XlsAdapter
{
	internal class SubSource
	{
        #region Private members
        /// <summary>
        /// Copied from MessageLog on each VersionHeader call; when true, UnApply and CalendarExists
        /// take their signed form and BuildAnyQuery picks its alternate base.
        /// </summary>
        private bool RegSave;
        /// <summary>
        /// Copied from IndexBounds; decides whether TestSize builds FilterSettings or VariantType.
        /// ParseType always passes false here.
        /// </summary>
        private bool DateTimeUpper;
        /// <summary>
        /// The object passed as JumpList; GetColors calls and the bit 64 branch of UpdateSizes use
        /// it, so it only holds the current call's value after VersionHeader has set it.
        /// </summary>
        private FlexCel.Core.TextType ScrollOffset;
        /// <summary>
        /// Mask for the low byte of a flag word, so 0x1234 &amp; SessionKey gives 0x34;
        /// LoadNameIndex also compares a lookup result's ShowWarnings with this value.
        /// </summary>
        private const int SessionKey = 255;
        /// <summary>
        /// Set only through AsQueryable; while it is null, the SeqRange3/PrivateField and
        /// WithSuffix/DEFAULT cases always go to UnApply and CalendarExists.
        /// </summary>
        private StatementList AccessTokens;
        #endregion
        #region Ctor
        public SubSource()
            : base()
        {
        }
        #endregion

        /// <summary>
        /// Decodes ShowMinButton from SourceContext up to, but not including, SourceContext +
        /// Address2; codes that keep a second cursor may still read trailing bytes at and past that
        /// end. TagCacheData and Expiration report lookup matches found while decoding.
        /// </summary>
        public FlexCel.Core.SelectMany VersionHeader(Candidate PreviousPath, int IsStatic, int IsPreserveSig, byte[] ShowMinButton, int SourceContext, int Address2, bool MessageLog, out bool TagCacheData, out bool Expiration, bool IndexBounds, FlexCel.Core.TextType JumpList)
		{
            // The outs must be assigned before they are passed on by ref, and decoding only ever
            // sets them to true.
            TagCacheData = false;
            Expiration = false;
            // Stored before decoding because the helper methods read these fields, not parameters.
            RegSave = MessageLog;
            DateTimeUpper = IndexBounds;
            FlexCel.Core.EventBus formulaParts = new FlexCel.Core.EventBus();
            ScrollOffset = JumpList;

            if (!RaiseChanged(formulaParts, PreviousPath, ShowMinButton, SourceContext, SourceContext + Address2, ref TagCacheData, ref Expiration))
            {
                // In recovery mode a failed decode discards the partial items and returns an empty
                // result instead of reporting an error; the trace entry is written only when
                // LineCount is true.
                if (PreviousPath.RemoteAddress.IsNLogPresent.RecoveryMode)
                {
                    if (FlexCel.Core.FlexCelTrace.LineCount) 
                        FlexCel.Core.FlexCelTrace.TextInput(new FlexCel.Core.TRecoveryInvalidFormulaTokens(Shortie.NormalMode1(XlsErr.RecoveryInvalidFmla), PreviousPath.RemoteAddress.IsNLogPresent.ActiveFileName));
                    return new FlexCel.Core.SelectMany(new FlexCel.Core.SomeFormatter[0]);
                }
                // The two reported positions are IsStatic and IsPreserveSig, each shifted up by
                // one.
                Shortie.GetSearchPath(XlsErr.ErrBadFormula, IsStatic + 1, IsPreserveSig + 1, 0);
            }

			// Reached after a successful decode, and also after the error report when recovery
			// mode is off.
			return formulaParts.WriteCss();
		}

        /// <summary>
        /// Same decoding as VersionHeader, with both flags discarded and IndexBounds forced to
        /// false, so TestSize only builds VariantType items on this path.
        /// </summary>
        internal FlexCel.Core.SelectMany ParseType(Candidate WebSiteName, int StrokeText, int DateTime1, byte[] ColorOutHigh, int WriteWindow, int InputProperty, bool EncryptedKey, FlexCel.Core.TextType ActualSize)
        {
            bool assign;
            bool nullSource;
            return VersionHeader(WebSiteName, StrokeText, DateTime1, ColorOutHigh, WriteWindow, InputProperty, EncryptedKey, out assign, out nullSource, false, ActualSize);
        }

        /// <summary>
        /// Every emitter ends here, so items enter the bus in decoding order. The offset map that
        /// RaiseChanged records depends on that order.
        /// </summary>
        protected static void GenKeyword(FlexCel.Core.EventBus GitRepoRoot, FlexCel.Core.SomeFormatter PossiblyEmpty)
        {
            GitRepoRoot.SingleQuotes(PossiblyEmpty);
		}

        protected static void GetTaskID(FlexCel.Core.EventBus Venues, int FalseBool)
        {
            GenKeyword(Venues, new FlexCel.Core.QueryMessage(FalseBool));
		}

        protected static void ThreadNameTest(FlexCel.Core.EventBus CanonicalID, double HttpSession)
        {
            GenKeyword(CanonicalID, new FlexCel.Core.MyEndpoints(HttpSession));
		}

        protected static void VisitChildren(FlexCel.Core.EventBus IsTryCast, string UpdateObject)
        {
            GenKeyword(IsTryCast, new FlexCel.Core.GatherVisitor(UpdateObject, null, false));
		}

        protected static void WriteInt32(FlexCel.Core.EventBus PresetBorder, bool IdConvention)
        {
            GenKeyword(PresetBorder, new FlexCel.Core.AXmlDocument(IdConvention));
		}

        protected static void SetFlags(FlexCel.Core.EventBus Predecessors, FlexCel.Core.TFlxFormulaErrorValue ControllerName)
        {
            GenKeyword(Predecessors, new FlexCel.Core.ChunkFooter(ControllerName));
		}

        protected static void Receive(FlexCel.Core.EventBus SelectedText)
        {
            GenKeyword(SelectedText, FlexCel.Core.Constraint.ScrollInfo);
		}

        protected static void SetLength(FlexCel.Core.EventBus SwitchSections, FlexCel.Core.CacheResolver CallCount, int CompletionText, int ControlPoints)
        {
            // Unlike DoSomeBigTests, this always decodes both values through ParsePostValue and
            // ReadFieldType, and bits 0x8000 and 0x4000 only become flags. Example: ControlPoints
            // 0xC005 gives ReadFieldType(5) with both flags false, and 0x0005 gives the same value
            // with both flags true.
            GenKeyword(SwitchSections, new FlexCel.Core.Consumer(CallCount, VBParser.ParsePostValue(CompletionText), VBParser.ReadFieldType(ControlPoints & SessionKey), (ControlPoints & 0x8000) == 0, (ControlPoints & 0x4000) == 0));
		}

		/// <summary>
		/// A clear 0x8000 bit in TypeOfParsing sends ReturnTo through ParsePostValue, while a set
		/// bit keeps its low 16 bits as a signed short. A clear 0x4000 bit sends the low byte
		/// through ReadFieldType, while a set bit keeps it as a signed byte. Example: TypeOfParsing
		/// 0xC0FE with ReturnTo 0xFFFF gives both flags false, PipelineItems -1 and LabelIndent -2.
		/// </summary>
		private static void DoSomeBigTests(int ReturnTo, int TypeOfParsing, out bool FieldSelection, out bool RuntimeVersion, out int PipelineItems, out int LabelIndent)
		{
			FieldSelection = (TypeOfParsing & 0x8000) == 0;
            RuntimeVersion = (TypeOfParsing & 0x4000) == 0;
			PipelineItems = FieldSelection ? VBParser.ParsePostValue(ReturnTo) : (short)ReturnTo;
			LabelIndent = RuntimeVersion ? VBParser.ReadFieldType(TypeOfParsing & SessionKey) : (sbyte)(TypeOfParsing & SessionKey);
		}

        protected static void SendHelpPage(FlexCel.Core.EventBus LineContent, FlexCel.Core.CacheResolver PreferTable, int IsShiftMasked, int Permanant)
        {
            bool FieldSelection;
            bool RuntimeVersion;
            int PipelineItems;
            int LabelIndent;
            // Because the flags go through DoSomeBigTests, set bits yield raw signed values here,
            // whereas SetLength would decode them.
            DoSomeBigTests(IsShiftMasked, Permanant, out FieldSelection, out RuntimeVersion, out PipelineItems, out LabelIndent);

            GenKeyword(LineContent, new FlexCel.Core.NewInitialize(PreferTable, PipelineItems, LabelIndent, FieldSelection, RuntimeVersion, FlexCel.Core.MasterDto.IncludeRoot));
		}

        protected static void FetchOptions(FlexCel.Core.EventBus UnderlyingName, FlexCel.Core.CacheResolver JoinConditions, int AnotherId, int UserFlags, int ViewportWidth, int PhysicalPaths)
        {
            GenKeyword(UnderlyingName, new FlexCel.Core.FieldMapper(JoinConditions, VBParser.ParsePostValue(AnotherId), VBParser.ReadFieldType(ViewportWidth & SessionKey), (ViewportWidth & 0x8000) == 0, (ViewportWidth & 0x4000) == 0, VBParser.ParsePostValue(UserFlags), VBParser.ReadFieldType(PhysicalPaths & SessionKey), (PhysicalPaths & 0x8000) == 0, (PhysicalPaths & 0x4000) == 0));
		}

        protected static void IsClose(FlexCel.Core.EventBus UriFormatText, FlexCel.Core.CacheResolver InstructFile, int LChevronToken, int CanUndo, int Issued, int IsConfigurable)
        {
			bool fieldSelection1;
			bool runtimeVersion1;
			int pipelineItems1;
			int labelIndent1;
			// Each value is paired with its own flag word: LChevronToken with Issued, and CanUndo
			// with IsConfigurable.
			DoSomeBigTests(LChevronToken, Issued, out fieldSelection1, out runtimeVersion1, out pipelineItems1, out labelIndent1);

			bool fieldSelection2;
			bool runtimeVersion2;
			int pipelineItems2;
			int labelIndent2;
			DoSomeBigTests(CanUndo, IsConfigurable, out fieldSelection2, out runtimeVersion2, out pipelineItems2, out labelIndent2);

            GenKeyword(UriFormatText, new FlexCel.Core.FunctionNode(InstructFile, pipelineItems1, labelIndent1, fieldSelection1, runtimeVersion1, pipelineItems2, labelIndent2, fieldSelection2, runtimeVersion2, FlexCel.Core.MasterDto.IncludeRoot));
		}

        private void UnApply(FlexCel.Core.EventBus GlobalLock, FlexCel.Core.CacheResolver NumberReturned, int ImageFormats, int ParentNode, int ValueIndexes)
        {
			// With RegSave set, the value and flag go through DoSomeBigTests into a JEnumerable.
			// Otherwise ByteSerializer gets them decoded the same way SetLength does. ImageFormats
			// is forwarded unchanged in both cases.
			if (RegSave)
			{
			    bool fieldSelection;
			    bool runtimeVersion;
			    int pipelineItems;
			    int labelIndent;
			    DoSomeBigTests(ParentNode, ValueIndexes, out fieldSelection, out runtimeVersion, out pipelineItems, out labelIndent);

                GenKeyword(GlobalLock, new FlexCel.Core.JEnumerable(NumberReturned, ImageFormats, pipelineItems, labelIndent, fieldSelection, runtimeVersion, FlexCel.Core.MasterDto.IncludeRoot));
				return;
			}

			GenKeyword(GlobalLock, new FlexCel.Core.ByteSerializer(NumberReturned, ImageFormats, VBParser.ParsePostValue(ParentNode), VBParser.ReadFieldType(ValueIndexes & SessionKey), (ValueIndexes & 0x8000) == 0, (ValueIndexes & 0x4000) == 0));
		}

	    private void CalendarExists(FlexCel.Core.EventBus Stylizer, FlexCel.Core.CacheResolver ExtraMembers, int ValueString, int ListStore, int HasScopes, int Int32Value, int DetailKey)
		{
		    // Same split as UnApply, but with two value/flag pairs: ListStore with Int32Value, and
		    // HasScopes with DetailKey.
		    if (RegSave)
			{
			    bool fieldSelection1;
			    bool runtimeVersion1;
			    int pipelineItems1;
			    int labelIndent1;
			    DoSomeBigTests(ListStore, Int32Value, out fieldSelection1, out runtimeVersion1, out pipelineItems1, out labelIndent1);

			    bool fieldSelection2;
			    bool runtimeVersion2;
			    int pipelineItems2;
			    int labelIndent2;
			    DoSomeBigTests(HasScopes, DetailKey, out fieldSelection2, out runtimeVersion2, out pipelineItems2, out labelIndent2);

                GenKeyword(Stylizer, new FlexCel.Core.CustomMap(ExtraMembers, ValueString, pipelineItems1, labelIndent1, fieldSelection1, runtimeVersion1, pipelineItems2, labelIndent2, fieldSelection2, runtimeVersion2, FlexCel.Core.MasterDto.IncludeRoot));
				return;
			}

            GenKeyword(Stylizer, new FlexCel.Core.ParserContext(ExtraMembers, ValueString, VBParser.ParsePostValue(ListStore), VBParser.ReadFieldType(Int32Value & SessionKey), (Int32Value & 0x8000) == 0, (Int32Value & 0x4000) == 0, VBParser.ParsePostValue(HasScopes), VBParser.ReadFieldType(DetailKey & SessionKey), (DetailKey & 0x8000) == 0, (DetailKey & 0x4000) == 0));
		}

        protected static void CommandRan2(FlexCel.Core.EventBus ErrorStream, FlexCel.Core.CacheResolver AddReferences)
		{
			// The three listed codes reuse fixed instances, and any other code gets a new
			// SparklePlugin built with 2. LoadNameIndex calls this only with those three codes.
			switch (AddReferences)
			{
				case FlexCel.Core.CacheResolver.PricingService:
                    GenKeyword(ErrorStream, FlexCel.Core.FieldExpr.SemErr);
					break;
                case FlexCel.Core.CacheResolver.StaticEvents:
                    GenKeyword(ErrorStream, FlexCel.Core.JoinClause.TextSource);
					break;
                case FlexCel.Core.CacheResolver.ExternalIpEnv:
                    GenKeyword(ErrorStream, FlexCel.Core.CecilMdbAddin.Formatters);
					break;
				default:
                    GenKeyword(ErrorStream, new FlexCel.Core.SparklePlugin(2, AddReferences));
					break;
			}
		}

        protected static void ValidateObject(FlexCel.Core.EventBus Footer, FlexCel.Core.TOperator RogueProperty)
        {
            // The caller casts the code to TOperator, and the item comes from
            // EventBus.GatherComments rather than from a constructor.
            GenKeyword(Footer, FlexCel.Core.EventBus.GatherComments(RogueProperty));
		}

        protected static void GetColors(FlexCel.Core.EventBus IsStartTag, FlexCel.Core.CacheResolver SelectionEnd, FlexCel.Core.DynamicSchema Func, byte FieldProps, FlexCel.Core.TextType BlockStack)
		{
            FlexCel.Core.SomeFormatter g = FlexCel.Core.EventBus.CheckFix(SelectionEnd, Func, FieldProps, BlockStack);
            GenKeyword(IsStartTag, g);
		}

        private void TestSize(FlexCel.Core.EventBus ClrType, int Political, int IsImported)
        {
		    // Both item types receive the same two values; only DateTimeUpper decides which type
		    // is built.
		    if (DateTimeUpper)
                GenKeyword(ClrType, new FlexCel.Core.FilterSettings(Political, IsImported));
			else
                GenKeyword(ClrType, new FlexCel.Core.VariantType(Political, IsImported));
		}

        private static void GetExtension(FlexCel.Core.EventBus CommandNames, int Member6, int FontSize)
        {
            GenKeyword(CommandNames, new FlexCel.Core.ElementRule(Member6, FontSize));
		}

        /// <summary>
        /// The loop's increment steps over the code byte and LoadNameIndex adds the operand size,
        /// so operands are always read from offStart + 1. Example: a SecconSize code at 10 reads
        /// values at 11 and 13, adds 4, and the next code is read at 15. curName starts at the
        /// range end and serves as the second cursor for trailing data read by GitPath and
        /// XsrfCookieName.
        /// </summary>
        private bool RaiseChanged(FlexCel.Core.EventBus StateUrl, Candidate ReturnToken, byte[] TextLines, int WatermarkColor, int Recover, ref bool TokenEndpoint, ref bool Extrainfo)
        {
            int offStart = WatermarkColor;
            int offEnd = Recover;
            int curName = offEnd;

            SimpleAssign currentName = new SimpleAssign();
            for (; offStart < offEnd; offStart++)
            {
                // Records this code's byte offset against the item count before the code adds
                // anything, so MultiPoint can later map an offset that points at a code to that
                // code's item position.
                currentName.GetPersistNull(offStart, StateUrl.BoolNull);
                byte z = TextLines[offStart];
                // The switch uses the code as normalized by ProcessError, while the raw byte z is
                // still passed as OptionType, so built items keep the raw value even when several
                // raw bytes share one case.
                FlexCel.Core.CacheResolver toKeep = FlexCel.Core.SomeFormatter.ProcessError((FlexCel.Core.CacheResolver)z);
                FlexCel.Core.TUnsupportedFormulaErrorType unsupportedFormula = FlexCel.Core.TUnsupportedFormulaErrorType.FormulaTooComplex;
                string uriPattern = null;
                if (!LoadNameIndex(StateUrl, currentName, ReturnToken, toKeep, (FlexCel.Core.CacheResolver)z, TextLines, ref offStart, ref curName, ref unsupportedFormula, ref uriPattern, ref TokenEndpoint, ref Extrainfo))
                {
                    // GetByInput is applied to the bus before failing on any code that
                    // LoadNameIndex rejects.
                    StateUrl.GetByInput();
				    return false;
				}
			}

            // The end offset is recorded as well, so an offset pointing just past the last code
            // also maps to an item count.
            currentName.GetPersistNull(offStart, StateUrl.BoolNull);
            // Offsets are converted only after every item exists, because offsets computed as
            // cursor plus operand point past the code that stored them.
            MultiPoint(StateUrl, currentName);

			return true;
		}

		private bool LoadNameIndex(FlexCel.Core.EventBus InlineElement, SimpleAssign Repeatcount, Candidate DisplayFlags, FlexCel.Core.CacheResolver LastWriteTime, FlexCel.Core.CacheResolver OptionType, byte[] LocalInfo, ref int LabelWidth, 
			ref int Template, ref FlexCel.Core.TUnsupportedFormulaErrorType AsGuid, ref string IsGroupJoin, ref bool ViewportHeight, ref bool Jobtype)
		{
		    // Returns false for LocalVariables, Covariant, unmatched codes, a failed lookup in the
		    // Func case, or a false result from UpdateSizes. On success LabelWidth is left on the
		    // last operand byte consumed.
		    switch (LastWriteTime)
			{
				case FlexCel.Core.CacheResolver.SecconSize:
                    GetExtension(InlineElement, TChartFontIndexRecord.TestOneString(LocalInfo, LabelWidth + 1), TChartFontIndexRecord.TestOneString(LocalInfo, LabelWidth + 3));
					// Two 2-byte values follow the code, at +1 and +3.
					LabelWidth = LabelWidth + 2 + 2;
					break;

                case FlexCel.Core.CacheResolver.ZeroEvent:
                    TestSize(InlineElement, TChartFontIndexRecord.TestOneString(LocalInfo, LabelWidth + 1), TChartFontIndexRecord.TestOneString(LocalInfo, LabelWidth + 3));
					LabelWidth = LabelWidth + 2 + 2;
					break;

                case FlexCel.Core.CacheResolver.Received:
                case FlexCel.Core.CacheResolver.MHWND:
                case FlexCel.Core.CacheResolver.AssemblyTable:
                case FlexCel.Core.CacheResolver.Ordered:
                case FlexCel.Core.CacheResolver.UselessOption1:
                case FlexCel.Core.CacheResolver.Decimal32:
                case FlexCel.Core.CacheResolver.Newobj:
                case FlexCel.Core.CacheResolver.UnsafeScope:
                case FlexCel.Core.CacheResolver.HandleSize:
                case FlexCel.Core.CacheResolver.AllSpecInt:
                case FlexCel.Core.CacheResolver.TcpPortDescr:
                case FlexCel.Core.CacheResolver.WhitespaceName:
                case FlexCel.Core.CacheResolver.Converters:
                case FlexCel.Core.CacheResolver.OriginalDest:
                case FlexCel.Core.CacheResolver.Executes:
                    ValidateObject(InlineElement, (FlexCel.Core.TOperator)LastWriteTime);
					break;

                case FlexCel.Core.CacheResolver.LeftPadding:
                    Receive(InlineElement);
					break;

                case FlexCel.Core.CacheResolver.PricingService:
                    CommandRan2(InlineElement, LastWriteTime);
					break;

                case FlexCel.Core.CacheResolver.StaticEvents:
                    CommandRan2(InlineElement, LastWriteTime);
					break;

                case FlexCel.Core.CacheResolver.ExternalIpEnv:
                    CommandRan2(InlineElement, LastWriteTime);
					break;

                case FlexCel.Core.CacheResolver.ReadBufferSize:
                    GenKeyword(InlineElement, FlexCel.Core.MvxFileStore.VisualColumn);
					break;

				case FlexCel.Core.CacheResolver.TableIndex:
					long len;
					string s;
					// The string starts right after the code, and len is the total number of bytes
					// it occupies.
					WithStatement.ExcludeMethods(false, LocalInfo, LabelWidth + 1, false, 0, out s, out len);
                    VisitChildren(InlineElement, s);
					LabelWidth = LabelWidth + (int)len;
					break;

                case FlexCel.Core.CacheResolver.NamespaceName:
                    int usedSize = 0;
                    // usedSize is 3, plus the table size when flag bit 4 is set.
                    if (!UpdateSizes(InlineElement, LocalInfo, LabelWidth + 1, out usedSize))
                        return false;
					LabelWidth = LabelWidth + usedSize;
					break;

                // This code ends decoding as a failure; RaiseChanged then calls GetByInput, and
                // VersionHeader reports the error or recovers.
                case FlexCel.Core.CacheResolver.LocalVariables:
					return false;

                case FlexCel.Core.CacheResolver.Covariant:
					return false;

                case FlexCel.Core.CacheResolver.MaxBlockNumber:
                    // A single operand byte is cast directly to the error value.
                    SetFlags(InlineElement, (FlexCel.Core.TFlxFormulaErrorValue)LocalInfo[LabelWidth + 1]);
					LabelWidth = LabelWidth + 1;
					break;

                case FlexCel.Core.CacheResolver.TypeOfPattern:
                    // Only a byte value of exactly 1 gives true, so both 0 and 2 give false.
                    WriteInt32(InlineElement, LocalInfo[LabelWidth + 1] == 1);
					LabelWidth = LabelWidth + 1;
					break;

                case FlexCel.Core.CacheResolver.RequireSuccess:
                    GetTaskID(InlineElement, TChartFontIndexRecord.TestOneString(LocalInfo, LabelWidth + 1));
					LabelWidth = LabelWidth + 2;
					break;

                case FlexCel.Core.CacheResolver.LineTrackers:
                    // Eight bytes read by BitConverter in the machine's byte order.
                    ThreadNameTest(InlineElement, System.BitConverter.ToDouble(LocalInfo, LabelWidth + 1));
					LabelWidth = LabelWidth + 8;
					break;

                case FlexCel.Core.CacheResolver.GitPath:
                    // The table is read from the second cursor, Template, which ShouldEqual
                    // advances; the main stream skips a fixed 7 bytes.
                    GenKeyword(InlineElement, ShouldEqual(OptionType, LocalInfo, ref Template));
					LabelWidth = LabelWidth + 7;
					break;

                case FlexCel.Core.CacheResolver.Func:
				    bool found;
                    // The 2-byte index must resolve through GoToNextTab; an unknown index fails
                    // the whole decode, unlike LoadFactorPerc.
                    int funcIndex = TChartFontIndexRecord.TestOneString(LocalInfo, LabelWidth + 1);

                    FlexCel.Core.DynamicSchema func = FlexCel.Core.IdMap3.GoToNextTab(funcIndex, out found);
					if (!found)
                        return false;

					// func.IgnoreProxy fills the byte argument that LoadFactorPerc reads from the
					// stream instead.
					GetColors(InlineElement, OptionType, func, (byte)func.IgnoreProxy, ScrollOffset);

					LabelWidth = LabelWidth + 2;
					break;

                case FlexCel.Core.CacheResolver.LoadFactorPerc:
                    bool found1;
                    // In this layout one byte comes first, then the 2-byte index at +2, for 3
                    // operand bytes in all.
                    int rowCount = TChartFontIndexRecord.TestOneString(LocalInfo, LabelWidth + 2);
                    FlexCel.Core.DynamicSchema func1 = FlexCel.Core.IdMap3.GoToNextTab(rowCount, out found1);
                    int headerFlags = LocalInfo[LabelWidth + 1];
                    // Clears the high bit, so a byte of 0x83 becomes 3.
                    headerFlags &= ~0x80;

					if (!found1)
                        GetColors(InlineElement, OptionType, FlexCel.Core.IdMap3.MakeNewVersion(rowCount), (byte)headerFlags, ScrollOffset);
					else
					{
                        // A match sets the caller's ref flag, which comes back as TagCacheData
                        // from VersionHeader.
                        if (func1.ShowWarnings == 344)
                            ViewportHeight = true;
						// HighlightLine may replace func1 and lower headerFlags before GetColors
						// uses them.
						if (func1.ShowWarnings == SessionKey)
							HighlightLine(InlineElement, ref headerFlags, DisplayFlags, ref func1, Repeatcount, ref Jobtype);
                        GetColors(InlineElement, OptionType, func1, (byte)headerFlags, ScrollOffset);
					}

					LabelWidth = LabelWidth + 3;
					break;

                case FlexCel.Core.CacheResolver.ButtonReset:
                    GenKeyword(InlineElement, new FlexCel.Core.OtherDest(OptionType, TChartFontIndexRecord.TestOneString(LocalInfo, LabelWidth + 1)));
					LabelWidth = LabelWidth + 4;
					break;

                case FlexCel.Core.CacheResolver.NewBsonDouble:
                    GenKeyword(InlineElement, new FlexCel.Core.WindowsLive(OptionType, TChartFontIndexRecord.TestOneString(LocalInfo, LabelWidth + 1), TChartFontIndexRecord.TestOneString(LocalInfo, LabelWidth + 3)));
					LabelWidth = LabelWidth + 6;
					break;

                case FlexCel.Core.CacheResolver.InternalSet:
                case FlexCel.Core.CacheResolver.MaxChunksCount:
                    // The second value is read at +2+1, that is +3, right after the first 2-byte
                    // value.
                    SetLength(InlineElement, OptionType, TChartFontIndexRecord.TestOneString(LocalInfo, LabelWidth + 1), TChartFontIndexRecord.TestOneString(LocalInfo, LabelWidth + 2 + 1));
					LabelWidth = LabelWidth + 4;
					break;

                case FlexCel.Core.CacheResolver.AddressTaken:
                    SendHelpPage(InlineElement, OptionType, TChartFontIndexRecord.TestOneString(LocalInfo, LabelWidth + 1), TChartFontIndexRecord.TestOneString(LocalInfo, LabelWidth + 2 + 1));
					LabelWidth = LabelWidth + 4;
					break;

                case FlexCel.Core.CacheResolver.Logged:
                case FlexCel.Core.CacheResolver.AutoMaps:
                    // Four 2-byte values at +1, +3, +5 and +7.
                    FetchOptions(InlineElement, OptionType, TChartFontIndexRecord.TestOneString(LocalInfo, LabelWidth + 1), TChartFontIndexRecord.TestOneString(LocalInfo, LabelWidth + 2 + 1), 
						TChartFontIndexRecord.TestOneString(LocalInfo, LabelWidth + 4 + 1), TChartFontIndexRecord.TestOneString(LocalInfo, LabelWidth + 6 + 1));
					LabelWidth = LabelWidth + 4 + 4;
					break;

                case FlexCel.Core.CacheResolver.JobFiles:
                    IsClose(InlineElement, OptionType, TChartFontIndexRecord.TestOneString(LocalInfo, LabelWidth + 1), TChartFontIndexRecord.TestOneString(LocalInfo, LabelWidth + 2 + 1), TChartFontIndexRecord.TestOneString(LocalInfo, LabelWidth + 4 + 1), TChartFontIndexRecord.TestOneString(LocalInfo, LabelWidth + 6 + 1));
					LabelWidth = LabelWidth + 4 + 4;
					break;

                case FlexCel.Core.CacheResolver.XsrfCookieName:
				    int used;
                    // The third argument is an absolute offset: cursor + 7 + the value at cursor +
                    // 5. Example: cursor 20 with 10 at 25 gives 37. GetTags reads from Template,
                    // and its byte count is added to Template below.
                    GenKeyword(InlineElement, new FlexCel.Core.IsKeyword(OptionType,
						GetTags(LocalInfo, Template, out used), LabelWidth + 1 + 4 + 2 + TChartFontIndexRecord.TestOneString(LocalInfo, LabelWidth + 1 + 4)));

					Template = Template + used;
					// The main stream always moves 6 bytes, whatever the number of tag records
					// read from the trailing data.
					LabelWidth = LabelWidth + 2 + 4;
					break;

                case FlexCel.Core.CacheResolver.DeltaBackoff:
                    GenKeyword(InlineElement, new FlexCel.Core.ClassMap(OptionType, (FlexCel.Core.TFlxFormulaErrorValue)LocalInfo[LabelWidth + 1], LabelWidth + 1 + 4 + 2 + TChartFontIndexRecord.TestOneString(LocalInfo, LabelWidth + 1 + 4)));
					LabelWidth = LabelWidth + 2 + 4;
					break;

                case FlexCel.Core.CacheResolver.Executing:
                    GenKeyword(InlineElement, new FlexCel.Core.QualifiedType(OptionType, LabelWidth + 1 + 4 + 2 + TChartFontIndexRecord.TestOneString(LocalInfo, LabelWidth + 1 + 4)));
					LabelWidth = LabelWidth + 2 + 4;
					break;

                case FlexCel.Core.CacheResolver.HasUnread:
                    // Absolute offset from cursor + 3 + the value at +1; at cursor 30 with 5 at 31
                    // this gives 38.
                    GenKeyword(InlineElement, new FlexCel.Core.MockVimBuffer(OptionType, LabelWidth + 1 + 2 + TChartFontIndexRecord.TestOneString(LocalInfo, LabelWidth + 1)));
					LabelWidth = LabelWidth + 2;
					break;

                case FlexCel.Core.CacheResolver.Handle:
                    GenKeyword(InlineElement, new FlexCel.Core.WithType(OptionType, LabelWidth + 1 + 2 + TChartFontIndexRecord.TestOneString(LocalInfo, LabelWidth + 1)));
					LabelWidth = LabelWidth + 2;
					break;

                case FlexCel.Core.CacheResolver.Paused:
                    GenKeyword(InlineElement, new FlexCel.Core.DbResult(OptionType, LabelWidth + 1 + 2 + TChartFontIndexRecord.TestOneString(LocalInfo, LabelWidth + 1)));
					LabelWidth = LabelWidth + 2;
					break;

                case FlexCel.Core.CacheResolver.SeqRange3:
                case FlexCel.Core.CacheResolver.PrivateField:
                    int v3 = TChartFontIndexRecord.TestOneString(LocalInfo, LabelWidth + 4 + 1);
                    int v1 = TChartFontIndexRecord.TestOneString(LocalInfo, LabelWidth + 1);
                    int v2 = TChartFontIndexRecord.TestOneString(LocalInfo, LabelWidth + 2 + 1);
					// When the lookup accepts v1, v1 is dropped and v2 and v3 go to SetLength
					// under the code remapped by BuildAnyQuery; otherwise all three values go to
					// UnApply.
					if (AccessTokens != null && AccessTokens.BuildLambda(v1))
                        SetLength(InlineElement, BuildAnyQuery(OptionType, LastWriteTime), v2, v3);
					else
                        UnApply(InlineElement, OptionType, v1, v2, v3);
                    
					LabelWidth = LabelWidth + 2 + 2 + 2;
					break;

                case FlexCel.Core.CacheResolver.WithSuffix:
                case FlexCel.Core.CacheResolver.DEFAULT:
                    {
                        int v11 = TChartFontIndexRecord.TestOneString(LocalInfo, LabelWidth + 1);
                        int v21 = TChartFontIndexRecord.TestOneString(LocalInfo, LabelWidth + 2 + 1);
                        int v31 = TChartFontIndexRecord.TestOneString(LocalInfo, LabelWidth + 4 + 1);
                        int v4 = TChartFontIndexRecord.TestOneString(LocalInfo, LabelWidth + 6 + 1);
                        int v5 = TChartFontIndexRecord.TestOneString(LocalInfo, LabelWidth + 8 + 1);

						// Same split as above with five values: an accepted v11 is dropped and the
						// remaining four go to FetchOptions.
						if (AccessTokens != null && AccessTokens.BuildLambda(v11))
                            FetchOptions(InlineElement, BuildAnyQuery(OptionType, LastWriteTime), v21, v31, v4, v5);
                        else
                            CalendarExists(InlineElement, OptionType, v11, v21, v31, v4, v5);
                    }

					LabelWidth = LabelWidth + 2 + 2 + 2 + 2 + 2;
					break;

                // Any code without a case fails the whole decode.
                default:
					return false;
			}
			return true;
		}

        /// <summary>
        /// Re-bases the raw code while keeping its distance from a per-case base. Example: raw 58
        /// under SeqRange3 gives 36, or 44 when RegSave is set, and raw 60 gives 38 or 46. Codes
        /// other than the four listed are returned unchanged.
        /// </summary>
        private FlexCel.Core.CacheResolver BuildAnyQuery(FlexCel.Core.CacheResolver LogOutput, FlexCel.Core.CacheResolver BaseDirectory)
		{
			switch (BaseDirectory)
			{
				case FlexCel.Core.CacheResolver.SeqRange3:
					if (RegSave) 
                        return (FlexCel.Core.CacheResolver)((int)LogOutput - 58 + 44);
					return (FlexCel.Core.CacheResolver)((int)LogOutput - 58 + 36);
                case FlexCel.Core.CacheResolver.WithSuffix:
					if (RegSave) 
                        return (FlexCel.Core.CacheResolver)((int)LogOutput - 59 + 45);
					return (FlexCel.Core.CacheResolver)((int)LogOutput - 59 + 37);
				case FlexCel.Core.CacheResolver.PrivateField:
					return (FlexCel.Core.CacheResolver)((int)LogOutput - 60 + 42);
				case FlexCel.Core.CacheResolver.DEFAULT:
					return (FlexCel.Core.CacheResolver)((int)LogOutput - 61 + 43);
				default:
					return LogOutput;
			}
		}

        /// <summary>
        /// Steps through a SelectMany view of the bus: ColorLiterals, then IsLoadAddress NoElement
        /// times, then IfUrlContains. It then inspects Detail(), and only an OtherDest that is not
        /// a WindowsLive goes on to the name lookup.
        /// </summary>
        private static void HighlightLine(FlexCel.Core.EventBus KeyFile, ref int NoElement, Candidate RequestCountry, ref FlexCel.Core.DynamicSchema SourceColumn, SimpleAssign IsUnmanaged, ref bool MapValue)
        {
			FlexCel.Core.SelectMany d = KeyFile.WriteCss();
		    d.ColorLiterals();
            for (int i = 0; i < NoElement; i++)
            {
                d.IsLoadAddress();
            }
            d.IfUrlContains();

            FlexCel.Core.OtherDest pkg;
            pkg = d.Detail() as FlexCel.Core.OtherDest;

            if (pkg is FlexCel.Core.WindowsLive)
				return;

			if (pkg == null)
				return;

			// File2Contents is 1-based into RequestCountry: 0, negative values and values above
			// Asserted are ignored, and 1 reads entry 0.
			if (pkg.File2Contents <= 0 || pkg.File2Contents > RequestCountry.Asserted)
				return;
			string funcName = RequestCountry[pkg.File2Contents - 1].NativeColor;

            // The prefix test ignores case, and the lookup receives the name with "_xlfn."
            // removed.
            if (funcName.StartsWith("_xlfn.", System.StringComparison.OrdinalIgnoreCase))
			{
                FlexCel.Core.DynamicSchema func = FlexCel.Core.IdMap3.TestParam(funcName.Substring("_xlfn.".Length));
                if (func != null)
                {
                    if (func.ShowWarnings == 515)
                        MapValue = true;
                    
					SourceColumn = func;
					// The position from ConfigureProxy is applied to both the bus and the offset
					// map, so the two stay in step.
					int actPos = d.ConfigureProxy();
					KeyFile.ConditionalAnd(actPos);
                    IsUnmanaged.DateTimeTest(actPos);
                    // The lowered count reaches GetColors through the ref headerFlags in
                    // LoadNameIndex.
                    NoElement--;
                }
            }
		}

        private FlexCel.Core.CustomMod[] GetTags(byte[] HasExited, int RenderResult, out int ServiceType)
        {
			// Reads a 2-byte count, then that many records of four 2-byte fields. ServiceType is 2
			// + 8 × count, so a count of 3 gives 26 and a count of 0 gives an empty array and 2.
			int count = TChartFontIndexRecord.TestOneString(HasExited, RenderResult);
			RenderResult += 2;

			ServiceType = 2 + count * 4 * 2;

            FlexCel.Core.CustomMod[] pieces = new FlexCel.Core.CustomMod[count];
			for (int i = 0; i < count; i++)
			{
				pieces[i].DoUntil = TChartFontIndexRecord.TestOneString(HasExited, RenderResult);
				RenderResult += 2;

                pieces[i].MessageElement = TChartFontIndexRecord.TestOneString(HasExited, RenderResult);
				RenderResult += 2;

                pieces[i].PendingCalls = TChartFontIndexRecord.TestOneString(HasExited, RenderResult);
				RenderResult += 2;

                pieces[i].MessageTypes = TChartFontIndexRecord.TestOneString(HasExited, RenderResult);
				RenderResult += 2;
			}
			return pieces;
		}

        private static FlexCel.Core.NullSource ShouldEqual(FlexCel.Core.CacheResolver IsLiteral, byte[] Aggregator, ref int LessSource)
        {
            // The first byte and the next 2-byte value hold the column and row counts minus one; a
            // byte of 2 with a value of 0 gives 1 row of 3 columns. After this 3-byte header,
            // cells are read row by row through ClearCache.
            int elementSize = Aggregator[LessSource];
            int count = TChartFontIndexRecord.TestOneString(Aggregator, LessSource + 1);
            elementSize++;
            count++;
            LessSource = LessSource + 3;

            object[,] table = new object[count, elementSize];

            for (int r = 0; r < count; r++)
            {
                for (int c = 0; c < elementSize; c++)
                {
                    table[r, c] = ClearCache(Aggregator, ref LessSource);
                }
            }
            return new FlexCel.Core.NullSource(IsLiteral, table);
        }

        private static FlexCel.Core.TFlxFormulaErrorValue GetFake(byte ToAbsolute)
        {
			return (FlexCel.Core.TFlxFormulaErrorValue)ToAbsolute;
		}

		/// <summary>
		/// Any nonzero byte gives true.
		/// </summary>
		private static bool EventEntry(byte AsBsonValue)
		{
			if (AsBsonValue == 0)
				return false;
			else
				return true;
		}

        /// <summary>
        /// Each cell is a type byte followed by an 8-byte slot, except strings, whose length comes
        /// from ExcludeMethods; types 4 and 0x10 use only the first slot byte. An unknown type byte
        /// reports ErrBadToken and returns an empty string, having advanced only past the type
        /// byte.
        /// </summary>
        private static object ClearCache(byte[] Extends, ref int InlineResults)
        {
            byte b = Extends[InlineResults];
            InlineResults = InlineResults + 1;
            switch (b)
			{
				case 0:
					InlineResults = InlineResults + 8;
					return null;
                case 1:
                    InlineResults = InlineResults + 8;
					return System.BitConverter.ToDouble(Extends, InlineResults - 8);
				case 2:
					long len;
					string s;
					WithStatement.ExcludeMethods(true, Extends, InlineResults, false, 0, out s, out len);
					InlineResults = InlineResults + (int)len;
                    return s;
				case 4:
					InlineResults = InlineResults + 8;
					return EventEntry(Extends[InlineResults - 8]);
				case 0x10:
					InlineResults = InlineResults + 8;
					return GetFake(Extends[InlineResults - 8]);
				default:
					Shortie.GetSearchPath(XlsErr.ErrBadToken, b);
					return string.Empty;
			}
		}

        /// <summary>
        /// A count at MarginSize gives count + 1 entries, and entry i is ContentMD5 plus the 2-byte
        /// value at MarginSize + 2(i + 1). Example: a count of 1 reads values at MarginSize + 2 and
        /// MarginSize + 4.
        /// </summary>
        private static int[] GetTableNames(byte[] DBProvider, int MarginSize, int ContentMD5)
        {
            int[] table = new int[TChartFontIndexRecord.TestOneString(DBProvider, MarginSize) + 1];
			for (int i = 0; i < table.Length; i++)
			{
                table[i] = ContentMD5 + TChartFontIndexRecord.TestOneString(DBProvider, MarginSize + 2 * (i + 1));
			}
			return table;
		}

        /// <summary>
        /// Tests the flag byte in a fixed priority, 16, 64, 1, 2, 4, then 8 or zero, and the first
        /// match wins. Every path returns true, and a byte with only bit 32 or 128 set emits
        /// nothing yet still consumes 3 bytes.
        /// </summary>
        private bool UpdateSizes(FlexCel.Core.EventBus FileChunks, byte[] IsFromFile, int CanDragDrop, out int PreProperty)
        {
			PreProperty = 3;

			if ((IsFromFile[CanDragDrop] & 16) == 16)
			{
                GenKeyword(FileChunks, FlexCel.Core.GENERICINST.VarArg);
				return true;
			}

			if ((IsFromFile[CanDragDrop] & 64) == 64)
			{
                // Bit 1 is forwarded here as an argument, so bit 64 takes precedence over the bit
                // 1 branch.
                GenKeyword(FileChunks, ScrollOffset.VisitAnyNode((FlexCel.Core.NestedType)IsFromFile[CanDragDrop + 1], IsFromFile[CanDragDrop + 2], (IsFromFile[CanDragDrop] & 1) == 1));
				return true;
			}

			if ((IsFromFile[CanDragDrop] & 1) == 1)
			{
                GenKeyword(FileChunks, FlexCel.Core.SimpleLayout.MainClass);
				return true;
			}

			if ((IsFromFile[CanDragDrop] & 2) == 2)
			{
                // Absolute offset: flag position + 3 + the 2-byte value.
                GenKeyword(FileChunks, new FlexCel.Core.GetFreshStats(CanDragDrop + PreProperty + TChartFontIndexRecord.TestOneString(IsFromFile, CanDragDrop + 1)));
				return true;
			}

			if ((IsFromFile[CanDragDrop] & 4) == 4)
			{
                // A table count of 2 adds (2 + 1) × 2 = 6, for 9 bytes in all.
                PreProperty = PreProperty + (TChartFontIndexRecord.TestOneString(IsFromFile, CanDragDrop + 1) + 1) * 2;
                GenKeyword(FileChunks, new FlexCel.Core.ListComparer(GetTableNames(IsFromFile, CanDragDrop + 1, CanDragDrop + 3)));
				return true;
			}

			if ((IsFromFile[CanDragDrop] & 8) == 8 || IsFromFile[CanDragDrop] == 0)
			{
                // One byte further than the bit 2 offset; MultiPoint later rewrites this value
                // through JScript.
                GenKeyword(FileChunks, new FlexCel.Core.EnumExtensions(1 + CanDragDrop + PreProperty + TChartFontIndexRecord.TestOneString(IsFromFile, CanDragDrop + 1)));
				return true;
			}
			return true;
		}

        private void MultiPoint(FlexCel.Core.EventBus TryEnd, SimpleAssign LoggerOrdinal)
        {
            // Replaces the byte offsets stored in EnumExtensions, ListComparer and CodeAction
            // items with the item counts recorded for those offsets. An item that matches an
            // earlier test is not checked against the later ones.
            for (int i = TryEnd.BoolNull - 1; i >= 0; i--)
			{
                if (TryEnd[i] is FlexCel.Core.EnumExtensions v)
				{
					v.JScript = LoggerOrdinal[v.JScript];
				}
				else 
				{
                    if (TryEnd[i] is FlexCel.Core.ListComparer m)
					{
                        for (int j = 0; j < m.Floating.Length; j++)
						{
							m.Floating[j] = LoggerOrdinal[m.Floating[j]];
						}
					}
					else
					{
                        if (TryEnd[i] is FlexCel.Core.CodeAction formulaObj)
							formulaObj.HasRet = LoggerOrdinal[formulaObj.HasRet];
					}
				}
			}
		}

        /// <summary>
        /// Call this before decoding for the redirect to apply; passing null turns it off.
        /// </summary>
        internal void AsQueryable(StatementList OptionalValue)
        {
            AccessTokens = OptionalValue;
        }
    }
}
