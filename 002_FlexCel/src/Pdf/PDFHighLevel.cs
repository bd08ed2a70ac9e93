/*
 * Provides the helper types a PDF writer uses around its output stream and structure tagging.
 * AsyncAction sends data to the output by one of two paths: through a StopBuilder stage, or
 * straight to the stream. A signer wraps that stream in a FakeRouteCache, and while a
 * StatementList is active the data is buffered in it until flushed. A pending CommandEndText token
 * is written before the next data. CacheAttribute, CharLiteral and RtlPlugin gather per-page and
 * per-sheet tagging data and later emit it through IPdfPageTagger and IPdfTagger calls.
 * ContentType collects code-to-value mappings and renders them as CMap bfchar and bfrange
 * sections, while HostMetaProxy loads token strings from resources once.
 */
using System;
using FlexCel.Core;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace FlexCel.Pdf
{
	#region Internal Classes
    internal class AsyncAction : IDisposable
    {
        /// <summary>
        /// Final destination of all output: the caller's stream, or a FakeRouteCache wrapping it
        /// when a signer exists.
        /// </summary>
        private readonly Stream IsKeywordRole;
        /// <summary>
        /// The same object as IsKeywordRole when signing, otherwise null; members that use it
        /// require a signer.
        /// </summary>
        [Borrower]
        private readonly FakeRouteCache Constructors;
        /// <summary>
        /// True while writes pass through SubtractRole; changed only through ParentHwnd.
        /// </summary>
        private bool Streams;
        private StopBuilder SubtractRole;

        /// <summary>
        /// When set, MessageText is written ahead of the next data and then cleared; GetSetting1
        /// writes it without any new data.
        /// </summary>
        internal bool OrgAdmin;
		private readonly byte[] MessageText;

        private readonly TPdfSignature OnCompletion;
		private readonly TPdfSigner DEFAULT;

        private readonly TPdfType ElementTypes;

        /// <summary>
        /// Receives writes while RawBytes is true. ExactArity suspends that during a flush, so what
        /// the flush produces reaches the stream instead of going back into this buffer.
        /// </summary>
        private StatementList CryptoSetup;
        private bool ExactArity;

        private readonly bool LoopContinue;
        private readonly TPdfVersion IdConvention;

        internal AsyncAction(Stream IsCharSetAuto, TPdfSignature GroupType, TPdfType OptAttributes, bool ToolBar, TPdfVersion Surface)
        {
            ElementTypes = OptAttributes;
            IdConvention = Surface;
            // Bytes of the CommandEndText token followed by a newline, emitted whenever OrgAdmin
            // is pending.
            MessageText = Detail.ClientType.GetBytes(TPdfTokens.GetString(TPdfToken.CommandEndText) + HostMetaProxy.WorkerBuses);
			OnCompletion = GroupType;
			// A signature without a SignerFactory raises ErrUnassingedSignerFactory. With no
			// signature at all, output goes to the stream unwrapped.
			if (OnCompletion != null)
			{
				if (OnCompletion.SignerFactory != null)
				{
					DEFAULT = OnCompletion.SignerFactory.CreateSigner();
				}
				else
				{
					PdfMessages.ThrowException(PdfErr.ErrUnassingedSignerFactory);
				}
			}
			if (DEFAULT == null)
			   IsKeywordRole = IsCharSetAuto;
			else
                IsKeywordRole = new FakeRouteCache(IsCharSetAuto, DEFAULT);
            Constructors = IsKeywordRole as FakeRouteCache;
            LoopContinue = ToolBar;
        }

		public bool Uptime { get
		{
			return OnCompletion != null;
		} }


        public bool ParentHwnd
        {
            get
            {
                return Streams;
            }
            // Turning on creates SubtractRole only once and reuses it later, calling TestLightness
            // each time. Turning off calls IsOddWorks with the output stream. Setting the value it
            // already holds only stores it again.
            set
            {
                if (value && !Streams)
                {
                    if (SubtractRole == null) SubtractRole = new StopBuilder();
                    SubtractRole.TestLightness();
                }
                else if (!value && Streams)
                {
                    if (SubtractRole != null) SubtractRole.IsOddWorks(IsKeywordRole);
                }

                Streams = value;
            }
        }


        /// <summary>
        /// Runs a whole buffer through a fresh StopBuilder into memory and returns the bytes; it
        /// touches no instance state.
        /// </summary>
        public static byte[] SetQuery(byte[] IsOperator)
        {
            using (StopBuilder cbZip = new StopBuilder())
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    cbZip.EmitFieldSize(IsOperator, 0, ms);
                    return ms.ToArray();
                }
            }
        }

        #region Buffer
        /// <summary>
        /// Only safe way to flush all remaining data.
        /// </summary>
        public void GetSetting1()
        {
            // While Streams is on, pending MessageText goes through SubtractRole, so it follows
            // the same path as the data.
            if (Streams)
            {
                if (OrgAdmin)
                {
                    SubtractRole.Rewrite(MessageText, 0, IsKeywordRole);
                    OrgAdmin = false;
                }
            }
            else
            {
                if (OrgAdmin)
                {
                    IsKeywordRole.Write(MessageText, 0, MessageText.Length);
                    OrgAdmin = false;
                }
            }
        }

        /// <summary>
        /// WARNING: Do not call this before making sure you already flushed the contents in the other elements.
        /// </summary>
        public void GetMagnitude(byte[] Success)
        {
            HasMoreData(Success, 0, Success.Length);
        }

        public void HasMoreData(byte[] WholeWords, int ActualSize, int Pooled)
        {
            // Buffered mode comes first: pending MessageText is not written here and stays pending
            // until a later direct write or flush.
            if (RawBytes)
            {
                CryptoSetup.GetData(WholeWords, ActualSize, Pooled);
                return;
            }

            if (Streams)
            {
                if (OrgAdmin)
                {
                    SubtractRole.Rewrite(MessageText, 0, IsKeywordRole);
                    OrgAdmin = false;
                }

				SubtractRole.GetNamedColor(WholeWords, ActualSize, Pooled, IsKeywordRole);
            }
            else
            {
                if (OrgAdmin)
                {
                    IsKeywordRole.Write(MessageText, 0, MessageText.Length);
                    OrgAdmin = false;
                }
				IsKeywordRole.Write(WholeWords, ActualSize, Pooled);
            }
        }

		/// <summary>
		/// Use with extreme care!! Some things may not work if you write directly to the stream.
		/// </summary>
		public Stream GetMembersImpl()
		{
			// Flushing first keeps pending MessageText ahead of anything the caller writes to the
			// stream directly.
			GetSetting1();
			return IsKeywordRole;
		}

        public long TypeInstance { get 
        {
            return (IsKeywordRole.Length);
        } }

        public long ClientSecret { get 
        {
            return (IsKeywordRole.Position);
        } }

        /// <summary>
        /// Valid only when a signer exists, because Constructors is null otherwise; CredDelete and
        /// BasicDefault share that requirement.
        /// </summary>
        public long IndexLocals { get 
        {
            return (Constructors.IsListening);
        } }

        public void CredDelete(int LengthLength)
        {
            Constructors.CountCommit(LengthLength);
        }

        public void BasicDefault(byte[] DefaultRadius2, int AskForTime)
        {
            Constructors.QuoteWraps(DefaultRadius2, AskForTime);
        }
        #endregion

        #region Signatures
        /// <summary>
        /// Requires a signer; DEFAULT stays null when no signature was given.
        /// </summary>
        internal int CreateTagCache()
        {
            return DEFAULT.EstimateLength();
        }
        #endregion

        #region Streams
        /// <summary>
        /// False while GetSummary runs, so output produced by the buffer itself is not fed back
        /// into it.
        /// </summary>
        internal bool RawBytes  
        { get 
        {
            return CryptoSetup != null && !ExactArity;
        } }

        /// <summary>
        /// PDF 1.3 output never buffers. Otherwise any open buffer is flushed first, so each new
        /// StatementList starts empty.
        /// </summary>
        internal void NotJson1(Return QnAServices)
        {
            if (IdConvention == TPdfVersion.PDF13) return;

            GetSummary(QnAServices);
            CryptoSetup = new StatementList(LoopContinue);
        }

        /// <summary>
        /// ExactArity is reset in finally even if GetUsedFields throws; the buffer is disposed and
        /// dropped only after a successful flush.
        /// </summary>
        internal void GetSummary(Return Amounts)
        {
            if (CryptoSetup != null)
            {
                ExactArity = true;
                try
                {
                    CryptoSetup.GetUsedFields(this, Amounts);
                }
                finally
                {
                    ExactArity = false;
                }

                CryptoSetup.Dispose();
                CryptoSetup = null;
            }
        }

        internal void NormalizeUri(Return ContentPreview, int WarningAssert)
        {
            if (!RawBytes) return;
            // Once CurrentPage exceeds 90, the buffer is flushed and replaced before anything is
            // added. Example: at 91 it flushes, and WarningAssert goes into the new list.
            if (CryptoSetup.CurrentPage > 90) 
            {
                GetSummary(ContentPreview);
                NotJson1(ContentPreview);
            }
            CryptoSetup.BatchInsert(WarningAssert);
        }

        /// <summary>
        /// Allocates an id from Values4 on the first request for each buffer and caches it in
        /// CygwinPath, where a negative value means none yet. Returns -1 when not buffering.
        /// </summary>
        internal int TestAllNulls(Return Values4)
        {
            if (!RawBytes) return -1;
            if (CryptoSetup.CygwinPath < 0)
            {
                CryptoSetup.CygwinPath = Values4.TryGet();
            }
            return CryptoSetup.CygwinPath;
        }

        /// <summary>
        /// CurrentPage minus one, or -1 when not buffering.
        /// </summary>
        internal int RealObject
        {
            get
            {
                if (!RawBytes) return -1;
                return checked(CryptoSetup.CurrentPage - 1);
            }
        }
        #endregion


        /// <summary>
        /// Only the FakeRouteCache wrapper is closed; a stream passed in without a signer is left
        /// open for its owner.
        /// </summary>
        public void Dispose()
        {
			if (DEFAULT != null)
				DEFAULT.Dispose();

            if (SubtractRole != null) SubtractRole.Dispose();
            if (Constructors != null) Constructors.Close();
            if (CryptoSetup != null)  CryptoSetup.Dispose();

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// False only for PDFA1 output.
        /// </summary>
        public bool OAuthVersion { get
        {
			return ElementTypes != TPdfType.PDFA1;	
        } }
    }

    internal class VDirTool : IDisposable
    {
        private readonly MemoryStream TryReadString;
        #region Constructors
        internal VDirTool()
        {
            TryReadString = new MemoryStream();
        }
        #endregion

        #region Properties
        internal MemoryStream EmptyContent {get { return TryReadString;}}

        internal long Copyright { get { return TryReadString.Length;} }
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            TryReadString.Close();
            GC.SuppressFinalize(this);
        }

        #endregion
    }

    /// <summary>
    /// Pairs a ushort with a ProfilingLevel; the int constructor wraps the value as a single-entry
    /// ProfilingLevel.
    /// </summary>
    internal struct PersonForXml
    {
        public ushort AllVersion;
        public ProfilingLevel FieldBuilders;
        public PersonForXml(ushort Values, int RootPath)
        {
            AllVersion = Values;
            FieldBuilders = new ProfilingLevel(RootPath);
            
        }

        public PersonForXml(ushort Applies, ProfilingLevel SubClassMaps)
        {
            AllVersion = Applies;
            FieldBuilders = SubClassMaps;

        }
    }

    internal struct NamedModule
    {
        public readonly string HasPredicate;
        public string ElementNames;
        public SortTypeFlag[] EndOfInput;
        public SortTypeFlag[] Unidentified;

        public LiHSimulation SchedName;
        /// <summary>
        /// Only strings flagged SigLock go through Richstatus.Uncollapse, which fills ElementNames
        /// and both arrays. Other strings keep their own text and null arrays.
        /// </summary>
        public NamedModule(string MessageHandler)
        {
            HasPredicate = MessageHandler;
            SchedName = Command4(MessageHandler);
            if ((SchedName & LiHSimulation.SigLock) != 0)
            {
                ElementNames = Richstatus.Uncollapse(MessageHandler, out EndOfInput, out Unidentified);
            }
            else
            {
                ElementNames = HasPredicate;
                EndOfInput = null;
                Unidentified = null;
            }
        }

        public bool EncodedName { get { return (SchedName & LiHSimulation.DwSubBuild) != 0; } }
        public bool Rights { get { return (SchedName & LiHSimulation.SigLock) != 0; } }

        /// <summary>
        /// Starts from KnownTypeTable, ORs in DwSubBuild for any character GetSomeList rejects and
        /// SigLock for any character MediaDirective accepts. Scanning stops once Result equals
        /// OuterJoined, and an empty string yields KnownTypeTable.
        /// </summary>
        private static LiHSimulation Command4(string TextViewState)
        {
            LiHSimulation Result = LiHSimulation.KnownTypeTable;
            for (int i = 0; i < TextViewState.Length; i = checked(i + 1))
            {
                if (!SocketArgsPool.GetSomeList(TextViewState[i])) Result |= LiHSimulation.DwSubBuild;
                if (Richstatus.MediaDirective(TextViewState[i])) Result |= LiHSimulation.SigLock;
                if (Result == LiHSimulation.OuterJoined) return Result;
            }
            return Result;
        }
    }
    #endregion

    #region Tagging
    /// <summary>
    /// Records, per content index of one page, which object id was tagged there, so AccessDenied
    /// can later write them all as one array.
    /// </summary>
    internal class CacheAttribute : StringSegment, IPdfPageTagger
    {
        /// <summary>
        /// Written as the Pg reference of every content tag this instance produces.
        /// </summary>
        private readonly int CharsLine;
        private readonly List<int> FAddrTaken;

        public CacheAttribute(AsyncAction LineNumber, Return TokenValidator, Twitter LastCheckpoint, int MissingElement): base(LineNumber, TokenValidator, LastCheckpoint)
        {
            CharsLine = MissingElement;
            FAddrTaken = new List<int>();
        }


        #region IPdfTagger Members

        public void AddContentTag(int Difference, int Confidence, int ShowToDoList, string SectionType, string Mapped3)
        {
            // The delegate adds the K and Pg entries to what HasClaims writes for this tag.
            HasClaims(Difference, Confidence, SectionType, Mapped3, delegate
                {
                    DateAuto.Detect(PrivateString, TPdfToken.KName, ShowToDoList);
                    DateAuto.Current(PrivateString, TPdfToken.PgName, FadeInFunction.CommitChanges(CharsLine));
                } );

            // Pads with -1 up to ShowToDoList so the list can be indexed by it. Example: with 2
            // entries and ShowToDoList 4, indices 2 to 4 are added as -1 and index 4 then gets
            // Difference. A later tag at the same index replaces the earlier one.
            for (int i = FAddrTaken.Count; i <= ShowToDoList; i = checked(i + 1)) FAddrTaken.Add(-1);
            FAddrTaken[ShowToDoList] = Difference;
        }
        #endregion

        internal int AccessDenied()
        {
            // With no tags, no array object is written and -1 is returned.
            if (FAddrTaken.Count <= 0) return -1;

            int NewID = SchedSignaler.TryGet();
            FadeInFunction.Unprocessed(SchedSignaler, PrivateString, NewID);

            Detail.ParseAliasList(PrivateString, TPdfTokens.GetString(TPdfToken.OpenArray));
            // Gaps left by padding are written as null, so array positions keep matching content
            // indices.
            foreach (int Kid in FAddrTaken)
            {
                if (Kid < 0) Detail.Test3x1(PrivateString, TPdfTokens.GetString(TPdfToken.NullText));
                else FadeInFunction.InvalidateAll(PrivateString, Kid);
            }
            Detail.Test3x1(PrivateString, TPdfTokens.GetString(TPdfToken.CloseArray));

            FadeInFunction.PutAsString(PrivateString);
            return NewID;
        }
    }

    /// <summary>
    /// Writes each role as two names to the shared AsyncAction; for example, AddRole("A", "B")
    /// emits "/A/B".
    /// </summary>
    internal class CaretLayer : IPdfRoleTag
    {
        [Borrower]
        private readonly AsyncAction NestedPrivate;

        public CaretLayer(AsyncAction HasLayoutInfo)
        {
            NestedPrivate = HasLayoutInfo;
        }

        #region IPdfRoleTag Members

        public void AddRole(string ModFlags, string CommandSuffix)
        {
            Detail.Test3x1(NestedPrivate, "/" + ModFlags + "/" + CommandSuffix);
        }
        #endregion
    }

    internal class SparkleAbout
    {
        public readonly int Decimal128;
        public readonly string CacheControl;
        public readonly PUTAttribute CallConvMask;

        public SparkleAbout(int LineTrackers, string RankCode, PUTAttribute TotalHeight)
        {
            Decimal128 = LineTrackers; CacheControl = RankCode; CallConvMask = TotalHeight;
        }

        public string IsFrozen { get
        {
            return FindDetail(CallConvMask);
        } }

        /// <summary>
        /// TableNotFound maps to "Chart"; every other value maps to "Figure".
        /// </summary>
        public static string FindDetail(PUTAttribute UserBinPath)
        {
            switch (UserBinPath)
            {
                case PUTAttribute.TableNotFound:
                    return "Chart";
                default:
                    return "Figure";
            }
        }        
    }

    /// <summary>
    /// Collects figures and table cells for one sheet; OnPaste later turns them into content tags.
    /// </summary>
    internal class CharLiteral
    {
        private readonly List<SparkleAbout> Title = new List<SparkleAbout>();
        private readonly List<int> PropertySender = new List<int>();
        private int AndHasValue = -1;
        private int VnodeProcess = -1;
        private int GripSize;

        internal void Manage(int ArrayIndex, string LanguageVendor, PUTAttribute CanUndo)
        {
            Title.Add(new SparkleAbout(ArrayIndex, LanguageVendor, CanUndo));
        }

        /// <summary>
        /// The first call fixes the starting content index (Selector) and the lowest column
        /// (ResultType). Later calls must advance Selector by exactly one and never go below that
        /// column, or ErrInternal is thrown. PropertySender counts cells per column offset.
        /// Example: calls with ResultType 5, 5, 7 and Selector 10, 11, 12 leave AndHasValue 5,
        /// VnodeProcess 10, GripSize 3 and PropertySender [2,0,1].
        /// </summary>
        internal void GetStructField(int ResultType, int Percent, int Selector)
        {
            if (GripSize == 0)
            {
                VnodeProcess = Selector;
                AndHasValue = ResultType;
            }
            else
            {
                if (checked(VnodeProcess + GripSize) != Selector) FlxMessages.ThrowException(FlxErr.ErrInternal);
                if (ResultType < AndHasValue) FlxMessages.ThrowException(FlxErr.ErrInternal);
            }

            GripSize = checked(GripSize + 1);
            for (int i = PropertySender.Count; i <= checked(ResultType - AndHasValue); i = checked(i + 1)) PropertySender.Add(0);
            PropertySender[checked(ResultType - AndHasValue)] = checked(PropertySender[checked(ResultType - AndHasValue)] + 1);
        }

        /// <summary>
        /// Row hands out cell ids and content indices across the column offsets in order, so cells
        /// are expected to arrive grouped by column. Continuing the example with FirstID 100:
        /// column 5 gets ids 100 and 101 on content 10 and 11, column 6 is skipped by AddProperty,
        /// and column 7 gets id 102 on content 12.
        /// </summary>
        internal void OnPaste(RtlPlugin BaseAddTask, IPdfPageTagger SpaceId)
        {
            if (BaseAddTask.Negate)
            {
                int FirstID = SpaceId.GetObjectIds(GripSize);
                int Row = 0;
                for (int Col = 0; Col < PropertySender.Count; Col = checked(Col + 1))
                {
                    checked { BaseAddTask.AddProperty(FirstID + Row, AndHasValue + Col, PropertySender[Col]); }
                    for (int i = 0; i < PropertySender[Col]; i = checked(i + 1))
                    {
                        // Each cell's parent id is Test2x1x2() + AndHasValue - 1 + Col, an offset
                        // from the table's base id.
                        checked { SpaceId.AddContentTag(FirstID + Row, BaseAddTask.Test2x1x2() + AndHasValue - 1 + Col, VnodeProcess + Row, "TD", null); }
                        Row = checked(Row + 1);
                    }
                }
            }
            // Figures are tagged under the sheet id JtRound. Their id range is recorded on
            // BaseAddTask so that CreateElement lists them.
            int FirstFigID = SpaceId.GetObjectIds(Title.Count);
            for (int i = 0; i < Title.Count; i = checked(i + 1))
            {
                SpaceId.AddContentTag(checked(FirstFigID + i), BaseAddTask.JtRound, Title[i].Decimal128, Title[i].IsFrozen, Title[i].CacheControl);
            }
            BaseAddTask.WordBoundary1(new UserCast(FirstFigID, Title.Count));
        }

    }

    /// <summary>
    /// Tagging state for one sheet: JtRound is the sheet id, NewPageBlob exists only when Anonymous
    /// is positive, and Base64Encoded gathers id ranges from CharLiteral.OnPaste.
    /// </summary>
    internal class RtlPlugin
    {
        public readonly int JtRound;
        private readonly TMultipleSubst NewPageBlob;
        public List<UserCast> Base64Encoded = new List<UserCast>();
        private readonly TSheetType MessageQueue;

        internal RtlPlugin(int RequestFormat, int Anonymous, int FloatGlobalId, int AtTime, int IsMacro, bool LeafChildren, TSheetType HotelTypes)
        {
            JtRound = RequestFormat;
            MessageQueue = HotelTypes;
            if (Anonymous > 0) NewPageBlob = new TMultipleSubst(Anonymous, FloatGlobalId, AtTime, IsMacro, LeafChildren);
        }

        internal void WordBoundary1(UserCast StatusBarText)
        {
            Base64Encoded.Add(StatusBarText);
        }

        /// <summary>
        /// Registers the table first, then the sheet tag, whose children come from CreateElement.
        /// </summary>
        internal void Properties(int WriterSettings, IPdfTagger CommandName)
        {
            if (NewPageBlob != null) NewPageBlob.AddInstance(JtRound, CommandName);

            CommandName.AddStructTag(JtRound, WriterSettings, CreateElement(), BeforeTestRun(), null);
        }

        private string BeforeTestRun()
        {
            switch (MessageQueue)
            {
                case TSheetType.Chart:
                    return "Chartsheet";
                case TSheetType.Dialog:
                    return "Dialogsheet";
                case TSheetType.Macro:
                    return "Macrosheet";
                default:
                    return "Worksheet";
            }
        }

        /// <summary>
        /// Lazy iterator, so NewPageBlob and Base64Encoded are read when it is enumerated, not when
        /// it is created. It yields the table ids from ActualPos for SubTypes ids, then each range
        /// from Superposition for GenericExecute ids. Example: ranges (100, 2) and (200, 1) yield
        /// 100, 101, 200.
        /// </summary>
        private IEnumerable<int> CreateElement()
        {
            int ActualCol = -1;
            if (NewPageBlob != null)
            {
                for (int Col = 0; Col < NewPageBlob.SubTypes; Col = checked(Col + 1))
                {
                    ActualCol = checked(NewPageBlob.ActualPos + Col);
                    yield return ActualCol;
                }
            }

            for (int Col = 0; Col < Base64Encoded.Count; Col = checked(Col + 1))
            {
                for (int Row = 0; Row < Base64Encoded[Col].GenericExecute; Row = checked(Row + 1))
                {
                    ActualCol = checked(Base64Encoded[Col].Superposition + Row);
                    yield return ActualCol;
                }
            }
        }

        /// <summary>
        /// Requires a table; Negate tells whether one exists.
        /// </summary>
        internal int Test2x1x2()
        {
            return NewPageBlob.DrainSessions;
        }

        internal void AddProperty(int FloatRect, int NameSpecified, int ArrayItemCount)
        {
            // A count of zero, or a sheet without a table, adds nothing.
            if (ArrayItemCount == 0 || NewPageBlob == null) return;

            NewPageBlob.AskToLogin(FloatRect, NameSpecified, ArrayItemCount);
        }

        public bool Negate
        {
            get
            {
                return NewPageBlob != null;
            }
        }
    }

    /// <summary>
    /// Loads the resource string for each TPdfToken value once, at type initialization, into an
    /// array indexed by the enum's int value. Names with no resource entry get null, and every enum
    /// value must be below 338.
    /// </summary>
    internal static class HostMetaProxy
    {
        private static string[] AddSingle()
        {
            System.Resources.ResourceManager rm = new System.Resources.ResourceManager("FlexCel.Pdf.pdftokens", FlexCel.Core.ServiceFactory.OnSave());
            Array ar1 = ActionCallBase.IsAliasUsed(typeof(TPdfToken));
            string[] Result = new string[338];
            foreach (TPdfToken Name in ar1)
            {
                string p = rm.GetString(Name.ToString());
                Result[(int)Name] = p;
            }
            return Result;
        }

        private static readonly string[] VisualLine = AddSingle();

        public static string TestFloor(TPdfToken Token)
        {
            return VisualLine[(int)Token];
        }

        /// <summary>
        /// Newline appended after tokens, as in AsyncAction's MessageText.
        /// </summary>
        internal static readonly string WorkerBuses = '\n'.ToString();
    }
    #endregion

    #region HelperStructs

    /// <summary>
    /// Holds a first value Aliases plus optional further values FullSize. AutoLoggerName counts
    /// them all, and OnCanceled indexes them with 0 meaning Aliases. Example: (5, [6,7]) has a
    /// count of 3, and OnCanceled(2) returns 7. The index must stay below the count.
    /// </summary>
    internal struct ProfilingLevel
    {
        public readonly int Aliases;
		public readonly int[] FullSize;

        public ProfilingLevel(int IsLaunchingNew)
		{
            Aliases = IsLaunchingNew;
			FullSize = null;
		}

		public ProfilingLevel(int IsNonVariant, int[] AllMemberMaps)
		{
            Aliases = IsNonVariant;
            FullSize = AllMemberMaps;
		}

		public int AutoLoggerName
		{
			get
			{
				if (FullSize == null) return 1;
				return checked(1 + unchecked(FullSize.Length));
			}
		}

        internal int OnCanceled(int FauxResultPath)
        {
            if (FauxResultPath == 0) return Aliases;
            return FullSize[checked(FauxResultPath - 1)];
        }
    }

    /// <summary>
    /// Maps codes to ProfilingLevel values and renders them as CMap bfchar and bfrange sections.
    /// </summary>
    internal class ContentType
    {
        private readonly Dictionary<int, ProfilingLevel> Dispatcher;
        public ContentType()
        {
            Dispatcher = new Dictionary<int, ProfilingLevel>();
        }

        /// <summary>
        /// Code 0 always maps to the single value 0, whatever PathInfo holds. For any other code
        /// the first mapping is kept and later ones are ignored.
        /// </summary>
        public void Equality4(int Sprites, ProfilingLevel PathInfo)
        {
            if (Sprites == 0)
            {
                Dispatcher[0] = new ProfilingLevel(0);
                return;
            }

            if (Dispatcher.ContainsKey(Sprites)) return;
            Dispatcher[Sprites] = PathInfo;
        }

        private static string BuildHttpQuery(int IsReadOnly)
        {
            // Uppercase hex, at least four digits, in angle brackets; 65 gives "<0041>".
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "<{0:X4}>", IsReadOnly);
        }

        public string FirstCall()
        {
            StringBuilder RangeRanges = new StringBuilder();
            StringBuilder CodeRangeRanges = new StringBuilder();

            AFunction Keys = new AFunction(Dispatcher.Keys);
            Keys.Sort();

            if (Keys.Count <= 0) return string.Empty;
            int RangeCount = 0;
            int CodeRangeCount = 0;

            int FirstInRange = Convert.ToInt32(Keys[0], System.Globalization.CultureInfo.InvariantCulture);
            int LastInRange = FirstInRange;
            ProfilingLevel RangeStart = Dispatcher[FirstInRange];
            bool RangeConsec = true;

            // The loop runs one extra time with a sentinel that repeats LastInRange. The sentinel
            // can never extend the run, so the last run is always written.
            for (int i = 1; i <= Keys.Count; i = checked(i + 1))
            {
                int NewKey = i == Keys.Count ? LastInRange : Keys[i];
                ProfilingLevel NewRange = i == Keys.Count ? new ProfilingLevel(0) : Dispatcher[NewKey];

                // True when this entry and the previous one are both single values, the value
                // rises by exactly one, and neither the value nor the code has a zero low byte.
                // This keeps a single-start-value range from crossing a 256 boundary.
                bool NewConsec = NewRange.FullSize == null && RangeStart.FullSize == null && NewRange.Aliases == checked(RangeStart.Aliases + 1) &&
                    (NewRange.Aliases & 0xff) != 0 && (NewKey & 0xff) != 0;

                // A run grows with the next consecutive code while its values stay consecutive,
                // and its first three codes join regardless. Once a pair breaks the pattern,
                // RangeConsec turns false and the run becomes an array range that accepts any
                // further consecutive code. Example: codes 0x41 to 0x43 with values 0x41 to 0x43
                // give "<0041><0043><0041>".
                if (checked(LastInRange + 1) == NewKey && (!RangeConsec || checked(NewKey - FirstInRange) < 3 || NewConsec))
                {
                    LastInRange = NewKey;
                    if (RangeConsec) RangeConsec = NewConsec;
                    RangeStart = NewRange;
                    continue;
                }

                // A run of several codes becomes a bfrange line, with either just the first value
                // or an explicit array; a lone code becomes a bfchar line.
                if (FirstInRange < LastInRange)
                {
                    CodeRangeRanges.Append(BuildHttpQuery(FirstInRange));
                    CodeRangeRanges.Append(BuildHttpQuery(LastInRange));
                    if (RangeConsec)
                    {
                        CodeRangeRanges.Append(BuildHttpQuery(LoadPTables(Dispatcher[FirstInRange].Aliases)));
                    }
                    else
                    {
                        CodeRangeRanges.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
                        for (int j = FirstInRange; j <= LastInRange; j = checked(j + 1))
                        {
                            CodeRangeRanges.Append(GetOccurrences(Dispatcher[j]));
                        }
                        CodeRangeRanges.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
                    }
                    CodeRangeRanges.Append("\n");
                    CodeRangeCount = checked(CodeRangeCount + 1);
                }
                else
                {
                    RangeRanges.Append(BuildHttpQuery(FirstInRange));
                    RangeRanges.Append(GetOccurrences(Dispatcher[FirstInRange]));
                    RangeRanges.Append("\n");
                    RangeCount = checked(RangeCount + 1);
                }

                LastInRange = NewKey;
                FirstInRange = NewKey;
                RangeConsec = true;
                RangeStart = NewRange;
            }

            string Result = string.Empty;

            // Each section is preceded by its entry count and left out when empty; no keys at all
            // give an empty string.
            if (RangeCount > 0)
            {
                Result += RangeCount.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + TPdfTokens.GetString(TPdfToken.beginbfchar) + "\n" + RangeRanges.ToString() + TPdfTokens.GetString(TPdfToken.endbfchar) + "\n";
            }

            if (CodeRangeCount > 0)
            {
                Result += CodeRangeCount.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + TPdfTokens.GetString(TPdfToken.beginbfrange) + "\n" + CodeRangeRanges.ToString() + TPdfTokens.GetString(TPdfToken.endbfrange) + "\n";
            }

            return Result;

        }

        /// <summary>
        /// Code points from 65536 up become a UTF-16 surrogate pair, high unit first. Example:
        /// 0x1F600 minus 0x10000 is 0xF600; 0xF600 / 1024 = 0x3D gives 0xD83D, and the remainder
        /// 0x200 gives 0xDE00, printed as D83DDE00.
        /// </summary>
        private static int LoadPTables(int TheGuid1)
        {
            if (TheGuid1 < 65536) return TheGuid1;
            TheGuid1 = checked(TheGuid1 - 65536);
            return ((0xd800 + (TheGuid1 / 1024)) << 16) + (0xdc00 + (TheGuid1 % 1024));
        }

        /// <summary>
        /// Several values are written as one hex string with no separators; more than 254 extra
        /// values raise ErrInvalidUnicodeConversion.
        /// </summary>
        private static string GetOccurrences(ProfilingLevel IsReplicaSet)
        {
            if (IsReplicaSet.FullSize == null) return BuildHttpQuery(LoadPTables(IsReplicaSet.Aliases));
            if (IsReplicaSet.FullSize.Length > 254) PdfMessages.ThrowException(PdfErr.ErrInvalidUnicodeConversion);

            StringBuilder Result = new StringBuilder(string.Format(System.Globalization.CultureInfo.InvariantCulture, "<{0:X4}", LoadPTables(IsReplicaSet.Aliases)));
            for (int j = 0; j < IsReplicaSet.FullSize.Length; j = checked(j + 1))
            {
                Result.Append(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:X4}", LoadPTables(IsReplicaSet.FullSize[j])));
            }
            Result.Append(">");
            return Result.ToString();
        }

        internal bool CreateHash(int TextVersion)
        {
            return Dispatcher.ContainsKey(TextVersion);
        }
    }

    /// <summary>
    /// Pairs a string with a callback that builds text from an AsyncAction and a Return.
    /// </summary>
    internal struct AllocStatus
    {
        public readonly string InputVariables;
        public readonly Func<AsyncAction, Return, string> CraPortTextBox;

        public AllocStatus(string EpochNumber, Func<AsyncAction, Return, string> AssemblyNames)
        {
            InputVariables = EpochNumber;
            CraPortTextBox = AssemblyNames;
        }
    }
    #endregion
}
