/*
 * Holds sheet options read from, or written as, a body of 10 or 18 bytes. The body has a 16-bit
 * flag word, two 16-bit values and a color, and the longer form adds three more 16-bit values.
 * Most properties are bit views over the flag word exposed as Political. GetIdAsync writes the
 * fields in body order, and ResetContext writes a shorter layout to a BlobHeapBuffer. Setting
 * Phrase makes Political read back a reduced word.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class Richstatus: Shortie
    {
        /// <summary>
        /// LBrace is the record identifier, EqualityMask is the stored flag word, and OutputLock is
        /// the body length, 0x0A or 0x12.
        /// </summary>
        internal int LBrace;
        private int EqualityMask;
        internal int Filter1;
        internal int TaskOfT;
        private FlexCel.Core.TExcelColor Opportunities;
        internal int TimerDisabled;
        internal int IsSubscribed;
        internal int ContextKey;
        internal int OutputLock;
        internal bool Phrase;

        /// <summary>
        /// These are the only options the ServerTimeout setter lets through; other requested
        /// options are dropped.
        /// </summary>
        private const FlexCel.Core.TSheetOptions TableJoins =
            TSheetOptions.ShowFormulaText | TSheetOptions.ShowGridLines | TSheetOptions.ShowRowAndColumnHeaders |
            TSheetOptions.ZeroValues | TSheetOptions.AutomaticGridLineColors | TSheetOptions.RightToLeft |
            TSheetOptions.OutlineSymbols | TSheetOptions.PageBreakView;

        internal Richstatus(bool MaximumLength)
        {
            // A new record starts with flag word 0xB6 and color index 64. MaximumLength true
            // selects the 10-byte body, and false selects the 18-byte one.
            LBrace = 0x23E;
            Political = 0xB6;
            Opportunities = FlexCel.Core.TExcelColor.RenderOneToOne(64);

            if (MaximumLength)
            {
                OutputLock = 0x0A;
            }
            else
            {
                OutputLock = 0x12;
            }
        }

        internal Richstatus(int RawValue, byte[] Northing)
        {
            LBrace = RawValue;
            Political = FlexCel.Core.LittleEndian.GetUInt16(Northing, 0);
            Filter1 = FlexCel.Core.LittleEndian.GetUInt16(Northing, 2);
            TaskOfT = FlexCel.Core.LittleEndian.GetUInt16(Northing, 4);
            Opportunities = FlexCel.Core.TExcelColor.RenderOneToOne(FlexCel.Core.LittleEndian.GetUInt16(Northing, 6));
            // Only bodies longer than 10 bytes carry the three values at offsets 10, 12 and 14.
            if (Northing.Length > 10)
            {
                TimerDisabled = FlexCel.Core.LittleEndian.GetUInt16(Northing, 10);
                IsSubscribed = FlexCel.Core.LittleEndian.GetUInt16(Northing, 12);
                ContextKey = FlexCel.Core.LittleEndian.GetUInt16(Northing, 14);
            }

            OutputLock = Northing.Length;
            // Any length other than 10 or 18 raises an invalid-file error.
            if (OutputLock != 0x0A && OutputLock != 0x12) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);

        }

        internal override int Collation
        {
            get { return LBrace; }
        }

        #region IClonable Members
        protected override Shortie MovePrevious(MvxImageCache AccessorSecond)
        {
            Richstatus a = MemberwiseClone() as Richstatus;
            // The copy has bits 0x600 of its flag word cleared, while the original is left as it
            // was.
            a.IsUnsafe = false;
            return a;
        }
        #endregion

        internal int Political
        {
            get
            {
                // With Phrase set, reads give 0x10 plus only bit 0x200 of the stored word, so a
                // stored 0x2B6 reads as 0x210.
                if (Phrase)
                {
                    return 16 | ((EqualityMask) & 0x200);
                }

                return EqualityMask;
            }
            set { EqualityMask = value; }
        }

        internal TSheetOptions ServerTimeout
        {
            // The mask 0x8F7 picks the option bits. The setter keeps every other bit and replaces
            // the option bits with the allowed options.
            get { return (TSheetOptions)(Political & 0x8F7); }
            set
            {
                TSheetOptions r = value & TableJoins;
                TSheetOptions s = (TSheetOptions)(Political & ~0x8F7);
                Political = (int)s | (int)r;
            }
        }

        internal int LastCallToGo
        {
            get { return Political; }
            set { Political = value; }
        }

        internal bool HeaderTemplate
        {
            get { return (Political & 0x100) != 0; }
            set { if (value) Political |= 0x100; else Political &= ~0x100; }
        }

        internal bool SendQueueSize
        {
            get { return (Political & 0x8) != 0; }
            set { if (value) Political |= 0x8; else Political &= ~0x8; }
        }


        internal bool IsUnsafe
        {
            get { return (Political & 0x200) != 0; }
            // The setter changes 0x400 together with 0x200 on the stored word, but the getter
            // tests only 0x200.
            set { if (value) EqualityMask |= 0x600; else EqualityMask &= unchecked((int)(~0x600)); }
        }

        internal int SymbolFile
        {
            get { return IsSubscribed; }
            set
            {
                // 0 is kept as 0, and any other value is clamped to 10..400, so 5 becomes 10 and
                // 900 becomes 400.
                if (value == 0) IsSubscribed = 0;
                else if (value < 10) IsSubscribed = 10;
                else if (value > 400) IsSubscribed = 400;
                else IsSubscribed = value;

            }
        }

        internal int SecondId
        {
            get { return TimerDisabled; }
            set
            {
                // This uses the same rule as SymbolFile: 0 stays 0, and anything else is clamped
                // to 10..400.
                if (value == 0) TimerDisabled = 0;
                else if (value < 10) TimerDisabled = 10;
                else if (value > 400) TimerDisabled = 400;
                else TimerDisabled = value;                
            }
        }

        internal bool ThrowToken
        {
            get { return (Political & 0x2) != 0; }
            set { if (value) Political |= 0x2; else Political &= ~0x2; }
        }
        internal bool ParentSpaceId
        {
            get { return (Political & 0x4) != 0; }
            set { if (value) Political |= 0x4; else Political &= ~0x4; }
        }
        internal bool BuiltinTypes
        {
            get { return (Political & 0x1) != 0; }
            set { if (value) Political |= 0x1; else Political &= ~0x1; }
        }
        internal bool PaddingLeft
        {
            // The sense is inverted, so this is true when bit 0x10 is clear.
            get { return (Political & 0x10) == 0; }
            set { if (!value) Political |= 0x10; else Political &= ~0x10; }
        }

        internal TExcelColor SetCapped(FlexCel.Core.ExcelFile MTA2STA)
        {
            // When bit 0x20 is set, index 64 is returned in place of the stored color.
            if ((EqualityMask & 0x20) != 0) return TExcelColor.RenderOneToOne(64);
            else return Opportunities;
        }

        internal void DropIndex(FlexCel.Core.TExcelColor CamelCase)
        {
            Opportunities = CamelCase;
            // Clearing 0x20 makes the color just stored take effect in SetCapped and GetIdAsync.
            Political &= ~0x20;
        }

        internal override void ResetContext(BlobHeapBuffer RoleName, int Databases, MyArray InQueryString)
        {
            base.ResetContext(RoleName, Databases, InQueryString);

            // Writes byte 0x3E, Filter1 as 16 bits and TaskOfT as one byte, where the checked cast
            // throws above 255. It then writes a word with only bits 0x8 and 0x100 copied from the
            // flags.
            RoleName.IntValueConst(0x3E);
            RoleName.ResetBatch(checked((ushort)Filter1));
            RoleName.IntValueConst(checked((byte)TaskOfT));
            ushort b = 0;
            if (SendQueueSize) b = checked((ushort)(b | 0x8));
            if (HeaderTemplate) b = checked((ushort)(b | 0x100));
            RoleName.ResetBatch(b);
        }

        #region IStreamable Members
        internal override void GetIdAsync(PlainStylizer IsBsonDocument, ProdTypeB FileChunks, int BuilderStack)
        {
            checked {IsBsonDocument.InitAttributes((ushort)LBrace, (ushort)OutputLock);}
            // The stored word is written, not Political, so Phrase does not change the output.
            IsBsonDocument.MakeUsingScope(checked((ushort)EqualityMask));
            IsBsonDocument.MakeUsingScope(checked((ushort)Filter1));
            IsBsonDocument.MakeUsingScope(checked((ushort)TaskOfT));

            // With bit 0x20 set, index 64 is written; otherwise the color is resolved through
            // ComputeCtor with the default foreground.
            if ((EqualityMask & 0x20) != 0) IsBsonDocument.MakeUsingScope(64);
            else IsBsonDocument.MakeUsingScope(checked((ushort)Opportunities.ComputeCtor(FileChunks.IsIncrement, TAutomaticColor.DefaultForeground)));

            IsBsonDocument.MakeUsingScope(0); //Reserved

            // Five words make 10 bytes, and these four more make 18, matching OutputLock.
            if (OutputLock == 0x12)
            {
                IsBsonDocument.MakeUsingScope(checked((ushort)TimerDisabled));
                IsBsonDocument.MakeUsingScope(checked((ushort)IsSubscribed));
                IsBsonDocument.MakeUsingScope(checked((ushort)ContextKey));
                IsBsonDocument.MakeUsingScope(0); //Reserved
            }
        }

        internal override int WhenLoop()
        {
            // The 4 counts the header, so an 18-byte body gives 22.
            checked { return InvokeCompiler() + 4;}
        }

        internal override int InvokeCompiler()
        {
            return OutputLock;
        }
        #endregion

    }
}
