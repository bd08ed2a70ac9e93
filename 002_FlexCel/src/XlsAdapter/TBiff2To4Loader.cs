#nullable disable warnings
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
#if (MSCLR)
#endif
using System.Security.Cryptography;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.XlsAdapter
{
    internal class TBiff2To4Loader : TRecordLoader
    {

        [Borrower] private readonly Stream EnumeratorCtor;
        private Encoding NumLoBounds;
        private TSheetRangeReferenceList First;
        private GraphVizEdge RegistryUrlKey;
        private bool SizeBuf;
        private MongoUser SendsEnqueued;
        private int ExecuteFunc;
        private int AllBundles;
        private int LastCookie;
        private TXFRecord[] SchedInst;
        private readonly long InlineString;
        private long ParamPtr;

        internal TBiff2To4Loader(Stream stream, TXFIndexMap response,
            TSharedStringTable resourcePath, FlexCel.Core.ExcelFile workbook, TBorderList constants,
            ReturnStrings strings, TEncryptionData encryptionData, TNameList nameList, TVirtualCellReader int32Enum,
            TWorkbookGlobals globals):
            base(resourcePath, workbook, encryptionData, workbook.XlsBiffVersion,
            response, nameList, int32Enum, workbook.AccessorSecond, globals)
        {
            this.EnumeratorCtor = stream; this.ReturnPressed = workbook; this.DatabaseStatus = constants; this.LastWord = strings;
            InlineString = EnumeratorCtor.Length; ParamPtr = EnumeratorCtor.Position;
            LastCookie = 0;
        }
        [Borrower] private readonly FlexCel.Core.ExcelFile ReturnPressed;

        public void CastFromString(Encoding encoding)
        {
            if (encoding != null)
            {
                NumLoBounds = encoding;
                SizeBuf = true;
            }
            else
            {
                NumLoBounds = EncodingHelper.GetEncoding(1252);
            }
            First = new TSheetRangeReferenceList();
            RegistryUrlKey = new GraphVizEdge();
            CacheFilePath = new List<TBiff2To4NoteRecord>();

        }

        internal override void MsgtryRef(TWorkbook writer)
        {
            writer.Globals.ReadStream(true);
            writer.Globals.CtorBadXri();
            for (int i = 0; i < First.Count; i++)
            {
                First[i].BindNull(writer.Globals.SheetCount, writer.Globals.ExternalReferences);
            }
            writer.Globals.DieMessage(writer);
        }



        internal override void PrintString(int index, TWorkbookGlobals order)
        {
            XlsMessages.ThrowException(XlsErr.ErrInternal);
        }

        internal override bool l41da45ef39a8412080c0579721412ca3
        {
            get { return ParamPtr >= InlineString; }
        }

        /// <summary>
        /// Returns true when reading the given number of bytes would go past the end of the stream.
        /// </summary>
        internal bool ReadAsync(int count)
        {
            return ParamPtr + count > InlineString;
        }

        public override FlexCel.Core.AtomController r47f49c028aa143c7af48e8f043495d88
        {
            get { return FlexCel.Core.AtomController.HiRange; }
        }


        private void Calculate(Stream stream, byte[] buffer, int offset, int count)
        {
            Sh.Read(stream, buffer, offset, count);
            ParamPtr += count;
        }



        internal bool HidePreview()
        {

            NWButton = new byte[8];
            if (EnumeratorCtor.Length - EnumeratorCtor.Position < 8)
            {
                return false;
            }
            Calculate(EnumeratorCtor, NWButton, 0, 4);
            int recordLength = FlexCel.Core.ByteArrayConverter.GetUInt16(NWButton, 2);
            if (recordLength < 4 || recordLength == 5 || recordLength >= 16)
            {
                return false;
            }
            if (recordLength > 4)
            {
                Array.Resize(ref NWButton, recordLength + 4);
            }
            Calculate(EnumeratorCtor, NWButton, 4, recordLength);
            if (NWButton[0] != 9)
            {
                return false;
            }
            switch (NWButton[1])
            {
                case 0:
                    LastCookie = 2;
                    break;
                case 2:
                    LastCookie = 3;
                    break;
                case 4:
                    LastCookie = 4;
                    break;
                default:
                    return false;
            }
            int fileVersion = FlexCel.Core.ByteArrayConverter.GetUInt16(NWButton, 4);
            if (LastCookie < 2)
            {
                LastCookie = fileVersion;
            }
            int documentType = FlexCel.Core.ByteArrayConverter.GetUInt16(NWButton, 6);
            if (documentType != 16)
            {
                return false;
            }
            return true;
        }

        internal override void SearchMulti()
        {
            if (NWButton != null)
            {
                FlexCel.Core.ByteArrayConverter.SetUInt16(Digest.j05a187f95ee3429fa928d60e82ff5015, 0, 2057);
                Array.Copy(NWButton, 2, Digest.j05a187f95ee3429fa928d60e82ff5015, 2, checked(Digest.b7830cd3a4bf2486d8c1d2887b05a7eeb - 2));
            }
            else {
                Calculate(EnumeratorCtor, Digest.j05a187f95ee3429fa928d60e82ff5015, 0, 4);

            }
        }

        internal override void ToStreamAsync()
        {
            base.ToStreamAsync();
            foreach (TBiff2To4NoteRecord node in CacheFilePath)
            {
                TCommentProperties cp = TCommentProperties.CreateStandard(node.Row, node.Col, this.ReturnPressed);
                cp.Anchor = ReturnPressed.AutofitComment((TRichString)node.Text, 1.6, false, 1.2, 0, cp.Anchor);
                ReturnPressed.SetComment(node.Row, node.Col, node.Text, "", cp);
            }
            CacheFilePath.Clear();
        }

        internal override void LastOrDefault(TRecordList layer, ref int position)
        {
        }

        internal override void HandlePatch()
        {
            EnumeratorCtor.Seek(Digest.b7b1225bd2606487598b9e0a928813877, SeekOrigin.Current);
            ParamPtr += Digest.b7b1225bd2606487598b9e0a928813877;
        }

        internal override bool GetCurFile()
        {
            return false;
        }

        internal override TXlsRecord SendNull()
        {
            XlsMessages.ThrowException(XlsErr.ErrInternal);
            return null;
        }

        internal override TBaseRecord RunCRAWorker()
        {
            XlsMessages.ThrowException(XlsErr.ErrInternal);
            return null;
        }

        internal override TBofRecord SendRaw()
        {
            int recordId;
            byte[] data;
            TContinueRecord continuation;
            AddQueryInputs(null, out recordId, out data, out continuation);
            TBofRecord result = null;
            if (recordId == 2057)
            {
                result = TBofRecord.AddIndexer();
                if (FlexCel.Core.ByteArrayConverter.GetUInt16(data, 0) == 1536 && !SizeBuf)
                {
                    NumLoBounds = null;
                }
            }
            ConstantField?.FindTypeNode(recordId);
            return result;
        }

        internal override void EndRemoval(OptionsRoute route, bool primary)
        {
            int recordId;
            byte[] data;
            TContinueRecord continuation;
            if (SchedInst != null)
            {
                for (int i = 0; i < SchedInst.Length; i++)
                {
                    if (SchedInst[i] != null)
                    {
                        TXFRecord e = SchedInst[i]; SchedInst[i] = null;
                        ConstantField.GetFullText(e);
                    }
                }
            }
            SchedInst = null;

            AddQueryInputs(route, out recordId, out data, out continuation);

            switch (recordId)
            {
                case 10:
                    TEofRecord parser = new TEofRecord(recordId, data, continuation);
                    if (primary) ConstantField.BuildTrie(parser);
                    else ConstantField.CanBeEqual(parser);
                    break;
                case 66:
                    EncodeTypeName(data);
                    break;
                case 96:
                    ConstantField.ReadTypes(); break;

                case 6:
                    MediaDirective(route, data);
                    ConstantField.ParsePrototype(route, TFormulaRecord.AsXmlDocument(SetColor, AddConstant(data, 16, NumLoBounds), ObjectCache));
                    break;
                case 518:
                    SetupPut(route, data);
                    ConstantField.ParsePrototype(route, TFormulaRecord.AsXmlDocument(SetColor, TryFindParent(data, 16, NumLoBounds, 3), ObjectCache));
                    break;
                case 28:
                    // A NOTE record on row 0xFFFF holds the rest of the text of the note before it.
                    TBiff2To4NoteRecord note = new TBiff2To4NoteRecord(data, NumLoBounds);
                    if (note.Row == 0x10000 && CacheFilePath.Count > 0) CacheFilePath[CacheFilePath.Count - 1].Text += note.Text;
                    else CacheFilePath.Add(note);
                    break;
                case 33:
                    ConstantField.GenTestForInts(TArrayRecord.CompleteItem(SetColor, 545, AddChunk(data, 7, NumLoBounds), ObjectCache));
                    break;
                case 545:
                    ConstantField.GenTestForInts(TArrayRecord.CompleteItem(SetColor, 545, DeleteNode(data, 8, NumLoBounds, LastCookie), ObjectCache));
                    break;
                case 1:
                    MediaDirective(route, data);
                    ConstantField.BatchImpl(route, TEmptyCell.OldToNew);
                    break;
                case 513:
                    SetupPut(route, data);
                    ConstantField.BatchImpl(route, TEmptyCell.OldToNew);
                    break;
                case 5:
                    MediaDirective(route, data);
                    ConstantField.BatchImpl(route, new MyBinaryWriter(ToString2(data)));
                    break;
                case 517:
                    SetupPut(route, data);
                    ConstantField.BatchImpl(route, new MyBinaryWriter(data));
                    break;
                case 3:
                    MediaDirective(route, data);
                    ConstantField.BatchImpl(route, new MethodExpr(ToString2(data)));
                    break;
                case 515:
					SetupPut(route, data);
					ConstantField.BatchImpl(route, new MethodExpr(data));
					break;
                case 2:
                    MediaDirective(route, data);
                    double number = FlexCel.Core.ByteArrayConverter.GetUInt16(data, 7);
                    if (MapEnumerator.VisitKeywords(number))
                        ConstantField.BatchImpl(route, new MapEnumerator(number));
                    else
                        ConstantField.BatchImpl(route, new MethodExpr(number));
                    break;
                case 4:
                    MediaDirective(route, data);
                    ConstantField.SetRawValue(route, new TInlineStringCell(TRecordStrings.PostAsForm(false, data, 6, 7, NumLoBounds)));
                    break;
                case 516:
                    SetupPut(route, data);
                    ConstantField.SetRawValue(route, new TInlineStringCell(TRecordStrings.IsLiteralMatch(true, data, 6, NumLoBounds)));
                    break;
                case 7:
                    ConstantField.BeforeMethod(route, new FieldBase(DownloadBytes(false, data, 0, NumLoBounds)));
                    break;
                case 519:
                    ConstantField.BeforeMethod(route, new FieldBase(DownloadBytes(true, data, 0, NumLoBounds)));
                    break;
                case 68:
                    AllBundles = FlexCel.Core.ByteArrayConverter.GetUInt16(data, 0); break;
                case 67:
                    byte[] xfData = GetBlock(data, false, false);

                    if (Count == 0)
                    {
                        byte[] styleData = GetBlock(data, true, true);
                        TXFRecord styleRecord = new TXFRecord(224, styleData, DatabaseStatus, LastWord, GroupDecrease, NumLoBounds);
                        ConstantField.GetFullText(styleRecord);
                        this.Count++;

                        this.SchedInst = new TXFRecord[2];
                        byte[] defaultData = GetBlock(data, false, true);
                        this.SchedInst[0] = new TXFRecord(224, defaultData, DatabaseStatus, LastWord, GroupDecrease, NumLoBounds);
                        this.Count++;

                        this.SchedInst[1] = new TXFRecord(224, xfData, DatabaseStatus, LastWord, GroupDecrease, NumLoBounds);
                        this.Count++;
                    }
                    else
                    {
                        TXFRecord xfRecord = new TXFRecord(224, xfData, DatabaseStatus, LastWord, GroupDecrease, NumLoBounds);
                        ConstantField.GetFullText(xfRecord);
                        NullableInfo.PEVerify(xfData, ref VerifierBox);
                        this.Count++;
                    }
                    break;
                case 224:
                    ConstantField.GetFullText(new TXFRecord(recordId, data, DatabaseStatus, LastWord, GroupDecrease, NumLoBounds));
                    NullableInfo.PEVerify(data, ref VerifierBox);
                    this.Count++;
                    break;
                case 49:
                    ReadyHandler = new TFontRecord(49, ReturnPort(data, true), NumLoBounds);
                    ConstantField.CheckGeneral(ReadyHandler);
                    break;
                case 561:
                    ConstantField.CheckGeneral(new TFontRecord(49, ReturnPort(data, false), NumLoBounds));
                    break;
                case 69:
                    if (ReadyHandler != null)
                    {
                        ReadyHandler.z252ae034a2c14f21b5a3638563760ce9 = FlexCel.Core.TExcelColor.IsCoreTable(AddWorkspace(FlexCel.Core.ByteArrayConverter.GetUInt16(data, 0)));
                    }
                    ReadyHandler = null;
                    break;
                case 30:
                    ConstantField.TestMapGuid(new TNumberFormatRecord(DownloadBytes(false, data, 0, NumLoBounds), ExecuteFunc, ReturnPressed.RecoveryMode, ReturnPressed.ActiveFileName));
                    ExecuteFunc++;
                    break;
                case 146:
                    if (primary) ConstantField.StartDrag(new TPaletteRecord(recordId, data, continuation));
                    else ConstantField.VerifyBsonType(new TPaletteRecord(recordId, data, continuation));
                    break;
                case 8:
                    ConstantField.ReadOutPrompt(route, new TRowRecord(ReadTag(data), GroupDecrease));
                    break;
                case 520:
                    ConstantField.ReadOutPrompt(route, new TRowRecord(data, GroupDecrease));
                    break;
                case 24:
                    ConstantField.LanguageBind(SetCultureInfo(24, data));
                    break;
                case 536:
                    ConstantField.LanguageBind(OnCrashOnly(24, data));
                    break;
                case 54:
                    ConstantField.IListInsert(TDataTableRecord.ByteArrays(566, PersistReload(data)));
                    break;
                case 55:
                    ConstantField.IListInsert(TDataTableRecord.ByteArrays(566, ResizeAsync(data)));
                    break;
                case 566:
                    ConstantField.IListInsert(TDataTableRecord.ByteArrays(recordId, data));
                    break;
                case 60:
                    XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
                    break;
                case 21:
                    ConstantField.ArrayToIList(TRecordStrings.IsLiteralMatch(false, data, 0, NumLoBounds));
                    break;
                case 20:
                    ConstantField.EmitCleanup(TRecordStrings.IsLiteralMatch(false, data, 0, NumLoBounds));
                    break;
                case 43:
                    ConstantField.TestStructName(data);
                    break;
                case 38:
                    ConstantField.TestGuidRefId(data);
                    break;
                case 39:
                    ConstantField.ParseNumberNaN(data);
                    break;
                case 40:
                    ConstantField.JobPaused(data);
                    break;
                case 41:
                    ConstantField.TestRgb(data);
                    break;
                case 161:
                    ConstantField.CreateTypeList(new TSetupRecord(recordId, CacheIndex(data), continuation));
                    break;
                case 42:
                    ConstantField.InitMembers(data);
                    break;
                case 132:
                    ConstantField.ToCode(data);
                    break;
                case 131:
                    ConstantField.DoInit(data);
                    break;
                case 129:
                    ConstantField.DetectLoops(data);
                    break;
                case 23:
                    GetExpires(data);
                    break;
                case 140:
                    ConstantField.InNamespace(new MessageBase(recordId, data, continuation));
                    break;
                case 61:
                    if (primary) ConstantField.AddProperties(new TWindow1Record(recordId, CheckPoint(data), continuation));
                    else ConstantField.EnterIdle(new TWindow1Record(recordId, CheckPoint(data), continuation));
                    break;
                case 62:
                    ConstantField.GetTooltip(VisitRule(data));
                    break;
                case 65:
                    ConstantField.SpecAdd(new AdalConfig(recordId, data));
                    break;
                case 29:
                    ConstantField.FindConference(new TSelectionRecord(recordId, data, continuation));
                    break;
                case 160:
                    ConstantField.GetIncrement(new TZoomFraction(recordId, data, continuation));
                    break;
                case 128:
                    ConstantField.VerifyMatches(new ReplayAdal(recordId, data, continuation));
                    break;
                case 27:
                    ConstantField.OnProjections(new EngineFactory(recordId, ParsePredicate(data), continuation));
                    break;
                case 26:
                    ConstantField.MixedUnits(new QuartzThread(recordId, ParsePredicate(data), continuation));
                    break;
                case 36:
                    byte[] rowData = EmptyIsNull(data);
                    OnTimerTick(ref rowData);
                    ConstantField.AddRenderer(new RealTimer(125, rowData, GroupDecrease, continuation));
                    break;
                case 32:
                    ConstantField.TryHandleUndo(FlexCel.Core.ByteArrayConverter.GetUInt16(data, 0), AddRows(data));
                    break;
                case 125:
                    OnTimerTick(ref data);
                    ConstantField.AddRenderer(new RealTimer(recordId, data, GroupDecrease, continuation));
                    break;
                case 85:
                    ConstantField.ReadReference(data);
                    break;
                case 153:
                    ConstantField.FromAssembly(data);
                    break;
                case 37:
                    ConstantField.ShouldMatch(new TDefaultRowHeightRecord(549, ParseCondition(data), continuation));
                    break;
                case 549:
                    ConstantField.ShouldMatch(new TDefaultRowHeightRecord(recordId, data, continuation));
                    break;
                case 47:
                    XlsMessages.ThrowException(XlsErr.ErrNotSupportedEncryption);
                    break;
                case 18:
                    if (primary) ConstantField.RemoveTask(new EmbossEffect(recordId, data, continuation));
                    else ConstantField.FindModelType(new EmbossEffect(recordId, data, continuation));
                    break;
                case 25:
                    ConstantField.TestPassives(new PropertySig(recordId, data, continuation));
                    break;
                case 99:
                    ConstantField.ParseOnes(new DataBuilder(recordId, data, continuation));
                    break;
                case 221:
                    ConstantField.DateHeader(new CurvesData(recordId, data, continuation));
                    break;
                case 19:
                    if (primary) ConstantField.EvaluateTest(new LookupTable(recordId, data, continuation));
                    else ConstantField.VisitNew(new LookupTable(recordId, data, continuation));
                    break;
                case 134:
                    ConstantField.LoWord(new TWriteProtRecord(recordId, data, continuation));
                    break;
                case 92:
                    SeqReadResult readResult = new SeqReadResult(recordId, new byte[112], null);
                    readResult.Text = DownloadBytes(false, data, 0, NumLoBounds);
                    if (primary) ConstantField.SetupInsert(readResult);
                    else ConstantField.GetBookmarks(readResult);
                    break;
                case 91:
                    ConstantField.GetPermissions(new Interface(recordId, TRecordStrings.IsLiteralMatch(false, data, 4, NumLoBounds), continuation));
                    break;
                case 431:
                    ConstantField.LoadTestModule(new MethodAction(recordId, data, continuation));
                    break;
                case 444:
                    ConstantField.GetQueryOrForm(new LockQueueInfo(recordId, data, continuation));
                    break;
                case 141:
                    ConstantField.CreateTagCache(data);
                    break;
                case 34:
                    ConstantField.Route1(data);
                    break;
                case 64:
                    ConstantField.EndOfWord(data);
                    break;
                case 439:
                    ConstantField.GetStructField(data);
                    break;
                case 14:
                    ConstantField.GetPacks(data);
                    break;
                case 13:
                    ConstantField.ProcessWrite(data);
                    break;
                case 12:
                    ConstantField.ParseJSONArray(data);
                    break;
                case 15:
                    ConstantField.ArrayShort(data);
                    break;
                case 17:
                    ConstantField.TypesMatching(data);
                    break;
                case 16:
                    ConstantField.FindIdProperty(data);
                    break;
                case 95:
                    ConstantField.DeleteCodeWiki(data);
                    break;
                case 130:
                    ConstantField.OnInit(data);
                    break;
                case 93:
                    MongoUser shape = new MongoUser(data, ReturnPressed, continuation, NumLoBounds);
                    if (shape.AddBefore() == FlexCel.Core.TObjectType.Picture)
                    {
                        SendsEnqueued = shape;
                    }
                    ConstantField.DisposeAll(shape);
                    break;
                case 127:
                    ConstantField.ConvertInvoke(new ExecuteMethod(data, SendsEnqueued, continuation), NumLoBounds, LastCookie, First, RegistryUrlKey);
                    SendsEnqueued = null;
                    break;
                case 171:
                    ConstantField.ExpandCapacity(data);
                    break;
                case 1030:
                    SetupPut(route, data);
                    ConstantField.ParsePrototype(route, TFormulaRecord.AsXmlDocument(SetColor, TryFindParent(data, 16, NumLoBounds, 4), ObjectCache));
                    break;
                case 638:
                    SetupPut(route, data);
                    ConstantField.BatchImpl(route, new MapEnumerator(data));
                    break;
                case 579:
                    byte[] xfDef = UpdateClient(data);
                    ConstantField.GetFullText(new TXFRecord(224, xfDef, DatabaseStatus, LastWord, GroupDecrease, NumLoBounds));
                    NullableInfo.PEVerify(xfDef, ref VerifierBox);
                    this.Count++;
                    break;
                case 1091:
                    byte[] formatDef = CompileQuery(data);
                    TXFRecord formatDefDescriptor = new TXFRecord(224, formatDef, DatabaseStatus, LastWord, GroupDecrease, NumLoBounds);
                    ConstantField.GetFullText(formatDefDescriptor);
                    NullableInfo.PEVerify(formatDef, ref VerifierBox);
                    this.Count++;
                    break;
                case 1054:
                    ConstantField.TestMapGuid(new TNumberFormatRecord(DownloadBytes(false, data, 2, NumLoBounds), ExecuteFunc, ReturnPressed.RecoveryMode, ReturnPressed.ActiveFileName));
                    ExecuteFunc++;
                    break;
                case 659:
                    ConstantField.EmitAddressOf(new TextType(recordId, data, GroupDecrease, NumLoBounds));
                    break;
                case 574:
                    ConstantField.GetTooltip(GetEndOfRun(data));
                    break;
                default:
                    break;

            }
            ConstantField.FindTypeNode(recordId);
        }


        internal override TBaseRecord FromResultType(OptionsRoute route)
        {
            int recordId; byte[] data; FlexCel.XlsAdapter.TContinueRecord continuation;
            AddQueryInputs(route, out recordId, out data, out continuation);

            ConstantField?.FindTypeNode(recordId);

            return null;
        }

        [Borrower] private readonly TBorderList DatabaseStatus;
        [Borrower] private readonly ReturnStrings LastWord;
        private byte[] NWButton;
        private List<TBiff2To4NoteRecord> CacheFilePath;

        private void AddQueryInputs(OptionsRoute route, out int recordId, 
			out byte[] data, out TContinueRecord continuation)
        {
            recordId = Digest.x48d8f661a6bd4c6493d6fb26a7a31ec1;
            data = new byte[Digest.b7b1225bd2606487598b9e0a928813877];
            if (NWButton != null)
            {
                Array.Copy(NWButton, 4, data, 0, data.Length);
                NWButton = null;
            }
            else
            {
                Calculate(EnumeratorCtor, data, 0, data.Length);
            }

            continuation = null;
            if (Adorner.Cipher != null && recordId != 2057 && recordId != 225)
            {
                data = Adorner.Cipher.Unassign(data, EnumeratorCtor.Position - data.Length, 0, data.Length, data.Length);
            }

            if (route != null)
            {
                if (data.Length > 2)
                {
                    route.StatsPeriod = BitConverter.ToUInt16(data, 0);
                }
                else
                {
                    route.StatsPeriod = 0;
                }
                route.Orbital = 0;
                route.Captures = 0;
            }

            if (!ReadAsync(Digest.b7830cd3a4bf2486d8c1d2887b05a7eeb))
            {
                Calculate(EnumeratorCtor, Digest.j05a187f95ee3429fa928d60e82ff5015, 0, Digest.b7830cd3a4bf2486d8c1d2887b05a7eeb);
                if (Digest.x48d8f661a6bd4c6493d6fb26a7a31ec1 == 60)
                {
                    continuation = GenerateSlug();
                }
            }
            else
            {
                Digest.x48d8f661a6bd4c6493d6fb26a7a31ec1 = 10;
                Digest.b7b1225bd2606487598b9e0a928813877 = 0;
            }

            if (recordId != 127) SendsEnqueued = null;
            if (recordId != 69 && recordId != 50) ReadyHandler = null;
        }

        [Borrower] private TFontRecord ReadyHandler;
        private void GetExpires(byte[] data)
        {
            string text = TRecordStrings.NullSafeEquals(false, data, 0, NumLoBounds);
            RegistryUrlKey.Add(new ExternSheetEntry(text));
        }

        private int[] AddRows(byte[] data)
        {
            int first = FlexCel.Core.ByteArrayConverter.GetUInt16(data, 0);
            int last = FlexCel.Core.ByteArrayConverter.GetUInt16(data, 2);
            int[] target = new int[Math.Max(0, last - first + 1)];

            for (int i = first; i < last; i++)
            {
                int index = (i - first) * 3 + 4;
                if (index >= data.Length)
                {
                    break;
                }
                int formatIndex = data[index] & 0x3F;
                if (formatIndex > 0)
                {
                    formatIndex += 2;

                    if (GroupDecrease != null)
                    {
                        formatIndex = GroupDecrease.OnSourceEvent(formatIndex);
                    }
                    target[i - first] = formatIndex;
                }
            }
            return target;
        }

        private int AddWorkspace(int colorIndex)
        {
            switch (colorIndex)
            {
                case 24:
                    return 64;
                case 25:
                    return 65;
                default:
                    return colorIndex;
            }
        }

        private byte[] CheckPoint(byte[] data)
        {
            byte[] argument = new byte[18];
            Array.Copy(data, argument, 8);

            argument[8] = (byte)((data[8] & 1) | 56);

            argument[14] = 1;

            FlexCel.Core.ByteArrayConverter.SetUInt16(argument, 16, 0x258);
            return argument;
        }


        private byte[] CacheIndex(byte[] data)
        {
            byte[] @default = new byte[0x22];
            Array.Copy(data, @default, 10);
            FlexCel.Core.ByteArrayConverter.SetUInt16(@default, 10, FlexCel.Core.ByteArrayConverter.GetUInt16(data, 10) & 15);
            return @default;
        }


        private byte[] ReadTag(byte[] data)
        {
            byte[] argument = new byte[0x10];
            Array.Copy(data, 0, argument, 0, 8);
            if (data[10] == 1 && data.Length >= 0x10 + 2)
            {
                FlexCel.Core.ByteArrayConverter.SetUInt16(argument, 14, FlexCel.Core.ByteArrayConverter.GetUInt16(data, 0x10) & 0xfff);
            }
            return argument;
        }


        private byte[] EmptyIsNull(byte[] data)
        {
            byte[] array = new byte[]
			{
				data[0],
				0,
				data[1],
				0,
				0,
				0,
				0,
				0,
				0,
				0,
				0,
				0
			};
            FlexCel.Core.ByteArrayConverter.SetUInt16(array, 4, FlexCel.Core.ByteArrayConverter.GetUInt16(data, 2));
            return array;
        }


        private byte[] GetBlock(byte[] data, bool isStyle, bool isDefault)
        {
            byte[] @default = new byte[16];
            @default[0] = data[0];
            if (!isDefault)
            {
                @default[2] = (byte)(data[2] & 0x3f);
            }
            int parentIndex = isStyle ? 0xFFF0 : 0;
            bool isLocked = (data[2] & 0x40) != 0;
            bool isHidden = (data[2] & 0x80) != 0;
            FlexCel.Core.ByteArrayConverter.SetUInt16(@default, 4, FlexCel.Core.ByteArrayConverter.FlagBit(isLocked, 0) + FlexCel.Core.ByteArrayConverter.FlagBit(isHidden, 1) + FlexCel.Core.ByteArrayConverter.FlagBit(isStyle, 2) + parentIndex);
            @default[6] = (byte)((data[3] & 7) | 32);
            @default[7] = 180;
            @default[8] = 192;
            @default[9] = 32;

            if (!isDefault && (data[3] & 128) != 0)
            {
                @default[10] = 17;
            }
            else
            {
                @default[10] = 0;
            }

            bool hasLeftBorder = !isDefault && (data[3] & 8) != 0;
            bool hasRightBorder = !isDefault && (data[3] & 16) != 0;
            bool hasTopBorder = !isDefault && (data[3] & 32) != 0;

            if (!isDefault && (data[3] & 64) != 0)
            {
                FlexCel.Core.ByteArrayConverter.SetUInt16(@default, 10, FlexCel.Core.ByteArrayConverter.GetUInt16(@default, 10) | 64);
                @default[11] = 128;
            }

            if (hasTopBorder)
            {
                @default[12] |= 1;
                @default[13] |= 128;
            }
            if (hasLeftBorder)
            {
                @default[12] |= 8;
                @default[14] |= 64;
            }
            if (hasRightBorder)
            {
                @default[12] |= 64;
                @default[14] |= 32;
            }
            return @default;
        }


        private byte[] UpdateClient(byte[] data)
        {
            byte[] @default = new byte[16];

            @default[0] = data[0];
            @default[2] = data[1];
            FlexCel.Core.ByteArrayConverter.SetUInt16(@default, 4, (data[2] & 7) | (FlexCel.Core.ByteArrayConverter.GetUInt16(data, 4) & 0xFFF0));
            @default[6] = (byte)((data[4] & 0x0F) | 32);
            @default[7] = (byte)(data[3] & 0xfc);
            OnMouseDown(data, 6, @default);
            RunStep1(data, 8, @default);
            return @default;
        }


        private void OnMouseDown(byte[] source, int offset, byte[] target)
        {
            int fillPattern = source[offset] & 63;
            int foreColor = AddWorkspace(FlexCel.Core.ByteArrayConverter.GetUInt16(source, offset) >> 6 & 31);
            int backColor = AddWorkspace(source[offset + 1] >> 3);
            FlexCel.Core.ByteArrayConverter.SetUInt16(target, 8, foreColor | backColor << 7);
            target[10] |= (byte)fillPattern;
        }


        private void RunStep1(byte[] source, int offset, byte[] target)
        {
            int firstStyle = source[offset] & 7;
            int firstColor = AddWorkspace(source[offset] >> 3);
            int secondStyle = source[offset + 1] & 7;
            int secondColor = AddWorkspace(source[offset + 1] >> 3);
            int thirdStyle = source[offset + 2] & 7;
            int thirdColor = AddWorkspace(source[offset + 2] >> 3);
            int fourthStyle = source[offset + 3] & 7;
            int fourthColor = AddWorkspace(source[offset + 3] >> 3);

            FlexCel.Core.ByteArrayConverter.SetUInt16(target, 10, FlexCel.Core.ByteArrayConverter.GetUInt16(target, 10) | thirdStyle << 6 | thirdColor << 9);
            FlexCel.Core.ByteArrayConverter.SetUInt16(target, 12, firstStyle | secondStyle << 3 | fourthStyle << 6 | firstColor << 9);
            FlexCel.Core.ByteArrayConverter.SetUInt16(target, 14, secondColor | fourthColor << 7);
        }



        private byte[] CompileQuery(byte[] data)
        {
            byte[] @default = new byte[16];
            @default[0] = data[0];
            @default[2] = data[1];
            FlexCel.Core.ByteArrayConverter.SetUInt16(@default, 4, FlexCel.Core.ByteArrayConverter.GetUInt16(data, 2));
            @default[6] = (byte)(data[4] & 63);
            @default[7] = (byte)((data[5] & 0xFC) | (data[4] >> 6 & 0x03));
            OnMouseDown(data, 6, @default);
            RunStep1(data, 8, @default);
            return @default;
        }



        private byte[] ReturnPort(byte[] data, bool isBiff2)
        {
            int offset = isBiff2 ? 0 : 2;
            byte[] target = new byte[data.Length + 10 - offset];
            Array.Copy(data, 0, target, 0, 4 + offset);
            if (isBiff2)
            {
                FlexCel.Core.ByteArrayConverter.SetUInt16(target, 4, 8);
            }
            Array.Copy(data, 4 + offset, target, 14, data.Length - (4 + offset));
            int options;
            options = FlexCel.Core.ByteArrayConverter.GetUInt16(data, 2);
            if ((options & 1) != 0)
            {
                FlexCel.Core.ByteArrayConverter.SetUInt16(target, 6, 700);
            }
            else
            {
                FlexCel.Core.ByteArrayConverter.SetUInt16(target, 6, 400);
            }
            if ((options & 4) != 0)
            {
                target[10] = 1;
            }
            return target;
        }



        private byte[] ParseCondition(byte[] data)
        {
            byte[] array = new byte[4];
            FlexCel.Core.ByteArrayConverter.SetUInt16(array, 2, FlexCel.Core.ByteArrayConverter.GetUInt16(data, 0) & 32767);
            return array;
        }


        private byte[] ParsePredicate(byte[] data)
        {
            int count = (data.Length - 2) / 2;
            byte[] array = new byte[2 + 6 * count];
            FlexCel.Core.ByteArrayConverter.SetUInt16(array, 0, count);
            for (int i = 0; i < count; i++)
            {
                FlexCel.Core.ByteArrayConverter.SetUInt16(array, 2 + i * 6, FlexCel.Core.ByteArrayConverter.GetUInt16(data, 2 + i * 2));
                FlexCel.Core.ByteArrayConverter.SetUInt16(array, 6 + i * 6, 255);
            }
            return array;
        }

        private void OnTimerTick(ref byte[] data)
        {
            FlexCel.Core.ByteArrayConverter.SetUInt16(data, 8, FlexCel.Core.ByteArrayConverter.GetUInt16(data, 8) | 2);
        }

        internal TContinueRecord GenerateSlug()
        {
            TContinueRecord ret = null;
            TContinueRecord current = null;
            do
            {
                int recId = Digest.x48d8f661a6bd4c6493d6fb26a7a31ec1;
                byte[] recVal = new byte[Digest.b7b1225bd2606487598b9e0a928813877];
                Calculate(EnumeratorCtor, recVal, 0, recVal.Length);
                if (Adorner.Cipher != null && recId != 2057 && recId != 225)
                {
                    recVal = Adorner.Cipher.Unassign(recVal, EnumeratorCtor.Position - recVal.Length, 0, recVal.Length, recVal.Length);
                }

                TContinueRecord eIR = new TContinueRecord(recId, recVal, null);
                if (ret == null) { ret = eIR; current = eIR; }
                else
                {
                    current.MinusEq(eIR);
                    current = eIR;
                }

                if (!ReadAsync(Digest.b7830cd3a4bf2486d8c1d2887b05a7eeb))
                {
                    Calculate(EnumeratorCtor, Digest.j05a187f95ee3429fa928d60e82ff5015, 0, Digest.b7830cd3a4bf2486d8c1d2887b05a7eeb);
                }
                else
                {
                    Digest.x48d8f661a6bd4c6493d6fb26a7a31ec1 = 10;
                    Digest.b7b1225bd2606487598b9e0a928813877 = 0;
                }
            }
            while (Digest.x48d8f661a6bd4c6493d6fb26a7a31ec1 == 60 || Digest.x48d8f661a6bd4c6493d6fb26a7a31ec1 == 2066 || Digest.x48d8f661a6bd4c6493d6fb26a7a31ec1 == 2165
                || Digest.x48d8f661a6bd4c6493d6fb26a7a31ec1 == 2175 || Digest.x48d8f661a6bd4c6493d6fb26a7a31ec1 == 1084 || Digest.x48d8f661a6bd4c6493d6fb26a7a31ec1 == 2207);
            return ret;
        }

        private string DownloadBytes(bool longLength, byte[] data, int offset, Encoding encoding)
        {
            return TRecordStrings.NullSafeEquals(longLength, data, offset, encoding);
        }

        private TWindow2Record GetEndOfRun(byte[] data)
        {
            return new TWindow2Record(false)
            {
                OidReader = FlexCel.Core.ByteArrayConverter.GetUInt16(data, 0),
                ReadDeferred = FlexCel.Core.ByteArrayConverter.GetUInt16(data, 2),
                InvalidMillis = FlexCel.Core.ByteArrayConverter.GetUInt16(data, 4)
            };
        }

        private TWindow2Record VisitRule(byte[] data)
        {
            TWindow2Record result = new TWindow2Record(false);
            result.OidReader = FlexCel.Core.ByteArrayConverter.PackFlags(new bool[5]
			{
				data[0] != 0,
				data[1] != 0,
				data[2] != 0,
				data[3] != 0,
				data[4] != 0
			});
            result.ReadDeferred = FlexCel.Core.ByteArrayConverter.GetUInt16(data, 5);
            result.InvalidMillis = FlexCel.Core.ByteArrayConverter.GetUInt16(data, 7);
            return result;
        }

        private byte[] ResizeAsync(byte[] data)
        {
            byte[] array = new byte[16];
            Array.Copy(data, array, 7);
            array[6] = (byte)(array[6] | 8);
            Array.Copy(data, 8, array, 8, 8);
            return array;
        }

        private byte[] PersistReload(byte[] data)
        {
            byte[] array = new byte[16];
            Array.Copy(data, array, 7);
            if (data[7] != 0)
            {
                array[6] = (byte)(array[6] | 4);
            }
            Array.Copy(data, 8, array, 8, 4);
            return array;
        }


        private TNameRecord SetCultureInfo(int recordId, byte[] data)
        {
            int options = 0;
            bool isMacro = (data[0] & 2) != 0;
            bool isCommand = data[1] == 1;
            if (isMacro)
            {
                options |= 8;
                if (isCommand)
                {
                    options |= 2;
                }
            }
            if ((data[0] & 4) != 0)
            {
                options |= 16;
            }
            string shortcut = null;
            if (data[2] != 0 & isMacro && !isCommand)
            {
                shortcut = Convert.ToString((char)data[2], System.Globalization.CultureInfo.InvariantCulture);
            }

            int nameLength = 0;
            string name = null;
            if (data[3] > 0)
            {
                name = TRecordStrings.IsSwitchMode(false, data, 5, data[3], NumLoBounds);
            }
            nameLength += data[3];

            if (CreateEngine(ref name))
            {
                options |= 32;
            }
            FlexCel.Core.TParsedTokenList formula;
            if (5 + nameLength >= data.Length)
            {
                formula = new FlexCel.Core.TParsedTokenList(null);
            }
            else
            {
                byte[] formulaData = PopBlock(data, 5 + nameLength, data[4], 2, 0, NumLoBounds, 2, true);
                bool isIdValid; bool isEof;
                formula = PixelateEffect.TestJavaScript(SetColor, -1, -1, formulaData, 2, FlexCel.Core.ByteArrayConverter.GetUInt16(formulaData, 0), true, ObjectCache, out isIdValid, out isEof);
            }
            return new TNameRecord(recordId, formula, options, name, shortcut, ParseOptions(options) ? 0 : -1, null, null, null, null, null);
        }


        private bool CreateEngine(ref string name)
        {
            string text = name;
            if (text != null)
            {
                int length = text.Length;
                switch (length)
                {
                    case 9:
                        switch (text[0])
                        {
                            case 'A':
                                if (text == "Auto_Open")
                                {
                                    name = '\u0001'.ToString();
                                    return true;
                                }
                                break;
                            case 'D':
                                if (text == "Data_Form")
                                {
                                    name = '\t'.ToString();
                                    return true;
                                }
                                break;
                        }
                        break;
                    case 10:
                        switch (text[0])
                        {
                            case 'A':
                                if (text == "Auto_Close")
                                {
                                    name = '\u0002'.ToString();
                                    return true;
                                }
                                break;
                            case 'P':
                                if (text == "Print_Area")
                                {
                                    name = '\u0006'.ToString();
                                    return true;
                                }
                                break;
                        }
                        break;
                    case 8:
                        switch (text[0])
                        {
                            case 'C':
                                if (text == "Criteria")
                                {
                                    name = '\u0005'.ToString();
                                    return true;
                                }
                                break;
                            case 'D':
                                if (text == "Database")
                                {
                                    name = '\u0004'.ToString();
                                    return true;
                                }
                                break;
                            case 'R':
                                if (text == "Recorder")
                                {
                                    name = '\u0008'.ToString();
                                    return true;
                                }
                                break;
                        }
                        break;
                    case 16:
                        if (text == "Consolidate_Area")
                        {
                            name = '\0'.ToString();
                            return true;
                        }
                        break;
                    case 7:
                        if (text == "Extract")
                        {
                            name = '\u0003'.ToString();
                            return true;
                        }
                        break;
                    case 12:
                        if (text == "Print_Titles")
                        {
                            name = '\u0007'.ToString();
                            return true;
                        }
                        break;
                }
            }
            return false;
        }


        private TNameRecord OnCrashOnly(int recordId, byte[] data)
        {
            int options = data[0];
            string shortcut = null;
            if (data[2] != 0)
            {
                shortcut = Convert.ToString((char)data[2], System.Globalization.CultureInfo.InvariantCulture);
            }
            int nameLength = 0;
            string name = null;
            if (data[3] > 0)
            {
                name = TRecordStrings.IsSwitchMode(false, data, 6, data[3], NumLoBounds);
            }
            nameLength += data[3];

            FlexCel.Core.TParsedTokenList formula;
            if (6 + nameLength >= data.Length)
            {
                formula = new FlexCel.Core.TParsedTokenList(null);
            }
            else
            {
                byte[] formulaData = PopBlock(data, 6 + nameLength, FlexCel.Core.ByteArrayConverter.GetUInt16(data, 4), 2, 0, NumLoBounds, LastCookie, true);
                bool isIdValid; bool isEof;
                formula = PixelateEffect.TestJavaScript(SetColor, -1, -1, formulaData, 2, FlexCel.Core.ByteArrayConverter.GetUInt16(formulaData, 0), true, ObjectCache, out isIdValid, out isEof);
            }
            return new TNameRecord(recordId, formula, options, name, shortcut,
                ParseOptions(options) ? 0 : -1, null, null, null, null, null);
        }

        private bool ParseOptions(int options)
        {
            return (options & 32) != 0;
        }

        private byte[] AddConstant(byte[] data, int offset, Encoding encoding)
        {
            byte[] argument = PopBlock(data, offset + 1, data[offset], 6 + 16, 14 + 6, encoding, 2, false);

            Array.Copy(data, argument, 6);
            Array.Copy(data, 7, argument, 6, 9);

            return argument;
        }

        private byte[] TryFindParent(byte[] data, int offset, Encoding encoding, int version)
        {
            byte[] argument = PopBlock(data, 2 + offset, FlexCel.Core.ByteArrayConverter.GetUInt16(data, offset), 6 + 16, 14 + 6, encoding, version, false);
            Array.Copy(data, argument, 16);

            return argument;
        }

        private byte[] AddChunk(byte[] data, int offset, Encoding encoding)
        {
            byte[] argument = PopBlock(data, offset + 1, data[offset], 4 + 10, 8 + 4, encoding, 2, false);
            Array.Copy(data, argument, 7);

            return argument;
        }

        private byte[] DeleteNode(byte[] data, int offset, Encoding encoding, int version)
        {
            byte[] argument = PopBlock(data, 2 + offset, FlexCel.Core.ByteArrayConverter.GetUInt16(data, offset), 4 + 10, 8 + 4, encoding, version, false);
            Array.Copy(data, argument, 8);

            return argument;
        }

        private byte[] PopBlock(byte[] data, int start, int length, int headerSize, int lengthPosition, Encoding encoding, int version, bool inName)
        {
            SparkleSetup builder = new SparkleSetup();
            builder.StepRange(data, start, start + length, this.First, this.RegistryUrlKey, TRecordLayout.StringUpper, encoding, version, inName);
            int size = builder.TotalLength;
            byte[] array = new byte[headerSize + size];
            builder.AddAfterStop(array, headerSize);
            int tokenLength = size - builder.TailLength;
            FlexCel.Core.ByteArrayConverter.SetUInt16(array, lengthPosition, tokenLength);
            return array;
        }

        private byte[] ToString2(byte[] data)
        {
            byte[] array = new byte[checked(data.Length - 1)];
            Array.Copy(data, 0, array, 0, 6);
            Array.Copy(data, 6 + 1, array, 6, checked(data.Length - (6 + 1)));
            return array;
        }


        private void SetupPut(OptionsRoute route, byte[] data)
        {
            if (route == null)
            {
                return;
            }
            route.Orbital = FlexCel.Core.ByteArrayConverter.GetUInt16(data, 2);
            route.Captures = FlexCel.Core.ByteArrayConverter.GetUInt16(data, 4);
            if (GroupDecrease != null)
            {
                route.Captures = GroupDecrease.OnSourceEvent(route.Captures);
            }
        }


        private void MediaDirective(OptionsRoute route, byte[] data)
        {
            if (route == null)
            {
                return;
            }
            route.Orbital = FlexCel.Core.ByteArrayConverter.GetUInt16(data, 2);
            int format = data[4] & 63;
            if (AllBundles > 0 && format == 63)
            {
                route.Captures = AllBundles + 2;
            }
            else
            {
                route.Captures = format + 2;
            }
            if (GroupDecrease != null)
            {
                route.Captures = GroupDecrease.OnSourceEvent(route.Captures);
            }
        }

        private void EncodeTypeName(byte[] data)
        {
            if (SizeBuf)
            {
                return;
            }
            int codePage = FlexCel.Core.ByteArrayConverter.GetUInt16(data, 0);

            switch (codePage)
            {
                case 1200:
                    NumLoBounds = Encoding.Unicode;
                    break;
                case 367:
                    NumLoBounds = EncodingHelper.ASCII;
                    break;
                case 32768:
                    NumLoBounds = EncodingHelper.GetEncoding(10000);
                    break;
                case 32769:
                    NumLoBounds = EncodingHelper.GetEncoding(1252);
                    break;
                default:
                    NumLoBounds = EncodingHelper.GetEncoding(codePage);
                    break;
            }

        }
    }
}
