/*
 * Reads and writes the byte layout of a conditional-format extension record. TextChanged.AddFields
 * decodes a stored record into a BenchEngine, and WhatIWantToDo encodes a BenchEngine back into
 * bytes using the same offsets. On both paths, an optional block of formatting properties belongs
 * to the MyAsyncTarget entry that cf.Query selects; GetMessageImpl reads that block, and ForKey
 * with WriteSingle writes it. A one-byte OpenIdElement subtype becomes a TConditionalFormatKind
 * plus extra fields in GetShortType, and CanDeserialize with Redraw rebuild that byte and its
 * parameters when writing. ModuleMetadata only forwards its constructor, and Extensions reads two
 * strings while its write members return null, zero or a constant.
 */
using System;
using System.Security.Cryptography;
using System.Drawing;
using FlexCel.Core;
using System.Runtime.CompilerServices;

namespace FlexCel.XlsAdapter
{
	#region TextChanged
	/// <summary>
	/// Record whose bytes hold one conditional-format rule extension. The fixed offsets read here
	/// (12, 16, 18, 20 to 26) are the same offsets WhatIWantToDo writes, so the reader and writer
	/// must be changed together.
	/// </summary>
	internal class TextChanged: UpdateFinished
	{
#region Readers

		/// <summary>
		/// Only forwards to the base; nothing is decoded until AddFields or a property is read.
		/// </summary>
		public TextChanged(int id, byte[] data, LayoutParser in_stream)
			: base (id, data, in_stream)
		{
		}

		/// <summary>
		/// Reads the value at offset 16, where WhatIWantToDo stores ExtendedDataLen.
		/// </summary>
		public int IsDefType
		{
			get {return GetTextArea(16);}
		}

		/// <summary>
		/// True when the value at offset 12 is nonzero. WhatIWantToDo sets that byte to 1 only when
		/// OriginalAsNew is true, and then it stops after the 18-byte header.
		/// </summary>
		public bool IsInMemory
		{
			get {return GetOrSet(12) != 0; }
		}

		/// <summary>
		/// Returns -1 instead of reading offset 18 when IsInMemory is set; otherwise it reads
		/// offset 18, where WhatIWantToDo writes imNewRecurses.
		/// </summary>
		public int TokenIssuer
		{
			get
			{
				if (IsInMemory) return -1; //this is a shared formula, and there are no tokens in this record.
				return GetTextArea(18); 
			}
		}
#endregion

#region Writers

		/// <summary>
		/// Fills cf from the record in a fixed order: header fields at 20 to 25, then the optional
		/// property block, then the subtype parameters after the 0x10 marker. Each later step
		/// depends on the offset the previous step leaves behind.
		/// </summary>
		internal void AddFields(BenchEngine cf, MyAsyncTarget FList, BinderWrapper wb)
		{
			cf.Projection = (TConditionType)SingleNodeJs[20];
			OpenIdElement NotifyTestFailBugs = (OpenIdElement)SingleNodeJs[21];
			cf.ValueDocument = GetTextArea(22);
			
			// Only bit 0x02 of byte 24 is read. The writer always sets bit 0 there and adds bit 1
			// only when FirstPrepareId is true and GetDataFields() is false.
			cf.FirstPrepareId = (SingleNodeJs[24] & 0x02) != 0;
            
			// A value of exactly 1 at byte 25 means a property block starts at 26. GetMessageImpl
			// moves ofs past that block; without the block, ofs stays at 26.
			bool NodeCode = (SingleNodeJs[25] == 1);
			int ofs = 26;
			if (NodeCode)
				GetMessageImpl(wb, SingleNodeJs, cf, ref ofs, FList);
			
			// The subtype parameters start one byte after the 0x10 marker. If the marker is
			// missing, GetShortType is not called and CommandTexts keeps the value it already had.
			if (SingleNodeJs[ofs] == 0x10) GetShortType(SingleNodeJs, cf, NotifyTestFailBugs, ofs + 1);
			ofs += SingleNodeJs[ofs];
		}
	  
		/// <summary>
		/// Reads one property block and leaves ofs just past it. The length at ofs does not count
		/// its own 4 bytes. For example, ofs 26 with length 20 gives nextofs 50, and ofs ends at 50
		/// whatever the inner readers consumed.
		/// </summary>
		public static void GetMessageImpl(BinderWrapper wb, byte[] data, BenchEngine cf, ref int ofs, MyAsyncTarget FList)
		{
			int len = FieldSpec.ToNumber(data, ofs);
			ofs = ofs + 4;

			// An empty block takes 6 bytes in total (4 for the length, 2 more), which matches the
			// 6 bytes ForKey skips when it has nothing to write.
			if (len == 0)
			{
				ofs+=2;
				return;  
			}

			int nextofs = ofs + len;
			// If cf.Query is outside 0..FList.SomeBoolean-1, the block is not parsed at all, only
			// jumped over through nextofs.
			if (cf.Query >= 0 && cf.Query < FList.SomeBoolean)
			{
				JobWrapper state = FList[cf.Query];
				
				// CloseLayout reads the first part and advances ofs. Any bytes left before nextofs
				// are read as a counted list of property entries.
				EventsStream.CloseLayout(wb, data, ref ofs, state);
				
				if (ofs < nextofs)
					AsyncNewArray(data, ref ofs, state);
			}		

			ofs = nextofs; //just to make sure reading is skipped to next region.
		}
		
