/*
 * Builds a token list from a formula string through overrides of the base class's hooks. Each hook
 * creates a token object and appends it through ExecuteInLock, which runs the base GetImageSource
 * and then GetFieldType to add the token to Condition. Escalate tracks the token that class
 * changes apply to, and GenerateArgs rewrites that token's 0x60 class bits to Ref, Value or Array
 * as the caller requires. OnInvertCase drives a parse: it resets state, calls the base
 * ClearChanges, keeps Condition.PeekByte() in AclDelete for ParseBuffer and then drops Condition.
 * LastRight and ExitLabel change how references are emitted, and Members reports whether
 * ReleaseAll was reached.
 */
using System;
using FlexCel.Core;
using FlexCel.Render;
using FlexCel.Pdf;
using FlexCel.XlsAdapter;

namespace FlexCel.Core
{
    /// <summary>
    /// Condition is null outside OnInvertCase, so the hooks that index it must run inside that
    /// call.
    /// </summary>
    internal class AdoConstants: ShimExpression
    {
        protected LogReader Condition;
        protected BsonTypeMapper AclDelete;
        /// <summary>
        /// Formula text, used in error messages and as the length stored on the parse result.
        /// </summary>
        private readonly string Reserved4;
        /// <summary>
        /// When set, ReleaseAll throws instead of appending a placeholder token.
        /// </summary>
        private readonly bool BeforeRequest;
        /// <summary>
        /// When set, references are routed through ConventionsAre and RotateImage180, using
        /// Floatpkg as the name.
        /// </summary>
        private readonly bool ExitLabel;
        /// <summary>
        /// When set, coordinates whose flag is false are stored minus the VarsVar or TryKeywordRole
        /// offset and emitted with ListLayoutAuto.Batch.
        /// </summary>
        private readonly bool LastRight;
        private readonly string Floatpkg;

        /// <summary>
        /// Index into Condition of the token that class changes target; -1 until a token has been
        /// recorded.
        /// </summary>
        private int Escalate;
        /// <summary>
        /// Set by ReleaseAll, cleared by OnInvertCase and exposed through Members.
        /// </summary>
        private bool HttpsProxy;
        /// <summary>
        /// Set by ParseRuleSet; when not null, GetRawValue also records each LeafBitfield token
        /// here.
        /// </summary>
        [Borrower] private OraFormat FireOnceNow;

        /// <summary>
        /// Copied from the workbook's PrivateGetter in the constructors and left null when no
        /// workbook is given; EmitPrologue, GetPageRanges and GetParentPanel pass it on.
        /// </summary>
        [Borrower] private readonly OperationType GuidField;

        #region Constructor & Destructor
        /// <summary>
        /// The base is always told the formula returns a Value, and ExitLabel, LastRight and
        /// Floatpkg keep their defaults.
        /// </summary>
        public AdoConstants(ExcelFile Durable, int TargetForm, bool TokenValue, string ExpiresIn, bool NewStartTime)
            : base(Durable, TokenValue, ExpiresIn, TFmReturnType.Value, false, TargetForm)
        {
            Reserved4 = ExpiresIn;
            BeforeRequest = NewStartTime;
            if (Durable != null) GuidField = Durable.PrivateGetter; //for perf reasons.
        }

        public AdoConstants(ExcelFile IsNullableType, int Jobdatamap, bool LastName, string Alignment, bool ToStringHelper, bool AtLineStart)
            : this(IsNullableType, Jobdatamap, LastName, Alignment, ToStringHelper)
        {
            LastRight = AtLineStart;
        }

        /// <summary>
        /// Only constructor that sets ExitLabel, Floatpkg, the requested return type and the base
        /// AlphaChannel flag.
        /// </summary>
        public AdoConstants(ExcelFile OtherValue, int CaseToken, bool AliasToken, string CreatedOn, bool Threads, bool Humidity, bool StepRanges, string SensorDataType, TFmReturnType RequiresSSL, bool RuleSet)
            : base(OtherValue, AliasToken, CreatedOn, RequiresSSL, false, CaseToken)
        {
            Reserved4 = CreatedOn;
            BeforeRequest = Threads;
            ExitLabel = StepRanges;
            Floatpkg = SensorDataType;
            AlphaChannel = RuleSet;
            LastRight = Humidity;
            if (OtherValue != null) GuidField = OtherValue.PrivateGetter; //for perf reasons.
        }
        #endregion andconstr

