/*
 * Models a formula node made of a main formula (Title, from the base class), two optional extra
 * formulas (REGION and ClearAllData) and an optional HttpCompleted value. ResolveValue writes
 * these parts in a fixed order, and GetHosting must count the same parts so that sizes match what
 * is written. Every reference-editing override first calls the base, then applies the same
 * operation to whichever extra formulas are non-null. The two static factories build nodes of kind
 * RestfulService.RedLevels and fill in the length prefix up front.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Located in a token array
    /// </summary>
    internal class VBTokenNode : FooDto
    {
        /// <summary>
        /// Either extra formula may be null; every member checks for null before using it, and a
        /// null formula adds nothing to the size or the stream.
        /// </summary>
        private readonly ResponseTypes REGION;
        private readonly ResponseTypes ClearAllData;
        private readonly HttpCompleted NewBsonDouble;

        /// <summary>
        /// True only when Title has exactly one token and that token is a CastExpression or a
        /// NullableValues; a null Title, a null token list, or a list of 0 or 2+ tokens gives
        /// false.
        /// </summary>
        public bool IsSingleExternalFunction
        {
            get
            {
                if (Title == null || Title.Tokens==null || Title.Tokens.MovedItems != 1) return false;

                return Title.Tokens.FillFromStatic(0) is CastExpression || Title.Tokens.FillFromStatic(0) is NullableValues;
            }
        }

        /// <summary>
        /// The byte arrays go to the base as FSignaler and QuotedString; the extra formulas and the
        /// HttpCompleted value are stored here unchanged.
        /// </summary>
        public VBTokenNode(RestfulService aDefaultTokenType, ResponseTypes aFoo, ResponseTypes rgref, ResponseTypes aRef3d, byte[] fSignaler, byte[] fQuotedString, HttpCompleted rgcb):
             base(aDefaultTokenType, aFoo, fSignaler, fQuotedString)
        {
            REGION = rgref;
            ClearAllData = aRef3d;
            NewBsonDouble = rgcb;
        }

        internal HttpCompleted DefineDocument()
        {
            return NewBsonDouble;
        }

        /// <summary>
        /// Output order is the type value, FSignaler, Title, QuotedString, REGION, then
        /// ClearAllData; GetHosting adds up the same pieces, so changing one requires changing the
        /// other.
        /// </summary>
        internal override void ResolveValue(IXlsStreamWriter stream, TSaveData nc, int options)
        {
            stream.ExpandNodes((ushort)Variant11);
            // Runs before FSignaler is written so its length prefix reflects the current formula
            // sizes rather than stale ones.
            FetchOptions(options);

            if (FSignaler != null) stream.CreatePush(FSignaler, FSignaler.Length);
            Title.Quoted2(stream, nc);
            
            if (QuotedString != null) stream.CreatePush(QuotedString, QuotedString.Length);
            if (REGION != null) REGION.Quoted2(stream, nc);
            if (ClearAllData != null) ClearAllData.Quoted2(stream, nc);
        }

        internal override int GetHosting()
        {
            int sigLen = FSignaler == null ? 0 : FSignaler.Length;
            int quotedStringLen = QuotedString == null ? 0 : QuotedString.Length;

            // The constant 2 covers the ushort written first in ResolveValue. For example, a
            // 2-byte FSignaler, a 12-byte QuotedString, a 10-byte Title and no extras give
            // 2+2+12+10 = 26.
            int result = 2 + sigLen + quotedStringLen + Title.BlobSizeHeader();
            if (REGION != null) result += REGION.BlobSizeHeader();
            if (ClearAllData != null) result += ClearAllData.BlobSizeHeader();

            return result;
        }

        internal override TcpSendService NotFullLine() 
        {
            // Builds an independent node: each formula goes through ExampleWith, each byte array
            // through OnCaretEvent, and the HttpCompleted value through EntrySet.
            ResponseTypes newRgref = REGION == null? null : REGION.ExampleWith();
            ResponseTypes newRef3d = ClearAllData == null? null : ClearAllData.ExampleWith();
            return new VBTokenNode(Variant11, Title.ExampleWith(), newRgref, newRef3d,
                 TcpSendService.OnCaretEvent(FSignaler), TcpSendService.OnCaretEvent(QuotedString), EntrySet());
        }

        private HttpCompleted EntrySet()
        {
            if (NewBsonDouble==null) return null;

            return NewBsonDouble.DoneRecovering();
        }

        /// <summary>
        /// Returns true as soon as the base or either extra formula reports a match, so later
        /// formulas are not checked.
        /// </summary>
        internal override bool Stringify()
        {
            if (base.Stringify()) return true;
            if (REGION != null && PixelateEffect.GetTranslation(REGION.Tokens, false)) return true;
            if (ClearAllData != null && PixelateEffect.GetTranslation(ClearAllData.Tokens, false)) return true;

            return false;
        }

        internal override void TaggedError(int rowMove, int colMove, TCopyContext shDestination)
        {
            base.TaggedError(rowMove, colMove, shDestination);
            // The range (0,0,-1,-1) is passed with the row and column moves in the later argument
            // pair and zeros in the earlier pair; ParseFile uses the reverse placement.
            if (REGION != null) PixelateEffect.AddAcceptType(REGION.Tokens, new TXlsCellRange(0, 0, -1, -1), -1, -1, 0, 0, rowMove, colMove, shDestination, true, null);
            if (ClearAllData != null) PixelateEffect.AddAcceptType(ClearAllData.Tokens, new TXlsCellRange(0, 0, -1, -1), -1, -1, 0, 0, rowMove, colMove, shDestination, true, null);
        }
        internal override void ParseFile(TXlsCellRange range, int rowMove, int colMove, TCopyContext shDestination)
        {
            base.ParseFile(range, rowMove, colMove, shDestination);
            if (REGION != null) PixelateEffect.AddAcceptType(REGION.Tokens, range, -1, -1, rowMove, colMove, 0, 0, shDestination, true, null);
            if (ClearAllData != null) PixelateEffect.AddAcceptType(ClearAllData.Tokens, range, -1, -1, rowMove, colMove, 0, 0, shDestination, true, null);
        }

        internal override void RunBottles(TXlsCellRange range, int row, int col, TCopyContext shDestination)
        {
            base.RunBottles(range, row, col, shDestination);
            if (REGION != null) PixelateEffect.ShiftLeftTest(REGION.Tokens, range, -1, -1, row, col, shDestination, null);
            if (ClearAllData != null) PixelateEffect.ShiftLeftTest(ClearAllData.Tokens, range, -1, -1, row, col, shDestination, null);
        }
        
        internal override void HasNewUrl(string sheetOld, string sheetNew)
        {
            base.HasNewUrl(sheetOld, sheetNew);
            if (REGION != null) REGION.Tokens.RemoveTail(sheetOld, sheetNew);
            if (ClearAllData != null) ClearAllData.Tokens.RemoveTail(sheetOld, sheetNew);
        }
        internal override void TestAscending2(TCopyContext range)
        {
            base.TestAscending2(range);
            if (REGION != null) PixelateEffect.SetBoundary(REGION.Tokens, range);
            if (ClearAllData != null) PixelateEffect.SetBoundary(ClearAllData.Tokens, range);
        }

        internal override void RemoveChunks(TNameUsageMap bb)
        {
            base.RemoveChunks(bb);
            if (REGION != null) PixelateEffect.ConvertAlias(REGION.Tokens, bb);
            if (ClearAllData != null) PixelateEffect.ConvertAlias(ClearAllData.Tokens, bb);
        }

        /// <summary>
        /// Returns null when REGION is missing or has no tokens; otherwise REGION resolves the
        /// address against the workbook.
        /// </summary>
        internal override TCellAddress FindWord1(ExcelFile xls)
        {
            if (REGION == null || REGION.Tokens.MovedItems == 0) return null;
            
            return REGION.InsertRecords(xls);            
        }

        internal override TCellAddressRange OnErrorMethod(ExcelFile xls)
        {
            // A lone external-function token in Title takes priority over ClearAllData, as the
            // inline comment describes.
            if (IsSingleExternalFunction)
            {
                if (Title == null) return null;
                return Title.TestAddSet(xls); //It is a single call to a : defined function that has a reference to another sheet. (ie=sheet1:sheet3!A1) 
            }

            if (ClearAllData == null || ClearAllData.Tokens.MovedItems == 0) return null;

            return ClearAllData.TestAddSet(xls);            
        }

        internal TParsedTokenList JObjectMethods()
        {
            if (REGION == null) return null;

            return REGION.Tokens;
        }

        internal TParsedTokenList HandleSubCount()
        {
            if (ClearAllData == null) return null;

            return ClearAllData.Tokens;
        }

        /// <summary>
        /// Does nothing when REGION is null, so a node created without it cannot gain one through
        /// this call.
        /// </summary>
        internal void CommandMode1(TParsedTokenList l)
        {
            if (REGION != null) REGION.CombineRights(l);
        }

        internal void Generate(TParsedTokenList l)
        {
            if (ClearAllData != null) ClearAllData.CombineRights(l);
        }

        /// <summary>
        /// Stores the byte count that follows the prefix in the first two bytes of FSignaler: Title
        /// size plus the extras plus QuotedString length. For example, a 10-byte Title, no extras
        /// and a 12-byte QuotedString give 22.
        /// </summary>
        protected override void FetchOptions(int offset)
        {
            int len = 0;
            if (REGION != null) len += REGION.BlobSizeHeader();
            if (ClearAllData != null) len += ClearAllData.BlobSizeHeader();
            
            FlexCel.Core.ByteArrayConverter.SetUInt16(FSignaler, 0, Title.BlobSizeHeader() + len + QuotedString.Length);
            
        }

        /// <summary>
        /// globalName chooses which extra formula receives the new list: ClearAllData when true,
        /// REGION when false.
        /// </summary>
        internal void ReadEventAsync(bool globalName)
        {
            TParsedTokenList tracer = new TParsedTokenList(ValidateResult.GetStringIndex<IsTypeFunction>());

            if (globalName)
                Generate(tracer);
            else
                CommandMode1(tracer);
        }

        /// <summary>
        /// The string block is laid out as byte 0 = 3, byte 1 = length, and the characters starting
        /// at offset 3, padded to an even size. For example, length 4 gives 3+4 = 7, which is
        /// rounded up to 8. Lengths above 255 throw because the length must fit in byte 1. When the
        /// string is null or empty, the formula carries no extra record.
        /// </summary>
        internal static TcpSendService ConvertToUInt(string stringConstant, HttpCompleted rpnOverflow, ResponseTypes flags, ResponseTypes rgce)
        {
            byte[] extensionRecord = null;
            if (!String.IsNullOrEmpty(stringConstant))
            {
                ObjectWriter binStream = new ObjectWriter(TStringLengthType.OneByte, stringConstant, null, false);
                int len = binStream.OpenReadAsync();

                if (len > 255) XlsMessages.ThrowException(XlsErr.ErrInternal);

                int blockSize = 3 + len;
                if (blockSize%2 != 0) blockSize++;

                extensionRecord = new byte[blockSize];
                binStream.ReadCustomMod(extensionRecord, 3, false); //We don´t need to encode this string, it is ASCII only.
                extensionRecord[0] = 3;
                extensionRecord[1] = (byte)len;
            }


            ResponseTypes fmla = new ResponseTypes(new TParsedTokenList(new IsTypeFunction[] { new BusyLock(0, 0) }), extensionRecord);

            // The 2-byte array becomes FSignaler and the 12-byte array becomes QuotedString in the
            // constructor, so the prefix counts the formula size plus those 12 bytes, which
            // matches FetchOptions when there are no extras.
            byte[] newSignaler = new byte[12];
            byte[] newQuotedStrinq = new byte[2];
            FlexCel.Core.ByteArrayConverter.SetUInt16(newQuotedStrinq, 0, fmla.BlobSizeHeader() + newSignaler.Length);
            return new VBTokenNode(RestfulService.RedLevels, fmla, flags, rgce, newQuotedStrinq, newSignaler, rpnOverflow);
        }

        internal static TcpSendService EndOfLine2(ResponseTypes fmla)
        {
            // This produces a node with no extra formulas and no HttpCompleted value; its length
            // prefix counts only fmla and this record.
            byte[] extensionRecord = ValidateResult.GetStringIndex<byte>();         
            byte[] newQuotedStrinq = new byte[2];
            FlexCel.Core.ByteArrayConverter.SetUInt16(newQuotedStrinq, 0, fmla.BlobSizeHeader() + extensionRecord.Length);
            
            return new VBTokenNode(RestfulService.RedLevels, fmla, null, null, newQuotedStrinq, extensionRecord, null);
        }
    }
}