		/// <summary>
		/// Skips 6 bytes, reads an entry count, then reads that many entries. A count of 0 reads
		/// nothing more.
		/// </summary>
		private static void AsyncNewArray(byte[] data, ref int ofs, JobWrapper state)
		{
			ofs = ofs + 6; //skip length and offset
			int nFmts = FieldSpec.ToNumber(data, ofs);
			ofs = ofs + 2;
			for (int i = 0; i < nFmts; i++)
				GetErrors(data, ref ofs, state);
		}

		/// <summary>
		/// Each entry holds a type, then a size that includes both 2-byte header fields, then a
		/// payload. Unknown types are skipped by size, so new entry types do not break the reading
		/// of later ones.
		/// </summary>
		private static void GetErrors(byte[] data, ref int ofs, JobWrapper state)
		{
			int frtType = FieldSpec.ToNumber(data, ofs);
			ofs = ofs + 2;

			int datasize = FieldSpec.ToNumber(data, ofs);
			ofs = ofs + 2;

			switch (frtType)
			{				
				case 4:
					// Every colour entry is parsed from the same offsets: the payload start, +2
					// and +4.
					state.InterfaceType.FgColor = TExcelColor.ParseProperty(data, ofs, ofs + 2, ofs + 4, ofs + 4, true, -1);
					break;

				case 5:
					state.InterfaceType.BgColor = TExcelColor.ParseProperty(data, ofs, ofs + 2, ofs + 4, ofs + 4, true, -1);
					break;

				case 6:				
					state.InterfaceType.Gradient = DiskIo.AssertMany(data, ofs);
					break;

				case 7:
					// Border and font entries are applied only when the matching target object
					// exists; otherwise their payload is skipped unread.
					if (state.OrderPlaced != null) state.OrderPlaced.Top.Color = TExcelColor.ParseProperty(data, ofs, ofs + 2, ofs + 4, ofs + 4, true, -1);
					break;

				case 8:
					if (state.OrderPlaced != null) state.OrderPlaced.Bottom.Color = TExcelColor.ParseProperty(data, ofs, ofs + 2, ofs + 4, ofs + 4, true, -1);
					break;

				case 9:
					if (state.OrderPlaced != null) state.OrderPlaced.Left.Color = TExcelColor.ParseProperty(data, ofs, ofs + 2, ofs + 4, ofs + 4, true, -1);
					break;

				case 10:
					if (state.OrderPlaced != null) state.OrderPlaced.Right.Color = TExcelColor.ParseProperty(data, ofs, ofs + 2, ofs + 4, ofs + 4, true, -1);
					break;	

				case 11:
					if (state.OrderPlaced != null) state.OrderPlaced.Diagonal.Color = TExcelColor.ParseProperty(data, ofs, ofs + 2, ofs + 4, ofs + 4, true, -1);
					break;	

				case 13:
					if (state.SendingSpeed != null) state.SendingSpeed.Color = TExcelColor.ParseProperty(data, ofs, ofs + 2, ofs + 4, ofs + 4, true, -1);
					break;

				case 14:
					if (state.SendingSpeed != null) state.SendingSpeed.Scheme = (TFontScheme)FieldSpec.ToNumber(data, ofs);
					break;

				case 15:
					int mp = FieldSpec.ToNumber(data, ofs);
					// Only values 0 to 250 are stored, and anything else is ignored. Either way
					// the entry is skipped by its size.
					if (mp >= 0 && mp <= 250) state.TableCryptoKey.SubtractRole = (byte)mp;
					break;
			}
			// Subtracting 4 accounts for the type and size fields already consumed. For example,
			// an entry at 100 with size 12 has its payload at 104 and ends at 112, which is 100 +
			// 12.
			ofs = ofs + (datasize - 4);
		}