        /// <summary>
        /// HttpsProxy records the event first. With BeforeRequest, the error is thrown with the
        /// formula text; otherwise a SubItemDto token built from Finders and kind 0 is appended and
        /// parsing goes on.
        /// </summary>
        private void ReleaseAll(FlxErr MaxDistance, int Finders)
        {
            HttpsProxy = true;
            if (BeforeRequest) FlxMessages.ThrowException(MaxDistance, Reserved4);
            else ExecuteInLock(new SubItemDto(Finders, (MouseLLHook)0));
        }

        /// <summary>
        /// Offset to subtract from the first coordinate: 0 when the flag is set, VarsVar otherwise.
        /// With VarsVar 3, a value of 10 with a false flag is stored as 7.
        /// </summary>
        private int GetMeanColor(bool IsRejected)
        {
            return IsRejected ? 0 : VarsVar;
        }

        /// <summary>
        /// Same rule as GetMeanColor for the second coordinate, using TryKeywordRole.
        /// </summary>
        private int WriteToStream(bool StartYear)
        {
            return StartYear ? 0 : TryKeywordRole;
        }

        /// <summary>
        /// Sets the offsets that LastRight mode subtracts; they only affect references emitted
        /// after this call.
        /// </summary>
        public void MultipleMixins(int RenderResult, int CurrentQueue)
        {
            VarsVar = RenderResult;
            TryKeywordRole = CurrentQueue;
        }

        internal void ParseRuleSet(OraFormat TestDataPath)
        {
            Foursquare = true;
            PropertyTest = false;
            FireOnceNow = TestDataPath;
        }

        internal void CreateFactory()
        {
            GenericWrite = true;
        }

        internal void MinusKey1()
        {
            Closed = true;
        }

        internal void ReadEntryPoint()
        {
            UMINUS = true;
        }

        /// <summary>
        /// Token kind of the entry at Escalate; its callers check Escalate &gt;= 0 first.
        /// </summary>
        private MouseLLHook RaiseTick()
        {
            return Condition[Escalate].AllowDocking;
        }

        /// <summary>
        /// Tokens that DuplicateToken rejects keep their kind; any other entry at Escalate is
        /// replaced by a copy re-typed with the new byte.
        /// </summary>
        private void GetPageRanges(MouseLLHook PassedModules, TFmReturnType ParsedName)
        {
            byte converted;
            if (DuplicateToken(PassedModules, ParsedName, out converted)) return;
            Condition[Escalate] = Condition[Escalate].ForController((MouseLLHook)converted, GuidField);
        }

        /// <summary>
        /// Returns true for the five tokens whose type is fixed. Otherwise EnumValue is the token
        /// byte, and if either 0x60 bit is set those bits become 0x20 for Ref, 0x40 for Value or
        /// 0x60 for Array, so 0x44 asked as Ref becomes 0x24. A byte with both bits clear is
        /// returned unchanged.
        /// </summary>
        internal static bool DuplicateToken(MouseLLHook CanTimeout, TFmReturnType PadCharacter, out byte EnumValue)
        {
            EnumValue = 0;
            if (CanTimeout == MouseLLHook.AuthKey || CanTimeout == MouseLLHook.Tablename || CanTimeout == MouseLLHook.StateDef || CanTimeout == MouseLLHook.TextViews || CanTimeout == MouseLLHook.StoppingCts)
            {
                return true; //these tokens have their own type, you cannot request an array of, say, NotEqual.
            }

            EnumValue = (byte)CanTimeout;

            if ((((byte)CanTimeout) & 0x60) != 0)
            {
                switch (PadCharacter)
                {
                    case TFmReturnType.Ref:
                        EnumValue = (byte)((EnumValue & (~(byte)0x60)) | (byte)0x20);
                        break;
                    case TFmReturnType.Value:
                        EnumValue = (byte)((EnumValue & (~(byte)0x60)) | (byte)0x40);
                        break;
                    case TFmReturnType.Array:
                        EnumValue = (byte)(EnumValue | (byte)0x60);
                        break;
                }
            }
            return false;
        }

