using System;
using System.Drawing;
using System.Globalization;
using System.Text;
using FlexCel.Core;

#if (MONOTOUCH || MONODROID || COCOA)
using Font = FlexCel.Core.TFlxFont;
#else
using Font = System.Drawing.Font;
#endif

namespace FlexCel.XlsAdapter
{
    internal static class Adapter
    {
        internal static string RemoveItemsAt(EventBus CurrentSchemas, int TypeUnderTest, int MediaBlocks, MimeTypeList Jobgroup, TFormulaChain HeaderText)
        {
            TriggerKey ExternalBlock = null;
            if (Jobgroup != null)
                ExternalBlock = Jobgroup.Fragment;

            return IsNullableInt(CurrentSchemas, TypeUnderTest, MediaBlocks, Jobgroup, ExternalBlock, -1, false, HeaderText);
        }

        internal static string IsNullableInt(EventBus HeadRevision, int AsGuid, int ExternToken, MimeTypeList HttpBadGateway, TriggerKey PhysicalPath, int IncludeMdc, bool JumpOrigins, TFormulaChain StateReason)
        {
            return QueryStructure(HeadRevision, AsGuid, ExternToken, HttpBadGateway, PhysicalPath, IncludeMdc, JumpOrigins, false, false, false, StateReason);
        }

