/*
 * Converts a stream of compact, token-prefixed records into record objects and passes them to
 * Asset2. TestToList checks the first five bytes and keeps them as a lookahead. WriteItems turns a
 * one-byte token into a payload length and a record id through EmitContainer and AsInLastLine, and
 * BindGroupBy then fetches that payload, decoding it through PrefixLength.SubDelimeters when that
 * is set. FindMembers and OnScrollChange dispatch on the id, and each ends with Example2, which
 * loads the next header or synthesizes id 0x0A once the tracked offset reaches the stream length.
 * The mode in InsertUtil, chosen by the first 0x0801 record, picks one-byte or two-byte strings
 * and shifts several payload offsets.
 */
#region Using directives

using System;
using System.IO;
using System.Text;
using FlexCel.Core;
using System.Security.Permissions;

#endregion

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Per-record state (lookahead, token, length, mode, offset) lives in the fields below and in
    /// XmlObject, so one instance must be driven through the stream in order.
    /// </summary>
    internal class TiltBehavior : DHParameters
    {
        /// <summary>
        /// Source of every payload, trailing string and tail; all requests for bytes go through
        /// ParseNullText.
        /// </summary>
        [Borrower]
        private readonly Stream NodeLength;
        /// <summary>
        /// Starts at its default 0 and is chosen in FindMembers while still 0. FunctionTypes means
        /// one byte per string char and shifted offsets; Adjustments means two bytes per char and
        /// larger lengths for three tokens.
        /// </summary>
        private Reversible InsertUtil;
        [Borrower]
        private readonly NoRootModule DownFilename;
        /// <summary>
        /// Serial given to each 0x041E record, starting at 233 and incremented after each use.
        /// </summary>
        private int NewNode;
        [Borrower]
        private readonly ExcelFile LocalSettings;
        /// <summary>
        /// Five-byte lookahead from TestToList; while non-null, WriteItems takes the token from
        /// byte 0 and BindGroupBy the payload from byte 1 on, after which it is cleared.
        /// </summary>
        private byte[] ColonRole;
        /// <summary>
        /// Stream length captured once in the constructor; KeyToken does not see bytes appended
        /// later.
        /// </summary>
        private readonly long FnDo2;
        /// <summary>
        /// Offset kept alongside the stream: set from Position at construction and by
        /// PublishByType, and advanced by ParseNullText.
        /// </summary>
        private long HashEquivKey;
        [Borrower]
        private readonly UniquePolicy PathName;
        [Borrower]
        private readonly HttpCompleted SegCod;
        /// <summary>
        /// Passed with every value that TestEq1 maps through ActionToken.AuthCodePrompt.
        /// </summary>
        private readonly int LeaseLost;

        /// <summary>
        /// Takes the BIFF version and JobTitle for the base from OtherId, and snapshots the
        /// stream's Length and Position, so reading starts wherever the stream stands now.
        /// </summary>
        internal TiltBehavior(Stream EmptyMember, NoRootModule MappedType, QnAMakerDialog Threads, Histogram RotateCW, IFlexCelFontList IsWrapper,
            UniquePolicy ExpiresColumn, HttpCompleted RightMost, ExcelFile OtherId, ActionToken Strict, int Street, ViewModel3 GroupKeyword, TheBuildMethod QueueId, MongoIndex TestDatabase):
		base(RotateCW, IsWrapper, Threads, OtherId.XlsBiffVersion, Strict, GroupKeyword, QueueId, OtherId.JobTitle, TestDatabase )
		{
            NodeLength = EmptyMember;
            DownFilename = MappedType;
            NewNode = 233;
            LocalSettings = OtherId;
            PathName = ExpiresColumn;
            SegCod = RightMost;
            FnDo2 = NodeLength.Length;
            HashEquivKey = NodeLength.Position;
            LeaseLost = Street;

		}

        /// <summary>
        /// The stream is repositioned and HashEquivKey follows it.
        /// </summary>
        internal override void PublishByType(int MergeLayerDown, MongoIndex AssemblyList)
        {
            // Moves both the stream and HashEquivKey to the offset stored for entry
            // MergeLayerDown, keeping KeyToken consistent with the real position.
            long TotalBatchLines = AssemblyList.Intent.CreateDirs[MergeLayerDown].IsAssetFile();
            NodeLength.Seek(TotalBatchLines, SeekOrigin.Begin);
            HashEquivKey = TotalBatchLines;
        }

        /// <summary>
        /// True once the tracked offset reaches the captured length; for a 100-byte stream that
        /// happens after 100 bytes have been requested. Example2 uses it to end the sequence.
        /// </summary>
        internal override bool KeyToken
        {
            get
            {
                return HashEquivKey >= FnDo2;
            }
        }

        public override Assign IsCompiling
        {
            get
            {
                return Assign.Alias;
            }
        }

        /// <summary>
        /// Advances HashEquivKey by the requested count after the Sh.Read call, so the tracked
        /// offset grows exactly as much as each caller asks.
        /// </summary>
        private void ParseNullText(Stream FontWeight, byte[] RegexValidator, int CompleteCalled, int ReadWindow)
        {
            FlexCel.Core.Sh.Read(FontWeight, RegexValidator, CompleteCalled, ReadWindow);
            HashEquivKey += ReadWindow;
        }

        /// <summary>
        /// Byte 0 must be 9, the value at offset 1 one of 0x09, 0x10F or 0x10E, and the value at
        /// offset 3 equal to 5. ColonRole keeps the new buffer whether the check passes or not, so
        /// the next WriteItems and BindGroupBy draw on it.
        /// </summary>
        internal bool TestToList()
        {
            ColonRole = new byte[5];
            // With fewer than five bytes left, returns false before requesting any, leaving
            // ColonRole as five zero bytes.
            if (NodeLength.Length - NodeLength.Position < ColonRole.Length) return false;
            ParseNullText(NodeLength, ColonRole, 0, ColonRole.Length);
            if (ColonRole[0] != 9) return false; //sxaxis;
            // These are the values FindMembers maps to a mode: BindGroupBy copies from ColonRole
            // index 1, so this value lands at payload offset 0.
            switch (MergeResult.RunAndWait(ColonRole, 1))
            {
                case 0x09:
                case 0x10F:
                case 0x10E:
                    break;
                default:
                    return false;
            }

            if (MergeResult.RunAndWait(ColonRole, 3) != 5) return false; //az;
            return true;
        }


        /// <summary>
        /// Loads the next record header: a token byte goes into AccessorFirst[0] with [1] zeroed,
        /// then the token becomes a payload length in WasDisposed and a record id in MenuCategory.
        /// </summary>
        internal override void WriteItems()
        {
            if (ColonRole != null) //A little tricky: in the xl OBJECT record, there are normally zero padding bytes at the end. (up to a 4 multiple). But this seems to be true even when it has an ftNts. 
            {                      //So we need to swap the two first bytes from our ftNts. And we pass 0.
                XmlObject.AccessorFirst[0] = ColonRole[0];
                XmlObject.AccessorFirst[1] = 0;
            }
            else //We grab the 2 first bytes, no padding is added at the end. (The padding will appear after the OBJECT record has been processed).
            {
                ParseNullText(NodeLength, XmlObject.AccessorFirst, 0, 1);
                XmlObject.AccessorFirst[1] = 0;
            }

            // The length lookup must come first, because the next line overwrites MenuCategory
            // with the mapped id. Three tokens have mode-dependent lengths, so InsertUtil should
            // be chosen before they appear.
            XmlObject.WasDisposed = EmitContainer((CookieInfo)XmlObject.MenuCategory, this.InsertUtil);
            XmlObject.MenuCategory = (int)AsInLastLine((CookieInfo) XmlObject.MenuCategory);
        }

        internal NoRootModule IndentBlocks
        {
            get
            {
                return DownFilename;
            }
        }

        /// <summary>
        /// Unsupported entry points: VisitConstant and SetTop raise ErrExcelInvalid, ToQueryString
        /// and GetMeanColor ErrInternal, and MediaBubbling1 ErrPxlIsInvalid.
        /// </summary>
        internal override void VisitConstant(MediaFixture ConnectTimeout, ref int HasNestedTypes)
        {
            XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
        }

        internal override void SetTop()
        {
            XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
        }

        internal override ToplevelBlock ToQueryString()
        {
            XlsMessages.ThrowException(XlsErr.ErrInternal);
            return null;
        }

        /// <summary>
        /// Handles the leading record. It builds a HostLogger and may fix the mode only for id
        /// 0x0801, and returns null for any other id. In every case it then loads the next header
        /// and reports the id to Asset2.
        /// </summary>
        internal override HostLogger FindMembers()
        {
            int ProdId;
            byte[] LocalValue;
            BindGroupBy(null, out ProdId, out LocalValue);

            HostLogger NewObj = null;
            if (ProdId == 0x0801)
            {
                NewObj = new HostLogger(0x801, BuildResults(LocalValue), null);
                // Payload value 0x09 selects FunctionTypes, 0x10F or 0x10E selects Adjustments,
                // and anything else raises ErrPxlIsInvalid.
                if (this.InsertUtil == 0)
                {
                    switch (MergeResult.RunAndWait(LocalValue, 0))
                    {
                        case 0x09:
                            this.InsertUtil = Reversible.FunctionTypes;
                            break;
                        case 0x10F:
                            this.InsertUtil = Reversible.Adjustments;
                            break;
                        case 0x10E:
                            this.InsertUtil = Reversible.Adjustments;
                            break;
                        default:
                            XlsMessages.ThrowException(XlsErr.ErrPxlIsInvalid);
                            break;
                    }
                }
            }
            // Advances before returning so the next call sees the following record.
            Example2();
            Asset2.AddMembers(ProdId);
            return NewObj;

        }

        internal override SetUpFixture GetMeanColor()
        {
            XlsMessages.ThrowException(XlsErr.ErrInternal);
            return null;
        }
        
        /// <summary>
        /// Reads the current record into Param1, which may be null, and converts the payload for
        /// Asset2 according to its id. Several helpers request more bytes past the payload, so they
        /// must finish before Example2 loads the next header. Unknown ids raise ErrPxlIsInvalid.
        /// </summary>
        internal override void OnScrollChange(LightenBlendOp Param1, bool BigNumber)
        {
            int ProdId;
            byte[] LocalValue;
            BindGroupBy(Param1, out ProdId, out LocalValue);
            switch (ProdId)
            {
                // Example2 also produces id 0x0A at end of stream, with an empty payload;
                // BigNumber picks which Asset2 method receives it.
                case 0x000A:
                    OpenQasmDriver NewObj = new OpenQasmDriver(ProdId, DeleteFromSEL(LocalValue), (TFormulaChain)null);
                    if (BigNumber)
                        Asset2.FreeCachedData(NewObj);
                    else
                        Asset2.SkipEOL(NewObj);
                    break;
                // AreAssignable fills Param1 from the payload before EmitCleanup requests its
                // trailing bytes from the stream.
                case 0x0006:
                    AreAssignable(Param1, LocalValue);
                    Asset2.InAnyState(Param1, StatusForDto.ItemEqual2(Launched, EmitCleanup(LocalValue), StringField));
                    break;
                case 0x85:
                    Asset2.HasBookmark(new DirtyFlagMap(0, 0, ChangeLinePart(LocalValue)));
                    break;
                case 0x201:
                    AreAssignable(Param1, LocalValue);
                    Asset2.MergeOrigins(Param1, PingProcessor.Upgrading);
                    break;
                case 0x205:
                    AreAssignable(Param1, LocalValue);
                    Asset2.MergeOrigins(Param1, new ColorFixture(LocalValue[5], LocalValue[6]));
                    break;
                case 0x203:
                    AreAssignable(Param1, LocalValue);
                    Asset2.MergeOrigins(Param1, new ViewController(BitConverter.ToDouble(LocalValue, 5)));
                    break;
                case 0x207:
                    // The string length is byte 0 in FunctionTypes mode and the value at offset 0
                    // otherwise; ForOutput requests the characters themselves from the stream.
                    if (this.InsertUtil == Reversible.FunctionTypes)
                        Asset2.AddPolicies(Param1, new FlexCel.Core.AcmeResponse(this.ForOutput(LocalValue[0])));
                    else
                        Asset2.AddPolicies(Param1, new FlexCel.Core.AcmeResponse(this.ForOutput(MergeResult.RunAndWait(LocalValue, 0))));
                    break;
                case 0x00E0:
                    Asset2.GetBaseMethod(new FlexCel.Core.ProjectsSample(0x00E0, Disassemble(LocalValue), this.PathName, this.SegCod, (ActionToken)null));
                    // Invite counts each 0xE0 record handled.
                    Invite++;
                    break;
                case 0x0031:
                    Asset2.TestClassMap(new SystemMetadata(0x31, FromBgr(LocalValue), (Encoding)null));
                    break;
                case 0x041E:
                    // Each 0x041E record consumes one NewNode serial: the first gets 233, the next
                    // 234.
                    Asset2.ResetOptions(new EventResult(this.ForOutput(LocalValue[0]), this.NewNode++, this.LocalSettings.RecoveryMode, this.LocalSettings.ActiveFileName));
                    break;

                case 0x0204:
                    AreAssignable(Param1, LocalValue);
                    Asset2.MergeOrigins(Param1, UpdateBuilder.GetUriString(this.ForOutput(MergeResult.RunAndWait(LocalValue, 5)), null));
                    break;

                case 0x208:
                    Asset2.AsInt32(Param1, new DockContainer(GetContents(LocalValue), (ActionToken)null));
                    break;
                case 0x0018:
                    Asset2.ReDraw(BuilderBase.NormalCurve(Launched, ProdId, IsInMemory(LocalValue), StringField));
                    break;
                case 0x003D:
                    TgaHeader NewObjOptional1 = new TgaHeader(0x3D, IsNullOrZero(LocalValue), (TFormulaChain)null);
                    if (BigNumber)
                        Asset2.WithOptions(NewObjOptional1);
                    else
                        Asset2.ResizeCanvas(NewObjOptional1);
                    break;
                case 0x023E:
                    Asset2.GetClass(new ObservedChange(ProdId, RoundTrip(LocalValue)));
                    break;
                case 0x41:
                    Asset2.WriteFlood(new ClassWithEnum(0x41, CastToString(LocalValue)));
                    break;

                case 0x001D:
                    Asset2.AssertSet(new ErrorUtilities(ProdId, DispatchCommit(LocalValue), null));
                    break;

                case 0x007D:
                    Asset2.TestUnique(new FlexCel.Core.EvalState(ProdId, TestTimeToLive(LocalValue), null, null));
                    break;

                case 0x0225:
                    Asset2.WithOverrides(new TwoController(ProdId, Logical2(LocalValue), (TFormulaChain)null));
                    break;
                case 0x55:
                    Asset2.VerifyMatch(RemoveConsole(LocalValue));
                    break;
                case 0x2F:
                    // Id 0x2F ends reading with ErrFileIsPasswordProtected instead of converting
                    // anything.
                    XlsMessages.ThrowException(XlsErr.ErrFileIsPasswordProtected);
                    break;
                case 0x42:
                    Asset2.LoadFileData(new CustomDateTime(ProdId, LocalValue, null));
                    break;
                case 0x8C:
                    Asset2.GetXsdType(new SYMTYPE(ProdId, LocalValue, null));
                    break;
                default:
                    XlsMessages.ThrowException(XlsErr.ErrPxlIsInvalid);
                    break;
            }
            Example2();
            Asset2.AddMembers(ProdId);
        }

        internal override SetUpFixture MediaBubbling1(LightenBlendOp AsBsonMaxKey)
        {
            XlsMessages.ThrowException(XlsErr.ErrPxlIsInvalid);
            return null;
        }

        /// <summary>
        /// Produces the current id and a payload of WasDisposed bytes, from the lookahead or the
        /// stream, decodes it when needed, and refreshes the fields of Language when it is given.
        /// </summary>
        private void BindGroupBy(LightenBlendOp Language, out int IsCool, out byte[] StartTag)
        {
            IsCool = XmlObject.MenuCategory;
            StartTag = new byte[XmlObject.WasDisposed];
            if (ColonRole != null)
            {
                // Starts at index 1 because byte 0 of the lookahead was the token, so the
                // lookahead supplies at most four payload bytes.
                Array.Copy(ColonRole, 1, StartTag, 0, StartTag.Length); //now we have removed an extra byte at the beginning. 
                ColonRole = null;
            }
            else
            {
                ParseNullText(NodeLength, StartTag, 0, StartTag.Length);
            }

            // Every id except 0x09 goes through TransformName when SubDelimeters is set, with the
            // start offset taken as stream position minus payload length: a 6-byte payload ending
            // at position 40 is passed 34.
            if (this.PrefixLength.SubDelimeters != null && IsCool != 0x09)
            {
                StartTag = this.PrefixLength.SubDelimeters.TransformName(StartTag, this.NodeLength.Position - StartTag.Length, 0, StartTag.Length, StartTag.Length);
            }

            if (Language != null)
            {
                // Takes the first two payload bytes, in machine byte order, only when the payload
                // is longer than two bytes; otherwise it is 0.
                if (StartTag.Length > 2)
                {
                    Language.HttpOnlyToken = BitConverter.ToUInt16(StartTag, 0);
                }
                else
                {
                    Language.HttpOnlyToken = 0;
                }
                Language.PriorityField = 0;
                Language.UsingScopes = 0;
            }
        }

        /// <summary>
        /// At end of stream it fakes id 0x0A with length 0 instead of reading; otherwise WriteItems
        /// reads the next token. Call it only after the current payload and all its trailing bytes
        /// are consumed.
        /// </summary>
        private void Example2()
        {
            if (KeyToken){ XmlObject.MenuCategory = 0x0a; XmlObject.WasDisposed = 0;}
            else WriteItems();
        }

        /// <summary>
        /// Does nothing for a null target; otherwise PriorityField gets payload byte 2 and
        /// UsingScopes the mapped value at offset 3.
        /// </summary>
        private void AreAssignable(LightenBlendOp UpdateMillis, byte[] StringA)
        {
            if (UpdateMillis == null) return;
            UpdateMillis.PriorityField = StringA[2];
            UpdateMillis.UsingScopes = this.GetFieldValue(StringA);
        }

        private int GetFieldValue(byte[] IsBackground)
        {
            return TestEq1(IsBackground, 3);
        }

        /// <summary>
        /// Maps the value at offset OriginalObject through ActionToken.AuthCodePrompt together with
        /// LeaseLost.
        /// </summary>
        private int TestEq1(byte[] LastKey, int OriginalObject)
        {
            return ActionToken.AuthCodePrompt(MergeResult.RunAndWait(LastKey, OriginalObject), LeaseLost);
        }

        /// <summary>
        /// Requests PreviousLevel chars from the stream past the payload. FunctionTypes mode uses
        /// one byte per char decoded as ASCII, and the other mode two bytes decoded as UTF-16
        /// little-endian, so 3 chars take 3 or 6 bytes.
        /// </summary>
        private string ForOutput(int PreviousLevel)
        {
            if (this.InsertUtil == Reversible.FunctionTypes)
            {
                byte[] K = new byte[PreviousLevel];
                ParseNullText(NodeLength, K, 0, K.Length);
                return EncodingHelper.ASCII.GetString(K, 0, K.Length);
            }
            else
            {
                byte[] K = new byte[PreviousLevel << 1];
                ParseNullText(NodeLength, K, 0, K.Length);
                return Encoding.Unicode.GetString(K, 0, K.Length);
            }
        }

        /// <summary>
        /// Adds 8 modulo 128, except that bytes above 127 become 0x40: 0 gives 8, 120 gives 0, 127
        /// gives 7, and 200 gives 0x40.
        /// </summary>
        private static byte FetchOptions(byte SentimentScore) 
        {
            if (SentimentScore > 127) return 0x40;
            return (byte)((SentimentScore + 8) & 127);
        }

        /// <summary>
        /// Fills IsSuccess from IsOnProvider to its end with stream bytes and runs FakeEndpoint
        /// over that tail with codepage 1252 and the current mode. It returns the unchanged header
        /// followed by the FakeEndpoint output, with that output's length l written at offset
        /// Highlight.
        /// </summary>
        private byte[] TestGreyscale(NoRootModule TiltFactor, Stream Invoked, byte[] IsSuccess, int IsOnProvider, int Highlight)
        {
            ParseNullText(Invoked, IsSuccess, IsOnProvider, IsSuccess.Length - IsOnProvider);

            FakeEndpoint F = new FakeEndpoint();
            F.TestHue(IsSuccess, IsOnProvider, IsSuccess.Length,
                TiltFactor, null, this.InsertUtil, EncodingHelper.GetEncoding(1252), 5, false);
            int l = F.IsShuttingDown;
            // The size follows the converted length, not the raw tail: a 22-byte header and an l
            // of 7 give 29 bytes.
            byte[] NewHeader = new byte[IsOnProvider + l];
            Array.Copy(IsSuccess, 0, NewHeader, 0, IsOnProvider);
            F.MergeTo2(NewHeader, IsOnProvider);
            MergeResult.EditColor(NewHeader, Highlight, l);
            return NewHeader;
        }

        /// <summary>
        /// Only bytes 2 and 3 come from the payload; the other fourteen are constants.
        /// </summary>
        private static byte[] BuildResults(byte[] ShowSpinner)
        {
            return new byte[] { 0x00, 0x06, ShowSpinner[2], ShowSpinner[3], 0xD3, 0x18, 0xCD, 0x07, 0x00, 0x00, 0x00, 0x00, 0x06, 0x03, 0x00, 0x00 };
        }

        /// <summary>
        /// Returns the same array unchanged.
        /// </summary>
        private static byte[] DeleteFromSEL(byte[] AInteger)
        {
            return AInteger;
        }
       
        /// <summary>
        /// Builds a 22-byte header plus D tail bytes, where D is the value at offset 14. Bytes 0..2
        /// are copied, the mapped offset-3 value goes to 4, source bytes 5..12 move to 6..13, and
        /// byte 13 masked with 0x5B goes to 14. With a D of 10 the buffer is 32 bytes.
        /// </summary>
        private byte[] EmitCleanup(byte[] SpaSwedish)
        {
            int DisplayBefore = MergeResult.RunAndWait(SpaSwedish, 14);
            byte[] Result = new byte[8 + 14 + DisplayBefore];
            Array.Copy(SpaSwedish, 0, Result, 0, 3);
            MergeResult.EditColor(Result, 4, GetFieldValue(SpaSwedish));
            Array.Copy(SpaSwedish, 5, Result, 6, 8);
            Result[14] = (byte)(SpaSwedish[13] & 0x5B);

            // The D tail bytes are requested from the stream and converted, and their new length
            // is stored at offset 20.
            Result = TestGreyscale(IndentBlocks, NodeLength, Result, 8 + 14, 20);

            return Result;
        }

        private string ChangeLinePart(byte[] LivePreview)
        {
            return ForOutput(LivePreview[1]);
        }

        /// <summary>
        /// The last payload byte is the length of a string requested from the stream after the
        /// payload. The string is serialized after a copy of the whole payload, and byte 4 of that
        /// copy is replaced through FetchOptions.
        /// </summary>
        private byte[] FromBgr(byte[] MessageOrdinal)
        {
            string Macro = ForOutput(MessageOrdinal[MessageOrdinal.Length - 1]);
            MemberProps PassedThrough = new MemberProps(ArrayQuantity.WelcomeMessage, Macro, (TRTFRun[])null, true);
            byte[] Result = new byte[MessageOrdinal.Length + PassedThrough.IsReplica() - 1];
            Array.Copy(MessageOrdinal, 0, Result, 0, MessageOrdinal.Length);

            MergeResult.EditColor(Result, 4, FetchOptions(MessageOrdinal[4]));
            PassedThrough.WarnException(Result, MessageOrdinal.Length, false);
            
            return Result;
        }


        /// <summary>
        /// Builds a fixed 20-byte block. In FunctionTypes mode the fields from offset 2 sit two
        /// bytes later (Shift), except byte 14 and bytes 16..19, which are read at fixed offsets.
        /// </summary>
        private byte[] Disassemble(byte[] DataTypeValue)
        {
            byte[] Result = new byte[8 + 12];
            Array.Copy(DataTypeValue, 0, Result, 0, 2); //Actual Text Position.

            int Shift = (this.InsertUtil == Reversible.FunctionTypes? 2: 0);
            int TextPositions = MergeResult.RunAndWait(DataTypeValue, 2 + Shift);
            MergeResult.EditColor(Result, 2, TextPositions); //Count of Text chars.


            Result[4] = 0x01; //No Selection.
            Result[9] = 0xFC; //End what appears to be unused data at the end. For this record we know it has 12 bytes.

            // The two-bit field in bits 4..5 is decremented modulo 4: 1 becomes 0, 2 becomes 1, 3
            // becomes 2, and 0 becomes 3. The low nibble is kept.
            byte halign = (byte)((((DataTypeValue[10 + Shift] >> 4) & 3) - 1) & 3);
            Result[6] = (byte)((DataTypeValue[10 + Shift] & 15) | (halign << 4));

            // For example, a source byte of 2 maps to 10, and with bit 7 set byte 18 becomes 0x8A.
            if (DataTypeValue[14] != 0xFF)
            {
                Result[17] = 0x04;
                Result[18] = (byte)(FetchOptions(DataTypeValue[14])| 0x80);
            }
            else
            {
                Result[18] = 0xC0;
            }

            Result[19] = 0x20;
            if (this.InsertUtil == Reversible.Adjustments)
            {
                // Each value packs two mapped bytes 7 bits apart: source bytes 0x01 and 0x02 give
                // (9 << 7) | 10 = 0x48A.
                MergeResult.EditColor(Result, 14, (FetchOptions(DataTypeValue[18]) << 7) | FetchOptions(DataTypeValue[16]));
                MergeResult.EditColor(Result, 12, (FetchOptions(DataTypeValue[19]) << 7) | FetchOptions(DataTypeValue[17]));
            }
            else   //biff5 does not have Font Heights...
            {
                // 0x2040 equals (0x40 << 7) | 0x40, the packing of two FetchOptions results for
                // bytes above 127.
                MergeResult.EditColor(Result, 14, 0x2040);
                MergeResult.EditColor(Result, 12, 0x2040);
            }


            // Four flag bits spread over bytes 10 and 11: 0x02 and 0x08 set 0x01 and 0x10 in byte
            // 10, while 0x01 and 0x04 set them in byte 11.
            if ((DataTypeValue[11 + Shift] & 0x02) != 0) { Result[10] |= 1; }
            if ((DataTypeValue[11 + Shift] & 0x08) != 0) { Result[10] |= 0x10; }
            if ((DataTypeValue[11 + Shift] & 0x01) != 0) { Result[11] |= 1; }
            if ((DataTypeValue[11 + Shift] & 0x04) != 0) { Result[11] |= 0x10; }
            

            return Result;
        }


        /// <summary>
        /// Builds a 20-byte block. Byte 12 becomes 0xC0, or 0xE0 when bit 0 of payload byte 4 is
        /// set, and the mapped offset-6 value goes to 14.
        /// </summary>
        private byte[] GetContents(byte[] MINUTES)
        {
            byte[] Result = new byte[8 + 12];
            Array.Copy(MINUTES, 0, Result, 0, 2); //Actual Text Position

            // FunctionTypes mode multiplies the value at offset 2 by 15 and truncates, so 20
            // becomes 300; the other mode copies the two bytes unchanged.
            if (this.InsertUtil == Reversible.FunctionTypes)    //rows.
                MergeResult.EditColor(Result, 6, (int)(MergeResult.RunAndWait(MINUTES, 2) * 15.0));
            else
                Array.Copy(MINUTES, 2, Result, 6, 2); //cols.

            Result[12] = 0xC0;
            if ((MINUTES[4] & 0x01) != 0) { Result[12] |= 0x60; }
            MergeResult.EditColor(Result, 14, this.TestEq1(MINUTES, 6));
            return Result;
        }

        /// <summary>
        /// Only payload bytes 2..3 are kept, at offsets 10..11; bytes 8, 16 and 17 get constants.
        /// </summary>
        private static byte[] IsNullOrZero(byte[] StartsWithAny)
        {
            byte[] Result = new byte[8 + 10];
            Array.Copy(StartsWithAny, 2, Result, 10, 2);
            Result[8] |= 56;
            Result[16] = 0x58;
            Result[17] = 0x02;
            return Result;
        }

        /// <summary>
        /// Copies the first three payload bytes to offsets 2..4; flags from bytes 3 and 4 apply
        /// only when the payload is longer than three bytes.
        /// </summary>
        private static byte[] RoundTrip(byte[] OnFailure)
        {
            byte[] Result = new byte[8 + 10];
            Array.Copy(OnFailure, 0, Result, 2, 3);
            if (OnFailure.Length > 3)
            {
                if ((OnFailure[3] & 0x08) != 0) { Result[0] |= 0x08; }
                if ((OnFailure[4] & 0x01) != 0) { Result[1] |= 0x01; }
            }
            // 0xB6 lacks bit 0x08, so a flag set above survives: with it, byte 0 becomes 0xBE.
            Result[0] |= 0xB6;
            Result[6] = 0x40;
            return Result;
        }

        /// <summary>
        /// Needs at least nine payload bytes; byte 9 stays zero.
        /// </summary>
        private static byte[] CastToString(byte[] PostProperty)
        {
            byte[] Result = new byte[10];
            Array.Copy(PostProperty, 0, Result, 0, 9);
            return Result;
        }

        /// <summary>
        /// Reorders payload bytes into 15: 6..7 go to 1..2, 8 to 3, 0..1 to 9..10, 3..4 to 11..12,
        /// 2 to 13 and 5 to 14. Constants go to bytes 0 and 7, and bytes 4..6 and 8 stay zero.
        /// </summary>
        private static byte[] DispatchCommit(byte[] IsSecondary)
        {
            byte[] Result = new byte[15];
            Result[0] = 0x03;
            Array.Copy(IsSecondary, 6, Result, 1, 2);
            Array.Copy(IsSecondary, 8, Result, 3, 1);
            Result[7] = 0x01;
            Array.Copy(IsSecondary, 0, Result, 9, 2);
            Array.Copy(IsSecondary, 3, Result, 11, 2);
            Array.Copy(IsSecondary, 2, Result, 13, 1);
            Array.Copy(IsSecondary, 5, Result, 14, 1);
            return Result;
        }

        /// <summary>
        /// FunctionTypes mode repeats payload bytes 0..1 at 0 and 2, converts the low 14 bits of
        /// the value at offset 2 into 4..5, and takes bit 6 of byte 3. The other mode copies six
        /// bytes and keeps bit 0 of byte 8.
        /// </summary>
        private byte[] TestTimeToLive(byte[] HashBitLength)
        {
            byte[] Result = new byte[12];
            if (this.InsertUtil == Reversible.FunctionTypes)
            {
                Array.Copy(HashBitLength, 0, Result, 0, 2); //Row
                Array.Copy(HashBitLength, 0, Result, 2, 2); //Row from
                Array.Copy(StopUsingMock(MergeResult.RunAndWait(HashBitLength, 2) & 0x3FFF), 0, Result, 4, 2);//col from
                MergeResult.EditColor(Result, 6, TestEq1(HashBitLength, 4));
                Result[8] = (byte)(((HashBitLength[3] & 0x40) >> 6)); //fPageBreakAnchor.
            }
            else
            {
                Array.Copy(HashBitLength, 0, Result, 0, 6); //Row - cols
                MergeResult.EditColor(Result, 6, TestEq1(HashBitLength, 6));
                Result[8] = (byte)(HashBitLength[8] & 1); //fPageBreakAnchor and other NxMode we don't use.
            }
            return Result;
        }

        /// <summary>
        /// FunctionTypes mode multiplies by ColMult of LocalSettings before narrowing to 16 bits,
        /// so products above 65535 wrap; BitConverter emits the bytes in machine order.
        /// </summary>
        private byte[] StopUsingMock(int DoFlowAnalysis)
        {
            if (this.InsertUtil == Reversible.FunctionTypes)
                return BitConverter.GetBytes((ushort)(DoFlowAnalysis * ExcelMetrics.ColMult(this.LocalSettings))); //col from converted to excel97.
            
            return BitConverter.GetBytes((ushort) DoFlowAnalysis);
        }
        
        private static byte[] RemoveConsole(byte[] DefaultCursor)
        {
            return new byte[] { DefaultCursor[3], 0 };
        }

        /// <summary>
        /// Bytes 2..3 keep their offsets, and byte 0 becomes 2 when bit 0 of payload byte 0 is set.
        /// </summary>
        private static byte[] Logical2(byte[] BirthDay)
        {
            byte[] Result = new byte[4];
            Array.Copy(BirthDay, 2, Result, 2, 2);
            if ((BirthDay[0] & 1) != 0) { Result[0] = 2; }
            return Result;
        }


        /// <summary>
        /// The char count is ElseToken[NetworkWrites]. FunctionTypes mode returns the bytes as
        /// read; the other mode reads two bytes per char, and Payload reports whether the wide form
        /// was kept.
        /// </summary>
        private byte[] OnPostScavenge(byte[] ElseToken, int NetworkWrites, out bool Payload)
        {
            Payload = false;
            if (this.InsertUtil == Reversible.FunctionTypes)
            {
                byte[] Data = new byte[ElseToken[NetworkWrites]];
                ParseNullText(NodeLength, Data, 0, Data.Length);
                return Data;
            }
            else
            {
                byte[] Resp = new byte[ElseToken[NetworkWrites] << 1];
                ParseNullText(NodeLength, Resp, 0, Resp.Length);

                //If any char has a nonzero highbyte, we keep it all, else we only keep the low bytes.
                for (int i = 0; i < ElseToken[NetworkWrites]; i++)
                {
                    // If every high byte is zero the string is narrowed, so 41 00 42 00 becomes 41
                    // 42 with Payload false; a single nonzero high byte keeps all four bytes.
                    if (Resp[(i << 1) + 1] != 0)
                    {
                        Payload = true;
                        break;
                    }
                }

                if (Payload)
                    return Resp;

                byte[] Data = new byte[ElseToken[NetworkWrites]];
                for (int i = 0; i < ElseToken[NetworkWrites]; i++)
                {
                    Data[i] = Resp[i << 1];
                }
                return Data;
            }
        }

        /// <summary>
        /// Lays out a 14-byte header, a flag at 14, the OnPostScavenge string at 15, then V stream
        /// bytes, where V is the value at Start+1 and Start is 2 in Adjustments mode. TestGreyscale
        /// converts the V tail and stores its length at offset 4.
        /// </summary>
        private byte[] IsInMemory(byte[] AllDay)
        {
            bool Kord;
            int Start = (this.InsertUtil == Reversible.Adjustments? 2: 0);
            int Offset = 14;
            byte[] Data = OnPostScavenge(AllDay, Start, out Kord);
            // A 3-byte string and a V of 10 give 14 + 3 + 10 + 1 = 28 bytes, the last 10 requested
            // from the stream.
            byte[] NewBytes = new byte[Offset + Data.Length + MergeResult.RunAndWait(AllDay, Start + 1) + 1];
            if (this.InsertUtil != Reversible.FunctionTypes)
                NewBytes[0] = (byte)(AllDay[0] & 1); //only biff8 has more data.

            Array.Copy(AllDay, Start, NewBytes, 3, 5);
            Array.Copy(AllDay, Start + 3, NewBytes, 8, 2);
            // A value of 0xFFFF at Start+3 clears bytes 6..9, undoing part of the copies above.
            if (MergeResult.RunAndWait(AllDay, Start + 3) == 0xFFFF)
                Array.Clear(NewBytes, 6, 4);
            if (Kord) NewBytes[14] = 1; //AppendNull

            Array.Copy(Data, 0, NewBytes, 15, Data.Length);
            NewBytes = TestGreyscale(IndentBlocks, NodeLength, NewBytes, 15 + Data.Length, 4);

            return NewBytes;
        }

        /// <summary>
        /// Payload length per token, read by BindGroupBy through WasDisposed. BuildinPeoples,
        /// AfterMapCount and Chunk0 take the larger value in Adjustments mode (9, 7, 5) and the
        /// smaller otherwise (6, 5, 3). Unknown tokens raise ErrPxlIsInvalidToken with their value.
        /// </summary>
        internal static int EmitContainer(CookieInfo IndexSizes, Reversible DisableCaches)
        {
            switch (IndexSizes)
            {
                case CookieInfo.Indexes:
                    return 5;
                case CookieInfo.OffThunk:
                    return 4;
                case CookieInfo.AcceptLanguage:
                    return 7;
                case CookieInfo.Committing:
                    return 2;
                case CookieInfo.BuildinPeoples:
                    if (DisableCaches == Reversible.Adjustments) return 9;
                    return 6;
                case CookieInfo.HtmlRe:
                    return 4;
                case CookieInfo.WitRefName:
                    return 6;
                case CookieInfo.NestedPrivate:
                    return 0;
                case CookieInfo.CacheResolver:
                    return 14;
                case CookieInfo.ElementTrie:
                    return 15;
                case CookieInfo.Cached:
                    return 1;
                case CookieInfo.OriginalEnd:
                    return 16;
                case CookieInfo.DockBarRight:
                    return 7;
                case CookieInfo.AfterMapCount:
                    if (DisableCaches == Reversible.Adjustments) return 7;
                    return 5;
                case CookieInfo.NamespaceName:
                    return 13;
                case CookieInfo.InstanceExpr:
                    return 9;
                case CookieInfo.Underlying:
                    return 8;
                case CookieInfo.XamlNamespace:
                    return 9;
                case CookieInfo.NFileSizeLow:
                    return 0x2;
                case CookieInfo.Subscribers:
                    return 0x04;
                case CookieInfo.Chunk0:
                    if (DisableCaches == Reversible.Adjustments)
                        return 5;
                    return 3;
                case CookieInfo.MinPageSize:
                    return 22;
                case CookieInfo.Ambcode:
                    return 2;
                case CookieInfo.SkydriveUpdate:
                    return 4;
                default:
                    XlsMessages.ThrowException(XlsErr.ErrPxlIsInvalidToken, (int)IndexSizes);
                    return -1;
            }
        }

        /// <summary>
        /// Record id per token, which WriteItems stores in MenuCategory for FindMembers and
        /// OnScrollChange to dispatch on. It covers the same tokens as EmitContainer, and unknown
        /// tokens raise ErrPxlIsInvalidToken.
        /// </summary>
        internal static TXlsRecordId AsInLastLine(CookieInfo MagicDate)
        {
            switch (MagicDate)
            {
                case CookieInfo.Indexes:
                    return TXlsRecordId.AutoContinue;
                case CookieInfo.OffThunk:
                    return TXlsRecordId.DeltaBackoff;
                case CookieInfo.AcceptLanguage:
                    return TXlsRecordId.InvalidClient;
                case CookieInfo.Committing:
                    return TXlsRecordId.StreamDeleter;
                case CookieInfo.BuildinPeoples:
                    return TXlsRecordId.FailedMessage;
                case CookieInfo.HtmlRe:
                    return TXlsRecordId.MajorVersion;
                case CookieInfo.WitRefName:
                    return TXlsRecordId.TaskId;
                case CookieInfo.NestedPrivate:
                    return TXlsRecordId.AssemblyLists;
                case CookieInfo.CacheResolver:
                    return TXlsRecordId.StaticMethods;
                case CookieInfo.ElementTrie:
                    return TXlsRecordId.Positions;
                case CookieInfo.Cached:
                    return TXlsRecordId.SymbolFile;
                case CookieInfo.OriginalEnd:
                    return TXlsRecordId.PassedCount;
                case CookieInfo.DockBarRight:
                    return TXlsRecordId.CModOpt;
                case CookieInfo.AfterMapCount:
                    return TXlsRecordId.ResultEmitter;
                case CookieInfo.NamespaceName:
                    return TXlsRecordId.ResultSet;
                case CookieInfo.InstanceExpr:
                    return TXlsRecordId.InstanceSeed;
                case CookieInfo.Underlying:
                    return TXlsRecordId.Oldest2;
                case CookieInfo.XamlNamespace:
                    return TXlsRecordId.OrgCollection;
                case CookieInfo.NFileSizeLow:
                    return TXlsRecordId.EnumVal;
                case CookieInfo.Subscribers:
                    return TXlsRecordId.EmailSubject;
                case CookieInfo.Chunk0:
                    return TXlsRecordId.NamedValue;
                case CookieInfo.MinPageSize:
                    return TXlsRecordId.CurrentAwaiter;
                case CookieInfo.Ambcode:
                    return TXlsRecordId.LoopLabelVar;
                case CookieInfo.SkydriveUpdate:
                    return TXlsRecordId.VnodeState;
                default:
                    XlsMessages.ThrowException(XlsErr.ErrPxlIsInvalidToken, (int)MagicDate);
                    return TXlsRecordId.AssemblyLists;
            }

        }

    }
}