        /// <summary>
        /// Five tokens have a fixed class. Then TypeFilters, BorderColour and DocumentPane default
        /// to Ref and the rest to Value, and the 0x60 bits decide: 0x20 gives Ref, 0x60 gives
        /// Array, while 0x40 or 0 keep the default.
        /// </summary>
        public static TFmReturnType GetSortMode(MouseLLHook ModelBinders)
        {
            if (ModelBinders == MouseLLHook.AuthKey) return TFmReturnType.Ref;
            if (ModelBinders == MouseLLHook.Tablename) return TFmReturnType.Ref;
            if (ModelBinders == MouseLLHook.TextViews) return TFmReturnType.Ref;
            if (ModelBinders == MouseLLHook.StateDef || ModelBinders == MouseLLHook.StoppingCts) return TFmReturnType.Value;
            var ret = TFmReturnType.Value;
            if (ModelBinders == MouseLLHook.TypeFilters || ModelBinders == MouseLLHook.BorderColour || ModelBinders == MouseLLHook.DocumentPane) ret = TFmReturnType.Ref;
            switch (((byte)ModelBinders) & 0x60)
            {
                case 0x20: //case Referenced;
                    ret = TFmReturnType.Ref;
                    break;
                case 0x60: //case Arr;
                    ret = TFmReturnType.Array;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Re-types the last token for the class the caller wants. With GitVersion.ToDeleteFiles
        /// and a positive PackageLength, the token becomes Array, though for a Ref request only if
        /// it is now Value. For a Value request, an existing Array is left alone when Suffix is
        /// set. An Array request always converts, and any other Ref request changes nothing.
        /// </summary>
        protected override void GenerateArgs(TFmReturnType ClassSize, ParamProps GitVersion, bool Suffix)
        {
            // No token yet means there is nothing to re-type. The error quotes the character
            // before position FlagFrozen, or a space when that position is outside the text.
            if (Escalate < 0)
            {
                char c = ' ';
                if (FlagFrozen - 1 >= 0 && FlagFrozen - 1 < Reserved4.Length) c = Reserved4[FlagFrozen - 1];
                FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, c, FlagFrozen, Reserved4);
            }

            MouseLLHook FirstValue = RaiseTick();
            TFmReturnType Returns = GetSortMode(FirstValue);
            switch (ClassSize)
            {
                case TFmReturnType.Ref:
                    if (GitVersion.ToDeleteFiles && GitVersion.PackageLength > 0 && Returns == TFmReturnType.Value)
                    {
                        GetPageRanges(FirstValue, TFmReturnType.Array);
                        return;
                    }
                    break;
                case TFmReturnType.Value:
                    if (GitVersion.ToDeleteFiles && GitVersion.PackageLength > 0)
                    {
                        GetPageRanges(FirstValue, TFmReturnType.Array);
                        return;
                    }
                    if (Suffix && Returns == TFmReturnType.Array)
                    {
                        break;
                    }
                    GetPageRanges(FirstValue, TFmReturnType.Value);
                    break;
                case TFmReturnType.Array:
                    GetPageRanges(FirstValue, TFmReturnType.Array);
                    break;
            }
        }

        /// <summary>
        /// False when no token exists. True when the last token is the Errors-kind entry whose
        /// ThreeSection is 255, or when its class is Ref.
        /// </summary>
        protected override bool MvxWrap()
        {
            if (Escalate < 0) return false;
            MouseLLHook f = RaiseTick();
            if (EvaluateArray(f)) return true;
            return GetSortMode(f) == TFmReturnType.Ref;
        }

        /// <summary>
        /// The entry is read as a BooksService only after CoerceValue has mapped its kind to
        /// Errors, because the &amp;&amp; stops first.
        /// </summary>
        private bool EvaluateArray(MouseLLHook BsonNull)
        {
            return (StatusCode.CoerceValue(BsonNull) == MouseLLHook.Errors && ((BooksService)Condition[Escalate]).GetFilledData().ThreeSection == 255);
        }

        protected override void CtorNullString()
        {
            Condition[Escalate].GetMethodName(GetJsonWrite(MouseLLHook.Errors, TFmReturnType.Ref));
        }

        protected override void PrintDateTime(int IsErrorEnabled)
        {
            ExecuteInLock(new MenuAuto(IsErrorEnabled));
        }

        /// <summary>
        /// Whole numbers from 0 to 65535 become the integer token through PrintDateTime. 3.0 takes
        /// that path, while 3.5, -1, 70000 and NaN (every comparison false) become ReleasesSample
        /// tokens.
        /// </summary>
        protected override void MarkLine(double UsingScope)
        {
            if (UsingScope >= 0 && UsingScope <= 65535 && (ushort)UsingScope == UsingScope)
            {
                PrintDateTime((ushort)UsingScope);
            }
            else
            {
                ExecuteInLock(new ReleasesSample(UsingScope));
            }
        }

        /// <summary>
        /// The third argument is true only when not in RecoveryMode and ErrorActions includes
        /// ErrorOnFormulaConstantTooLong.
        /// </summary>
        protected override void AddMemberMap(string IsAutoClass)
        {
            ExecuteInLock(new Student(IsAutoClass, Reserved4, !RelyingParty.RecoveryMode && (RelyingParty.ErrorActions & TExcelFileErrorActions.ErrorOnFormulaConstantTooLong) != 0));
        }

        protected override void SetDocumentId(bool IsOnProvider)
        {
            ExecuteInLock(new TextResponse(IsOnProvider));
        }

        protected override void AsHtml(TFlxFormulaErrorValue AsBsonDateTime)
        {
            ExecuteInLock(new DiscardReader(AsBsonDateTime));
        }

        /// <summary>
        /// With GenericWrite set by CreateFactory, the reference goes through CheckAll with the
        /// index from RelyingParty.CreateGet(65535); otherwise a Require token stores Output plus
        /// one.
        /// </summary>
        protected override void CreateWorkItem(int Output)
        {
            if (GenericWrite)
            {
                int Column256 = RelyingParty.CreateGet(65535);
                CheckAll(Column256, Output);
            } 
            else
            {
                ExecuteInLock(new Require(GetJsonWrite(MouseLLHook.DeviceName, TFmReturnType.Ref), Output + 1));
            }
        }

        /// <summary>
        /// PaymentId is stored plus one, like Output in CreateWorkItem.
        /// </summary>
        protected override void CheckAll(int Surname, int PaymentId)
        {
            ExecuteInLock(new ArrayChunk(GetJsonWrite(MouseLLHook.NewBsonInt32, TFmReturnType.Ref), Surname, PaymentId + 1));
        }

        /// <summary>
        /// Resolves RoutePrefixUrl through ReadCString and then KeyString to a second index; a
        /// negative result from either step throws ErrInvalidRef2 quoting the whole reference text.
        /// </summary>
        protected override void ProcessExtends(string RoutePrefixUrl, string KeyString)
        {
            bool is3Dname;
            int i;
            int sheetIndex = RelyingParty.ReadCString(RoutePrefixUrl, false, Foursquare, Closed, UMINUS, true, out is3Dname, out i);
            if (sheetIndex < 0) FlxMessages.ThrowException(FlxErr.ErrInvalidRef2, RoutePrefixUrl + AddMethodLists(TFormulaToken.fmExternalRef) + KeyString);
            int WorkbookNameIndex = -1;
            if (is3Dname)
            {
                // For a 3D name, KeyString is looked up by AssociateDH from position i+1; with
                // Foursquare set, a failed lookup falls back to RelyingParty.ApplyAttribute.
                WorkbookNameIndex = AssociateDH(KeyString, i + 1, true);
                if (Foursquare && WorkbookNameIndex < 0) WorkbookNameIndex = RelyingParty.ApplyAttribute(KeyString, i + 1, 12);
            }
            else WorkbookNameIndex = RelyingParty.EncryptDecrypt(sheetIndex, KeyString);

            if (WorkbookNameIndex < 0) FlxMessages.ThrowException(FlxErr.ErrInvalidRef2, RoutePrefixUrl + AddMethodLists(TFormulaToken.fmExternalRef) + KeyString);
            CheckAll(sheetIndex, WorkbookNameIndex);
        }

        /// <summary>
        /// Order of checks: ExitLabel sends everything to ConventionsAre. LastRight with at least
        /// one flag false stores offset values in an ActionJackson token. Otherwise, including
        /// LastRight with both flags true, the values are emitted unchanged as ArrayRangeNode.
        /// </summary>
        protected override void MergeTo2(int TitlebarHeight, int Preferred, bool DateWithAllDay, bool Mapped)
        {
            if (ExitLabel)
            {
                ConventionsAre(Floatpkg, TitlebarHeight, Preferred, DateWithAllDay, Mapped);
                return;
            }

            if (LastRight && !SendIdle(DateWithAllDay, Mapped))
            {
                ExecuteInLock(new ActionJackson(GetJsonWrite(MouseLLHook.Halted, TFmReturnType.Ref), TitlebarHeight - GetMeanColor(DateWithAllDay), Preferred - WriteToStream(Mapped), DateWithAllDay, Mapped, ListLayoutAuto.Batch));
                return;
            }

            ExecuteInLock(new ArrayRangeNode(GetJsonWrite(MouseLLHook.NameTerminator, TFmReturnType.Ref), TitlebarHeight, Preferred, DateWithAllDay, Mapped));
        }
        
        private bool SendIdle(bool Property, bool HttpResponse)
        {
            return Property && HttpResponse;
        }

        private bool Digest(bool Immortal, bool AsBsonMaxKey, bool CleanShutdown, bool Response)
        {
            return Immortal && AsBsonMaxKey && CleanShutdown && Response;
        }

        /// <summary>
        /// Same order as MergeTo2 for four coordinates; the offset path is skipped only when all
        /// four flags are true.
        /// </summary>
        protected override void GetExtensions(int MenuOrder, int UserBinPath, int ContextFactory, int IsInterface, bool Services, bool ViewModelType, bool Coolness, bool TopLeftPoint)
        {
            if (ExitLabel)
            {
                RotateImage180(Floatpkg, MenuOrder, UserBinPath, ContextFactory, IsInterface, Services, ViewModelType, Coolness, TopLeftPoint);
                return;
            }

            if (LastRight && !Digest(Services, Coolness, ViewModelType, TopLeftPoint))
            {
                // Services and Coolness pair with MenuOrder and ContextFactory; ViewModelType and
                // TopLeftPoint pair with UserBinPath and IsInterface.
                ExecuteInLock(new SourceMethod(GetJsonWrite(MouseLLHook.CancelMessage, TFmReturnType.Ref), MenuOrder - GetMeanColor(Services), ContextFactory - WriteToStream(Coolness), Services, Coolness, UserBinPath - GetMeanColor(ViewModelType), IsInterface - WriteToStream(TopLeftPoint), ViewModelType, TopLeftPoint, ListLayoutAuto.Batch));
                return;
            }
            ExecuteInLock(new ExceptionInfo(GetJsonWrite(MouseLLHook.SessionState, TFmReturnType.Ref), MenuOrder, ContextFactory, Services, Coolness, UserBinPath, IsInterface, ViewModelType, TopLeftPoint));
        }

        /// <summary>
        /// The name becomes an index through RelyingParty.RouteCache with the parser flags. Unlike
        /// MergeTo2, LastRight always takes the offset path here, so both flags true just give zero
        /// offsets.
        /// </summary>
        protected override void ConventionsAre(string UserSetupUrl, int NavigateBack, int CheckSum, bool AggregateId, bool TargetUri)
        {
            if (LastRight)
            {
                ExecuteInLock(new QueryFlags(GetJsonWrite(MouseLLHook.EndOfArray, TFmReturnType.Ref), RelyingParty.RouteCache(UserSetupUrl, Foursquare, Closed, UMINUS), NavigateBack - GetMeanColor(AggregateId), CheckSum - WriteToStream(TargetUri), AggregateId, TargetUri, ListLayoutAuto.Batch));
            }
            else
            {
                ExecuteInLock(new SourceItem(GetJsonWrite(MouseLLHook.EndOfArray, TFmReturnType.Ref), RelyingParty.RouteCache(UserSetupUrl, Foursquare, Closed, UMINUS), NavigateBack, CheckSum, AggregateId, TargetUri));
            }
        }

        /// <summary>
        /// Name-only token with zero coordinates and both flags false.
        /// </summary>
        protected override void ScanSetter(string Deletetrigger)
        {
            ExecuteInLock(new SourceItem(GetJsonWrite(MouseLLHook.MemoizedStats, TFmReturnType.Ref), RelyingParty.RouteCache(Deletetrigger, Foursquare, Closed, UMINUS), 0, 0, false, false));
        }

        /// <summary>
        /// With ExitLabel, the name passed on is the empty string.
        /// </summary>
        protected override void NDCBottomTest()
        {
            if (ExitLabel) ScanSetter("");
            else ExecuteInLock(new ArrayRangeNode(GetJsonWrite(MouseLLHook.Pragma, TFmReturnType.Ref), 0, 0, false, false));
        }

        /// <summary>
        /// As in ConventionsAre, LastRight always picks the offset token; each coordinate loses its
        /// offset unless its paired flag is set.
        /// </summary>
        protected override void RotateImage180(string Visibility, int CreateDirs, int MTA2STA, int IsBsonMaxKey, int ModuleType, bool HttpsRequired, bool CancelAdjust, bool Schemas, bool BaseAddTask)
        {
            if (LastRight)
            {
                ExecuteInLock(new BlobType(GetJsonWrite(MouseLLHook.SentBytesTotal, TFmReturnType.Ref), RelyingParty.RouteCache(Visibility, Foursquare, Closed, UMINUS), CreateDirs - GetMeanColor(HttpsRequired), IsBsonMaxKey - WriteToStream(Schemas), HttpsRequired, Schemas, MTA2STA - GetMeanColor(CancelAdjust), ModuleType - WriteToStream(BaseAddTask), CancelAdjust, BaseAddTask, ListLayoutAuto.Batch));
            }
            else
            {
                ExecuteInLock(new TcpFlags(GetJsonWrite(MouseLLHook.SentBytesTotal, TFmReturnType.Ref), RelyingParty.RouteCache(Visibility, Foursquare, Closed, UMINUS), CreateDirs, IsBsonMaxKey, HttpsRequired, Schemas, MTA2STA, ModuleType, CancelAdjust, BaseAddTask));
            }
        }

        /// <summary>
        /// In VirtualMode, only a CorDebugClass token is added and nothing is recorded. Otherwise a
        /// LeafBitfield token is added and, when ParseRuleSet supplied a list, recorded with the
        /// current VarsVar and TryKeywordRole offsets.
        /// </summary>
        protected override void GetRawValue(int Derived, string SeatInfo, string NumericValue)
        {
            if (RelyingParty != null)
            {
                if (RelyingParty.VirtualMode)
                {
                    CorDebugClass Bottom = new CorDebugClass(SeatInfo, NumericValue);
                    ExecuteInLock(Bottom);
                    return;
                }
            }
            LeafBitfield obj = new LeafBitfield(RelyingParty, Derived, SeatInfo, NumericValue, Conflict, FlagFrozen, Foursquare);
            ExecuteInLock(obj);
            if (FireOnceNow != null) FireOnceNow.Add(new ContentTypes(obj, UniqueColors, VarsVar, TryKeywordRole, NumericValue));
        }


        /// <summary>
        /// Goes straight to GetFieldType, skipping the GetImageSource step of ExecuteInLock, and
        /// needs GuidField, which is only set when a workbook was given.
        /// </summary>
        protected override void EmitPrologue(byte HasPInvokeInfo, ItemToMap PairwiseUnique)
        {
            GetFieldType(GuidField.GetPixelSize(PairwiseUnique, HasPInvokeInfo, false));
        }

        protected override void AddArrayToSelf()
        {
            ExecuteInLock(IndexOption.Initialized);
        }

        /// <summary>
        /// Only these three token bytes map to shared instances; any other byte is handled by
        /// ReleaseAll as an invalid formula.
        /// </summary>
        protected override void GetOnWindows(byte ToolWindow)
        {
            switch ((MouseLLHook)ToolWindow)
            {
                case MouseLLHook.BorderColour:
                    ExecuteInLock(SimpleProperty.Repositories);
                    break;

                case MouseLLHook.DocumentPane:
                    ExecuteInLock(ExitProcessor.PackageFolder);
                    break;

                case MouseLLHook.TypeFilters:
                    ExecuteInLock(StatsStorage.GitVersion);
                    break;

                default:
                    ReleaseAll(FlxErr.ErrFormulaInvalid, 2);
                    break;
            }
        }

        /// <summary>
        /// A SubItemDto from the conversion means the operator has no token, so it goes to
        /// ReleaseAll instead of being appended.
        /// </summary>
        protected override void SkipsComments(TOperator DbConnection)
        {
            var convertedNumber = LogReader.Output(DbConnection);
            if (convertedNumber is SubItemDto)
            {
                ReleaseAll(FlxErr.ErrFormulaInvalid, 2);
                return;
            }
            ExecuteInLock(convertedNumber);
        }

        protected override void IsMissingType()
        {
            ExecuteInLock(ObjectUtils.InputModelOnly);
        }

        protected override void VisitOrderBy(object[,] Minimize)
        {
            ExecuteInLock(new BookmarkBase(GetJsonWrite(MouseLLHook.UndoGroup, TFmReturnType.Array), Minimize));
        }

        protected override void IsSystemStream(string SpaPackage2)
        {
            ExecuteInLock(new GotoRemoval(SpaPackage2));
        }

        /// <summary>
        /// Like EmitPrologue, this skips the GetImageSource step.
        /// </summary>
        protected override void ReadLine(string LoggerName, bool RequestID)
        {
            GetFieldType(new Filenative(LoggerName, RequestID));
        }

        /// <summary>
        /// Entry point for a parse. Escalate and HttpsProxy are reset first so a previous run does
        /// not affect this one. The finally block drops Condition even when parsing throws, while
        /// AclDelete keeps the result, tagged with the formula length.
        /// </summary>
        public virtual void OnInvertCase()
        {
            Escalate = -1;
            HttpsProxy = false;
            Condition = new LogReader();
            try
            {
                ClearChanges();
                AclDelete = Condition.PeekByte();
                AclDelete.ItemsMoved = Reserved4.Length;
            }
            finally
            {
                Condition = null;
            }
        }

        /// <summary>
        /// Function call token. When FaultedMessage differs from CompletionText, or Values is set,
        /// the Errors kind is used, switched to Ref class when ThreeSection is 255 and MvxWrap
        /// reports the last token as reference-like. Otherwise the Func kind is used with the
        /// function's own RequestResults class.
        /// </summary>
        protected override void GetParentPanel(OPWrapper2 Func, byte DecimalValue)
        {
            MouseLLHook ModelBinders;
            TFmReturnType Returns = Func.RequestResults;
            if (Func.FaultedMessage != Func.CompletionText || Func.Values)
            {
                ModelBinders = MouseLLHook.Errors;
                if (Func.ThreeSection == 255 && MvxWrap()) Returns = TFmReturnType.Ref;
                ModelBinders = GetJsonWrite(ModelBinders, Returns);
            }
            else
            {
                ModelBinders = GetJsonWrite(MouseLLHook.Func, Returns);
            }
            StatusCode Deref = LogReader.AddSetting(ModelBinders, Func, DecimalValue, GuidField);
            ExecuteInLock(Deref);
        }

        /// <summary>
        /// Every token appended through here has the base GetImageSource step run before the
        /// append.
        /// </summary>
        protected void ExecuteInLock(StatusCode SkipFrames)
        {
            GetImageSource();
            GetFieldType(SkipFrames);
        }
        
        /// <summary>
        /// TagExpr and OpenExisting tokens do not move Escalate, so a later GenerateArgs still
        /// re-types the token before them. Escalate is read from Condition before the append.
        /// </summary>
        private void GetFieldType(StatusCode ContextInfo)
        {
            if (ContextInfo.OptionIndex != MouseLLHook.TagExpr && ContextInfo.OptionIndex != MouseLLHook.OpenExisting)
            {
                Escalate = Condition.RequiredArity;
            }
            Condition.UploadFields(ContextInfo);
        }

        protected override OPWrapper2 SetIsUsed(string Discount)
        {
            return Logging.CreateViews(Discount);
        }

        #region Static Methods
        /// <summary>
        /// Ref keeps the kind, Value adds 32 and Array adds 64; for a kind whose class bits are
        /// 0x20, this moves them to 0x40 or 0x60, matching GetSortMode, so 0x24 becomes 0x44 or
        /// 0x64.
        /// </summary>
        public static MouseLLHook GetJsonWrite(MouseLLHook Wanted, TFmReturnType Friction)
        {
            switch (Friction)
            {
                case TFmReturnType.Ref:
                    return Wanted;
                case TFmReturnType.Array:
                    return Wanted + 64;
                default:
                    return Wanted + 32;
            }
        }

        #endregion

        #region Interface
        /// <summary>
        /// Result of the last OnInvertCase; null before any parse.
        /// </summary>
        public BsonTypeMapper ParseBuffer()
        {
            return AclDelete;
        }

        /// <summary>
        /// True once ReleaseAll has run during the current parse.
        /// </summary>
        public bool Members
        {
            get { return HttpsProxy; }
        }

        #endregion
     }
}
