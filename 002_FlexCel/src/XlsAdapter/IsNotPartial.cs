/*
 * Keeps a set of workbook-wide records for an ExcelFile. It creates them in the constructor,
 * exposes them through read-only properties, and holds a per-index array of RuntimeOS entries that
 * callers grow, shrink and edit by index. Loading runs through FindByCode, which reads records and
 * then fills defaults and remaps indexes. Saving has two passes that must stay in step: NotAsync
 * totals sizes (through GetFlags and GetContents) and PostJson writes (through ItemEqual3 and
 * GetServer). Both visit the same members in the same order, and a negative index argument selects
 * the whole workbook while a non-negative one selects a single sheet. Many optional settings live
 * in objects created on first use and set back to null at their default, so ParameterDesc counts
 * zero for them.
 */
using System;
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
    internal class IsNotPartial : PintaCore
    {
        /// <summary>
        /// The ExcelFile given to the constructor. It is read back through InitString, and
        /// SetNavigator and FindCombiner consult it while saving.
        /// </summary>
        [WeakRef, Borrower]
        readonly ExcelFile Responses;
        readonly LetFnExpr RidOfField;
        readonly LeafBitfield LoginName;
        /// <summary>
        /// Not readonly because AtomHexDigit replaces it with the instance held by another
        /// IsNotPartial.
        /// </summary>
        ExceptionData ContrastEffect;
        readonly LeafBitfield LastFlushSize;
        readonly RenderStatus PrefSize;
        readonly Keystore BlurEffect;
        readonly BigDecimal InvalidClient;
        readonly TheConstructor IsInChange;
        readonly TheConstructor FactDiscoverer;
        readonly Projections YyDgoto;
        readonly SoftEncoder RemovePrefix;
        readonly JsonPosition AllWarnings;
        readonly ThrowingAction MaxStage;
        internal TextMap HalfBlock;
        readonly LeafBitfield ChildNode ;
        readonly ColorFunction WasDragged;

        internal List<string> KeepAlive;
        internal List<string> Tracker;
        internal List<string> GrfStateBits;

        /// <summary>
        /// Starts as null and is read and written only through ToolBar.
        /// </summary>
        private string Processes;
        /// <summary>
        /// The five window-option flags stored in AllFolders of each RuntimeOS entry.
        /// UseMockAdapter and GetFdgRules read and change only these bits and leave every other bit
        /// of AllFolders as it is.
        /// </summary>
        private const TSheetWindowOptions IsCommitted = TSheetWindowOptions.HideWindow | TSheetWindowOptions.MinimizeWindow | TSheetWindowOptions.ShowHorizontalScrollBar | TSheetWindowOptions.ShowVerticalScrollBar | TSheetWindowOptions.ShowSheetTabBar;
        readonly TXmlMap ScreenBlendOp;
        readonly LeafBitfield HoldItemPrompt;
        readonly LeafBitfield ParentHost;
        readonly LeafBitfield Prepare2;
        internal bool Deflate;
        TokenRegistry NotEditing;
        DateAuto RgbTable;
        readonly LeafBitfield ExpandedButton;
        readonly SomeClass LabelInputHist;
        readonly SomeClass WaitTimeout;
        CookieState ProgramStart;
        readonly LeafBitfield AliasKeyword;
        readonly LeafBitfield PopCount;
        readonly LeafBitfield BlockType;
        readonly QuitValue FieldNames;
        readonly NotInQualifier FieldReadOnly;
        readonly LeafBitfield MinOrbital;
        internal ThreadScope DefaultMod;
        internal MemoryResponse QuotedString;
        internal TypeInfoSpecs ArgListAccess;
        bool AttemptTwice;
        internal NLogEvents SizeElement;
        internal MyAsyncTarget HEADER;
        internal WritePrepares IsClosed;
        internal LeafBClass StdOutWriter;
        internal OpenInput StartIndex;
        internal string HasRepeat;
        internal TCachedFontWidth RootStatement;
        internal ChildWindow BtnClose;
        /// <summary>
        /// One RuntimeOS per index. It stays null until FromObjectGuid, SubscribeToAll or
        /// Test2142Case2 creates it. The accessor methods below do not check the index, so an
        /// out-of-range index throws IndexOutOfRangeException.
        /// </summary>
        internal RuntimeOS[] ColorOutLow;
        internal bool Digested;
        internal THideObjects DesaturateOp;
        internal bool Route;
        internal bool LogicalChild;
        internal bool LastPunct;
        /// <summary>
        /// Null means every view flag and Capped have their default value. ParseIndexer creates it
        /// the first time any of those setters runs.
        /// </summary>
        internal DerivedNew Changed;
        internal JobKey CopyAborted;
        internal TcpType LastRealChar;
        internal bool IdName;
        internal HoganPipeline AllAccess;
        internal OpenListDialog ThreadExecutor;
        private bool HasUnread;
        private TFullRecalcOnLoadMode IterationCount;
        internal HttpBootstrap Attempt2;
        internal NLogApiMerger SearchMode;
        internal JContainer DumpResponse2;
        internal LeafDimArray MediaTypeKey;
        internal LeafArgList LabelWidth;
        internal APersistentSet Continuous;
        internal EquatableModel GenericFailure;
        internal ThreadScope DefaultGen;
        internal readonly BlobContext TmpComment;
        internal readonly BlobContext RecordsCount;
        internal byte[] IlStart;
        internal EditingMode[] Splorg;
        internal EditingMode[] Rotate90CCW;
        internal EditingMode[] Prepare1;
        internal bool PostLiteral;
        private CSharp718 InputDocument;
        internal ImageService AllLower;
        internal StatusForDto TheDictionary;
        internal ThreadScope Unidentified;
        internal ColorFunction Loadsize;
        internal ThreadScope Command3;
        internal ColorFunction CommandOffset;
        internal ThreadScope CheckMessages;

        /// <summary>
        /// Creates every readonly member. The optional records (Changed, AllAccess, ThreadExecutor,
        /// LabelWidth, Continuous, CopyAborted, StartIndex, IsClosed) and ColorOutLow are left
        /// null, which the rest of the class treats as "default" or "not present".
        /// </summary>
        internal IsNotPartial(ExcelFile OriginalEvent) : base()
        {
            Responses = OriginalEvent;
            RidOfField = new LetFnExpr();
            LoginName = new LeafBitfield();
            ContrastEffect = new ExceptionData();
            LastFlushSize = new LeafBitfield();
            PrefSize = new RenderStatus();
            BlurEffect = new Keystore();
            InvalidClient = BigDecimal.ParseProperty();
            IsInChange = new TheConstructor();
            FactDiscoverer = new TheConstructor();
            YyDgoto = new Projections();
            RemovePrefix = new SoftEncoder();
            AllWarnings = new JsonPosition();
            MaxStage = new ThrowingAction();
            ChildNode = new LeafBitfield();
            WasDragged = new ColorFunction();
            KeepAlive = new List<string>();
            Tracker = new List<string>();
            GrfStateBits = new List<string>();
            Processes = null;
            HoldItemPrompt = new LeafBitfield();
            ParentHost = new LeafBitfield();
            Prepare2 = new LeafBitfield();
            RgbTable = new DateAuto(this);
            ExpandedButton = new LeafBitfield();
            NotEditing = new TokenRegistry();
            LabelInputHist = new SomeClass(MedianData.ServerError, 14);
            WaitTimeout = new SomeClass(MedianData.OriginalMethod, 0);
            ProgramStart = new CookieState();
            AliasKeyword = new LeafBitfield();
            PopCount = new LeafBitfield();
            BlockType = new LeafBitfield();
            FieldNames = new QuitValue();
            FieldReadOnly = new NotInQualifier();
            MinOrbital = new LeafBitfield();
            DefaultMod = null;
            QuotedString = new MemoryResponse();
            // Uses the instance that ScheduleExpire returns when the call succeeds, and otherwise
            // builds an empty one. Either way ArgListAccess is never null after construction,
            // which NewAction relies on.
            if (!TypeInfoSpecs.ScheduleExpire(124226, out ArgListAccess))
                ArgListAccess = new TypeInfoSpecs();
            TmpComment = new BlobContext();
            RecordsCount = new BlobContext();
            HalfBlock = new TextMap();
            AllLower = new ImageService();
            ScreenBlendOp = new TXmlMap();
        }


        internal ExcelFile InitString { get { return Responses; } }
        internal LetFnExpr LoginValidator { get { return RidOfField; } }
        internal LeafBitfield ItemLayouts { get { return LoginName; } }
        internal ExceptionData MethodGroup { get { return ContrastEffect; } }
        internal LeafBitfield IsOneInteger { get { return LastFlushSize; } }
        internal RenderStatus HardwareId { get { return PrefSize; } }
        internal Keystore ExplicitThis { get { return BlurEffect; } }
        internal BigDecimal Initializers { get { return InvalidClient; } }
        internal TheConstructor SubProperty1 { get { return IsInChange; } }
        internal TheConstructor HasConstraints { get { return FactDiscoverer; } }
        internal Projections ThreeSection { get { return YyDgoto; } }
        internal SoftEncoder Scheduler { get { return RemovePrefix; } }
        internal JsonPosition Chrome { get { return AllWarnings; } }
        internal ThrowingAction LockOwners { get { return MaxStage; } }
        internal LeafBitfield FormatVersion { get { return ChildNode; } }
        internal List<string> OwnerEmail { get { return KeepAlive; } }
        internal List<string> OpenMethods { get { return Tracker; } }
       internal List<string> String3 { get { return GrfStateBits; } }
        internal ColorFunction HasStackTrace { get { return WasDragged; } }
        internal string ToolBar { get { return Processes; } set { Processes = value; } }
        internal TXmlMap ProxyUrl { get { return ScreenBlendOp; } }
        internal LeafBitfield CommandText { get { return HoldItemPrompt; } }
        internal LeafBitfield JobName { get { return ParentHost; } }
        internal LeafBitfield CommitStampEnd { get { return Prepare2; } }
        internal TokenRegistry LoadedSchemas { get { return NotEditing; } }
        internal DateAuto VolumeInfo { get { return RgbTable; } }
        internal LeafBitfield RoomType { get { return ExpandedButton; } }
        internal SomeClass StringC { get { return LabelInputHist; } }
        internal SomeClass UserAgent { get { return WaitTimeout; } }
        internal CookieState Addresses { get { return ProgramStart; } }
        internal LeafBitfield BindingCreator { get { return AliasKeyword; } }
        internal LeafBitfield SpacePaths { get { return PopCount; } }
        internal LeafBitfield DefaultSchema { get { return BlockType; } }
        internal QuitValue ArrayProperty { get { return FieldNames; } }
        internal NotInQualifier ResponseFlag { get { return FieldReadOnly; } }
        internal LeafBitfield IsValidCss { get { return MinOrbital; } }
        /// <summary>
        /// Reads through ArgListAccess, which the constructor always sets.
        /// </summary>
        internal TTheme NewAction { get { return ArgListAccess.DownloadUrl; } }

        public CSharp718 LastChangeDate
        {
            get
            {
                return InputDocument;
            }
            set
            {
                InputDocument = value;
            }
        }

        internal bool Important
        {
            get { return AttemptTwice; }
            set { AttemptTwice = value; }
        }

        /// <summary>
        /// Returns HttpGone of the entry at Jobname. FindAndRemove is the matching setter.
        /// </summary>
        internal int InTimeZone(int Jobname)
        {
            return ColorOutLow[Jobname].HttpGone;
            
        }
        
        internal void FindAndRemove(int IsSized, int SkipReason)
        {
            ColorOutLow[IsSized].HttpGone = SkipReason;
        }

        internal string WriteChunk(int PreviousTool)
        {
            return ContrastEffect.IsSprite.TryGetVal(PreviousTool);
        }

        /// <summary>
        /// Converts the new name through LinqDeepGraph.PushFront and then reports the old stored
        /// value together with the converted one to LocalSettings. The old value is read before
        /// MakeExpression overwrites it, so these two lines cannot swap places.
        /// </summary>
        internal void CountDown(int ExitToken, string GrandParent)
        {
            string stringVal = LinqDeepGraph.PushFront(GrandParent);
            ContrastEffect.LocalSettings.TestLessThan(ContrastEffect.IsSprite.TryGetVal(ExitToken), stringVal); 
            ContrastEffect.IsSprite.MakeExpression(ExitToken, stringVal);
        }

        /// <summary>
        /// Stores PageBytes in ConnectionPool of the entry at AppliesTo. RunStep2 reads it back.
        /// </summary>
        internal void ReadEventAsync(int AppliesTo, int PageBytes)
        {
            ColorOutLow[AppliesTo].ConnectionPool = PageBytes;
        }
        
        internal int RunStep2(int CreationTime)
        {
            return ColorOutLow[CreationTime].ConnectionPool;
        }

        /// <summary>
        /// Reads the visibility for the index from IsSprite. RoundingNeeded is the matching setter.
        /// </summary>
        internal TXlsSheetVisible GetTaskWebLink(int FullNames)
        {
            return ContrastEffect.IsSprite.Unregister(FullNames);

        }
        
        internal void RoundingNeeded(int AddinManager, TXlsSheetVisible PageCount)
        {
            ContrastEffect.IsSprite.IsLiteralMatch(AddinManager, PageCount);
        }

        internal int FillColor { get { return ContrastEffect.IsSprite.Changing; } }

        /// <summary>
        /// The methods below index IsSprite directly and do no range check of their own.
        /// </summary>
        internal int DoRound(int LocalName)
        {
            return ContrastEffect.IsSprite[LocalName].MasterName;
        }
        
        internal void AsLine(int IsPointer, long DefaultKey)
        {
            ContrastEffect.IsSprite[IsPointer].ClearOptions(DefaultKey);
        }

        internal string PushPosition(int Brands)
        {
            return ContrastEffect.IsSprite[Brands].Nanoseconds;
        }

        /// <summary>
        /// Masks AllFolders with IsCommitted. If AllFolders holds HideWindow plus a bit outside the
        /// mask, only HideWindow is returned.
        /// </summary>
        internal TSheetWindowOptions UseMockAdapter(int ListItemText)
        {
            return (TSheetWindowOptions)(ColorOutLow[ListItemText].AllFolders & (int)IsCommitted);
        }

        /// <summary>
        /// Keeps only the masked flags from the request and only the unmasked bits already stored,
        /// then joins them. Requested flags outside IsCommitted are dropped, and stored bits
        /// outside it survive the update.
        /// </summary>
        internal void GetFdgRules(int InstanceType, TSheetWindowOptions IncludeOutput)
        {
            TSheetWindowOptions Bits = IncludeOutput & IsCommitted;
            TSheetWindowOptions TabBits = (TSheetWindowOptions)(ColorOutLow[InstanceType].AllFolders & ~(int)IsCommitted);
            ColorOutLow[InstanceType].AllFolders = (int)TabBits | (int)Bits;
        }

        /// <summary>
        /// True while IsClosed exists. Setting false clears both IsClosed and StdOutWriter. Setting
        /// true creates IsClosed only when it is missing. Setting the current value does nothing.
        /// TestMapUInt32 refuses to run while this is true.
        /// </summary>
        internal bool Outputs
        {
            get
            {
                return IsClosed != null;
            }
            set
            {
                if (!value && Outputs)
                {
                    IsClosed = null;
                    StdOutWriter = null;
                    return;
                }
                if (value && !Outputs)
                {
                    IsClosed = new WritePrepares(211, PersonalInfo.ToHttpCall<byte>(), null);
                }
            }
        }

        /// <summary>
        /// Returns an empty string rather than null when no StartIndex is set.
        /// </summary>
        internal string RangeStop
        {
            get
            {
                if (StartIndex == null) { return string.Empty; }
                return StartIndex.Resident;
            }
        }

        /// <summary>
        /// A null or empty string removes StartIndex. When ParentControls is true, the string is
        /// first passed to OpenInput.CreateIsFalse before the new OpenInput is stored.
        /// </summary>
        internal void UpdateRotation(string HttpForbidden, bool ParentControls)
        {
            if (HttpForbidden == null || HttpForbidden.Length == 0)
            {
                StartIndex = null;
                return;
            }
            if (ParentControls)
            {
                OpenInput.CreateIsFalse(HttpForbidden, true);
            }

            StartIndex = new OpenInput(HttpForbidden);
        }



        /// <summary>
        /// Defaults to true when Changed is absent, unlike the flags below, which default to false.
        /// Any setter call, even one that sets the default value, creates Changed, and from then on
        /// it is counted and written on save.
        /// </summary>
        internal bool PressAnyKey
        {
            get
            {
                if (Changed == null) return true;

                return Changed.DateTimeN;
            }
            set
            {
                ParseIndexer();
                Changed.DateTimeN = value;
            }
        }

        /// <summary>
        /// Each of these flags is one TSheetWindowView value inside the shared Changed object, read
        /// with WrapIntoQuotes and written with GetHosting.
        /// </summary>
        internal bool ExampleUrl
        {
            get
            {
                if (Changed == null) return false;

                return Changed.WrapIntoQuotes(TSheetWindowView.Nextpage);
            }
            set
            {
                ParseIndexer();
                Changed.GetHosting(TSheetWindowView.Nextpage, value);
            }
        }

        internal bool ControlWorkQ
        {
            get
            {
                if (Changed == null) return false;

                return Changed.WrapIntoQuotes(TSheetWindowView.CloudAnonAsync);
            }
            set
            {
                ParseIndexer();
                Changed.GetHosting(TSheetWindowView.CloudAnonAsync, value);
            }
        }

        /// <summary>
        /// Returns true as soon as one of the five optional objects exists and has a positive
        /// count. Absent objects are skipped, so with all five null the result is false.
        /// </summary>
        internal bool CheckFloat()
        {
            if (Unidentified != null && Unidentified.WriteCount3 > 0) return true;
            if (Loadsize != null && Loadsize.MatcherNames > 0) return true;
            if (Command3 != null && Command3.WriteCount3 > 0) return true;
            if (CommandOffset != null && CommandOffset.MatcherNames > 0) return true;
            if (CheckMessages != null && CheckMessages.WriteCount3 > 0) return true;

            return false;
        }

        internal bool ProvenancePath
        {
            get
            {
                if (Changed == null) return false;

                return Changed.WrapIntoQuotes(TSheetWindowView.Signers);
            }
            set
            {
                ParseIndexer();
                Changed.GetHosting(TSheetWindowView.Signers, value);
            }
        }

        internal bool MaxLevel
        {
            get
            {
                if (Changed == null) return false;

                return Changed.WrapIntoQuotes(TSheetWindowView.Modifications);
            }
            set
            {
                ParseIndexer();
                Changed.GetHosting(TSheetWindowView.Modifications, value);
            }
        }

        /// <summary>
        /// Returns AuthDialog.TextLayer while Changed is absent.
        /// </summary>
        internal AuthDialog Capped
        {
            get
            {
                if (Changed != null) return Changed.IsOther;

                return AuthDialog.TextLayer;
            }
            set
            {
                ParseIndexer();
                Changed.IsOther = value;
            }
        }

        /// <summary>
        /// Creates Changed on demand. Every setter that writes into Changed calls this first.
        /// </summary>
        private void ParseIndexer()
        {
            if (Changed == null) Changed = new DerivedNew();
        }

         /// <summary>
         /// Passes TestContext to IsTestMethod before handing the index, cast to uint, to
         /// CreateHandler.
         /// </summary>
         internal  void SetRawPosition(int FloatProperty, TypeIcon TestContext)
        {
			ContrastEffect.IsTestMethod(TestContext);
			ContrastEffect.CreateHandler((uint)FloatProperty);
        }

		internal void MakeUrl()
        {
#pragma warning disable 612, 618
            Attempt2 = null;
#pragma warning restore 612, 618
        }

        /// <summary>
        /// A value of -1 means "not set". Any negative value given to the setter removes AllAccess,
        /// so setting -5 and then reading returns -1.
        /// </summary>
        internal int MapValue
        {
            get
            {
                if (AllAccess == null) { return -1; }
                return AllAccess.Recover;
            }
            set
            {
                if (value < 0)
                {
                    AllAccess = null;
                    return;
                }
                if (AllAccess == null) AllAccess = new HoganPipeline();
                AllAccess.Recover = value;
            }
        }

        /// <summary>
        /// Setting false removes ThreadExecutor rather than storing false, so a false value adds
        /// nothing to size or output.
        /// </summary>
        internal bool LastLineNumber
        {
            get
            {
                if (ThreadExecutor == null) return false;

                 return ThreadExecutor.FullJobName;
            }
            set
            {
                if (!value)
                {
                    ThreadExecutor = null;
                    return;
                }

                if (ThreadExecutor == null) ThreadExecutor = new OpenListDialog();
                ThreadExecutor.FullJobName = value;
            }
        }
        internal bool AssertUser
        {
            get { return HasUnread; }
            set { HasUnread = value; }
        }
        internal TFullRecalcOnLoadMode TableMappings
        {
            get { return IterationCount; }
            set { IterationCount = value; }
        }

        /// <summary>
        /// Same pattern as LastLineNumber: false deletes LabelWidth, and true creates it if needed
        /// and stores the value.
        /// </summary>
        internal bool SubValue
        {
            get
            {
                if (LabelWidth == null) return false;

                return LabelWidth.Asserted;
            }
            set
            {
                if (!value)
                {
                    LabelWidth = null;
                    return;
                }

                if (LabelWidth == null) LabelWidth = new LeafArgList();
                LabelWidth.Asserted = value;
            }
        }
        /// <summary>
        /// Inverted default: absent means true. Setting true deletes Continuous, and only a false
        /// value creates it.
        /// </summary>
        internal bool IsGenericTask
        {
            get
            {
                if (Continuous == null) return true;

                return Continuous.CommandSuffix;
            }
            set
            {
                if (value)
                {
                    Continuous = null;
                    return;
                }

                if (Continuous == null) Continuous = new APersistentSet();
                Continuous.CommandSuffix = value;
            }
        }

        /// <summary>
        /// When this object has no CopyAborted of its own, reads go to the fallback
        /// JobKey.Dockable.
        /// </summary>
        internal TUIColor GetMemberValue(int TopLeftPoint)
        {
            return (CopyAborted == null? JobKey.Dockable: CopyAborted).GetInterfaces(TopLeftPoint);
        }

        /// <summary>
        /// An index outside 0..55 returns the caller's AverageRating unchanged, so 56 or -1 gives
        /// back AverageRating. Any other index reads from CopyAborted or the fallback.
        /// </summary>
        internal long FindAnyTeam(int SecondOne, long AverageRating)
        {
            JobKey smObj = (CopyAborted == null? JobKey.Dockable: CopyAborted);
            if (SecondOne < 0 || SecondOne >= 56) return AverageRating;
            return smObj.ResolveUrl(SecondOne);
        }

        /// <summary>
        /// Adds the count of WasDragged, which is always present, to the counts of Loadsize and
        /// CommandOffset when they exist.
        /// </summary>
        internal int CleanupExpired()
        {
            int res = WasDragged.MatcherNames;
            if (Loadsize != null) res += Loadsize.MatcherNames;
            if (CommandOffset != null) res += CommandOffset.MatcherNames;
            return res;
        }

        internal TLabColor FormatSpeed(int CommandLine)
        {
            return (CopyAborted == null ? JobKey.Dockable : CopyAborted).GetVenueAsync(CommandLine);
        }

        /// <summary>
        /// Gets an own instance from JobKey.VisitOtherType before the first write instead of
        /// writing through JobKey.Dockable, which the readers fall back to.
        /// </summary>
        internal void Listen(int IsCancel, TUIColor WrappedProxy)
        {
            if (CopyAborted == null) CopyAborted = JobKey.VisitOtherType();
            CopyAborted.CanConstruct(IsCancel, WrappedProxy);
        }

        internal bool TestLengthOne(TUIColor CharacterClass)
        {
            return (CopyAborted == null ? JobKey.Dockable : CopyAborted).OnUpdate(CharacterClass);
        }

        /// <summary>
        /// Builds a new wrapper around this object on every call.
        /// </summary>
        internal ArraySeq_short CaptureCookies()
        {
            return new ArraySeq_short(this);
        }

        /// <summary>
        /// Builds LastChangeDate from the two TheConstructor collections. GetFakeUrl drops it
        /// again.
        /// </summary>
        internal void SerializeEnum()
        {
            InputDocument = new CSharp718(SubProperty1, HasConstraints);
        }
        internal void GetFakeUrl()
        {
            InputDocument = null;
        }

        #region File Api

        /// <summary>
        /// Registers a TXFExtensionInfo reader with PluralName, reads records, then finishes the
        /// load in a fixed order: optional handoff to LastChangeDate, defaults, LookupVar, index
        /// remapping, reader removal, and finally adoption of ExtentCount.
        /// </summary>
        internal override void FindByCode(EnableAll PluralName, HostLogger ExtentCount)
        {
            TXFExtensionInfo reader = new TXFExtensionInfo();
            PluralName.ParseFile(reader);

            {
                int nextrectype;
                // The record type is read before AsAlpha advances, so the record whose type is 10
                // is itself consumed before the loop stops.
                do
                {
                    nextrectype = PluralName.EmptySelection.Combine;
                    PluralName.AsAlpha(true);
                } while (nextrectype != 10);
            }

            // Hands MainGrid to LastChangeDate only when both reader values match PluralName's,
            // the grid is not empty, and the file version is not Excel2003.
            if (reader.DoMarkTask == PluralName.StatusUtil && reader.Sizeof == PluralName.RemovedRe && reader.MainGrid.Count > 0 && PluralName.GlobalMsgId != TXlsBiffVersion.Excel2003)
            {
                LastChangeDate.CompareField(reader.MainGrid, this);
            }
            Test2142Case2(ExtentCount == null);
            RemovePrefix.LookupVar();
            // Runs after the defaults are in place, so the remapping sees the collections as
            // loaded.
            GetPrimaryKeys();
            // Removes the reader registered at the start of the method.
            PluralName.ParseFile(null);
            if (ExtentCount != null) LabeledLatLngs = ExtentCount;
        }
        #endregion

        #region Save
        /// <summary>
        /// Adds one slot at the end. The first call creates a one-slot array. Array.Resize copies
        /// the existing entries, and the new slot is null until SubscribeToAll fills it.
        /// </summary>
        public void FromObjectGuid()
        {
            if (ColorOutLow == null)
            {
                ColorOutLow = new RuntimeOS[1];
                return;
            }
            Array.Resize(ref ColorOutLow, ColorOutLow.Length + 1);
        }

        /// <summary>
        /// Grows the array and puts a fresh RuntimeOS in the new last slot.
        /// </summary>
        public void SubscribeToAll()
        {
            FromObjectGuid();
            ColorOutLow[ColorOutLow.Length - 1] = new RuntimeOS();
        }

        /// <summary>
        /// Removes the entry at DuplicateLayer. An empty array or an index outside 0..Length-1 is
        /// ignored.
        /// </summary>
        public void NewString(int DuplicateLayer)
        {
            if (ColorOutLow == null || ColorOutLow.Length == 0) return;
            if (DuplicateLayer < 0 || DuplicateLayer >= ColorOutLow.Length) return;

            // Removing the last entry only needs a shrinking Resize.
            if (DuplicateLayer == ColorOutLow.Length - 1)
            {
                Array.Resize(ref ColorOutLow, ColorOutLow.Length - 1);
                return;
            }

            // Otherwise copies every other entry in order. For length 4 and index 1, Tmp gets the
            // old entries 0, 2 and 3.
            RuntimeOS[] Tmp = new RuntimeOS[ColorOutLow.Length - 1];
            int j = 0;
            for (int i = 0; i < ColorOutLow.Length; i++)
            {
                if (i == DuplicateLayer) continue;
                Tmp[j] = ColorOutLow[i];
                j++;
            }
            ColorOutLow = Tmp;
        }


        /// <summary>
        /// Fills in whatever the load left missing. PostJson and RemoveMapFor throw
        /// ErrSectionNotLoaded while LabeledLatLngs or CanShutdown is null, so this must have run
        /// before saving. ColorOutLow gets one entry so the save loops have something to visit.
        /// </summary>
        public void Test2142Case2(bool Throttle)
        {
            if (Throttle && LabeledLatLngs == null)
                LabeledLatLngs = HostLogger.GetHasValue(4, -1);

            if (CanShutdown == null) CanShutdown = new AzureAdOptions(); 
            if (ColorOutLow == null)
            {
                ColorOutLow = new RuntimeOS[1];
                ColorOutLow[0] = new RuntimeOS();
            }

            HasConstraints.TestOkOne(this);
            SubProperty1.WithTypeName(Scheduler, this);
            // Adds one entry built from a new TFlxFont only when ExplicitThis is still empty, so
            // repeated calls add at most one.
            if (ExplicitThis.Changing == 0)
            {
                ExplicitThis.TestMapByte(new CommandBuilder(new TFlxFont(), false));
            }
        }

        /// <summary>
        /// Remaps the indexes held in both TheConstructor collections.
        /// </summary>
        internal void GetPrimaryKeys()
        {
            AwaitInForEach(HasConstraints);
            AwaitInForEach(SubProperty1);
        }

        /// <summary>
        /// For each entry, passes ListItemText through ArrayProperty.Adjust and ContentPreview
        /// through ResponseFlag.GetBlock. Only when at least one value changes are both written,
        /// through SetFieldProps and a lambda, so unchanged entries are never touched.
        /// </summary>
        private void AwaitInForEach(TheConstructor IndentBlocks)
        {
            {
                for (int Local_i = 0; Local_i < IndentBlocks.Changing; Local_i++)
                {
                    bool NeedsUpdate = false;

                    int Local_bid = ArrayProperty.Adjust(IndentBlocks[Local_i].ListItemText);
                    if (Local_bid != IndentBlocks[Local_i].ListItemText)
                    {
                        NeedsUpdate = true;
                    }

                    int Local_pid = ResponseFlag.GetBlock(IndentBlocks[Local_i].ContentPreview);
                    if (Local_pid != IndentBlocks[Local_i].ContentPreview)
                    {
                        NeedsUpdate = true;
                    }
                    if (NeedsUpdate)
                    {
                        IndentBlocks.SetFieldProps(Local_i, () =>
                        {
                            IndentBlocks[Local_i].ListItemText = Local_bid;
                            IndentBlocks[Local_i].ContentPreview = Local_pid;
                        });
                    }
                }
            }
        }
        #endregion
        #region CanConstruct Info
        /// <summary>
        /// Sums the sizes of all entries. A null array or a null entry adds 0.
        /// </summary>
        private int GuessType(Shortie[] ResponseType)
        {
            if (ResponseType == null) return 0;
            int Result = 0;

            foreach (Shortie Item in ResponseType)
            {
                Result += ParameterDesc(Item);
            }

            return Result;
        }


        /// <summary>
        /// Size of one optional record. Null counts 0, which is why absent optional records cost
        /// nothing.
        /// </summary>
        private int ParameterDesc(Shortie TrackingNumber)
        {
            if (TrackingNumber == null) return 0;
            return TrackingNumber.WhenLoop();
        }

        /// <summary>
        /// Unlike ParameterDesc, an absent record still counts 8, matching what
        /// ftaCollect.Passivate writes for Attempt2 in PostJson.
        /// </summary>
        private int CreateWithTag(Shortie FontHeight)
        {
            if (FontHeight == null) return 8;
            return FontHeight.WhenLoop();
        }

        /// <summary>
        /// Totals the size of everything PostJson writes, term by term in the same order. A
        /// negative IsListCreated means the whole workbook: it includes CodeFor, every ColorOutLow
        /// entry, EnumTypeSpecs plus CommitStampEnd, and the two SomeClass records. A non-negative
        /// value gives one sheet's size instead, with ToGdkPoint for that index. Any change here
        /// needs the matching change in PostJson.
        /// </summary>
        internal long NotAsync(GROUP_AFFINITY Int64N, bool IsSorted, int IsListCreated)
        {
            // The recalculation-version part, worked out the same way GetNegotiator decides what
            // to write.
            int SeverityInt = FindCombiner();

            // For a single sheet, one new empty RuntimeOS is counted instead of the stored entries,
            // as PostJson writes.
            long tot =
                LoginValidator.PostProcess()
                + Int64N.UpdateNotebook()
                + BsonBinaryData.UnloadModule(Important)
                + ParameterDesc(SizeElement)
                + LoginName.AddedItems
                + XunitHelper.SetPEBytes()
                + ParameterDesc(HEADER)
                + (IsListCreated < 0 ? ContrastEffect.CodeFor()  : 0)
                + ParameterDesc(SetNavigator(IsClosed))
                + ParameterDesc(SetNavigator(StdOutWriter))
                + ParameterDesc(StartIndex)
                + LastFlushSize.AddedItems
                + ParameterDesc(BtnClose)
                + PrefSize.IncludeType()
                + (IsListCreated < 0 ? GuessType(ColorOutLow) : ParameterDesc(new RuntimeOS()))
                + IntHashTable.ResetContents()
                + ExistingArrays.SessionCulture()
                + IntHashTable.ResetContents()
                + IntHashTable.ResetContents()
                + IntHashTable.ResetContents()
                + ParameterDesc(Changed)
                + ExplicitThis.AddedItems
                + Initializers.SortFly
                + SubProperty1.ValidateTypes(this, HasConstraints)
                + ThreeSection.AddedItems
                + Scheduler.AddedItems
#pragma warning disable 612, 618
                + Chrome.AddedItems
#pragma warning restore 612, 618
                + ParameterDesc(CopyAborted)
                + ParameterDesc(LastRealChar)
                + FormatVersion.AddedItems
                + CommandText.AddedItems
                + JobName.AddedItems
                + IntHashTable.ResetContents()
                + (IsListCreated < 0 ? ContrastEffect.EnumTypeSpecs() + CommitStampEnd.AddedItems : ContrastEffect.ToGdkPoint(IsListCreated))
                + ParameterDesc(AllAccess)
                + ParameterDesc(ThreadExecutor)
                + CreateWithTag(Attempt2)
                + NotEditing.EmitContainer()
                + RgbTable.AddedItems
                + RoomType.AddedItems
                + SeverityInt
                + (IsListCreated < 0 ? LabelInputHist.UnsafeError(InitString) + WaitTimeout.UnsafeError(InitString) : 0)
                + ProgramStart.GetNextToken(IsSorted)
                + BindingCreator.AddedItems
                + ParameterDesc(DumpResponse2)
                + ParameterDesc(MediaTypeKey)
                + SpacePaths.AddedItems
                + DefaultSchema.AddedItems
                + ParameterDesc(ArgListAccess)
                + ParameterDesc(LabelWidth)
                + ParameterDesc(Continuous)
                + ParameterDesc(GenericFailure)
                + MinOrbital.AddedItems;


            return tot;
        }
        /// <summary>
        /// Version 0 adds nothing. SameAsInputFile counts the stored SearchMode, or 0 when absent.
        /// Any other version counts a fixed 12, matching the record that GetNegotiator builds for
        /// it.
        /// </summary>
        private int FindCombiner()
        {
            switch (InitString.RecalcVersion)
            {
                case 0:
                    return 0;
                case TRecalcVersion.SameAsInputFile:
                    return ParameterDesc(SearchMode);
                default:
                    return 12;
            }
        }

        /// <summary>
        /// Whole-workbook size: the base size plus NotAsync with -1.
        /// </summary>
        internal override long GetFlags(GROUP_AFFINITY QueryUrl, bool SubName)
        {
            return base.GetFlags(QueryUrl, SubName) + NotAsync(QueryUrl, SubName, -1);
        }

        /// <summary>
        /// IsReusable is passed through as the sheet index, so a negative value still gives the
        /// whole-workbook total.
        /// </summary>
        internal override long GetContents(int IsReusable, TXlsCellRange HasNestedTypes, GROUP_AFFINITY CorModule2, bool TheProperty)
        {
            return base.GetContents(IsReusable, HasNestedTypes, CorModule2, TheProperty) + NotAsync(CorModule2, TheProperty, IsReusable);
        }

        /// <summary>
        /// Write-side counterpart of FindCombiner. Version 0 writes nothing. SameAsInputFile writes
        /// the stored SearchMode. Any other version writes a new record built by
        /// NLogApiMerger.AddRelease for that version.
        /// </summary>
        private static void GetNegotiator(TRecalcVersion EffectiveName, NLogApiMerger BestPhoto, PlainStylizer HasYield, ProdTypeB MaxRecursions, InsertMarker ImagePathName)
        {
            switch (EffectiveName)
            {
                case 0:
                    break;
                case TRecalcVersion.SameAsInputFile:
                    ImagePathName.SetFloatMode(BestPhoto);
                    break;
                default:
                    NLogApiMerger.AddRelease(HasYield, MaxRecursions, EffectiveName);
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Writes every record in the order NotAsync counts them. It first throws if LabeledLatLngs
        /// or CanShutdown is missing, and these two are written first and last. A negative
        /// ExpandedIcon writes the whole workbook; otherwise only the parts for that sheet are
        /// written.
        /// </summary>
        private void PostJson(PlainStylizer ConversationId, ProdTypeB IsInReplace, int ExpandedIcon)
        {
            if (LabeledLatLngs == null || CanShutdown == null) XlsMessages.ThrowException(XlsErr.ErrSectionNotLoaded);
            LabeledLatLngs.GetIdAsync(ConversationId, IsInReplace, 0);
            LoginValidator.FixtureSetUp(ConversationId, IsInReplace);
            // When NullableDate.Minimized is set, writes its TestPoint2D data with its own length.
            if (ConversationId.NullableDate.Minimized != null)
            {
                var di = ConversationId.NullableDate.Minimized.TestPoint2D();
                ConversationId.ClearSkip(di, di.Length);
            }
            if (Important)
                BsonBinaryData.IsAddEvent(ConversationId);
            LoginValidator.BuildKey(ConversationId, IsInReplace);
            InsertMarker ftaCollect = new InsertMarker(ConversationId, IsInReplace);
            ftaCollect.SetFloatMode(SizeElement);
            LoginName.GetBitmap(ConversationId, IsInReplace, 0);
            XunitHelper.TryWriteLock(ConversationId);
            ftaCollect.SetFloatMode(HEADER);
            if (ExpandedIcon < 0)
            {
                ContrastEffect.ExpandMacro(ConversationId);
            }
            // SetNavigator drops IsClosed and StdOutWriter when Responses.GeoSpatial() is true.
            // NotAsync uses the same filter, so size and output agree.
            ftaCollect.SetFloatMode(SetNavigator(IsClosed));
            ftaCollect.SetFloatMode(SetNavigator(StdOutWriter));
            ftaCollect.SetFloatMode(StartIndex);
            LastFlushSize.GetBitmap(ConversationId, IsInReplace, 0);
            ftaCollect.SetFloatMode(BtnClose);
            PrefSize.OnInlineInt64(ConversationId, IsInReplace);

            // The whole workbook writes every ColorOutLow entry. A single sheet writes one fresh
            // RuntimeOS, which matches the one that NotAsync counts.
            if (ExpandedIcon < 0)
            {
                foreach (RuntimeOS Body in ColorOutLow)
                {
                    ftaCollect.SetFloatMode(Body);
                }
            }
            else
            {
                RuntimeOS SheetId = new RuntimeOS();
                ftaCollect.SetFloatMode(SheetId);
            }
            TTableTotalsFunction.SetupTextBox(ConversationId, Digested);
            SyntaxError.CultureService(ConversationId, DesaturateOp);
            Entity2.ClearPages(ConversationId, Route);
            DestinationBar.SaveSession(ConversationId, LogicalChild);
            OpenIdTextBox.InternalCreate(ConversationId, LastPunct);
            ftaCollect.SetFloatMode(Changed);
            ExplicitThis.GetBitmap(ConversationId, IsInReplace, 0);
            Initializers.GetBitmap(ConversationId, IsInReplace, 0);
            // IsInReplace is passed by ref, so every later call in this method uses the value
            // SkipAndTake leaves in it.
            SubProperty1.SkipAndTake(ConversationId, ref IsInReplace, HasConstraints);
            ThreeSection.GetBitmap(ConversationId, IsInReplace, 0);
            Scheduler.GetBitmap(ConversationId, IsInReplace, 0);
#pragma warning disable 612, 618
            Chrome.GetBitmap(ConversationId, IsInReplace, 0);
#pragma warning restore 612, 618
            ftaCollect.SetFloatMode(CopyAborted);
            ftaCollect.SetFloatMode(LastRealChar);
            FormatVersion.GetBitmap(ConversationId, IsInReplace, 0);
            CommandText.GetBitmap(ConversationId, IsInReplace, 0);
            JobName.GetBitmap(ConversationId, IsInReplace, 0);
            TypeConvertKey.TestSecond(ConversationId, IdName);
            if (ExpandedIcon < 0)
            {
                ContrastEffect.CacheInMemory(ConversationId, IsInReplace);
                CommitStampEnd.GetBitmap(ConversationId, IsInReplace, 0);
            }
            else
            {
                ContrastEffect.DoRead(ConversationId, IsInReplace, ExpandedIcon);
            }

            ftaCollect.SetFloatMode(AllAccess);
            ftaCollect.SetFloatMode(ThreadExecutor);
            // Passivate is used for Attempt2, so an absent record still writes what CreateWithTag
            // counted.
            ftaCollect.Passivate(Attempt2);

            NotEditing.GetEmbedLevel(ConversationId, IsInReplace);
            RgbTable.GetBitmap(ConversationId, IsInReplace, 0);
            RoomType.GetBitmap(ConversationId, IsInReplace, 0);
            // Writes the recalculation-version record as chosen by the file's RecalcVersion.
            GetNegotiator(InitString.RecalcVersion, SearchMode, ConversationId, IsInReplace, ftaCollect);
            if (ExpandedIcon < 0)
            {
                LabelInputHist.IsCoreTable(ConversationId, IsInReplace);
                WaitTimeout.IsCoreTable(ConversationId, IsInReplace);
            }
            ProgramStart.GetRanges(ConversationId, IsInReplace);
            BindingCreator.GetBitmap(ConversationId, IsInReplace, 0);

            ftaCollect.SetFloatMode(DumpResponse2);
            ftaCollect.SetFloatMode(MediaTypeKey);
            SpacePaths.GetBitmap(ConversationId, IsInReplace, 0);
            DefaultSchema.GetBitmap(ConversationId, IsInReplace, 0);
            ArgListAccess.GetIdAsync(ConversationId, IsInReplace, 0);
            ftaCollect.SetFloatMode(LabelWidth);
            ftaCollect.SetFloatMode(Continuous);
            ftaCollect.SetFloatMode(GenericFailure);
            MinOrbital.GetBitmap(ConversationId, IsInReplace, 0);
            CanShutdown.GetIdAsync(ConversationId, IsInReplace, 0);
        }

        /// <summary>
        /// Returns null, which makes the record count 0 and be skipped, when Responses.GeoSpatial()
        /// is true. Otherwise returns the record unchanged.
        /// </summary>
        private Shortie SetNavigator(Shortie CancelCommand)
        {
            if (Responses.GeoSpatial()) return null;
            return CancelCommand;
        }

        /// <summary>
        /// Whole-workbook write, matching GetFlags.
        /// </summary>
        internal override void ItemEqual3(PlainStylizer MINUTES, ProdTypeB NextCommandId)
        {
            PostJson(MINUTES, NextCommandId, -1);
        }


        /// <summary>
        /// Writes only the sheet given by HttpConflict, or the whole workbook when it is negative,
        /// matching GetContents.
        /// </summary>
        internal override void GetServer(PlainStylizer ModifierToken, ProdTypeB FidOrder, int HttpConflict, TXlsCellRange Counter9)
        {
            PostJson(ModifierToken, FidOrder, HttpConflict);
        }

        

        /// <summary>
        /// Applies the same ResetContext or LogData pass to LabeledLatLngs, each ColorOutLow entry,
        /// the format-related collections, ContrastEffect, RgbTable and CanShutdown. Unlike
        /// PostJson, null entries in ColorOutLow are skipped here.
        /// </summary>
        internal override void RemoveMapFor(BlobHeapBuffer DoIndent, MyArray Manufacture)
        {
            if (LabeledLatLngs == null || CanShutdown == null) XlsMessages.ThrowException(XlsErr.ErrSectionNotLoaded);
            LabeledLatLngs.ResetContext(DoIndent, 0, Manufacture);
            foreach (RuntimeOS Body in ColorOutLow)
            {
                if (Body != null) Body.ResetContext(DoIndent, 0, Manufacture); 
            }
            ExplicitThis.LogData(DoIndent, 0, Manufacture);
            Initializers.LogData(DoIndent, 0, Manufacture);
            HasConstraints.LogData(DoIndent, 0, Manufacture);
            ContrastEffect.GetAdapters(DoIndent, Manufacture);
            RgbTable.LogData(DoIndent, 0, Manufacture);
            CanShutdown.ResetContext(DoIndent, 0, Manufacture);
        }

        /// <summary>
        /// Sends the same range and offsets to RgbTable, WasDragged, and to Loadsize and
        /// CommandOffset when they exist. The range is rebuilt with ReadFileRecord for each call.
        /// </summary>
        internal void ExistsAsync(TXlsCellRange NullTwo, TFlxInsertMode SourceContext, int MessageCounter, int LocationImage, int EmptyContent, int IsByReference, MvxImageCache IsBase)
        {
            RgbTable.SetKeyColumn(NullTwo.ReadFileRecord(MessageCounter, LocationImage, SourceContext), EmptyContent, IsByReference, IsBase); 
            WasDragged.IsUnbound(NullTwo.ReadFileRecord(MessageCounter, LocationImage, SourceContext), EmptyContent, IsByReference, IsBase); 
            if (Loadsize != null) Loadsize.IsUnbound(NullTwo.ReadFileRecord(MessageCounter, LocationImage, SourceContext), EmptyContent, IsByReference, IsBase); 
            if (CommandOffset != null) CommandOffset.IsUnbound(NullTwo.ReadFileRecord(MessageCounter, LocationImage, SourceContext), EmptyContent, IsByReference, IsBase); 
        }

        /// <summary>
        /// Same fan-out with both offsets negated, so 3 and 2 arrive as -3 and -2. The checked
        /// negation throws OverflowException for int.MinValue.
        /// </summary>
        internal void ProcessOne(TXlsCellRange IsInternal, int ResolvedLinkTo, int BigNumber, MvxImageCache ReflectionName)
        {
            RgbTable.SetKeyColumn(IsInternal, checked(0 - ResolvedLinkTo), checked(0 - BigNumber), ReflectionName); 
            WasDragged.IsUnbound(IsInternal, checked(0 - ResolvedLinkTo), checked(0 - BigNumber), ReflectionName); 
            if (Loadsize != null) Loadsize.IsUnbound(IsInternal, checked(0 - ResolvedLinkTo), checked(0 - BigNumber), ReflectionName); 
            if (CommandOffset != null) CommandOffset.IsUnbound(IsInternal, checked(0 - ResolvedLinkTo), checked(0 - BigNumber), ReflectionName); 
        }

        /// <summary>
        /// Same fan-out pattern: RgbTable gets BoolToInt, and the ColorFunction objects get
        /// CreatePrepared.
        /// </summary>
        internal void ShowUsage(TXlsCellRange MaxDocuments, int RunProjections, int AcceptWildcard, MvxImageCache DesiredValue)
        {
            RgbTable.BoolToInt(MaxDocuments, RunProjections, AcceptWildcard, DesiredValue); 
            WasDragged.CreatePrepared(MaxDocuments, RunProjections, AcceptWildcard, DesiredValue); 
            if (Loadsize != null) Loadsize.CreatePrepared(MaxDocuments, RunProjections, AcceptWildcard, DesiredValue); 
            if (CommandOffset != null) CommandOffset.CreatePrepared(MaxDocuments, RunProjections, AcceptWildcard, DesiredValue); 
        }

        /// <summary>
        /// Passes the old and new strings to RgbTable and to each ColorFunction that is present.
        /// </summary>
        internal void CheckedHandler(string MobilePhone, string Street2)
        {
            RgbTable.AssertPaused(MobilePhone, Street2); 
            WasDragged.OnStartAsync(MobilePhone, Street2);
            if (Loadsize != null) Loadsize.OnStartAsync(MobilePhone, Street2);
            if (CommandOffset != null) CommandOffset.OnStartAsync(MobilePhone, Street2);
        }

        /// <summary>
        /// Throws while Outputs is true. Otherwise calls CustomMarshal1 Classification times,
        /// always with the same Protection index, then reports a negative count to NotEditing. For
        /// Classification 2 that is two calls and KeyDown2(Protection, -2).
        /// </summary>
        internal void TestMapUInt32(int Protection, int Classification, VenuePage NumPages)
        {
            if (Outputs) XlsMessages.ThrowException(XlsErr.ErrCantDeleteSheetWithMacros);
            
            for (int i = 0; i < Classification; i++)
            {
                ContrastEffect.CustomMarshal1(Protection); 
            }
            NotEditing.KeyDown2(Protection, 0 - Classification);
            RgbTable.ToName(Protection, Classification, NumPages); 
        }

        /// <summary>
        /// Same fan-out pattern as the methods above, through HasStackTrace, which returns
        /// WasDragged.
        /// </summary>
        internal void EmptyIsNull(int KeystoreName, int WorkersHandler, GcStats CatchToken)
        {
            RgbTable.SetNewModifier(KeystoreName, WorkersHandler, CatchToken); 
            HasStackTrace.WriteMinKey(KeystoreName, WorkersHandler, CatchToken); 
            if (Loadsize != null) Loadsize.WriteMinKey(KeystoreName, WorkersHandler, CatchToken); 
            if (CommandOffset != null) CommandOffset.WriteMinKey(KeystoreName, WorkersHandler, CatchToken); 
        }

        /// <summary>
        /// Mirror of TestMapUInt32. OnNewLine runs for the consecutive indexes UserID to
        /// UserID+Verifier-1, then KeyDown2 gets the positive count. UserID 5 and Verifier 3 give
        /// indexes 5, 6 and 7 and KeyDown2(5, 3).
        /// </summary>
        internal void FormatTimeSpan(int UserID, int RemoveDevices, string Runner, int Verifier, OffOnConverter SelectedText)
        {
            for (int i = 0; i < Verifier; i++)
            {
                ContrastEffect.OnNewLine(UserID + i, RemoveDevices, Runner); 
            }
            NotEditing.KeyDown2(UserID, Verifier); 
        }


        #region CanConstruct Info
        /// <summary>
        /// Takes over the state of DataTokens by assigning its members to this object's fields. The
        /// count for TestLengthTwo is taken from ExplicitThis before CheckRecords merges the other
        /// instance's entries, so those two lines must stay in this order.
        /// </summary>
        internal void AtomHexDigit(IsNotPartial DataTokens)
        {
            LabeledLatLngs = DataTokens.LabeledLatLngs;
            ProgramStart = DataTokens.ProgramStart;
            NotEditing = DataTokens.NotEditing;
            ContrastEffect = DataTokens.ContrastEffect;
            HasConstraints.TestLengthTwo(DataTokens.HasConstraints, checked(ExplicitThis.Changing - 1), this, DataTokens);
            BlurEffect.CheckRecords(DataTokens.ExplicitThis);
            RgbTable = DataTokens.RgbTable;
            ColorOutLow = DataTokens.ColorOutLow;
            SizeElement = DataTokens.SizeElement;
            Attempt2 = DataTokens.Attempt2;
        }

        #endregion

        /// <summary>
        /// Always stores a format with IsStyle set. When it is not set, the method works on a
        /// clone, so the caller's object stays unchanged. An existing name found by
        /// Scheduler.FileCopy replaces the entry at that index and updates HasConstraints.
        /// Otherwise the format is appended: with 5 entries, the new one gets index 5.
        /// </summary>
        internal int GetTPForType(TFlxFormat IsPrimary, string IsFixed)
        {
            if (!IsPrimary.IsStyle)
            {
                IsPrimary = (TFlxFormat)IsPrimary.Clone();
                IsPrimary.IsStyle = true;
            }

            int sPos = Scheduler.FileCopy(IsFixed);
            if (sPos >= 0 && sPos < SubProperty1.Changing)
            {
                // The second argument is true only for the entry at index 0.
                EnumSpec fm = new EnumSpec(IsPrimary, sPos == 0, this, false);
                SubProperty1[sPos] = fm;
                HasConstraints.ForAccessToken(sPos, fm, false);

                return sPos;
            }

            EnumSpec fmoth = new EnumSpec(IsPrimary, false, this, false);
            SubProperty1.TestMapByte(fmoth);
            return SubProperty1.Changing - 1;
        }

        /// <summary>
        /// An index outside the collection falls back to entry 0. ApplyFunction does the same on
        /// HasConstraints.
        /// </summary>
        internal TFlxFormat Accessors(int NewRangeStart)
        {
            if (NewRangeStart < 0 || NewRangeStart >= SubProperty1.Changing) NewRangeStart = 0;
            return SubProperty1[NewRangeStart].ReadStartArray(Scheduler, ExplicitThis, Initializers, ArrayProperty, ResponseFlag);
        }

        internal TFlxFormat ApplyFunction(int CompletionText)
        {
            if (CompletionText < 0 || CompletionText >= HasConstraints.Changing) CompletionText = 0;
            return HasConstraints[CompletionText].ReadStartArray(Scheduler, ExplicitThis, Initializers, ArrayProperty, ResponseFlag);
        }
        /// <summary>
        /// The field is passed by ref so that CtorNullType can create or replace it. TestFloat,
        /// IsEmptyColor and ReadToken do the same for the fields that CheckFloat inspects.
        /// </summary>
        internal void GetLCID(Customer BackingField)
        {
            ThreadScope.CtorNullType(ref DefaultMod, BackingField);
        }

        internal void MakeReadOnly()
        {
            WaitTimeout.NullNotInEnum();
            LabelInputHist.NullNotInEnum();
        }

        internal void TestFloat(Customer HasResources)
        {
            ThreadScope.CtorNullType(ref Unidentified, HasResources);
        }
        internal void IsEmptyColor(Customer RegexType)
        {
            ThreadScope.CtorNullType(ref Command3, RegexType);
        }

        internal void ReadToken(Customer SmartInterior)
        {
            ThreadScope.CtorNullType(ref CheckMessages, SmartInterior);
        }


        /// <summary>
        /// Finds the entry named "Normal" and falls back to index 0 when it is missing. Its
        /// PendingInvite, or 0 when SubProperty1 is empty, selects the font from ExplicitThis.
        /// </summary>
        public TFlxFont GetRequestNull()
        {
            int Index = Scheduler.FileCopy("Normal");
            if (Index < 0 || Index >= SubProperty1.Changing) Index = 0;
            int xfId = SubProperty1.Changing == 0 ? 0 : SubProperty1[Index].PendingInvite;
            return ExplicitThis.GetFont(xfId);
        }

        /// <summary>
        /// The first pass rewrites the token lists of all entries that have one, and it finishes
        /// before the second pass calls PutAll on any entry whose NotNullOne passes WithOverrides.
        /// Both passes run from the last index down to 0.
        /// </summary>
        public void Report2(VenuePage ConnectTimeout)
        {
            for (int i = VolumeInfo.Changing - 1; i >= 0; i--)
            {
                if (VolumeInfo[i].MatchDocument != null) IsSubtypeOf(VolumeInfo[i]);
            }

            for (int i = VolumeInfo.Changing - 1; i >= 0; i--)
            {
                if (WithOverrides(VolumeInfo[i].NotNullOne)) VolumeInfo.PutAll(i, ConnectTimeout);
            }
        }

        /// <summary>
        /// Rewrites the token list of one entry. Each NLogger token whose Chunk3 refers to an entry
        /// passing WithOverrides is replaced by copies of that entry's tokens. For example, [A, R,
        /// B], where R refers to an entry holding [X, Y], becomes [A, X, Y, B]. MatchDocument is
        /// replaced only when at least one such replacement happened.
        /// </summary>
        private void IsSubtypeOf(FakeProducer HoistedThis)
        {
            List<NotFound> Tokens = null;

            for (int i = 0; i < HoistedThis.MatchDocument.PostComments; i++)
            {
                NLogger lrv = HoistedThis.MatchDocument.Equality2(i) as NLogger;
                // Chunk3 counts from 1, so the value 1 refers to VolumeInfo[0]; 0 and values above
                // Changing are not expanded.
                if (lrv != null && lrv.Chunk3 > 0 && lrv.Chunk3 <= VolumeInfo.Changing)
                {
                    if (WithOverrides(VolumeInfo[lrv.Chunk3 - 1].NotNullOne))
                    {
                        // Tokens is created at the first replacement and back-filled with copies
                        // of tokens 0..i-1. Until then, tokens are not copied at all.
                        if (Tokens == null)
                        {
                            Tokens = new List<NotFound>();
                            for (int j = 0; j < i; j++)
                            {
                                Tokens.Add(HoistedThis.MatchDocument.Equality2(j).DefineParam());
                            }
                        }

                        for (int j = 0; j < VolumeInfo[lrv.Chunk3 - 1].MatchDocument.PostComments; j++)
                        {
                            Tokens.Add(VolumeInfo[lrv.Chunk3 - 1].MatchDocument.Equality2(j).DefineParam());
                        }
                    }
                    else if (Tokens != null)
                    {
                        Tokens.Add(lrv.DefineParam());
                    }
                }
                else if (Tokens != null)
                {
                    Tokens.Add(HoistedThis.MatchDocument.Equality2(i).DefineParam());
                }
            }
            if (Tokens != null) HoistedThis.MatchDocument = new ChangePassword(Tokens.ToArray());
        }

        /// <summary>
        /// True only for a string longer than one character whose first character has code 1.
        /// </summary>
        private bool WithOverrides(string RBracketToken)
        {
            return RBracketToken != null && RBracketToken.Length > 1 && RBracketToken[0] == 1;
        }
    }
}
