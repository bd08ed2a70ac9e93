/*
 * Builds a single-byte-encoded TrueType font for PDF output. NoCycle converts text to bytes and
 * tracks the lowest and highest byte produced. When FakeHost is set and the font is subset, it
 * also records each character's mapped index in a bit set that TestSet returns. CanCutOrCopy takes
 * numbers from xref on first use; the first one is later written as the FontDescriptor reference.
 * GetConvention writes the font dictionary with FirstChar, LastChar and a Widths array covering
 * that byte range, then passes those numbers to EvalHsl.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class FindAllByTask : TGsubTable
    {
        #region Private Members
        private bool FakeHost;
        private bool Unwrappers;

        /// <summary>
        /// Bit set of used character indexes, most significant bit first; the first byte starts as
        /// 128, so index 0 is always marked.
        /// </summary>
        private List<byte> StartPosition = new List<byte>();

        /// <summary>
        /// Lowest byte produced so far; -1 means no text has been converted yet.
        /// </summary>
        protected int D2sLookupX;
        /// <summary>
        /// Highest byte produced so far, starting at 0.
        /// </summary>
        protected int RTSpecialName;
        /// <summary>
        /// Zero or less until CanCutOrCopy first assigns it from xref.
        /// </summary>
        private int ReturnCode;
        private int ManyToOne;
        private int LockStatement;

        #endregion

        #region Overrides
        public FindAllByTask(TUIFont font, int tRPoints, bool tagListFont, TFontSubset testTableMapping, bool rawContentMessage,
			bool tagLookups, Constructor parentElements, TUIFontStyle topLevelAttributes, WrappingReader tableItem)
            : base(font, tRPoints, rawContentMessage, tagLookups, parentElements, topLevelAttributes, tableItem)
        {
            this.FakeHost = tagListFont;
            this.Unwrappers = testTableMapping == TFontSubset.Subset;
            this.D2sLookupX = -1;
            this.RTSpecialName = 0;
            this.StartPosition.Add(128);
        }

        private static string ReadXmlIdent()
        {
            return Subscriptions.FixupElement(TPdfToken.WinAnsiEncodingName);
        }

        private static string OneTimeCommand()
        {
            return Subscriptions.FixupElement(TPdfToken.TrueTypeName);
        }

        /// <summary>
        /// Writes one width per byte from the lowest to the highest used byte. For bytes 65 through
        /// 67 that is three entries, matching the FirstChar and LastChar values GetConvention
        /// writes.
        /// </summary>
        private void GetLines4(GoogleClient hdr)
        {
            ObjNameSym.MakePhoneCall(hdr, Subscriptions.FixupElement(TPdfToken.WidthsName) + " " + Subscriptions.FixupElement(TPdfToken.OpenArray));
            int first = D2sLookupX;
            // With no text converted the range collapses to byte 0 alone, the same clamp
            // GetConvention applies to FirstChar.
            if (first < 0) first = 0;
            for (int i = first; i <= RTSpecialName; i++)
            {
                int val = OrderDTO.IsEquals((byte)i);
                ObjNameSym.MakePhoneCall(hdr, StepDefinition.IsAjaxRequest(Math.Round(ChunkEndNumber.TestAndNull(ChunkEndNumber.ParseLong(val, false, LocalVars, VariableRefA)))));
            }
            ObjNameSym.MakePhoneCall(hdr, Subscriptions.FixupElement(TPdfToken.CloseArray));
        }

        internal override FileExtensions GetReport(JSONHelper xref, int indent, int renderFlags, bool multipleObjectStreams)
        {
            return ExpandMacro(xref, indent, renderFlags, multipleObjectStreams);
        }

        protected override byte[] NoCycle(string text, int start, int count)
        {
            byte[] retBytes = new byte[count];
            // Output index is i - start, so characters start to start + count - 1 fill the result
            // from position 0.
            for (int i = start; i < start + count; i++)
            {
                int c = text[i];
                byte transformedChar = OrderDTO.FixAllTypes(c);
                retBytes[i - start] = transformedChar;

                // For produced bytes 70 then 65, the low mark becomes 70 and then 65, and the high
                // mark stays 70.
                if (this.D2sLookupX < 0 || transformedChar < this.D2sLookupX) this.D2sLookupX = transformedChar;
                if (transformedChar > this.RTSpecialName) this.RTSpecialName = transformedChar;
                if (this.FakeHost && this.Unwrappers)
                {
                    int utfChar = MaxCacheSize.Requires(c);
                    GrabChunk(utfChar);
                }
            }
            return retBytes;
        }

        private void GrabChunk(int charIndex)
        {
            // For charIndex 10 this gives byte 1 and bit 2, so the mask is 1 << 5, or 0x20.
            int byteIdx = charIndex / 8;
            // Grows the list with zero bytes until byteIdx is a valid index.
            for (int i = this.StartPosition.Count; i <= byteIdx; i++)
                this.StartPosition.Add(0);

            int bitIdx = charIndex % 8;
            this.StartPosition[byteIdx] |= (byte)(1 << (7 - bitIdx)); //Big endian bit-numbering
        }

        public override double Keypad2(JSONHelper xref, bool indactorTimeout, int start, int count)
        {
            int[] limit = new int[count];
            // All entries stay false and are passed along unchanged.
            bool[] negative = new bool[count];
            for (int i = 0; i < count; i++)
                limit[i] = ChunkEndNumber.ParseLong(xref.SendingLock[start + i], true, LocalVars, VariableRefA);

            return ChunkEndNumber.IsCopyComplete(limit, indactorTimeout, negative);
        }

        public override void CanCutOrCopy(GoogleClient hdr, FailFastLogger xref)
        {
            base.CanCutOrCopy(hdr, xref);
            // The numbers are fetched only once, so later calls reuse the same references.
            if (ReturnCode <= 0)
            {
                ReturnCode = xref.ColumnName16();
                // The two extra numbers are taken only when the font is subset and FakeHost is
                // set.
                if (Unwrappers && FakeHost)
                {
                    ManyToOne = xref.ColumnName16();
                    LockStatement = xref.ColumnName16();
                }
            }
        }

        public override void GetConvention(GoogleClient hdr, FailFastLogger xref)
        {
            PersonForXml.Base64Encode(xref, hdr, GridFile);
            QueryBlock.KillCursor(hdr);
            QueryBlock.CalcMD5(hdr, TPdfToken.TypeName, TPdfToken.FontName);
            QueryBlock.TestPullQuery(hdr, TPdfToken.SubtypeName, OneTimeCommand());

            QueryBlock.TestPullQuery(hdr, TPdfToken.BaseFontName, SetScrollData(FakeHost, Unwrappers));
            // The Encoding entry is written only when VisitChoice returns false.
            if (!ChunkEndNumber.VisitChoice())
                QueryBlock.TestPullQuery(hdr, TPdfToken.EncodingName, ReadXmlIdent());

            long first = D2sLookupX;
            if (first < 0) first = 0;
            QueryBlock.TestPullQuery(hdr, TPdfToken.FirstCharName, StepDefinition.AddSecondary(first));
            QueryBlock.TestPullQuery(hdr, TPdfToken.LastCharName, StepDefinition.AddSecondary(RTSpecialName));
            QueryBlock.TestPullQuery(hdr, TPdfToken.FontDescriptorName, PersonForXml.MapAliases(ReturnCode));

            GetLines4(hdr);

            // The dictionary is closed before hdr.EnumProcesses and EvalHsl write anything
            // further.
            QueryBlock.AddPart(hdr);
            PersonForXml.IsOverridden(hdr);

            hdr.EnumProcesses(xref);

            EvalHsl(hdr, ReturnCode, ManyToOne, LockStatement, xref, FakeHost, Unwrappers);
        }

        public override byte[] TestSet()
        {
            // Pads the bit set to cover every index up to MaxCacheSize.IsComment(); if that
            // returned 255, the result would be 32 bytes.
            for (int i = this.StartPosition.Count; i <= MaxCacheSize.IsComment() / 8; i++)
                this.StartPosition.Add(0);

            return this.StartPosition.ToArray();
        }

        #endregion
    }
}
