/*
 * Holds one record's option bits, a colour and several numeric fields, built either from defaults
 * or by parsing a byte body, and writes them in two encodings. The option bits live in QuadPart,
 * but most flag properties go through Layouts, whose getter returns a reduced view while SharedKey
 * is set. IsMinima writes a header from DotSym and NextMarker and then the fields, adding an extra
 * block only when NextMarker is 18. IndexOf and OnEndRequest derive their sizes from NextMarker.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class ObservedChange : SetUpFixture
	{
		internal int DotSym;

		private int QuadPart;

		internal int HasRepeat;
		internal int TimeRemaining;
		private TExcelColor StartXPos;
		internal int ABSTRACT;
		internal int ParentVisitor;
		internal int ColonSeparator;
		internal int NextMarker;
		internal bool SharedKey;

		private const TSheetOptions InXmlMode = TSheetOptions.ShowFormulaText | TSheetOptions.ShowGridLines
                                       | TSheetOptions.ShowRowAndColumnHeaders | TSheetOptions.ZeroValues
                                       | TSheetOptions.AutomaticGridLineColors | TSheetOptions.RightToLeft
                                       | TSheetOptions.OutlineSymbols | TSheetOptions.PageBreakView;

		internal ObservedChange(bool WhenEmpty)
		{
			// The default form uses record id 0x23E, option bits 0xB6 and a colour built from
			// 0x40. WhenEmpty selects the 10-byte short form; otherwise the 18-byte extended form
			// is used, with its three extra fields left at zero.
			DotSym = 0x23E;
			Layouts = 0xB6;					
			StartXPos = TExcelColor.GetAllLayouts(0x40);
			if (WhenEmpty)
			{
				NextMarker = 10;
			}
			else
			{
				NextMarker = 18;
			}
		}

		internal ObservedChange(int ParamTypes, byte[] EndPointIndex)
		{
			DotSym = ParamTypes;
			// Fields come from byte offsets 0, 2, 4 and 6, and from 10, 12 and 14 only when the
			// body is longer than 10 bytes.
			Layouts = MergeResult.RunAndWait(EndPointIndex, 0);
			HasRepeat = MergeResult.RunAndWait(EndPointIndex, 2);
			TimeRemaining = MergeResult.RunAndWait(EndPointIndex, 4);
            StartXPos = TExcelColor.GetAllLayouts(MergeResult.RunAndWait(EndPointIndex, 6));

			if (EndPointIndex.Length > 10)
			{
				ABSTRACT = MergeResult.RunAndWait(EndPointIndex, 10);
				ParentVisitor = MergeResult.RunAndWait(EndPointIndex, 12);
				ColonSeparator = MergeResult.RunAndWait(EndPointIndex, 14);
			}
			NextMarker = EndPointIndex.Length;
			// Only lengths 10 and 18 (0x12) are accepted; any other length raises ErrExcelInvalid
			// after the fields have been read.
			if (NextMarker != 10 && NextMarker != 0x12)
			{
				XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
			}
		}

		internal override int WaitingForLock { get { return DotSym; } }

		protected override SetUpFixture NeedsDummy(HorzJoinRec RetryText)
		{
			// The copy is a member-wise clone; clearing KeyMaker on it removes bits 512 and 1024
			// from the copy only.
			ObservedChange o = (ObservedChange)MemberwiseClone();
			o.KeyMaker = false;
			return o;
		}

		internal int Layouts
		{
			get
			{
				// While SharedKey is set, reads see only bit 16 plus the stored bit 512; for
				// example, QuadPart 0x2B6 reads as 0x210. Setters that use Layouts |= or &= read
				// through this getter, so while SharedKey is set they also drop every other stored
				// bit.
				if (SharedKey) return 16 | (QuadPart & 512);
				return QuadPart;
			}
			set
			{
				QuadPart = value;
			}
		}

        internal TSheetOptions IsEventBus
		{
			get
			{
                return (TSheetOptions)(Layouts & (int)(TSheetOptions.ShowFormulaText | TSheetOptions.ShowGridLines
                                       | TSheetOptions.ShowRowAndColumnHeaders | TSheetOptions.ZeroValues
                                       | TSheetOptions.AutomaticGridLineColors | TSheetOptions.RightToLeft
                                       | TSheetOptions.OutlineSymbols | TSheetOptions.PageBreakView));
			}
			set
			{   
                TSheetOptions FullAttr = value & (TSheetOptions.ShowFormulaText | TSheetOptions.ShowGridLines
                                       | TSheetOptions.ShowRowAndColumnHeaders | TSheetOptions.ZeroValues
                                       | TSheetOptions.AutomaticGridLineColors | TSheetOptions.RightToLeft
                                       | TSheetOptions.OutlineSymbols | TSheetOptions.PageBreakView);

                // Bits outside the display set are carried over from the current Layouts value,
                // and only the display bits are replaced.
                TSheetOptions Keep = (TSheetOptions)Layouts & ~(TSheetOptions.ShowFormulaText | TSheetOptions.ShowGridLines
                                       | TSheetOptions.ShowRowAndColumnHeaders | TSheetOptions.ZeroValues
                                       | TSheetOptions.AutomaticGridLineColors | TSheetOptions.RightToLeft
                                       | TSheetOptions.OutlineSymbols | TSheetOptions.PageBreakView);

				Layouts = (int)Keep | (int)FullAttr;
			}
		}

		internal int Weather
		{
			get { return Layouts; }
			set { Layouts = value; }
		}

		internal bool Temperature
		{
			get { return (Layouts & 0x100) != 0; }
			set
			{
				if (value) Layouts |= 0x100;
					 else Layouts &= ~(0x100);
			}
		}

		internal bool RawDocuments
		{
			get { return (Layouts & 8) != 0; }
			set
			{
				if (value) Layouts |= 8;
					 else Layouts &= ~8;
			}
		}

		internal bool KeyMaker
		{
			get { return (Layouts & 512) != 0; }
			set
			{
				// The getter tests bit 512 through Layouts, while this setter writes bits 512 and
				// 1024 together directly into QuadPart, bypassing the SharedKey view.
				if (value) QuadPart |= 512 | 1024;
				else QuadPart &= ~(512 | 1024);
			}
		}

		internal int TenantType
		{
			get { return ParentVisitor; }
			set
			{
				// Clamps the value to the range 10 to 0x190 (400) but keeps 0 unchanged: 5 becomes
				// 10, 500 becomes 400, and any negative value becomes 10.
				if (value == 0) ParentVisitor = 0;
				else
					if (value < 10) ParentVisitor = 10;
					else
						if (value > 0x190) ParentVisitor = 0x190;
						else ParentVisitor = value;
			}
		}

		internal int UnexpectedType
		{
			get { return ABSTRACT; }
			set
			{
				// Same clamp as TenantType: 0 stays 0, values below 10 become 10, and values above
				// 400 become 400.
				if (value == 0) ABSTRACT = 0;
				else
					if (value < 10) ABSTRACT = 10;
					else
						if (value > 0x190) ABSTRACT = 0x190;
						else ABSTRACT = value;
			}
		}

		internal bool StartDate
		{
			get { return (Layouts & 2) != 0; }
			set
			{
				if (value) Layouts |= 2;
				else Layouts &= ~2;
			}
		}

		internal bool Facebook
		{
			get { return (Layouts & 4) != 0; }
			set
			{
				if (value) Layouts |= 4;
				else Layouts &= ~4;
			}
		}

		internal bool ArrayItemCount
		{
			get { return (Layouts & 1) != 0; }
			set
			{
				if (value) Layouts |= 1;
				else Layouts &= ~1;
			}
		}

		internal bool ShouldValidate
		{
			// Inverted flag: true while bit 0x10 is clear, so assigning false sets the bit.
			get { return (Layouts & 0x10) == 0; }
			set
			{
				if (!value) Layouts |= 0x10;
				else Layouts &= ~(0x10);
			}
		}

		internal TExcelColor OnShutdown(ExcelFile ExpirationDate)
		{
			// When bit 0x20 is set, the colour built from 0x40 replaces the stored one;
			// SetupDocuments clears that bit whenever a colour is assigned.
			if ((QuadPart & 0x20) != 0) return TExcelColor.GetAllLayouts(0x40);
			return StartXPos;
		}


		internal void SetupDocuments(TExcelColor HasBody)
		{
			StartXPos = HasBody;
			Layouts &= ~0x20;
		}


		internal override void AddCandidates(BackingField IsStruct, int NestedDocument, InsertPosition Deleted)
		{
			base.AddCandidates(IsStruct, NestedDocument, Deleted);
			IsStruct.ShowEmailList(62);
			IsStruct.ValidateXml((ushort)HasRepeat);
			IsStruct.ShowEmailList((byte)TimeRemaining);
			// Only bits 8 and 0x100 are carried into this encoding, taken from RawDocuments and
			// Temperature; no other option bit is written here.
			ushort n = 0;
			if (RawDocuments) n |= 0x8;
			if (Temperature) n |= 0x100;
			IsStruct.ValidateXml(n);
		}

		internal override void IsMinima(RenderStatus Disallow, BsonInfo WarningAssert, int IsNonVariant)
		{
			// The checked block makes the casts throw OverflowException, rather than truncate, if
			// DotSym or NextMarker lies outside the ushort range.
			checked
			{
				Disallow.ParseComment((ushort)DotSym, (ushort)NextMarker);
			}
			Disallow.CalcChunkNum((ushort)QuadPart);
			Disallow.CalcChunkNum((ushort)HasRepeat);
			Disallow.CalcChunkNum((ushort)TimeRemaining);
			// With bit 0x20 set, the colour field is 64. Otherwise the stored colour is resolved
			// to an index against the palette in WarningAssert.PERCENT.
			if ((QuadPart & 0x20) != 0)
			{
				Disallow.CalcChunkNum(64); //AutoSheet
			}
			else
			{
				Disallow.CalcChunkNum((ushort)StartXPos.ListTemplates(WarningAssert.PERCENT, TAutomaticColor.DefaultForeground));
			}
			// This is the fifth value of the short form, which at two bytes each matches length
			// 10. The extended form adds four more values to reach 18.
			Disallow.CalcChunkNum(0);
			if (NextMarker == 0x12)
			{
				Disallow.CalcChunkNum((ushort)ABSTRACT);
				Disallow.CalcChunkNum((ushort)ParentVisitor);
				Disallow.CalcChunkNum((ushort)ColonSeparator);
				Disallow.CalcChunkNum(0);
			}		
		}

		internal override int OnEndRequest()
		{
			// Adds 4 to the body length; for example, the short form gives 10 + 4 = 14.
			return IndexOf() + 4;
		}

		internal override int IndexOf()
		{
			return NextMarker;
		}

	}
}