		/// <summary>
		/// Turns the stored subtype byte into cf.CommandTexts and reads any parameters that start
		/// at ofs. An unlisted subtype leaves cf unchanged. CanDeserialize and CalculateJDate map
		/// every kind set here back to the same element.
		/// </summary>
		public static void GetShortType(byte[] m, BenchEngine cf, OpenIdElement FieldName, int ofs)
		{
            switch (FieldName)
            {
				case OpenIdElement.HeadOfTf:
					cf.CommandTexts = TConditionalFormatKind.ColorScale;
					break;

				case OpenIdElement.NewBsonInt32:
					cf.CommandTexts = TConditionalFormatKind.DataBar;
					break;

				case OpenIdElement.WasSelected: 
					cf.CommandTexts = TConditionalFormatKind.IconSet;
					break;

				case OpenIdElement.NonceElement:
					cf.CommandTexts = TConditionalFormatKind.TopN;
					// Bit 0 is inverted: a clear bit gives SZARRAY true. Redraw sets bit 0 only
					// when SZARRAY is false, so the round trip keeps the value.
					cf.SZARRAY= ((m[ofs] & 0x1) == 0);
					cf.HashCodeUpper = ((m[ofs] & 0x2) != 0);
					cf.IsConverting = FieldSpec.ToNumber(m, ofs + 1);
					break;

				case OpenIdElement.TagsReadOnly:
					cf.CommandTexts =TConditionalFormatKind.UniqueValues;
					// Kinds that carry no formula of their own have CheckRed and UpThru25 cleared.
					InitCFormula(cf);
					break;

				case OpenIdElement.OutAccess:
					// The result of TryGetBySecond is ignored. When its pattern check fails, cf is
					// left exactly as it was.
					TryGetBySecond(m, cf, ofs);
					break;

				case OpenIdElement.DwReserved1:
					cf.CommandTexts =TConditionalFormatKind.ContainsBlanks;
					InitCFormula(cf);
					break;

				case OpenIdElement.WriterField:
					InitCFormula(cf);
					cf.CommandTexts =TConditionalFormatKind.NotContainsBlanks;
					break;

				case OpenIdElement.Undolist:
					cf.CommandTexts =TConditionalFormatKind.ContainsErrors;
					InitCFormula(cf);
					break;

				case OpenIdElement.InRemoval:
					cf.CommandTexts =TConditionalFormatKind.NotContainsErrors;
					InitCFormula(cf);
					break;

                case OpenIdElement.Newest:
					cf.CommandTexts =TConditionalFormatKind.TimePeriod;
					// Each of these ten elements gives TimePeriod with one fixed BodyBlock.
					// CalculateJDate reverses every pairing, for example Newest to Today and back
					// to Newest.
					cf.BodyBlock = TTimePeriod.Today;
					InitCFormula(cf);
					break;

                case OpenIdElement.FeedPageSize:
					cf.CommandTexts =TConditionalFormatKind.TimePeriod;
					cf.BodyBlock = TTimePeriod.Tomorrow;
					InitCFormula(cf);
					break;

                case OpenIdElement.RequestFormat:
					cf.CommandTexts =TConditionalFormatKind.TimePeriod;
					cf.BodyBlock = TTimePeriod.Yesterday;
					InitCFormula(cf);
					break;

                case OpenIdElement.RootFrame:
					cf.CommandTexts =TConditionalFormatKind.TimePeriod;
					cf.BodyBlock = TTimePeriod.Last7Days;
					InitCFormula(cf);
					break;

                case OpenIdElement.AsOfDateTime:
					cf.CommandTexts =TConditionalFormatKind.TimePeriod; 
					cf.BodyBlock = TTimePeriod.LastMonth;
					InitCFormula(cf);
					break;

                case OpenIdElement.FileSearches:
					cf.CommandTexts =TConditionalFormatKind.TimePeriod;
					cf.BodyBlock = TTimePeriod.NextMonth;
					InitCFormula(cf);
					break;

                case OpenIdElement.PendingKeys:
					cf.CommandTexts =TConditionalFormatKind.TimePeriod;
					cf.BodyBlock = TTimePeriod.ThisWeek;
					InitCFormula(cf);
					break;

                case OpenIdElement.Finally:
					cf.CommandTexts =TConditionalFormatKind.TimePeriod;
					cf.BodyBlock = TTimePeriod.NextWeek; 
					InitCFormula(cf);
					break;

                case OpenIdElement.BusEvents:
					cf.CommandTexts =TConditionalFormatKind.TimePeriod;
					cf.BodyBlock = TTimePeriod.LastWeek;
					InitCFormula(cf);
					break;

                case OpenIdElement.NoOverwrite:
					cf.CommandTexts =TConditionalFormatKind.TimePeriod;
					cf.BodyBlock = TTimePeriod.ThisMonth;
					InitCFormula(cf);
					break;

                case OpenIdElement.SingletonOnly:
					cf.CommandTexts =TConditionalFormatKind.AboveAverage;
					// The four AboveAverage elements cover all combinations of (Conversions,
					// ExitProcess): SingletonOnly is (false, false), Suffix (false, true), RunOnce
					// (true, false), Hseparator (true, true). CanDeserialize picks the element
					// from the same pair.
					cf.Conversions = false;
					cf.ExitProcess = false;
					cf.IsMap12Bytes  = TestQuery(m, ofs);
					break;

                case OpenIdElement.Suffix:
					cf.CommandTexts =TConditionalFormatKind.AboveAverage;
					cf.Conversions = false;
					cf.ExitProcess = true;
					cf.IsMap12Bytes  = TestQuery(m, ofs);
					break;

                case OpenIdElement.Buffers:
					// DuplicateValues, like ColorScale, DataBar and IconSet, sets only the kind:
					// no parameters are read and the formulas are kept.
					cf.CommandTexts =TConditionalFormatKind.DuplicateValues;
					break;

                case OpenIdElement.RunOnce:
					cf.CommandTexts =TConditionalFormatKind.AboveAverage;
					cf.Conversions = true;
					cf.ExitProcess = false;
					cf.IsMap12Bytes  = TestQuery(m, ofs);
					break;
                    
                case OpenIdElement.Hseparator:
					cf.CommandTexts =TConditionalFormatKind.AboveAverage;
					cf.Conversions = true;
					cf.ExitProcess = true;
					cf.IsMap12Bytes  = TestQuery(m, ofs);
					break;			
            }
		}