        internal static string QueryStructure(EventBus IndexSize, int HasClrType, int SymbolStream, MimeTypeList Pathname, TriggerKey RouteUrl, int RetentionDays, bool CountyName, bool IsBsonDateTime, bool IsInUpdate, bool NoCallback, TFormulaChain AsNullableGuid)
        {
            string LastSep = GetCommitPoint(TFormulaToken.fmStartFormula);

            DockBar Translator = new DockBar();
            bool UseTruncatedXlsValues = false;
            if (Pathname != null && !CountyName)
                UseTruncatedXlsValues = AsNullableGuid.ThreadName;

            IndexSize.AsNullableInt();
            while (!IndexSize.ToLongString())
            {
                FileActions CurrentAdapter = IndexSize.InitConnect();
                TryFinally Tag = CurrentAdapter.ListItemText;
                switch (Tag)
                {
                    case TryFinally.TaggerSource:
                        SerializeTest(CurrentAdapter, HasClrType, SymbolStream, Pathname, RouteUrl, Translator, RetentionDays, CountyName, AsNullableGuid);
                        LastSep = string.Empty;
                        break;

                    case TryFinally.Substitution:
                        ResetLine(UseTruncatedXlsValues, CurrentAdapter, Pathname, Translator);
                        LastSep = string.Empty;
                        break;

                    case TryFinally.XmlComment:
                        {
                            string Arg2 = Translator.LocateCommand();
                            string msArg1 = Translator.LocateCommand();
                            Translator.OnCreated(msArg1 + Translator.StreamNotFound + GetCommitPoint(TFormulaToken.fmPlus) + Arg2);
                        }
                        break;

                    case TryFinally.StateFocused:
                        {
                            string Arg2 = Translator.LocateCommand();
                            string msArg1 = Translator.LocateCommand();
                            Translator.OnCreated(msArg1 + Translator.StreamNotFound + GetCommitPoint(TFormulaToken.fmMinus) + Arg2);
                        }
                        break;

                    case TryFinally.Event7prepare:
                        {
                            string Arg2 = Translator.LocateCommand();
                            string msArg1 = Translator.LocateCommand();
                            Translator.OnCreated(msArg1 + Translator.StreamNotFound + GetCommitPoint(TFormulaToken.fmMul) + Arg2);
                        }
                        break;

                    case TryFinally.LineKey:
                        {
                            string Arg2 = Translator.LocateCommand();
                            string msArg1 = Translator.LocateCommand();
                            Translator.OnCreated(msArg1 + Translator.StreamNotFound + GetCommitPoint(TFormulaToken.fmDiv) + Arg2);
                        }
                        break;

                    case TryFinally.HashLock:
                        {
                            string Arg2 = Translator.LocateCommand();
                            string msArg1 = Translator.LocateCommand();
                            Translator.OnCreated(msArg1 + Translator.StreamNotFound + GetCommitPoint(TFormulaToken.fmPower) + Arg2);
                        }
                        break;

                    case TryFinally.DatabaseStatus:
                        {
                            string Arg2 = Translator.LocateCommand();
                            string msArg1 = Translator.LocateCommand();
                            Translator.OnCreated(msArg1 + Translator.StreamNotFound + GetCommitPoint(TFormulaToken.fmAnd) + Arg2);
                        }
                        break;

                    case TryFinally.StateBlocked:
                        {
                            string Arg2 = Translator.LocateCommand();
                            string msArg1 = Translator.LocateCommand();
                            Translator.OnCreated(msArg1 + Translator.StreamNotFound + GetCommitPoint(TFormulaToken.fmLT) + Arg2);
                        }
                        break;

                    case TryFinally.AnyString:
                        {
                            string Arg2 = Translator.LocateCommand();
                            string msArg1 = Translator.LocateCommand();
                            Translator.OnCreated(msArg1 + Translator.StreamNotFound + GetCommitPoint(TFormulaToken.fmLE) + Arg2);
                        }
                        break;

                    case TryFinally.TriggerField:
                        {
                            string Arg2 = Translator.LocateCommand();
                            string msArg1 = Translator.LocateCommand();
                            Translator.OnCreated(msArg1 + Translator.StreamNotFound + GetCommitPoint(TFormulaToken.fmEQ) + Arg2);
                        }
                        break;

                    case TryFinally.SeqRange2:
                        {
                            string Arg2 = Translator.LocateCommand();
                            string msArg1 = Translator.LocateCommand();
                            Translator.OnCreated(msArg1 + Translator.StreamNotFound + GetCommitPoint(TFormulaToken.fmGE) + Arg2);
                        }
                        break;

                    case TryFinally.WithSource:
                        {
                            string Arg2 = Translator.LocateCommand();
                            string msArg1 = Translator.LocateCommand();
                            Translator.OnCreated(msArg1 + Translator.StreamNotFound + GetCommitPoint(TFormulaToken.fmGT) + Arg2);
                        }
                        break;

                    case TryFinally.AppDomains:
                        {
                            string Arg2 = Translator.LocateCommand();
                            string msArg1 = Translator.LocateCommand();
                            Translator.OnCreated(msArg1 + Translator.StreamNotFound + GetCommitPoint(TFormulaToken.fmNE) + Arg2);
                        }
                        break;

                    case TryFinally.ScriptEngine:
                        {
                            string Arg2 = Translator.LocateCommand();
                            string msArg1 = Translator.LocateCommand();
                            Translator.OnCreated(msArg1 + Translator.StreamNotFound + GetCommitPoint(TFormulaToken.fmIntersect) + Arg2);
                        }
                        break;

                    case TryFinally.NgProperty:
                        {
                            string Arg2 = Translator.LocateCommand();
                            string msArg1 = Translator.LocateCommand();
                            Translator.OnCreated(msArg1 + Translator.StreamNotFound + GetCommitPoint(TFormulaToken.fmUnion) + Arg2);
                        }
                        break;

                    case TryFinally.HeaderAlign:
                        {
                            string Arg2 = Translator.LocateCommand();
                            string msArg1 = Translator.LocateCommand();
                            Translator.OnCreated(msArg1 + Translator.StreamNotFound + GetCommitPoint(TFormulaToken.fmRangeSep) + Arg2);
                        }
                        break;



                    case TryFinally.Alternate:
                        {
                            string Arg2 = Translator.LocateCommand();
                            Translator.OnCreated(Translator.StreamNotFound + GetCommitPoint(TFormulaToken.fmPlus) + Arg2);
                        }
                        break;

                    case TryFinally.Closes:
                        {
                            string Arg2 = Translator.LocateCommand();
                            Translator.OnCreated(Translator.StreamNotFound + GetCommitPoint(TFormulaToken.fmMinus) + Arg2);
                        }
                        break;

                    case TryFinally.OffsetPattern:
                        {
                            string Arg2 = Translator.LocateCommand();
                            Translator.OnCreated(Arg2 + Translator.StreamNotFound + GetCommitPoint(TFormulaToken.fmPercent));
                        }
                        break;

                    case TryFinally.Client:
                        {
                            string fmArg = Translator.LocateCommand();

                            Translator.OnCreated(Translator.TheUrlResolver + GetCommitPoint(TFormulaToken.fmOpenParen) + fmArg + Translator.Dialog + GetCommitPoint(TFormulaToken.fmCloseParen));
                        }
                        break;

                    case TryFinally.DaysName:
                        Translator.OnCreated(Translator.StreamNotFound);
                        break;

                    case TryFinally.MetaWrite:
                        Translator.OnCreated(Translator.StreamNotFound + GetCommitPoint(TFormulaToken.fmStr) + RemoveFlag(((BsonString)CurrentAdapter).SetCheckSum(), RetentionDays) + GetCommitPoint(TFormulaToken.fmStr));
                        break;

                    case TryFinally.ByNameLookup:
                        AppDomainTypes(CurrentAdapter, Translator);
                        break;

                    case TryFinally.HostServer:
                        Translator.OnCreated(Translator.StreamNotFound + GetOutput(((LeafUShort)CurrentAdapter).ForceSpace()));
                        break;

                    case TryFinally.InvalidInput:
                        Translator.OnCreated(Translator.StreamNotFound + CompileModule(((FieldsDocument)CurrentAdapter).FindUser()));
                        break;

                    case TryFinally.RecurSym:
                        Translator.OnCreated(Translator.StreamNotFound + TFormulaMessages.FloatToString(((SsaVariable)CurrentAdapter).VolatileField()));
                        break;

                    case TryFinally.DateTimeUpper:
                        Translator.OnCreated(Translator.StreamNotFound + TFormulaMessages.FloatToString(((Renderer)CurrentAdapter).TestGeoNear()));
                        break;

                    case TryFinally.Structure:
                        Translator.OnCreated(Translator.StreamNotFound + GetError(((SimpleJob1)CurrentAdapter).ByExpressions, RetentionDays));
                        break;

                    case TryFinally.Func:
                    case TryFinally.InlineNone:
                        StringBuilder Inputs = new StringBuilder(); 
                        int WasCheckSum;
                        bool WaitForSelect;
                        var ObjectIter = CurrentAdapter as HtmlStylizer;

                        string Arg1 = Translator.StreamNotFound + StackSlot.DefaultQuery(ObjectIter, out WasCheckSum, CountyName, out WaitForSelect);

                        if (WasCheckSum > 0)
                            Inputs.Append(Translator.LocateCommand());

                        for (int i = 2; i <= WasCheckSum; i++)
                        {
                            string FullProcessType = Translator.LocateCommand();
                            Inputs.Insert(0, FullProcessType + GetCommitPoint(TFormulaToken.fmFunctionSep));
                        }

                        if (WaitForSelect)
                            Arg1 += IsEndStmtAhead(RouteUrl, Translator.LocateCommand());

                        Translator.OnCreated(Arg1 + GetCommitPoint(TFormulaToken.fmOpenParen) + Translator.TheUrlResolver + Inputs + Translator.Dialog + GetCommitPoint(TFormulaToken.fmCloseParen));
                        break;

                    case TryFinally.NotReady:
                        Translator.OnCreated(Translator.StreamNotFound + WriteUInt32(((EndsWithSlash)CurrentAdapter).ResolveLinkTos, -1, RouteUrl, CountyName));
                        break;

                    case TryFinally.VersionName:
                    case TryFinally.Dimensions:
                        Translator.OnCreated(Translator.StreamNotFound + WriteRowCount(UseTruncatedXlsValues, (OpenCommand)CurrentAdapter, HasClrType, SymbolStream));
                        break;

                    case TryFinally.TextDefault:
                    case TryFinally.CheckedScope:
                        Translator.OnCreated(Translator.StreamNotFound + GetExtent(UseTruncatedXlsValues, (MyIdSerializer)CurrentAdapter, HasClrType, SymbolStream));
                        break;

                    case TryFinally.Opcode:
                        Translator.OnCreated(Translator.StreamNotFound + TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef));
                        break;

                    case TryFinally.StatsPeriodCmd:
                        Translator.OnCreated(Translator.StreamNotFound + TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef));
                        break;

                    case TryFinally.Processor:
                        Translator.OnCreated(Translator.StreamNotFound + PutBlockList(((LeafList)CurrentAdapter), RouteUrl, CountyName, IsBsonDateTime));
                        break;

                    case TryFinally.XmlnsNamespace:
                        Translator.OnCreated(Translator.StreamNotFound + SaveState(UseTruncatedXlsValues, (HostLogger)CurrentAdapter, HasClrType, SymbolStream, RouteUrl, false, CountyName, IsBsonDateTime, IsInUpdate));
                        break;

                    case TryFinally.FdStatic:
                        Translator.OnCreated(Translator.StreamNotFound + ValidateEnd(UseTruncatedXlsValues, (EnumeratorSeq)CurrentAdapter, HasClrType, SymbolStream, RouteUrl, false, CountyName, IsBsonDateTime, IsInUpdate));
                        break;

                    case TryFinally.Minutes:
                        Translator.OnCreated(Translator.StreamNotFound + SaveState(UseTruncatedXlsValues, (HostLogger)CurrentAdapter, -1, -1, RouteUrl, true, CountyName, IsBsonDateTime, IsInUpdate));
                        break;

                    case TryFinally.NonAjax:
                        Translator.OnCreated(Translator.StreamNotFound + ValidateEnd(UseTruncatedXlsValues, (EnumeratorSeq)CurrentAdapter, HasClrType, SymbolStream, RouteUrl, true, CountyName, IsBsonDateTime, IsInUpdate));
                        break;

                    case TryFinally.OnMethod:
                        Translator.OnCreated(Translator.StreamNotFound + LoggerTest(((TDrawingObjectData)CurrentAdapter), RouteUrl, CountyName, IsBsonDateTime));
                        break;

                    case TryFinally.States:
                    case TryFinally.OriginalValue:
                    case TryFinally.SegmentMatch:
                    case TryFinally.LastModified:
                    case TryFinally.FManaged:
                    case TryFinally.FavoriteColor:
                    case TryFinally.MvxBindTag:
                    case TryFinally.TypeKW:
                        break;
                    default:
                        GuidSerializer.SetWhereClause(XlsErr.ErrBadToken, CurrentAdapter);
                        break;
                }
            }

