/*
 * Small helper types: two stacks, one of strings and one of byte/status records, a mutable
 * settings bundle bound to an ExcelFile, value-equality structs, a wrapper that evaluates through
 * a JsonSettings, and a stack of levels of named entries. PreludeScript and ScriptFixture wrap a
 * Stack and expose count checks so callers can test depth before popping. DoubleOps can be
 * shallow-copied with Locate. ArityException searches its levels newest first, while its reads and
 * writes by index touch only the newest level.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FlexCel.Core
{ 
    /// <summary>
    /// String stack; popping or peeking an empty one throws InvalidOperationException, so callers
    /// check Checksum or TestOneTwo first.
    /// </summary>
    internal class PreludeScript
    {
        private readonly Stack<string> Hash1;

        public PreludeScript()
        {
            Hash1 = new Stack<string>();
        }

        public int Checksum
        { 
            get
            {
                return Hash1.Count;
            }
        }

        /// <summary>
        /// True when at least LanguageParser strings are stacked, for example before popping that
        /// many.
        /// </summary>
        public bool TestOneTwo(int LanguageParser)
        {
            return Hash1.Count >= LanguageParser;
        }

        /// <summary>
        /// Virtual so that MethodPattern can clear its own fields on every push.
        /// </summary>
        public virtual void ParseQRegTest(string ContainerName)
        {
            Hash1.Push(ContainerName);
        }

        public string TopIntent()
        {
            return Hash1.Pop();
        }

        public string EnqueueEvents()
        {
            return Hash1.Peek();
        }
    }

    /// <summary>
    /// Adds three strings that start empty and are cleared on every push; popping leaves them as
    /// they are.
    /// </summary>
    internal class MethodPattern : PreludeScript
    {
        public string PopupHeight;
        public string Escape;
        public string DataSource;

        public MethodPattern()
        {
            PopupHeight = "";
            Escape = "";
            DataSource = "";
        }

        /// <summary>
        /// The base push runs first, then the three fields reset, so after each push they are empty
        /// until the caller sets them.
        /// </summary>
        public override void ParseQRegTest(string AllStreams)
        {
            base.ParseQRegTest(AllStreams);
            PopupHeight = "";
            Escape = "";
            DataSource = "";
        }
    }

    /// <summary>
    /// Immutable record of two bytes, each paired with a LeaseStatus; ScriptFixture stacks these.
    /// </summary>
    internal struct MvxAppStart
	{
		public readonly byte SetHeaders;
		public readonly LeaseStatus AvailableBytes;
        public readonly byte PopupWidth;
        public readonly LeaseStatus SeqRange4;

        public MvxAppStart(byte PreviousUrl, LeaseStatus RequestTracing, byte IsPaused, LeaseStatus Sparkplugs)
        {
            SetHeaders = PreviousUrl;
            AvailableBytes = RequestTracing;
            PopupWidth = IsPaused;
            SeqRange4 = Sparkplugs;
        }

        /// <summary>
        /// Zero bytes with CanSetText and StringField3, the same statuses HandleEsc resets to; this
        /// static field is not readonly, so it can be reassigned.
        /// </summary>
        public static MvxAppStart Transaction = new MvxAppStart(0, LeaseStatus.CanSetText, 0, LeaseStatus.StringField3);
	}

    /// <summary>
    /// Stack of MvxAppStart records shaped like PreludeScript: GetTypeKind pushes, GetCallee pops,
    /// and both pop and peek throw when the stack is empty.
    /// </summary>
    internal class ScriptFixture
    {
        private readonly Stack<MvxAppStart> LineCount;
        public ScriptFixture()
        {
            LineCount = new Stack<MvxAppStart>();
        }

        public int JoinKeyword
        {
            get
            {
                return LineCount.Count;
            }
        }

        public bool TestEnumValues(int IsReuseSlot)
        {
            return LineCount.Count >= IsReuseSlot;
        }

        public virtual void GetTypeKind(MvxAppStart LastListType)
        {
            LineCount.Push(LastListType);
        }

        public MvxAppStart GetCallee()
        {
            return LineCount.Pop();
        }

        #region Private Methods
        /// <summary>
        /// Replaces the top record with one that keeps its two bytes but has its statuses reset to
        /// CanSetText and StringField3. A top record whose bytes are both zero is left untouched,
        /// and an empty stack makes Peek throw.
        /// </summary>
        internal void HandleEsc()
        {
            MvxAppStart tos = LineCount.Peek();
            if (tos.PopupWidth > 0 || tos.SetHeaders > 0)
            {
                LineCount.Pop();
                LineCount.Push(new MvxAppStart(tos.SetHeaders, LeaseStatus.CanSetText, tos.PopupWidth, LeaseStatus.StringField3));
            }
        }
        #endregion
    }


	/// <summary>
	/// Mutable bundle of an ExcelFile, integer settings and flags; TableName mirrors the file's
	/// OptionsDates1904 and is refreshed by TestOneClause when the file changes.
	/// </summary>
	internal class DoubleOps
	{
		#region Variables
        [Borrower]
        internal ExcelFile SocketTimeout;
        
		internal int ChainIndex;
        internal int Answer;
        internal int ConstantField;
        internal int ShowArticles;
        internal int ModeKindImpl;
		internal int CodeWrite;
		internal int Whitespace;
		internal int Gender;
        internal bool Division;
        internal bool ContentMd5;
        [Borrower]
		internal TextTool InheritDemand;
	    internal int ColumnEndTime;
        internal bool TableName;
		#endregion

		#region Constructors
        /// <summary>
        /// Gender always starts at 0, and ColumnEndTime, ContentMd5 and InheritDemand keep their
        /// defaults; TableName is false when Reader is null.
        /// </summary>
        internal DoubleOps(ExcelFile Reader, int LocalEndPoint, int IsGenericTask, int TokenUri, int ShowBaseTypes, int Severity, int Person, int PrecedingQuery, bool ToplevelTypes)
        {
            SocketTimeout = Reader;
            ChainIndex = LocalEndPoint;
            Answer = IsGenericTask;
            ConstantField = TokenUri;
            ShowArticles = ShowBaseTypes;
            ModeKindImpl = Severity;
            CodeWrite = Person;
            Whitespace = PrecedingQuery;
            Gender = 0;
            Division = ToplevelTypes;
            TableName = Reader != null && Reader.OptionsDates1904;
		}
		#endregion

		#region Private Methods
        /// <summary>
        /// MemberwiseClone is shallow: the copy has its own ints and flags but shares the same
        /// ExcelFile and TextTool objects.
        /// </summary>
        internal DoubleOps Locate()
        {
            return (DoubleOps)MemberwiseClone();
        }

        /// <summary>
        /// Errors go to the file's GetJoinClauses; with no file set they are dropped.
        /// </summary>
        internal void EndChange(TUnsupportedFormulaErrorType GroupKeyword, string OpenRecent)
        {
            if (SocketTimeout != null) 
                SocketTimeout.GetJoinClauses(GroupKeyword, OpenRecent);
        }

        /// <summary>
        /// Unlike the constructor, this reads OptionsDates1904 without a null check, so
        /// FaultedReason must not be null; it keeps TableName in step with the new file.
        /// </summary>
        internal void TestOneClause(ExcelFile FaultedReason)
        {
            SocketTimeout = FaultedReason;
            TableName = FaultedReason.OptionsDates1904;
        }


		#endregion

    }

    /// <summary>
    /// Holds a string, an object and an int set by the constructor; the fields are not readonly and
    /// can change later.
    /// </summary>
    internal class SelectionMode
    {
        #region Variables
        internal string ReadEvent;
        internal object RegularLog;
        internal int BacAdjustment;
        #endregion

        #region Constructors and Destructors

        internal SelectionMode(string Annotations, object FixedValue, int Template)
        {
            ReadEvent = Annotations;
            RegularLog = FixedValue;
            BacAdjustment = Template;
        }
        #endregion Constructors and Destructors
    }

    #region struct XLCol
    /// <summary>
    /// Two-int value with equality and hashing over both fields, so equal pairs match as dictionary
    /// or set keys.
    /// </summary>
    internal struct LeafBArray
    {
        internal int MockConfig;
        internal int V11TypeUris;

        internal LeafBArray(int ClassOrder, int Rollovers)
        {
            MockConfig = ClassOrder;
            V11TypeUris = Rollovers;
        }

        /// <summary>
        /// Compares both fields against two plain ints without building a second struct.
        /// </summary>
        internal bool TimeEncode(int MaxDocuments, int ToStringHelper)
        {
            return MockConfig == MaxDocuments && V11TypeUris == ToStringHelper;
        }

        /// <summary>
        /// True when either field is zero or negative.
        /// </summary>
        internal bool ForeachLine()
        {
            return MockConfig <= 0 || V11TypeUris <= 0;
        }


        /// <summary>
        /// A boxed object of any other type is never equal; a matching one is compared through ==.
        /// </summary>
        public override bool Equals(object ForumId)
        {
            if (!(ForumId is LeafBArray)) return false;
            return ((LeafBArray)ForumId) == this;
        }

        public static bool operator ==(LeafBArray TokensList, LeafBArray ViewModelPath)
        {
            return TokensList.MockConfig == ViewModelPath.MockConfig &&
                   TokensList.V11TypeUris == ViewModelPath.V11TypeUris;
        }

        /// <summary>
        /// Exact negation of ==, which keeps the operators and Equals consistent with each other.
        /// </summary>
        public static bool operator !=(LeafBArray TokensList, LeafBArray ViewModelPath)
        {
            return TokensList.MockConfig != ViewModelPath.MockConfig ||
                   TokensList.V11TypeUris != ViewModelPath.V11TypeUris;
        }


        /// <summary>
        /// Hashes both fields through AudienceScope.AsGetAsync, so values that compare equal hash
        /// alike.
        /// </summary>
        public override int GetHashCode()
        {
            return AudienceScope.AsGetAsync(MockConfig, V11TypeUris);
        }
    }
    #endregion

    #region struct TBorder
    /// <summary>
    /// Mutable three-int value with the same equality and hashing pattern as LeafBArray.
    /// </summary>
    internal struct ConnectionMode
    {
        internal int ClrEvent;
        internal int FindArticles;
        internal int Login1;

        internal ConnectionMode(int LargeImage, int Delete, int MessageLength)
        {
            ClrEvent = LargeImage;
            FindArticles = Delete;
            Login1 = MessageLength;
        }


        /// <summary>
        /// Compares all three fields against plain ints without building a struct.
        /// </summary>
        internal bool IsRunningOnMac(int DomainWildcard, int MemoSaveFail, int QuoteChar)
        {
            return ClrEvent == DomainWildcard && FindArticles == MemoSaveFail && Login1 == QuoteChar;
        }

        /// <summary>
        /// True when any field is zero or negative, which always holds after SetError.
        /// </summary>
        internal bool SetWeights()
        {
            return ClrEvent <= 0 || FindArticles <= 0 || Login1 <= 0;
        }

        public override bool Equals(object TimeStamp)
        {
            if (!(TimeStamp is ConnectionMode)) return false;
            return ((ConnectionMode)TimeStamp) == this;
        }

        public static bool operator ==(ConnectionMode InnerSelector, ConnectionMode BaseDate)
        {
            return InnerSelector.ClrEvent == BaseDate.ClrEvent &&
                   InnerSelector.FindArticles == BaseDate.FindArticles &&
                   InnerSelector.Login1 == BaseDate.Login1;
        }

        public static bool operator !=(ConnectionMode InnerSelector, ConnectionMode BaseDate)
        {
            return InnerSelector.ClrEvent != BaseDate.ClrEvent ||
                   InnerSelector.FindArticles != BaseDate.FindArticles ||
                   InnerSelector.Login1 != BaseDate.Login1;
        }


        /// <summary>
        /// Hashes all three fields through AudienceScope.Precalculate, so equal values hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return AudienceScope.Precalculate(ClrEvent, FindArticles, Login1);
        }

        /// <summary>
        /// Zeroes all three fields; as a struct method it changes only the variable it is called
        /// on, not copies taken earlier.
        /// </summary>
        public void SetError()
        {
            ClrEvent = 0;
            FindArticles = 0;
            Login1 = 0;
        }
    }

    #endregion

    #region  struct TMargin
    /// <summary>
    /// Pairs a TEvalState with a CodeTimer; it has no behaviour of its own.
    /// </summary>
    internal struct GsaIcamProfile
    {
        public TEvalState Reserved3;
        public CodeTimer ResourceXml;

        public GsaIcamProfile(TEvalState Nullreal, CodeTimer HistorySize)
        {
            Reserved3 = Nullreal;
            ResourceXml = HistorySize;
        }
    }

    #endregion


    /// <summary>
    /// Derives one ChangePassword from another at construction, keeps it in DarkGreen, and
    /// evaluates through it in OnInit.
    /// </summary>
    internal class TypeRefProps
    {
        private readonly ChangePassword DarkGreen;
        public TypeRefProps(ChangePassword Behaviors, int ElementTrie, ArityException FlowDirection)
        {
            DarkGreen = AppendArgument(Behaviors, FlowDirection, ElementTrie);
        }
  
        #region Private Methods

        /// <summary>
        /// Moves Session to Disposition, asks ResetImports for a JsonSettings and wraps what its
        /// StarRegister1 returns. A null or Lowercase session, or a ResetImports result that is not
        /// a JsonSettings, yields a ChangePassword around PersonalInfo.ToHttpCall&lt;NotFound&gt;()
        /// instead.
        /// </summary>
        private ChangePassword AppendArgument(ChangePassword Session, ArityException IsRejected, int Disposition)
        {
            if (Session == null || Session.Lowercase) return new ChangePassword(PersonalInfo.ToHttpCall<NotFound>());
            // The value read here is written back in the finally block, so Session is restored on
            // the early return and on an exception too.
            int AggregateId = Session.GetCredentials();
            try
            {
                Session.WriteLabelList(Disposition);
                
                
                JsonSettings NamedRule = Session.ResetImports() as JsonSettings;
                if (NamedRule == null) return new ChangePassword(PersonalInfo.ToHttpCall<NotFound>());
                return new ChangePassword(NamedRule.StarRegister1(Session, IsRejected));
            }
            finally
            {
                Session.WriteLabelList(AggregateId);
            }
        }

        #endregion
        /// <summary>
        /// Returns #N/A when DarkGreen's PostComments is 0 or when no JsonSettings is found, and
        /// otherwise passes all four arguments to ParseRoot. DarkGreen's GetCredentials value is
        /// written back in finally, so each call leaves it as it found it.
        /// </summary>
        public object OnInit(DoubleOps SourceFilePath, MisfireHandler Abbreviated, TEvalState HasDefault, CodeTimer DefaultKey)
        {
            int ProtocolMask = DarkGreen.GetCredentials();
            try
            {
                if (DarkGreen.PostComments == 0) return TFlxFormulaErrorValue.ErrNA;
                DarkGreen.FindProperty();

                JsonSettings NamedRule = DarkGreen.ResetImports() as JsonSettings;
                if (NamedRule == null) return TFlxFormulaErrorValue.ErrNA;
                return NamedRule.ParseRoot(DarkGreen, SourceFilePath, Abbreviated, HasDefault, DefaultKey);
            }
            finally 
            {
                DarkGreen.WriteLabelList(ProtocolMask);
            }
        }
    }

    /// <summary>
    /// Stack of levels, each an array of TraceLogWriter entries: AddDelegate pushes, GetEvents
    /// pops, and OpenFolder clears all. Methods that need a level report ErrInternal through
    /// FlxMessages.ThrowException when there is none.
    /// </summary>
    internal class ArityException
    {
        private readonly List<TraceLogWriter[]> TypeUri = new List<TraceLogWriter[]>();
        public int ControlPoints
        {
            get
            {
                return TypeUri.Count;
            }
        }

        public void OpenFolder()
        {
            TypeUri.Clear();
        }

        /// <summary>
        /// Searches levels newest first and each level's entries in order, matching NewVisualLines
        /// case-insensitively, so a name in a newer level hides the same name in an older one. Null
        /// levels are skipped. On a miss, BindingContext gets FoodTypeInfo.BlockCaret and the
        /// result is false.
        /// </summary>
        public bool ShowInTopPane(string RotateZoom, out object BindingContext)
        {
            for (int i = TypeUri.Count - 1; i >= 0; i--)
            {
                if (TypeUri[i] == null) continue;
                for (int k = 0; k < TypeUri[i].Length; k++)
                {
                    if (!string.Equals(TypeUri[i][k].NewVisualLines, RotateZoom, StringComparison.OrdinalIgnoreCase)) continue;
                    BindingContext = TestAddToSet(TypeUri[i][k].ProfileFields);
                    return true;
                }
            }
            BindingContext = FoodTypeInfo.BlockCaret;
            return false;
        }

        /// <summary>
        /// Two-dimensional arrays are copied element by element, so changing the returned array
        /// leaves the stored one alone; the elements themselves are shared, and any other object is
        /// returned as it is.
        /// </summary>
        private object TestAddToSet(object Coffeescript)
        {
            if (Coffeescript == null) return null;

            object[,] Values = Coffeescript as object[,];
            if (Values != null)
            {
                object[,] Copy = new object[Values.GetLength(0), Values.GetLength(1)];
                for (int k = 0; k < Values.GetLength(0); k++)
                {
                    for (int j = 0; j < Values.GetLength(1); j++)
                    {
                        Copy[k, j] = Values[k, j];
                    }
                }
                return Copy;
            }
            return Coffeescript;
        }

        public void AddDelegate(TraceLogWriter[] PreferTable)
        {
            TypeUri.Add(PreferTable);
        }

        /// <summary>
        /// Builds a new array the length of the newest level, converting each entry's ProfileFields
        /// through NotFound.GetFooterBytes with AssignToken; any TypeRefProps result becomes
        /// #VALUE!.
        /// </summary>
        [return: Alias("TFormulaValue")]
        public object[] LongDateTest(bool AssignToken)
        {
            if (TypeUri.Count < 1) FlxMessages.ThrowException(FlxErr.ErrInternal); //No "try"
            TraceLogWriter[] level = TypeUri[TypeUri.Count - 1];
            object[] Result = new object[level.Length];
            for (int i = 0; i < level.Length; i++)
            {
                Result[i] = NotFound.GetFooterBytes(level[i].ProfileFields, false, AssignToken);
                if (Result[i] is TypeRefProps) Result[i] = TFlxFormulaErrorValue.ErrValue;
            }
            return Result;
        }

        /// <summary>
        /// Removes only the newest level.
        /// </summary>
        public void GetEvents()
        {
            if (TypeUri.Count < 1) FlxMessages.ThrowException(FlxErr.ErrInternal); //No "try"

            TypeUri.RemoveAt(TypeUri.Count - 1);
        }

        /// <summary>
        /// Number of entries in the newest level.
        /// </summary>
        public int ParseTypeName()
        {
            if (TypeUri.Count < 1) FlxMessages.ThrowException(FlxErr.ErrInternal); //No "try"

            return TypeUri[TypeUri.Count - 1].Length;
        }

        /// <summary>
        /// Names slot MaxServerCount of the newest level, and each slot can be named only while its
        /// name is null or empty. A negative index or an already named slot is an error. An index
        /// past the end is an error unless ReadMode is set, when the call does nothing: with a
        /// 2-entry level and ReadMode true, index 2 returns quietly.
        /// </summary>
        public void EnumeratorTest(int MaxServerCount, string Shutdown, bool ReadMode)
        {
            int CurrUriLevel = TypeUri.Count - 1;
            if (CurrUriLevel < 0) FlxMessages.ThrowException(FlxErr.ErrInternal); //No "try"

            if (MaxServerCount < 0) FlxMessages.ThrowException(FlxErr.ErrInternal); //Yes "try "
            if (MaxServerCount >= TypeUri[CurrUriLevel].Length)
            {
                if (ReadMode) return;
                FlxMessages.ThrowException(FlxErr.ErrInternal); //Yes "try "
            }
            if (!string.IsNullOrEmpty(TypeUri[CurrUriLevel][MaxServerCount].NewVisualLines)) FlxMessages.ThrowException(FlxErr.ErrInternal); //Yes "try "


            TypeUri[CurrUriLevel][MaxServerCount].NewVisualLines = Shutdown;
        }
    }
    #region struct XlPair
    /// <summary>
    /// Immutable six-field value; two are equal only when all five ints and the flag match.
    /// </summary>
    internal struct ArraySeq_ulong
    {
        private readonly int HandoffPending;
        private readonly int Constructor;
        private readonly int ChainStack;
        private readonly int ETagSeparator;
        private readonly int TargetName;
        private readonly bool Something;
        public ArraySeq_ulong(int ExtraParam, int LastName, int Validators, int Forename, int Standalone, bool Library)
        {
            HandoffPending = ExtraParam;
            Constructor = LastName;
            ChainStack = Validators;
            ETagSeparator = Forename;
            TargetName = Standalone;
            Something = Library;
        }

        public override bool Equals(object ReflectionEx)
        {
            if (!(ReflectionEx is ArraySeq_ulong)) return false;

            return ((ArraySeq_ulong)ReflectionEx) == this;
        }

        public static bool operator ==(ArraySeq_ulong UnderlyingName, ArraySeq_ulong LastChangeDate)
        {

            return UnderlyingName.HandoffPending == LastChangeDate.HandoffPending && UnderlyingName.Constructor == LastChangeDate.Constructor &&
                    UnderlyingName.ChainStack == LastChangeDate.ChainStack && UnderlyingName.ETagSeparator == LastChangeDate.ETagSeparator &&
                    UnderlyingName.TargetName == LastChangeDate.TargetName && UnderlyingName.Something == LastChangeDate.Something;
        }

        public static bool operator !=(ArraySeq_ulong UnderlyingName, ArraySeq_ulong LastChangeDate)
        {
            return !(UnderlyingName == LastChangeDate);
        }

        /// <summary>
        /// The flag is passed as 7 or 3 so it can join the int arguments of
        /// AudienceScope.GetOccurrences.
        /// </summary>
        public override int GetHashCode()
        {
            return AudienceScope.GetOccurrences(HandoffPending, Constructor, ChainStack, ETagSeparator, TargetName, Something ? 7 : 3);
        }
    }
    #endregion
}