		/// <summary>
		/// Reads the AboveAverage parameter at ofs, the position where Redraw writes IsMap12Bytes.
		/// </summary>
		private static int TestQuery(byte[] data, int ofs)
		{
			return FieldSpec.ToNumber(data, ofs);
		}

		private static void InitCFormula(BenchEngine cf)
		{
			cf.CheckRed= null;
            cf.UpThru25= null;
		}

		/// <summary>
		/// Recognises a text rule by the selector byte and by the exact shape of cf.CheckRed. When
		/// they match, it sets the text kind and replaces CheckRed with a single-operand EventBus.
		/// It returns false without changing cf whenever the pattern differs.
		/// </summary>
		private static bool TryGetBySecond(byte[] data, BenchEngine cf, int RuleResult)
		{
			if (cf.CheckRed == null) return false;		

			// The selector values 0 to 3 are the same bytes Redraw writes for ContainsText,
			// NotContainsText, BeginsWith and EndsWith.
			switch (data[RuleResult])
			{
				case 0:
                    // Case 0 needs SelectLambda equal to 5, with the MetaWrite element first and
                    // four elements of fixed types after it. Case 1 is the same pattern with
                    // SelectLambda 4 and no ErrorLogger at the end.
                    if (cf.CheckRed.SelectLambda != 5) return false;
                    if (cf.CheckRed.GetNext(0).EventFilter != TryFinally.MetaWrite) return false;
                    if (!(cf.CheckRed.GetNext(1) is OpenCommand)) return false;
                    if (!(cf.CheckRed.GetNext(2) is THorizontalPageBreakList)) return false;
                    if (!(cf.CheckRed.GetNext(3) is DMDSLBase)) return false; 
                    if (!(cf.CheckRed.GetNext(4) is ErrorLogger)) return false;

					cf.CommandTexts = TConditionalFormatKind.ContainsText;
                    // Only the text value is kept: it is taken from the MetaWrite element at index
                    // 0, and the other elements are dropped.
                    cf.CheckRed = new EventBus(cf.CheckRed.GetNext(0).Test1x2());
					return true;

				case 1:
                    if (cf.CheckRed.SelectLambda != 4) return false;
                    if (cf.CheckRed.GetNext(0).EventFilter != TryFinally.MetaWrite) return false;			
                    if (!(cf.CheckRed.GetNext(1) is OpenCommand)) return false;
                    if (!(cf.CheckRed.GetNext(2) is THorizontalPageBreakList)) return false;
                    if (!(cf.CheckRed.GetNext(3) is DMDSLBase)) return false; 

					cf.CommandTexts = TConditionalFormatKind.NotContainsText;
                    cf.CheckRed = new EventBus(cf.CheckRed.GetNext(0).Test1x2());
					return true;

				case 2:
                    // Cases 2 and 3 differ only in the type required at index 3. In both, the
                    // MetaWrite operand sits at index 1, which is why index 1 is kept.
                    if (cf.CheckRed.SelectLambda != 6) return false;
                    if (!(cf.CheckRed.GetNext(0) is OpenCommand)) return false;
                    if (cf.CheckRed.GetNext(1).EventFilter != TryFinally.MetaWrite) return false;
                    if (!(cf.CheckRed.GetNext(2) is GeneralItemDto)) return false;
                    if (!(cf.CheckRed.GetNext(3) is CloudsData)) return false;
                    if (cf.CheckRed.GetNext(4).EventFilter != TryFinally.MetaWrite) return false;
                    if (!(cf.CheckRed.GetNext(5) is SuperKlass)) return false;

					cf.CommandTexts = TConditionalFormatKind.BeginsWith;
                    cf.CheckRed = new EventBus(cf.CheckRed.GetNext(1).Test1x2());
					return true;

				case 3:
                    if (cf.CheckRed.SelectLambda != 6) return false;
                    if (!(cf.CheckRed.GetNext(0) is OpenCommand)) return false;
                    if (cf.CheckRed.GetNext(1).EventFilter != TryFinally.MetaWrite) return false;
                    if (!(cf.CheckRed.GetNext(2) is GeneralItemDto)) return false;
                    if (!(cf.CheckRed.GetNext(3) is InMemoryBus2)) return false;
                    if  (cf.CheckRed.GetNext(4).EventFilter != TryFinally.MetaWrite) return false;
                    if (!(cf.CheckRed.GetNext(5) is SuperKlass)) return false;

					cf.CommandTexts = TConditionalFormatKind.EndsWith;
                    cf.CheckRed = new EventBus(cf.CheckRed.GetNext(1).Test1x2());
					return true;

				default:
					return false;
			}
		}
#endregion
#region For Writing

