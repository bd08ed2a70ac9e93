/*
 * Holds a sheet window's view settings in separate fields: the raw option word in AssemblyRefOS,
 * the grid colour in PrefixElement and the three zoom-related words. It writes them back as a 10-
 * or 18-byte record, whose length TargetsByLevel keeps. One constructor builds defaults; the other
 * parses record data and rejects any length other than 10 or 18. Most option bits go through
 * OidReader, which masks the word when WriterSource is true. The zoom setters clamp to 10..400
 * while keeping 0. SaveToStream writes the words in a fixed order, ending early for the 10-byte
 * form.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class TWindow2Record: TBaseRecord
    {
        /// <summary>
        /// Returned as RecordId and written as the record id by SaveToStream.
        /// </summary>
        internal int NextQueueNum;
        internal int ReadDeferred; 
        internal int InvalidMillis;
        internal int HttpUserAgent;
        internal int Compact;
        internal int CenterButton;
        private int AssemblyRefOS;
        private FlexCel.Core.TExcelColor PrefixElement;

        /// <summary>
        /// Data length of the record, 10 or 18; it decides whether SaveToStream writes the last
        /// four words and is what TotalDataSize reports.
        /// </summary>
        internal int TargetsByLevel;
        /// <summary>
        /// When true, OidReader reads only bit 16 plus the stored selected bit, while SaveToStream
        /// still writes the raw word.
        /// </summary>
        internal bool WriterSource;

        private const TSheetOptions DomainToken = TSheetOptions.ShowFormulaText | TSheetOptions.ShowGridLines | TSheetOptions.ShowRowAndColumnHeaders | TSheetOptions.ZeroValues | TSheetOptions.AutomaticGridLineColors | TSheetOptions.RightToLeft | TSheetOptions.OutlineSymbols | TSheetOptions.PageBreakView;

        internal TWindow2Record(bool biff8)
        {
            NextQueueNum = 574;
            // 182 sets bits 2, 4, 16, 32 and 128. By the properties below, this means grid lines
            // and headers show, zeros show, and the grid colour is automatic.
            OidReader = 182;
            PrefixElement = TExcelColor.IsCoreTable(64);

            // With biff8 true the record is the 10-byte form; otherwise it is the 18-byte form,
            // whose zoom words stay 0.
            if (biff8)
            {
                TargetsByLevel = 10;
            }
            else
            {
                TargetsByLevel = 18;
            }
        }

        internal TWindow2Record(int nextQueueNum, System.Byte[] autoAlignLimit)
        {
            NextQueueNum = nextQueueNum;
            // Words are read at offsets 0, 2, 4 and 6; the word at offset 8 is not kept, and
            // SaveToStream writes 0 there.
            OidReader = ByteArrayConverter.GetUInt16(autoAlignLimit, 0);
            ReadDeferred = ByteArrayConverter.GetUInt16(autoAlignLimit, 2);
            InvalidMillis = ByteArrayConverter.GetUInt16(autoAlignLimit, 4);
            PrefixElement = TExcelColor.IsCoreTable(ByteArrayConverter.GetUInt16(autoAlignLimit, 6));

            // Only the longer form carries the page-break zoom, normal zoom and the word at offset
            // 14.
            if (autoAlignLimit.Length > 10)
            {
                HttpUserAgent = ByteArrayConverter.GetUInt16(autoAlignLimit, 10);
                Compact = ByteArrayConverter.GetUInt16(autoAlignLimit, 12);
                CenterButton = ByteArrayConverter.GetUInt16(autoAlignLimit, 14);
            }


            // The data length becomes the saved length, so a record is written back at the size it
            // was read.
            TargetsByLevel = autoAlignLimit.Length;
            if (TargetsByLevel != 10 && TargetsByLevel != 18)
                XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
        }

        internal override int RecordId { get { return NextQueueNum; } }

        protected override TBaseRecord DoCopy(TCopyContext obj)
        {
            TWindow2Record p = this.MemberwiseClone() as TWindow2Record;
            // The copy starts unselected, so copying a sheet does not add a second selected tab.
            p.IsSelected = false;
            return p;
        }

        internal int OidReader
        {
            get
            {
                // With WriterSource set, a stored 694 (512 + 182) reads as 16 | 512 = 528; the
                // setter always stores the raw value.
                return WriterSource? 16 | (AssemblyRefOS & 512) : AssemblyRefOS;
            }
            set
            {
                AssemblyRefOS = value;
            }
        }

        internal TSheetOptions SheetZoom
        {
            // Only the bits of the eight listed TSheetOptions flags are exposed; the setter
            // replaces those bits and keeps all others, such as the frozen bits, unchanged.
            get {return (TSheetOptions)(OidReader & (int)(TSheetOptions.RightToLeft | TSheetOptions.OutlineSymbols | TSheetOptions.ZeroValues | TSheetOptions.ShowFormulaText |TSheetOptions.ShowGridLines | TSheetOptions.ShowRowAndColumnHeaders | TSheetOptions.AutomaticGridLineColors | TSheetOptions.PageBreakView));}
            set
            {
                TSheetOptions toMerge = value & (TSheetOptions.RightToLeft | TSheetOptions.OutlineSymbols | TSheetOptions.ZeroValues | TSheetOptions.ShowFormulaText | TSheetOptions.ShowGridLines | TSheetOptions.ShowRowAndColumnHeaders | TSheetOptions.AutomaticGridLineColors | TSheetOptions.PageBreakView );
                TSheetOptions toKeep = (TSheetOptions)((int)OidReader & ~(int)(TSheetOptions.RightToLeft |TSheetOptions.OutlineSymbols | TSheetOptions.ZeroValues | TSheetOptions.ShowFormulaText | TSheetOptions.ShowGridLines | TSheetOptions.ShowRowAndColumnHeaders | TSheetOptions.AutomaticGridLineColors | TSheetOptions.PageBreakView));
                OidReader =(int) toKeep | (int) toMerge;
            }
        }

        internal int OptionFlags
        {
            get { return OidReader; }
            set { OidReader = value; }
        }

        internal bool IsFrozenNoSplit
        {
            get { return (OidReader & 256) != 0; }
            set
            {
                if (value) OidReader |= 256;
                else OidReader &= ~256;
            }
        }

        internal bool IsFrozen
        {
            // Bit 8 marks frozen panes; SaveToPxl writes it together with bit 256.
            get { return (OidReader & 8) != 0; }
            set
            {
                if (value) OidReader |= 8;
                else OidReader &= ~8;
            }
        }

        internal bool IsSelected
        {
            get { return (OidReader & 512) != 0; }
            set
            {
                // The setter sets or clears bits 512 and 1024 together on the raw field, while the
                // getter tests only 512 through OidReader.
                if (value) AssemblyRefOS |= 1536;
                else AssemblyRefOS &= ~1536;
            }
        }

        internal int NormalZoom
        {
            // Stored in the word at offset 12, which only the 18-byte form writes.
            get { return Compact; }
            set
            {
                // A zoom of 0 stays 0; other values clamp, so 5 becomes 10 and 500 becomes 400.
                if (value == 0) Compact = 0;
                else if (value < 10) Compact = 10;
                else if (value > 400) Compact = 400;
                else Compact = value;
            }
        }

        internal int PageBreakZoom
        {
            // Stored in the word at offset 10 and clamped the same way as NormalZoom.
            get { return HttpUserAgent; }
            set
            {
                if (value == 0) HttpUserAgent = 0;
                else if (value < 10) HttpUserAgent = 10;
                else if (value > 400) HttpUserAgent = 400;
                else HttpUserAgent = value;
            }
        }

        internal bool ShowGridLines
        {
            get { return (OidReader & 2) != 0; }
            set
            {
                if (value) OidReader |= 2;
                else OidReader &= ~2;
            }
        }

        internal bool ShowHeaders
        {
            get { return (OidReader & 4) != 0; }
            set
            {
                if (value) OidReader |= 4;
                else OidReader &= ~4;
            }
        }

        internal bool ShowFormulas
        {
            get { return (OidReader & 1) != 0; }
            set
            {
                if (value) OidReader |= 1;
                else OidReader &= ~1;
            }
        }

        internal bool HideZeroValues
        {
            // Inverted: bit 16 set means zeros are shown, so HideZeroValues is true only when it
            // is clear.
            get { return (OidReader & 16) == 0; }
            set
            {
                if (value) OidReader &= ~16;
                else OidReader |= 16;
            }
        }

        #region Names the readers, writers and the workbook use
        /// <summary>The view options: the same as SheetZoom.</summary>
        internal TSheetOptions Options
        {
            get { return SheetZoom; }
            set { SheetZoom = value; }
        }

        /// <summary>The view options: the same as SheetZoom.</summary>
        internal TSheetOptions SheetOptions
        {
            get { return SheetZoom; }
            set { SheetZoom = value; }
        }

        /// <summary>The whole option word: the same as OptionFlags.</summary>
        internal int i900a57202b914730b0724cba36793ec6
        {
            get { return OptionFlags; }
            set { OptionFlags = value; }
        }

        /// <summary>True when the sheet is selected in its window: the same as IsSelected.</summary>
        internal bool TabSelected
        {
            get { return IsSelected; }
            set { IsSelected = value; }
        }

        /// <summary>The same as ShowHeaders.</summary>
        internal bool ShowGridHeadings
        {
            get { return ShowHeaders; }
            set { ShowHeaders = value; }
        }

        /// <summary>The same as ShowFormulas.</summary>
        internal bool ShowFormulaText
        {
            get { return ShowFormulas; }
            set { ShowFormulas = value; }
        }

        /// <summary>The same as ShowFormulas.</summary>
        internal bool Formulas
        {
            get { return ShowFormulas; }
            set { ShowFormulas = value; }
        }

        /// <summary>True when the panes are frozen: the same as IsFrozen.</summary>
        internal bool k0d6ef44b18094e72b3c19b1fed0f51eb
        {
            get { return IsFrozen; }
            set { IsFrozen = value; }
        }

        /// <summary>True when the panes are frozen without a split: the same as IsFrozenNoSplit.</summary>
        internal bool lfbbb8ca66da24983bda10912481f57eb
        {
            get { return IsFrozenNoSplit; }
            set { IsFrozenNoSplit = value; }
        }

        /// <summary>
        /// True when the view is written with frozen panes: the panes are frozen without a split (the
        /// same as IsFrozenNoSplit, which the reader sets with the frozen flag for that state).
        /// </summary>
        internal bool Frozen => IsFrozenNoSplit;

        /// <summary>
        /// True when the view is written with frozen split panes, unless <see cref="Frozen"/> is set:
        /// the same as IsFrozen.
        /// </summary>
        internal bool FrozenSplit => IsFrozen;

        /// <summary>
        /// True when the panes are frozen, so only the active pane has a selection of its own: the
        /// same as IsFrozen.
        /// </summary>
        internal bool Godzilla => IsFrozen;
        #endregion

        internal TExcelColor IsNotDynamic(ExcelFile workbook)
        {
            // While bit 32 is set, the colour is built from 64 rather than the stored
            // PrefixElement; the workbook argument is not read.
            return (AssemblyRefOS & 32) != 0 ? TExcelColor.IsCoreTable(64) : PrefixElement;
        }

        internal void Sentiment(TExcelColor gridColor)
        {
            PrefixElement = gridColor;
            // Clearing bit 32 makes the new colour take effect in both IsNotDynamic and
            // SaveToStream.
            OidReader &= ~32;
        }

        internal override void SaveToPxl(TPxlStream target, int index, TPxlSaveData context)
        {
            base.SaveToPxl(target, index, context);
            // After the base data come marker 62, ReadDeferred as a word and InvalidMillis as one
            // byte; the checked cast throws above 255.
            target.WriteByte(62);
            target.WriteUInt16(checked((ushort)ReadDeferred));
            target.WriteByte(checked((byte)InvalidMillis));
            ushort frozenFlags = 0;
            if (IsFrozen) frozenFlags |= 8;
            if (IsFrozenNoSplit) frozenFlags |= 256;
            // Only the two frozen bits, 8 and 256, go into this word; all other option bits are
            // left out.
            target.WriteUInt16(frozenFlags);
        }

        internal override void SaveToStream(IXlsStreamWriter writer, TSaveData saveData, int row)
        {
            // The header carries the record id and data length; the option word comes from the raw
            // field, so WriterSource does not change what is written.
            writer.MakeVariable(checked((ushort)NextQueueNum), checked((ushort)TargetsByLevel));
            writer.ExpandNodes(checked((ushort)AssemblyRefOS));
            writer.ExpandNodes(checked((ushort)TIndexChecks.SessionCulture(ReadDeferred)));
            writer.ExpandNodes(checked((ushort)TIndexChecks.ProcessSend(InvalidMillis)));

            // With bit 32 set, 64 is written; otherwise the colour is converted against the save's
            // AdditionMask, with DefaultForeground as the automatic fallback.
            ushort gridColor = (AssemblyRefOS & 32) != 0
                ? (ushort)64
                : checked((ushort)PrefixElement.AsSucceeded(saveData.AdditionMask, TAutomaticColor.DefaultForeground));
            writer.ExpandNodes(gridColor);
            // This zero word completes the five words of the 10-byte form.
            writer.ExpandNodes(0);

            // The 18-byte form adds three words and a final zero, nine words in all.
            if (TargetsByLevel != 18) return;
            writer.ExpandNodes(checked((ushort)HttpUserAgent));
            writer.ExpandNodes(checked((ushort)Compact));
            writer.ExpandNodes(checked((ushort)CenterButton));
            writer.ExpandNodes(0);
        }

        internal override int TotalStreamSize()
        {
            // The 4 extra bytes cover the record header, so an 18-byte record totals 22.
            return checked(TotalDataSize() + 4);
        }

        internal override int TotalDataSize()
        {
            return TargetsByLevel;
        }
    }
}