            if (CountyName || NoCallback)
                LastSep = string.Empty;

            if (Translator.NewScreenshot == 0)
                return string.Empty;

            return LastSep + Translator.LocateCommand();
        }

        private static string GetCommitPoint(TFormulaToken Token)
        {
            return TFormulaMessages.TokenString(Token);
        }

        private static string IsEndStmtAhead(TriggerKey Slider, string PersistIfNull)
        {
            if (Slider == null) return PersistIfNull;
            var Type = Slider.VimBufferData.ParseArray(PersistIfNull);
            if (Type != null) return Type.Probing.Name;
            return PersistIfNull;
        }

        private static void ResetLine(bool IsInProgress, FileActions CurrentIndex, MimeTypeList IsEventBus, DockBar Translator)
        {
            if (IsEventBus == null || CurrentIndex is OwinHttpWriter) {
                Translator.OnCreated(" <Table> ");
                return;
            }

            Translator.OnCreated(GetCommitPoint(TFormulaToken.fmOpenArray) + GetCommitPoint(TFormulaToken.fmStartFormula) + GetCommitPoint(TFormulaToken.fmTableText) + GetCommitPoint(TFormulaToken.fmOpenParen) + Rollback(IsInProgress, IsEventBus.ParsePart(((AllowRole)CurrentIndex).Fingerprint, ((AllowRole)CurrentIndex).PageBlob)) + GetCommitPoint(TFormulaToken.fmCloseParen) + GetCommitPoint(TFormulaToken.fmCloseArray));
        }

        private static void SerializeTest(
            FileActions SymReader,
            int HeaderTemplate, int PropertyMap,
            MimeTypeList ModelBinders, TriggerKey UriFormatText,
            DockBar CanEvaluate,
            int OriginalString, bool Component2,
            TFormulaChain IsZeroInteger)
        {
            if (ModelBinders == null)
            {
                CanEvaluate.OnCreated(" <Ref> ");
                return;
            }

            string lostr = "";
            string rostr = "";

            if (!Component2)
            {
                lostr = GetCommitPoint(TFormulaToken.fmOpenArray);
                rostr = GetCommitPoint(TFormulaToken.fmCloseArray);
            }

            CanEvaluate.OnCreated(lostr + IsNullableInt(ModelBinders.ConcatTrees(((Option)SymReader).MarshalAs, ((Option)SymReader).NoRequest), HeaderTemplate, PropertyMap, ModelBinders, UriFormatText, OriginalString, Component2, IsZeroInteger) + rostr);
        }

        public static string RemoveFlag(string Options, int BaseReader)
        {
            string ms = Options.Replace("\"", "\"\"");
            if (BaseReader > 0 && Options.Length > BaseReader)
            {
                FlxMessages.ThrowException(FlxErr.ErrStringConstantInFormulaTooLong, ms, string.Empty);
            }
            return ms;
        }


        private static string GetOutput(TFlxFormulaErrorValue TenantType)
        {
            return TFormulaMessages.ErrString(TenantType);
        }

        private static string CompileModule(bool ByKeyword)
        {
            if (ByKeyword) return GetCommitPoint(TFormulaToken.fmTrue);
            return GetCommitPoint(TFormulaToken.fmFalse);
        }

        private static string CtorFull(object HasCreatorMaps, int ContinueKind)
        {
            if (HasCreatorMaps is double) return TFormulaMessages.FloatToString((double)HasCreatorMaps);
            if (HasCreatorMaps is string) return GetCommitPoint(TFormulaToken.fmStr) + RemoveFlag(LogEventInfo.CompareField(HasCreatorMaps), ContinueKind) + GetCommitPoint(TFormulaToken.fmStr);
            if (HasCreatorMaps is bool) return CompileModule(((bool)HasCreatorMaps));
            if (HasCreatorMaps is TFlxFormulaErrorValue) return GetOutput((TFlxFormulaErrorValue)HasCreatorMaps);
            if (HasCreatorMaps == null) return string.Empty;
            GuidSerializer.SetWhereClause(XlsErr.ErrBadToken, LogEventInfo.CompareField(HasCreatorMaps));
            return string.Empty;
        }

        private static string GetError(object[,] FireInstanceId, int TabIndex)
        {

            StringBuilder s = new StringBuilder(GetCommitPoint(TFormulaToken.fmOpenArray));
            string ArraySeparator = GetCommitPoint(TFormulaToken.fmArrayColSep);
            string RowSeparator = GetCommitPoint(TFormulaToken.fmArrayRowSep);
            string CurrentSep = string.Empty;

            for (int i = 0; i < FireInstanceId.GetLength(0); i++)
            {
                for (int j = 0; j < FireInstanceId.GetLength(1); j++)
                {
                    s.Append(CurrentSep + CtorFull(FireInstanceId[i, j], TabIndex));
                    if (j == 0)
                        CurrentSep = ArraySeparator;
                }
                CurrentSep = RowSeparator;
            }
            s.Append(GetCommitPoint(TFormulaToken.fmCloseArray));
            return s.ToString();
        }

        private static string GetRouteInfo(bool SecondId, int Uppercase, int ValueIndex, int NotNullOne, int ShowEndOfLine, bool Layout, bool MyString)
        {
            if (Uppercase < 1 || ValueIndex < 1 || Uppercase > FlxConsts.Max_Rows + 1 || ValueIndex > FlxConsts.Max_Columns + 1) return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef);

            if (SecondId) return RemoveItemRec(Uppercase, ValueIndex, NotNullOne, ShowEndOfLine, Layout, MyString);

            string ms = "";
            if (MyString) ms = GetCommitPoint(TFormulaToken.fmAbsoluteRef);
            ms += TCellAddress.EncodeColumn(ValueIndex);
            if (Layout) ms += GetCommitPoint(TFormulaToken.fmAbsoluteRef);
            return ms + Uppercase.ToString(CultureInfo.CurrentCulture);
        }

        internal static string RemoveItemRec(int FirstChild, int MsDateUtc, int OhlohUser, int BodyString, bool Tracking, bool CacheEnabled)
        {
            return TCellAddress.ResumeJob(FirstChild, MsDateUtc, OhlohUser, BodyString, Tracking, CacheEnabled);
        }

        private static string WriteRowCount(bool Allocation, OpenCommand PoolCount, int AppConfig, int ForeignKeysSql)
        {
            return GetRouteInfo(Allocation, PoolCount.NewLines1(AppConfig) + 1, PoolCount.CreateElement(ForeignKeysSql) + 1, AppConfig, ForeignKeysSql, PoolCount.IsRunningDebug, PoolCount.SafeBStrArray);
        }

        private static string AnimateShow(bool Mimetypes, int CanonicalID, int OnlyInC, int WasSuccessful, bool AutoGenerated, bool LBraceToken)
        {
            if (Mimetypes) return RescheduleJob(TFormulaToken.fmR1C1_R, CanonicalID, OnlyInC, WasSuccessful, AutoGenerated, LBraceToken);
            string ms = "";
            if (AutoGenerated) ms = GetCommitPoint(TFormulaToken.fmAbsoluteRef);
            ms = ms + CanonicalID.ToString(CultureInfo.CurrentCulture) + GetCommitPoint(TFormulaToken.fmRangeSep);
            if (LBraceToken) ms += GetCommitPoint(TFormulaToken.fmAbsoluteRef);
            return ms + OnlyInC.ToString(CultureInfo.CurrentCulture);
        }

        private static string RescheduleJob(TFormulaToken IsConditional, int NextLine, int OriginalItems, int AbsolutePath, bool SkipFrames, bool MinifyOutput)
        {
            string ms = GetCommitPoint(IsConditional);
            ms += ArrayLong(NextLine, AbsolutePath, SkipFrames);
            if (MinifyOutput == SkipFrames && OriginalItems == NextLine) return ms;

            ms = ms + GetCommitPoint(TFormulaToken.fmRangeSep);
            ms += GetCommitPoint(IsConditional);

            ms += ArrayLong(OriginalItems, AbsolutePath, MinifyOutput);
            return ms;
        }

        private static string ArrayLong(int NullableDate, int PrepareRecord, bool PreviousLevel)
        {
            return TCellAddress.SetLoadedEvent(NullableDate, PrepareRecord, PreviousLevel);
        }

        private static string NavigatorDone(bool UrlPrefix, int PairwiseUnique, int TimeLocked, int CurrentPolicy, bool StatusBarText, bool SubProperty2)
        {
            if (UrlPrefix) return RescheduleJob(TFormulaToken.fmR1C1_C, PairwiseUnique, TimeLocked, CurrentPolicy, StatusBarText, SubProperty2);
            string ms = "";
            if (StatusBarText) ms = GetCommitPoint(TFormulaToken.fmAbsoluteRef);
            ms = ms + TCellAddress.EncodeColumn(PairwiseUnique) + GetCommitPoint(TFormulaToken.fmRangeSep);
            if (SubProperty2) ms += GetCommitPoint(TFormulaToken.fmAbsoluteRef);
            return ms + TCellAddress.EncodeColumn(TimeLocked);
        }

        private static string GetExtent(bool PropertyB, MyIdSerializer AddinManager, int AttributeCount, int Values5)
        {
            int msTopLeftRow = AddinManager.Changes(AttributeCount) + 1;
            int msBottomRightRow = AddinManager.TestSizeAndAll(AttributeCount) + 1;
            int msTopLeftColumn = AddinManager.BuildCache(Values5) + 1;
            int msBottomRightColumn = AddinManager.TestSetFields(Values5) + 1;

            if (msTopLeftColumn == 1 && msBottomRightColumn == FlxConsts.Max_Columns + 1) return AnimateShow(PropertyB, msTopLeftRow, msBottomRightRow, AttributeCount, AddinManager.WriteOnly, AddinManager.MaxToken);
            if (msTopLeftRow == 1 && msBottomRightRow == FlxConsts.Max_Rows + 1) return NavigatorDone(PropertyB, msTopLeftColumn, msBottomRightColumn, Values5, AddinManager.Saturation, AddinManager.AllFiles);

            return GetRouteInfo(PropertyB, msTopLeftRow, msTopLeftColumn, AttributeCount, Values5, AddinManager.WriteOnly, AddinManager.Saturation) + GetCommitPoint(TFormulaToken.fmRangeSep) + GetRouteInfo(PropertyB, msBottomRightRow, msBottomRightColumn, AttributeCount, Values5, AddinManager.MaxToken, AddinManager.AllFiles);
        }

        private static string WriteUInt32(int ProcessId, int TheBool2, TriggerKey IsExplicit, bool Thumbnail)
        {
            if (IsExplicit == null)
                return " <Name> ";

            return IsExplicit.IsDefinition.RequestAsync(TheBool2, ProcessId - 1, IsExplicit, Thumbnail);
        }

        private static string PutBlockList(LeafList BeginCount, TriggerKey RouteName, bool Inputs, bool SizeOfToken)
        {
            if (RouteName == null)
                return " <Name> ";

            int NullableGuid = BeginCount.SyntaxErrors;
            string par = RouteName.IsDefinition.FromStrings(NullableGuid, BeginCount.ResolveLinkTos - 1, RouteName);
            int SelectedIndex = RouteName.IsDefinition.LoadPostData(NullableGuid);
            return RouteName.IsDefinition.GetQueryObject(SelectedIndex, par, RouteName, Inputs && !SizeOfToken) + WriteUInt32(BeginCount.ResolveLinkTos, NullableGuid, RouteName, Inputs);
        }

        private static string LoggerTest(TDrawingObjectData OtherId, TriggerKey RequestUri, bool Clients, bool Duration)
        {
            int NullableGuid = OtherId.IsCount;
            if (NullableGuid < 0) return OtherId.SetCount(Clients);

            int SelectedIndex = RequestUri.IsDefinition.LoadPostData(NullableGuid);
            return RequestUri.IsDefinition.GetQueryObject(SelectedIndex, "", RequestUri, Clients && !Duration) + OtherId.SetCount(Clients);
        }

        private static bool RunStep1(TriggerKey Nonces, int PurgingStorage)
        {
            int FirstUnrowToken;
            int LastUnrowToken;
            bool AddHeaders;
            string HeaderStart;

            Nonces.IsDefinition.AddPrefix(PurgingStorage, out FirstUnrowToken, out LastUnrowToken, out AddHeaders, out HeaderStart);

            return (FirstUnrowToken == 0xFFFF || FirstUnrowToken < 0) && (LastUnrowToken == 0xFFFF || LastUnrowToken < 0);
        }

        private static string SaveState(bool MyChild, HostLogger BytesCopied, int IsMetaData, int FilterStart, TriggerKey TcpSecEndPoint, bool Quotes, bool BreakAfter, bool WholeWords, bool MarginSize)
        {
            if (TcpSecEndPoint == null)
                return " <Ref> ";

            int NullableGuid = BytesCopied.Noinherit;
            if (NullableGuid == 0xFFFF)
                return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef);

            if (BreakAfter && Quotes) {
                if (RunStep1(TcpSecEndPoint, NullableGuid))
                    return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef);
            }

            int OriginalValue = Quotes ? -1 : BytesCopied.NewLines1(IsMetaData) + 1;
            int ResultFirstCol = Quotes ? -1 : BytesCopied.CreateElement(FilterStart) + 1;

            return AsGetAsync(NullableGuid, TcpSecEndPoint, BreakAfter, WholeWords, MarginSize) + GetRouteInfo(MyChild, OriginalValue, ResultFirstCol, IsMetaData, FilterStart, BytesCopied.IsRunningDebug, BytesCopied.SafeBStrArray);
        }

        private static string ValidateEnd(bool CreatedForm, EnumeratorSeq WindowSettings, int EnumBraceStyle, int IntRange, TriggerKey SomeOtherParam, bool CompletionText, bool BackTitle, bool HttpSession, bool DeletedCount)
        {
            if (SomeOtherParam == null)
                return " <Ref> ";

            int NullableGuid = WindowSettings.TheVarSym;
            if (NullableGuid == 0xFFFF)
                return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef);

            int msTopLeftRow = CompletionText ? -1 : WindowSettings.Changes(EnumBraceStyle) + 1;
            int msBottomRightRow = CompletionText ? -1 : WindowSettings.TestSizeAndAll(EnumBraceStyle) + 1;
            int msTopLeftColumn = CompletionText ? -1 : WindowSettings.BuildCache(IntRange) + 1;
            int msBottomRightColumn = CompletionText ? -1 : WindowSettings.TestSetFields(IntRange) + 1;


            if (msTopLeftColumn == 1 && msBottomRightColumn == FlxConsts.Max_Columns + 1) return AsGetAsync(NullableGuid, SomeOtherParam, BackTitle, HttpSession, DeletedCount) + AnimateShow(CreatedForm, msTopLeftRow, msBottomRightRow, EnumBraceStyle, WindowSettings.WriteOnly, WindowSettings.MaxToken);
            if (msTopLeftRow == 1 && msBottomRightRow == FlxConsts.Max_Rows + 1) return AsGetAsync(NullableGuid, SomeOtherParam, BackTitle, HttpSession, DeletedCount) + NavigatorDone(CreatedForm, msTopLeftColumn, msBottomRightColumn, IntRange, WindowSettings.Saturation, WindowSettings.AllFiles);


            string second = CompletionText ? string.Empty : GetCommitPoint(TFormulaToken.fmRangeSep) + GetRouteInfo(CreatedForm, msBottomRightRow, msBottomRightColumn, EnumBraceStyle, IntRange, WindowSettings.MaxToken, WindowSettings.AllFiles);
            return AsGetAsync(NullableGuid, SomeOtherParam, BackTitle, HttpSession, DeletedCount) + GetRouteInfo(CreatedForm, msTopLeftRow, msTopLeftColumn, EnumBraceStyle, IntRange, WindowSettings.WriteOnly, WindowSettings.Saturation) + second;
        }

        private static string AsGetAsync(int MyCollection, TriggerKey LocalVarToken, bool CustomProperty, bool RememberMe, bool RequestUrl)
        {
            if (MyCollection == 0xFFFF || MyCollection < 0)
                return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef);

            if (CustomProperty && MyCollection >= LocalVarToken.IsDefinition.CanSet)
                return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrNA);

            return LocalVarToken.IsDefinition.ApplyModifiers(MyCollection, LocalVarToken, CustomProperty, RememberMe, RequestUrl);
        }

        private static string Rollback(bool IsAcquired, AccountDebited ChildPopup)
        {
            bool ddFileGroups = (ChildPopup.InEquality & 4) != 0 || (ChildPopup.InEquality & 8) != 0;
            string first = ddFileGroups ? string.Empty : GetCommitPoint(TFormulaToken.fmUnion);
            string second = !ddFileGroups ? string.Empty : GetCommitPoint(TFormulaToken.fmUnion);

            string ms = first + GetRouteInfo(IsAcquired, ChildPopup.FubuFacility + 1, ChildPopup.ServiceCtor + 1, 0, 0, IsAcquired, IsAcquired) + second;
            if ((ChildPopup.InEquality & 8) == 8)
                return ms + GetRouteInfo(IsAcquired, ChildPopup.Matchers + 1, ChildPopup.FnDo11 + 1, 0, 0, IsAcquired, IsAcquired);

            return ms;
        }

        private static void AppDomainTypes(FileActions OnceProp, DockBar Optimisation)
        {
            SeatAssignment Removes = OnceProp as SeatAssignment;

            if (Removes != null)
            {
                switch (Removes.Pluralizer)
                {
                    case ConfigA.MdFamANDAssem:
                        Optimisation.StreamNotFound += new string(' ', Removes.Reader2);
                        break;

                    case ConfigA.DefaultHorSize:
                        Optimisation.StreamNotFound += new string('\n', Removes.Reader2);
                        break;

                    case ConfigA.Awaiter:
                        Optimisation.TheUrlResolver += new string(' ', Removes.Reader2);
                        break;

                    case ConfigA.IndexerAccess:
                        Optimisation.TheUrlResolver += new string('\n', Removes.Reader2);
                        break;

                    case ConfigA.Endregion:
                        Optimisation.Dialog += new string(' ', Removes.Reader2);
                        break;

                    case ConfigA.PrevLineStart:
                        Optimisation.Dialog += new string('\n', Removes.Reader2);
                        break;
                }
            }

            if (OnceProp is EventsModule)
            {
                string NetName = Optimisation.LocateCommand();
                Optimisation.OnCreated(Optimisation.StreamNotFound + RegexConverter.CancelAll(4).Streamable + GetCommitPoint(TFormulaToken.fmOpenParen) + Optimisation.TheUrlResolver + NetName + Optimisation.Dialog + GetCommitPoint(TFormulaToken.fmCloseParen));
            }
        }
    }
}