		/// <summary>
		/// Builds the record bytes for cf, or only measures them when ReversedArray is true; fSize
		/// is set in both cases. The layout is an 18-byte header, then (unless OriginalAsNew) the
		/// rule fields, an optional property block, the 0x10 marker and 16 parameter bytes.
		/// </summary>
		public static byte[] WhatIWantToDo(IFlexCelPalette MemoType, MyAsyncTarget Records, BenchEngine cf, ReportPrinter OriginRange, bool ReversedArray, bool OriginalAsNew, int ExtendedDataLen, int imNewRecurses, out int fSize)
		{
			fSize = 0;

			bool hasIconSet = false;
			bool hadB = false;
			bool hadC = false;
			int dataSize = 0;
			bool hadData2 = false;
			JobWrapper cfr = null;

			if (!OriginalAsNew)
			{
				// When cf.Query is out of range, cfr stays null and every flag stays false, so no
				// property block is written.
				if (cf.Query >= 0 && cf.Query < Records.SomeBoolean) 
				{
					cfr = Records[cf.Query];
					hasIconSet = cfr.AdoUtil != null && cfr.AdoUtil.IsEmpty == false;
					hadB = cfr.RxNumber != null && cfr.RxNumber.IsEmpty == false;
					hadC = cfr.HasCurrent.IsEmpty == false;
				}
								
				hadData2 = (hadB || hasIconSet || hadC);

				// Each part that is present adds a fixed amount before GetCodePage adjusts the
				// total. For example, with only hadB set, dataSize starts at 8.
				if (hasIconSet) dataSize = dataSize + 118; 
				if (hadB) dataSize = dataSize + 8; 
				if (hadC) dataSize = dataSize + 4;
                if (hadData2) dataSize = GetCodePage(cfr, dataSize);

				// The 8 bytes cover offsets 18 to 25, and the 17 cover the marker plus 16
				// parameter bytes. With no property block, fSize is 0 + 8 + 17 + 18 = 43.
				fSize = fSize + (dataSize + 8 + 17);  //FRT Header + Props...
			}

			fSize = fSize + 18;

			// In measure-only mode no array is allocated; callers use the returned fSize.
			if (ReversedArray)
				return null;

			byte[] data = new byte[fSize];			

			FieldSpec.Continue(data, 0, 0x087B); 
			FieldSpec.Continue(data, 2, 1); //Version
			OriginRange.GetRouteValues(true, data, 4);
	   
			// IsInMemory on the reading side tests this byte.
			if (OriginalAsNew) data[12] = 1;
			else data[12] = 0;

			FieldSpec.Continue(data, 16, ExtendedDataLen);
			// In the OriginalAsNew case fSize is exactly 18, so nothing follows the header.
			if (OriginalAsNew)
				return data;

			int ofs = 18;
			
			FieldSpec.Continue(data, ofs, imNewRecurses);
			ofs = ofs + 2;
			
			// Only CellIs rules store Projection here; for other kinds the byte stays zero.
			if (cf.CommandTexts == TConditionalFormatKind.CellIs) data[ofs] = (byte)cf.Projection;
			ofs = ofs + 1;

			OpenIdElement t = CanDeserialize(cf);
			data[ofs] = (byte)t;
			ofs = ofs + 1;

			FieldSpec.Continue(data, ofs, cf.ValueDocument);
			ofs = ofs + 2;

			byte flag2 = 0;
			if (cf.FirstPrepareId && !cf.GetDataFields()) flag2 = 2;
			
			data[ofs] = (byte)(1 | flag2);
			ofs = ofs + 1;
				
			// AddFields treats only the value 1 as meaning a block follows, so this byte must stay
			// exactly 0 or 1.
			data[ofs] = (byte)(hadData2? 0x01: 0x00);
			ofs = ofs + 1;

			if (hadData2)
			{
				ofs = ForKey(MemoType, cfr, false, hasIconSet, hadB, hadC, dataSize, data, ofs);				
			}

			data[ofs] = 0x10;
			ofs = ofs + 1;

			// Redraw fills only the parameters its kind needs, and the rest of the 16 bytes stay
			// zero. The ofs advance that follows keeps the total at fSize.
			Redraw(cf, t, data, ofs);

			ofs = ofs + 16;

			return data;
		}

