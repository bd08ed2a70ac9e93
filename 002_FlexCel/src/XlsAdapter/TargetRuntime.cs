/*
 * Receives the records of an Excel binary (BIFF) workbook one at a time, as an IBiffRecordTarget,
 * and files each one where it belongs: the workbook globals, the sheet being filled, that sheet's
 * cell list, or the XF extension info. Most methods hand the record straight to one field or list.
 * Some choose the destination from shared parse state kept in a Configurator: the pending formula,
 * an open embedded object, an open conditional-format block, a pending hyperlink and a state code.
 * AutoHide saves the current sheet and its Configurator on two stacks and starts fresh, and
 * OnAgeChanging restores them, so the two calls must come in pairs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
using System.Diagnostics;
using FlexCel.Render;
using System.Drawing.Printing;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Holds one sheet target and its parse state at a time. AutoHide and OnAgeChanging swap
    /// OrderedStage, Facility and ChecksumSize together, so all three always describe the same
    /// sheet.
    /// </summary>
    internal class TargetRuntime : IBiffRecordTarget
    {
        /// <summary>
        /// The sheet that receives sheet-level records. It can be null after AutoHide(null), which
        /// is why ParseOnes, DateHeader and VisitNew check it before use.
        /// </summary>
        [Borrower]
        private TSheet OrderedStage;
        /// <summary>
        /// Sheets saved by AutoHide, restored by OnAgeChanging in last-in, first-out order.
        /// </summary>
        readonly Stack<TSheet> ClassMeta = new Stack<TSheet>();
        /// <summary>
        /// Parse state for the current sheet: the pending formula (TypeOf), the open embedded
        /// object (Event0), the conditional-format block (LoginName1), the pending hyperlink
        /// (APIKEY), the state code (StateError) and a chaining flag (TopicPrompt). AutoHide
        /// replaces it with a new Configurator, so nested sheets never share this state.
        /// </summary>
        private Configurator ChecksumSize;
        /// <summary>
        /// Configurators saved by AutoHide, pushed and popped in step with ClassMeta.
        /// </summary>
        readonly Stack<Configurator> NewIn20 = new Stack<Configurator>();

        /// <summary>
        /// Cell list of OrderedStage. The constructor takes it as given; after AutoHide or
        /// OnAgeChanging it is re-read from the sheet's FindContact, or set to null when the sheet
        /// is null.
        /// </summary>
        [Borrower]
        private TCellList Facility;
        [Borrower]
        private readonly TWorkbookGlobals ActiveLambdas;
        /// <summary>
        /// Record loader: supplies the current record code (Digest), LastPayload, string tables,
        /// and the calls that read further records.
        /// </summary>
        [Borrower]
        private readonly TRecordLoader FileContents;
        [Borrower]
        internal TXFExtensionInfo WasContentSet;

        /// <summary>
        /// Both stacks start empty and the parse state starts blank, so no formula, embedded object
        /// or conditional-format block is pending at first.
        /// </summary>
        public TargetRuntime(TSheet target, TCellList drawer, TWorkbookGlobals partLocker, TRecordLoader driver, TXFExtensionInfo misc)
        {
            this.OrderedStage = target;
            this.Facility = drawer;
            this.ActiveLambdas = partLocker;
            this.FileContents = driver;
            this.WasContentSet = misc;
            ChecksumSize = new Configurator();
        }

        /// <summary>
        /// Hands the record to the sheet's EventUpdated, with the loader, the sheet's OpenId11 and
        /// whether the sheet type is Chart.
        /// </summary>
        public void ReplaceChar2(AddFilesTo7Zip ChartsTool)
        {
            OrderedStage.EventUpdated.CreateDataDto(FileContents, OrderedStage.OpenId11, ChartsTool, OrderedStage.ybd5d52be74d44e0a9df1657eb8501f85 == TSheetType.Chart);
        }

		/// <summary>
		/// Header bytes. While an embedded object is open (Event0 set by IndexedCall), they go to
		/// that object's Event5 page setup; otherwise they go to the sheet's RouteTries. Many of
		/// the methods below follow the same routing.
		/// </summary>
		public void EmitCleanup(byte[] ADouble)
		{
            if (ChecksumSize.Event0 != null)
            {
                ChecksumSize.Event0.Event5.Table1.SetAllHeaders(ArraySeq_byte.TestAddition(ADouble));
            } else {
                OrderedStage.RouteTries.Table1.SetAllHeaders(ArraySeq_byte.TestAddition(ADouble));
            }
		}

		/// <summary>
		/// Footer bytes, routed like the headers in EmitCleanup.
		/// </summary>
		public void ArrayToIList(byte[] SearchPattern)
		{
            if (ChecksumSize.Event0 != null)
            {
                ChecksumSize.Event0.Event5.Table1.SetAllFooters(ArraySeq_byte.TestAddition(SearchPattern));
            } else {
                OrderedStage.RouteTries.Table1.SetAllFooters(ArraySeq_byte.TestAddition(SearchPattern));
            }
		}

		/// <summary>
		/// SpecAdd parses the bytes into header/footer values and finds the page setup they belong
		/// to. Only the even-page and first-page texts and the four option flags are copied; the
		/// plain header and footer set by EmitCleanup and ArrayToIList stay as they are.
		/// </summary>
		public void ResetSelection(byte[] TabIndex)
		{
			THeaderAndFooter hf;
			TSheetPageSetup s;
            LeafLabel.SpecAdd(TabIndex, OrderedStage, out hf, out s);

            // With no page setup found, the record is dropped without error.
            if (s == null) return;
            s.Table1.EvenHeader = hf.EvenHeader;
            s.Table1.EvenFooter = hf.EvenFooter;
            s.Table1.FirstHeader = hf.FirstHeader;
            s.Table1.FirstFooter = hf.FirstFooter;
            s.Table1.DiffEvenPages = hf.DiffEvenPages;
            s.Table1.DiffFirstPage = hf.DiffFirstPage;
            s.Table1.AlignMargins = hf.AlignMargins;
            s.Table1.ScaleWithDoc = hf.ScaleWithDoc;
		}

		/// <summary>
		/// Passes the record, with the ExcelFile and the loader, to the global HeaderDrawingGroup;
		/// CreatableTypes does the same for DrawingGroup.
		/// </summary>
		public void RemoveLeft(ExitProcessor Suspended)
		{
			ExcelFile xls = ActiveLambdas.Xls;
            ActiveLambdas.HeaderDrawingGroup.WriteTo(xls, FileContents, Suspended, false);
		}

        /// <summary>
        /// The only thing this record does is switch the workbook to 1904 dates; nothing in this
        /// class switches it back.
        /// </summary>
        public void ReadTypes()
        {
            ActiveLambdas._use1904Dates = true;
        }

        /// <summary>
        /// Builds a cell entry from the route's Orbital and Captures plus the record, and adds it
        /// to the cell list together with StatsPeriod and the loader's LastPayload. ParsePrototype
        /// ends here as well.
        /// </summary>
        public void BatchImpl(OptionsRoute IsNLogPresent, TCellValueRecord ErrorMessages)
        {
            Facility.GetBit(new TCellEntry(IsNLogPresent.Orbital, IsNLogPresent.Captures, ErrorMessages), IsNLogPresent.StatsPeriod, FileContents.LastPayload);
        }

        /// <summary>
        /// Same destination as BatchImpl, but the cell list's AsMapped builds the entry from the
        /// route itself.
        /// </summary>
        public void ContentsEqual(OptionsRoute IsRunning, OutputVisitor CorModule)
        {
            Facility.AsMapped(CorModule, IsRunning, FileContents.LastPayload);
        }

        /// <summary>
        /// Formula cell. The formula becomes the pending one before anything else, then picks up
        /// any continuation piece that ToUInt stored earlier under the same key, then is placed as
        /// a cell.
        /// </summary>
        public void ParsePrototype(OptionsRoute LeaseId, TFormulaRecord OpenWindows)
        {
            // TypeOf stays set after this record. ToUInt, GenTestForInts, BeforeMethod and
            // IListInsert attach their data to it, and they throw ErrExcelInvalid when no formula
            // has been seen.
            ChecksumSize.TypeOf = OpenWindows;
            ChecksumSize.ClientFactory = LeaseId.StatsPeriod;

            ulong opCode;
            // Only a formula that yields a key through TraverseChunk can be joined to a stored
            // piece; without a key or a match, it is placed as read.
            if (OpenWindows.TraverseChunk(out opCode))
            {
                ViewModel5 Info;
                if (ChecksumSize.InnerValidator.FindChain(opCode, out Info))
                {
                    OpenWindows.ReadLeb128(Info.Selecting, OpenWindows.ExpiryDate, FileContents.r47f49c028aa143c7af48e8f043495d88);
                }
            }

            // For these three record codes, EndRemoval(null, false) is called before the object is placed.
            switch (FileContents.Digest.x48d8f661a6bd4c6493d6fb26a7a31ec1)
            {
                case 0x00000021:
                case 0x00000221:
                case 0x00000236:
                    FileContents.EndRemoval(null, false);
                    break;
                default:
                    break;
            }
            // Placed last, so the cell already carries any stored piece and comes after the
            // EndRemoval call.
            BatchImpl(LeaseId, OpenWindows);
        }

        /// <summary>
        /// A continuation piece needs an open object from ParsePrototype with a readable key, or the
        /// file is invalid. The piece is stored under that key so that a later ParsePrototype with the
        /// same key can find it again.
        /// </summary>
        public void ToUInt(OptionsRoute TheBool2, byte[] Counter1)
        {
            if (ChecksumSize.TypeOf == null)
            {
                XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
            }

            ulong opCode;
            if (!ChecksumSize.TypeOf.TraverseChunk(out opCode))
            {
                XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
            }
            // The piece keeps the bytes from offset 10 on; the UInt16 at offset 8 gives the count
            // passed with them. For example, bytes 8 and 9 holding 3 give the arguments 10 and 3.
            ViewModel5 Info = new ViewModel5(FileContents.SetColor, opCode, Counter1, 10, Counter1.GetUInt16(8), OrderedStage.OpenId11.TimeSpanField);
            // Stored under the key for a later ParsePrototype, and also applied to the current
            // formula on the next line.
            ChecksumSize.InnerValidator.SemErr(Info);

            ChecksumSize.TypeOf.ReadLeb128(Info.Selecting, TheBool2.StatsPeriod, FileContents.r47f49c028aa143c7af48e8f043495d88);
        }


        /// <summary>
        /// Same as ReplaceChar2, but the record goes to the sheet's NonceLock.
        /// </summary>
        public void QueryStructure(FakeObject TokenResponse)
        {
            OrderedStage.NonceLock.CreateDataDto(FileContents, OrderedStage.OpenId11, TokenResponse, OrderedStage.ybd5d52be74d44e0a9df1657eb8501f85 == TSheetType.Chart);
        }

        public void CreatableTypes(Model3 Artist)
        {
            ExcelFile xls = ActiveLambdas.Xls;
            ActiveLambdas.DrawingGroup.WriteTo(xls, FileContents, Artist, false);
        }

        /// <summary>
        /// Cell entry built with 0 where the other cell methods pass Captures, and added through
        /// PARAMS rather than the cell list.
        /// </summary>
        public void AddExpression(OptionsRoute Acknowledged, PopOperation ContainerType)
        {
            OrderedStage.PARAMS.JValueToString(new TCellEntry(Acknowledged.Orbital, 0, ContainerType), Acknowledged.StatsPeriod);
        }

        public void WithConversion(CorSymVarFlag NoSkipPrompt)
        {
            OrderedStage.PreIncrement = NoSkipPrompt;
        }

        /// <summary>
        /// The record is handed to the loader's RootKey, the same object that builds shared strings
        /// in SetRawValue.
        /// </summary>
        public void OnEventAsync(DateRequest IsAutoInc)
        {
            FileContents.RootKey.StartBlock(IsAutoInc);
        }

        public void ReadAttributes(TBoundSheetRecord ThrowException)
        {
            ActiveLambdas.SheetList.IsNullOrEmpty(ThrowException);
        }

        /// <summary>
        /// The same code-name record type goes to the globals here and to the sheet in
        /// GetBlobRequest; the caller chooses which.
        /// </summary>
        public void GetMaxPosition(TCodeNameRecord GoBackToStart)
        {
            ActiveLambdas.StartIndex = GoBackToStart;
        }

        public void GetBlobRequest(TCodeNameRecord IncludeLength)
        {
            OrderedStage.CodeNameRecord = IncludeLength;
        }

        public void WithState(ThreadScope ShouldIgnore)
        {
            ActiveLambdas.IsClosed = ShouldIgnore;
        }

        public void Test3x3(ParseMaster Detector)
        {
            OrderedStage.XmlOpenTag = Detector;
        }

        /// <summary>
        /// Attaches the array record to the pending formula; throws ErrExcelInvalid when there is
        /// none.
        /// </summary>
        public void GenTestForInts(TArrayRecord AsNullableGuid)
        {
            if (ChecksumSize.TypeOf == null)
            {
                XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
            }
            ChecksumSize.TypeOf.id03f0af05382403e9b4d0325851df9a7 = AsNullableGuid;
        }

        /// <summary>
        /// Whatever RunEmbedded returns is attached to the pending formula through WrapNode; throws
        /// ErrExcelInvalid when there is none.
        /// </summary>
        public void BeforeMethod(OptionsRoute WriteLineImpl, FieldBase NotOrdered)
        {
            if (ChecksumSize.TypeOf == null)
            {
                XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
            }
            ChecksumSize.TypeOf.WrapNode(NotOrdered.RunEmbedded());
        }

        /// <summary>
        /// PostLiteral chooses the list: records that come between SetTextEffects and EnumModuleRefs go to the
        /// LoginValidator mappings, and all others go to IsValidCss.
        /// </summary>
        public void CopyMetaData(TBaseRecord IsCompound)
        {
            if (ActiveLambdas.PostLiteral)
            {
                ActiveLambdas.ubf92da9c2a064f46a7c7ab52a460352f.Mappings.Teardown(IsCompound);
            } else {
                ActiveLambdas.IsValidCss.Teardown(IsCompound);
            }
        }

        /// <summary>
        /// The flag is set before the record is stored, so this opening record already lands in the
        /// mappings list.
        /// </summary>
        public void SetTextEffects(HslColor Wanted)
        {            
            ActiveLambdas.PostLiteral = true;
            CopyMetaData(Wanted);
        }

        /// <summary>
        /// The record is stored before the flag is cleared, so the closing record also lands in the
        /// mappings list; records after it go to IsValidCss.
        /// </summary>
        public void EnumModuleRefs(AnonymousType AskForContent)
        {
            CopyMetaData(AskForContent);
            ActiveLambdas.PostLiteral = false;
        }

        /// <summary>
        /// An XF record of the global section: it goes to the end of the list of its kind (the style
        /// formats or the cell formats), the index that the map of the file's XF indexes gives it.
        /// </summary>
        public void GetFullText(TXFRecord Geolocation)
        {
            if (Geolocation.IsStyle) ActiveLambdas.StyleFormats.Teardown(Geolocation);
            else ActiveLambdas.CellFormats.Teardown(Geolocation);
            // Registered in the XF index map only after being appended, so the map sees the record
            // at its final place in the list.
            ActiveLambdas.XFIndexMap.GetFoldingsAt(Geolocation);
        }

        /// <summary>
        /// Appends to the XF extension info's MainGrid.
        /// </summary>
        public void TestReset(TableOperation PackageId)
        {
            WasContentSet.MainGrid.Add(PackageId);
        }

        /// <summary>
        /// Copies two values of the record into the XF extension info; the record itself is not
        /// kept.
        /// </summary>
        public void ConnectTo(NullableInfo Component2)
		{
            WasContentSet.Sizeof = Component2.DontCare;
            WasContentSet.DoMarkTask = Component2.TimeRemaining;
		}

        public void SetIsRequired(TThemeRecord Sensitive)
        {
            ActiveLambdas.ElementTypes = Sensitive;
        }

        /// <summary>
        /// Appends to the list that GetWikiByName later passes to conditional-format parsing.
        /// </summary>
        public void DecodeBlob(TDxfRecord IsUnpausing)
        {
            ActiveLambdas.bbd9ee7515c1646ecb777d518a9f9a49a.Teardown(IsUnpausing);
        }

        /// <summary>
        /// CurrentSearch3, BeginObject and AppendPrintTo all append to the same StateBlocked list,
        /// in the order the records arrive.
        /// </summary>
        public void CurrentSearch3(UnfocusEffect CellEditor)
        {
            ActiveLambdas.StateBlocked.Teardown(CellEditor);
        }

        public void BeginObject(EmailSkill FauxPrefixPath)
        {
            ActiveLambdas.StateBlocked.Teardown(FauxPrefixPath);
        }

        public void AppendPrintTo(BigInt EmployeeId)
        {
            ActiveLambdas.StateBlocked.Teardown(EmployeeId);
        }

        public void CheckGeneral(TFontRecord SubString)
        {
            ActiveLambdas.FontList.Teardown(SubString);
        }

        public void TestMapGuid(TNumberFormatRecord ImplAttributes)
        {
            ActiveLambdas.Formats.RunInThread(ImplAttributes);
        }

        /// <summary>
        /// Workbook palette. VerifyBsonType handles the same record type for sheets.
        /// </summary>
        public void StartDrag(TPaletteRecord DateTime2)
        {
            ActiveLambdas.PositionEvent = DateTime2;
        }

        /// <summary>
        /// A TChartSheet target keeps its own copy of the value. When GetCurFile is true, the
        /// record is stored as a generic one; otherwise it goes to the sheet's Capacity.
        /// </summary>
        public void VerifyBsonType(TPaletteRecord BaseText)
        {
            TChartSheet xyz = OrderedStage as TChartSheet;
            if (xyz != null)
            {
                xyz.Improved = BaseText;
            }
            else if (FileContents.GetCurFile())
            {
                GetStateAsync(BaseText);
            }
            else
            {
                // Non-chart sheet: the palette is stored on the sheet's OpenId11, in a field with
                // the same name as the one StartDrag sets on the globals.
                OrderedStage.OpenId11.PositionEvent = BaseText;
            }
        }

        /// <summary>
        /// Fallback for records a sheet keeps without parsing: appended to the sheet's PixClose.
        /// Several chart-only handlers use it when the target is not a TChartSheet.
        /// </summary>
        public void GetStateAsync(TBaseRecord ElementName)
        {
            OrderedStage.PixClose.Teardown(ElementName);
        }

        /// <summary>
        /// Same record type as GetTagsFull: here it goes to the globals; there it goes to the
        /// sheet.
        /// </summary>
        public void CreateSeats(BecomeShutdown NodeView)
        {
            ActiveLambdas.LastRealChar = NodeView;
        }

        /// <summary>
        /// A chart sheet keeps the record in UsedTypes; any other sheet stores it generically.
        /// </summary>
        public void GetTagsFull(BecomeShutdown JsonConvert)
        {
            TChartSheet xyz = OrderedStage as TChartSheet;
            if (xyz != null)
            {
                xyz.UsedTypes = JsonConvert;
            }
            else
            {
                GetStateAsync(JsonConvert);
            }
        }

        public void NtlmEmailTest(InnerDest Favorited)
        {
            TChartSheet xyz = OrderedStage as TChartSheet;
            if (xyz != null)
            {
                xyz.LoopWhile = Favorited;
            }
            else
            {
                GetStateAsync(Favorited);
            }
        }

        /// <summary>
        /// Appends the record to StyleNames; GetConventions passes its own record type to
        /// ResolveType on the same list.
        /// </summary>
        public void EmitAddressOf(TextType CultureName)
		{
            ActiveLambdas.StyleNames.Teardown(CultureName);
		}

        public void GetConventions(AccountDebited DataPath)
        {
            ActiveLambdas.StyleNames.ResolveType(DataPath);
        }

        /// <summary>
        /// Runs only when a conditional-format block was opened by FindToken or IgnoreOutput. It
        /// hands the global Formats and the list DecodeBlob fills to ParseRuleSet.
        /// </summary>
        internal void GetWikiByName()
        {
            if (ChecksumSize.LoginName1 != null)
            {
                ChecksumSize.LoginName1.ParseRuleSet(ActiveLambdas.Formats, ActiveLambdas.bbd9ee7515c1646ecb777d518a9f9a49a);
            }
        }

        /// <summary>
        /// Turns an inline string into a shared string through RootKey.Serialize and places it as a
        /// cell, as BatchImpl does. FermionTerm.EntryPoint is a static field passed by reference,
        /// so GetFakePeoples can change it for every later call.
        /// </summary>
        public void SetRawValue(OptionsRoute ThrowToken, TInlineStringCell SpaceAsPlus)
		{
			TSharedString ss = FileContents.RootKey.Serialize(FlexCel.Core.LogWriter.ChildRulesTest(SpaceAsPlus.GetFakePeoples(OrderedStage.FindContact, ref FlexCel.Core.FermionTerm.EntryPoint)), null);
            Facility.GetBit(new TCellEntry(ThrowToken.Orbital, ThrowToken.Captures, ss), ThrowToken.StatsPeriod, FileContents.LastPayload);
		}

        /// <summary>
        /// Rich inline string: same as SetRawValue, but the result is cast to TRichString and built
        /// with AssertEquality and the loader's Resouces.
        /// </summary>
        public void TruncateAfter(OptionsRoute DoubleProperty, TRichInlineStringCell CategoryName)
        {
            TSharedString ss = FileContents.RootKey.AssertEquality((TRichString)CategoryName.GetFakePeoples(OrderedStage.FindContact, ref FlexCel.Core.FermionTerm.EntryPoint), FileContents.Resouces);
            Facility.GetBit(new TCellEntry(DoubleProperty.Orbital, DoubleProperty.Captures, ss), DoubleProperty.StatsPeriod, FileContents.LastPayload);

        }

		/// <summary>
		/// Row records are ignored while the loader holds a LastPayload.
		/// </summary>
		public void ReadOutPrompt(OptionsRoute CommandText, TRowRecord SingleEntry)
		{
			if (FileContents.LastPayload != null) return;
            OrderedStage.FindContact.CountChunks(CommandText.StatsPeriod, SingleEntry);
		}

        public void LanguageBind(TNameRecord BaseTimeUtc)
        {
            ActiveLambdas.Names.Teardown(BaseTimeUtc);
        }

        public void CreateStub(StoreResponse ErrorImagePath)
        {
            ActiveLambdas.Names.BindProperty(ErrorImagePath);
        }

        /// <summary>
        /// The record is passed to its own OnDragLeave together with the sheet's Executed.
        /// </summary>
        public void DrawChannel(LogWriterUtils DeletedCount)
        {
            DeletedCount.OnDragLeave(DeletedCount, OrderedStage.Executed);
        }

		/// <summary>
		/// The first record of a conditional-format block creates the ResultSegment. Later records
		/// reuse it, because nothing here clears LoginName1 except the new Configurator that
		/// AutoHide makes.
		/// </summary>
		public void FindToken(BlowUpModule ExceptionCode)
		{
            if (ChecksumSize.LoginName1 == null)
            {
                ChecksumSize.LoginName1 = new ResultSegment(OrderedStage.ResetContent, ActiveLambdas);
            }
            ChecksumSize.LoginName1.LoadBaml(ExceptionCode);
		}

        /// <summary>
        /// Rule records need an open block; without one the file is rejected with ErrInvalidCF.
        /// </summary>
        public void SetPoolSize(Startup Dbtype, TNameList Jersey, FlexCel.Core.TTokenCache Jobgroup, TExternalReferences IsSprite)
        {
            if (ChecksumSize.LoginName1 == null)
            {
                XlsMessages.ThrowException(XlsErr.ErrInvalidCF);
            }
            ChecksumSize.LoginName1.GetNextHi(Dbtype, Jersey, Jobgroup, ActiveLambdas.Formats);
        }

        /// <summary>
        /// Same as SetPoolSize, but for the TCf12Record form of a rule.
        /// </summary>
        public void ActiveFormTest(TCf12Record XrdsUrl, TNameList IDoWork, FlexCel.Core.TTokenCache IsAttribute, TExternalReferences SpaPackage2)
        {
            if (ChecksumSize.LoginName1 == null)
            {
                XlsMessages.ThrowException(XlsErr.ErrInvalidCF);
            }
            ChecksumSize.LoginName1.GetNextBatch(XrdsUrl, IDoWork, IsAttribute, ActiveLambdas.Formats);
        }

        /// <summary>
        /// Opens the block on demand like FindToken, then passes the record with true and the
        /// global Formats to AssertSet.
        /// </summary>
        public void IgnoreOutput(GenInterface WhitelistHosts, TExternalReferences SequentialId)
        {
            if (ChecksumSize.LoginName1 == null)
            {
                ChecksumSize.LoginName1 = new ResultSegment(OrderedStage.ResetContent, ActiveLambdas);
            }
            ChecksumSize.LoginName1.AssertSet(WhitelistHosts, true, ActiveLambdas.Formats);
        }

		public void GetTheType(HostArg TheString1)
		{
            OrderedStage.NoTitle.AddChange(TheString1);
		}

		/// <summary>
		/// ReadBson is given a fresh rule, and the rule at the index it returns reads its data from
		/// the loader through MoveCaret.
		/// </summary>
		public void ListOfNSSystem(MiscExtensions SecondId)
		{
            TDataValidationRule drv = OrderedStage.NoTitle[OrderedStage.NoTitle.ReadBson(new TDataValidationRule())];
            drv.MoveCaret(FileContents, SecondId);
		}

        /// <summary>
        /// Keeps the object so that a later IsSize can attach its data to it.
        /// </summary>
        public void SiteNameStatic(THyperlinkRecord RenewalDate)
        {
            // Replaces any earlier pending object, so IsSize always attaches to the most recent
            // one.
            ChecksumSize.APIKEY = RenewalDate;
            OrderedStage.Annotations.EqualityTests(RenewalDate);
        }
        
		public void TestStructName(byte[] ClosingBracket)
		{
            OrderedStage.DefaultUser.ValueOption = ClosingBracket.AddSupportedIn();
		}

		/// <summary>
		/// Routed like EmitCleanup; the stored value is the bytes converted by AbortCopy.
		/// </summary>
		public void TestGuidRefId(byte[] ReadEncoding)
		{
            if (ChecksumSize.Event0 != null)
            {
                ChecksumSize.Event0.Event5.Secure = ReadEncoding.AbortCopy();
            } else {
                OrderedStage.RouteTries.Secure = ReadEncoding.AbortCopy();
            }
		}

		public void ParseNumberNaN(byte[] MaxBatchSize)
		{
            if (ChecksumSize.Event0 != null)
            {
                ChecksumSize.Event0.Event5.TextTop = MaxBatchSize.AbortCopy();
            } else {
                OrderedStage.RouteTries.TextTop = MaxBatchSize.AbortCopy();
            }
		}

		public void JobPaused(byte[] EnumBraceStyle)
		{
            if (ChecksumSize.Event0 != null)
            {
                ChecksumSize.Event0.Event5.BuiltInLibs = EnumBraceStyle.AbortCopy();
            } else {
                OrderedStage.RouteTries.BuiltInLibs = EnumBraceStyle.AbortCopy();
            }
		}

		public void TestRgb(byte[] JobInstance)
		{
            if (ChecksumSize.Event0 != null)
            {
                ChecksumSize.Event0.Event5.FinishButton = JobInstance.AbortCopy();
            } else {
                OrderedStage.RouteTries.FinishButton = JobInstance.AbortCopy();
            }
		}

		/// <summary>
		/// Same routing as EmitCleanup, with the record stored whole.
		/// </summary>
		public void CreateTypeList(TSetupRecord ConceptId)
		{
            if (ChecksumSize.Event0 != null)
            {
                ChecksumSize.Event0.Event5.CastConverters = ConceptId;
            } else {
                OrderedStage.RouteTries.CastConverters = ConceptId;
            }
		}

		public void GetUnmanaged(WriteOperation ChunkNumber)
		{
            if (ChecksumSize.Event0 != null)
            {
                ChecksumSize.Event0.Event5.ButtonReset = ChunkNumber;
            } else {
                OrderedStage.RouteTries.ButtonReset = ChunkNumber;
            }
		}

        /// <summary>
        /// Unlike ToCode and DoInit, this ignores any open embedded object and always writes the
        /// sheet's DefaultUser.
        /// </summary>
        public void InitMembers(byte[] TestLogger)
        {
            OrderedStage.DefaultUser.NoMutex = TestLogger.AddSupportedIn();
        }

		public void ToCode(byte[] IsDisplayClass)
		{
            if (ChecksumSize.Event0 != null)
            {
                ChecksumSize.Event0.Event5.MdFamORAssem = IsDisplayClass.AddSupportedIn();
            } else {
                OrderedStage.RouteTries.MdFamORAssem = IsDisplayClass.AddSupportedIn();
            }
		}

        public void DoInit(byte[] AnotherValue)
        {
            if (ChecksumSize.Event0 != null)
            {
                ChecksumSize.Event0.Event5.SWITCH = AnotherValue.AddSupportedIn();
            }
            else
            {
                OrderedStage.RouteTries.SWITCH = AnotherValue.AddSupportedIn();
            }
        }

        /// <summary>
        /// The option flags are the UInt16 at offset 0. Only when IncludesFilter is set are
        /// VisitedFile and CloseSource turned off; otherwise they keep their values.
        /// </summary>
        public void DetectLoops(byte[] DequeueCount)
        {
            OrMatcher C = new OrMatcher();
            C.OptionFlags = FlexCel.Core.ByteArrayConverter.GetUInt16(DequeueCount, 0);
            OrderedStage.DefaultUser.MachineKeyImpl = C;
            if (C.IncludesFilter)
            {
                OrderedStage.LocalId.VisitedFile = false;
                OrderedStage.LocalId.CloseSource = false;
            }
        }

        /// <summary>
        /// While an embedded object is open, the value goes to its NumberOfJobs; otherwise it goes
        /// to the sheet's Cres3.StaticEvents.
        /// </summary>
        public void ConfigureHttp(byte[] ADateTime)
        {
            if (ChecksumSize.Event0 != null)
            {
                ChecksumSize.Event0.NumberOfJobs.ConfirmNumber = ADateTime.GenerateNewId();
            }
            else
            {
                OrderedStage.Cres3.StaticEvents.ConfirmNumber = ADateTime.GenerateNewId();
            }
        }

		public void DrawText(SubModule VisualElement)
		{
            if (ChecksumSize.Event0 != null)
            {
                ChecksumSize.Event0.NumberOfJobs.CommitterID.Teardown(VisualElement);
            }
            else
            {
                OrderedStage.Cres3.StaticEvents.CommitterID.Teardown(VisualElement);
            }
		}

        /// <summary>
        /// SmtpUserName picks the target. When set, the record joins the entry that ExactInference
        /// finds by TomorrowLower, and is dropped without error if there is none; otherwise it goes
        /// to the sheet's Adaptor.
        /// </summary>
        public void ArrayFloat(GeocodePoint SkipDbVerify)
        {
            if (SkipDbVerify.SmtpUserName)
            {
                InputTypeModel Temp4 = OrderedStage.ExactInference(SkipDbVerify.TomorrowLower);
                if (Temp4 == null) return;
                Temp4.CommitterID.Teardown(SkipDbVerify);
            }
            else
            {
                OrderedStage.Adaptor.Teardown(SkipDbVerify);
            }
        }

        /// <summary>
        /// The three external-reference records each go to a different method of the global
        /// ExternalReferences.
        /// </summary>
        public void SetRawPosition(TSupBookRecord IdConvention)
        {
            ActiveLambdas.ExternalReferences.Int128Mul(IdConvention);
        }

        public void ArrangeCore(CheckIdWindow AdminDistrict)
        {
            ActiveLambdas.ExternalReferences.PatchRawCode(AdminDistrict);
        }

        public void PointToPalette(ObjectData TextSnapshot)
        {
            ActiveLambdas.ExternalReferences.FinalizeResult(TextSnapshot);
        }

        public void InNamespace(MessageBase PapePolicies)
        {
            ActiveLambdas.Attempt2 = PapePolicies;
        }

        public void GetXmlRoot(TCodePageRecord IsLinkMetaData)
        {
            ActiveLambdas.SizeElement = IsLinkMetaData;
        }

        public void UpdateEvent(MongoIndex IgnoreFailures)
        {
            ActiveLambdas.HEADER = IgnoreFailures;
        }

        public void PutAll(OptionInfo NickNames)
        {
            ActiveLambdas.StdOutWriter = NickNames;
        }

        public void HoldItem(ThreeExtension ExcludePaths)
        {
            ActiveLambdas.BtnClose = ExcludePaths;
        }

		/// <summary>
		/// FromObjectGuid runs first and the record is then written into whatever slot is last in
		/// ClauseHandlers at that moment.
		/// </summary>
		public void AddProperties(TWindow1Record Localities)
		{
            ActiveLambdas.FromObjectGuid();
            ActiveLambdas.ClauseHandlers[ActiveLambdas.ClauseHandlers.Length - 1] = Localities;
		}

        /// <summary>
        /// Skipped when GetCurFile is true.
        /// </summary>
        public void EnterIdle(TWindow1Record ShowExpander)
        {
            if (FileContents.GetCurFile()) return;
            ActiveLambdas.FromObjectGuid();
            ActiveLambdas.ClauseHandlers[ActiveLambdas.ClauseHandlers.Length - 1] = ShowExpander;
        }
        
		/// <summary>
		/// A new entry is made through ParseBlobEntry when the array is missing or its first entry
		/// already holds a record. For example, the first such record on a sheet finds the array
		/// null; the record then always fills the last entry.
		/// </summary>
		public void GetTooltip(TWindow2Record FamilyName)
		{
            if (OrderedStage.IntentProperty == null || OrderedStage.IntentProperty[0].NicknameRow != null)
            {
                OrderedStage.ParseBlobEntry();
            }
            OrderedStage.IntentProperty[OrderedStage.IntentProperty.Length - 1].NicknameRow = FamilyName;
            // Marks whether the record belongs to a chart sheet.
            FamilyName.WriterSource = OrderedStage is TChartSheet;
		}

		public void SpecAdd(AdalConfig HandlesClause)
		{
            OrderedStage.SymMethod.StatIndex = HandlesClause;
		}

		/// <summary>
		/// While an embedded object is open the selection goes to its SetKW; otherwise it goes to
		/// the sheet's SymMethod.OriginalColor.
		/// </summary>
		public void FindConference(TSelectionRecord IsEndElement)
		{
            if (ChecksumSize.Event0 != null)
            {
                ChecksumSize.Event0.SetKW.HeaderNameFor(IsEndElement);
            } else {
                OrderedStage.SymMethod.OriginalColor.HeaderNameFor(IsEndElement);
            }
		}

		public void GetIncrement(TZoomFraction Coffeescript)
		{
            OrderedStage.SymMethod.Alias = Coffeescript;
		}

		public void VerifyMatches(ReplayAdal LifetimeEvent)
		{
            OrderedStage.DefaultUser.Trials = LifetimeEvent;
		}

		/// <summary>
		/// Appends to the sheet's BannerArt.RepoPublic list. It is also the fallback for the three
		/// chart-only handlers below and for AutoFormatter.
		/// </summary>
		public void WaitForResult(Performer Predicate)
		{
            OrderedStage.BannerArt.RepoPublic.Teardown(Predicate);
		}

		public void TestInt64RefId(MvxException CaretOpacity)
		{
            ActiveLambdas.FormatVersion.Teardown(CaretOpacity);
		}

		public void LocateView(VaryByResource TestString)
		{
            ActiveLambdas.FormatVersion.Teardown(TestString);
		}

		public void PrintNode(HostMetaProxy Postpend)
		{
            TChartSheet xyz = OrderedStage as TChartSheet;
            if (xyz != null)
            {
                xyz.MonitoringBus = Postpend;
            }
            else
            {
                WaitForResult(Postpend);
            }
        }

		public void ObjectEquals(JoinClause PurgingStorage)
		{
            TChartSheet xyz = OrderedStage as TChartSheet;
            if (xyz != null)
            {
                xyz.PrefixElement = PurgingStorage;
            }
            else
            {
                WaitForResult(PurgingStorage);
            }
        }

        public void TestAppendText(MyObject OmitRootObject)
		{
            TChartSheet xyz = OrderedStage as TChartSheet;
            if (xyz != null)
            {
                xyz.Caret = OmitRootObject;
            }
            else
            {
                WaitForResult(OmitRootObject);
            }
        }

		/// <summary>
		/// The bytes are not read; the record only sets IsIgnoreable on the sheet.
		/// </summary>
		public void ExtractHeaders(byte[] InputPolicy)
		{
            OrderedStage.IsIgnoreable = true;
		}

		/// <summary>
		/// Embedded object: its SeqRange1; otherwise the sheet's DefaultUser.Dialog.
		/// </summary>
		public void OnProjections(EngineFactory FavoriteNumber)
		{
            if (ChecksumSize.Event0 != null)
            {
                ChecksumSize.Event0.SeqRange1.LogProc(FavoriteNumber);
            }
            else
            {
                OrderedStage.DefaultUser.Dialog.LogProc(FavoriteNumber);
            }
        }
        /// <summary>
        /// Embedded object: its HorzPadding; otherwise the sheet's DefaultUser.UserGuid.
        /// </summary>
        public void MixedUnits(QuartzThread TheInt2)
        {
            if (ChecksumSize.Event0 != null)
            {
                ChecksumSize.Event0.HorzPadding.ToRavenCommit(TheInt2);
            }
            else
            {
                OrderedStage.DefaultUser.UserGuid.ToRavenCommit(TheInt2);
            }
        }
        public void AddRenderer(RealTimer ByteBuffer)
        {
            OrderedStage.LocalId.TestEmptyArray(ByteBuffer);
        }

        public void ReadReference(byte[] MaxForwards)
        {
            OrderedStage.LocalId.Adjustments = MaxForwards.GenerateNewId();
        }

        public void FromAssembly(byte[] PromptText)
        {
            // STANDARDWIDTH is unsigned (up to 255 characters): read signed, 128 characters or more became "none".
            OrderedStage.LocalId.SuccessMode = (ushort)PromptText.GenerateNewId();
        }

        public void ShouldMatch(TDefaultRowHeightRecord SelectAny)
        {
            OrderedStage.DefaultUser.Owner = SelectAny;
        }

        public void AllSentence(LeafFriendCls LocalVarToken)
        {
            ActiveLambdas.CommandText.Teardown(LocalVarToken);
        }

        public void TestSlaveOk(NoRootModule CardText)
        {
            ActiveLambdas.CommandText.Teardown(CardText);
        }

        public void RequestStartup(MethodPattern RenderResult)
        {
            ActiveLambdas.JobName.Teardown(RenderResult);
        }

        /// <summary>
        /// Opens an embedded object. Until NotifyWatches clears Event0, the records that check
        /// Event0 write into it.
        /// </summary>
        public void IndexedCall(LambdaBase Comparison)
        {
            // The object comes from the sheet's SubtractRole. Event0 is a single field, so opening
            // a second object before NotifyWatches replaces the first; there is no nesting.
            FieldBinder xTestApp = OrderedStage.SubtractRole.EmitEpilogue(Comparison);
            ChecksumSize.Event0 = xTestApp;
        }

        /// <summary>
        /// The record's contents are not used; it only closes the embedded object, so routed
        /// records go back to the sheet.
        /// </summary>
        public void NotifyWatches(ModelObject3 ExampleText)
        {
            ChecksumSize.Event0 = null;
        }

        /// <summary>
        /// Kept only on chart sheets; on any other sheet the record is dropped.
        /// </summary>
        public void AddJob(byte[] GuidId)
        {
            TChartSheet xyz = OrderedStage as TChartSheet;
            if (xyz != null)
            {
                xyz.ReadDuration = GuidId.GenerateNewId();
            }
        }

        public void GenerateCall(GeoJsonPoint SelectNone)
        {
            TChartSheet xyz = OrderedStage as TChartSheet;
            if (xyz != null)
            {
                xyz.InlineKeyword.Teardown(SelectNone);
            }
            else
            {
                GetStateAsync(SelectNone);
            }
        }

        public void HandleMore(MockQnAMaker AssertUser)
        {
            GetStateAsync(AssertUser);
        }

        /// <summary>
        /// Unlike ParseOnes, DateHeader and VisitNew, this does not check for a null sheet.
        /// </summary>
        public void FindModelType(EmbossEffect Encyclopedia)
        {
            OrderedStage.AllToDoItems.LowerBounds = Encyclopedia;
        }

        public void RemoveTask(EmbossEffect Channels)
        {
            ActiveLambdas.d9f112f7b3848487fb23839572bb42e72.TileSize = Channels;
        }

        public void TestPassives(PropertySig MetadataName)
        {
            ActiveLambdas.d9f112f7b3848487fb23839572bb42e72.Atypes = MetadataName;
        }

        public void ParseOnes(DataBuilder HomePath)
        {
            // A null sheet, possible after AutoHide(null), drops the record.
            if (OrderedStage == null) return;
            OrderedStage.AllToDoItems.VimBufferImpl = HomePath;
        }

        public void DateHeader(CurvesData BadExtension)
        {
            if (OrderedStage == null) return;
            OrderedStage.AllToDoItems.JsonMetadata2 = BadExtension;
        }

        public void EvaluateTest(LookupTable ToolWindow)
        {
            ActiveLambdas.d9f112f7b3848487fb23839572bb42e72.WaitTimeout = ToolWindow;
        }

        public void VisitNew(LookupTable WrappedObject)
        {
            if (OrderedStage == null) return;
            OrderedStage.AllToDoItems.AlreadyUsed = WrappedObject;
        }

        /// <summary>
        /// The sheet protection record (ValueConverter) is stored directly; all others go to the
        /// generic Watch list.
        /// </summary>
        public void HasChanges(TBaseRecord XOffset)
        {
            ValueConverter Exp = XOffset as ValueConverter;
            if (Exp != null)
            {
                OrderedStage.AllToDoItems.FlagSealed = Exp;
            }
            else
            {
                OrderedStage.Watch.Teardown(XOffset);
            }
        }

        public void CreateManifest(TBaseRecord OwnerEmail)
        {
            ActiveLambdas.SpacePaths.Teardown(OwnerEmail);
        }

        /// <summary>
        /// LoWord, SetupInsert and GetPermissions fill fields of the globals'
        /// ubf92da9c2a064f46a7c7ab52a460352f object.
        /// </summary>
        public void LoWord(TWriteProtRecord RegisterMap)
        {
            ActiveLambdas.ubf92da9c2a064f46a7c7ab52a460352f.CommandStore = RegisterMap;
        }

        public void SetupInsert(SeqReadResult Recoverable)
        {
            ActiveLambdas.ubf92da9c2a064f46a7c7ab52a460352f.HashVal = Recoverable;
        }

		public void GetBookmarks(SeqReadResult NamedProperty)
		{
            // Same record type as SetupInsert, but stored in the sheet's OpenId11 rather than the
            // globals.
            OrderedStage.OpenId11.ubf92da9c2a064f46a7c7ab52a460352f.HashVal = NamedProperty;
		}

        public void GetPermissions(Interface IsPublic)
        {
            ActiveLambdas.ubf92da9c2a064f46a7c7ab52a460352f.Impulse = IsPublic;
        }

		public void LoadTestModule(MethodAction Headers)
		{
            ActiveLambdas.d9f112f7b3848487fb23839572bb42e72.YuiLoaderHttp = Headers;
		}

		public void GetQueryOrForm(LockQueueInfo EmailLink)
		{
            ActiveLambdas.d9f112f7b3848487fb23839572bb42e72.BoundTabStrip = EmailLink;
		}

		/// <summary>
		/// The number read by GenerateNewId is cast straight to THideObjects.
		/// </summary>
		public void CreateTagCache(byte[] StartMode)
		{
            ActiveLambdas.TableNameRegex = (THideObjects)(StartMode.GenerateNewId());
		}

		public void Route1(byte[] CurrentDomain)
		{
            ActiveLambdas.MarshalAs = CurrentDomain.AddSupportedIn();
		}

		public void EndOfWord(byte[] CorILFrame)
		{
            ActiveLambdas.AnyOperand = CorILFrame.AddSupportedIn();
		}

		public void GetStructField(byte[] BestFriend)
		{
            ActiveLambdas.Isinst = BestFriend.AddSupportedIn();
		}

		/// <summary>
		/// Stores the inverse of the value read from the bytes.
		/// </summary>
		public void GetPacks(byte[] SendEmails)
		{
            ActiveLambdas.ColumnStrProp1 = !SendEmails.AddSupportedIn();
		}

		public void TestMapSByte(_Instance HostScreen)
		{
            // The record is kept whole, and one derived flag is set from it. For example,
            // GenericEnum(0) of 1 gives false and 0 gives true.
            ActiveLambdas.Changed = HostScreen;
            // Bit 0 (fNoSaveSup) is set when the values of external links are not saved.
            ActiveLambdas.g0fa4e68e39244de1a2c015ca98e2f11d = (HostScreen.GenericEnum(0) & 1) == 0;
		}

		/// <summary>
		/// For example, offset 12 = 1, 16 = 1 and 20 = 4 gives 4; offset 12 = 1 and 16 = 0 gives -1
		/// whatever offset 20 holds; offset 12 = 0 gives 0.
		/// </summary>
		public void IntMinValue(TMtrSettingsRecord Drawable)
		{
            ActiveLambdas.AllAccess = Drawable;
            // fMTREnabled at 12, fUserSetThreadCount at 16, cUserThreadCount at 20: off is 0, a count set is that count, else the application chooses (-1).
            ActiveLambdas.f2e6316aa3435403199b52938e4757888 = Drawable.TryPeekAnyOf(12) == 0 ? 0 : Drawable.TryPeekAnyOf(16) != 0 ? (int)Drawable.TryPeekAnyOf(20) : -1;
		}

		public void TestTarget(TForceFullCalcRecord SafePaths)
		{
            ActiveLambdas.ThreadExecutor = SafePaths;
		}

		/// <summary>
		/// The number read from the bytes is cast straight to TSheetCalcMode and stored on the
		/// sheet.
		/// </summary>
		public void ProcessWrite(byte[] VarianceToken)
		{
            OrderedStage.OpenId11.ForceJson.DevOpsScope = (TSheetCalcMode)VarianceToken.GenerateNewId();
		}

		public void ParseJSONArray(byte[] TildeToken)
		{
            OrderedStage.OpenId11.ForceJson.Aspect11 = TildeToken.GenerateNewId();
		}

		public void TestBackground(byte[] DataTypeId)
		{
            ActiveLambdas.IdName = DataTypeId.AddSupportedIn();
		}

		public void LogOutResponse(TRecalcIdRecord TriggerFlags)
		{
            ActiveLambdas.ClearOne = TriggerFlags;
		}

		/// <summary>
		/// Same record type as ExtraMetaData: the sheet's Behavior here, the globals'
		/// BindingCreator there.
		/// </summary>
		public void OnResumed(NotAService CompletionTime)
		{
            OrderedStage.Behavior.Teardown(CompletionTime);
		}

		public void ExtraMetaData(NotAService Include)
		{
            ActiveLambdas.BindingCreator.Teardown(Include);
		}

		public void ToCommit(ColorsFixture IsArbiterOnly)
		{
            ActiveLambdas.DumpResponse2 = IsArbiterOnly;
		}

		public void GetRope(TBookExtRecord DateEntered)
		{
            ActiveLambdas.Hierarchy = DateEntered;
		}

		public void LoadIcon(CoffGroupSym Truncated)
		{
            ActiveLambdas.ItemLayouts.Teardown(Truncated);
		}

		public void WriteNull(MapEntry CONFUSED)
		{
            ActiveLambdas.IsOneInteger.Teardown(CONFUSED);
		}

		public void TypeForwarder(ModelDto3 Dependency)
		{
            ActiveLambdas.CommitStampEnd.Teardown(Dependency);
		}

		public void ResolveAsType(ParserState ClientApp)
		{
            ActiveLambdas.RoomType.Teardown(ClientApp);
		}

		public void GetLastEpochs(Model4 AppDomainID)
		{
            ActiveLambdas.DefaultSchema.Teardown(AppDomainID);
		}

		public void OnOrderUpdated(MainDialog Shield)
		{
            ActiveLambdas.SheetList.EndOfLine3(Shield);
		}

		public void AddRepository(NaiveUriRouter Queries)
		{
            ActiveLambdas.LabelWidth = Queries;
		}

		public void ReadVariables(PersonOne CreatedForm)
		{
            ActiveLambdas.Continuous = CreatedForm;
		}

		public void GetRandomBit(TGuidTypeLibRecord TypeFullName)
		{
            ActiveLambdas.GenericFailure = TypeFullName;
		}

		/// <summary>
		/// ArrayShort, TypesMatching and DeleteCodeWiki convert with AddSupportedIn; FindIdProperty
		/// uses AbortCopy.
		/// </summary>
		public void ArrayShort(byte[] IntoKeyword)
		{
            ActiveLambdas.ForceJson.GuidField = IntoKeyword.AddSupportedIn();
		}

		public void TypesMatching(byte[] IsNative)
		{
            ActiveLambdas.ForceJson.HtmlFeedCodec = IsNative.AddSupportedIn();
		}

		public void FindIdProperty(byte[] Humidity)
		{
            ActiveLambdas.ForceJson.DataFormat = Humidity.AbortCopy();
		}

		public void DeleteCodeWiki(byte[] SitePrecedence)
		{
            ActiveLambdas.ForceJson.GetByOid = SitePrecedence.AddSupportedIn();
		}

		public void OnInit(byte[] ThreadPoolType)
		{
            OrderedStage.DefaultUser.MoveAllForward = ThreadPoolType.AddSupportedIn();
		}

        public void GetCellBox(TimerType EqualsKeyword)
        {
            OrderedStage.DefaultUser.ReplyIndex = EqualsKeyword;
        }

		public void SetHoleState(CookieValue Listeners)
		{
            OrderedStage.DefaultUser.ClientJoin = Listeners;
		}

		public void GetDoubleSign(FadeInFunction Footer)
		{
            OrderedStage.SymMethod.Inclock = Footer;
		}

		public void Substitute8(AddressOp Participant)
		{
            OrderedStage.Navigation.Teardown(Participant);
		}

		public void IListSetItem(FakeEndpoint BookPrice)
		{
            OrderedStage.GroupWatermark.InvalidGrant = BookPrice;
		}

		public void CreateField(CacheMiss AutoReload)
		{
            OrderedStage.GroupWatermark.Nearest.Teardown(AutoReload);
		}

		public void UpdateName(ReplayNetwork ConsumedData)
		{
            OrderedStage.Cres3.EventType = ConsumedData;
		}

		/// <summary>
		/// HitTestCore picks the destination. 0 stores the record on Cres3, 1 appends it to
		/// Adaptor, 3 appends it to Lpart.TypeIdentity, and any other value stores it generically.
		/// </summary>
		public void PathCulture(SkillException IsPinned)
		{
            switch (IsPinned.HitTestCore())
            {
                case 0:
                    OrderedStage.Cres3.ServerTooBusy = IsPinned;
                    return;
                case 1:
                    OrderedStage.Adaptor.Teardown(IsPinned);
                    return;
                case 2:
                    // Code 2 is kept only while ChildValidator's h3afd4e0c73584368a0ef42f3ce351f21
                    // is 0 and no embedded object is open. In any other case the switch ends and
                    // the record is dropped.
                    if (OrderedStage.Cres3.StaticEvents.ChildValidator.h3afd4e0c73584368a0ef42f3ce351f21 == 0 && ChecksumSize.Event0 == null)
                    {
                        OrderedStage.Cres3.StaticEvents.ChildValidator.Teardown(IsPinned);
                        return;
                    }
                    break;
                case 3:
                    OrderedStage.Lpart.TypeIdentity.Teardown(IsPinned);
                    return;
                default:
                    OrderedStage.PixClose.Teardown(IsPinned);
                    break;
            }
		}

        public void TestTwoInts(byte[] EncryptedKey, TContinueRecord TwoFactorSms)
        {
            if (TwoFactorSms != null) return;

            OrderedStage.AllToDoItems.MaxFileAge.GetSizes(TProtectedRangeRecord.GetStream(EncryptedKey, TwoFactorSms));
        }

        public void ReadAsXml(StopReader AreChanged)
        {
            OrderedStage.Cres3.Prelude = AreChanged;
        }

        public void Asymmetric(TfBased IsEmptyTag)
        {
            OrderedStage.Qubitization.Teardown(IsEmptyTag);
        }

        public void GetCORVersion(InvalidLogger ShowIcon)
        {
            OrderedStage.CommitAck = ShowIcon;
        }

        /// <summary>
        /// The bytes are not read; the record only sets LastTop.
        /// </summary>
        public void PutValue(byte[] MapBsonArrayTo)
        {
            OrderedStage.Cres3.LastTop = true;
        }

		/// <summary>
		/// Routed like EmitCleanup; the number read from the bytes is cast to GeoNearHits.
		/// </summary>
		public void DoReads(byte[] OpenFileImpl)
		{
            if (ChecksumSize.Event0 != null)
            {
                ChecksumSize.Event0.Event5.Sharded = (GeoNearHits)OpenFileImpl.GenerateNewId();
            }
            else
            {
                OrderedStage.RouteTries.Sharded = (GeoNearHits)OpenFileImpl.GenerateNewId();
            }
		}

		public void StartReaders(KeywordExpr LogsDir)
		{
            OrderedStage.OutAccess.HmacSha1 = LogsDir;
		}

		/// <summary>
		/// VerifyHost, KillOperation and IsMember append to the sheet's ReadDeferred, while
		/// AddCommand, GetShared and NoData send the same record types to the global FormatVersion.
		/// </summary>
		public void VerifyHost(DictionaryKey SiteUrl)
		{
            OrderedStage.OutAccess.ReadDeferred.Teardown(SiteUrl);
		}

		public void AddCommand(DictionaryKey CacheFilename)
		{
            ActiveLambdas.FormatVersion.Teardown(CacheFilename);
		}

		public void KillOperation(FluentAdapter IsTraceEnabled)
		{
            OrderedStage.OutAccess.ReadDeferred.Teardown(IsTraceEnabled);
		}

        public void GetShared(FluentAdapter LongValue)
        {
            ActiveLambdas.FormatVersion.Teardown(LongValue);
        }

		public void NoData(ViewModel1 IsLoaded)
		{
            ActiveLambdas.FormatVersion.Teardown(IsLoaded);
		}

        public void IsMember(ViewModel1 Frontbrakes)
        {
            OrderedStage.OutAccess.ReadDeferred.Teardown(Frontbrakes);
        }

        /// <summary>
        /// Sets TopicPrompt so that the AutoFormatter records right after this one can join the
        /// same TypeIdentity list.
        /// </summary>
        public void ConvertTo(JsonOutput WaitingForLock)
        {
            OrderedStage.Lpart.TypeIdentity.Teardown(WaitingForLock);
            ChecksumSize.TopicPrompt = true;
        }

        /// <summary>
        /// Follows on from ConvertTo: the record stays with the TypeIdentity list only while both
        /// codes are query table records (JsonOutput.LoadSession) and the flag set by ConvertTo is
        /// still on. Otherwise the flag is cleared, so later records no longer chain, and the record
        /// goes to the pivot table records (WaitForResult).
        /// </summary>
        public void AutoFormatter(Performer MovementType)
        {
            if (JsonOutput.LoadSession(MovementType.RecordId) && JsonOutput.LoadSession(ChecksumSize.StateError) && ChecksumSize.TopicPrompt)
            {
                OrderedStage.Lpart.TypeIdentity.Teardown(MovementType);
            }
            else
            {
                // Once cleared, the flag stays off until the next ConvertTo, so one record of
                // another kind ends the chain.
                ChecksumSize.TopicPrompt = false;
                WaitForResult(MovementType);
            }
        }

        public void ReadBinaryData(Performer ForwardMessage)
        {
            WaitForResult(ForwardMessage);
        }

		public void TryHandleRedo(TaskCheckpoint IsUnsafe)
		{
            OrderedStage.BadPipe = IsUnsafe;
		}

		public void GetServer(ReaderChoice NotNullOne)
		{
            OrderedStage.Watch.Teardown(NotNullOne);
		}

		public void ParseThenBy(Foreach CaretBlinkTime)
		{
            OrderedStage.Adaptor.Teardown(CaretBlinkTime);
		}

		public void RollbackTo(ThrowStatement IntroSent)
		{
            OrderedStage.Adaptor.Teardown(IntroSent);
		}

		public void ArrayFields(FileInput ItemsInflight)
		{
            OrderedStage.Adaptor.Teardown(ItemsInflight);
		}
		
		/// <summary>
		/// A chart sheet registers the series index in DeadLetter and then lets the record read
		/// itself against the sheet, route and loader; other sheets store it generically.
		/// </summary>
		public void ForAllSettings(OptionsRoute RewriteHtml, TSeriesIndexRecord WindowIsOpen)
		{
            TChartSheet xyz = OrderedStage as TChartSheet;
            if (xyz != null)
            {
                xyz.DeadLetter.TestFormatJ(WindowIsOpen);
                WindowIsOpen.RawChildValues(OrderedStage, RewriteHtml, FileContents);
            }
            else
            {
                GetStateAsync(WindowIsOpen);
            }
		}

		/// <summary>
		/// Each entry sets the value for column ParentElement + i; entries of 0 or below are
		/// skipped. For example, ParentElement 5 with {0, 12, -1, 8} calls RecordEvents(6, 12,
		/// false) and RecordEvents(8, 8, false). An empty array does nothing.
		/// </summary>
		public void TryHandleUndo(int ParentElement, int[] Checklist)
		{
			for (int i = 0; i < Checklist.Length; i++)
			{
				int tw = Checklist[i];
				if (tw > 0)
				{
                    OrderedStage.RecordEvents(ParentElement + i, tw, false);
				}
			}
		}

		/// <summary>
		/// For a chart object, reads past the records of the chart that follows without storing
		/// them. Any other object type returns before any record is read.
		/// </summary>
		public void DisposeAll(MongoUser Valufffff)
		{
            switch(Valufffff.AddBefore())
			{
				case TObjectType.Chart:
                    // The current record must have code 0x809, or the file is rejected.
                    if (FileContents.Digest.x48d8f661a6bd4c6493d6fb26a7a31ec1 != 0x00000809) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);	
					FileContents.HandlePatch();
					// Depth starts at 1 for the 0x809 record already checked. Each round calls
					// SearchMulti, then HandlePatch, then tests the code: 0x809 raises the depth
					// and 0x0A lowers it. For example, 0x809, 0x0A and 0x0A end the loop at depth
					// 2, 1, 0.
					int depth = 1;
					while (depth > 0)
					{
						FileContents.SearchMulti();
						FileContents.HandlePatch();
						if (FileContents.Digest.x48d8f661a6bd4c6493d6fb26a7a31ec1 == 0x00000809) depth++;
						if (FileContents.Digest.x48d8f661a6bd4c6493d6fb26a7a31ec1 == 0x0000000A) depth--;
					}
					// One more step past the 0x0A record that brought the depth to 0.
					FileContents.SearchMulti();					
					break;
				default:
					return;
			}
		}

		/// <summary>
		/// Only WMF and PNG pictures with an object record (EndNode) and data are added; every
		/// other type, or missing data, is dropped without error.
		/// </summary>
		public void ConvertInvoke(ExecuteMethod Declaration, System.Text.Encoding Combiner, int OAuthConsumers, TSheetRangeReferenceList Capped, GraphVizEdge InMemory)
		{
            if (Declaration.EndNode == null) return;
			switch (Declaration.DeleteBlobImpl())
			{
				case TXlsImgType.Wmf:
				case TXlsImgType.Png:					
					break;
				default:
					return;
			}

            byte[] imgData = Declaration.PostAsync();
			if (imgData == null) return;

            // Extra picture info is built from the object record with the encoding, the sheet
            // index passed in, the defined names and the reference list; it may be null.
            ResponseTypes imgInfo = Declaration.EndNode.MoreParens(Combiner, OAuthConsumers, ActiveLambdas.Names, ActiveLambdas.TimeSpanField, Capped, InMemory);

            // A null imgInfo is passed on as the false flag of VisitValue, so the picture is
            // still added without the extra info.
            OrderedStage.NonceLock.AddIssue(Declaration.EndNode.AddDirectory(), imgData, Declaration.DeleteBlobImpl(), Declaration.VisitValue(Declaration.EndNode.Outlining, imgInfo != null, OAuthConsumers), false, null, OrderedStage, -1, null, false, imgInfo, TJpegOrientation.Normal, TSVGBlip.Empty);
		}

		/// <summary>
		/// The GCW record of a BIFF2-4 file: the size of its bit field (always 32) and the 32 bytes of
		/// the field, one bit for each of the columns 0 to 255, set when the column takes the standard
		/// width. Bits start at byte 2, so columns 0 to 0xFF use bytes 2 to 33 of the 34 bytes of the
		/// record; a record of any other length leaves every column as it is.
		/// </summary>
		public void ExpandCapacity(byte[] OutputMode)
		{
			// With any length other than 34, no column is changed.
			if (OutputMode.Length != 34) return;

            for (int i = 0; i < OrderedStage.LocalId.m50db26dc5d8a4a94bba9adf8a383b504; i++)
			{
                MyAsyncTarget fmt = OrderedStage.LocalId.GetArgs(i);
                int cid = fmt.CommonShPaths;
				// Entries with columns outside 0 to 255 have no bit in the field and are skipped.
				if (cid >= 0 && cid <= 0xFF)
				{
					// Column cid is bit cid % 8 of byte 2 + cid / 8. For example, column 10 tests
					// mask 4 of byte 3, column 0 tests mask 1 of byte 2, and column 255 tests mask
					// 0x80 of byte 33. When the bit is set, bit 0x02 of FnDo10 is cleared.
					if ((OutputMode[2 + cid / 8] & 1 << cid % 8) != 0)
					{
						fmt.FnDo10 &= ~0x02;
					}
				}
			}
		}

        internal void SetModifiers(TClientData ToolbarOrder)
        {
            OrderedStage.Graph = ToolbarOrder;                                    
        }

		/// <summary>
		/// The end record goes to the globals here and to the sheet in CanBeEqual; the caller
		/// chooses.
		/// </summary>
		public void BuildTrie(TEofRecord BufferedOutput)
		{
            ActiveLambdas.CanShutdown = BufferedOutput;
		}

		public void CanBeEqual(TEofRecord Jobtype)
		{
            OrderedStage.secPathSegment = Jobtype;
		}

		/// <summary>
		/// Attaches the data table record to the pending formula; throws ErrExcelInvalid when there
		/// is none.
		/// </summary>
		public void IListInsert(TDataTableRecord IsExplicit)
		{
            if (ChecksumSize.TypeOf == null)
            {
                XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
            }
            ChecksumSize.TypeOf.l09c8f38f4115436baa54236e13dc8bb7 = IsExplicit;
		}

		/// <summary>
		/// Valid only while the last state code set by FindTypeNode is 440 and an object from
		/// SiteNameStatic is pending; in any other case the file is reported as invalid.
		/// </summary>
		public void IsSize(THLinkTooltipRecord RecordCount)
		{
            if (ChecksumSize.StateError != 440) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
            THyperlinkRecord objPoint = ChecksumSize.APIKEY;
            if (objPoint != null)
            {
                objPoint.CatchExprs = RecordCount;
            }
            else
            {
                XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);                
            }
		}

		/// <summary>
		/// Stores the code that IsSize checks against 440 and AutoFormatter passes to
		/// JsonOutput.LoadSession. It stays until the next call or until AutoHide starts a new
		/// Configurator.
		/// </summary>
		public void FindTypeNode(int IsWrapper)
		{
            ChecksumSize.StateError = IsWrapper;
		}

		/// <summary>
		/// Starts a nested sheet with blank parse state, so a pending formula, embedded object,
		/// conditional-format block or hyperlink of the outer sheet cannot catch the inner sheet's
		/// records. A null sheet is allowed, and leaves Facility null.
		/// </summary>
		internal void AutoHide(TSheet TimeExecution)
		{
            ClassMeta.Push(OrderedStage);
            OrderedStage = TimeExecution;
            Facility = OrderedStage == null ? null : OrderedStage.FindContact;

            NewIn20.Push(ChecksumSize);
            ChecksumSize = new Configurator();
		}

        /// <summary>
        /// Brings back the sheet, its cell list and its parse state saved by the matching AutoHide.
        /// Without that call the stacks are empty and Stack.Pop throws InvalidOperationException.
        /// </summary>
        internal void OnAgeChanging()
        {
            OrderedStage = ClassMeta.Pop();
            Facility = OrderedStage == null ? null : OrderedStage.FindContact;

            ChecksumSize = NewIn20.Pop();
        }

		/// <summary>
		/// Valid only on a TChartSheet target; any other sheet type makes the file invalid.
		/// </summary>
		public void IsLoadAddress(EnumValues IsSecure)
		{
            TChartSheet xyz = OrderedStage as TChartSheet;
            if (xyz == null) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
            // The record is read through the chart's TokenMissing, with the loader.
            xyz.TokenMissing.SetHoleState(FileContents, IsSecure);
		}
	}
}
