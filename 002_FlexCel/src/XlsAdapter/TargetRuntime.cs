using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
using System.Diagnostics;
using FlexCel.Render;
using FlexCel.Pdf;
using System.Drawing.Printing;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Routes each record read from the file to the current target sheet, its drawing, or the
    /// workbook-level state. Nested objects are handled with stacks of targets and per-context
    /// state.
    /// </summary>
    internal class TargetRuntime
    {
        [Borrower]
        private NewImageDialog OrderedStage;
        readonly Stack<NewImageDialog> ClassMeta = new Stack<NewImageDialog>();
        private Configurator ChecksumSize;
        readonly Stack<Configurator> NewIn20 = new Stack<Configurator>();

        [Borrower]
        private MasterWithList Facility;
        [Borrower]
        private readonly IsNotPartial ActiveLambdas;
        [Borrower]
        private readonly EnableAll FileContents;
        [Borrower]
        internal StreamResponse WasContentSet;

        public TargetRuntime(NewImageDialog target, MasterWithList drawer, IsNotPartial partLocker, EnableAll driver, StreamResponse misc)
        {
            this.OrderedStage = target;
            this.Facility = drawer;
            this.ActiveLambdas = partLocker;
            this.FileContents = driver;
            this.WasContentSet = misc;
            ChecksumSize = new Configurator();
        }

        public void FileHandler(StagedTask ChartsTool)
        {
            OrderedStage.Label4.CreateDataDto(FileContents, OrderedStage.Capacity, ChartsTool, OrderedStage.SpaRoom10 == TSheetType.Chart);
        }

		/// <summary>
		/// While an embedded object is open (Event0 set), header, footer and page settings go to
		/// that object's view. Otherwise they go to the current sheet. The same rule holds for the
		/// other Event0 checks below.
		/// </summary>
		internal void EndGetMessage(byte[] ADouble)
		{
            if (ChecksumSize.Event0 != null)
            {
                ChecksumSize.Event0.MultiView.Table1.SetAllHeaders(ArraySeq_byte.TestAddition(ADouble));
            } else {
                OrderedStage.Cnested.Table1.SetAllHeaders(ArraySeq_byte.TestAddition(ADouble));
            }
		}

		internal void ShowErrorImage(byte[] SearchPattern)
		{
            if (ChecksumSize.Event0 != null)
            {
                ChecksumSize.Event0.MultiView.Table1.SetAllFooters(ArraySeq_byte.TestAddition(SearchPattern));
            } else {
                OrderedStage.Cnested.Table1.SetAllFooters(ArraySeq_byte.TestAddition(SearchPattern));
            }
		}

		/// <summary>
		/// A null sheet from SpecAdd means the record belongs to no known sheet, and it is ignored.
		/// </summary>
		internal void XmlAndJson(byte[] TabIndex)
		{
			THeaderAndFooter hf;
			BeforePipeline s;
            LeafLabel.SpecAdd(TabIndex, OrderedStage, out hf, out s);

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

		internal void ReadFlyweight(MouseHover Suspended)
		{
			ExcelFile xls = ActiveLambdas.InitString;
            ActiveLambdas.StringC.WriteTo(xls, FileContents, Suspended, false);
		}

        internal void EmitWriteField()
        {
            ActiveLambdas.Important = true;
        }

        internal void WriteImage(ConditionType IsNLogPresent, StopHost ErrorMessages)
        {
            Facility.PrimitiveTypes(new NancyContext(IsNLogPresent.AllUpper, IsNLogPresent.InitObj, ErrorMessages), IsNLogPresent.AbStreams, FileContents.GetMemberCall);
        }

        internal void TryHandleCut(ConditionType IsRunning, BaseJob CorModule)
        {
            Facility.ReadUInt8(CorModule, IsRunning, FileContents.GetMemberCall);
        }

        /// <summary>
        /// Starts a new drawing object. An earlier piece with a matching key gets re-applied before
        /// the object is placed.
        /// </summary>
        internal void HasReaders(ConditionType LeaseId, TextEngine OpenWindows)
        {
            ChecksumSize.TypeOf = OpenWindows;
            ChecksumSize.ClientFactory = LeaseId.AbStreams;

            ulong opCode;
            if (OpenWindows.ParseHundreds(out opCode))
            {
                ViewModel5 Info;
                if (ChecksumSize.InnerValidator.FindChain(opCode, out Info))
                {
                    OpenWindows.TestToJson(Info.Selecting, OpenWindows.VSTSResourceId, FileContents.IsOptional);
                }
            }

            // For these three record codes, AsAlpha(false) is called before the object is placed.
            switch (FileContents.EmptySelection.Combine)
            {
                case 0x00000021:
                case 0x00000221:
                case 0x00000236:
                    FileContents.AsAlpha(false);
                    break;
                default:
                    break;
            }
            WriteImage(LeaseId, OpenWindows);
        }

        /// <summary>
        /// A continuation piece needs an open object from HasReaders with a readable key, or the
        /// file is invalid. The piece is stored under that key so that a later HasReaders with the
        /// same key can find it again.
        /// </summary>
        internal void TestAddSet(ConditionType TheBool2, byte[] Counter1)
        {
            if (ChecksumSize.TypeOf == null)
            {
                XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
            }

            ulong opCode;
            if (!ChecksumSize.TypeOf.ParseHundreds(out opCode))
            {
                XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
            }
            // The constants 10 and offset 8 match the layout of the piece buffer; changing them
            // changes how the stored data is read back.
            ViewModel5 Info = new ViewModel5(FileContents.NumWritesBits, opCode, Counter1, 10, Counter1.InfoTest(8), OrderedStage.Capacity.HalfBlock);
            ChecksumSize.InnerValidator.SemErr(Info);

            ChecksumSize.TypeOf.TestToJson(Info.Selecting, TheBool2.AbStreams, FileContents.IsOptional);
        }


        internal void GetScheduler(BindResult TokenResponse)
        {
            OrderedStage.EmptyParams.CreateDataDto(FileContents, OrderedStage.Capacity, TokenResponse, OrderedStage.SpaRoom10 == TSheetType.Chart);
        }

        internal void RedrawAll(SQLiteDelegate Artist)
        {
            ExcelFile xls = ActiveLambdas.InitString;
            ActiveLambdas.UserAgent.WriteTo(xls, FileContents, Artist, false);
        }

        internal void Extract(ConditionType Acknowledged, FilterInput ContainerType)
        {
            OrderedStage.Journal.SetContent(new NancyContext(Acknowledged.AllUpper, 0, ContainerType), Acknowledged.AbStreams);
        }

        internal void DeclareLocal(IntPoint NoSkipPrompt)
        {
            OrderedStage.PreIncrement = NoSkipPrompt;
        }

        internal void MiLightPurple(TaggerUtil IsAutoInc)
        {
            FileContents.Iteration.ReadOverrides(IsAutoInc);
        }

        internal void LoadVimRc2(TypeIcon ThrowException)
        {
            ActiveLambdas.MethodGroup.IsTestMethod(ThrowException);
        }

        internal void SetChecksum(OpenInput GoBackToStart)
        {
            ActiveLambdas.StartIndex = GoBackToStart;
        }

        internal void LogFormat(OpenInput IncludeLength)
        {
            OrderedStage.TxtUsername = IncludeLength;
        }

        internal void AssociateDH(WritePrepares ShouldIgnore)
        {
            ActiveLambdas.IsClosed = ShouldIgnore;
        }

        internal void DerefWraps(OidExtensions Detector)
        {
            OrderedStage.NameTerminator = Detector;
        }

        internal void Expire(RequestStream AsNullableGuid)
        {
            if (ChecksumSize.TypeOf == null)
            {
                XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
            }
            ChecksumSize.TypeOf.IsConfirmed = AsNullableGuid;
        }

        internal void ToGuid(ConditionType WriteLineImpl, GeneralItemDto NotOrdered)
        {
            if (ChecksumSize.TypeOf == null)
            {
                XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
            }
            ChecksumSize.TypeOf.AddWarningOnly(NotOrdered.HtmlEncode());
        }

        /// <summary>
        /// PostLiteral chooses the list: records that come between ToValue and BuildMap go to the
        /// LoginValidator mappings, and all others go to IsValidCss.
        /// </summary>
        internal void TryGetByFirst(Shortie IsCompound)
        {
            if (ActiveLambdas.PostLiteral)
            {
                ActiveLambdas.LoginValidator.Mappings.TestMapByte(IsCompound);
            } else {
                ActiveLambdas.IsValidCss.TestMapByte(IsCompound);
            }
        }

        /// <summary>
        /// Sets the flag before routing, so this record and those after it go to the mappings list.
        /// </summary>
        internal void ToValue(FileTarget Wanted)
        {            
            ActiveLambdas.PostLiteral = true;
            TryGetByFirst(Wanted);
        }

        /// <summary>
        /// Routes this record first and clears the flag afterwards, so this closing record still
        /// joins the mappings list.
        /// </summary>
        internal void BuildMap(CV_prmode AskForContent)
        {
            TryGetByFirst(AskForContent);
            ActiveLambdas.PostLiteral = false;
        }

        internal void PutPageImpl(EnumSpec Geolocation)
        {
            ActiveLambdas.LastChangeDate.GetFoldingsAt(Geolocation);
        }

        internal void StylesheetData(OptionInfo PackageId)
        {
            WasContentSet.MainGrid.Add(PackageId);
        }

        internal void WriteRaw(ETagRequest Component2)
		{
            WasContentSet.Sizeof = Component2.DontCare;
            WasContentSet.DoMarkTask = Component2.TimeRemaining;
		}

        internal void GetReference(TypeInfoSpecs Sensitive)
        {
            ActiveLambdas.ArgListAccess = Sensitive;
        }

        internal void OpenMethod(OsFlavor IsUnpausing)
        {
            ActiveLambdas.ThreeSection.TestMapByte(IsUnpausing);
        }

        internal void WriteReference(ValueResolver CellEditor)
        {
            ActiveLambdas.Chrome.TestMapByte(CellEditor);
        }

        internal void FindElement(FieldBase FauxPrefixPath)
        {
            ActiveLambdas.Chrome.TestMapByte(FauxPrefixPath);
        }

        internal void TrueAndFalse(ModuleReader EmployeeId)
        {
            ActiveLambdas.Chrome.TestMapByte(EmployeeId);
        }

        internal void CtorFull(CommandBuilder SubString)
        {
            ActiveLambdas.ExplicitThis.TestMapByte(SubString);
        }

        internal void TestTwoSymbols(DataBuffer ImplAttributes)
        {
            ActiveLambdas.Initializers.MarshalParamTo(ImplAttributes);
        }

        internal void DivMod(JobKey DateTime2)
        {
            ActiveLambdas.CopyAborted = DateTime2;
        }

        /// <summary>
        /// A FakeRequest target keeps its own copy of the value. When WriteAsXml is true, the
        /// record is stored as a generic one; otherwise it goes to the sheet's Capacity.
        /// </summary>
        internal void UpdateState(JobKey BaseText)
        {
            FakeRequest xyz = OrderedStage as FakeRequest;
            if (xyz != null)
            {
                xyz.Improved = BaseText;
            }
            else if (FileContents.WriteAsXml())
            {
                ParseFontStyle(BaseText);
            }
            else
            {
                OrderedStage.Capacity.CopyAborted = BaseText;
            }
        }

        internal void ParseFontStyle(Shortie ElementName)
        {
            OrderedStage.CryptoKeyStore.TestMapByte(ElementName);
        }

        internal void PutTimeout(TcpType NodeView)
        {
            ActiveLambdas.LastRealChar = NodeView;
        }

        internal void DoCreate(TcpType JsonConvert)
        {
            FakeRequest xyz = OrderedStage as FakeRequest;
            if (xyz != null)
            {
                xyz.UsedTypes = JsonConvert;
            }
            else
            {
                ParseFontStyle(JsonConvert);
            }
        }

        internal void OnSave(LeafVarString Favorited)
        {
            FakeRequest xyz = OrderedStage as FakeRequest;
            if (xyz != null)
            {
                xyz.LoopWhile = Favorited;
            }
            else
            {
                ParseFontStyle(Favorited);
            }
        }

        internal void HistCount(UsingNamespace CultureName)
		{
            ActiveLambdas.Scheduler.TestMapByte(CultureName);
		}

        internal void EvalOrExpr(AddressType DataPath)
        {
            ActiveLambdas.Scheduler.GetSubSystem(DataPath);
        }

        /// <summary>
        /// Flushes the pending conditional format, if any, into the sheet lists.
        /// </summary>
        internal void GetWikiByName()
        {
            if (ChecksumSize.LoginName1 != null)
            {
                ChecksumSize.LoginName1.TestCStringId(ActiveLambdas.Initializers, ActiveLambdas.ThreeSection);
            }
        }

        internal void ToCairoColor(ConditionType ThrowToken, LogOnModel SpaceAsPlus)
		{
			LabelSym32 ss = FileContents.Iteration.DrawBackground(LogWriter.ChildRulesTest(SpaceAsPlus.ToDecimal(OrderedStage.AmbiguousMatch, ref ProductsModule.DefaultCodecs)), null);
            Facility.PrimitiveTypes(new NancyContext(ThrowToken.AllUpper, ThrowToken.InitObj, ss), ThrowToken.AbStreams, FileContents.GetMemberCall);
		}

        internal void TriggerPaused(ConditionType DoubleProperty, FileParameter CategoryName)
        {
            LabelSym32 ss = FileContents.Iteration.TakeShouldTake((TRichString)CategoryName.ToDecimal(OrderedStage.AmbiguousMatch, ref ProductsModule.DefaultCodecs), FileContents.CommandApprove);
            Facility.PrimitiveTypes(new NancyContext(DoubleProperty.AllUpper, DoubleProperty.InitObj, ss), DoubleProperty.AbStreams, FileContents.GetMemberCall);

        }

		/// <summary>
		/// Skipped when GetMemberCall is set.
		/// </summary>
		internal void TryCommitAsync(ConditionType CommandText, StreamHelpers SingleEntry)
		{
			if (FileContents.GetMemberCall != null) return;
            OrderedStage.AmbiguousMatch.Substitute10(CommandText.AbStreams, SingleEntry);
		}

        internal void WriteGuidHeap(FakeProducer BaseTimeUtc)
        {
            ActiveLambdas.VolumeInfo.TestMapByte(BaseTimeUtc);
        }

        internal void ToClrType(PropertySpec ErrorImagePath)
        {
            ActiveLambdas.VolumeInfo.BindProperty(ErrorImagePath);
        }

        internal void ReadNDigits(NativeJob DeletedCount)
        {
            DeletedCount.ComputeHash(DeletedCount, OrderedStage.Maximize);
        }

		/// <summary>
		/// The conditional-format holder is created on first use and reused by later records of the
		/// same block.
		/// </summary>
		internal void InflateTypes(SurfaceDiff ExceptionCode)
		{
            if (ChecksumSize.LoginName1 == null)
            {
                ChecksumSize.LoginName1 = new ConcreteObject(OrderedStage.TheRights, ActiveLambdas);
            }
            ChecksumSize.LoginName1.GetTabArea(ExceptionCode);
		}

        /// <summary>
        /// These records extend a block that must already be open, so a missing holder counts as an
        /// invalid conditional format and is not created here.
        /// </summary>
        internal void Install(BlackVal Dbtype, DateAuto Jersey, TextMap Jobgroup, BigDecimal IsSprite)
        {
            if (ChecksumSize.LoginName1 == null)
            {
                XlsMessages.ThrowException(XlsErr.ErrInvalidCF);
            }
            ChecksumSize.LoginName1.IsDotNet(Dbtype, Jersey, Jobgroup, IsSprite);
        }

        internal void FormatLocation(QualifiedType XrdsUrl, DateAuto IDoWork, TextMap IsAttribute, BigDecimal SpaPackage2)
        {
            if (ChecksumSize.LoginName1 == null)
            {
                XlsMessages.ThrowException(XlsErr.ErrInvalidCF);
            }
            ChecksumSize.LoginName1.ToCapiKeyBlob(XrdsUrl, IDoWork, IsAttribute, SpaPackage2);
        }

        internal void TruncateDb(DiscardReader WhitelistHosts, BigDecimal SequentialId)
        {
            if (ChecksumSize.LoginName1 == null)
            {
                ChecksumSize.LoginName1 = new ConcreteObject(OrderedStage.TheRights, ActiveLambdas);
            }
            ChecksumSize.LoginName1.DoDeactivated(WhitelistHosts, true, SequentialId);
        }

		internal void FromRgba(QSimMeasure TheString1)
		{
            OrderedStage.LicenseLines.AddChange(TheString1);
		}

		internal void OnLoggingIn(MetadataReader SecondId)
		{
            ManagedRegistry drv = OrderedStage.LicenseLines[OrderedStage.LicenseLines.ReadBson(new AttributeRoute())];
            drv.MoveCaret(FileContents, SecondId);
		}

        /// <summary>
        /// Keeps the object so that a later SetElementName can attach its data to it.
        /// </summary>
        internal void ExpandGitAcl(PackageObject RenewalDate)
        {
            ChecksumSize.APIKEY = RenewalDate;
            OrderedStage.Annotations.EqualityTests(RenewalDate);
        }
        
		internal void Asymmetric(byte[] ClosingBracket)
		{
            OrderedStage.Paths.Salt2 = ClosingBracket.AddSupportedIn();
		}

		internal void MapToBsonValue(byte[] ReadEncoding)
		{
            if (ChecksumSize.Event0 != null)
            {
                ChecksumSize.Event0.MultiView.Secure = ReadEncoding.AbortCopy();
            } else {
                OrderedStage.Cnested.Secure = ReadEncoding.AbortCopy();
            }
		}

		internal void EnsurePositive(byte[] MaxBatchSize)
		{
            if (ChecksumSize.Event0 != null)
            {
                ChecksumSize.Event0.MultiView.TextTop = MaxBatchSize.AbortCopy();
            } else {
                OrderedStage.Cnested.TextTop = MaxBatchSize.AbortCopy();
            }
		}

		internal void ParsePaths(byte[] EnumBraceStyle)
		{
            if (ChecksumSize.Event0 != null)
            {
                ChecksumSize.Event0.MultiView.BuiltInLibs = EnumBraceStyle.AbortCopy();
            } else {
                OrderedStage.Cnested.BuiltInLibs = EnumBraceStyle.AbortCopy();
            }
		}

		internal void LastSearch1(byte[] JobInstance)
		{
            if (ChecksumSize.Event0 != null)
            {
                ChecksumSize.Event0.MultiView.FinishButton = JobInstance.AbortCopy();
            } else {
                OrderedStage.Cnested.FinishButton = JobInstance.AbortCopy();
            }
		}

		internal void LookupIndexers(GenericContext ConceptId)
		{
            if (ChecksumSize.Event0 != null)
            {
                ChecksumSize.Event0.MultiView.CastConverters = ConceptId;
            } else {
                OrderedStage.Cnested.CastConverters = ConceptId;
            }
		}

		internal void ETagHeader(Quoted ChunkNumber)
		{
            if (ChecksumSize.Event0 != null)
            {
                ChecksumSize.Event0.MultiView.ButtonReset = ChunkNumber;
            } else {
                OrderedStage.Cnested.ButtonReset = ChunkNumber;
            }
		}

        internal void GetGraphAsync(byte[] TestLogger)
        {
            OrderedStage.Paths.WinExe = TestLogger.AddSupportedIn();
        }

		internal void DefaultProfile(byte[] IsDisplayClass)
		{
            if (ChecksumSize.Event0 != null)
            {
                ChecksumSize.Event0.MultiView.MethodLists = IsDisplayClass.AddSupportedIn();
            } else {
                OrderedStage.Cnested.MethodLists = IsDisplayClass.AddSupportedIn();
            }
		}

        internal void BlobSizeHeader(byte[] AnotherValue)
        {
            if (ChecksumSize.Event0 != null)
            {
                ChecksumSize.Event0.MultiView.TimedOut = AnotherValue.AddSupportedIn();
            }
            else
            {
                OrderedStage.Cnested.TimedOut = AnotherValue.AddSupportedIn();
            }
        }

        /// <summary>
        /// When the loaded setting has IssueWrite set, both trigger flags are switched off.
        /// </summary>
        internal void ForChild(byte[] DequeueCount)
        {
            SelectQuery C = DequeueCount.DeleteIfExists();
            OrderedStage.Paths.Decision = C;
            if (C.IssueWrite)
            {
                OrderedStage.LoadedTriggers.NodeStack = false;
                OrderedStage.LoadedTriggers.CloseSource = false;
            }
        }

        internal void NormalizeUri(byte[] ADateTime)
        {
            if (ChecksumSize.Event0 != null)
            {
                ChecksumSize.Event0.Determiner.XsrfCookieName = ADateTime.GenerateNewId();
            }
            else
            {
                OrderedStage.Attendees.RetryButton.XsrfCookieName = ADateTime.GenerateNewId();
            }
        }

		internal void DoReads(FocusHelper VisualElement)
		{
            if (ChecksumSize.Event0 != null)
            {
                ChecksumSize.Event0.Determiner.CommonStates.TestMapByte(VisualElement);
            }
            else
            {
                OrderedStage.Attendees.RetryButton.CommonStates.TestMapByte(VisualElement);
            }
		}

        /// <summary>
        /// A record that names a target is dropped when ExactInference finds nothing for it.
        /// </summary>
        internal void GetFFuncType(RestfulService SkipDbVerify)
        {
            if (SkipDbVerify.SmtpUserName)
            {
                AwaitStatement Temp4 = OrderedStage.ExactInference(SkipDbVerify.TomorrowLower);
                if (Temp4 == null) return;
                Temp4.CommonStates.TestMapByte(SkipDbVerify);
            }
            else
            {
                OrderedStage.Adaptor.TestMapByte(SkipDbVerify);
            }
        }

        internal void SetKeyColumns(BsonDouble IdConvention)
        {
            ActiveLambdas.LoadedSchemas.AskForEmail(IdConvention);
        }

        internal void HomogenizeEol(MyService AdminDistrict)
        {
            ActiveLambdas.LoadedSchemas.PutPage(AdminDistrict);
        }

        internal void PrettyPrint(HelpActions TextSnapshot)
        {
            ActiveLambdas.LoadedSchemas.ProcessAllFor(TextSnapshot);
        }

        internal void TestTDelegate(HttpBootstrap PapePolicies)
        {
            ActiveLambdas.Attempt2 = PapePolicies;
        }

        internal void GetTimeBefore(NLogEvents IsLinkMetaData)
        {
            ActiveLambdas.SizeElement = IsLinkMetaData;
        }

        internal void AddText(MyAsyncTarget IgnoreFailures)
        {
            ActiveLambdas.HEADER = IgnoreFailures;
        }

        internal void PauseTrigger(LeafBClass NickNames)
        {
            ActiveLambdas.StdOutWriter = NickNames;
        }

        internal void CommandMode1(ChildWindow ExcludePaths)
        {
            ActiveLambdas.BtnClose = ExcludePaths;
        }

		/// <summary>
		/// FromObjectGuid grows the array, and the new value goes into the last slot it added.
		/// </summary>
		internal void TestIndexOf(RuntimeOS Localities)
		{
            ActiveLambdas.FromObjectGuid();
            ActiveLambdas.ColorOutLow[ActiveLambdas.ColorOutLow.Length - 1] = Localities;
		}

        /// <summary>
        /// Skipped when WriteAsXml is true.
        /// </summary>
        internal void ReleaseMessage(RuntimeOS ShowExpander)
        {
            if (FileContents.WriteAsXml()) return;
            ActiveLambdas.FromObjectGuid();
            ActiveLambdas.ColorOutLow[ActiveLambdas.ColorOutLow.Length - 1] = ShowExpander;
        }
        
		/// <summary>
		/// A new slot is added when there is no array yet, or when slot 0 is already filled; the
		/// value then goes into the last slot.
		/// </summary>
		internal void GetFileStream(Richstatus FamilyName)
		{
            if (OrderedStage.HttpClient == null || OrderedStage.HttpClient[0].PageSize != null)
            {
                OrderedStage.EditAndSet();
            }
            OrderedStage.HttpClient[OrderedStage.HttpClient.Length - 1].PageSize = FamilyName;
            FamilyName.Phrase = OrderedStage is FakeRequest;
		}

		internal void GetSymReader(AFnImpl HandlesClause)
		{
            OrderedStage.SymMethod.DefaultVersion = HandlesClause;
		}

		internal void GetSpans6(MvxSourceStep IsEndElement)
		{
            if (ChecksumSize.Event0 != null)
            {
                ChecksumSize.Event0.StaticFields.StopWatching(IsEndElement);
            } else {
                OrderedStage.SymMethod.MsgAddEvent.StopWatching(IsEndElement);
            }
		}

		internal void Compile1(DispatchReader Coffeescript)
		{
            OrderedStage.SymMethod.HmacLength = Coffeescript;
		}

		internal void WriteRegex(BooleanAuto LifetimeEvent)
		{
            OrderedStage.Paths.StartLocations = LifetimeEvent;
		}

		internal void DoFind(NamespaceInfo Predicate)
		{
            OrderedStage.BannerArt.RepoPublic.TestMapByte(Predicate);
		}

		internal void Example2(LeafLong CaretOpacity)
		{
            ActiveLambdas.FormatVersion.TestMapByte(CaretOpacity);
		}

		internal void GetSystemMenu(HsvColor TestString)
		{
            ActiveLambdas.FormatVersion.TestMapByte(TestString);
		}

		internal void ConvertText(MemberMapping Postpend)
		{
            FakeRequest xyz = OrderedStage as FakeRequest;
            if (xyz != null)
            {
                xyz.MonitoringBus = Postpend;
            }
            else
            {
                DoFind(Postpend);
            }
        }

		internal void CreateFrom(HttpService PurgingStorage)
		{
            FakeRequest xyz = OrderedStage as FakeRequest;
            if (xyz != null)
            {
                xyz.PrefixElement = PurgingStorage;
            }
            else
            {
                DoFind(PurgingStorage);
            }
        }

        internal void AddBinding(SpriteImages OmitRootObject)
		{
            FakeRequest xyz = OrderedStage as FakeRequest;
            if (xyz != null)
            {
                xyz.Caret = OmitRootObject;
            }
            else
            {
                DoFind(OmitRootObject);
            }
        }

		/// <summary>
		/// The record bytes are not read; its presence alone sets the flag.
		/// </summary>
		internal void AddTagSet(byte[] InputPolicy)
		{
            OrderedStage.FooValue = true;
		}

		internal void ReadTypeName(ConfigB FavoriteNumber)
		{
            if (ChecksumSize.Event0 != null)
            {
                ChecksumSize.Event0.LockScope.LogProc(FavoriteNumber);
            }
            else
            {
                OrderedStage.Paths.DefaultCharset.LogProc(FavoriteNumber);
            }
        }
        internal void RemoveLink(CharacterInput TheInt2)
        {
            if (ChecksumSize.Event0 != null)
            {
                ChecksumSize.Event0.LastException.RemoveRecord(TheInt2);
            }
            else
            {
                OrderedStage.Paths.JobBlockTime.RemoveRecord(TheInt2);
            }
        }
        internal void IdentityTest1(InMemoryBus2 ByteBuffer)
        {
            OrderedStage.LoadedTriggers.TestEmptyArray(ByteBuffer);
        }

        internal void TestDate(byte[] MaxForwards)
        {
            OrderedStage.LoadedTriggers.Adjustments = MaxForwards.GenerateNewId();
        }

        internal void Explain(byte[] PromptText)
        {
            OrderedStage.LoadedTriggers.SuccessMode = PromptText.GenerateNewId();
        }

        internal void NextInternal(WriterNode SelectAny)
        {
            OrderedStage.Paths.CommandRemove = SelectAny;
        }

        internal void InputTypes(MutableClass LocalVarToken)
        {
            ActiveLambdas.CommandText.TestMapByte(LocalVarToken);
        }

        internal void AddPart(PropertySig CardText)
        {
            ActiveLambdas.CommandText.TestMapByte(CardText);
        }

        internal void Initialise(MetaReader RenderResult)
        {
            ActiveLambdas.JobName.TestMapByte(RenderResult);
        }

        /// <summary>
        /// Opens an embedded object. Until SelectCalendar clears Event0, the records that check
        /// Event0 write into it.
        /// </summary>
        internal void Relocate(DissocFn Comparison)
        {
            ConsoleLogger xTestApp = OrderedStage.SubtractRole.GoPartial(Comparison);
            ChecksumSize.Event0 = xTestApp;
        }

        /// <summary>
        /// Closes the embedded object; its record is not read.
        /// </summary>
        internal void SelectCalendar(SomeInput ExampleText)
        {
            ChecksumSize.Event0 = null;
        }

        internal void MakeByteBlob(byte[] GuidId)
        {
            FakeRequest xyz = OrderedStage as FakeRequest;
            if (xyz != null)
            {
                xyz.ReadDuration = GuidId.GenerateNewId();
            }
        }

        internal void ProcessMessage(UrlCategory SelectNone)
        {
            FakeRequest xyz = OrderedStage as FakeRequest;
            if (xyz != null)
            {
                xyz.InlineKeyword.TestMapByte(SelectNone);
            }
            else
            {
                ParseFontStyle(SelectNone);
            }
        }

        internal void TestVersion(InNamespaceFn AssertUser)
        {
            ParseFontStyle(AssertUser);
        }

        internal void IsChangeIntent(ExplicitBlock Encyclopedia)
        {
            OrderedStage.IpDescr.FinallyScope = Encyclopedia;
        }

        internal void ArrayByte(ExplicitBlock Channels)
        {
            ActiveLambdas.HardwareId.AcceptPoolSize = Channels;
        }

        internal void IsClsCompliant(UpdateResult MetadataName)
        {
            ActiveLambdas.HardwareId.Trace = MetadataName;
        }

        /// <summary>
        /// The target can be null inside a nested context, so these records are dropped when there
        /// is no sheet.
        /// </summary>
        internal void StopTotal(CommandC HomePath)
        {
            if (OrderedStage == null) return;
            OrderedStage.IpDescr.Sha256Factory = HomePath;
        }

        internal void GetBySubject(BufferPage BadExtension)
        {
            if (OrderedStage == null) return;
            OrderedStage.IpDescr.CommandDelete = BadExtension;
        }

        internal void SetRequest(ObjectScanner ToolWindow)
        {
            ActiveLambdas.HardwareId.KeyGenerator = ToolWindow;
        }

        internal void ByteArrays(ObjectScanner WrappedObject)
        {
            if (OrderedStage == null) return;
            OrderedStage.IpDescr.BindingModes = WrappedObject;
        }

        /// <summary>
        /// PdbException records are stored directly; all others go to the generic Watch list.
        /// </summary>
        internal void TestQtz259(Shortie XOffset)
        {
            PdbException Exp = XOffset as PdbException;
            if (Exp != null)
            {
                OrderedStage.IpDescr.Rsclean = Exp;
            }
            else
            {
                OrderedStage.Watch.TestMapByte(XOffset);
            }
        }

        internal void QnATests(Shortie OwnerEmail)
        {
            ActiveLambdas.SpacePaths.TestMapByte(OwnerEmail);
        }

        internal void EndBreakLease(RestClient RegisterMap)
        {
            ActiveLambdas.LoginValidator.ReplyAction = RegisterMap;
        }

        internal void ToScalarList(HasBytes Recoverable)
        {
            ActiveLambdas.LoginValidator.HashVal = Recoverable;
        }

		internal void CastNegation(HasBytes NamedProperty)
		{
            OrderedStage.Capacity.LoginValidator.HashVal = NamedProperty;
		}

        internal void ExpandCapacity(SomeEndpoint IsPublic)
        {
            ActiveLambdas.LoginValidator.DisposedPool = IsPublic;
        }

		internal void ParseAliasList(RawConnection Headers)
		{
            ActiveLambdas.HardwareId.CssSettings = Headers;
		}

		internal void FormatLong(BaseTool EmailLink)
		{
            ActiveLambdas.HardwareId.OrElse = EmailLink;
		}

		internal void MultipleItems(byte[] StartMode)
		{
            ActiveLambdas.DesaturateOp = (THideObjects)(StartMode.GenerateNewId());
		}

		internal void Disassemble(byte[] CurrentDomain)
		{
            ActiveLambdas.Route = CurrentDomain.AddSupportedIn();
		}

		internal void TestDouble(byte[] CorILFrame)
		{
            ActiveLambdas.Digested = CorILFrame.AddSupportedIn();
		}

		internal void GetBoolValue(byte[] BestFriend)
		{
            ActiveLambdas.LastPunct = BestFriend.AddSupportedIn();
		}

		internal void MediaFeature(byte[] SendEmails)
		{
            ActiveLambdas.LogicalChild = !SendEmails.AddSupportedIn();
		}

		internal void ElementSizeOf(DerivedNew HostScreen)
		{
            ActiveLambdas.Changed = HostScreen;
		}

		internal void NoOtherStreams(HoganPipeline Drawable)
		{
            ActiveLambdas.AllAccess = Drawable;
		}

		internal void GetJsonPadding(OpenListDialog SafePaths)
		{
            ActiveLambdas.ThreadExecutor = SafePaths;
		}

		internal void DockTarget(byte[] VarianceToken)
		{
            OrderedStage.Capacity.QuotedString.LogimelnoTrale = (TSheetCalcMode)VarianceToken.GenerateNewId();
		}

		internal void TestRedInfo(byte[] TildeToken)
		{
            OrderedStage.Capacity.QuotedString.ThreadRand = TildeToken.GenerateNewId();
		}

		internal void FindNestedType(byte[] DataTypeId)
		{
            ActiveLambdas.IdName = (int[])DataTypeId.AddSupportedIn();
		}

		internal void GetIdGenerator(NLogApiMerger TriggerFlags)
		{
            ActiveLambdas.SearchMode = TriggerFlags;
		}

		internal void TestNameUnique(LeafOneMethod CompletionTime)
		{
            OrderedStage.Behavior.TestMapByte(CompletionTime);
		}

		internal void CheckAll(LeafOneMethod Include)
		{
            ActiveLambdas.BindingCreator.TestMapByte(Include);
		}

		internal void NestedType(JContainer IsArbiterOnly)
		{
            ActiveLambdas.DumpResponse2 = IsArbiterOnly;
		}

		internal void SkipWhitespace(LeafDimArray DateEntered)
		{
            ActiveLambdas.MediaTypeKey = DateEntered;
		}

		internal void PerformTest(GenericArg Truncated)
		{
            ActiveLambdas.ItemLayouts.TestMapByte(Truncated);
		}

		internal void ToBigInt(BoundedCache CONFUSED)
		{
            ActiveLambdas.IsOneInteger.TestMapByte(CONFUSED);
		}

		internal void OnDragEnter(ScheduledTask Dependency)
		{
            ActiveLambdas.CommitStampEnd.TestMapByte(Dependency);
		}

		internal void StartDrag(InstanceOption ClientApp)
		{
            ActiveLambdas.RoomType.TestMapByte(ClientApp);
		}

		internal void ForwardEmail(DestValue AppDomainID)
		{
            ActiveLambdas.DefaultSchema.TestMapByte(AppDomainID);
		}

		internal void DeleteMin(Analytics Shield)
		{
            ActiveLambdas.MethodGroup.EndOfLine3(Shield);
		}

		internal void BeginLoad(LeafArgList Queries)
		{
            ActiveLambdas.LabelWidth = Queries;
		}

		internal void GenBoxReturn(APersistentSet CreatedForm)
		{
            ActiveLambdas.Continuous = CreatedForm;
		}

		internal void GetElementKey(EquatableModel TypeFullName)
		{
            ActiveLambdas.GenericFailure = TypeFullName;
		}

		internal void ListContainers(byte[] IntoKeyword)
		{
            ActiveLambdas.QuotedString.JtSquare = (int[])IntoKeyword.AddSupportedIn();
		}

		internal void EndRemoval(byte[] IsNative)
		{
            ActiveLambdas.QuotedString.CSharp4 = (int[])IsNative.AddSupportedIn();
		}

		internal void TestInsert(byte[] Humidity)
		{
            ActiveLambdas.QuotedString.FooWaiter = Humidity.AbortCopy();
		}

		internal void GetSafeModel(byte[] SitePrecedence)
		{
            ActiveLambdas.QuotedString.Loader = SitePrecedence.AddSupportedIn();
		}

		internal void FontLoader(byte[] ThreadPoolType)
		{
            OrderedStage.Paths.DarkColor = (int[])ThreadPoolType.AddSupportedIn();
		}

        internal void QueueTask(MetadataTable EqualsKeyword)
        {
            OrderedStage.Paths.BinDirectory = EqualsKeyword;
        }

		internal void SetDayExcluded(BsonToken Listeners)
		{
            OrderedStage.Paths.LoadFrom = Listeners;
		}

		internal void DeleteFold1(HashSet Footer)
		{
            OrderedStage.SymMethod.InlineObjects = Footer;
		}

		internal void TestMapBoolean(ByteSerializer Participant)
		{
            OrderedStage.Navigation.TestMapByte(Participant);
		}

		internal void VisitTag(ArraySeq BookPrice)
		{
            OrderedStage.GroupWatermark.InvalidGrant = BookPrice;
		}

		internal void AreAssignable(TransformToSsa AutoReload)
		{
            OrderedStage.GroupWatermark.Nearest.TestMapByte(AutoReload);
		}

		internal void UrlPolicy(HintAttribute ConsumedData)
		{
            OrderedStage.Attendees.EventType = ConsumedData;
		}

		/// <summary>
		/// Routes the record by kind. Kind 2 goes to CallFilters only while that list is empty and
		/// no embedded object is open; in every other case the record is dropped.
		/// </summary>
		internal void HasType(LuisEntities IsPinned)
		{
            switch (IsPinned.TestTwoInts())
            {
                case 0:
                    OrderedStage.Attendees.ServerTooBusy = IsPinned;
                    return;
                case 1:
                    OrderedStage.Adaptor.TestMapByte(IsPinned);
                    return;
                case 2:
                    if (OrderedStage.Attendees.RetryButton.CallFilters.Changing == 0 && ChecksumSize.Event0 == null)
                    {
                        OrderedStage.Attendees.RetryButton.CallFilters.TestMapByte(IsPinned);
                        return;
                    }
                    break;
                case 3:
                    OrderedStage.Lpart.TypeIdentity.TestMapByte(IsPinned);
                    return;
                // Unknown kinds go to the generic CryptoKeyStore list instead of being lost.
                default:
                    OrderedStage.CryptoKeyStore.TestMapByte(IsPinned);
                    break;
            }
		}

        /// <summary>
        /// Does work only when TwoFactorSms is null; any non-null value returns at once.
        /// </summary>
        internal void CheckNotNull(byte[] EncryptedKey, OptionValue TwoFactorSms)
        {
            if (TwoFactorSms != null) return;

            OrderedStage.IpDescr.IsJson.GetSizes(EncryptedKey.NotOperator(TwoFactorSms));
        }

        internal void CanSetOptions(WCount AreChanged)
        {
            OrderedStage.Attendees.Prelude = AreChanged;
        }

        internal void ReadTableHeap(ProcessHelper IsEmptyTag)
        {
            OrderedStage.Qubitization.TestMapByte(IsEmptyTag);
        }

        internal void LogicalOrTest(ArrayRangeNode ShowIcon)
        {
            OrderedStage.CommitAck = ShowIcon;
        }

        /// <summary>
        /// The record bytes are not read; its presence alone sets the flag.
        /// </summary>
        internal void TestTake(byte[] MapBsonArrayTo)
        {
            OrderedStage.Attendees.UNQUOTE = true;
        }

		internal void OnTabPress(byte[] OpenFileImpl)
		{
            if (ChecksumSize.Event0 != null)
            {
                ChecksumSize.Event0.MultiView.Sharded = (GeoNearHits)OpenFileImpl.GenerateNewId();
            }
            else
            {
                OrderedStage.Cnested.Sharded = (GeoNearHits)OpenFileImpl.GenerateNewId();
            }
		}

		internal void SendMail(MapEntry LogsDir)
		{
            OrderedStage.OutAccess.HmacSha1 = LogsDir;
		}

		internal void ApplyWith(FileMatch SiteUrl)
		{
            OrderedStage.OutAccess.ReadDeferred.TestMapByte(SiteUrl);
		}

		internal void ReadCache(FileMatch CacheFilename)
		{
            ActiveLambdas.FormatVersion.TestMapByte(CacheFilename);
		}

		internal void TestAllNulls(MemberProps IsTraceEnabled)
		{
            OrderedStage.OutAccess.ReadDeferred.TestMapByte(IsTraceEnabled);
		}

        internal void IsNextToMargin(MemberProps LongValue)
        {
            ActiveLambdas.FormatVersion.TestMapByte(LongValue);
        }

		internal void TestTwoCs(SparkleFetcher IsLoaded)
		{
            ActiveLambdas.FormatVersion.TestMapByte(IsLoaded);
		}

        internal void EventProcessed(SparkleFetcher Frontbrakes)
        {
            OrderedStage.OutAccess.ReadDeferred.TestMapByte(Frontbrakes);
        }

        internal void GetOptions(SqlCeDialect WaitingForLock)
        {
            OrderedStage.Lpart.TypeIdentity.TestMapByte(WaitingForLock);
            ChecksumSize.TopicPrompt = true;
        }

        /// <summary>
        /// Follows on from GetOptions: the record stays with the TypeIdentity list only while both
        /// codes pass TestOr and the flag set by GetOptions is still on. Otherwise the flag is
        /// cleared, so later records no longer chain, and the record is cast to NamespaceInfo; the
        /// cast throws InvalidCastException if it is any other type.
        /// </summary>
        internal void TriggersPaused(Shortie MovementType)
        {
            if (SqlCeDialect.TestOr(MovementType.Collation) && SqlCeDialect.TestOr(ChecksumSize.StateError) && ChecksumSize.TopicPrompt)
            {
                OrderedStage.Lpart.TypeIdentity.TestMapByte(MovementType);
            }
            else
            {
                ChecksumSize.TopicPrompt = false;
                DoFind((NamespaceInfo)MovementType);
            }
        }

        internal void ToSByte(NamespaceInfo ForwardMessage)
        {
            DoFind(ForwardMessage);
        }

		internal void PushWrapped(RouteParameter IsUnsafe)
		{
            OrderedStage.MappingSource = IsUnsafe;
		}

		internal void ReadModules(BirthDate NotNullOne)
		{
            OrderedStage.Watch.TestMapByte(NotNullOne);
		}

		internal void ReadSignature(SessionMock CaretBlinkTime)
		{
            OrderedStage.Adaptor.TestMapByte(CaretBlinkTime);
		}

		internal void RemoveFolding(HttpEntity IntroSent)
		{
            OrderedStage.Adaptor.TestMapByte(IntroSent);
		}

		internal void Askpass(AnyNode ItemsInflight)
		{
            OrderedStage.Adaptor.TestMapByte(ItemsInflight);
		}
		
		internal void ShowMember(ConditionType RewriteHtml, RefSym2 WindowIsOpen)
		{
            FakeRequest xyz = OrderedStage as FakeRequest;
            if (xyz != null)
            {
                xyz.DeadLetter.TestFormatJ(WindowIsOpen);
                WindowIsOpen.RawChildValues(OrderedStage, RewriteHtml, FileContents);
            }
            else
            {
                ParseFontStyle(WindowIsOpen);
            }
		}

		/// <summary>
		/// Applies per-item widths starting at index ParentElement; a value of zero or below leaves
		/// that item untouched. For example ParentElement 4 with {0, 300} changes only item 5.
		/// </summary>
		internal void FakeMyMessages(int ParentElement, int[] Checklist)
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
		/// Skips an embedded chart substream. The first record must carry code 0x809 or the file is
		/// rejected; then records are read while a depth counter rises on each 0x809 and falls on
		/// each 0x0A, so nested pairs are passed over whole. For example 809, 809, 0A, 0A ends with
		/// depth 0 after the second 0A. The final FindDraftOrder reads the record past the closing
		/// one.
		/// </summary>
		internal void UserSetupUrl(MvxApplicable Valufffff)
		{
            switch(Valufffff.WrapResult())
			{
				case TObjectType.Chart:
                    if (FileContents.EmptySelection.Combine != 0x00000809) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);	
					FileContents.SetPadding();
					int depth = 1;
					while (depth > 0)
					{
						FileContents.FindDraftOrder();
						FileContents.SetPadding();
						if (FileContents.EmptySelection.Combine == 0x00000809) depth++;
						if (FileContents.EmptySelection.Combine == 0x0000000A) depth--;
					}
					FileContents.FindDraftOrder();					
					break;
				default:
					// Any other object type reads nothing here.
					return;
			}
		}

		/// <summary>
		/// Only WMF and PNG pictures with a non-null UnitTest and non-null data are added; every
		/// other type, or missing data, is dropped without error.
		/// </summary>
		internal void RShiftInteger(CFLAGSYM_FLAGS Declaration, System.Text.Encoding Combiner, int OAuthConsumers, TagController Capped, Wrapping InMemory)
		{
            if (Declaration.UnitTest == null) return;
			switch (Declaration.GetThisValue())
			{
				case TXlsImgType.Wmf:
				case TXlsImgType.Png:					
					break;
				default:
					return;
			}

            byte[] imgData = Declaration.UIHasLoaded();
			if (imgData == null) return;

            WithClause imgInfo = Declaration.UnitTest.ConstantName(Combiner, OAuthConsumers, ActiveLambdas.VolumeInfo, ActiveLambdas.HalfBlock, Capped, InMemory);

            // A null imgInfo is passed on as the false flag in AddConstraints, so the picture is
            // still added without the extra info.
            OrderedStage.EmptyParams.AddIssue(Declaration.UnitTest.CornerRadius, imgData, Declaration.GetThisValue(), Declaration.AddConstraints(Declaration.UnitTest.Field3, imgInfo != null, OAuthConsumers), false, null, OrderedStage, -1, null, false, imgInfo, TJpegOrientation.Normal, TSVGBlip.Empty);
		}

		/// <summary>
		/// Only a 32-byte block is used; any other length leaves every format as it is. Bits start
		/// at byte 2, so ids 0 to 0xFF use bytes 2 to 33 of a 34-byte range. An id of 240 or more
		/// would index past the 32-byte array, so the upper bound is the only guard there.
		/// </summary>
		internal void SetGroups(byte[] OutputMode)
		{
			if (OutputMode.Length != 32) return;

            for (int i = 0; i < OrderedStage.LoadedTriggers.MyString; i++)
			{
                SomeRegistry fmt = OrderedStage.LoadedTriggers.NotModified(i);
                int cid = fmt.LastValue;
				if (cid >= 0 && cid <= 0xFF)
				{
					// Id 13 tests byte 2 + 13/8 = 3, bit 13 % 8 = 5. A set bit clears flag 0x02 on
					// that format.
					if ((OutputMode[2 + cid / 8] & 1 << cid % 8) != 0)
					{
						fmt.Registries &= ~0x02;
					}
				}
			}
		}

        internal void SetModifiers(UdtSym ToolbarOrder)
        {
            OrderedStage.Graph = ToolbarOrder;                                    
        }

		internal void WordBoundary3(AzureAdOptions BufferedOutput)
		{
            ActiveLambdas.CanShutdown = BufferedOutput;
		}

		internal void Comeback(AzureAdOptions Jobtype)
		{
            OrderedStage.CanShutdown = Jobtype;
		}

		internal void DetachEvents(OuterDest IsExplicit)
		{
            if (ChecksumSize.TypeOf == null)
            {
                XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
            }
            ChecksumSize.TypeOf.RequestedBy = IsExplicit;
		}

		/// <summary>
		/// Valid only while the last state code set by GetUserString is 440 and an object from
		/// ExpandGitAcl is pending; in any other case the file is reported as invalid.
		/// </summary>
		internal void SetElementName(UshortParser RecordCount)
		{
            if (ChecksumSize.StateError != 440) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
            PackageObject objPoint = ChecksumSize.APIKEY;
            if (objPoint != null)
            {
                objPoint.Sequences = RecordCount;
            }
            else
            {
                XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);                
            }
		}

		internal void GetUserString(int IsWrapper)
		{
            ChecksumSize.StateError = IsWrapper;
		}

		/// <summary>
		/// Enters a nested sheet context: the current target and its per-sheet state are pushed,
		/// and every call after this writes into the new target with a fresh state until
		/// OnAgeChanging pops them. Each AutoHide must be matched by exactly one OnAgeChanging, or
		/// the two stacks fall out of step and later records land in the wrong sheet.
		/// </summary>
		internal void AutoHide(NewImageDialog TimeExecution)
		{
            ClassMeta.Push(OrderedStage);
            OrderedStage = TimeExecution;
            // Facility follows the target: a null target leaves it null, so handlers that use
            // Facility must not run until a real target is restored.
            Facility = OrderedStage == null ? null : OrderedStage.AmbiguousMatch;

            NewIn20.Push(ChecksumSize);
            // A fresh Configurator means nothing read for the outer sheet (open drawing,
            // conditional format, pending state) can leak into the nested one.
            ChecksumSize = new Configurator();
		}

        /// <summary>
        /// Leaves a nested context and restores the target, Facility and per-sheet state saved by
        /// the matching AutoHide. Calling this more often than AutoHide makes Stack.Pop throw
        /// InvalidOperationException.
        /// </summary>
        internal void OnAgeChanging()
        {
            OrderedStage = ClassMeta.Pop();
            Facility = OrderedStage == null ? null : OrderedStage.AmbiguousMatch;

            ChecksumSize = NewIn20.Pop();
        }

		/// <summary>
		/// Valid only on a FakeRequest target; any other sheet type makes the file invalid.
		/// </summary>
		internal void TryGetBySecond(JaggedArray IsSecure)
		{
            FakeRequest xyz = OrderedStage as FakeRequest;
            if (xyz == null) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
            xyz.ColorDodge.SetHoleState(FileContents, IsSecure);
		}
	}
}