		/// <summary>
		/// Returns the block size. It is 6 when there is nothing at all, which is the empty block;
		/// otherwise it is RowLength + 10 + the size WriteSingle measures. For example, 8 with a
		/// measured 0 gives 18.
		/// </summary>
		public static int GetCodePage(JobWrapper PublicKeys, int RowLength)
		{
			int startMem = 0;

			if (PublicKeys != null)
			{
				startMem = WriteSingle(null, 0, PublicKeys);
			}

			if (startMem == 0 && RowLength == 0)
				RowLength = 6;
			else RowLength = RowLength + 10 + startMem;

			return RowLength;
		}

		/// <summary>
		/// When whileConvert is above 6, it writes whileConvert - 4 as the length, so the reader's
		/// nextofs lands at DlinkAlloc + whileConvert. For example, 18 at 26 writes 14 and the
		/// block ends at 44. Otherwise it skips 6 zero bytes, which reads back as an empty block.
		/// </summary>
		public static int ForKey(IFlexCelPalette RowVersion, JobWrapper i, bool LCsv, bool minClose, bool startR, bool isMicro, int whileConvert, byte[] key, int DlinkAlloc)
		{
			if (whileConvert > 6)
			{
				FieldSpec.Tailoff(key, DlinkAlloc, whileConvert - 4);
				DlinkAlloc = DlinkAlloc + 4;

			    DlinkAlloc = EventsStream.WriteLeb128(RowVersion, i, LCsv, minClose, startR, isMicro, key, DlinkAlloc);

				DlinkAlloc = DlinkAlloc + WriteSingle(key, DlinkAlloc, i);
			}
			else
			{
				DlinkAlloc = DlinkAlloc + 6;
			}
			return DlinkAlloc;
		}

		/// <summary>
		/// Works in two modes: with a null dpage it only measures; with dpage it writes the encoded
		/// properties starting 2 bytes after regionToWriteLayout. Both modes return 0 when there is
		/// nothing to encode.
		/// </summary>
		public static int WriteSingle(byte[] dpage, int regionToWriteLayout, JobWrapper TestMethodWithParamAndReturns)
		{
			bool fgColor = TestMethodWithParamAndReturns.AdoUtil != null && TestMethodWithParamAndReturns.AdoUtil.Color;
            bool dataSz = TestMethodWithParamAndReturns.AdoUtil != null && TestMethodWithParamAndReturns.AdoUtil.Scheme;
            TExcelColor color = TestMethodWithParamAndReturns.SendingSpeed == null ? TExcelColor.Automatic : TestMethodWithParamAndReturns.SendingSpeed.Color;
            TFontScheme scheme = TestMethodWithParamAndReturns.SendingSpeed == null ? TFontScheme.None : TestMethodWithParamAndReturns.SendingSpeed.Scheme;
			
			// In measure mode the size comes from RemoveAll, minus 12, and nothing is written.
			if (dpage == null)
			{
				int f;
				int mlen = EmailAdapter.RemoveAll(TestMethodWithParamAndReturns.InterfaceType, TestMethodWithParamAndReturns.OrderPlaced, color, scheme, TestMethodWithParamAndReturns.TableCryptoKey.SubtractRole, TestMethodWithParamAndReturns.HasCurrent, TestMethodWithParamAndReturns.RxNumber, fgColor, dataSz, TestMethodWithParamAndReturns.AssemblyRefOS.StartArray, out f);
				
				if (mlen == 0) return 0;
				return mlen - 12;  //frtheader is not counted.
			}

			// In write mode the properties are encoded into msd first, then copied into dpage; the
			// using block disposes msd on every return path.
			using (DatabaseHelper msd = new DatabaseHelper())
			{
				EmailAdapter.RunRedo(0xFFFF, msd, TestMethodWithParamAndReturns.InterfaceType, TestMethodWithParamAndReturns.OrderPlaced, color, scheme, TestMethodWithParamAndReturns.TableCryptoKey.SubtractRole, false, TestMethodWithParamAndReturns.HasCurrent, TestMethodWithParamAndReturns.RxNumber, fgColor, dataSz, TestMethodWithParamAndReturns.AssemblyRefOS.StartArray);

				if (msd.BeginColumn == 0) return 0;

				msd.InterpretToken(dpage, regionToWriteLayout + 2);

				return (int)msd.BeginColumn + 2; //frtHeader is not counted!!
			}
		}
		
