/*
 * Holds one record as a flag word plus 16-bit fields read from a payload of 10 or 18 bytes.
 * EtagElement keeps the payload length and also chooses the layout Download writes back. The flag
 * word lives in fForceHidden and is read through RecordType, which the boolean properties test and
 * set bit by bit. ForceUnselected can mask that word when it is read.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class TypeSearchMode : MvxSetupState
    {
        /// <summary>
        /// Record id returned by OnceProp and written first by Download.
        /// </summary>
        internal int NodeName;

        /// <summary>
        /// Raw flag word. TabColor, Download and the FontHeight setter read or write it directly,
        /// bypassing ForceUnselected.
        /// </summary>
        private int fForceHidden;

        internal int FRadix;
        internal int PValue;

        private TExcelColor FScrCustomColor;

        internal int BoundA;
        internal int BoundB;
        internal int BoundC;

        /// <summary>
        /// Payload length, 10 or 18. The longer layout adds BoundA, BoundB, BoundC and a trailing
        /// zero.
        /// </summary>
        internal int EtagElement;
        internal bool ForceUnselected;

        private const TSheetOptions BaseColors =
			TSheetOptions.ShowFormulaText | TSheetOptions.ShowGridLines | TSheetOptions.ShowRowAndColumnHeaders |
			TSheetOptions.ZeroValues | TSheetOptions.AutomaticGridLineColors | TSheetOptions.RightToLeft |
			TSheetOptions.OutlineSymbols | TSheetOptions.PageBreakView;

		internal TypeSearchMode(bool Visible)
		{
            NodeName = 574;
            RecordType = 182;

            FScrCustomColor = TExcelColor.NotEqual(64L);
			if (Visible)
			{
				// The Bound fields stay 0. A visible instance writes the short 10-byte layout.
				EtagElement = 10;
			}
			else
			{
				EtagElement = 18;
			}
		}

		internal TypeSearchMode(int aRecordType, byte[] Data)
		{
            NodeName = aRecordType;
            // Reads the fields at offsets 0, 2, 4 and 6. Offset 8 is not read, and Download writes
            // 0 there.
            RecordType = StringPair.FromGammaValue(Data, 0);
            FRadix = StringPair.FromGammaValue(Data, 2);
            PValue = StringPair.FromGammaValue(Data, 4);
            FScrCustomColor = TExcelColor.NotEqual(StringPair.FromGammaValue(Data, 6));

            if (Data.Length > 10) //Sometimes this is not included.
			{
                BoundA = StringPair.FromGammaValue(Data, 10);
                BoundB = StringPair.FromGammaValue(Data, 12);
                BoundC = StringPair.FromGammaValue(Data, 14);
			}

			EtagElement = Data.Length;
			// Any payload length other than 10 or 18 is rejected as an invalid file.
			if (EtagElement != 10 && EtagElement != 18)
				XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
		}

        internal override int OnceProp
		{
			get { return NodeName; }
		}


        protected override MvxSetupState DoUpdateQuery(FooLayout ACloneAdapter)
        {
            // MemberwiseClone makes a shallow copy, and the copy then has flag bits 512 and 1024
            // cleared.
            TypeSearchMode Result = MemberwiseClone() as TypeSearchMode;
            Result.FontHeight = false;
            return Result;
        }


        internal int RecordType
        {
            // While ForceUnselected is set, only 16 plus stored bit 512 is reported, so a stored
            // 518 reads as 528. The setters below that use |= read through here and then store the
            // masked word.
            get { if (ForceUnselected) return 16 | (fForceHidden & 512); else return fForceHidden; }
            set { fForceHidden = value; }
        }

        internal TSheetOptions Headings
        {
            get { return (TSheetOptions)(RecordType & (int)BaseColors); }
            set
            {
                // Only the BaseColors bits are replaced. All other flag bits keep their values.
                TSheetOptions Opt = (TSheetOptions)(value & BaseColors); 
				TSheetOptions notBase = (TSheetOptions)(RecordType & ~(int)BaseColors);
                RecordType = (int)notBase | (int)Opt;
            }
        }

        internal int Flags
        {
            get { return RecordType; }
            set { RecordType = value; }
        }

        internal bool InverseColors
        {
            get { return (RecordType & 256) != 0; }
            set { if (value) RecordType |= 256; else RecordType &= ~256; }
        }

        internal bool FitToPage
        {
            get	{ return (RecordType & 8) != 0;}
			set	{ if (value) RecordType |= 8; else RecordType &= ~8;}
		}


        internal bool FontHeight
		{
            get	{ return (RecordType & 512) != 0;}
            // The getter tests bit 512 through RecordType, but the setter writes bits 512 and 1024
            // together to the raw word.
            set { if (value) fForceHidden |= 512 | 1024; else fForceHidden &= ~(512 | 1024); }
		}

		internal int RefDepth
		{
			get	{ return BoundB;}
			set
			{
				// Zero is kept as is. Anything else is clamped to 10..400, so 5 becomes 10 and 500
				// becomes 400, the same rule as ZoomLevel.
				if(value == 0)
					BoundB = 0;
				else
				{
					if(value < 10) BoundB = 10;
					else if (value > 400) BoundB = 400;
					else BoundB = value;
				}
			}
		}

        internal int ZoomLevel
        {
            get { return BoundA; }
            set
            {
                if (value == 0)
                    BoundA = 0;
                else
                {
                    if (value < 10) BoundA = 10;
                    else if (value > 400) BoundA = 400;
                    else BoundA = value;
                }
            }
        }

		internal bool LeftRight
		{
			get	{return (RecordType & 2) != 0;}
			set	{if (value) RecordType |= 2; else RecordType &= ~2;}
		}
		internal bool WideColHidden
		{
			get	{return (RecordType & 4) != 0;}
			set	{if (value) RecordType |= 4; else RecordType &= ~4;}
		}
		internal bool HRowHidden
		{
			get	{return (RecordType & 1) != 0;}
			set	{if (value) RecordType |= 1; else RecordType &= ~1;}
		}

		internal bool TabSelected
		{
			// Inverted: bit 16 set means the tab is not selected.
			get	{ return (RecordType & 16) == 0;}
			set	{ if(!value) RecordType |= 16; else RecordType &= ~16;}
		}

        internal TExcelColor TabColor(ExcelFile aFile)
		{
            // While bit 32 is set, the colour built from 64 is returned instead of the stored one.
            if ((fForceHidden & 32) != 0) return TExcelColor.NotEqual(64L);
            else return FScrCustomColor;
		}

		internal void SetTabColor(TExcelColor aColor)
        {
            FScrCustomColor = aColor;
            // Clearing bit 32 makes TabColor and Download use the stored colour.
            RecordType &= ~32;
		}

        internal override void ActiveFormTest(OAuthWorkflow AStream, int Codepage, AddressType IncludeFilter)
		{
			base.ActiveFormTest(AStream, Codepage, IncludeFilter);
            // After the base output it writes 62, then FRadix, then PValue as a single byte. The
            // last word carries only the FitToPage (0x08) and InverseColors (0x100) bits.
            AStream.CreateAction(62);
            AStream.GenerateCall((ushort)FRadix);
            AStream.CreateAction((byte)PValue);
			ushort Flags = 0;
			if(FitToPage) Flags |= 0x08;
            if (InverseColors) Flags |= 0x100;
            AStream.GenerateCall(Flags);
		}

		internal override void Download(ExistsCommand AStream, FubuRuntime Args, int ASheetIndex)
		{
            // Writes five 16-bit words for the 10-byte layout and nine for the 18-byte one,
            // matching EtagElement. The checked casts throw OverflowException for values outside
            // 0..65535.
            AStream.ShowWidget(checked((ushort)NodeName), checked((ushort)EtagElement));

            AStream.TestNameUnique(checked((ushort)fForceHidden));
            AStream.TestNameUnique(checked((ushort)FRadix));
            AStream.TestNameUnique(checked((ushort)PValue));

            if ((fForceHidden&32) != 0) AStream.TestNameUnique(0x40);
            else AStream.TestNameUnique(checked((ushort)FScrCustomColor.ReadOverrides(Args.Palette, TAutomaticColor.DefaultForeground)));

			AStream.TestNameUnique(0);

			if (EtagElement == 18) 
			{
                AStream.TestNameUnique(checked((ushort)BoundA));
                AStream.TestNameUnique(checked((ushort)BoundB));
                AStream.TestNameUnique(checked((ushort)BoundC));
                AStream.TestNameUnique(0);
			}
		}

		internal override int SimplePInvoke()
		{
			// Adds 4 to the payload length, so the 18-byte layout reports 22.
			return EmitContainer() + 4;
		}

        internal override int EmitContainer()
        {
            return EtagElement;
        }

    }
}
