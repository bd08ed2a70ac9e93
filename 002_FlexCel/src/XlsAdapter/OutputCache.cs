/*
 * Holds the record collections of one sheet as fields and exposes the operations that read, write,
 * clone and edit them. The constructor creates the collections, and CCFormat controls which ones
 * are created. Cloning goes VerifyName → TestPushAll → FindConverter (a subclass factory) →
 * InitHash, which copies every field through its own copy method under a shared CreateBug context
 * and then calls the AddBorder hook. Loading runs AreCompatible, then BuildCookie/ReadStringInfo
 * to fill defaults. Saving runs SessionCulture, and PrepareRequest sums the size using the same
 * per-sheet-type branches. GenderRow holds one LeafDimArray per entry of the owner's ValuesSet,
 * and many members index it directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FlexCel.Core;
using System.IO;
using FlexCel.XlsAdapter;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Contains the data of a sheet.
    /// </summary>
    internal abstract class OutputCache : DocProto
    {
        /// <summary>
        /// Owning Model4 passed to the constructor. Its ValuesSet length sets how many GenderRow
        /// entries exist, its Bounds store the internal filter name, and several collections are
        /// built from its members.
        /// </summary>
        [WeakRef]
        internal Model4 CurLineEnd;
        /// <summary>
        /// Set once in the constructor. DoubleValue passes it to FindConverter so the rebuilt
        /// object keeps the same Guid, while TestPushAll and LinkedResource give their copies
        /// Guid.NewGuid().
        /// </summary>
        internal readonly System.Guid Associate;

        #region Codec
        /// <summary>
        /// Created only when CCFormat is false. It is passed into ClusterDnsEnv, backs WindowIsOpen
        /// and Poweroutput through CommitId, and receives the whole-row and whole-column shifts in
        /// GetUndoStack and NullableCasts.
        /// </summary>
        internal ServiceSuspend AbStreams;
        /// <summary>
        /// Created only when CCFormat is false. MyProperty, EncryptedKey, UploadScript, SomeField1
        /// and ILRanges all read and write through it and its PackageIds, and AddBody returns it
        /// for Guid.Empty.
        /// </summary>
        internal LongParser FnDo1;
        /// <summary>
        /// Never created by the constructor, so it may stay null. SessionCulture and PrepareRequest
        /// skip it when it is null and for Dialog sheets.
        /// </summary>
        internal ReduceProduct ReferenceId;
        internal LeafCmplx128 FoldManager;
        /// <summary>
        /// Created only when CCFormat is false. Ancestors and InsertEntity keep the protection
        /// flags in its AdalCachePaths, TrafficDelay, ReferenceRef and Friction members, and Dialog
        /// sheets write it with OAuthPrompt/SendOk instead of TestInt64Shell/Test1Key.
        /// </summary>
        internal ColorJob Execute;
        #endregion

        #region Threading
        /// <summary>
        /// Created for every sheet kind unless both constructor flags are true. Per-index
        /// ModuleKind entries are looked up with AssertPaused and stored with TryDeleteTopic, and
        /// LoginButton.UserUrl is the fallback value those lookups return.
        /// </summary>
        internal AbortException LoginButton;
        internal WriteDelegate GmailEventData;
        /// <summary>
        /// BaseDictionary.StateBlocked.OpenIdLogin1 marks the stored filter range: -1 means none,
        /// and otherwise it holds the filter's column count (see TestAscending1, DumpSummary and
        /// DwordMod).
        /// </summary>
        internal SimpleService BaseDictionary;
        /// <summary>
        /// Never created by the constructor. InitHash copies it only on the full clone path, when
        /// HttpsRequired is true.
        /// </summary>
        internal TOle2Header CurrentAwaiter;
        /// <summary>
        /// Built from the owner, LoginButton and AbStreams. It acts as a list of lists: Advanced is
        /// the outer count, ClusterDnsEnv[i] has Count entries, and GetReport(i).FindStore gives
        /// per-index settings.
        /// </summary>
        internal XrdsPublisher ClusterDnsEnv;
        /// <summary>
        /// SendSignal and Preferred are both StackFieldExpr but are built from different owner
        /// members, different MvxApplication values and 0 versus 14. InitHash rebuilds each with
        /// the same arguments before copying into it.
        /// </summary>
        internal StackFieldExpr SendSignal;
        internal StackFieldExpr Preferred;
        /// <summary>
        /// Indexed twice, as TabPage2[a][b], in HandleOrderBy to reach a cell's comment record.
        /// </summary>
        internal UshortParser TabPage2;
        internal TableExecutor LogicalNot;
        #endregion

        internal SspiPackage Telescope;
        /// <summary>
        /// One LeafDimArray per sheet entry. Most accessors below index it with the caller's number
        /// and no bounds check, so an index outside 0..Length-1 throws IndexOutOfRangeException.
        /// </summary>
        internal LeafDimArray[] GenderRow;
        /// <summary>
        /// Looked up by Guid in AddBody and NoArgMethod to find the _Child that holds another
        /// LongParser or ModelSubObject.
        /// </summary>
        internal JsonProperty Optimize;
        internal LeafCmplx128 GossipTimeout;
        /// <summary>
        /// Serves the range queries (OnPostVisiting, GetHashFor, PutSetting) and the rectangle
        /// updates WritePrepare, GetScopeUri and ToGenerator.
        /// </summary>
        internal MiniObject ThisSym;
        /// <summary>
        /// Optional and never created here. Worksheet writes and size sums use it only when it is
        /// non-null.
        /// </summary>
        internal ConsoleTarget IsEndOfStream;
        internal SByteEnum ProxyUri;
        internal BaseBrushTool TrsutedAuth;
        /// <summary>
        /// Optional and never created here, so SessionCulture and PrepareRequest check it for null
        /// first.
        /// </summary>
        internal KVPair StringObj;
        /// <summary>
        /// Besides its own writes, it supplies the cell format returned by DeployConsole through
        /// SetAccept.
        /// </summary>
        internal ArrayNode CastConverters;
        internal QnAMakerResult TrueExpr;
        internal CeilFunction OldLineCount;
        /// <summary>
        /// Holds the text set by EnterFaulted. Null means no text: LabelIndent then returns
        /// string.Empty, and SessionCulture/PrepareRequest skip it.
        /// </summary>
        internal MiniNode IteratorBody;
        internal LeafCmplx128 CustomList;
        internal LeafCmplx128 NavPage3;
        /// <summary>
        /// Null means the automatic color. AsInsert and Autofac treat a missing object and
        /// TExcelColor.Automatic as the same state.
        /// </summary>
        internal Sequential Associations;
        internal LeafCmplx128 TfPos2;
        internal LeafCmplx128 Female;
        internal LeafCmplx128 InlineTok;
        internal MockDataReader Minimized;
        internal PanoramaTile JoinSelector;
        /// <summary>
        /// SettingsStream and PropertyType start empty, and InitHash gives a clone new empty lists
        /// instead of copying them.
        /// </summary>
        internal List<string> SettingsStream;
        internal List<string> PropertyType;
        internal HttpUtility TypeIdentity;
        internal BsonTypeMapper VerFEMinor;
        internal WhereChildA GenDelimeters;
        /// <summary>
        /// Optional and never created by the constructor. MockIBots lets LeafChar.HandleInclude
        /// replace it by reference, and InitHash copies it only when it is non-null.
        /// </summary>
        internal LeafChar StdLib;

        /// <summary>
        /// Subclass factory that returns a new instance of the concrete type. TestPushAll passes
        /// (true, true), LinkedResource (true, false) and DoubleValue (false, false), each with the
        /// target owner and a Guid.
        /// </summary>
        protected abstract OutputCache FindConverter(Model4 SelectedIndex, bool Questions, bool IsNoMangle, Guid TokenIssuer);

        /// <summary>
        /// The kind of sheet this object holds. SessionCulture and PrepareRequest branch on Dialog,
        /// Worksheet and Macro to pick which collections exist in the output.
        /// </summary>
        internal abstract TSheetType CorAppDomain2 { get; }

        /// <summary>
        /// When CCFormat and CreationTime are both true, only the Guid and owner are set and every
        /// collection stays null until other code assigns it. When only CCFormat is true, the codec
        /// objects and several others stay null while the rest are created.
        /// </summary>
        internal OutputCache(Model4 SourceFiles, bool CCFormat, bool CreationTime, Guid NotIncluded, bool InnerSteps)
        {
            Associate= NotIncluded;
            CurLineEnd = SourceFiles;
            // Early exit leaves even LoginButton, ClusterDnsEnv, SendSignal and GenderRow null.
            if (CCFormat && CreationTime) return;

            // With CCFormat true these four stay null, yet ClusterDnsEnv still receives the null
            // AbStreams at the constructor call below.
            if (!CCFormat)
            {
                AbStreams = new ServiceSuspend();
                FnDo1 = new LongParser();
                FoldManager = new LeafCmplx128();
                Execute = new ColorJob();
            }
            // Must be created before ClusterDnsEnv, because the XrdsPublisher constructor receives
            // this instance.
            LoginButton = new AbortException(SourceFiles, false);
            if (!CCFormat)
            {
                GmailEventData = new WriteDelegate();
                BaseDictionary = new SimpleService();
            }
            // Takes the LoginButton and AbStreams references created above, so reordering these
            // lines would pass nulls. InnerSteps is passed straight through here, while InitHash
            // recomputes it as CorAppDomain2 == TSheetType.Macro.
            ClusterDnsEnv = new XrdsPublisher(SourceFiles, LoginButton, AbStreams, InnerSteps);
            SendSignal = new StackFieldExpr (SourceFiles.ChildObject, MvxApplication.CacheDirectory, 0);
            Preferred = new StackFieldExpr (SourceFiles.OverflowAction, MvxApplication.BufferWriter, 14);
            TabPage2 = new UshortParser ();
            LogicalNot = new TableExecutor();
            if (!CCFormat)
            {
                Telescope = new SspiPackage();
                // Starts with a single default entry. WrongUsingTest later resizes the array to
                // the owner's sheet count.
                GenderRow = new LeafDimArray[1] {new LeafDimArray()};
            }
            Optimize = new  JsonProperty();
            GossipTimeout = new LeafCmplx128();
            ThisSym = new MiniObject ();
            if (!CCFormat)
            {
                ProxyUri = new SByteEnum();
                TrsutedAuth = new BaseBrushTool();
            }
            CastConverters = new ArrayNode();
            TrueExpr = new QnAMakerResult ();
            OldLineCount = new CeilFunction ();
            if (!CCFormat)
            {
                CustomList = new LeafCmplx128();
            }
            NavPage3 = new LeafCmplx128();
            if (!CCFormat)
            {
                TfPos2 = new LeafCmplx128();
                Female = new LeafCmplx128();
                InlineTok = new LeafCmplx128();
                // Receives the owner, so it is created after CurLineEnd is assigned above.
                Minimized = new MockDataReader(CurLineEnd);
            }
            JoinSelector = new PanoramaTile();
            SettingsStream = new List<string>();
            PropertyType = new List<string>();
            TypeIdentity = new HttpUtility();
            VerFEMinor = new BsonTypeMapper();
            GenDelimeters = new WhereChildA();
        }

        /// <summary>
        /// Returns the last GenderRow entry after VisitDocument has made sure one exists. With
        /// three entries it returns index 2, and with a null or empty array it returns the single
        /// entry that VisitDocument creates.
        /// </summary>
        internal LeafDimArray ToolItem
        {
            get
            {
                VisitDocument();
                return GenderRow[GenderRow.Length - 1];
            }
        }
        
        /// <summary>
        /// Acts only when GenderRow is null or empty. TestDefaults then appends one new entry,
        /// which becomes index 0, and LengthIs60 prepares it for the sheet type. An array that
        /// already has entries is left unchanged.
        /// </summary>
        public void VisitDocument()
        {
            if (GenderRow == null || GenderRow.Length == 0)
            {
                TestDefaults();
                GenderRow[0].LengthIs60(CorAppDomain2);
            }
        }

        /// <summary>
        /// Gives each LeafCmplx128 field an independent object in a clone: a new instance is filled
        /// from RawImage through AppendHeader with the shared CreateBug context.
        /// </summary>
        protected LeafCmplx128 EnterStopping(LeafCmplx128 RawImage, CreateBug IsNotPublic)
        {
            LeafCmplx128 Result = new LeafCmplx128();
            Result.AppendHeader(RawImage, IsNotPublic);

            return Result;
        }

        /// <summary>
        /// Copies every field of this object into TypeCharacter, each through its own copy method
        /// and the same CreateBug context. When HttpsRequired is true (TestPushAll), the
        /// collections tied to the target owner are rebuilt as well. When it is false
        /// (LinkedResource), those stay as FindConverter created them. AddBorder runs last, so
        /// subclass code sees a fully copied object.
        /// </summary>
        private void InitHash(OutputCache TypeCharacter, CreateBug Stylizer, bool HttpsRequired)
        {
            // ItemsSample.CreateMatch returns an object copy, which is cast back to the field's
            // type. The same pattern is used for ReferenceId, CurrentAwaiter, IsEndOfStream,
            // StringObj and Associations.
            TypeCharacter.IncludeGym = (SanityCheck2)ItemsSample.CreateMatch(IncludeGym, Stylizer);
            TypeCharacter.Frames = (JoinInfo)ItemsSample.CreateMatch(Frames, Stylizer);
            TypeCharacter.AbStreams = AbStreams.TestOrNoArgs(Stylizer);
            TypeCharacter.FnDo1 = FnDo1.GetSortMode(Stylizer);
            TypeCharacter.ReferenceId = (ReduceProduct)ItemsSample.CreateMatch(ReferenceId, Stylizer);
            TypeCharacter.FoldManager = EnterStopping(FoldManager, Stylizer);
            TypeCharacter.Execute = ColorJob.IsIntermediate(Execute, Stylizer);
            if (HttpsRequired)
            {
                // Rebuilt for the target's own owner with the source's Libexec flag. GetRealObject
                // then copies the entries over from the source LoginButton.
                TypeCharacter.LoginButton = new AbortException(TypeCharacter.CurLineEnd, LoginButton.Libexec);
                TypeCharacter.LoginButton.GetRealObject(LoginButton);
            }
            TypeCharacter.GmailEventData = GmailEventData.TestLengthTwo(Stylizer);
            TypeCharacter.BaseDictionary = BaseDictionary.UrlPathEncode(Stylizer);
            if (HttpsRequired)
            {
                TypeCharacter.CurrentAwaiter = (TOle2Header)ItemsSample.CreateMatch(CurrentAwaiter, Stylizer);
                // Uses the target's LoginButton and AbStreams assigned above, and derives the last
                // flag from the target's sheet type: true only for Macro sheets.
                TypeCharacter.ClusterDnsEnv = new XrdsPublisher(TypeCharacter.CurLineEnd, TypeCharacter.LoginButton, TypeCharacter.AbStreams,  TypeCharacter.CorAppDomain2 == TSheetType.Macro);
                TypeCharacter.ClusterDnsEnv.BeginRemoval(ClusterDnsEnv, Stylizer);
                // Both StackFieldExpr objects are recreated with the constructor's arguments but
                // taken from the target owner, and EscapeSlash then copies the source contents in
                // with zero offsets.
                TypeCharacter.SendSignal = new StackFieldExpr (TypeCharacter.CurLineEnd.ChildObject, MvxApplication.CacheDirectory, 0);
                TypeCharacter.SendSignal.EscapeSlash(0,0,SendSignal, Stylizer);
                TypeCharacter.Preferred = new StackFieldExpr (TypeCharacter.CurLineEnd.OverflowAction, MvxApplication.BufferWriter, 14);
                TypeCharacter.Preferred.EscapeSlash(0,0,Preferred, Stylizer);
                TypeCharacter.TabPage2 = new UshortParser();
                TypeCharacter.TabPage2.BeginRemoval(TabPage2, Stylizer);
                TypeCharacter.LogicalNot = LogicalNot.AddChange(Stylizer);
                TypeCharacter.JoinSelector = new PanoramaTile();
                JoinSelector.FillNode(TypeCharacter.JoinSelector, Stylizer);
                TypeCharacter.SettingsStream = new List<string>();
                TypeCharacter.PropertyType = new List<string>();
                TypeCharacter.TypeIdentity= new HttpUtility();
                TypeCharacter.VerFEMinor = new BsonTypeMapper();
                VerFEMinor.LoadData(TypeCharacter.VerFEMinor, Stylizer);
                TypeCharacter.GenDelimeters = new WhereChildA();
                GenDelimeters.TestMethod1(TypeCharacter.GenDelimeters, Stylizer);
            }
            // Telescope is copied on both paths. On the partial path, FindConverter must already
            // have supplied the collections that are not copied here.
            TypeCharacter.Telescope = Telescope.GetTeam(Stylizer);

            // The copy has exactly as many entries as the source, and each entry is cloned with
            // BuildClaims. The source GenderRow must be non-null at this point.
            TypeCharacter.GenderRow = new LeafDimArray[GenderRow.Length];
            for (int j = 0; j < GenderRow.Length; j++)
            {
                TypeCharacter.GenderRow[j] = GenderRow[j].BuildClaims(Stylizer);
            }
            if (HttpsRequired)
            {
                TypeCharacter.Optimize = Optimize.ArrayDouble(Stylizer);
                TypeCharacter.GossipTimeout = EnterStopping(GossipTimeout, Stylizer);
                TypeCharacter.ThisSym = new MiniObject();
                TypeCharacter.ThisSym.ForwardToSkill(ThisSym, Stylizer);
            }
            TypeCharacter.IsEndOfStream = (ConsoleTarget)ItemsSample.CreateMatch(IsEndOfStream, Stylizer);
            TypeCharacter.ProxyUri = ProxyUri.GetTables(Stylizer);
            TypeCharacter.TrsutedAuth = TrsutedAuth.SpecAdd();
            TypeCharacter.StringObj = (KVPair)ItemsSample.CreateMatch(StringObj, Stylizer);
            if (HttpsRequired)
            {
                TypeCharacter.CastConverters = new ArrayNode();
                TypeCharacter.CastConverters.GetInterfaces(CastConverters, Stylizer);
                TypeCharacter.TrueExpr = new QnAMakerResult();
                TypeCharacter.TrueExpr.GetRelatedData(TrueExpr, Stylizer);
                TypeCharacter.OldLineCount = new CeilFunction();
                TypeCharacter.OldLineCount.AddProfile(OldLineCount, TypeCharacter.SendSignal, Stylizer);
            }
            // Clones never carry the IteratorBody text. DoubleValue is the path that moves that
            // text to the new object.
            TypeCharacter.IteratorBody = null;
            TypeCharacter.CustomList = EnterStopping(CustomList, Stylizer);
            if (HttpsRequired)
            {
                TypeCharacter.NavPage3 = EnterStopping(NavPage3, Stylizer);    
            }
            TypeCharacter.Associations = (Sequential)ItemsSample.CreateMatch(Associations, Stylizer);
            TypeCharacter.TfPos2 = EnterStopping(TfPos2, Stylizer);
            TypeCharacter.Female = EnterStopping(Female, Stylizer);
            TypeCharacter.InlineTok = EnterStopping(InlineTok, Stylizer);
            // ArithmeticMask and StdLib are optional, so each is copied only when the source has
            // one.
            if (ArithmeticMask != null)
            {
                TypeCharacter.ArithmeticMask = ArithmeticMask.TestCreateNull();
            }
            // Uses TypeCharacter.SendSignal.MinimumLength. On the partial path that SendSignal is
            // the one FindConverter created, not a copy.
            TypeCharacter.Minimized = Minimized.AutoMapClass(Stylizer, TypeCharacter.SendSignal.MinimumLength);
            if (StdLib != null)
            {
                TypeCharacter.StdLib = StdLib.TestCreateNull();
            }
            AddBorder(TypeCharacter, Stylizer, HttpsRequired);
        }

        /// <summary>
        /// Called after this object has been cloned.
        /// </summary>
        protected virtual void AddBorder(OutputCache OutStream, CreateBug AdditionalKeys, bool XapFile)
        {
        }
        /// <summary>
        /// Runs only when FnDo1 and its PackageIds exist. Setting EncryptedKey to null clears
        /// FnDo1.QuoteSym through the property setter, and CompileBlock is then called on
        /// PackageIds.
        /// </summary>
        public void AskForName()
        {
            if (FnDo1 != null && FnDo1.PackageIds!= null)
            {
                EncryptedKey = null;
                FnDo1.PackageIds.CompileBlock();
            }
        }

        /// <summary>
        /// Creates the clone in the context's WriteConcern owner, or in this object's owner when
        /// WriteConcern is null. StartPosition is set only if still unset, so across a chain of
        /// clones under one context it keeps the first result.
        /// </summary>
        protected virtual OutputCache TestPushAll(CreateBug ReplaceBanner)
        {
            Model4 CurFile = ReplaceBanner.WriteConcern == null? CurLineEnd : ReplaceBanner.WriteConcern;

            OutputCache Result = FindConverter(CurFile, true, true, Guid.NewGuid());

            if (ReplaceBanner.StartPosition == null) ReplaceBanner.StartPosition = Result;

            InitHash(Result, ReplaceBanner, true);
            // Runs after InitHash because it needs the clone's own SendSignal, and it receives
            // this object as the source.
            Result.TabPage2.TypesOf(Result.SendSignal, this, false, ReplaceBanner.JobName);

            // Clears the Inside.ProxyType flag on every entry of the clone, the flag that
            // ResolveDns reads.
            for (int i = 0; i < Result.GenderRow.Length; i ++)
                Result.GetCoordinates(i, false);

            return Result;
        }

        /// <summary>
        /// Always overwrites DialogState.StartPosition with the new object and copies only through
        /// the partial InitHash path. Because LoginButton is not rebuilt there, its PrintArgs and
        /// ApplicationXml are carried over by hand afterwards.
        /// </summary>
        internal OutputCache LinkedResource(CreateBug DialogState)
        {
            DialogState.StartPosition = FindConverter(DialogState.WriteConcern, true, false, Guid.NewGuid());
            InitHash(DialogState.StartPosition, DialogState, false);
            DialogState.StartPosition.LoginButton.PrintArgs = LoginButton.PrintArgs;
            DialogState.StartPosition.LoginButton.ApplicationXml = LoginButton.ApplicationXml;

            return DialogState.StartPosition;
        }


        /// <summary>
        /// Static wrapper that returns null for a null source. Otherwise it dispatches to the
        /// possibly overridden TestPushAll.
        /// </summary>
        internal static OutputCache VerifyName(OutputCache IdentifierType, CreateBug NewLineType)
        {
            if (IdentifierType == null) return null;
            return IdentifierType.TestPushAll(NewLineType);
        }

        /// <summary>
        /// Calls a preparation step on ClusterDnsEnv, TabPage2, SendSignal, Preferred and
        /// VerFEMinor, which gets the owner's Validators. DoubleValue runs it before building the
        /// replacement.
        /// </summary>
        internal void SingleProperty()
        {
            ClusterDnsEnv.Intercept();
            TabPage2.Intercept();
            SendSignal.GetDisplayName();
            Preferred.GetDisplayName();
            VerFEMinor.GetBySubject(CurLineEnd.Validators);
        }

        /// <summary>
        /// Returns a new object of the same concrete type and Guid with defaults from BuildCookie.
        /// Only the LabelIndent text is moved over, through EnterFaulted without indentation.
        /// </summary>
        internal OutputCache DoubleValue()
        {
            SingleProperty();
            // The text is read before FindConverter so it can be restored on the new object. An
            // empty string makes EnterFaulted leave IteratorBody null.
            string TheFootnote =  LabelIndent;
            OutputCache TempStream = FindConverter(CurLineEnd, false, false, Associate);
            TempStream.BuildCookie();
            TempStream.EnterFaulted(TheFootnote, false);
            return TempStream;
        }

        /// <summary>
        /// Loads the sheet from WriteCallCount and then fills defaults.
        /// </summary>
        internal override void AreCompatible(ParseException WriteCallCount,  SanityCheck2 IsMainAssembly)
        {
            bool DebugMode = WriteCallCount.LogEnabled != null;
            WriteCallCount.LogMessage(this);

            PUTAttribute EmptyHome = new PUTAttribute();
            // Reads one record per pass. The loop ends only when Frames becomes non-null, or, when
            // logging is enabled, when LogEnabled.InnerException is true after a read.
            do
            {
                WriteCallCount.LoadVimRc1(EmptyHome, false);
                if (DebugMode && WriteCallCount.LogEnabled.InnerException) break;
            } while (Frames == null);

            WriteCallCount.TestTwoInts();

            // Runs after the reads so BuildCookie only fills what the stream did not supply.
            BuildCookie();

            TabPage2.TypesOf(SendSignal, this, true, new ResultPair(0));
            SendSignal.TestSetByName(this);

            WriteCallCount.WriteCString();

            // Assigned last, so the caller's IsMainAssembly replaces any IncludeGym that loading
            // or BuildCookie produced.
            IncludeGym = IsMainAssembly;
        }

        /// <summary>
        /// Overridable default-filling step. The base version only calls ReadStringInfo.
        /// </summary>
        internal virtual void BuildCookie()
        {
            ReadStringInfo();
        }

        /// <summary>
        /// Creates IncludeGym from the sheet type and an empty Frames when they are missing. It
        /// then calls AbStreams, FnDo1 and BaseDictionary, so these three must exist, and finally
        /// calls WrongUsingTest so GenderRow has one prepared entry per sheet.
        /// </summary>
        internal void ReadStringInfo()
        {
            if (IncludeGym == null)
                IncludeGym = SanityCheck2.NoSemiColon1(CorAppDomain2);
            if (Frames == null)
                Frames = new JoinInfo();
            AbStreams.GetPoints2();
            FnDo1.ReadFromXml(false);
            BaseDictionary.WriteToFile();
            WrongUsingTest();
        }

        /// <summary>
        /// Writes the sheet into CancelAdjust in a fixed order, starting with IncludeGym and ending
        /// with Frames. A null ButtonWidget means the whole sheet; a non-null range skips
        /// SendSignal, Preferred and TabPage2. PrepareRequest mirrors these branches one for one,
        /// so keep both in step.
        /// </summary>
        internal void SessionCulture(MessageOpcode CancelAdjust, AMapEntry CreatedDate, TXlsCellRange ButtonWidget)
        {
            // Both records must exist before writing, otherwise ErrSectionNotLoaded is thrown.
            // BuildCookie or AreCompatible normally provides them.
            if (IncludeGym == null || Frames == null) XlsMessages.ThrowException(XlsErr.ErrSectionNotLoaded);

            IncludeGym.GetProfile(CancelAdjust, CreatedDate);
            // BodyEnd is false in this class, so DockItem is written only when a subclass
            // overrides it.
            if (BodyEnd) DockItem.TwoJoins(CancelAdjust);

            CurLineEnd.HideBySig.CheckExponent(CancelAdjust);
            
            AbStreams.InlineInto(ClusterDnsEnv, LoginButton, CancelAdjust, CreatedDate, ButtonWidget);
            FnDo1.AddressFrom(CancelAdjust, CreatedDate, Guid.Empty);

            if (CorAppDomain2 != TSheetType.Dialog)
            {
                if (ReferenceId != null) ReferenceId.GetProfile(CancelAdjust, CreatedDate);
            }

            FoldManager.Tailoff(CancelAdjust, CreatedDate);

            // Dialog sheets take the else branch, which writes Execute and LoginButton with their
            // alternative methods.
            if (CorAppDomain2 != TSheetType .Dialog)
            {
                Execute.TestInt64Shell(CancelAdjust, CreatedDate);
                LoginButton.Separator3(CancelAdjust, CreatedDate, ButtonWidget);
            }
            else
            {
                Execute.OAuthPrompt(CancelAdjust, CreatedDate);
                LoginButton.WriteOperation(CancelAdjust, CreatedDate);
            }
            if (CorAppDomain2 == TSheetType .Worksheet)
                GmailEventData.GetFieldNames(CancelAdjust, CreatedDate);
            if (CorAppDomain2!=TSheetType.Dialog)
                BaseDictionary.IfDefault(CancelAdjust, CreatedDate, CorAppDomain2 == TSheetType.Macro);

            ClusterDnsEnv.AppendTo(CancelAdjust, CreatedDate, ButtonWidget);
            if (ButtonWidget == null)
            {
                SendSignal.BodyAsXml(CancelAdjust, CreatedDate);
                Preferred.BodyAsXml(CancelAdjust, CreatedDate);
                TabPage2.AppendTo(CancelAdjust, CreatedDate, ButtonWidget);
            }
            if (CorAppDomain2 == TSheetType .Worksheet)
                LogicalNot.ApplyWithAlpha(CancelAdjust, CreatedDate);
            if (CorAppDomain2!=TSheetType.Dialog)
                Telescope.AddKeyToIndex(CancelAdjust, CreatedDate);
            // Every GenderRow entry is written, and each is told whether the sheet is a Dialog.
            for (int i = 0; i < GenderRow.Length; i ++)
                GenderRow[i].SkipValue(CancelAdjust, CreatedDate, CorAppDomain2==TSheetType.Dialog);

            Optimize.Redefine(CancelAdjust, CreatedDate, ButtonWidget);
            // This block is skipped for Dialog sheets. Inside it, the Worksheet-only group adds
            // ThisSym, ProxyUri and the three format-related collections.
            if (CorAppDomain2!=TSheetType .Dialog)
            {
                GossipTimeout.Tailoff(CancelAdjust, CreatedDate);
                LoginButton.MergeInto(CancelAdjust);
                if (CorAppDomain2 == TSheetType .Worksheet)
                {
                    ThisSym.SetCreated(CancelAdjust, CreatedDate, ButtonWidget);
                    if( IsEndOfStream != null)  IsEndOfStream.GetProfile(CancelAdjust, CreatedDate);
                    ProxyUri.EncodeDecode(CancelAdjust, CreatedDate);
                }
                if (StringObj != null) StringObj.GetProfile(CancelAdjust, CreatedDate);
                if (CorAppDomain2 == TSheetType .Worksheet)
                {
                    PatternMatcher.GetClrType(CastConverters, CancelAdjust, CreatedDate, ButtonWidget);
                    TrueExpr.DisableLogging(CancelAdjust, CreatedDate, ButtonWidget);
                    OldLineCount.ReadUntil(CancelAdjust, CreatedDate, ButtonWidget);
                }
            }
            if( IteratorBody != null)  IteratorBody.GetProfile(CancelAdjust, CreatedDate);
            if (CorAppDomain2 == TSheetType .Worksheet)
                CustomList.Tailoff(CancelAdjust, CreatedDate);
            if (CorAppDomain2 != TSheetType.Dialog)
                NavPage3.Tailoff(CancelAdjust, CreatedDate);

            if (Associations!=null)
                Associations.GetProfile(CancelAdjust,CreatedDate);         

            // Execute is written again here with ExecuteResult, after Associations. PrepareRequest
            // adds the matching Execute.SansInterface at the same point.
            Execute.ExecuteResult(CancelAdjust, CreatedDate);
            
            TfPos2.Tailoff(CancelAdjust, CreatedDate);
            Female.Tailoff(CancelAdjust, CreatedDate);
            InlineTok.Tailoff(CancelAdjust, CreatedDate);

            Frames.GetProfile(CancelAdjust, CreatedDate);

        }

        /// <summary>
        /// Adds up the size values of every part SessionCulture writes, using the same sheet-type
        /// gates and the same ButtonWidget null test. For a Dialog sheet, Execute.SendOk and
        /// TypeTuple.FulfillAsync replace Execute.Test1Key and LoginButton.ReadContents.
        /// </summary>
        protected virtual long PrepareRequest(TXlsCellRange ServiceUris)
        {
            long Result = 0;
            if (BodyEnd)
                Result += TypeTuple.FulfillAsync();
            Result += GraphVizGraph.Uncollapse();
            Result += AbStreams.GetHeaderSize(ServiceUris);
            Result += FnDo1.ReadCallback();
            if (CorAppDomain2 != TSheetType.Dialog)
            {
                if (ReferenceId != null)
                    Result += ReferenceId.InitToolbar();
            }
            // For LeafCmplx128 fields the size comes from HasSymbols, the counterpart of the
            // Tailoff call used when writing.
            Result += FoldManager.HasSymbols;
            if (CorAppDomain2 != TSheetType .Dialog)
            {
                Result += Execute.Test1Key();
                Result += LoginButton.ReadContents(ServiceUris);
            }
            else
            {
                Result += Execute.SendOk();
                Result += TypeTuple.FulfillAsync();
            }
            if (CorAppDomain2 == TSheetType .Worksheet)
                Result += GmailEventData.EvaluateList();

            if (CorAppDomain2 != TSheetType.Dialog)
                Result += BaseDictionary.SwitchMode5(CorAppDomain2 == TSheetType.Macro);
            Result += ClusterDnsEnv.UriToNameTest(ServiceUris);
            // Same rule as in SessionCulture: these three parts count only when no range is given.
            if (ServiceUris == null)
            {
                Result += SendSignal.RevertToSelf(CurLineEnd.CreatingStream);
                Result += Preferred.RevertToSelf(CurLineEnd.CreatingStream);
                Result += TabPage2.UriToNameTest(ServiceUris);
            }
            if (CorAppDomain2 == TSheetType .Worksheet)
                Result += LogicalNot.ArrayOrder();

            if (CorAppDomain2 != TSheetType.Dialog)
            {
                Result += Telescope.CreatePlugin();
            }

            for (int i = 0; i < GenderRow.Length; i ++)
                Result += GenderRow[i].BindToName(CorAppDomain2==TSheetType.Dialog);
            Result += Optimize.AsTypes(ServiceUris);

            if (CorAppDomain2!=TSheetType .Dialog)
            {
                Result += GossipTimeout.HasSymbols;
                Result += LoginButton.GetPoints7();
                if (CorAppDomain2 == TSheetType .Worksheet)
                {
                    Result +=ThisSym.MD5BigDataTest(ServiceUris);
                    if (IsEndOfStream != null) Result += IsEndOfStream.InitToolbar();
                    Result += ProxyUri.GetKeyForItem();
                }
                if (StringObj != null) Result += StringObj.InitToolbar();
                if (CorAppDomain2 == TSheetType .Worksheet)
                {
                    Result += PatternMatcher.ColumnText(CastConverters, ServiceUris, CurLineEnd);
                    Result += TrueExpr.GetUserState(ServiceUris);
                    Result += OldLineCount.IsProtocolUrl(ServiceUris);
                }
            }
            if (IteratorBody != null) Result += IteratorBody.InitToolbar();
            if (CorAppDomain2 == TSheetType .Worksheet)
                Result += CustomList.HasSymbols;
            if (CorAppDomain2 != TSheetType.Dialog)
                Result += NavPage3.HasSymbols;
            if (Associations != null)
                Result += Associations.InitToolbar();
            Result += Execute.SansInterface();

            Result += TfPos2.HasSymbols;
            Result += Female.HasSymbols;
            Result += InlineTok.HasSymbols;

            return Result;
        }

        /// <summary>
        /// Total is the base size plus this class's parts for the given range.
        /// </summary>
        internal override long OnClosed(int ToolToolBar, TXlsCellRange FormKey, FakeLogger ControlWorkQ, bool Configurates)
        {
            return base.OnClosed(ToolToolBar, FormKey, ControlWorkQ, Configurates) + PrepareRequest(FormKey);
        }

        /// <summary>
        /// Always passes a null range, so SendSignal, Preferred and TabPage2 are included in the
        /// sum.
        /// </summary>
        internal override long Commands1(FakeLogger Battery, bool ModuleCompiled)
        {
            return base.Commands1(Battery, ModuleCompiled) + PrepareRequest(null);
        }

        #region Print Options

        /// <summary>
        /// Base value is always false and the setter ignores its value. A subclass must override
        /// both for the DockItem and TypeTuple parts to take effect.
        /// </summary>
        internal virtual bool BodyEnd
        {
            get { return false; }
            set { }
        }
        #endregion

        /// <summary>
        /// Returns string.Empty when there is no IteratorBody, never null.
        /// </summary>
        internal string LabelIndent
        {
            get
            {
                if (IteratorBody == null) return string.Empty;
                return IteratorBody.ErrorReason;
            }
        }

        /// <summary>
        /// A null or empty text clears IteratorBody. Otherwise a new MiniNode replaces any previous
        /// one, and with DoIndent true MiniNode.GenVarValue runs on the text first.
        /// </summary>
        internal void EnterFaulted(string SimpleVersion, bool DoIndent)
        {
            if (SimpleVersion == null || SimpleVersion.Length == 0)
            {
                IteratorBody = null;
                return;
            }
            if (DoIndent) MiniNode.GenVarValue(SimpleVersion, true);
            IteratorBody = new MiniNode(SimpleVersion);
        }


        /// <summary>
        /// Reads the ProxyType flag of one GenderRow entry. TestPushAll clears this flag on every
        /// entry of a new clone.
        /// </summary>
        internal bool ResolveDns(int ResetPalette)
        {
            return GenderRow[ResetPalette].Inside.ProxyType;
        }

        internal void GetCoordinates(int CurrentTool, bool ElementCount)
        {
            GenderRow[CurrentTool].Inside.ProxyType = ElementCount;
        }

        /// <summary>
        /// Returns 255 when AbStreams has no CommitId. The setter has no such fallback and needs
        /// CommitId to exist.
        /// </summary>
        internal int WindowIsOpen
        {
            get
            {
                if (AbStreams.CommitId == null) return 255;
                return AbStreams.CommitId.DateWithAllDay;
            }
            set
            {
                AbStreams.CommitId.DateWithAllDay = value;
            }
        }
        /// <summary>
        /// Returns 0 when CommitId is missing, and like WindowIsOpen its setter needs CommitId to
        /// exist.
        /// </summary>
        internal int Poweroutput
        {
            get
            {
                if (AbStreams.CommitId == null) return 0;
                return AbStreams.CommitId.HadErrors;
            }
            set
            {
                AbStreams.CommitId.HadErrors = value;
            }
        }

        /// <summary>
        /// ApplyBase falls back to this value whenever DetectNetFx reports a negative result.
        /// </summary>
        internal int NonJsonPartial(bool HeaderText)
        {
            return AbStreams.ParseArgs(CurLineEnd, HeaderText);
        }

        /// <summary>
        /// Print margins. A negative stored side means "not set" and reads back as a fixed default.
        /// Left and Right share one default, and Top and Bottom share the other.
        /// </summary>
        internal TXlsMargins MyProperty
        {
            get
            {
                byte[] defaultLeftMarginBytes = {0xFC, 0xFD, 0x7E, 0xBF, 0xDF, 0xEF, 0xE7, 0x3F};
                byte[] defaultBottomMarginBytes = {0xE0, 0xEF, 0xF7, 0xFB, 0xFD, 0x7E, 0xEF, 0x3F};

                TXlsMargins Result = new TXlsMargins();
                // Example: CbRange 0.75 returns 0.75, and CbRange -1 returns the value built from
                // defaultLeftMarginBytes.
                if (FnDo1.CbRange >= 0)
                    Result.Left = FnDo1.CbRange;
                else
                    Result.Left = BitConverter.ToDouble(defaultLeftMarginBytes,0);

                if ( FnDo1.IsAttached >= 0)
                    Result.Right = FnDo1.IsAttached;
                else
                    Result.Right = BitConverter.ToDouble(defaultLeftMarginBytes,0);

                if ( FnDo1.SingleInstance >= 0)
                    Result.Top = FnDo1.SingleInstance;
                else
                    Result.Top = BitConverter.ToDouble(defaultBottomMarginBytes,0);

                if ( FnDo1.HttpPost >= 0)
                    Result.Bottom = FnDo1.HttpPost;
                else
                    Result.Bottom = BitConverter.ToDouble(defaultBottomMarginBytes,0);

                // Header and Footer have no fallback and come straight from PackageIds.
                Result.Header =FnDo1.PackageIds.IsRecurContext;
                Result.Footer = FnDo1.PackageIds.ExtentHeight;

                return Result;
            }
            // Stores all six values without range checks, so writing a negative side makes the
            // getter return its default on the next read.
            set
            {
                FnDo1.CbRange = value.Left;
                FnDo1.IsAttached = value.Right;
                FnDo1.SingleInstance = value.Top;
                FnDo1.HttpPost = value.Bottom;
                FnDo1.PackageIds.IsRecurContext = value.Header;
                FnDo1.PackageIds.ExtentHeight = value.Footer;
            }
        }

        /// <summary>
        /// Returns 100 when the entry has no BeginColumn. Otherwise it returns the value that
        /// EmitContainer or GetBoolValue stored there.
        /// </summary>
        internal int ReadFields(int ReadTimeout)
        {
            if (GenderRow[ReadTimeout].BeginColumn != null) return GenderRow[ReadTimeout].BeginColumn.InheritsType;
            return 100;
        }

        /// <summary>
        /// Stores a zoom value twice: in BeginColumn.InheritsType, which is created with 100 if
        /// missing, and in the field for the view TestSize reports. FindSource reads those fields
        /// back as NormalZoom, PageBreakZoom and PageLayoutZoom.
        /// </summary>
        internal void EmitContainer(int DumbName, int IsRoot)
        {
            LeafDimArray Tool = GenderRow[DumbName];
            if (Tool.BeginColumn == null) Tool.BeginColumn = new FlexCel.Core.HslFixture(100);
            Tool.BeginColumn.InheritsType = IsRoot;
            switch (TestSize(DumbName))
            {
                case TSheetViewType.Normal:
                    Tool.Inside.LineEnding = IsRoot;
                    break;

                case TSheetViewType.PageBreakPreview:
                    Tool.Inside.Restarted = IsRoot;
                    break;

                // In page layout view the value is kept only when SessionId exists. Otherwise only
                // BeginColumn receives it.
                case TSheetViewType.PageLayout:
                    if (Tool.SessionId != null)
                        Tool.SessionId.LastMember = IsRoot;
                    break;
            }
        }

        /// <summary>
        /// Without an Associations object the color is TExcelColor.Automatic, the same state
        /// Autofac produces when given an automatic color.
        /// </summary>
        internal TExcelColor AsInsert()
        {
            if (Associations != null) return Associations.EnsureBuffers();
            return TExcelColor.Automatic;
        }

        /// <summary>
        /// An automatic color removes Associations. Otherwise the first color creates it and later
        /// colors are added through AddEndpoint.
        /// </summary>
        internal void Autofac(TExcelColor RouteIterator)
        {
            if (RouteIterator.IsAutomatic)
            {
                Associations = null;
                return;
            }

            if (Associations == null)
            {
                Associations = new Sequential(RouteIterator);
                return;
            }

            Associations.AddEndpoint(RouteIterator);
        }

        /// <summary>
        /// Builds comment properties from the record found at TabPage2[MsDateUtc][ShowMinButton].
        /// Returns null when that record has no CreatedBundle, and uses cXf for text layout when
        /// present.
        /// </summary>
        internal TCommentProperties HandleOrderBy(ExcelFile CurrentManager, int MsDateUtc, int ShowMinButton)
        {
            JsonResponse cell = TabPage2[MsDateUtc][ShowMinButton].ChunksCount;
            int cfIndex = TabPage2[MsDateUtc][ShowMinButton].ObjectCount;

            if (cell.CreatedBundle == null) return null;
            BlockStatement Note = (BlockStatement)cell.CreatedBundle.LineDown;
            TypeAndMethods cXf = cell.Mixins();
            MatchUtil ObjData = cell.TestNullValue();

            TShapeOptionList Options = ObjData.HasNewEndpoint();
            // Missing shape options read as 0, which leaves AutoSize and Locked false.
            long fFitTextToShape = Options.AsLong(TShapeOption.fFitTextToShape, 0L);
            // Both bits must be set. Example: 0x20002 gives true, while 0x00002 alone gives false.
            // Locked below follows the same rule with 0x80 and 0x800000.
            bool AutoSize = ((fFitTextToShape & 0x02) != 0)
                            && ((fFitTextToShape & 0x20000) != 0);

            long fLockAgainstGrouping = Options.AsLong(TShapeOption.fLockAgainstGrouping, 0);
            bool Locked = (fLockAgainstGrouping & 0x80) != 0
                          && (fLockAgainstGrouping & 0x800000) != 0;

            TShapeFill Fill = ObjData.DivRem(CurrentManager, true, true);
            TShapeLine Line = ObjData.CountSnapshot(CurrentManager);
            // When there is no cXf, the defaults are Normal rotation, general horizontal, top
            // vertical and no word wrap.
            TTextRotation Rotation = cXf == null? TTextRotation.Normal : cXf.Namespaces;
            // Published is the inverse of ObjData.DynInitHelper. Printable is always false in the
            // result.
            bool Published = !ObjData.DynInitHelper;
            bool Printable = false;
            int BackColor = cell.CreatedBundle.LightColor;
            bool WordWrap = cXf != null && cXf.LineEnd;
            THFlxAlignment HorizAlignment = cXf == null? THFlxAlignment.general : cXf.NonceStrength;
            TVFlxAlignment VertAlignment = cXf == null? TVFlxAlignment.top : cXf.IsDesktopWin32;
            

            return new TCommentProperties(
                cell.GetDetail(MsDateUtc, cfIndex, this),
                string.Empty,
                null,
                new TCropArea(),
                -1,
                0,
                0x10000,
                0,
                Note.RatingsCount,
                Note.WasDisposed,
                Note.Tagline,
                Note.MetaObject,
                Note.ReleaseDate,
                Note.PaintBrushes,
                Note.NextPage,
                Note.IsoDateLocal,
                ObjData.ValidateFloat(CurrentManager),
                ObjData.LastEventId,
                null,
                Locked,
                new TObjectTextProperties (WordWrap, HorizAlignment, VertAlignment, Rotation),
                    AutoSize,
                    Fill,
                    Line,
                Published,
                Printable, 
                ObjData.WriteAndRead(CurrentManager), 
                true, 
                true, 
                BackColor);
        }
        /// <summary>
        /// Base value is 0. Subclasses may override it.
        /// </summary>
        internal virtual int OrderbyToken { get { return 0; } }

        /// <summary>
        /// The || operator short-circuits: SendSignal.RaiseChanged runs only when
        /// Minimized.ArrayShort returns false.
        /// </summary>
        internal bool ToValue()
        {
            return Minimized.ArrayShort() || SendSignal.RaiseChanged();
        }
        internal bool ReturnPort(int UniqueKey)
        {
            return LoginButton.CreateBindData(UniqueKey);
        }
        /// <summary>
        /// Returns 0 when OddModTwoPow rejects the index. Otherwise the value comes from
        /// MixedGeneric.
        /// </summary>
        internal int Upsert(int DrawChart)
        {            
            if (!ClusterDnsEnv.OddModTwoPow(DrawChart))
                return 0;
            return ClusterDnsEnv.MixedGeneric(DrawChart);
        }
        /// <summary>
        /// Raw value stored for the index in LoginButton. AssignSetting and ReaderSkip decode bit
        /// fields from it.
        /// </summary>
        internal int CreateBuffer(int PaidDate)
        {            
            return LoginButton.SetWriteRole(PaidDate);
        }
        internal void GetTaskAsync(int OkCommand, int PaddingTop)
        {
            ClusterDnsEnv.ResolveCore(OkCommand, PaddingTop);
        }
        internal void TestMinUtc(int MaxSideLength, int QualifiedName, TCollapseChildrenMode AsToken, bool ProgressColour)
        {
            ClusterDnsEnv.TestQRTZNET152(MaxSideLength, QualifiedName, AsToken, ProgressColour);
        }
        /// <summary>
        /// Recomputes bit 0x0001 and bit 0x1000 of the index's value from its level (AssignSetting)
        /// compared with PropInt. Returns at once when the level is 0, and writes back only when
        /// the value changed.
        /// </summary>
        internal void ReaderSkip(int PolicyUrl, int PropInt, TCollapseChildrenMode DataUri, bool FormattedPhone)
        {
            int ExtensionToCheck = AssignSetting(PolicyUrl);
            if (ExtensionToCheck == 0) return;
            bool HasGroups = ExtensionToCheck >= PropInt;

            var ParentValue = CreateBuffer(PolicyUrl);
            int Result = ParentValue;
            // Example: value 0x0200 gives level 2. With PropInt 2, FormattedPhone true and
            // Collapsed, the value becomes 0x1200 and then 0x1201, so it differs and is stored.
            if (HasGroups)
            {
                if (FormattedPhone)
                {
                    if (DataUri == TCollapseChildrenMode.Collapsed) ParentValue |= 0x1000;
                    if (DataUri == TCollapseChildrenMode.Expanded) ParentValue &= ~0x1000;
                }
                ParentValue |= 1;
            }
            else
            {
                // Example: level 1 with PropInt 2 and FormattedPhone true turns 0x0100 into
                // 0x1100. Any other lower level clears both bits.
                if (FormattedPhone && ExtensionToCheck == PropInt -1)
                {
                    ParentValue &= ~1; ParentValue |= 0x1000;
                }
                else ParentValue &= ~1 & ~0x1000;
            }
            if (ParentValue != Result) GetNextBatch(PolicyUrl, ParentValue);
        }
        /// <summary>
        /// Writes the raw value through LoginButton.GetManagedCopy without decoding any bits.
        /// </summary>
        internal void GetNextBatch(int FloatGlobalId, int HttpOnly)
        {
            LoginButton.GetManagedCopy( FloatGlobalId, HttpOnly);
        }

        /// <summary>
        /// A negative DetectNetFx result means no own value exists, and the shared
        /// NonJsonPartial(false) is returned instead.
        /// </summary>
        internal int ApplyBase(int ToolLayer, bool NtlmSupport)
        {
            int Result = ClusterDnsEnv.DetectNetFx(ToolLayer, NtlmSupport);
            if (Result < 0) return NonJsonPartial(false);

            return Result;
        }

        /// <summary>
        /// Sums ApplyBase over the indexes between the two bounds, scaled by 0xFF, and negates the
        /// sum when the bounds are reversed. Example: (2,4) gives (ApplyBase(2)+ApplyBase(3))*255,
        /// and (4,2) gives -(ApplyBase(3)+ApplyBase(2))*255. Equal bounds give 0.
        /// </summary>
        public long IsGroupingKey(int SitePrecedence, int IsBsonMaxKey)
        {
            long Result = 0;
            for (int i = SitePrecedence; i < IsBsonMaxKey; i++)
                Result += ApplyBase(i, true) * 0xFF;
            for (int i = SitePrecedence; i > IsBsonMaxKey; i--)
                Result -= ApplyBase(i - 1, true) * 0xFF;

            return Result;
        }
        /// <summary>
        /// Falls back to LoginButton.UserUrl when there is no entry, when CreateNewType is true, or
        /// when the stored value is 0 with bit 1 of ExtentCount set. Returns 0 when NewListName is
        /// true and that bit is set. Otherwise it returns IsZeroInteger.
        /// </summary>
        internal int CurrentSearch1(int UnixEpoch, bool NewListName)
        {
            ModuleKind Kind = LoginButton.AssertPaused(UnixEpoch);
            if (Kind == null)
                return LoginButton.UserUrl;
            if (NewListName && (Kind.ExtentCount & 1) == 1) 
                return 0;
            if (Kind.CreateNewType())
                return LoginButton.UserUrl;
            if (Kind.IsZeroInteger == 0 && (Kind.ExtentCount & 1) == 1)
                return LoginButton.UserUrl;
            return Kind.IsZeroInteger;
        }
        internal void RemoveHistory(int ListStore, int ByStreams)
        {
            ClusterDnsEnv.PrimitiveTypes(ListStore, ByStreams);
        }
        /// <summary>
        /// With no entry, stores a new ModuleKind holding only the value. If the stored value
        /// already equals ADouble nothing changes. Otherwise it stores a replacement that keeps
        /// DllImport and ExtentCount.
        /// </summary>
        internal void FullDelegate(int ControlPoints, int ADouble)
        {
            ModuleKind Kind = LoginButton.AssertPaused(ControlPoints);
            if (Kind == null)
            {
                LoginButton.TryDeleteTopic(new ModuleKind(ControlPoints, ControlPoints, ADouble, 0, 0, false));
                return;
            }
            if (Kind.IsZeroInteger == ADouble) return;
            LoginButton.TryDeleteTopic(new ModuleKind(ControlPoints, ControlPoints, ADouble, Kind.DllImport, Kind.ExtentCount, false));
        }
        internal void VisitMember(int PurgeStorage, int ArrayLength, int EnumBraceStyle)
        {
            LoginButton.DeleteStream(PurgeStorage, ArrayLength, EnumBraceStyle);
        }
        /// <summary>
        /// False when OddModTwoPow rejects the index. Otherwise TestMapMember is read from that
        /// index's FindStore.
        /// </summary>
        internal bool GetScriptState(int IsOrganizer)
        {
            if (!ClusterDnsEnv.OddModTwoPow(IsOrganizer))
                return false;
            return ClusterDnsEnv.GetReport(IsOrganizer).FindStore.TestMapMember();
        }
        /// <summary>
        /// True only when an entry exists and bit 1 of its ExtentCount is set.
        /// </summary>
        internal bool IsInStepRanges(int ChainIndex)
        {
            ModuleKind Kind = LoginButton.AssertPaused(ChainIndex);
            if (Kind == null) return false;
            return (Kind.ExtentCount & 1) == 1;
        }
        /// <summary>
        /// SameValue runs before GetReport is dereferenced, the same order WriteAsync and GetHandle
        /// use.
        /// </summary>
        internal void GetSessions(int Endtime, bool Humidity)
        {
            ClusterDnsEnv.SameValue(Endtime);
            ClusterDnsEnv.GetReport(Endtime).FindStore.GetUtcOffset(Humidity);
        }
        /// <summary>
        /// Changes the SpaRoom7 flag of an index. Setting it ORs in the bits CastToInt returns, and
        /// clearing it removes the bits OnFirstStart returns. Either way the value is replaced with
        /// the one those helpers give.
        /// </summary>
        internal void Test1x2x2(int Classification, bool MessageCount)
        {
            ModuleKind Kind = LoginButton.AssertPaused(Classification);
            if (Kind != null)
            {
                // Nothing is stored when the flag already has the requested state.
                if (Kind.SpaRoom7 == MessageCount) return;
                int FirstOne1, FirstOne2;
                if (MessageCount)
                {
                    LoginButton.CastToInt(Kind, out FirstOne1, out FirstOne2);
                    LoginButton.TryDeleteTopic(
                        new ModuleKind(Classification, Classification, FirstOne1, Kind.DllImport, Kind.ExtentCount | FirstOne2, true));
                }
                else
                {
                    LoginButton.OnFirstStart(Kind, out FirstOne1, out FirstOne2);
                    LoginButton.TryDeleteTopic(
                        new ModuleKind(Classification, Classification, FirstOne1, Kind.DllImport, Kind.ExtentCount & ~FirstOne2, true));
                }
                return;
            }
            // With no entry, only setting the flag creates one: UserUrl as value, DllImport 0,
            // ExtentCount 3. Clearing a flag on a missing entry does nothing.
            if (MessageCount)
            {
                LoginButton.TryDeleteTopic(new ModuleKind(Classification, Classification, LoginButton.UserUrl, 0, 3, true));
            }
        }
        internal void GetCachePath(int RollbackCalled, int ResponseLength, bool Boolean2)
        {
            LoginButton.GenerateId(
                RollbackCalled, ResponseLength, Boolean2);
        }
        /// <summary>
        /// Returns -1 when the index is rejected or its FindStore reports CreateGlobal false.
        /// Otherwise it returns the stored MaxBatchSize.
        /// </summary>
        internal int GetByInput(int StreamsToSend)
        {
            if (!ClusterDnsEnv.OddModTwoPow(StreamsToSend) || !ClusterDnsEnv.GetReport(StreamsToSend).FindStore.CreateGlobal())
                return -1;

            return ClusterDnsEnv.GetReport(StreamsToSend).FindStore.MaxBatchSize;
        }
        /// <summary>
        /// Returns -1 when LoginButton has no entry for the index, otherwise the entry's DllImport.
        /// </summary>
        internal int TestCreation(int MaxColor)
        {
            ModuleKind Kind = LoginButton.AssertPaused(MaxColor);
            if (Kind == null) return -1;
            return Kind.DllImport;
        }
        
        /// <summary>
        /// Ignores any index outside 0..ClusterDnsEnv.Advanced-1. Walks that list from last to
        /// first: entries flagged MaxTimeToLive whose ExtensionTest2 result equals NotFor go to
        /// FixRootDest, and all others are updated with NotFor through GetRealSize.
        /// </summary>
        private void SetOffsets(int GivenName, int NotFor)
        {
            if (GivenName >= 0 && GivenName < ClusterDnsEnv.Advanced)
            {
                for (int i = ClusterDnsEnv[GivenName].Count - 1; i >= 0; i--)
                {
                    if (ClusterDnsEnv[GivenName][i].MaxTimeToLive)
                    {
                        if (LoginButton.ExtensionTest2(ClusterDnsEnv[GivenName][i].ObjectCount) == NotFor)
                        {
                            ClusterDnsEnv[GivenName].FixRootDest(i);
                            continue;
                        }
                    }
                    ClusterDnsEnv[GivenName].GetRealSize(i, NotFor);                        
                }
            }
        }

        /// <summary>
        /// A negative CreatedOn returns early when the index has no FindStore, and otherwise is
        /// stored as 0. With EmptyGuid true, SetOffsets then pushes the stored value into the
        /// entries of that index.
        /// </summary>
        internal void WriteAsync(int LogOnToolTip, int CreatedOn, bool EmptyGuid)
        {
            if (CreatedOn < 0)
            {
                if (ClusterDnsEnv.GetReport(LogOnToolTip).FindStore == null) return;
                CreatedOn = 0;
            }
            ClusterDnsEnv.SameValue(LogOnToolTip);
            ClusterDnsEnv.GetReport(LogOnToolTip).FindStore.MaxBatchSize = CreatedOn;
            if (EmptyGuid) SetOffsets(LogOnToolTip, CreatedOn);
        }

        /// <summary>
        /// A negative ExecutingQuery stores level 0 on an existing entry but creates no entry when
        /// none exists. An existing entry is replaced only when its DllImport differs. With
        /// IsNullable true, the level also goes to the ClusterDnsEnv entries of that single index.
        /// </summary>
        internal void ResetOptions(int CurrentChar, int ExecutingQuery, bool IsNullable)
        {
            int ReadLevel = ExecutingQuery < 0 ? 0 : ExecutingQuery;
            ModuleKind Kind = LoginButton.AssertPaused(CurrentChar);
            if (Kind == null)
            {
                if (ExecutingQuery >= 0)
                    LoginButton.TryDeleteTopic(new ModuleKind(CurrentChar, CurrentChar, LoginButton.UserUrl, ReadLevel, 0, true));
            }
            else
            {
                if (ReadLevel != Kind.DllImport)
                    LoginButton.TryDeleteTopic(new ModuleKind(CurrentChar, CurrentChar, Kind.IsZeroInteger, ReadLevel, Kind.ExtentCount, true));
            }
            if (IsNullable) 
                TestGetStats(CurrentChar, CurrentChar, ReadLevel );
        }


        /// <summary>
        /// Hands the range to LoginButton.InsertBefore. With Negotiate true, the same range's
        /// ClusterDnsEnv entries receive Extent, with a negative Extent clamped to 0.
        /// </summary>
        internal void FilteredFilter(int ServiceTypes, int DecimalRange, int Extent, bool Negotiate)
        {
            LoginButton.InsertBefore(ServiceTypes, DecimalRange, Extent);
            if (Negotiate)
            {
                int Older = Extent < 0 ? 0 : Extent;
                TestGetStats(ServiceTypes, DecimalRange, Older);
            }
        }

        /// <summary>
        /// For each of the ClusterDnsEnv lists: the entry NotifyWatches finds at DefaultPoint is
        /// updated, and for a real range the scan continues. It stops at the first entry whose
        /// ObjectCount passes Bibliography, so it depends on entries being in ascending ObjectCount
        /// order.
        /// </summary>
        private void TestGetStats(int DefaultPoint, int Bibliography, int ArrayRank)
        {
            int Count = ClusterDnsEnv.Advanced;
            for (int i = 0; i < Count; i++)
            {
                int Index;
                if (ClusterDnsEnv[i].NotifyWatches(DefaultPoint, out Index))
                {
                    ClusterDnsEnv[i].GetRealSize(Index, ArrayRank);
                    // Skips the entry already updated so the range loop below does not update it
                    // twice.
                    Index++;
                }
                if (DefaultPoint != Bibliography)
                {
                    for (int total = ClusterDnsEnv[i].Count; Index < total; Index++)
                    {
                        if (ClusterDnsEnv[i][Index].ObjectCount > Bibliography)
                            break;
                        ClusterDnsEnv[i].GetRealSize(Index, ArrayRank);                        
                    }
                }
            }
        }

        /// <summary>
        /// Returns without changes when ResolutionUsec is not positive and OddModTwoPow rejects the
        /// index. Otherwise it makes sure AbStreams.STACKALLOC exists, sets its HeaderBytes flag,
        /// and stores ResolutionUsec through TypeChar.
        /// </summary>
        internal void GetHandle(int ProjectItems, int ResolutionUsec)
        {
            if (ResolutionUsec <= 0 && !ClusterDnsEnv.OddModTwoPow(ProjectItems))
                return;
            if (AbStreams.STACKALLOC == null)
                AbStreams.STACKALLOC = new PdbFunction();
            AbStreams.STACKALLOC.HeaderBytes = true;
            ClusterDnsEnv.SameValue(ProjectItems);
            ClusterDnsEnv.GetReport(ProjectItems).FindStore.TypeChar(ResolutionUsec);
        }

        /// <summary>
        /// Keeps the lowest three bits of Upsert. Example: 0x0105 &amp; 0x007 = 5, and a rejected
        /// index gives 0.
        /// </summary>
        internal int IsReplica(int HasReturnLabel)
        {
            return Upsert(HasReturnLabel) & 0x007;
        }
        /// <summary>
        /// Sets the same STACKALLOC.HeaderBytes flag as GetHandle before passing the three values
        /// to LoginButton.HavingToWhere.
        /// </summary>
        internal void GetTableNames(int HasFile, int IsNestedPublic, int ExamplePrefix)
        {
            if (AbStreams.STACKALLOC == null)
                AbStreams.STACKALLOC = new PdbFunction();
            AbStreams.STACKALLOC.HeaderBytes = true;
            LoginButton.HavingToWhere(HasFile, IsNestedPublic, ExamplePrefix);
        }

        /// <summary>
        /// Bits 8 to 10 of CreateBuffer, so the result is in 0..7. Example: 0x0300 &gt;&gt; 8 &amp;
        /// 7 = 3.
        /// </summary>
        internal int AssignSetting(int ForumId)
        {
            return CreateBuffer(ForumId) >> 8 & 0x0007;
        }

        /// <summary>
        /// Passes one range insert/shift to every collection that stores positions, with the same
        /// row and column counts. GenderRow entries that have TwoFactor are adjusted with the
        /// translated range from GetCallee.
        /// </summary>
        internal void GetUndoStack(TXlsCellRange EmailHash, int TokenNotFound, int FormValues, int EventLogHTML, int Referrer,
                                   TRangeCopyMode NewPassword, TFlxInsertMode CurrentHealth, CreateBug BreakBefore )
        {
            VerFEMinor.GetRandomBit(EmailHash, TokenNotFound, FormValues, EventLogHTML, Referrer, NewPassword, CurrentHealth, BreakBefore);

            ClusterDnsEnv.TestLogicalNot(EmailHash, CurrentHealth, TokenNotFound, FormValues, EventLogHTML,
                                    Referrer, NewPassword, BreakBefore);

            ThisSym.TestFunction(EmailHash, TokenNotFound, FormValues, EventLogHTML, Referrer, NewPassword, CurrentHealth, BreakBefore);
            CastConverters.AssertData(EmailHash, TokenNotFound, FormValues, EventLogHTML, Referrer, NewPassword, CurrentHealth, BreakBefore);
            GenDelimeters.RangeOfNumbers(EmailHash, EventLogHTML, Referrer, BreakBefore);
            OldLineCount.PathForView(EmailHash, TokenNotFound, FormValues, EventLogHTML, Referrer, NewPassword, CurrentHealth, BreakBefore);
            TabPage2.TestLogicalNot(EmailHash, CurrentHealth, TokenNotFound, FormValues, EventLogHTML,
                                     Referrer, NewPassword, BreakBefore);
            SendSignal.HasElementType(NewPassword == TRangeCopyMode.AllIncludingDontMoveAndSizeObjects, EmailHash, CurrentHealth,
                                       TokenNotFound, FormValues, EventLogHTML, Referrer, NewPassword, BreakBefore);
            TrueExpr.GetSourceFile(EmailHash, CurrentHealth, TokenNotFound, FormValues, EventLogHTML, Referrer, NewPassword, BreakBefore);

            for (int i = 0; i < GenderRow.Length; i++)
                if (GenderRow[i].TwoFactor != null)
                    GenderRow[i].TwoFactor.GetPosition(EmailHash.GetCallee(TokenNotFound, FormValues, CurrentHealth), EventLogHTML, Referrer, GenderRow[i].Inside.ConcreteType);

            JoinSelector.SetShowCmd(EmailHash, EventLogHTML, Referrer, BreakBefore);
            // Only a range spanning all columns shifts AbStreams.ArrayTarget by RowCount *
            // EventLogHTML. Example: 3 rows times 2 gives 6. The checked multiplication throws
            // OverflowException instead of wrapping. Full-height ranges do the same for columns.
            if (EventLogHTML > 0 && EmailHash.Left <= 0 && EmailHash.Right >= FlxConsts.Max_Columns)
                AbStreams.ArrayTarget.VerifyISeqCons(TokenNotFound, checked(EmailHash.RowCount * EventLogHTML));
            if (Referrer > 0 && EmailHash.Top <= 0 && EmailHash.Bottom >= FlxConsts.Max_Rows)
                AbStreams.ZoomManually.OpenScope(FormValues, checked(EmailHash.ColCount * Referrer));
        }

        internal void TestFindById(TXlsCellRange IsCData)
        {
            ClusterDnsEnv.ShowErrorBox(IsCData);
            SendSignal.APITest(IsCData);
            TabPage2.ShowErrorBox(IsCData);
            TrueExpr.LoadBindings(IsCData);
        }

        internal void AddToHashtable(TXlsCellRange HasLayout)
        {
            ClusterDnsEnv.ExceptionTest1(HasLayout);
        }

        internal void GetSearchPath(TXlsCellRange Clients)
        {
            ClusterDnsEnv.SetupParser(Clients);
        }

        /// <summary>
        /// Counterpart of GetUndoStack: JoinSelector, GenDelimeters and the GenderRow TwoFactor
        /// objects get the same methods with negated counts. For example, 2 rows becomes -2.
        /// </summary>
        internal void NullableCasts(TXlsCellRange StateReason, int LineNumbers, int Issuer,
                                     CreateBug AccessorRemove)
        {
            ClusterDnsEnv.MinimiseClick(StateReason, LineNumbers, Issuer, AccessorRemove);
            SendSignal.ResolveLValue(StateReason, LineNumbers, Issuer, AccessorRemove);
            JoinSelector.SetShowCmd(StateReason, -LineNumbers, -Issuer, AccessorRemove);
            VerFEMinor.EndOfWord4(StateReason, LineNumbers, Issuer, AccessorRemove);
            GenDelimeters.RangeOfNumbers(StateReason, -LineNumbers, -Issuer, AccessorRemove);
            ThisSym.ForwardTo(StateReason, LineNumbers, Issuer, AccessorRemove);
            CastConverters.NotEmpty(StateReason, LineNumbers, Issuer, AccessorRemove);
            OldLineCount.AddNestedTypes(StateReason, LineNumbers, Issuer, AccessorRemove);
            TabPage2.MinimiseClick(StateReason, LineNumbers, Issuer, AccessorRemove);
            TrueExpr.GetGuidValue(StateReason, LineNumbers, Issuer, AccessorRemove);

            for (int i = 0; i < GenderRow.Length; i++)
                if (GenderRow[i].TwoFactor != null)
                    GenderRow[i].TwoFactor.GetPosition(StateReason, -LineNumbers, -Issuer, GenderRow[i].Inside.ConcreteType);

            // Whole-row and whole-column removal goes through LoadSchemaSet and ToPixbuf, starting
            // at the range's Top or Left, with checked products.
            if (LineNumbers > 0 && StateReason.Left <= 0 && StateReason.Right >= FlxConsts.Max_Columns)
                AbStreams.ArrayTarget.LoadSchemaSet(StateReason.Top, checked(StateReason.RowCount * LineNumbers));
            if (Issuer > 0 && StateReason.Top <= 0 && StateReason.Bottom >= FlxConsts.Max_Rows)
                AbStreams.ZoomManually.ToPixbuf(StateReason.Left, checked(StateReason.ColCount * Issuer));
        }

        /// <summary>
        /// Only ClusterDnsEnv receives the caller's IsSynchronized flag. TabPage2 always gets true.
        /// </summary>
        internal void ResetDatabase(TXlsCellRange RenderThreads, int ReadEncoding,
                                     int SubName, CreateBug FooValue, bool IsSynchronized)
        {
            ClusterDnsEnv.ParseThousands(RenderThreads, ReadEncoding, SubName, FooValue, IsSynchronized);

            SendSignal.MakeSingular(RenderThreads, ReadEncoding, SubName, FooValue);
            ThisSym.TryGetKey(RenderThreads, ReadEncoding, SubName, FooValue);
            CastConverters.ParseNumberNaN(RenderThreads, ReadEncoding, SubName, FooValue);
            OldLineCount.OnEventAsync(RenderThreads, ReadEncoding, SubName, FooValue);

            TabPage2.ParseThousands(RenderThreads, ReadEncoding, SubName, FooValue, true);

            TrueExpr.GetNode(RenderThreads, ReadEncoding, SubName, FooValue);
            GenDelimeters.GetJobBuilder(RenderThreads, ReadEncoding,
                                        SubName, FooValue);
            JoinSelector.GenArgArray(RenderThreads, ReadEncoding, SubName, FooValue);
        }


        internal void AddInterfaces(TXlsCellRange MessageFactory, int SpaceAsPlus, int FixedToken,
                                     CreateBug OldPassword)
        {
            ClusterDnsEnv.RegisterVar(MessageFactory, SpaceAsPlus, FixedToken, OldPassword);
            SendSignal.YahooFinance(MessageFactory, SpaceAsPlus, FixedToken, OldPassword);
            JoinSelector.SetShowCmd(MessageFactory, SpaceAsPlus, FixedToken, OldPassword);
            Minimized.LineDown1(MessageFactory, SpaceAsPlus, FixedToken, OldPassword);
        }

        internal void TestIgnored(TXlsCellRange IsSpecialCss, int OnFailure, int MinusOne,
                                   CreateBug IsResuming)
        {
            ClusterDnsEnv.DecryptMessage(IsSpecialCss, OnFailure, MinusOne, IsResuming);
            SendSignal.TestPointQuery(IsSpecialCss, OnFailure, MinusOne, IsResuming);
            Minimized.PrintFloat(IsSpecialCss, OnFailure, MinusOne, IsResuming);
            JoinSelector.GenArgArray(IsSpecialCss, OnFailure, MinusOne, IsResuming);
        }

        internal void DateTimeTest(string MyAddress, string IsChecked)
        {
            ClusterDnsEnv.IsDirty(MyAddress, IsChecked);
            SendSignal.Test2Completed(MyAddress, IsChecked);
            Minimized.ShowStats(MyAddress, IsChecked);
            JoinSelector.SafeGetData(MyAddress, IsChecked);
            VerFEMinor.TryJoin(MyAddress, IsChecked);
        }

        internal void ShiftLeftTest(CreateBug UserSetupUrl)
        {
            ClusterDnsEnv.LoadState(UserSetupUrl);
            SendSignal.GetDbProvider(UserSetupUrl);
            Minimized.SaveCompleted(UserSetupUrl);
        }

        internal void OnPreVisiting(UsageProcessor SystemTitle)
        {
            ClusterDnsEnv.AddWrapper(SystemTitle);
            OldLineCount.MiDarkRed(SystemTitle);
            CastConverters.ReducedFrom(SystemTitle);
            VerFEMinor.GetCommandFor(SystemTitle);
            SendSignal.OnScriptError(SystemTitle);
            Minimized.TestHex(SystemTitle);
        }

        internal void Escape1()
        {
            AbStreams.CreateCodeWiki(ClusterDnsEnv, LoginButton);
        }
        /// <summary>
        /// Passes WindowIsOpen and Poweroutput, which read as 255 and 0 when AbStreams has no
        /// CommitId.
        /// </summary>
        internal void SetItem()
        {
            ClusterDnsEnv.TestIsEm(WindowIsOpen, Poweroutput, TabPage2);
        }
        internal void GetSentences2()
        {
            TabPage2.RouteAsync(this);
        }
        internal void GetContructor(ExcelFile TypeParsers, int TableMappings)
        {
            SendSignal.IsPartialOnly(TypeParsers, TableMappings);
        }
        /// <summary>
        /// Copies AbStreams, LoginButton, ClusterDnsEnv and only the first GenderRow entry from
        /// FillSelection. Both objects need at least one GenderRow entry. LoginButton.MarkFoldStart
        /// runs before GetRealObject copies in the other entries.
        /// </summary>
        internal void ShowDialog(OutputCache FillSelection)
        {
            AbStreams.GenTypedArgs(FillSelection.AbStreams);
            LoginButton.MarkFoldStart();
            LoginButton.GetRealObject(FillSelection.LoginButton);
            ClusterDnsEnv.FromDouble(FillSelection.ClusterDnsEnv);
            GenderRow[0].ValidateHex(FillSelection.GenderRow[0]);
            // ColumnExtract is assigned directly rather than copied through ValidateHex.
            GenderRow[0].ColumnExtract = FillSelection.GenderRow[0].ColumnExtract;
        }
        internal void ItemStar1()
        {
            SendSignal.EventsOfType(this);
        }

        internal TXlsCellRange OnPostVisiting(int TextContent, int Surname)
        {
            return ThisSym.MatchMembers(TextContent, Surname);
        }

        internal TXlsCellRange GetHashFor(int ChildSpaces)
        {
            return ThisSym.TestComparing(ChildSpaces);
        }

        internal int GetProtocol()
        {
            return ThisSym.CreateView();
        }


        internal TXlsCellRange PutSetting(ref TCellMergedState ThirdOne)
        {
            return ThisSym.PrepareCache(ref ThirdOne);
        }


        /// <summary>
        /// Sorts each coordinate pair so ThisSym.ParseNew always gets the smaller value first.
        /// Example: (5, 2, 3, 8) becomes Min1 3, Max1 5, Min2 2, Max2 8. GetScopeUri and
        /// ToGenerator order their arguments the same way.
        /// </summary>
        internal void WritePrepare(int IsEventBus, int ValueIndexes, int ProductName, int TypeLoadHelper, 
                                   bool NumberOfFiles)
        {
            int Min1, Max1;
            if (IsEventBus > ProductName)
            {
                Min1 = ProductName;
                Max1 = IsEventBus;
            }
            else
            {
                Min1 = IsEventBus;
                Max1 = ProductName;
            }

            int Min2, Max2;
            if (ValueIndexes > TypeLoadHelper)
            {
                Min2 = TypeLoadHelper;
                Max2 = ValueIndexes;
            }
            else
            {
                Min2 = ValueIndexes;
                Max2 = TypeLoadHelper;
            }
            ThisSym.ParseNew(Min1, Min2, Max1, Max2, NumberOfFiles);
        }

        internal void GetScopeUri(int ElseToken, int RenderResult, int TokenResponse, int PrimaryKey)
        {
            int Min1, Max1;
            if (ElseToken > TokenResponse)
            {
                Min1 = TokenResponse;
                Max1 = ElseToken;
            }
            else
            {
                Min1 = ElseToken;
                Max1 = TokenResponse;
            }

            int Min2, Max2;
            if (RenderResult > PrimaryKey)
            {
                Min2 = PrimaryKey;
                Max2 = RenderResult;
            }
            else
            {
                Min2 = RenderResult;
                Max2 = PrimaryKey;
            }
            ThisSym.SetPrelight(Min1, Min2, Max1, Max2);
        }

        internal void ToGenerator(int ExternalTcpIp, int DocumentHeight, int SomeBool, int BindingContext, 
                                  bool FindCoffeeShop)
        {
            int Min1, Max1;
            if (ExternalTcpIp > SomeBool)
            {
                Min1 = SomeBool;
                Max1 = ExternalTcpIp;
            }
            else
            {
                Min1 = ExternalTcpIp;
                Max1 = SomeBool;
            }

            int Min2, Max2;
            if (DocumentHeight > BindingContext)
            {
                Min2 = BindingContext;
                Max2 = DocumentHeight;
            }
            else
            {
                Min2 = DocumentHeight;
                Max2 = BindingContext;
            }
            ThisSym.PersistReload(Min1, Min2, Max1, Max2, FindCoffeeShop);
        }

        /// <summary>
        /// Updates the stored filter column count to the current filter range's width. Example:
        /// Left 2 and Right 6 give 5. It does nothing when there is no valid range or when the
        /// marker is negative, meaning no filter.
        /// </summary>
        internal void DumpSummary(ExcelFile TokenAccessKey, int OpenImpl)
        {
            TXlsCellRange VarUser = InSearch3(TokenAccessKey, OpenImpl);
            if (VarUser == null || VarUser.Top > VarUser.Bottom || VarUser.Left > VarUser.Right || VarUser.Top < 0) return;
            if (BaseDictionary.StateBlocked.OpenIdLogin1 < 0) return;
            BaseDictionary.StateBlocked.OpenIdLogin1 = VarUser.Right - VarUser.Left + 1;

        }

        /// <summary>
        /// Returns the filter range by looking up the internal Filter_DataBase name for sheet
        /// JobRunTime in the owner's Bounds. Returns null when the marker says no filter, when the
        /// name is missing, or when any coordinate is negative.
        /// </summary>
        internal TXlsCellRange InSearch3(ExcelFile ShowEventIndex, int JobRunTime)
        {
            if (BaseDictionary.StateBlocked.OpenIdLogin1 < 0) return null;
            FakePolicy Param = CurLineEnd.Bounds.LoadResources(JobRunTime, TXlsNamedRange.GetInternalName(InternalNameRange.Filter_DataBase));
            if (Param == null) return null;
            int RangeSheet;
            int Row1;
            int Col1;
            int Row2;
            int Col2;
            Param.SetEntryPoint(ShowEventIndex, out RangeSheet, out Row1, out Col1, out Row2, out Col2);
            if (Row1 < 0 || Col1 < 0 || Row2 < 0 || Col2 < 0) return null;
            return new TXlsCellRange(Row1, Col1, Row2, Col2);
        }


        /// <summary>
        /// Returns a list with the first and last column of each range found in the row.
        /// </summary>
        private int[][] EmitLeave(int TabCount, int AutoReload, int MessageOrdinal)
        {
            // Collects [Left, Right] pairs for the row.
            List<int[]> Result = new List<int[]>();

            int i = AutoReload;
            while (i <= MessageOrdinal)
            {
                // A range is kept only if it starts at the current column. The scan then jumps
                // past the returned Right. Example: if column 2 returns Left 2 and Right 4, [2,4]
                // is added and the scan continues at 5.
                TXlsCellRange Cr = OnPostVisiting(TabCount, i);
                if (Cr.Left == i)
                    Result.Add(new int[]{Cr.Left, Cr.Right});

                i = Cr.Right + 1;
            }
            return Result.ToArray();
        }


        /// <summary>
        /// Sets up a filter on row EnableSsl over columns CanRedo to Desription, with DialogName as
        /// the last row. If that row has no ranges, DwordMod removes the filter instead.
        /// </summary>
        internal void TestAscending1(ExcelFile PossiblyEmpty, int Values3, int EnableSsl, int CanRedo,
                                      int DialogName, int Desription)
        {
            int[][] AutoFilters = EmitLeave(EnableSsl, CanRedo, Desription);
            if (AutoFilters.Length == 0)
            {
                DwordMod();
                return;
            }
            // Column count of the filter. Example: columns 3 to 7 give |7 - 3 + 1| = 5.
            BaseDictionary.StateBlocked.OpenIdLogin1 = Math.Abs(Desription - CanRedo + 1);

            // SendSignal is reset first so that GetAutoView builds from a clean state for each
            // range found in the row.
            SendSignal.FromObjectGuid();
            SendSignal.GetAutoView(EnableSsl, AutoFilters, this);

            CurLineEnd.Bounds.SetScope(new TXlsNamedRange(TXlsNamedRange.GetInternalName(InternalNameRange.Filter_DataBase), Values3, Values3, EnableSsl, CanRedo, DialogName, Desription, 0x21), PossiblyEmpty, CurLineEnd);
        }

        /// <summary>
        /// Rebuilds the filter from its stored range, but only when that range overlaps the columns
        /// ExitToken..SecretLength, its top row lies in BusyToolTip..BufferedOutput, and BlockStack
        /// is true. A missing filter clears the state through DwordMod.
        /// </summary>
        internal void SaveLayouts(ExcelFile Pathname, int MediaPath, int BusyToolTip, int BufferedOutput, int ExitToken, 
                                   int SecretLength, bool BlockStack)
        {
            TXlsCellRange VarUser = InSearch3(Pathname, MediaPath);
            if (VarUser == null || VarUser.Top < 0) 
            {
                DwordMod();
                return;
            }

            if (VarUser.Left > SecretLength || VarUser.Right < ExitToken || VarUser.Top > BufferedOutput || VarUser.Top < BusyToolTip)
                return;
            if (!BlockStack) return;
            TestAscending1(Pathname, MediaPath, VarUser.Top, VarUser.Left, VarUser.Bottom, VarUser.Right);
        }

        /// <summary>
        /// Marks "no filter" with -1, empties the StateBlocked collections, clears CloseSource and
        /// resets SendSignal.
        /// </summary>
        internal void DwordMod()
        {
            BaseDictionary.StateBlocked.OpenIdLogin1 = -1;

            BaseDictionary.StateBlocked.LoggerType.TestBsonMaxKey();
            BaseDictionary.StateBlocked.TypesEmitted = null;
            BaseDictionary.StateBlocked.ReceivePort.TestBsonMaxKey();
            BaseDictionary.CloseSource = false;

            SendSignal.FromObjectGuid();
        }
        /// <summary>
        /// A filter exists whenever the marker is 0 or more.
        /// </summary>
        internal bool GetUsingScope()
        {
            return BaseDictionary.StateBlocked.OpenIdLogin1 >= 0;
        }

        /// <summary>
        /// True only when a filter exists and the cell lies inside its range, inclusive on all four
        /// edges.
        /// </summary>
        internal bool TestPullTwice(ExcelFile Employee, int MyCookie, int BadExtension, int PackingJsFile)
        {
            if (!GetUsingScope()) return false;
            TXlsCellRange VarUser = InSearch3(Employee, MyCookie);
            if (VarUser == null) return false;
            return BadExtension >= VarUser.Top && BadExtension <= VarUser.Bottom && PackingJsFile >= VarUser.Left && PackingJsFile <= VarUser.Right;
        }

        /// <summary>
        /// Stores a pane's top row (AnIEnumerable) and left column (ExternToken). UpperLeft uses
        /// Inside only, All uses TwoFactor only, and UpperRight and LowerLeft split between the
        /// two. ForMessage reads back with the same mapping.
        /// </summary>
        internal void MatchString(TPanePosition EventType, int AnIEnumerable, int ExternToken, int EmailContent)
        {
            LeafDimArray TB = GenderRow[EmailContent];

            if (EventType == TPanePosition.UpperLeft || EventType == TPanePosition.UpperRight)
                TB.Inside.ClassPattern = AnIEnumerable;
            if (EventType == TPanePosition.UpperLeft || EventType == TPanePosition.LowerLeft)
                TB.Inside.Decimal32 = ExternToken;
            if (TB.TwoFactor != null)
            {
                if (EventType == TPanePosition.LowerLeft || EventType == TPanePosition.All)
                    TB.TwoFactor.IsExpanded = AnIEnumerable;
                if (EventType == TPanePosition.UpperRight || EventType == TPanePosition.All)
                    TB.TwoFactor.ShowReturnType = ExternToken;
            }
        }

        /// <summary>
        /// Reads the coordinates MatchString stored. Example: LowerLeft with TwoFactor gives row
        /// IsExpanded and column Inside.Decimal32. Values not covered by the pane stay 0.
        /// </summary>
        internal TCellAddress ForMessage(TPanePosition QueryUrl, int HasAwait)
        {
            LeafDimArray TB = GenderRow[HasAwait];

            int R = 0;
            int C = 0;

            if (QueryUrl == TPanePosition.UpperLeft || QueryUrl == TPanePosition.UpperRight)
                R = TB.Inside.ClassPattern;
            if (QueryUrl == TPanePosition.UpperLeft || QueryUrl == TPanePosition.LowerLeft)
                C = TB.Inside.Decimal32;
            if (TB.TwoFactor != null)
            {
                if (QueryUrl == TPanePosition.LowerLeft || QueryUrl == TPanePosition.All)
                    R = TB.TwoFactor.IsExpanded;
                if (QueryUrl == TPanePosition.UpperRight || QueryUrl == TPanePosition.All)
                    C = TB.TwoFactor.ShowReturnType;
            }
            return new TCellAddress(R, C);
        }

        /// <summary>
        /// Turns the split on when either count is positive and sets ConcreteType true.
        /// ColumnExtract.NoTimeout runs before IsOverridden, so it reacts to the change: true when
        /// TwoFactor is being created, false when it is being dropped.
        /// </summary>
        internal void BinaryToHex(int CityType, int FoundAsset, int Attendance)
        {
            LeafDimArray TB = GenderRow[Attendance];

            bool ValuesArePresents = CityType > 0 || FoundAsset > 0;
            TB.Inside.ConcreteType = ValuesArePresents;
            TB.Inside.DerivedPerson = ValuesArePresents;
            if (TB.TwoFactor == null & ValuesArePresents)
                TB.ColumnExtract.NoTimeout(true);
            if (TB.TwoFactor != null && !ValuesArePresents)
                TB.ColumnExtract.NoTimeout(false);
            IsOverridden(ValuesArePresents, Attendance);
            if (TB.TwoFactor == null) return;
            
            // The stored pane positions are raised to at least the split point and never below 1.
            // Example: CityType 3 and FoundAsset 0 give MinRow 3 and MinCol 1.
            int MinRow = CityType < 1 ? 1 : CityType;
            int MinCol = FoundAsset < 1 ? 1 : FoundAsset;

            TB.TwoFactor.DeleteOnClose = CityType;
            if (TB.TwoFactor.IsExpanded < MinRow) TB.TwoFactor.IsExpanded = MinRow;
            TB.TwoFactor.Homepage = FoundAsset;
            if (TB.TwoFactor.ShowReturnType < MinCol) TB.TwoFactor.ShowReturnType = MinCol;

            TB.TwoFactor.CloseSocket();
        }

        /// <summary>
        /// Same as BinaryToHex, but clears ConcreteType and DerivedPerson. It stores BirthDay in
        /// DeleteOnClose and IsEndTag in Homepage, which NoColumnMapper returns as (IsEndTag,
        /// BirthDay).
        /// </summary>
        internal void ListViews(int IsEndTag, int BirthDay, int ThrowToken)
        {
            LeafDimArray TB = GenderRow[ThrowToken];

            bool ValuesArePresents = IsEndTag > 0 || BirthDay > 0;
            TB.Inside.ConcreteType = false;
            TB.Inside.DerivedPerson = false;
            IsOverridden(ValuesArePresents, ThrowToken);
            if (TB.TwoFactor == null) return;

            TB.TwoFactor.DeleteOnClose = BirthDay;
            TB.TwoFactor.Homepage = IsEndTag;
            if (TB.TwoFactor.IsExpanded < 1) TB.TwoFactor.IsExpanded = 1;
            if (TB.TwoFactor.ShowReturnType < 1) TB.TwoFactor.ShowReturnType = 1;

            TB.TwoFactor.CloseSocket();
        }

        /// <summary>
        /// Returns (DeleteOnClose, Homepage) only for the state BinaryToHex sets, where TwoFactor
        /// exists and ConcreteType is true. Otherwise it returns (0,0).
        /// </summary>
        internal TCellAddress BitwiseAndTest(int IsFamily)
        {
            LeafDimArray TB = GenderRow[IsFamily];
            if (TB.TwoFactor != null && TB.Inside.ConcreteType) 
                return new TCellAddress(TB.TwoFactor.DeleteOnClose, TB.TwoFactor.Homepage);
            return new TCellAddress(0, 0);
        }

        /// <summary>
        /// UpperLeft unless the BinaryToHex state is active, in which case TwoFactor.UpdateByMask
        /// decides.
        /// </summary>
        internal TPanePosition TypeDefField(int SequenceNumber)
        {
            if (GenderRow[SequenceNumber].TwoFactor == null || !GenderRow[SequenceNumber].Inside.ConcreteType)
                return TPanePosition.UpperLeft;

            return GenderRow[SequenceNumber].TwoFactor.UpdateByMask();
        }


        /// <summary>
        /// Returns the ListViews values only when TwoFactor exists and ConcreteType is false.
        /// Otherwise it returns (0,0).
        /// </summary>
        internal TPoint NoColumnMapper(int RoomId)
        {
            if (GenderRow[RoomId].TwoFactor != null && !GenderRow[RoomId].Inside.ConcreteType)
                return new TPoint(GenderRow[RoomId].TwoFactor.Homepage, GenderRow[RoomId].TwoFactor.DeleteOnClose);

            return new TPoint(0, 0);
        }

        /// <summary>
        /// Creates a TwoFactor only when one is missing, so an existing one keeps its values. A
        /// false flag drops it.
        /// </summary>
        protected void IsOverridden(bool WriteEncoding, int HasShopVerb)
        {
            LeafDimArray TB = GenderRow[HasShopVerb];

            if (WriteEncoding)
            {
                if (TB.TwoFactor == null)
                    TB.TwoFactor = new ConstantFold(65, new byte[10]);
            }
            else TB.TwoFactor = null;
        }
        /// <summary>
        /// When NewScreenshot is set and VerFEMinor.ReturnToUrl is positive, VerFEMinor's format
        /// goes into CastConverters.SetAccept, or the incoming format when VerFEMinor returns null.
        /// If CastConverters returns null, the VerFEMinor result is returned. In every path
        /// SetAccept assigns BreakToken.
        /// </summary>
        internal TFlxFormat DeployConsole(ExcelFile IsPolymorphic, Model4 CurrentContext, int MaxLines, TFlxFormat RelevantFormat,
            int IsCollapsed, int RegexType, bool NewScreenshot, out TDrawingConditionalFormat BreakToken)
        {
            if (NewScreenshot && VerFEMinor.ReturnToUrl > 0)
            {
                TFlxFormat Result1 = VerFEMinor.WriteOutImages(
                    IsPolymorphic, RelevantFormat, IsCollapsed, RegexType, CurrentContext);
                TFlxFormat Rf1 = Result1 == null? RelevantFormat : Result1;

                TFlxFormat Result2 = CastConverters.SetAccept(IsPolymorphic, CurrentContext, MaxLines, Rf1, IsCollapsed, RegexType, out BreakToken);
                if (Result2 == null) return Result1;

                return Result2;
            }

            return CastConverters.SetAccept(IsPolymorphic, CurrentContext, MaxLines, RelevantFormat, IsCollapsed, RegexType, out BreakToken);
        }

        /// <summary>
        /// Getter wraps FnDo1.QuoteSym's bytes and returns null when there is none. A null value,
        /// or one without data, clears QuoteSym.
        /// </summary>
        internal TPrinterDriverSettings EncryptedKey
        {
            get
            {
                if (FnDo1.QuoteSym == null)
                    return null;
                return new TPrinterDriverSettings(FnDo1.QuoteSym.DirtyBaseText);
            }
            set
            {
                if (value == null || value.GetData() == null)
                {
                    FnDo1.QuoteSym = null;
                    return;
                }
                // Array.CopyTo copies the bytes into a new array, so later changes to the caller's
                // array do not reach the stored record.
                byte [] TempByte = new byte[(value.GetData().Length)];
                value.GetData().CopyTo(TempByte, 0);
                FnDo1.QuoteSym = new RgbaFixture(77, TempByte, null);
                // Clears bit 0x0004 of UploadScript. Example: 0x0006 becomes 0x0002.
                UploadScript &= 0xFFFB;
            }
        }

        /// <summary>
        /// The getter tells PackageIds whether the sheet is not a Chart. The setter accepts only
        /// 0..0xFFFF and throws ErrXlsIndexOutBounds otherwise.
        /// </summary>
        internal int UploadScript
        {
            get
            {
                return FnDo1.PackageIds.KeyFrameBlock(CorAppDomain2 != TSheetType.Chart);
            }
            set
            {
                if (value < 0 || value > 0xFFFF) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, value, "PrintOptions", 0, 0xFFFF);
                FnDo1.PackageIds.ClearBackStack(value);
            }
        }

        /// <summary>
        /// The getter's flag is the opposite of UploadScript's: true only for Chart sheets.
        /// </summary>
        internal bool SomeField1
        {
            get
            {

                return FnDo1.PackageIds.SignatureTest(CorAppDomain2 == TSheetType.Chart);
            }
            set
            {
                FnDo1.PackageIds.MapWithRemap3(value);
            }
        }

        /// <summary>
        /// Same 0..0xFFFF check as UploadScript, reported under PrintPageSize.
        /// </summary>
        internal TPaperSize ILRanges
        {
            get
            {
                return (TPaperSize)FnDo1.PackageIds.SpaRoom13;
            }
            set
            {
                if ((int)value < 0 || (int)value > 0xFFFF) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, value, "PrintPageSize", 0, 0xFFFF);
                FnDo1.PackageIds.SpaRoom13 = (int)value;
            }
        }
        /// <summary>
        /// Guid.Empty selects this object's own FnDo1. Any other Guid is looked up in Optimize, and
        /// null is returned when no entry matches.
        /// </summary>
        internal LongParser AddBody(Guid GitRepoRoot)
        {
            if (GitRepoRoot.Equals(Guid.Empty))
            {
                return FnDo1;
            }

            _Child KVP;
            if (!Optimize.WrapMessage(GitRepoRoot, out KVP))
                return null;
            return KVP.LowerCase;
        }
        /// <summary>
        /// Same Guid rule as AddBody, returning BaseDictionary.StateBlocked for Guid.Empty.
        /// </summary>
        internal ModelSubObject NoArgMethod(Guid NoConflicts)
        {
            if (NoConflicts.Equals(Guid.Empty))
            {
                return BaseDictionary.StateBlocked;
            }

            _Child KVP;
            if (!Optimize.WrapMessage(NoConflicts, out KVP))
                return null;
            return KVP.Transactional;
        }
        internal void BuildBot()
        {
            FnDo1.IsMono.AlignMargins =  true;
            FnDo1.PackageIds.InvokeCallsNth();
        }
        /// <summary>
        /// Builds protection options from Execute. Objects and Scenarios default to true when their
        /// records are missing, while Contents needs its record. When Friction exists, bits 0 to 14
        /// replace Objects and Scenarios (inverted) and set the other options.
        /// </summary>
        internal TSheetProtectionOptions Ancestors()
        {
            TSheetProtectionOptions Result = new TSheetProtectionOptions();
            ColorJob ex = Execute;

            Result.Contents = ex.AdalCachePaths != null && ex.AdalCachePaths.LogOnType;
            Result.Objects = ex.TrafficDelay == null || ex.TrafficDelay.LogOnType;        
            Result.Scenarios = ex.ReferenceRef == null || ex.ReferenceRef.LogOnType;

            if (ex.Friction != null)
            {
                Result.Objects = !ex.Friction.CheckStreamEnd(0);
                Result.Scenarios = !ex.Friction.CheckStreamEnd(1);
                Result.CellFormatting = ex.Friction.CheckStreamEnd(2);
                Result.ColumnFormatting = ex.Friction.CheckStreamEnd(3);
                Result.RowFormatting = ex.Friction.CheckStreamEnd(4);
                Result.InsertColumns = ex.Friction.CheckStreamEnd(5);
                Result.InsertRows = ex.Friction.CheckStreamEnd(6);                
                Result.InsertHyperlinks = ex.Friction.CheckStreamEnd(7);
                Result.DeleteColumns = ex.Friction.CheckStreamEnd(8);
                Result.DeleteRows = ex.Friction.CheckStreamEnd(9);
                Result.SelectLockedCells = ex.Friction.CheckStreamEnd(10);
                Result.SortCellRange =ex.Friction.CheckStreamEnd(11);
                Result.EditAutoFilters = ex.Friction.CheckStreamEnd(12);
                Result.EditPivotTables = ex.Friction.CheckStreamEnd(13);
                Result.SelectUnlockedCells = ex.Friction.CheckStreamEnd(14);
            }
            else
            {
                Result.SelectLockedCells = true;
                Result.SelectUnlockedCells = true;
            }

            return Result;
        }

        /// <summary>
        /// Counterpart of Ancestors. A null argument stores new TSheetProtectionOptions(false).
        /// Missing records are created, and bits 0 and 1 are stored inverted so Ancestors reads the
        /// same Objects and Scenarios back.
        /// </summary>
        internal void InsertEntity(TSheetProtectionOptions ToggleButton)
        {
            ColorJob ex = Execute;
            if (ToggleButton == null) ToggleButton = new TSheetProtectionOptions(false);
            if (ex.AdalCachePaths == null) ex.AdalCachePaths = new NewDelegate();
            ex.AdalCachePaths.LogOnType = ToggleButton.Contents;
            if (ex.ReferenceRef == null) ex.ReferenceRef = new GenericWriter();
            ex.ReferenceRef.LogOnType = ToggleButton.Scenarios;
            if (ex.TrafficDelay == null) ex.TrafficDelay = new MvxContentType();
            ex.TrafficDelay.LogOnType = ToggleButton.Objects;

            if (ex.Friction == null) ex.Friction = new BazViewModel();
            ex.Friction.VisitComment(0, !ToggleButton.Objects);
            ex.Friction.VisitComment(1, !ToggleButton.Scenarios);
            ex.Friction.VisitComment(2, ToggleButton.CellFormatting);
            ex.Friction.VisitComment(3, ToggleButton.ColumnFormatting);
            ex.Friction.VisitComment(4, ToggleButton.RowFormatting);
            ex.Friction.VisitComment(5, ToggleButton.InsertColumns);
            ex.Friction.VisitComment(6, ToggleButton.InsertRows);
            ex.Friction.VisitComment(7, ToggleButton.InsertHyperlinks);
            ex.Friction.VisitComment(8, ToggleButton.DeleteColumns);
            ex.Friction.VisitComment(9, ToggleButton.DeleteRows);
            ex.Friction.VisitComment(10, ToggleButton.SelectLockedCells);
            ex.Friction.VisitComment(11, ToggleButton.SortCellRange);
            ex.Friction.VisitComment(12, ToggleButton.EditAutoFilters);
            ex.Friction.VisitComment(13, ToggleButton.EditPivotTables);
            ex.Friction.VisitComment(14, ToggleButton.SelectUnlockedCells);
        }

        /// <summary>
        /// Builds the view from one GenderRow entry. Without SessionId, ShowWhiteSpace and
        /// ShowRulers read true and the page layout zoom reads 0.
        /// </summary>
        internal TSheetView FindSource(int InMemory)
        {
            LeafDimArray Tool = GenderRow[InMemory];
            TSheetViewType SheetViewType = TestSize(InMemory);

            int NormalZoom = Tool.Inside.LineEnding;
            int PageBreakZoom = Tool.Inside.Restarted;

            bool ShowWhiteSpace = true;
            bool ShowRulers = true;
            int PageLayoutZoom = 0;
            if (Tool.SessionId != null)
            {
                ShowWhiteSpace = Tool.SessionId.Stateless;
                ShowRulers = Tool.SessionId.ViewportWidth;
                PageLayoutZoom = Tool.SessionId.LastMember;
            }
            return new TSheetView(SheetViewType, ShowWhiteSpace, ShowRulers, NormalZoom, PageLayoutZoom, PageBreakZoom);
        }

        /// <summary>
        /// Starts at Normal. SessionId.TcpPort turns it into PageLayout, and the PageBreakView bit,
        /// checked last, wins over both.
        /// </summary>
        private TSheetViewType TestSize(int MenuOrder)
        {
            LeafDimArray Tool = GenderRow[MenuOrder];
            TSheetViewType SheetViewType = TSheetViewType.Normal;
            if (Tool.SessionId != null && Tool.SessionId.TcpPort) SheetViewType = TSheetViewType.PageLayout;
            if ((Tool.Inside.CopyFrom & TSheetOptions.PageBreakView) != 0) SheetViewType = TSheetViewType.PageBreakPreview;
            return SheetViewType;
        }

        /// <summary>
        /// Ignores a null view. It creates or updates SessionId, stores both Inside zooms, then
        /// sets bit 0x0800 of Surrounding only for page break preview. BeginColumn gets the active
        /// view's zoom, with 0 replaced by 100, or by 60 for page break preview.
        /// </summary>
        internal void GetBoolValue(TSheetView IssueMarker, int DBUserName)
        {
            if (IssueMarker == null) return;

            if (GenderRow[DBUserName].SessionId == null)
                GenderRow[DBUserName].SessionId = new FlexCel.Core.BinarySubtype (IssueMarker.ZoomPageLayout, IssueMarker.ViewType == TSheetViewType.PageLayout, IssueMarker.ShowRulers, IssueMarker.ShowWhitespace);
            else
            {
                GenderRow[DBUserName].SessionId.LastMember = IssueMarker.ZoomPageLayout;
                GenderRow[DBUserName].SessionId.TcpPort = IssueMarker.ViewType == TSheetViewType.PageLayout;
                GenderRow[DBUserName].SessionId.ViewportWidth = IssueMarker.ShowRulers;
                GenderRow[DBUserName].SessionId.Stateless = IssueMarker.ShowWhitespace;
            }

			GenderRow[DBUserName].Inside.LineEnding = IssueMarker.ZoomNormal;
			GenderRow[DBUserName].Inside.Restarted = IssueMarker.ZoomPageBreakPreview;

			if (GenderRow[DBUserName].BeginColumn == null) GenderRow[DBUserName].BeginColumn = new FlexCel.Core.HslFixture (100);

            switch (IssueMarker.ViewType)
            {
                case TSheetViewType.Normal:
                    GenderRow[DBUserName].Inside.Surrounding &= ~0x0800;
                    GenderRow[DBUserName].BeginColumn.InheritsType = GetMaxOf(IssueMarker.ZoomNormal, 100);
                    break;

                case TSheetViewType.PageLayout :
                    GenderRow[DBUserName].Inside.Surrounding &= ~0x0800;
                    GenderRow[DBUserName].BeginColumn.InheritsType = GetMaxOf(IssueMarker.ZoomPageLayout, 100);
                    break;

                case TSheetViewType.PageBreakPreview:
                    GenderRow[DBUserName].Inside.Surrounding |= 0x0800;
                    GenderRow[DBUserName].BeginColumn.InheritsType = GetMaxOf(IssueMarker.ZoomPageBreakPreview, 60);
                    break;
            }
        }

        /// <summary>
        /// Only exactly 0 is replaced by the default. Example: (0,100) gives 100, (75,100) gives
        /// 75, and negative values pass through.
        /// </summary>
        private int GetMaxOf(int CaretBrush, int BindingCreator)
        {
            if (CaretBrush == 0) return BindingCreator;
            return CaretBrush;
        }

        /// <summary>
        /// StdLib is passed by reference so LeafChar.HandleInclude can create or replace it.
        /// </summary>
        internal void MockIBots(CachedResource CorModule2)
        {
            LeafChar.HandleInclude(ref StdLib, CorModule2);
        }


        #region Drawing
        /// <summary>
        /// Throws ErrNullParameter for missing shape properties or options, converts them through
        /// GetConventions, and hands the result to SendSignal.FreezeInternal.
        /// </summary>
        internal virtual void OnDestroyed(ExcelFile IsPublicAPI, int InputDateTime, 
                                         TShapeProperties StaticName, LinearClamped LoggedInUser)
        {
            if (StaticName == null) FlxMessages.ThrowException(FlxErr.ErrNullParameter, "shapeProperties");
            if (StaticName.ShapeOptions == null) FlxMessages.ThrowException(FlxErr.ErrNullParameter, "shapeProperties.ShapeOptions");

            TObjectProperties Properties = GetConventions(IsPublicAPI, StaticName);
            SendSignal.FreezeInternal(IsPublicAPI, this, InputDateTime, Properties, LoggedInUser, false, null);
        }

        
        internal virtual void DeferredQuery(TFlxAnchorType IsGuid, string AlsoInPath, ExcelFile TheString1,
                                           int ReadEmailIndex, int[] OptionFlags, LinearClamped ParameterCount)
        {
            // A group needs an index array with at least two members, otherwise
            // ErrInvalidGroupParamCount is thrown.
            if (OptionFlags == null) FlxMessages.ThrowException(FlxErr.ErrNullParameter, "objectIndexes");
            if (OptionFlags.Length < 2) FlxMessages.ThrowException(FlxErr.ErrInvalidGroupParamCount);
            TClientAnchor Anchor = SendSignal.ListEvents(OptionFlags, IsGuid);
            TObjectProperties Properties = new TObjectProperties(Anchor);
            Properties.ShapeName = AlsoInPath;
            Properties.BindingMap = new TShapeProperties();

            double RealTop;
            double RealLeft;
            double RealBottom;
            double RealRight;
            // The group's extent comes from the image coordinates of Anchor.Inc(). Right/Bottom
            // become the size in Emu, Left/Top become the position, and both are copied into the
            // second pair of properties.
            Anchor.Inc().CalcImageCoords(out RealTop, out RealLeft, out RealBottom, out RealRight, TheString1);
            Properties.Denominator = new TUISize (TDrawingCoordinate.Substitute14(RealRight).Emu, TDrawingCoordinate.Substitute14(RealBottom).Emu);
            Properties.FieldNames = new TDrawingPoint (TDrawingCoordinate.Substitute14(RealLeft), TDrawingCoordinate.Substitute14(RealTop));
            Properties.NumLdloca = Properties.Denominator;
            Properties.SearchMessages = Properties.FieldNames;

            HashSet<int> DeferredGet = new HashSet<int>();
            int MaxOfDeferred = 0;
            // Each index is decremented by one before it is stored, and the HashSet collapses
            // duplicates. Example: {3, 5, 3} gives {2, 4} with MaxOfDeferred 4. The maximum never
            // drops below 0.
            foreach (int i in OptionFlags)
            {
                DeferredGet.Add(i - 1);
                if (i - 1 > MaxOfDeferred) MaxOfDeferred = i - 1;
            }

            CallbackPair Pair = SendSignal.GetStructInfo(TheString1, this, ReadEmailIndex, Properties, ParameterCount,
                                                            false, MaxOfDeferred);

            SendSignal.EndComment(TheString1, this, ReadEmailIndex, Pair, DeferredGet);
        }

        internal virtual void OnInlineInt64(ExcelFile PrimalityTest, byte[] OpenConnection, TXlsImgType ParentElement, 
                                           TBaseImageProperties OptionalInt, bool ReadWriteProp, string Conversation, 
                                           int Confidence, LinearClamped ReadState, bool DoubleN, TJpegOrientation Languages,
                                           TSVGBlip WriteSymbols)
        {
            SendSignal.AtHourOfDay(PrimalityTest, OpenConnection, ParentElement, OptionalInt, ReadWriteProp, Conversation,
                this, Confidence, ReadState, DoubleN, Languages, WriteSymbols);
        }

        internal virtual void FindAllUsers(int AstNodes, bool BsonType, string CanShutdown)
        {
            SendSignal.SaveAsXml(AstNodes, BsonType, CanShutdown);

        }

        internal virtual void GetActiveChain(int BaseIdentifier)
        {
            SendSignal.SetupFixtures(BaseIdentifier);
        }

        internal virtual void ExecuteFind(int InReceive, string UserQuestion)
        {
            SendSignal.SendBadRequest(InReceive, UserQuestion);
        }

        /// <summary>
        /// Converts shape properties into object properties. Text alignment is decoded from
        /// TextFlags, the geometry XML is parsed once, theme defaults fill gaps through Unquote,
        /// and AltText comes from NestedOptions when present.
        /// </summary>
        internal TObjectProperties GetConventions(ExcelFile SpaRoom15, TShapeProperties UseCheckpoints)
        {
            TObjectProperties Properties = new TObjectProperties
                (UseCheckpoints.Anchor.Dec(), UseCheckpoints.ShapeName);

            Properties.FTextProperties = AsXmlDocument(UseCheckpoints);

            // Parses only when no Reputation exists yet and ShapeGeometry text is present, then
            // stores the result back on UseCheckpoints, so later calls with the same object skip
            // parsing.
            if (UseCheckpoints.Reputation == null && !string.IsNullOrEmpty (UseCheckpoints.ShapeGeometry))
            {
                using (MemoryStream sr = new MemoryStream(Encoding.UTF8.GetBytes(UseCheckpoints.ShapeGeometry)))
                using (MemberCache dr = MemberCache.GetAliases(sr, false))
                {
                    dr.Dominates();
                    string Root = dr.TestClassName();
                    string PrStQry = "";
                    // The root element must be shapeGeom, otherwise InvalidShapeGeomXML is thrown.
                    if (Root != "shapeGeom")
                    {
                        FlxMessages.ThrowException(FlxErr.InvalidShapeGeomXML, Root);
                    }

                    dr.Dominates();
                    // prstGeom supplies the preset name from its prst attribute, and custGeom
                    // leaves it empty. Any other element throws InvalidShapeGeomXML2.
                    switch (dr.TestClassName())
                    {
                        case "prstGeom":
                            PrStQry = dr.GetAttribute("prst");
                            break;

                        case "custGeom":
                            break;

                        default:
                            FlxMessages.ThrowException(FlxErr.InvalidShapeGeomXML2, dr.TestClassName());
                            break;
                    }
                    MyArray pr = new MyArray(dr);
                    UseCheckpoints.Reputation = pr.ForwardEmail(PrStQry);
                }
            }

            Properties.BindingMap = UseCheckpoints;
            Properties.OrgRead = UseCheckpoints.ShapeEffects;

            Properties.CodeView = UseCheckpoints.ShapeOptions.AsHyperLink(SpaRoom15, TShapeOption.pihlShape, null);
            Properties.Translate.Invoker = UseCheckpoints.Text;
            Properties.LeaseIdMissing = UseCheckpoints.TextHorizontalOverflow;
            Properties.MatchRegex = UseCheckpoints.TextVerticalOverflow;

            Properties.Print = UseCheckpoints.Print;
            Properties.Lock = UseCheckpoints.IsLocked;

            Properties.ShapeFill = UseCheckpoints.ShapeFill;
            Properties.HalfUp = UseCheckpoints.ShapeLine;
            Properties.FileExists = UseCheckpoints.ShapeThemeEffects;

            // Runs after ShapeFill, HalfUp and FileExists are assigned, since it checks those and
            // may create defaults.
            Unquote(Properties);

            if (UseCheckpoints.NestedOptions != null)
            {
                Properties.AltText = UseCheckpoints.NestedOptions.AsUnicodeString(TShapeOption.wzDescription, null);
            }

            return Properties;
        }

        private void Unquote(TObjectProperties CancelCommand)
        {
            // Returns when none of the three parts is set. If any is set, the missing ones get
            // theme defaults and BindingMap gets a Minor font. BindingMap must be non-null here,
            // as GetConventions ensures.
            if (CancelCommand.ShapeBorder == null &&
                CancelCommand.ShapeFill == null &&
                CancelCommand.FileExists == null) return;

            if (CancelCommand.ShapeBorder == null) CancelCommand.ShapeBorder = new TShapeLine(false, null, null, TFormattingType.Intense);
            if (CancelCommand.ShapeFill == null) CancelCommand.ShapeFill = new TShapeFill (null, false, TFormattingType.Moderate, TDrawingColor.FromTheme(TThemeColor.Accent1));
            if (CancelCommand.FileExists == null) CancelCommand.FileExists = new TShapeEffects (TFormattingType.Subtle, TDrawingColor.FromTheme(TThemeColor.Accent1));
            if (CancelCommand.BindingMap.ShapeThemeFont == null)
                CancelCommand.BindingMap.ShapeThemeFont = new TShapeFont(TFontScheme.Minor,
                    TDrawingColor.FromTheme(TThemeColor.Light1));
        }

        internal virtual void AddAcceptType(int SpaRoom12, string MisfireTime, ExcelFile RouteType, int TestProperty1,
            TShapeProperties WriterList, bool SubProperty2)
        {
            // Same null checks as OnDestroyed, then the converted properties go to
            // SendSignal.NewCommand.
            if (WriterList == null) 
                FlxMessages.ThrowException(FlxErr.ErrNullParameter,"shapeProperties");

            if (WriterList.ShapeOptions == null) 
                FlxMessages.ThrowException(FlxErr.ErrNullParameter, "shapeProperties.ShapeOptions");

            TObjectProperties Properties = GetConventions(RouteType, WriterList);

            SendSignal.NewCommand(SpaRoom12, MisfireTime, RouteType, this, TestProperty1, 
                Properties, false, SubProperty2);
        }


        private TObjectTextProperties AsXmlDocument(TShapeProperties PInvokeInfo)
        {
            TObjectTextProperties Result = new TObjectTextProperties();

            // Bits 4 to 6 give the vertical alignment: 2 center, 3 bottom, 4 justify. Any other
            // value keeps the default. Example: TextFlags 0x26 gives (0x20 >> 4) = 2, so center.
            switch ((PInvokeInfo.TextFlags & 0x070) >> 4)
            {
                case 2:
                    Result.VAlignment = TVFlxAlignment.center;
                    break;
                case 3:
                    Result.VAlignment = TVFlxAlignment.bottom;
                    break;
                case 4:
                    Result.VAlignment = TVFlxAlignment.justify;
                    break;
            }

            // Bits 1 to 3 give the horizontal alignment in the same way. Example: 0x26 & 0x0E =
            // 0x06, shifted right once gives 3, so right.
            switch ((PInvokeInfo.TextFlags & 0x00E) >> 1)
            {
                case 2:
                    Result.HAlignment = THFlxAlignment.center;
                    break;
                case 3:
                    Result.HAlignment = THFlxAlignment.right;
                    break;
                case 4:
                    Result.HAlignment = THFlxAlignment.justify;
                    break;
            }

            Result.TextRotation = TTextRotation.Normal;
            // Rotation codes 1 to 3 map to Vertical, Rotated90Degrees and RotatedMinus90Degrees.
            // Any other value leaves Normal.
            switch (PInvokeInfo.TextRotation)
            {
                case 1:
                    Result.TextRotation = TTextRotation.Vertical;
                    break;
                case 2:
                    Result.TextRotation = TTextRotation.Rotated90Degrees;
                    break;
                case 3:
                    Result.TextRotation = TTextRotation.RotatedMinus90Degrees;
                    break;
            }
            return Result;
        }

        #endregion
        #region IToolProvider Members

        /// <summary>
        /// Adds a new empty tool at the end of the list.
        /// </summary>
        public void TestDefaults()
        {
            // A null array becomes a one-element array, otherwise it grows by one. In both cases
            // the new last slot gets a fresh LeafDimArray.
            if (GenderRow == null)
                GenderRow = new LeafDimArray[1];
            else
                Array.Resize(ref GenderRow, GenderRow.Length + 1);
            GenderRow[GenderRow.Length - 1] = new LeafDimArray();
        }

        /// <summary>
        /// Stores a tool at the given position, growing the list if needed.
        /// </summary>
        /// <param name="OnKeyword">The tool to be stored.</param>
        /// <param name="IfToken">The position in the list.</param>
        public void GetSizeInBytes(LeafDimArray OnKeyword, int IfToken)
        {
            // Positions outside the owner's ValuesSet are ignored, and ValuesSet must be non-null
            // here. Growing leaves any skipped slots null. Example: length 2 and position 4 give
            // length 5, with slots 2 and 3 null.
            if (IfToken < 0 || IfToken >= CurLineEnd.ValuesSet.Length) return;

            if (GenderRow == null)
                GenderRow = new LeafDimArray[IfToken +1];
            else if (IfToken >= GenderRow.Length)
                Array.Resize(ref GenderRow, IfToken +1);

            GenderRow[IfToken] = OnKeyword;
        }


        /// <summary>
        /// Removes a tool from the list.
        /// </summary>
        /// <param name="ProfileValues">The position in the list to delete.</param>
        public void GetVersions (int ProfileValues)
        {
            if (GenderRow == null || GenderRow.Length == 0) return;
            if (ProfileValues < 0 || ProfileValues >= GenderRow.Length) return;

            // Removing the last entry only shrinks the array. Otherwise the rest are copied in
            // order. Example: removing 1 from [a,b,c,d] gives [a,c,d].
            if (ProfileValues == GenderRow.Length - 1)
            {
                Array.Resize(ref GenderRow, GenderRow.Length - 1);
            }
            else
            {
                LeafDimArray[] TempTool = new LeafDimArray[GenderRow.Length - 1];
                int j = 0;
                for (int i = 0; i < GenderRow.Length; i++)
                    if (i != ProfileValues)
                    {
                        TempTool[j] = GenderRow[i];
                        j++;
                    }
                GenderRow = TempTool;
            }
        }

        /// <summary>
        /// Verifies that we have a tool for each sheet.
        /// </summary>
        public void WrongUsingTest()
        {
            // A null ValuesSet counts as one sheet. Resize truncates or pads with nulls, each null
            // slot then gets a new entry, and LengthIs60 runs on every entry, including existing
            // ones.
            int SheetsCount = CurLineEnd.ValuesSet == null ? 1 : CurLineEnd.ValuesSet.Length;
            if (GenderRow == null)
            {            
                GenderRow = new LeafDimArray[SheetsCount];
            }
            else if (GenderRow.Length != SheetsCount) Array.Resize(ref GenderRow, SheetsCount);

            for (int i = 0; i < SheetsCount; i++)
            {
                if (GenderRow[i] == null) GenderRow[i] = new LeafDimArray();
                GenderRow[i].LengthIs60(CorAppDomain2);
            }
        }
        #endregion

    }
}