		/// <summary>
		/// Writes the subtype parameters at ofs. These are the same values GetShortType reads back
		/// from the same place. Kinds not listed write nothing, and their bytes stay zero.
		/// </summary>
		public static void Redraw(BenchEngine cf, OpenIdElement Face, byte[] data, int ofs)
		{
			switch (cf.CommandTexts)
			{
				case TConditionalFormatKind.TopN:
					if (!cf.SZARRAY) data[ofs] |= 0x01;
					if (cf.HashCodeUpper) data[ofs] |= 0x02;
					FieldSpec.Continue(data, ofs + 1, cf.IsConverting);
					break;

                case TConditionalFormatKind.ContainsText:
                    // Text kinds write their selector only in the OutAccess form. In the
                    // TimeMinutes form the byte stays zero.
                    if (Face != OpenIdElement.OutAccess) break;
                    data[ofs] = 0x00;  //containsText-fError:is start of condition: containsText
                    break;

                case TConditionalFormatKind.NotContainsText:
                    if (Face != OpenIdElement.OutAccess) break;
                    data[ofs] = 0x01;  //containsText-fError:is end of condition: not containsText
                    break;
                
                case TConditionalFormatKind.BeginsWith:
                    if (Face != OpenIdElement.OutAccess) break;
                    data[ofs] = 0x02;  //containsText-fError:is start of condition: BeginsWith
                    break;
                
                case TConditionalFormatKind.EndsWith:
                    if (Face != OpenIdElement.OutAccess) break;
                    data[ofs] = 0x03;  //containsText-fError:is start of condition: EndsWith
                    break;

				case TConditionalFormatKind.TimePeriod:
					WriteTypeID(cf, data, ofs);
					break;

				case TConditionalFormatKind.AboveAverage:
					FieldSpec.Continue(data, ofs, cf.IsMap12Bytes);
					break;
			}
		}

		/// <summary>
		/// Writes one code byte per period. Any other period leaves the byte untouched, which in an
		/// array from WhatIWantToDo is zero, the same code as Today.
		/// </summary>
		private static void WriteTypeID(BenchEngine LocalBus, byte[] CloudQuerySet, int DbBase)
		{
			switch (LocalBus.BodyBlock)
			{
				case TTimePeriod.Today:
					CloudQuerySet[DbBase] = 0x00;
					break;

				case TTimePeriod.Yesterday:
					CloudQuerySet[DbBase] = 0x01;
					break;

				case TTimePeriod.Tomorrow:
					CloudQuerySet[DbBase] = 0x06;
					break;

				case TTimePeriod.Last7Days:
					CloudQuerySet[DbBase] = 0x02;
					break;

				case TTimePeriod.ThisMonth:
					CloudQuerySet[DbBase] = 0x09;
					break;

				case TTimePeriod.LastMonth:
					CloudQuerySet[DbBase] = 0x05;
					break;

				case TTimePeriod.NextMonth:
					CloudQuerySet[DbBase] = 0x08;
					break;

				case TTimePeriod.ThisWeek:
					CloudQuerySet[DbBase] = 0x03;
					break;

				case TTimePeriod.LastWeek:
					CloudQuerySet[DbBase] = 0x04;
					break;

				case TTimePeriod.NextWeek:
					CloudQuerySet[DbBase] = 0x07;
					break;

			}
		}

