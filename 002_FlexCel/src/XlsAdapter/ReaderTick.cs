/*
 * Turns a slice of Biff8 formula token bytes into a list of parsed items. CtorNullUri stores
 * per-call flags, then InvertCase walks the bytes. At each step it records in an offset map which
 * item index that byte position starts at, and asks IsDbReference to decode one token and append
 * the matching item through GetFilledData. Array constant data stored after the token range is
 * read through a second cursor that starts at the end of that range. After the walk, ExcludeTypes
 * turns stored byte positions into item indexes through the offset map. A failed parse either
 * returns a recovery result with a trace message, or reports an error.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Reads Biff8 formula tokens from a byte array.
    /// </summary>
    internal class ReaderTick
    {
        /// <summary>
        /// Set from NotRequired on every CtorNullUri call. It selects the signed-offset reference
        /// items in IsByRefImpl and Notify, and the shift amounts used by SetCreated.
        /// </summary>
        private bool RootLocations;
        /// <summary>
        /// Set from JobStoreType on every call. It makes ToObjectDef build a StructInfo instead of
        /// an ArgModel; StaticMethod always passes false.
        /// </summary>
        private bool PipeConnected;
#pragma warning disable IDE0044
        /// <summary>
        /// Replaced with DBHost before each parse; SearchWraps uses it to build values, and it is
        /// handed to GetMappers for function items.
        /// </summary>
        private TextMap LiteralDouble;
#pragma warning restore IDE0044
        /// <summary>
        /// Assigned only through ValidState and may stay null; when null, every 3D reference token
        /// goes to IsByRefImpl or Notify, never to the 2D conversion.
        /// </summary>
        private TokenRegistry YubicoButton;

        public FlexCel.Core.ChangePassword CtorNullUri(DateAuto UniqueID, int UseCheckpoints, int DesiredHeight, byte[] CustomErrors, int NavigateToData,
            int DatetimeV2, bool NotRequired, out bool ProviderName, out bool IsCool, bool JobStoreType, TextMap DBHost)
        {
            // Both flags start false on each call and can only be switched to true by
            // IsDbReference while decoding, so they report what this parse met.
            ProviderName = false;
            IsCool = false;
            RootLocations = NotRequired;
            PipeConnected = JobStoreType;

            FlexCel.Core.Int16Enum sb = new FlexCel.Core.Int16Enum();
            LiteralDouble = DBHost;
            // The end position is start plus length, computed checked so a huge length throws
            // OverflowException instead of wrapping; InvertCase parses the half-open range from
            // NavigateToData up to that end.
            if (!InvertCase(sb, UniqueID, CustomErrors, NavigateToData, checked(NavigateToData + DatetimeV2), ref ProviderName, ref IsCool))
            {
                // With recovery mode on, a bad formula does not stop the load: a trace entry
                // naming the file is written if anyone listens, and a result built from
                // PersonalInfo.ToHttpCall<NotFound>() is returned in place of the partial list.
                if (UniqueID.MD5Hash.InitString.RecoveryMode)
                {
                    if (FlexCelTrace.HasListeners)
                    {
                        FlexCelTrace.Write(new TRecoveryInvalidFormulaTokens(XlsMessages.GetString(XlsErr.RecoveryInvalidFmla),
                            UniqueID.MD5Hash.InitString.ActiveFileName));
                    }
                    return new FlexCel.Core.ChangePassword(PersonalInfo.ToHttpCall<NotFound>());
                }
                // Row and column are passed 1-based in the message, so a formula at internal row
                // 0, column 4 is reported as row 1, column 5.
                XlsMessages.ThrowException(XlsErr.ErrBadFormula, checked(UseCheckpoints + 1), checked(DesiredHeight + 1), 0);
            }

            // On success the result is whatever the accumulated list yields through ReadStringAt.
            return sb.ReadStringAt();
        }

        /// <summary>
        /// Convenience overload for callers that don't need the two flags; it always runs with
        /// JobStoreType false, so ToObjectDef builds ArgModel items.
        /// </summary>
        internal FlexCel.Core.ChangePassword StaticMethod(DateAuto RollbackCalled, int ReleaseNotes, int FireCount,
            byte[] SymDocuments, int PictureUrl, int BookingPlace, bool GroupKeyword,
            TextMap IsAtLineBegin)
        {
            bool providerName, isCool;
            return CtorNullUri(RollbackCalled, ReleaseNotes, FireCount, SymDocuments, PictureUrl, BookingPlace, GroupKeyword, out providerName, out isCool, false, IsAtLineBegin);
        }

        protected static void GetFilledData(FlexCel.Core.Int16Enum ViewModelType, NotFound SchedulerName)
        {
            // Every decoded item, shared or newly built, reaches the output list through this one
            // call, so the list order matches token order.
            ViewModelType.LoadDefault(SchedulerName);
        }

        protected static void ReceiveMessage(FlexCel.Core.Int16Enum CountryRegion, int OffsetTable)
        {
            GetFilledData(CountryRegion, new MethodEntry(OffsetTable));
        }

        protected static void WithName(FlexCel.Core.Int16Enum ReplaceBanner, double NumberOfHits)
        {
            GetFilledData(ReplaceBanner, new GotoStatement(NumberOfHits));
        }

        protected static void LogicalOr(FlexCel.Core.Int16Enum MetaObject, string OpenImpl)
        {
            GetFilledData(MetaObject, new ProxyMode(OpenImpl, "", false));
        }

        protected static void SaveFile(FlexCel.Core.Int16Enum ServerUrl, bool MaxMessageSize)
        {
            GetFilledData(ServerUrl, new StringSeq(MaxMessageSize));
        }

        protected static void AssertMany(FlexCel.Core.Int16Enum SomeBool, TFlxFormulaErrorValue CanThrow)
        {
            GetFilledData(SomeBool, new ConsoleSpinner(CanThrow));
        }

        protected static void GetChildByRole(FlexCel.Core.Int16Enum EncodedValue)
        {
            GetFilledData(EncodedValue, FlexCel.Core.DataBuilder.PARAMS);
        }

        protected static void AllChars3(FlexCel.Core.Int16Enum IsOverride, OAuthProvider RogueProperty, int CloseAll, int NumberMoved)
        {
            // The column word carries two flags: bit 0x8000 and bit 0x4000 are each passed as true
            // when clear. The low byte goes through GetHexNumber, and the row word through
            // GetHistory.
            GetFilledData(IsOverride, new RootAuto(RogueProperty, OpenIdStrings.GetHistory(CloseAll), OpenIdStrings.GetHexNumber(NumberMoved & 0xFF),
                (NumberMoved & 0x8000) == 0, (NumberMoved & 0x4000) == 0));
        }

        private static void PerformQuery(int Deselect, int NewPassword, out bool IsUsed, out bool SessionHandle, out int IsGeneric, out int HasLayout)
        {
            // The two high bits of the column word pick how row and column are read: when a bit is
            // clear the value goes through the converter, and when it is set the raw value is
            // sign-extended as an offset.
            IsUsed = (NewPassword & 0x8000) == 0;
            SessionHandle = (NewPassword & 0x4000) == 0;
            // Example: Deselect 0xFFFF with bit 0x8000 set gives (short)0xFFFF = -1, a signed
            // offset; with the bit clear it goes through GetHistory unchanged in width.
            IsGeneric = IsUsed ? OpenIdStrings.GetHistory(Deselect) : unchecked((short)Deselect);
            // Only the low byte holds the column; e.g. NewPassword 0x40FE with bit 0x4000 set
            // gives (sbyte)0xFE = -2.
            HasLayout = SessionHandle ? OpenIdStrings.GetHexNumber(NewPassword & 0xFF) : unchecked((sbyte)(NewPassword & 0xFF));
        }

        protected static void DropCollection(FlexCel.Core.Int16Enum Siblings, OAuthProvider LogOutput, int SuperProp, int UpdateUrl)
        {
            bool rowAbs, colAbs;
            int row, col;
            // Unlike AllChars3, this path keeps row and column as signed offsets when their flag
            // bits are set, and passes ExitDelegate.DeftypeSym to the item.
            PerformQuery(SuperProp, UpdateUrl, out rowAbs, out colAbs, out row, out col);

            GetFilledData(Siblings, new FlexCel.Core.MongoMaxKey(LogOutput, row, col, rowAbs, colAbs, ExitDelegate.DeftypeSym));
        }

        protected static void GetClassID(FlexCel.Core.Int16Enum DefaultVisible, OAuthProvider IsSealed, int Overview, int DataSize, int TileHeight, int RemoteTrim)
        {
            // Parameter order is row1, row2, column word 1, column word 2, matching the byte
            // layout read in IsDbReference; each corner gets its own two flags from bits 0x8000
            // and 0x4000.
            GetFilledData(DefaultVisible, new NoopConsumer(IsSealed, OpenIdStrings.GetHistory(Overview), OpenIdStrings.GetHexNumber(TileHeight & 0xFF),
                (TileHeight & 0x8000) == 0, (TileHeight & 0x4000) == 0, OpenIdStrings.GetHistory(DataSize), OpenIdStrings.GetHexNumber(RemoteTrim & 0xFF),
                (RemoteTrim & 0x8000) == 0, (RemoteTrim & 0x4000) == 0));
        }

        protected static void AddFirst(FlexCel.Core.Int16Enum LogOnMode, OAuthProvider ParentAssembly, int InvalidDSig, int DbProvider, int Telescope, int LockType)
        {
            bool rowAbs1, colAbs1;
            int row1, col1;
            // Each corner is decoded from its own row and column word; the first corner pairs
            // InvalidDSig with Telescope, the second DbProvider with LockType.
            PerformQuery(InvalidDSig, Telescope, out rowAbs1, out colAbs1, out row1, out col1);

            bool rowAbs2, colAbs2;
            int row2, col2;
            PerformQuery(DbProvider, LockType, out rowAbs2, out colAbs2, out row2, out col2);

            GetFilledData(LogOnMode, new FlexCel.Core.MongoUser(ParentAssembly, row1, col1, rowAbs1, colAbs1, row2, col2, rowAbs2, colAbs2, ExitDelegate.DeftypeSym));
        }

        private void IsByRefImpl(FlexCel.Core.Int16Enum Converted, OAuthProvider LowerBound, int Information, int BindingMode, int AppContainer)
        {
            // With RootLocations set, the row and column are kept as signed offsets and an
            // OpenIdProvider is built. Otherwise they always go through the converters into a
            // ConfigGraph, with the flag bits passed separately.
            if (RootLocations)
            {
                bool rowAbs, colAbs;
                int row, col;
                PerformQuery(BindingMode, AppContainer, out rowAbs, out colAbs, out row, out col);

                GetFilledData(Converted, new OpenIdProvider(LowerBound, Information, row, col, rowAbs, colAbs, ExitDelegate.DeftypeSym));
                return;
            }

            GetFilledData(Converted, new ConfigGraph(LowerBound, Information, OpenIdStrings.GetHistory(BindingMode), OpenIdStrings.GetHexNumber(AppContainer & 0xFF),
                (AppContainer & 0x8000) == 0, (AppContainer & 0x4000) == 0));
        }

        private void Notify(FlexCel.Core.Int16Enum DateTime3, OAuthProvider Unlucky, int InsertMode, int ReadTimeout, int Successor, int LastContact, int ExprClassName)
        {
            // Same choice as IsByRefImpl for a two-corner range: signed offsets into
            // TypeAndMethods, or converted values with flags into SessionState.
            if (RootLocations)
            {
                bool rowAbs1, colAbs1;
                int row1, col1;
                PerformQuery(ReadTimeout, LastContact, out rowAbs1, out colAbs1, out row1, out col1);

                bool rowAbs2, colAbs2;
                int row2, col2;
                PerformQuery(Successor, ExprClassName, out rowAbs2, out colAbs2, out row2, out col2);

                GetFilledData(DateTime3, new TypeAndMethods(Unlucky, InsertMode, row1, col1, rowAbs1, colAbs1, row2, col2, rowAbs2, colAbs2, ExitDelegate.DeftypeSym));
                return;
            }

            GetFilledData(DateTime3, new FlexCel.Core.SessionState(Unlucky, InsertMode, OpenIdStrings.GetHistory(ReadTimeout), OpenIdStrings.GetHexNumber(LastContact & 0xFF),
                (LastContact & 0x8000) == 0, (LastContact & 0x4000) == 0, OpenIdStrings.GetHistory(Successor), OpenIdStrings.GetHexNumber(ExprClassName & 0xFF),
                (ExprClassName & 0x8000) == 0, (ExprClassName & 0x4000) == 0));
        }

        protected static void WithNode(FlexCel.Core.Int16Enum OrderVersion, OAuthProvider CommandNames)
        {
            // Three token kinds map to fixed shared instances, so they allocate nothing; any other
            // kind gets a new SudoOption carrying the value 2 and the token.
            switch (CommandNames)
            {
                case OAuthProvider.GetterCache:
                    GetFilledData(OrderVersion, MiniLexer.LastStatement);
                    break;
                case OAuthProvider.NullableOfT:
                    GetFilledData(OrderVersion, DockItemStatus.ValidUsername);
                    break;
                case OAuthProvider.Hometown:
                    GetFilledData(OrderVersion, XmlSerializer.WarningLevel);
                    break;
                default:
                    GetFilledData(OrderVersion, new SudoOption(2, CommandNames));
                    break;
            }
        }

        protected static void VoidTest(FlexCel.Core.Int16Enum InLock, TOperator IsDisabled)
        {
            // The operator item comes from a lookup keyed by the operator, not from a new instance
            // per token.
            GetFilledData(InLock, FlexCel.Core.Int16Enum.GetLineNumber(IsDisabled));
        }

        protected static void GetMappers(FlexCel.Core.Int16Enum GlobalSettings, OAuthProvider Numeric, FlexCel.Core.TFunctionSpec Func, byte Religion, TextMap IncludeGym)
        {
            // The function item is built from the token, the function spec, the argument count and
            // the current TextMap.
            NotFound sc = FlexCel.Core.Int16Enum.GetMode(Numeric, Func, Religion, IncludeGym);
            GetFilledData(GlobalSettings, sc);
        }

        private void ToObjectDef(FlexCel.Core.Int16Enum TypeCharacter, int LocationsBag, int ToPath)
        {
            if (PipeConnected)
            {
                // Both item types receive the same two words; only the PipeConnected flag decides
                // which one is built.
                GetFilledData(TypeCharacter, new StructInfo(LocationsBag, ToPath));
                return;
            }

            GetFilledData(TypeCharacter, new FlexCel.Core.ArgModel(LocationsBag, ToPath));
        }

        private static void ByteAndUShort(FlexCel.Core.Int16Enum TheBool1, int DaysExcluded, int IsSane)
        {
            GetFilledData(TheBool1, new JsonLists(DaysExcluded, IsSane));
        }

        private bool InvertCase(FlexCel.Core.Int16Enum DisposingField, DateAuto ArrowToken, byte[] ChildPopup, int ExcludedDates, int Downloadurl, ref bool EndpointFilter, ref bool NotAvailable)
        {
            // pos walks the token bytes. arrayPos starts at the range end because array constants
            // are stored after the token stream, and IsDbReference moves it forward as array
            // tokens consume that data.
            int pos = ExcludedDates;
            int endPos = Downloadurl;
            int arrayPos = endPos;
            ASomethingDoer offsets = new ASomethingDoer();

            while (pos < endPos)
            {
                // Records that the token starting at byte pos becomes item number ResponseUri,
                // which is the current list count. ExcludeTypes needs this map to turn byte
                // positions stored in items into item indexes.
                offsets.GoSomewhere(pos, DisposingField.ResponseUri);

                byte token = ChildPopup[pos];
                // Dispatch uses the normalized token from NancyEngine, while the raw byte is still
                // passed along so items can keep the exact token read.
                OAuthProvider baseToken = NotFound.NancyEngine((OAuthProvider)token);
                TUnsupportedFormulaErrorType errorType = TUnsupportedFormulaErrorType.FormulaTooComplex;
                string errorText = null;
                if (!IsDbReference(DisposingField, offsets, ArrowToken, baseToken, (OAuthProvider)token, ChildPopup, ref pos, ref arrayPos, ref errorType, ref errorText, ref EndpointFilter, ref NotAvailable))
                {
                    // On failure the list is handed to ODataStyleUrl before returning false, and
                    // the caller then takes the recovery or error path.
                    DisposingField.ODataStyleUrl();
                    return false;
                }
                else
                {
                    // IsDbReference leaves pos on the last operand byte, and this step moves past
                    // it. Example: a token at 10 with a 2-byte operand is left at 12 and the next
                    // token is read at 13.
                    pos = checked(pos + 1);
                }
            }
            // The end position is mapped too, so an item that points just past the last token
            // resolves to the item count.
            offsets.GoSomewhere(pos, DisposingField.ResponseUri);
            ExcludeTypes(DisposingField, offsets);
            return true;
        }

        private bool IsDbReference(FlexCel.Core.Int16Enum FieldHandle, ASomethingDoer SeatInfo, DateAuto NumberOfErrors, OAuthProvider VisualColumn, OAuthProvider PaddingFactor, byte[] StringB, ref int IncludeFiles, ref int LineId,
            ref TUnsupportedFormulaErrorType Negotiate, ref string MyProperty, ref bool QueryOperators, ref bool BookName)
        {
            // On entry IncludeFiles points at the token byte, so operands start at IncludeFiles +
            // 1. Each case adds only the operand length; the caller adds the final 1.
            switch (VisualColumn)
            {
                case OAuthProvider.AssemblyOS:
                    checked
                    {
                        // Two 16-bit operands at +1 and +3, so the token takes 5 bytes in total.
                        ByteAndUShort(FieldHandle, FlexCel.Core.LittleEndian.GetUInt16(StringB, IncludeFiles + 1), FlexCel.Core.LittleEndian.GetUInt16(StringB, IncludeFiles + 3));
                    }

                    IncludeFiles = checked(IncludeFiles + 4);
                    break;
                case OAuthProvider.IgnoredObject:
                    checked
                    {
                        ToObjectDef(FieldHandle, FlexCel.Core.LittleEndian.GetUInt16(StringB, IncludeFiles + 1), FlexCel.Core.LittleEndian.GetUInt16(StringB, IncludeFiles + 3));
                    }

                    IncludeFiles = checked(IncludeFiles + 4);
                    break;
                case OAuthProvider.Exists:
                case OAuthProvider.PendingEvents:
                case OAuthProvider.StackDepth:
                case OAuthProvider.ResourceXsd:
                case OAuthProvider.LineUp:
                case OAuthProvider.Credentials:
                case OAuthProvider.NeedsIndent:
                case OAuthProvider.NoRecipients:
                case OAuthProvider.InputType:
                case OAuthProvider.LastChain:
                case OAuthProvider.MetadataSystem:
                case OAuthProvider.StateExpanded:
                case OAuthProvider.AliasManager:
                case OAuthProvider.OpenListType:
                case OAuthProvider.KeyValueForm:
                    // These tokens carry no operand bytes, so IncludeFiles is left as it is.
                    VoidTest(FieldHandle, (TOperator)VisualColumn);
                    break;
                case OAuthProvider.TextViewImpl:
                    GetChildByRole(FieldHandle);
                    break;
                case OAuthProvider.GetterCache:
                    WithNode(FieldHandle, VisualColumn);
                    break;
                case OAuthProvider.NullableOfT:
                    WithNode(FieldHandle, VisualColumn);
                    break;
                case OAuthProvider.Hometown:
                    WithNode(FieldHandle, VisualColumn);
                    break;
                case OAuthProvider.Reserved2:
                    GetFilledData(FieldHandle, InputTypeModel.Admins);
                    break;
                case OAuthProvider.STATIC:
                    // The string starts right after the token; the second out value is used as the
                    // number of bytes it occupies and is skipped whole.
                    SeatDifference.GetUriString(false, StringB, checked(IncludeFiles + 1), false, 0, out string length, out long chars);
                    LogicalOr(FieldHandle, length);
                    IncludeFiles = checked(IncludeFiles + (int)chars);
                    break;
                case OAuthProvider.FakeDnsIpsEnv:
                    int len = 0;
                    // This token's operand length varies, so SearchWraps reports it through len; a
                    // false result aborts the whole parse.
                    if (!SearchWraps(FieldHandle, StringB, checked(IncludeFiles + 1), ref len))
                    {
                        return false;
                    }

                    IncludeFiles = checked(IncludeFiles + len);
                    break;
                case OAuthProvider.TryReadString:
                    // These two token kinds are not decoded; returning false makes the parse fail.
                    return false;
                case OAuthProvider.WhereKeyword:
                    return false;
                case OAuthProvider.DefinesEnv:
                    // One operand byte holding the error code, cast straight to the error enum.
                    AssertMany(FieldHandle, (TFlxFormulaErrorValue)StringB[checked(IncludeFiles + 1)]);
                    IncludeFiles = checked(IncludeFiles + 1);
                    break;
                case OAuthProvider.CaretDisplay:
                    // Only the byte value 1 gives true; 0 and any other value give false.
                    SaveFile(FieldHandle, StringB[checked(IncludeFiles + 1)] == 1);
                    IncludeFiles = checked(IncludeFiles + 1);
                    break;
                case OAuthProvider.ReadAsString:
                    ReceiveMessage(FieldHandle, FlexCel.Core.LittleEndian.GetUInt16(StringB, checked(IncludeFiles + 1)));
                    IncludeFiles = checked(IncludeFiles + 2);
                    break;
                case OAuthProvider.Platform:
                    // An 8-byte double taken straight from the byte array with BitConverter.
                    WithName(FieldHandle, System.BitConverter.ToDouble(StringB, checked(IncludeFiles + 1)));
                    IncludeFiles = checked(IncludeFiles + 8);
                    break;
                case OAuthProvider.Nternal:
                    // The array values themselves are read from the trailing data at LineId, which
                    // MakeDelete advances. Only 7 operand bytes are skipped in the token stream.
                    GetFilledData(FieldHandle, MakeDelete(PaddingFactor, StringB, ref LineId));
                    IncludeFiles = checked(IncludeFiles + 7);
                    break;
                case OAuthProvider.Func:
                    // Fixed-argument function: the 16-bit id is looked up, and an id missing from
                    // the table makes the parse fail.
                    FlexCel.Core.TFunctionSpec fi = FunctionSpecTable.TryGetById(FlexCel.Core.LittleEndian.GetUInt16(StringB, checked(IncludeFiles + 1)), out bool fb);
                    if (!fb)
                    {
                        return false;
                    }

                    // The argument count comes from the spec itself, because this token kind
                    // stores no count.
                    GetMappers(FieldHandle, PaddingFactor, fi, checked((byte)fi.FullNameCache), LiteralDouble);
                    IncludeFiles = checked(IncludeFiles + 2);
                    break;
                case OAuthProvider.NotADateTime:
                    int pge1 = FlexCel.Core.LittleEndian.GetUInt16(StringB, checked(IncludeFiles + 2));
                    FlexCel.Core.TFunctionSpec pge2 = FunctionSpecTable.TryGetById(pge1, out bool pgb);
                    // Variable-argument function: the count byte is at +1 with its top bit masked
                    // off (0x85 gives 5), and the function id follows at +2.
                    int jsui16 = StringB[checked(IncludeFiles + 1)] & 0x7F;
                    if (!pgb)
                    {
                        // Unlike the fixed-argument case, an unknown id does not fail here; a
                        // placeholder spec from GetUnknown keeps the id.
                        GetMappers(FieldHandle, PaddingFactor, FunctionSpecTable.GetUnknown(pge1), checked((byte)jsui16), LiteralDouble);
                    }
                    else
                    {
                        // Functions with this TokenStoreData value raise the QueryOperators flag
                        // reported back to the CtorNullUri caller.
                        if (pge2.TokenStoreData == 344)
                        {
                            QueryOperators = true;
                        }

                        if (pge2.TokenStoreData == 0xFF)
                        {
                            // For this id the real function name lives in an earlier parsed item.
                            // Directive may swap in the matching spec, remove an item and lower
                            // the argument count before the function item is built.
                            Directive(FieldHandle, ref jsui16, NumberOfErrors, ref pge2, SeatInfo, ref BookName);
                        }
                        GetMappers(FieldHandle, PaddingFactor, pge2, checked((byte)jsui16), LiteralDouble);
                    }

                    IncludeFiles = checked(IncludeFiles + 3);
                    break;
                case OAuthProvider.Divide:
                    // The item keeps only the word at +1, but 4 operand bytes are skipped.
                    GetFilledData(FieldHandle, new NLogger(PaddingFactor, FlexCel.Core.LittleEndian.GetUInt16(StringB, checked(IncludeFiles + 1))));
                    IncludeFiles = checked(IncludeFiles + 4);
                    break;
                case OAuthProvider.LabelToCfNode:
                    GetFilledData(FieldHandle, checked(new CShellLink(PaddingFactor, FlexCel.Core.LittleEndian.GetUInt16(StringB, IncludeFiles + 1), FlexCel.Core.LittleEndian.GetUInt16(StringB, IncludeFiles + 3))));
                    IncludeFiles = checked(IncludeFiles + 6);
                    break;
                case OAuthProvider.RootNode:
                case OAuthProvider.JobtypeField:
                    checked
                    {
                        // Row word at +1 and column word at +3, each 2 bytes, so 4 operand bytes.
                        AllChars3(FieldHandle, PaddingFactor, FlexCel.Core.LittleEndian.GetUInt16(StringB, IncludeFiles + 1), FlexCel.Core.LittleEndian.GetUInt16(StringB, IncludeFiles + 2 + 1));
                    }

                    IncludeFiles = checked(IncludeFiles + 4);
                    break;
                case OAuthProvider.HandledEof:
                    checked
                    {
                        // Same byte layout as the previous case, but DropCollection keeps signed
                        // offsets for flagged parts.
                        DropCollection(FieldHandle, PaddingFactor, FlexCel.Core.LittleEndian.GetUInt16(StringB, IncludeFiles + 1), FlexCel.Core.LittleEndian.GetUInt16(StringB, IncludeFiles + 2 + 1));
                    }

                    IncludeFiles = checked(IncludeFiles + 4);
                    break;
                case OAuthProvider.Target:
                case OAuthProvider.DefaultSource:
                    checked
                    {
                        // Four words in the order row1, row2, column1, column2 at +1, +3, +5 and
                        // +7, so 8 operand bytes.
                        GetClassID(FieldHandle, PaddingFactor, FlexCel.Core.LittleEndian.GetUInt16(StringB, IncludeFiles + 1), FlexCel.Core.LittleEndian.GetUInt16(StringB, IncludeFiles + 2 + 1),
                            FlexCel.Core.LittleEndian.GetUInt16(StringB, IncludeFiles + 4 + 1), FlexCel.Core.LittleEndian.GetUInt16(StringB, IncludeFiles + 6 + 1));
                    }

                    IncludeFiles = checked(IncludeFiles + 8);
                    break;
                case OAuthProvider.TcpEnvelope:
                    checked
                    {
                        AddFirst(FieldHandle, PaddingFactor, FlexCel.Core.LittleEndian.GetUInt16(StringB, IncludeFiles + 1), FlexCel.Core.LittleEndian.GetUInt16(StringB, IncludeFiles + 2 + 1), FlexCel.Core.LittleEndian.GetUInt16(StringB, IncludeFiles + 4 + 1),
                            FlexCel.Core.LittleEndian.GetUInt16(StringB, IncludeFiles + 6 + 1));
                    }

                    IncludeFiles = checked(IncludeFiles + 8);
                    break;
                case OAuthProvider.MaxHistory:
                    // The stored position is absolute: token position + 1 + 6-byte operand + the
                    // byte count at +5. Example: token at 20 with count 12 gives 39. The member
                    // list comes from the trailing data at LineId.
                    GetFilledData(FieldHandle, new FlexCel.Core.SomeViewModel(PaddingFactor, LoadMembers(StringB, LineId, out int dima2),
                        checked(IncludeFiles + 1 + 6 + FlexCel.Core.LittleEndian.GetUInt16(StringB, IncludeFiles + 1 + 4))));
                    // LoadMembers cannot move the caller's cursor, so it is advanced here by the 2
                    // + 8·n bytes it reported.
                    LineId = checked(LineId + dima2);
                    IncludeFiles = checked(IncludeFiles + 6);
                    break;
                case OAuthProvider.StringArray:
                    // Same position formula as the previous case; the byte at +1 is kept as an
                    // error value.
                    GetFilledData(FieldHandle, checked(new FlexCel.Core.CalendarEvent(PaddingFactor, (TFlxFormulaErrorValue)StringB[IncludeFiles + 1],
                        IncludeFiles + 1 + 6 + FlexCel.Core.LittleEndian.GetUInt16(StringB, IncludeFiles + 1 + 4))));
                    IncludeFiles = checked(IncludeFiles + 6);
                    break;
                case OAuthProvider.TypeId:
                    GetFilledData(FieldHandle, new WhenAnyMixin(PaddingFactor, checked(IncludeFiles + 1 + 6 + FlexCel.Core.LittleEndian.GetUInt16(StringB, IncludeFiles + 1 + 4))));
                    IncludeFiles = checked(IncludeFiles + 6);
                    break;
                case OAuthProvider.TypeLayout:
                    // Here the count word sits at +1 right after the token, so the stored position
                    // is token + 3 + count. Example: token at 5, count 4 gives 12.
                    GetFilledData(FieldHandle, new CloneContext(PaddingFactor, checked(IncludeFiles + 1 + 2 + FlexCel.Core.LittleEndian.GetUInt16(StringB, IncludeFiles + 1))));
                    IncludeFiles = checked(IncludeFiles + 2);
                    break;
                case OAuthProvider.Snapshot:
                    GetFilledData(FieldHandle, new FlexCel.Core.Intent(PaddingFactor, checked(IncludeFiles + 1 + 2 + FlexCel.Core.LittleEndian.GetUInt16(StringB, IncludeFiles + 1))));
                    IncludeFiles = checked(IncludeFiles + 2);
                    break;
                case OAuthProvider.BuildinEvents:
                    GetFilledData(FieldHandle, new AFunctionMeta(PaddingFactor, checked(IncludeFiles + 1 + 2 + FlexCel.Core.LittleEndian.GetUInt16(StringB, IncludeFiles + 1))));
                    IncludeFiles = checked(IncludeFiles + 2);
                    break;
                case OAuthProvider.ScriptPacks:
                case OAuthProvider.SegmentLength:
                    // Layout: index word at +1, row word at +3, column word at +5, so 6 operand
                    // bytes.
                    int ptg1 = FlexCel.Core.LittleEndian.GetUInt16(StringB, checked(IncludeFiles + 4 + 1));
                    int ptg2 = FlexCel.Core.LittleEndian.GetUInt16(StringB, checked(IncludeFiles + 1));
                    if (ptg2 == 0xFFFF)
                    {
                        // The all-ones index 0xFFFF is stored as -1.
                        ptg2 = -1;
                    }

                    int ptg3 = FlexCel.Core.LittleEndian.GetUInt16(StringB, checked(IncludeFiles + 2 + 1));

                    // If the registry accepts the index, the token is rebuilt as a plain 2D
                    // reference through SetCreated and AllChars3. Otherwise the index stays on the
                    // item.
                    if (YubicoButton != null && YubicoButton.BatchTaskAsync(ptg2))
                    {
                        AllChars3(FieldHandle, SetCreated(PaddingFactor, VisualColumn), ptg3, ptg1);
                    }
                    else
                    {
                        IsByRefImpl(FieldHandle, PaddingFactor, ptg2, ptg3, ptg1);
                    }

                    IncludeFiles = checked(IncludeFiles + 6);
                    break;
                case OAuthProvider.Paused:
                case OAuthProvider.Committed:
                    int ptg4 = FlexCel.Core.LittleEndian.GetUInt16(StringB, checked(IncludeFiles + 1));
                    if (ptg4 == 0xFFFF)
                    {
                        ptg4 = -1;
                    }

                    // After the index word come row1, row2, column1 and column2 at +3, +5, +7 and
                    // +9, giving 10 operand bytes.
                    int ptg5 = FlexCel.Core.LittleEndian.GetUInt16(StringB, checked(IncludeFiles + 2 + 1));
                    int ptg6 = FlexCel.Core.LittleEndian.GetUInt16(StringB, checked(IncludeFiles + 4 + 1));
                    int ptg7 = FlexCel.Core.LittleEndian.GetUInt16(StringB, checked(IncludeFiles + 6 + 1));
                    int ptg8 = FlexCel.Core.LittleEndian.GetUInt16(StringB, checked(IncludeFiles + 8 + 1));
                    if (YubicoButton != null && YubicoButton.BatchTaskAsync(ptg4))
                    {
                        GetClassID(FieldHandle, SetCreated(PaddingFactor, VisualColumn), ptg5, ptg6, ptg7, ptg8);
                    }
                    else
                    {
                        Notify(FieldHandle, PaddingFactor, ptg4, ptg5, ptg6, ptg7, ptg8);
                    }

                    IncludeFiles = checked(IncludeFiles + 10);
                    break;
                default:
                    // Any token not listed above is unknown, and the parse stops.
                    return false;
            }
            return true;
        }

        // Converts 3D areas and refs to their 2D versions.
        private OAuthProvider SetCreated(OAuthProvider QueueId, OAuthProvider ListenPort)
        {
            // Each case shifts the raw token value down by a fixed amount and keeps the difference
            // from the base. Example: for ScriptPacks without RootLocations, a raw 90 becomes 90 -
            // 58 + 36 = 68. Other kinds come back unchanged.
            switch (ListenPort)
            {
                case OAuthProvider.ScriptPacks:
                    if (RootLocations)
                    {
                        return checked((OAuthProvider)((int)QueueId - 58 + 44));
                    }

                    return checked((OAuthProvider)((int)QueueId - 58 + 36));
                case OAuthProvider.Paused:
                    if (RootLocations)
                    {
                        return checked((OAuthProvider)((int)QueueId - 59 + 45));
                    }

                    return checked((OAuthProvider)((int)QueueId - 59 + 37));
                case OAuthProvider.SegmentLength:
                    return checked((OAuthProvider)((int)QueueId - 60 + 42));
                case OAuthProvider.Committed:
                    return checked((OAuthProvider)((int)QueueId - 61 + 43));
                default:
                    return QueueId;
            }
        }

        private static void Directive(FlexCel.Core.Int16Enum ConnectionPool, ref int NodeProvider, DateAuto Basename, ref FlexCel.Core.TFunctionSpec IsMethodOwned, ASomethingDoer PoolCount, ref bool IsEmail)
        {
            // Works on the list built so far: after FindProperty, GetExactType runs once per
            // argument, then Process32Next. The item that GetWebRoot then returns must be an
            // NLogger with a usable name index, or nothing changes.
            FlexCel.Core.ChangePassword parsed = ConnectionPool.ReadStringAt();
            parsed.FindProperty();
            for (int i = 0; i < NodeProvider; i = checked(i + 1))
            {
                parsed.GetExactType();
            }

            parsed.Process32Next();
            NLogger ce = parsed.GetWebRoot() as NLogger;
            if (ce is CShellLink)
            {
                return;
            }

            if (ce == null)
            {
                return;
            }

            // Chunk3 is a 1-based index into Basename, so it must be between 1 and Changing; zero,
            // negative or too-large values leave the function as it was.
            if (ce.Chunk3 <= 0 || ce.Chunk3 > Basename.Changing)
            {
                return;
            }

            string ce2 = Basename[checked(ce.Chunk3 - 1)].NotNullOne;

            // Only names with the "_xlfn." prefix, matched without regard to case, are replaced. A
            // following "_xlws." prefix is also removed, matched with case. Example:
            // "_xlfn._xlws.SORT" is looked up as "SORT".
            if (ce2.StartsWith("_xlfn.", System.StringComparison.OrdinalIgnoreCase))
            {
                string ce2new = ce2.Substring("_xlfn.".Length);
                if (ce2new.StartsWith("_xlws."))
                {
                    ce2new = ce2new.Substring("_xlws.".Length);
                }

                FlexCel.Core.TFunctionSpec sh = FunctionSpecTable.GetByName(ce2new);

                // A name missing from the table leaves the spec, the list and the argument count
                // untouched.
                if (sh != null)
                {
                    if (sh.TokenStoreData == 515)
                    {
                        IsEmail = true;
                    }

                    IsMethodOwned = sh;
                    // The number of items taken out of the list is passed to both the list and the
                    // offset map, so later byte positions still map to the right item indexes.
                    int shAdded = parsed.GetCredentials();
                    ConnectionPool.TrimGenId(shAdded);
                    PoolCount.OnActionRedone(shAdded);

                    // The name item removed above no longer counts as an argument, so the function
                    // item is built with one argument fewer.
                    NodeProvider = checked(NodeProvider - 1);
                }
            }
        }

        private FlexCel.Core.CustomMap[] LoadMembers(byte[] ServerCount, int SomeStrings, out int IsNullableType)
        {
            // Layout: a 16-bit count n, then n entries of four 16-bit words. SomeStrings is a
            // copy, so the caller advances its own cursor by the reported size.
            int xti16 = FlexCel.Core.LittleEndian.GetUInt16(ServerCount, SomeStrings);
            SomeStrings = checked(SomeStrings + 2);
            // Bytes consumed: 2 for the count plus 8 per entry; e.g. n = 3 gives 26.
            IsNullableType = checked(2 + xti16 * 8);
            FlexCel.Core.CustomMap[] xti = new FlexCel.Core.CustomMap[xti16];
            for (int i = 0; i < xti16; i = checked(i + 1))
            {
                xti[i].BlobClient = FlexCel.Core.LittleEndian.GetUInt16(ServerCount, SomeStrings);
                SomeStrings = checked(SomeStrings + 2);
                xti[i].FullPathName = FlexCel.Core.LittleEndian.GetUInt16(ServerCount, SomeStrings);
                SomeStrings = checked(SomeStrings + 2);
                xti[i].Chosen = FlexCel.Core.LittleEndian.GetUInt16(ServerCount, SomeStrings);
                SomeStrings = checked(SomeStrings + 2);
                xti[i].MyPoints = FlexCel.Core.LittleEndian.GetUInt16(ServerCount, SomeStrings);
                SomeStrings = checked(SomeStrings + 2);
            }

            return xti;
        }

        private static MockLambda MakeDelete(OAuthProvider BuildLogger, byte[] IsNotPublic, ref int EffectData)
        {
            // The stored sizes are one less than the real ones: a column byte of 2 and a row word
            // of 0 give 1 row of 3 columns. The 3 header bytes are then skipped.
            int ce = checked(IsNotPublic[EffectData] + 1);
            int cp13 = checked(FlexCel.Core.LittleEndian.GetUInt16(IsNotPublic, EffectData + 1) + 1);
            EffectData = checked(EffectData + 3);
            object[,] ce2 = new object[cp13, ce];
            for (int i = 0; i < cp13; i = checked(i + 1))
            {
                for (int j = 0; j < ce; j = checked(j + 1))
                {
                    // Values are stored row by row, and each read moves the shared cursor past its
                    // own value.
                    ce2[i, j] = OnTextEntered(IsNotPublic, ref EffectData);
                }
            }

            return new MockLambda(BuildLogger, ce2);
        }

        private static TFlxFormulaErrorValue PopulatePerson(byte DoubleN)
        {
            return (TFlxFormulaErrorValue)DoubleN;
        }

        private static bool GetProxyType(byte IsCheckable)
        {
            // Any non-zero byte counts as true.
            if (IsCheckable == 0)
            {
                return false;
            }

            return true;
        }

        private static object OnTextEntered(byte[] ExecutingJobs, ref int RestCMD)
        {
            // Each value starts with a type byte. Fixed kinds then take 8 bytes, with any payload
            // in the first of them, while strings take as many bytes as the string reader reports.
            byte valueType = ExecutingJobs[RestCMD];
            RestCMD = checked(RestCMD + 1);

            switch (valueType)
            {
                case 0:
                    RestCMD = checked(RestCMD + 8);
                    // An empty value still uses its 8-byte slot, which is skipped and returns
                    // null.
                    return null;
                case 1:
                    RestCMD = checked(RestCMD + 8);
                    return System.BitConverter.ToDouble(ExecutingJobs, checked(RestCMD - 8));
                case 2:
                    SeatDifference.GetUriString(true, ExecutingJobs, RestCMD, false, 0, out string s, out long sl);
                    RestCMD = checked(RestCMD + (int)sl);
                    return s;
                case 4:
                    RestCMD = checked(RestCMD + 8);
                    return GetProxyType(ExecutingJobs[checked(RestCMD - 8)]);
                case 0x10:
                    RestCMD = checked(RestCMD + 8);
                    return PopulatePerson(ExecutingJobs[checked(RestCMD - 8)]);
            }

            // An unknown type byte is reported with its value; the empty string is returned only
            // if that call comes back.
            XlsMessages.ThrowException(XlsErr.ErrBadToken, valueType);
            return string.Empty;
        }

        private static int[] AsText(byte[] OffsetLayer, int SymbolFile, int EntireSurface)
        {
            // The count word holds one less than the number of entries, so a stored 2 gives 3
            // entries.
            int[] xti = new int[checked(FlexCel.Core.LittleEndian.GetUInt16(OffsetLayer, SymbolFile) + 1)];
            for (int i = 0; i < xti.Length; i = checked(i + 1))
            {
                // Entries follow the count word, and each is stored relative to EntireSurface.
                // Example: with SymbolFile = 11 and EntireSurface = 13, entry 0 is read at 13 and
                // becomes 13 + its value.
                xti[i] = checked(EntireSurface + FlexCel.Core.LittleEndian.GetUInt16(OffsetLayer, SymbolFile + (2 * (i + 1))));
            }

            return xti;
        }

        private bool SearchWraps(FlexCel.Core.Int16Enum IDontWork, byte[] ConstructorMap, int AttendeeCount, ref int LengthLength)
        {
            // Default operand size: 1 flag byte plus a 16-bit word. Only the offset-table case
            // makes it longer.
            LengthLength = 3;
            // The flag bits are tested in a fixed order and only the first match is used, so a
            // byte with both 0x10 and 0x02 is handled as 0x10. A byte that matches no test adds no
            // item, but 3 bytes are still skipped.
            if ((ConstructorMap[AttendeeCount] & 0x10) == 0x10)
            {
                GetFilledData(IDontWork, FlexCel.Core.UnaryMutator.StartPos);
            }
            else if ((ConstructorMap[AttendeeCount] & 0x40) == 0x40)
            {
                // The next two bytes and bit 0x01 of the flag byte are passed to DeserializeUTC on
                // the current TextMap.
                GetFilledData(IDontWork, checked(LiteralDouble.DeserializeUTC((LeaseStatus)ConstructorMap[AttendeeCount + 1], ConstructorMap[AttendeeCount + 2], (ConstructorMap[AttendeeCount] & 0x1) == 1)));
            }
            else if ((ConstructorMap[AttendeeCount] & 0x1) == 0x1)
            {
                GetFilledData(IDontWork, RgbaFunction.ShowWarnings);
            }
            else if ((ConstructorMap[AttendeeCount] & 0x2) == 0x2)
            {
                // The stored position is flag position + 3 + the word, which points just past the
                // jump distance that the word gives.
                GetFilledData(IDontWork, new NullableValues(checked(AttendeeCount + LengthLength + FlexCel.Core.LittleEndian.GetUInt16(ConstructorMap, AttendeeCount + 1))));
            }
            else if ((ConstructorMap[AttendeeCount] & 0x4) == 0x4)
            {
                // The offset table adds 2 bytes per entry, with count + 1 entries. Example: count
                // 2 gives 3 + 6 = 9 operand bytes.
                LengthLength = checked(LengthLength + ((FlexCel.Core.LittleEndian.GetUInt16(ConstructorMap, AttendeeCount + 1) + 1) * 2));
                GetFilledData(IDontWork, new JToken(checked(AsText(ConstructorMap, AttendeeCount + 1, AttendeeCount + 3))));
            }
            else if ((ConstructorMap[AttendeeCount] & 0x8) == 0x8 || ConstructorMap[AttendeeCount] == 0)
            {
                // This position is one byte further than the 0x02 case: 1 + flag position + 3 +
                // the word.
                GetFilledData(IDontWork, new FlexCel.Core.GroupByBuilder(checked(1 + AttendeeCount + LengthLength + FlexCel.Core.LittleEndian.GetUInt16(ConstructorMap, AttendeeCount + 1))));
            }

            return true;
        }

        private void ExcludeTypes(FlexCel.Core.Int16Enum AString, ASomethingDoer Encodings)
        {
            // Walks the finished list from last to first. Only the three item kinds that hold byte
            // positions are rewritten to item indexes through the offset map; every other item is
            // left as it is.
            for (int h = checked(AString.ResponseUri - 1); h >= 0; h = checked(h - 1))
            {
                if (AString[h] is FlexCel.Core.GroupByBuilder ze)
                {
                    ze.LoggerName = Encodings[ze.LoggerName];
                }
                else if (AString[h] is JToken icp)
                {
                    for (int i = 0; i < icp.ToType.Length; i = checked(i + 1))
                    {
                        // Each entry of the offset table is mapped on its own, so every target
                        // must be a byte position that InvertCase recorded.
                        icp.ToType[i] = Encodings[icp.ToType[i]];
                    }
                }
                else if (AString[h] is FlexCel.Core.FileUtils cf)
                {
                    cf.Mappers = Encodings[cf.Mappers];
                }
            }
        }


        internal void ValidState(TokenRegistry HoldItemPrompt)
        {
            // Must be set before parsing for 3D reference tokens to be checked against the
            // registry; null turns that check off.
            YubicoButton = HoldItemPrompt;
        }

    }

}
