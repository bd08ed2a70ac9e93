/*
 * Turns a byte range of RPN formula tokens into token objects collected in a LogReader, and
 * returns what that reader's PeekByte yields. GetPixel stores per-call options in fields that the
 * helpers read later, so those fields only mean something during one call. ShowVars walks the
 * bytes and AssertJArray decodes each token and advances past its payload. Some tokens also read
 * data that lies after the token range, through a second offset that starts at the range end.
 * After the walk, LoggedCatch turns the byte offsets stored in jump-style tokens into token
 * positions, using a map filled during the walk.
 */
using System;
using FlexCel.Core;

#nullable disable
namespace FlexCel.XlsAdapter;

/// <summary>
/// Holds per-call state, so each call to GetPixel overwrites the options left by the previous one;
/// Invmask is set separately through WithOne and persists between calls.
/// </summary>
internal class IdMap1
    {
        /// <summary>
        /// Copied from GetPixel's formula_18; IsFixed, TestAuthSource and WriteBoolean use it to
        /// choose between two token variants.
        /// </summary>
        private bool ResultExpr;
        /// <summary>
        /// Copied from removeWarmingBell; DeSerialize uses it to choose AliasContext over Model11.
        /// </summary>
        private bool TotalRecived;
        /// <summary>
        /// Passed to ClearTimes for function tokens, and used by GetMethodInfo for the bit-64
        /// control token.
        /// </summary>
        private OperationType UseTypeName;

        /// <summary>
        /// Both out flags start false and are set only by AssertJArray: err becomes true when an
        /// Errors token's function has ThreeSection 344, and hasArrays becomes true when AssignTest
        /// resolves a name whose ThreeSection is 515. Neither flag reports a parse failure; a
        /// failure shows up as the recovery result or an exception.
        /// </summary>
        public BsonTypeMapper GetPixel(AnnotationList counts, int sheetIndex, int row, byte[] rpnFormula, int startIndex, int length, bool formula_18, out bool err, out bool hasArrays, bool removeWarmingBell, OperationType operationType)
        {
            err = false;
            hasArrays = false;
            this.ResultExpr = formula_18;
            this.TotalRecived = removeWarmingBell;
            var result = new FlexCel.Core.LogReader();
            UseTypeName = operationType;
            // The end bound is exclusive: startIndex 10 with length 5 parses bytes 10 to 14, and
            // the bytes from 15 onward are left for the tokens that read trailing data.
            if (!ShowVars(result, counts, rpnFormula, startIndex, startIndex + length, ref err, ref hasArrays))
            {
                // In recovery mode an unreadable formula is traced, not thrown, and the tokens
                // decoded so far are dropped.
                if (counts.ObjectDef.ConnectionMode.RecoveryMode)
                {
                    if (FlexCelTrace.HasListeners)
                        FlexCelTrace.Write(new TRecoveryInvalidFormulaTokens(XlsMessages.GetString(XlsErr.RecoveryInvalidFmla), counts.ObjectDef.ConnectionMode.ActiveFileName));

                    // Returns a result built from ExecuteQuery instead of the partially filled
                    // reader.
                    return new BsonTypeMapper(BusyLock.ExecuteQuery<StatusCode>());
                }

                // Sheet and row are reported 1-based, so sheetIndex 0 with row 4 appears as sheet
                // 1, row 5.
                XlsMessages.ThrowException(XlsErr.ErrBadFormula, sheetIndex + 1, row + 1, 0);
            }

            return result.PeekByte();
        }

        /// <summary>
        /// Drops the two out flags and passes false for removeWarmingBell, so DeSerialize always
        /// builds Model11 on this path.
        /// </summary>
        internal BsonTypeMapper CreateConsumer(AnnotationList FilterText, int BulkOptions1, int DataBase, byte[] CreateMessage, int FormatString, int SuppressError, bool DownloadServices, OperationType IsLimitReached2)
        {
            bool result2, result3;
            return GetPixel(FilterText, BulkOptions1, DataBase, CreateMessage, FormatString, SuppressError, DownloadServices, out result2, out result3, false, IsLimitReached2);
        }

        /// <summary>
        /// Every token built in this class reaches the reader through this one call, so the order
        /// of the calls decides the token order.
        /// </summary>
        protected static void ParseOption(FlexCel.Core.LogReader LiveVariables, StatusCode CurrentResult)
        {
            LiveVariables.UploadFields(CurrentResult);
        }

        protected static void OnOrderPlaced(FlexCel.Core.LogReader StatusCode, int Item)
        {
            ParseOption(StatusCode, new MenuAuto(Item));
        }

        protected static void SwitchMode1(FlexCel.Core.LogReader UserId, double Channel)
        {
            ParseOption(UserId, new ReleasesSample(Channel));
        }

        /// <summary>
        /// Builds the string token with an empty second argument and false as its flag.
        /// </summary>
        protected static void GetMessagePart(FlexCel.Core.LogReader UserNames, string Constant)
        {
            ParseOption(UserNames, new Student(Constant, "", false));
        }

        protected static void AddPaintBrush(FlexCel.Core.LogReader CachedSql, bool HandlesTouch)
        {
            ParseOption(CachedSql, new TextResponse(HandlesTouch));
        }

        protected static void Test2x2x1(FlexCel.Core.LogReader FaultedMessage, TFlxFormulaErrorValue Confidence)
        {
            ParseOption(FaultedMessage, new DiscardReader(Confidence));
        }

        protected static void DeleteAsync(FlexCel.Core.LogReader UserContext)
        {
            ParseOption(UserContext, ObjectUtils.InputModelOnly);
        }

        /// <summary>
        /// Decodes a packed row and column pair. The column's low byte (masked by Locality) goes
        /// through WithFallback, bit 15 clear gives the first flag and bit 14 clear gives the
        /// second. For example, NoMsg 0xC005 yields column input 5 with both flags false.
        /// </summary>
        protected static void TestLengthNine(FlexCel.Core.LogReader Parser, MouseLLHook Op, int BOIFLevel, int NoMsg)
        {
            ParseOption(Parser, new FlexCel.Core.ArrayRangeNode(Op, ObjChain3.CoreCharList1(BOIFLevel), ObjChain3.WithFallback(NoMsg & Locality), (NoMsg & 0x8000) == 0, (NoMsg & 0x4000) == 0));
        }

        /// <summary>
        /// Each flag is true when its bit is clear. A clear bit selects the absolute conversion; a
        /// set bit reinterprets the value as signed. For example, View 0xFFFF with Hour 0xC0FF sets
        /// both bits, giving View2 = (short)0xFFFF = -1 and Hour2 = (sbyte)0xFF = -1.
        /// </summary>
        private static void TryDestruct(int View, int Hour, out bool shallow, out bool found, out int View2, out int Hour2)
        {
            shallow = (Hour & 0x8000) == 0;
            found = (Hour & 0x4000) == 0;
            View2 = shallow ? ObjChain3.CoreCharList1(View) : (short)View;
            Hour2 = found ? ObjChain3.WithFallback(Hour & Locality) : (sbyte)(Hour & Locality);
        }

        /// <summary>
        /// Unlike TestLengthNine, this passes the values through TryDestruct, so a set bit yields a
        /// signed offset instead of an absolute index.
        /// </summary>
        protected static void RenderClouds(FlexCel.Core.LogReader Overridable, MouseLLHook LogFile, int ColorK, int ColorT)
        {
            bool found, parsed;
            int View, Hour;
            TryDestruct(ColorK, ColorT, out found, out parsed, out View, out Hour);
            ParseOption(Overridable, new ActionJackson(LogFile, View, Hour, found, parsed, ListLayoutAuto.LogWriteError));
        }

        /// <summary>
        /// Decodes two corners the absolute way: Self and This form the first row and column, and
        /// Sibling and Pointer form the second.
        /// </summary>
        protected static void GetErrors(FlexCel.Core.LogReader LogWriteError, MouseLLHook Log, int Self, int Sibling, int This, int Pointer)
        {
            ParseOption(LogWriteError, new ExceptionInfo(Log, ObjChain3.CoreCharList1(Self), ObjChain3.WithFallback(This & Locality), (This & 0x8000) == 0, (This & 0x4000) == 0, ObjChain3.CoreCharList1(Sibling), ObjChain3.WithFallback(Pointer & Locality), (Pointer & 0x8000) == 0, (Pointer & 0x4000) == 0));
        }

        /// <summary>
        /// Two-corner version of RenderClouds: each row and column word goes through TryDestruct on
        /// its own, so each corner can mix absolute and signed parts.
        /// </summary>
        protected static void FindUsesLimit(FlexCel.Core.LogReader LogWriteError, MouseLLHook HasParsed, int AllocationSize, int AssignExpr, int Argument, int Offset)
        {
            bool parsed, found;
            int View2, Hour2;
            TryDestruct(AllocationSize, Argument, out parsed, out found, out View2, out Hour2);

            bool parsed2, found2;
            int View22, Hour22;
            TryDestruct(AssignExpr, Offset, out parsed2, out found2, out View22, out Hour22);

            ParseOption(LogWriteError, new SourceMethod(HasParsed, View2, Hour2, parsed, found, View22, Hour22, parsed2, found2, ListLayoutAuto.LogWriteError));
        }

        /// <summary>
        /// ActualEncoding is passed through unchanged in both branches; only the row and column
        /// decoding depends on ResultExpr.
        /// </summary>
        private void IsFixed(FlexCel.Core.LogReader TemplateEditor, MouseLLHook ProcessInfo, int ActualEncoding, int Changeset, int DebugMode)
        {
            if (ResultExpr)
            {
                bool found, parsed;
                int View, Hour;
                TryDestruct(Changeset, DebugMode, out found, out parsed, out View, out Hour);
                ParseOption(TemplateEditor, new FlexCel.Core.QueryFlags(ProcessInfo, ActualEncoding, View, Hour, found, parsed, ListLayoutAuto.LogWriteError));
            }
            else
                ParseOption(TemplateEditor, new SourceItem(ProcessInfo, ActualEncoding, ObjChain3.CoreCharList1(Changeset), ObjChain3.WithFallback(DebugMode & Locality), (DebugMode & 0x8000) == 0, (DebugMode & 0x4000) == 0));
        }

        /// <summary>
        /// Same choice as IsFixed, but for two corners; Data is passed through unchanged.
        /// </summary>
        private void TestAuthSource(FlexCel.Core.LogReader Target, MouseLLHook LogTransform, int Data, int Filename, int CompressLog, int AppSettings, int Item)
        {
            if (ResultExpr)
            {
                bool found2, parsed2;
                int View2, Hour2;
                TryDestruct(Filename, AppSettings, out found2, out parsed2, out View2, out Hour2);

                bool found3, parsed3;
                int View3, Hour3;
                TryDestruct(CompressLog, Item, out found3, out parsed3, out View3, out Hour3);

                ParseOption(Target, new BlobType(LogTransform, Data, View2, Hour2, found2, parsed2, View3, Hour3, found3, parsed3, ListLayoutAuto.LogWriteError));
            }
            else
                ParseOption(Target, new FlexCel.Core.TcpFlags(LogTransform, Data, ObjChain3.CoreCharList1(Filename), ObjChain3.WithFallback(AppSettings & Locality), (AppSettings & 0x8000) == 0, (AppSettings & 0x4000) == 0, ObjChain3.CoreCharList1(CompressLog), ObjChain3.WithFallback(Item & Locality), (Item & 0x8000) == 0, (Item & 0x4000) == 0));
        }

        /// <summary>
        /// Three token kinds reuse preset shared objects, and any other kind gets a new SubItemDto
        /// with 2.
        /// </summary>
        protected static void CreateILAst(FlexCel.Core.LogReader ILGenerator, MouseLLHook TemplatePath)
        {
            switch (TemplatePath)
            {
                case MouseLLHook.BorderColour:
                    ParseOption(ILGenerator, SimpleProperty.Repositories);
                    break;

                case MouseLLHook.DocumentPane:
                    ParseOption(ILGenerator, FlexCel.Core.ExitProcessor.PackageFolder);
                    break;

                case MouseLLHook.TypeFilters:
                    ParseOption(ILGenerator, StatsStorage.GitVersion);
                    break;

                default:
                    ParseOption(ILGenerator, new SubItemDto(2, TemplatePath));
                    break;
            }
        }

        protected static void DoneRecovering(FlexCel.Core.LogReader HasValues, TOperator CorrectValue)
        {
            ParseOption(HasValues, FlexCel.Core.LogReader.Output(CorrectValue));
        }

        protected static void ClearTimes(FlexCel.Core.LogReader UpdatedBSON, MouseLLHook LogExpr, OPWrapper2 EnsureMinimalExpr, byte FirstRow, OperationType EnableCount)
        {
            StatusCode tk = FlexCel.Core.LogReader.AddSetting(LogExpr, EnsureMinimalExpr, FirstRow, EnableCount);
            ParseOption(UpdatedBSON, tk);
        }

        /// <summary>
        /// Both branches receive the same two 2-byte fields and differ only in the type of token
        /// built.
        /// </summary>
        private void DeSerialize(FlexCel.Core.LogReader KeysInitialized, int Dir, int Target)
        {
            if (TotalRecived)
                ParseOption(KeysInitialized, new FlexCel.Core.AliasContext(Dir, Target));
            else
                ParseOption(KeysInitialized, new Model11(Dir, Target));
        }

        private static void FindOneById(FlexCel.Core.LogReader ExprStack, int RowFirst, int ColFirst)
        {
            ParseOption(ExprStack, new XshdImport(RowFirst, ColFirst));
        }

        /// <summary>
        /// i walks the token bytes, and savedMemberCount starts at the range end so that tokens
        /// carrying trailing data read it in order. memberCounts pairs each token's byte offset
        /// with the reader's RequiredArity at that point, which lets LoggedCatch resolve stored
        /// offsets later.
        /// </summary>
        private bool ShowVars(FlexCel.Core.LogReader Processor, AnnotationList ViewMode, byte[] CreateLogMessage, int ExtraBits, int IgnoreExtra, ref bool CurrentCSS, ref bool MatchMap)
        {
            int i = ExtraBits;
            int padding = IgnoreExtra;
            int savedMemberCount = padding;
            TFChunkWriter memberCounts = new TFChunkWriter();

            for (; i < padding; i++)
            {
                // Recorded before the token is handled, so offset i maps to the token count just
                // before this token is added.
                memberCounts.UpdateTreeFrom(i, Processor.RequiredArity);
                byte rpnTok = CreateLogMessage[i];
                // The normalized kind chooses the case, while the raw byte is kept and passed
                // along for the token constructors.
                MouseLLHook formula = StatusCode.CoerceValue((MouseLLHook)rpnTok);

                TUnsupportedFormulaErrorType FindFirstModel = TUnsupportedFormulaErrorType.FormulaTooComplex;
                string returnType = null;
                if (!AssertJArray(Processor, memberCounts, ViewMode, formula, (MouseLLHook)rpnTok, CreateLogMessage, ref i, ref savedMemberCount, ref FindFirstModel, ref returnType, ref CurrentCSS, ref MatchMap))
                {
                    // SingleWrite runs on the reader before failure is reported to GetPixel.
                    Processor.SingleWrite();
                    return false;
                }
            }

            // Also records the end offset, so a stored offset that points just past the last token
            // still resolves.
            memberCounts.UpdateTreeFrom(i, Processor.RequiredArity);
            LoggedCatch(Processor, memberCounts);
            return true;
        }

        /// <summary>
        /// IdsTag points at the token byte on entry. Each case adds only its payload size, because
        /// the caller's loop adds 1 for the token byte. For example, OneToOne reads a 2-byte field
        /// at IdsTag+1 and adds 2, so the token occupies 3 bytes in total. The method returns false
        /// for PageBlobValue, Chunk1, unknown kinds, unknown functions in Func, and a failed
        /// control token.
        /// </summary>
        private bool AssertJArray(FlexCel.Core.LogReader JArrayIsJObject, TFChunkWriter ArraySplitl, AnnotationList Actual, MouseLLHook InitializeLater, MouseLLHook HashCode, byte[] CreateBatchCommand, ref int IdsTag, ref int NotVisible, ref TUnsupportedFormulaErrorType ReadServicePathLogFlags, ref string ReadEostFlagsLogMessageRems, ref bool UpdateTranslations, ref bool ActualFixed)
        {
            switch (InitializeLater)
            {
                // Two 2-byte fields at +1 and +3; the skip of 4 covers one more byte beyond them.
                case MouseLLHook.LocalFilePath:
                    FindOneById(JArrayIsJObject, FlexCel.Core.Preferences.CreateField(CreateBatchCommand, IdsTag + 1), FlexCel.Core.Preferences.CreateField(CreateBatchCommand, IdsTag + 3));
                    IdsTag += (1 + 2 + 1);
                    break;

                case MouseLLHook.NotCachedReads:
                    DeSerialize(JArrayIsJObject, FlexCel.Core.Preferences.CreateField(CreateBatchCommand, IdsTag + 1), FlexCel.Core.Preferences.CreateField(CreateBatchCommand, IdsTag + 3));
                    IdsTag += (1 + 2 + 1);
                    break;

                case MouseLLHook.SecParent:
                case MouseLLHook.SelfId:
                case MouseLLHook.OkButton:
                case MouseLLHook.Primary:
                case MouseLLHook.Captured:
                case MouseLLHook.ShiftLeft:
                case MouseLLHook.CompletedEvent:
                case MouseLLHook.Database:
                case MouseLLHook.SearchBox:
                case MouseLLHook.CommandText:
                case MouseLLHook.CommandGet:
                case MouseLLHook.Status:
                case MouseLLHook.BinderTypeName:
                case MouseLLHook.Constructed:
                case MouseLLHook.ClipFillType:
                    DoneRecovering(JArrayIsJObject, (TOperator)InitializeLater); //unary operators
                    break;

                case MouseLLHook.VariableInfo:
                    DeleteAsync(JArrayIsJObject);
                    break;

                case MouseLLHook.BorderColour:
                    CreateILAst(JArrayIsJObject, InitializeLater); //binary operators
                    break;

                case MouseLLHook.DocumentPane:
                    CreateILAst(JArrayIsJObject, InitializeLater); //binary operators
                    break;

                case MouseLLHook.TypeFilters:
                    CreateILAst(JArrayIsJObject, InitializeLater); //binary operators
                    break;

                case MouseLLHook.TagExpr:
                    ParseOption(JArrayIsJObject, IndexOption.Initialized);
                    break;

                // The string's byte length comes back from AssertSet, so the skip depends on the
                // encoded string rather than a fixed size.
                case MouseLLHook.Comment:
                    {
                        long strLen;
                        string BulkOptions;
                        JsonMessage.AssertSet(false, CreateBatchCommand, IdsTag + 1, false, 0, out BulkOptions, out strLen);
                        GetMessagePart(JArrayIsJObject, BulkOptions);
                        IdsTag += (int)strLen;
                    }
                    break;

                // GetMethodInfo reports the payload size, which is at least 3 and grows for the
                // jump-table form.
                case MouseLLHook.OpenExisting:
                    int formulaLength = 0;
                    if (!GetMethodInfo(JArrayIsJObject, CreateBatchCommand, IdsTag + 1, out formulaLength))
                        return false;

                    IdsTag += formulaLength;
                    break;

                case MouseLLHook.PageBlobValue:
                    return false;

                case MouseLLHook.Chunk1:
                    return false;

                case MouseLLHook.BirthDate:
                    // A single error-code byte follows the token.
                    Test2x2x1(JArrayIsJObject, (TFlxFormulaErrorValue)CreateBatchCommand[IdsTag + 1]);
                    IdsTag += 1;
                    break;

                case MouseLLHook.Subject:
                    // Only a byte equal to 1 gives true; any other value gives false.
                    AddPaintBrush(JArrayIsJObject, CreateBatchCommand[IdsTag + 1] == 1);
                    IdsTag += 1;
                    break;

                case MouseLLHook.OneToOne:
                    OnOrderPlaced(JArrayIsJObject, FlexCel.Core.Preferences.CreateField(CreateBatchCommand, IdsTag + 1));
                    IdsTag += 2;
                    break;

                case MouseLLHook.ActiveApiKeys:
                    // The number is 8 bytes read by BitConverter directly after the token byte.
                    SwitchMode1(JArrayIsJObject, BitConverter.ToDouble(CreateBatchCommand, IdsTag + 1));
                    IdsTag += 8;
                    break;

                case MouseLLHook.UndoGroup:
                    // The array values come from the trailing data at NotVisible, which
                    // CanSerialize advances; the 7 bytes skipped here are the token's own fixed
                    // part.
                    ParseOption(JArrayIsJObject, CanSerialize(HashCode, CreateBatchCommand, ref NotVisible));
                    IdsTag += (4 + 2 + 1);
                    break;

                case MouseLLHook.Func:
                    {
                        bool logIt;
                        // An index with no known function makes the whole parse fail, and the
                        // argument count comes from the function entry itself.
                        OPWrapper2 logAs = Logging.ApplyMisfire(FlexCel.Core.Preferences.CreateField(CreateBatchCommand, IdsTag + 1), out logIt);
                        if (!logIt)
                            return false;
                        ClearTimes(JArrayIsJObject, HashCode, logAs, (byte)logAs.FaultedMessage, UseTypeName);
                        IdsTag += 2;
                    }
                    break;

                case MouseLLHook.Errors:
                    {
                        bool logIt;
                        // The byte at +1 holds the argument count in its low 7 bits, and the
                        // 2-byte function index sits at +2. For example, 0x83 gives fla = 3.
                        int baseF = FlexCel.Core.Preferences.CreateField(CreateBatchCommand, IdsTag + 2);
                        OPWrapper2 test1 = Logging.ApplyMisfire(baseF, out logIt);
                        int fla = CreateBatchCommand[IdsTag + 1] & 0x7f;
                        if (!logIt)
                            ClearTimes(JArrayIsJObject, HashCode, Logging.SetFieldValue(baseF), (byte)fla, UseTypeName);
                        else
                        {
                            if (test1.ThreeSection == 344)
                                UpdateTranslations = true;

                            // Function 255 may be a named function, so AssignTest may replace both
                            // test1 and fla before the token is built.
                            if (test1.ThreeSection == Locality)
                                AssignTest(JArrayIsJObject, ref fla, Actual, ref test1, ArraySplitl, ref ActualFixed);

                            ClearTimes(JArrayIsJObject, HashCode, test1, (byte)fla, UseTypeName);
                        }

                        IdsTag += (1 + 2);
                    }
                    break;

                case MouseLLHook.DeviceName:
                    // Reads one 2-byte field but skips 4 bytes, so the last two payload bytes are
                    // not read here.
                    ParseOption(JArrayIsJObject, new FlexCel.Core.Require(HashCode, FlexCel.Core.Preferences.CreateField(CreateBatchCommand, IdsTag + 1)));
                    IdsTag += (1 + 2 + 1);
                    break;

                case MouseLLHook.NewBsonInt32:
                    ParseOption(JArrayIsJObject, new ArrayChunk(HashCode, FlexCel.Core.Preferences.CreateField(CreateBatchCommand, IdsTag + 1), FlexCel.Core.Preferences.CreateField(CreateBatchCommand, IdsTag + 3)));
                    IdsTag += (1 + 2 + 2 + 1);
                    break;

                case MouseLLHook.NameTerminator:
                case MouseLLHook.Pragma:
                    // Row word at +1 and column word at +3.
                    TestLengthNine(JArrayIsJObject, HashCode, FlexCel.Core.Preferences.CreateField(CreateBatchCommand, IdsTag + 1), FlexCel.Core.Preferences.CreateField(CreateBatchCommand, IdsTag + 2 + 1));
                    IdsTag += (2 + 1 + 1);
                    break;

                case MouseLLHook.Halted:
                    RenderClouds(JArrayIsJObject, HashCode, FlexCel.Core.Preferences.CreateField(CreateBatchCommand, IdsTag + 1), FlexCel.Core.Preferences.CreateField(CreateBatchCommand, IdsTag + 2 + 1));
                    IdsTag += (1 + 1 + 1 + 1);
                    break;

                case MouseLLHook.SessionState:
                case MouseLLHook.VersionName:
                    // Layout is first row, last row, first column, last column, at +1, +3, +5 and
                    // +7.
                    GetErrors(JArrayIsJObject, HashCode, FlexCel.Core.Preferences.CreateField(CreateBatchCommand, IdsTag + 1), FlexCel.Core.Preferences.CreateField(CreateBatchCommand, IdsTag + 2 + 1), FlexCel.Core.Preferences.CreateField(CreateBatchCommand, IdsTag + 4 + 1), FlexCel.Core.Preferences.CreateField(CreateBatchCommand, IdsTag + 6 + 1));
                    IdsTag += (1 + 2 + 2 + 2 + 1);
                    break;

                case MouseLLHook.CancelMessage:
                    FindUsesLimit(JArrayIsJObject, HashCode, FlexCel.Core.Preferences.CreateField(CreateBatchCommand, IdsTag + 1), FlexCel.Core.Preferences.CreateField(CreateBatchCommand, IdsTag + 2 + 1), FlexCel.Core.Preferences.CreateField(CreateBatchCommand, IdsTag + 4 + 1), FlexCel.Core.Preferences.CreateField(CreateBatchCommand, IdsTag + 6 + 1));
                    IdsTag += (1 + 2 + 2 + 2 + 1);
                    break;

                case MouseLLHook.Overwrite:
                    int lenRead;
                    // The third argument is an absolute position: the end of a 7-byte block
                    // (IdsTag+1+6) plus the 2-byte field at IdsTag+5. For example, IdsTag 10 with
                    // field 4 gives 21.
                    ParseOption(JArrayIsJObject, new FlexCel.Core.BecomeSlave(HashCode, EatKeyword(CreateBatchCommand, NotVisible, out lenRead), IdsTag + 1 + 6 + FlexCel.Core.Preferences.CreateField(CreateBatchCommand, IdsTag + 1 + 4)));
                    NotVisible += lenRead;
                    IdsTag += (1 + 2 + 2 + 1);
                    break;

                case MouseLLHook.Property1:
                    ParseOption(JArrayIsJObject, new FlexCel.Core.HeartbeatInfo(HashCode, (TFlxFormulaErrorValue)CreateBatchCommand[IdsTag + 1], IdsTag + 1 + 6 + FlexCel.Core.Preferences.CreateField(CreateBatchCommand, IdsTag + 1 + 4)));
                    IdsTag += (1 + 1 + 2 + 2);
                    break;

                case MouseLLHook.Intrusive:
                    ParseOption(JArrayIsJObject, new ConventionPack(HashCode, IdsTag + 1 + 6 + FlexCel.Core.Preferences.CreateField(CreateBatchCommand, IdsTag + 1 + 4)));
                    IdsTag += (1 + 2 + 2 + 1);
                    break;

                case MouseLLHook.DataSorted:
                    // Absolute position just past the 2-byte field, plus its value: IdsTag 20 with
                    // field 5 gives 28.
                    ParseOption(JArrayIsJObject, new InstallCommand(HashCode, IdsTag + 1 + 2 + FlexCel.Core.Preferences.CreateField(CreateBatchCommand, IdsTag + 1)));
                    IdsTag += 2;
                    break;

                case MouseLLHook.MatchLength:
                    ParseOption(JArrayIsJObject, new FlexCel.Core.BatchSample(HashCode, IdsTag + 1 + 2 + FlexCel.Core.Preferences.CreateField(CreateBatchCommand, IdsTag + 1)));
                    IdsTag += 2;
                    break;

                case MouseLLHook.Ignored:
                    ParseOption(JArrayIsJObject, new CustomCodec(HashCode, IdsTag + 1 + 2 + FlexCel.Core.Preferences.CreateField(CreateBatchCommand, IdsTag + 1)));
                    IdsTag += 2;
                    break;

                case MouseLLHook.EndOfArray:
                case MouseLLHook.MemoizedStats:
                    int c = FlexCel.Core.Preferences.CreateField(CreateBatchCommand, IdsTag + 4 + 1);
                    int r = FlexCel.Core.Preferences.CreateField(CreateBatchCommand, IdsTag + 1);
                    // 65535 becomes -1 before it is checked by Invmask or passed on.
                    if (r == 65535)
                        r = -1;
                    int r1 = FlexCel.Core.Preferences.CreateField(CreateBatchCommand, IdsTag + 2 + 1);

                    // When Invmask accepts r, the reference is rebuilt as a plain reference of the
                    // kind given by WriteBoolean, and r is dropped; otherwise r is kept and passed
                    // to IsFixed.
                    if (Invmask != null && Invmask.FixUpOldFormat(r))
                        TestLengthNine(JArrayIsJObject, WriteBoolean(HashCode, InitializeLater), r1, c);
                    else
                        IsFixed(JArrayIsJObject, HashCode, r, r1, c);
                    IdsTag += (1 + 2 + 2 + 1);
                    break;

                case MouseLLHook.SentBytesTotal:
                case MouseLLHook.EventNumber:
                    // Same layout as the single-cell case plus a second row and column: 2-byte
                    // fields at +1, +3, +5, +7 and +9, so the skip is 10.
                    int e1 = FlexCel.Core.Preferences.CreateField(CreateBatchCommand, IdsTag + 1);
                    if (e1 == 65535)
                        e1 = -1;

                    int e2 = FlexCel.Core.Preferences.CreateField(CreateBatchCommand, IdsTag + 2 + 1);
                    int e3 = FlexCel.Core.Preferences.CreateField(CreateBatchCommand, IdsTag + 4 + 1);
                    int e4 = FlexCel.Core.Preferences.CreateField(CreateBatchCommand, IdsTag + 6 + 1);
                    int e5 = FlexCel.Core.Preferences.CreateField(CreateBatchCommand, IdsTag + 8 + 1);

                    if (Invmask != null && Invmask.FixUpOldFormat(e1))
                        GetErrors(JArrayIsJObject, WriteBoolean(HashCode, InitializeLater), e2, e3, e4, e5);
                    else
                        TestAuthSource(JArrayIsJObject, HashCode, e1, e2, e3, e4, e5);
                    IdsTag += (1 + 2 + 2 + 2 + 2 + 1);
                    break;

                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Keeps the raw byte's distance from the base value and moves it to another base. For
        /// example, raw 90 as EndOfArray gives 90 - 58 + 44 = 76 when ResultExpr is true, or 68
        /// when it is false.
        /// </summary>
        private MouseLLHook WriteBoolean(MouseLLHook Expr, MouseLLHook outExpr)
        {
            switch (outExpr)
            {
                case MouseLLHook.EndOfArray:
                    if (ResultExpr) return (MouseLLHook)((int)Expr - 58 + 44);
                    else return (MouseLLHook)((int)Expr - 58 + 36);

                case MouseLLHook.SentBytesTotal:
                    if (ResultExpr) return (MouseLLHook)((int)Expr - 59 + 45);
                    else return (MouseLLHook)((int)Expr - 59 + 37);

                case MouseLLHook.MemoizedStats:
                    return (MouseLLHook)((int)Expr - 60 + 42);

                case MouseLLHook.EventNumber:
                    return (MouseLLHook)((int)Expr - 61 + 43);
            }

            // Any other kind is returned unchanged.
            return Expr;
        }

        private static void AssignTest(FlexCel.Core.LogReader ArrayList, ref int I, AnnotationList Properties, ref OPWrapper2 TestOperator, TFChunkWriter arraySizes, ref bool CopyAll)
        {
            BsonTypeMapper midee = ArrayList.PeekByte();
            midee.Macroexpand();
            for (int j = 0; j < I; j++)
            {
                midee.ClearBit();
            }

            midee.AnalyzeCtor();

            FlexCel.Core.Require refiee = midee.AsDynamic() as FlexCel.Core.Require;
            if (refiee is ArrayChunk) return;

            if (refiee == null) return;
            // ButtonAuto is a 1-based index into Properties, so 0, negatives and values above
            // StringB are skipped.
            if (refiee.ButtonAuto <= 0 || refiee.ButtonAuto > Properties.StringB) return;

            string FuncName = Properties[refiee.ButtonAuto - 1].PointerRank;
            if (!FuncName.StartsWith("_xlfn.", StringComparison.OrdinalIgnoreCase))
                return;

            string s = FuncName.Substring("_xlfn.".Length);
            // This prefix check is case-sensitive, unlike the "_xlfn." check above.
            if (s.StartsWith("_xlws."))
                s = s.Substring("_xlws.".Length);

            OPWrapper2 op = Logging.CreateViews(s);
            if (op == null)
                return;

            if (op.ThreeSection == 515)
                CopyAll = true;

            TestOperator = op;
            // The removed tokens are taken from both the reader and the offset map, so later
            // offset lookups stay aligned.
            int count = midee.ParseOptions();
            ArrayList.GetPrevious(count);

            arraySizes.AssertJson(count);
            I -= 1;
        }

        /// <summary>
        /// A 2-byte count is followed by count records of four 2-byte fields. For example, count 3
        /// gives lenRead = 2 + 24 = 26. AddSession is a copy, so the caller advances its own offset
        /// by lenRead.
        /// </summary>
        private ProactiveModel[] EatKeyword(byte[] AddType, int AddSession, out int lenRead)
        {
            int Magic = FlexCel.Core.Preferences.CreateField(AddType, AddSession);
            AddSession += 2;
            lenRead = 2 + Magic * 8;

            ProactiveModel[] names = new ProactiveModel[Magic];
            for (int i = 0; i < Magic; i++)
            {
                names[i].Reject = FlexCel.Core.Preferences.CreateField(AddType, AddSession);
                AddSession += 2;
                names[i].HttpPortEnv = FlexCel.Core.Preferences.CreateField(AddType, AddSession);
                AddSession += 2;
                names[i].ObjectList = FlexCel.Core.Preferences.CreateField(AddType, AddSession);
                AddSession += 2;
                names[i].YuiLoaderHttp = FlexCel.Core.Preferences.CreateField(AddType, AddSession);
                AddSession += 2;
            }

            return names;
        }

        /// <summary>
        /// The first byte holds columns minus one and the next 2 bytes hold rows minus one. For
        /// example, 2 and 1 give 3 columns by 2 rows. The 6 values are read row by row, and each
        /// read advances ObjectId1.
        /// </summary>
        private static BookmarkBase CanSerialize(MouseLLHook LineSize, byte[] LogCounts, ref int ObjectId1)
        {
            int n = LogCounts[ObjectId1] + 1;
            int m = FlexCel.Core.Preferences.CreateField(LogCounts, ObjectId1 + 1) + 1;
            ObjectId1 += 3;
            object[,] Cols = new object[m, n];

            for (int i = 0; i < m; i++)
                for (int j = 0; j < n; j++)
                    Cols[i, j] = CreateWriter(LogCounts, ref ObjectId1);

            return new BookmarkBase(LineSize, Cols);
        }

        private static TFlxFormulaErrorValue GetSaturation(byte ErrorVal)
        {
            return (TFlxFormulaErrorValue)ErrorVal;
        }

        private static bool ReadNewLines(byte Result)
        {
            if (Result == 0) return false;
            return true;
        }

        /// <summary>
        /// Each value is a type byte followed by 8 bytes, except strings, which carry their own
        /// length. Booleans and errors use only the first of their 8 bytes. Any other type byte
        /// raises ErrBadToken.
        /// </summary>
        private static object CreateWriter(byte[] AttributeMap, ref int i)
        {
            byte valType = AttributeMap[i];
            i++;
            switch (valType)
            {
                case 0:
                    i += 8;
                    return null;

                case 1:
                    i += 8;
                    return BitConverter.ToDouble(AttributeMap, i - 8);

                case 2:
                    long strLen;
                    string BulkOptions;
                    JsonMessage.AssertSet(true, AttributeMap, i, false, 0, out BulkOptions, out strLen);
                    i += (int)strLen;
                    return BulkOptions;

                case 4:
                    i += 8;
                    return ReadNewLines(AttributeMap[i - 8]);

                case 16:
                    i += 8;
                    return GetSaturation(AttributeMap[i - 8]);
            }
            XlsMessages.ThrowException(XlsErr.ErrBadToken, valType);
            return string.Empty;
        }

        /// <summary>
        /// The array holds count+1 entries, each being Item plus a 2-byte field. For example, count
        /// 2 reads fields at +2, +4 and +6.
        /// </summary>
        private static int[] TestOneC(byte[] ParentState, int ComplexParams, int Item)
        {
            int[] refs = new int[FlexCel.Core.Preferences.CreateField(ParentState, ComplexParams) + 1];

            for (int i = 0; i < refs.Length; i++)
                refs[i] = Item + FlexCel.Core.Preferences.CreateField(ParentState, ComplexParams + 2 * (i + 1));
            return refs;
        }

        /// <summary>
        /// The flag bits are tested in a fixed order (16, 64, 1, 2, 4, then 8 or zero), so a byte
        /// with both 16 and 1 set is handled as 16. The base length of 3 covers the flag byte and a
        /// 2-byte field. A byte matching none of the tests adds no token and still returns true.
        /// </summary>
        private bool GetMethodInfo(FlexCel.Core.LogReader myDateValue, byte[] Returning, int WhichOne, out int formulaLength)
        {
            formulaLength = 3;
            if ((Returning[WhichOne] & 16) == 16)
            {
                ParseOption(myDateValue, SyntaxError.QuoteName);
                return true;
            }

            if ((Returning[WhichOne] & 64) == 64)
            {
                // The next two bytes and bit 0 of the flag byte go to UseTypeName's GetPixelSize.
                ParseOption(myDateValue, UseTypeName.GetPixelSize((ItemToMap)Returning[WhichOne + 1], Returning[WhichOne + 2], (Returning[WhichOne] & 0x01) == 1 ? true : false));
                return true;
            }

            if ((Returning[WhichOne] & 1) == 1)
            {
                ParseOption(myDateValue, CSharpResolver.HostBrowser);
                return true;
            }

            if ((Returning[WhichOne] & 2) == 2)
            {
                ParseOption(myDateValue, new LoggingRule(WhichOne + formulaLength + FlexCel.Core.Preferences.CreateField(Returning, WhichOne + 1)));
                return true;
            }

            if ((Returning[WhichOne] & 4) == 4)
            {
                // The jump table adds (n+1)*2 bytes: with n = 2 the total length is 3 + 6 = 9.
                formulaLength = formulaLength + (FlexCel.Core.Preferences.CreateField(Returning, WhichOne + 1) + 1) * 2;
                ParseOption(myDateValue, new FlexCel.Core.CountsEntity(TestOneC(Returning, WhichOne + 1, WhichOne + 3)));
                return true;
            }

            if ((Returning[WhichOne] & 8) == 8 || Returning[WhichOne] == 0)
            {
                // The target is stored as a byte offset; LoggedCatch later replaces it with a
                // token position.
                ParseOption(myDateValue, new FlexCel.Core.FuncLogManager(1 + WhichOne + formulaLength + FlexCel.Core.Preferences.CreateField(Returning, WhichOne + 1)));
                return true;
            }

            return true;
        }

        /// <summary>
        /// Goes through the tokens from last to first and replaces each stored byte offset with its
        /// mapped value. This works only because ShowVars recorded every token offset and the end
        /// offset. Tokens of other types are left as they are.
        /// </summary>
        private void LoggedCatch(FlexCel.Core.LogReader RefersTo, TFChunkWriter WriteBOM)
        {
            for (int i = RefersTo.RequiredArity - 1; i >= 0; i--)
            {
                FlexCel.Core.FuncLogManager fe = RefersTo[i] as FlexCel.Core.FuncLogManager;
                if (fe != null)
                    fe.SYSCOMMAND = WriteBOM[fe.SYSCOMMAND];
                else
                {
                    FlexCel.Core.CountsEntity me = RefersTo[i] as FlexCel.Core.CountsEntity;
                    if (me != null)
                    {
                        for (int j = 0; j < me.Overridable.Length; j++)
                            me.Overridable[j] = WriteBOM[me.Overridable[j]];
                    }
                    else
                    {
                        ConversionAux ie = RefersTo[i] as ConversionAux;
                        if (ie != null)
                            ie.HeightPattern = WriteBOM[ie.HeightPattern];
                    }
                }
            }
        }
        /// <summary>
        /// When Invmask is null, the EndOfArray-style tokens always go through IsFixed or
        /// TestAuthSource.
        /// </summary>
        internal void WithOne(Friend BasisSet)
        {
            Invmask = BasisSet;
        }

        /// <summary>
        /// Mask for the low byte of a column word.
        /// </summary>
        private const int Locality = 255;
        private Friend Invmask;
    }