		/// <summary>
		/// Chooses the subtype element for cf's kind. It reverses GetShortType, so a rule that is
		/// read and then written keeps its element.
		/// </summary>
		public static OpenIdElement CanDeserialize(BenchEngine dest)
		{
			switch (dest.CommandTexts)
			{
				case TConditionalFormatKind.Expression:
                    return OpenIdElement.TimeMinutes;
			
				case TConditionalFormatKind.CellIs:
                    return OpenIdElement.RevisionNumber;
			
				case TConditionalFormatKind.ColorScale:
					return OpenIdElement.HeadOfTf;
			
				case TConditionalFormatKind.DataBar:
					return OpenIdElement.NewBsonInt32;
			
				case TConditionalFormatKind.IconSet:
					return OpenIdElement.WasSelected;
			
				case TConditionalFormatKind.TopN:
					return OpenIdElement.NonceElement;
			
				case TConditionalFormatKind.UniqueValues:
					return OpenIdElement.TagsReadOnly;
			
				case TConditionalFormatKind.DuplicateValues:
                    return OpenIdElement.Buffers;
			
				case TConditionalFormatKind.ContainsText:
				case TConditionalFormatKind.NotContainsText:
				case TConditionalFormatKind.BeginsWith:
				case TConditionalFormatKind.EndsWith:
                    // The OutAccess form is chosen only when CheckRed has been reduced to a single
                    // MetaWrite operand, the shape TryGetBySecond produces. Anything else is
                    // stored as a general formula.
                    if (dest.CheckRed.SelectLambda == 1 && dest.CheckRed.GetNext(0).EventFilter == TryFinally.MetaWrite)
                        return OpenIdElement.OutAccess;
                    else
                        return OpenIdElement.TimeMinutes;
			
				case TConditionalFormatKind.ContainsBlanks:
                    return OpenIdElement.DwReserved1;
			
				case TConditionalFormatKind.NotContainsBlanks:
                    return OpenIdElement.WriterField;
			
				case TConditionalFormatKind.ContainsErrors:
                    return OpenIdElement.Undolist;
			
				case TConditionalFormatKind.NotContainsErrors:
                    return OpenIdElement.InRemoval;
			
				case TConditionalFormatKind.TimePeriod:
                    return CalculateJDate(dest.BodyBlock); 
			
				case TConditionalFormatKind.AboveAverage:
					if (dest.ExitProcess)
					{
						if (dest.Conversions) return OpenIdElement.Hseparator;
                        return OpenIdElement.Suffix;
					}
					else
					{
						if (dest.Conversions) return OpenIdElement.RunOnce;
                        return OpenIdElement.SingletonOnly;
					}
					
                default:
                    // Kinds with no listed case are written with the same element as CellIs.
                    return OpenIdElement.RevisionNumber;
			}
		}

		/// <summary>
		/// Reverses the period pairs in GetShortType. An unlisted period falls back to Newest,
		/// which reads back as Today.
		/// </summary>
		private static OpenIdElement CalculateJDate(TTimePeriod delta)
		{
			switch (delta)
			{
				case TTimePeriod.Today:
					return OpenIdElement.Newest;
				
				case TTimePeriod.Yesterday:
					return OpenIdElement.RequestFormat;
				
				case TTimePeriod.Tomorrow:
					return OpenIdElement.FeedPageSize;
				
				case TTimePeriod.Last7Days:
					return OpenIdElement.RootFrame;	
				
				case TTimePeriod.ThisMonth:
					return OpenIdElement.NoOverwrite;
				
				case TTimePeriod.LastMonth:
					return OpenIdElement.AsOfDateTime;
				
				case TTimePeriod.NextMonth:
					return OpenIdElement.FileSearches;
				
				case TTimePeriod.ThisWeek:
					return OpenIdElement.PendingKeys;
				 	
				case TTimePeriod.LastWeek:
					return OpenIdElement.BusEvents;
				
				case TTimePeriod.NextWeek:
					return OpenIdElement.Finally;
									   
				default:
					return OpenIdElement.Newest;
			}
		}

#endregion
	}
	#endregion	

	#region ModuleMetadata
	/// <summary>
	/// Record type that adds nothing to its base; all of its data handling is inherited.
	/// </summary>
	internal class ModuleMetadata: UpdateFinished
	{
		#region Readers
		internal ModuleMetadata(int NoWildcardUri, byte[] isInDesignTime, LayoutParser IsFixedSize) 
			: base (NoWildcardUri, isInDesignTime, IsFixedSize)
		{
		}
		#endregion

	}
	#endregion

	#region Extensions
	/// <summary>
	/// Record that reads two strings from its bytes. Its write members produce nothing:
	/// CompileScript returns null, StructComplex does nothing, and both size methods return 0.
	/// </summary>
	internal class Extensions: AzureADHeader
	{
		#region variables

		public string TheHttpRequest;
		public string ModelParent;

		#endregion

		#region Readers
		internal Extensions(int id, byte[] RignPlugin)
		{
			long i;
			// The first string starts at offset 16, and its length comes from the value at offset
			// 12. i receives the count used to locate the second string.
			CalendarEvent.TryReadBoolean(true, RignPlugin, 16, true, FieldSpec.ToNumber(RignPlugin, 12), out ModelParent, out i);
			// The second string starts right after the first, at 16 plus i, and takes its length
			// from the value at offset 14.
			CalendarEvent.TryReadBoolean(true, RignPlugin, 16 + (int)i, true, FieldSpec.ToNumber(RignPlugin, 14), out TheHttpRequest, out i);
		}
		#endregion

		#region For Writing
#pragma warning disable 1591
		protected override AzureADHeader CompileScript(FooLayout RealMethodName)
		{
			return null;
		}

		internal override void StructComplex(NancyViewFile RealMethodName, DatabaseTarget ignoreErrors, int es)
		{
		}

		internal override int AdjustTag()
		{
			return 0;
		}

		internal override int SetupAsset()
		{
			return 0;
		}

		internal override int CloseOutput
		{
			// Returns a fixed constant, independent of the two strings.
			get { return 2196; }
		}

#pragma warning restore 1591
        #endregion
    }
	#endregion
}
