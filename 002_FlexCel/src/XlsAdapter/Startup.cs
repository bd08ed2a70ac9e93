/*
 * Converts conditional-format rules to and from their binary record form. HandleEvent writes a
 * six-byte header (rule type, comparison type, two formula lengths), then the format block that
 * ClearBackStack builds from the rule's TDxfRecord, then the encoded formulas. Rules that are not
 * cell-value comparisons get a formula built by TestCleanup and its per-kind builders. GetHostName
 * reads a record back: GetWorkItem and its block readers rebuild the format, and UsageVector
 * parses the formulas. Both directions share one 32-bit flags word from WithTimeout, so the block
 * order written and read must match.
 */
#nullable disable
using FlexCel.Core;
using System;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Holds no state beyond the inherited record; every encoder and builder is static, and only
	/// GetCollection and GetHostName are instance members, with GetHostName reading the inherited
	/// RecordData.
	/// </summary>
	class Startup : TXlsRecord
	{
		/// <summary>
		/// Raw token-kind values used while building rule formulas. SavedCulture and IteratorBody
		/// go to CredWrite for most function tokens, UpdateAccount for the ISBLANK and ISERROR
		/// calls in CheckNode, FirstPrepareId for every Model11 reference, and BlockComment for the
		/// range references in CheckNode.
		/// </summary>
		private const FlexCel.Core.TParsedTokenKind SavedCulture = (FlexCel.Core.TParsedTokenKind)66;
		private const FlexCel.Core.TParsedTokenKind IteratorBody = (FlexCel.Core.TParsedTokenKind)65;
		private const FlexCel.Core.TParsedTokenKind FirstPrepareId = (FlexCel.Core.TParsedTokenKind)76;
		private const FlexCel.Core.TParsedTokenKind UpdateAccount = (FlexCel.Core.TParsedTokenKind)97;
		private const FlexCel.Core.TParsedTokenKind BlockComment = (FlexCel.Core.TParsedTokenKind)101;

		/// <summary>
		/// Passes the record id, its data bytes and any continuation straight to the base record;
		/// the parsing methods later read those bytes through RecordData.
		/// </summary>
		public Startup(int linesActiveEvent, byte[] stepBaseCache, TContinueRecord validationStruct)
		    : base(linesActiveEvent, stepBaseCache, validationStruct)
		{

		}

		/// <summary>
		/// Builds the 32-bit flags word written at the start of the format block. Set bits 0x400 to
		/// 0x2000 mean a border side is not applied and 0x10000 to 0x40000 mean a fill part is not
		/// applied; 0x2000000, 0x4000000, 0x10000000 and 0x20000000 mark number format, font,
		/// border and fill blocks as present. Example: a record with only a font applied gives
		/// 0x3FFF, then 0xFFFF, 0x7FFFF, 0xFFFFF and 0x803FFFFF, and finally 0x843FFFFF. Presence
		/// bits 0x8000000 and 0x40000000, which GetWorkItem tests for alignment and protection, are
		/// never set here.
		/// </summary>
		private static Int64 WithTimeout(TDxfRecord clockThrough, bool lastChar)
		{
			// With no format record, a fixed word is returned whose bits from 0x2000000 upward are
			// all clear, so a reader finds no format blocks after it.
			if (clockThrough == null) return 0x803F3FFFL;

			// The low bits 0x3FF and, further down, 0x80000000 are always set, so UpdateToken on
			// the reading side treats every alignment part as not applied in records written here.
			Int64 space = 0x3FFL;
			// A null CleanList counts as every side not applied, so the four border flags below
			// are set together in that case.
			if (clockThrough.CleanList == null || !clockThrough.CleanList.Left) space |= 0x400L;
			if (clockThrough.CleanList == null || !clockThrough.CleanList.Right) space |= 0x800L;
			if (clockThrough.CleanList == null || !clockThrough.CleanList.Top) space |= 0x1000L;
			if (clockThrough.CleanList == null || !clockThrough.CleanList.Bottom) space |= 0x2000L;
			// Bits 0xC000 are always set and have no reader in this class.
			space |= 0xC000L;

			// JavaLegacy is a struct, so it is read without a null check; each false fill part
			// sets its own not-applied bit, which ParseTrue tests with the same masks.
			if (!clockThrough.JavaLegacy.Pattern) space |= 0x10000L;
			if (!clockThrough.JavaLegacy.FgColor) space |= 0x20000L;
			if (!clockThrough.JavaLegacy.BgColor) space |= 0x40000L;
			// Always sets 0x80000000 together with 0x300000, which makes UpdateToken skip its
			// XRepeat field whatever the alignment word holds.
			space |= 0x80300000L;

			// The number-format block is announced only when the caller asked to write it and a
			// format exists; otherwise 0x80000 is set, and GetMax on reading then skips the
			// block's bytes without assigning a format.
			if (lastChar && clockThrough.WorkWrite != null) space |= 0x2000000L;
			else space |= 0x80000L;

			// Presence bits follow the same emptiness tests that HandleEvent uses to size the
			// buffer, so the size and the blocks written stay in step.
			if (clockThrough.CacheMRUList != null && !clockThrough.CacheMRUList.IsEmpty) space |= 0x4000000L;
			if (clockThrough.CleanList != null && !clockThrough.CleanList.IsEmpty) space |= 0x10000000L;
			if (!clockThrough.JavaLegacy.IsEmpty) space |= 0x20000000L;

			return space;
		}

		/// <summary>
		/// Writes the format block for initCount into benchThrow at getResourceSizeMapSize and
		/// returns the offset just past it. Layout: a six-byte prefix with the flags word, then in
		/// order an optional number format, a 118-byte font block, an 8-byte border block and a
		/// 4-byte fill block. Bytes of a block that are not set are left as found, so the caller
		/// must pass a zeroed buffer. initCount may be null only when all four block switches are
		/// false.
		/// </summary>
		public static int ClearBackStack(IFlexCelPalette palette, TDxfRecord initCount, bool forceInstance, bool progress, bool browser, bool firstUnboundInvalidate, byte[] benchThrow, int getResourceSizeMapSize)
		{
			// The flags word takes bytes 0 to 3 of the prefix; byte 4 is the low byte of the
			// 16-bit attribute field that GetWorkItem reads at the same place.
			FlexCel.Core.ByteArrayConverter.SetUInt32(benchThrow, getResourceSizeMapSize, WithTimeout(initCount, forceInstance));
			const int DummyTracker = 128;
			benchThrow[getResourceSizeMapSize + 5] = (byte)DummyTracker;
			// id keeps the prefix start so bit 1 of the attribute field can be set after the
			// offset has moved on.
			int id = getResourceSizeMapSize;
			getResourceSizeMapSize += 6;

			// Number-format block: two bytes holding a built-in id, or a length-prefixed string.
			// HandleEvent always passes false here, so rule records carry no number format.
			if (forceInstance)
			{
				// AddKnownType is true when the built-in format for the record's id has the same
				// text, so the id byte alone is enough; GetMax reads it from the same second byte.
				if (AddKnownType(initCount))
				{
					benchThrow[getResourceSizeMapSize + 1] = (byte)initCount.WorkWrite.k2965bfd86518452b8f660fc81a2ba44b;
					getResourceSizeMapSize += 2;
				}
				else
				{
					const int TracedNodeAnonymousClass = 1;
					// Bit 1 of the attribute field tells GetMax to read a string instead of an id.
					benchThrow[id + 4] |= TracedNodeAnonymousClass;
					var resource = new TXlsString(TStringLengthType.TwoBytes, initCount.WorkWrite.zef0009545661476b9b611790bfcfe129, null, false);
					// The stored length counts its own two bytes plus the string bytes, so GetMax
					// can skip the whole entry by adding that value to its offset.
					FlexCel.Core.ByteArrayConverter.SetUInt16(benchThrow, getResourceSizeMapSize, 2 + resource.OpenReadAsync());
					getResourceSizeMapSize += 2;
					resource.BuildKey(benchThrow, getResourceSizeMapSize);
					getResourceSizeMapSize += (int)resource.OpenReadAsync();
				}
			}

			// Font block, 118 bytes. Size, style, weight, script, underline and color sit at fixed
			// offsets 64 to 80. The flag bytes at 88, 92 and 96 mark which of them apply, and
			// AtomHat2 reads all of them at the same offsets.
			if (progress)
			{
				// uint.MaxValue stands for "size not applied"; AtomHat2 turns any other value back
				// into Size20.
				if (initCount.CacheMRUList.Size20)
					FlexCel.Core.ByteArrayConverter.SetUInt32(benchThrow, getResourceSizeMapSize + 64, initCount.SizeOrders.Size20);
				else
					FlexCel.Core.ByteArrayConverter.SetUInt32(benchThrow, getResourceSizeMapSize + 64, uint.MaxValue);

				// Italic sets the whole style byte at offset 68, and strikeout is OR-ed in
				// afterwards so both can coexist. Weight 700 or 400 is written here, and the
				// reader treats any value above 600 as bold.
				if (initCount.CacheMRUList.FormatJson())
				{
					if ((initCount.SizeOrders.Style & TFlxFontStyles.Italic) != 0)
						benchThrow[getResourceSizeMapSize + 68] = 2;
					if ((initCount.SizeOrders.Style & TFlxFontStyles.Bold) != 0)
						FlexCel.Core.ByteArrayConverter.SetUInt16(benchThrow, getResourceSizeMapSize + 72, 700);
					else
						FlexCel.Core.ByteArrayConverter.SetUInt16(benchThrow, getResourceSizeMapSize + 72, 400);
				}

				// The strikeout bit 128 is written into the style byte only when both the apply
				// flag and the style bit are set.
				if (initCount.CacheMRUList.HasStyleStrikeout() && (initCount.SizeOrders.Style & TFlxFontStyles.StrikeOut) != 0)
					benchThrow[getResourceSizeMapSize + 68] |= DummyTracker;

				// When both script styles are set, subscript is written second and wins, leaving 2
				// at offset 74.
				if (initCount.CacheMRUList.FileTouched())
				{
					if ((initCount.SizeOrders.Style & TFlxFontStyles.Superscript) != 0)
						benchThrow[getResourceSizeMapSize + 74] = 1;
					if ((initCount.SizeOrders.Style & TFlxFontStyles.Subscript) != 0)
						benchThrow[getResourceSizeMapSize + 74] = 2;
				}

				// Only the four underline kinds in the switch write a code; any other value leaves
				// offset 76 at zero, which AtomHat2 maps back to TFlxUnderline.None.
				if (initCount.CacheMRUList.Underline)
				{
					TFlxUnderline VP = initCount.SizeOrders.Underline;

					switch (VP)
					{
						case TFlxUnderline.Single:
							benchThrow[getResourceSizeMapSize + 76] = 1;
							break;
						case TFlxUnderline.Double:
							benchThrow[getResourceSizeMapSize + 76] = 2;
							break;
						case TFlxUnderline.SingleAccounting:
							benchThrow[getResourceSizeMapSize + 76] = 33;
							break;
						case TFlxUnderline.DoubleAccounting:
							benchThrow[getResourceSizeMapSize + 76] = 34;
							break;
					}
				}

				// The color is resolved against the palette with font-automatic handling;
				// uint.MaxValue again means not applied.
				if (initCount.CacheMRUList.Color)
					FlexCel.Core.ByteArrayConverter.SetUInt32(benchThrow, getResourceSizeMapSize + 80, initCount.SizeOrders.Color.AsSucceeded(palette, TAutomaticColor.Font));
				else
					FlexCel.Core.ByteArrayConverter.SetUInt32(benchThrow, getResourceSizeMapSize + 80, uint.MaxValue);

				// Offset 88 starts at 24; bit 2 is added when bold and italic are not applied and
				// bit 128 when strikeout is not applied, the same bits AtomHat2 tests.
				benchThrow[getResourceSizeMapSize + 88] = 24;
				if (!initCount.CacheMRUList.FormatJson())
					benchThrow[getResourceSizeMapSize + 88] |= 2;
				if (!initCount.CacheMRUList.HasStyleStrikeout())
					benchThrow[getResourceSizeMapSize + 88] |= DummyTracker;
				// Non-zero at offset 92 or 96 means script or underline is not applied; the reader
				// compares the whole 32-bit value with zero.
				if (!initCount.CacheMRUList.FileTouched())
					benchThrow[getResourceSizeMapSize + 92] = 1;
				if (!initCount.CacheMRUList.Underline)
					benchThrow[getResourceSizeMapSize + 96] = 1;

				const int HiringForm = 1;
				benchThrow[getResourceSizeMapSize + 116] = (byte)HiringForm;

				// The font block always takes 118 bytes whatever was applied, matching the +118 in
				// HandleEvent's size sum and in AtomHat2.
				getResourceSizeMapSize += 118;
			}

			// Border block, 8 bytes. Byte 0 holds the left style in its low nibble and the right
			// style in its high nibble, and byte 1 does the same for top and bottom. For example
			// left style 1 and right style 2 give 0x21.
			if (browser)
			{
				int borderBr = 0;
				if (initCount.CleanList.Left) borderBr |= ((int)initCount.Widgets.Left.Style & 0xF);
				if (initCount.CleanList.Right) borderBr |= ((int)initCount.Widgets.Right.Style & 0xF) << 4;
				benchThrow[getResourceSizeMapSize] = (byte)borderBr;

				int borderUi = 0;
				if (initCount.CleanList.Top) borderUi |= ((int)initCount.Widgets.Top.Style & 0xF);
				if (initCount.CleanList.Bottom) borderUi |= ((int)initCount.Widgets.Bottom.Style & 0xF) << 4;
				benchThrow[getResourceSizeMapSize + 1] = (byte)borderUi;

				// Each 16-bit color word packs two 7-bit palette colors, the second shifted by 7.
				// RoundingNeeded reads both words as one 32-bit value and takes top and bottom
				// from bits 16 and 23.
				int borderColor1 = 0x0;
				if (initCount.CleanList.Left) borderColor1 = initCount.Widgets.Left.Color.AsSucceeded(palette, TAutomaticColor.DefaultForeground);
				// The left color is assigned and the right one OR-ed in, so a side that is not
				// applied contributes zero.
				if (initCount.CleanList.Right) borderColor1 |= initCount.Widgets.Right.Color.AsSucceeded(palette, TAutomaticColor.DefaultForeground) << 7;
				FlexCel.Core.ByteArrayConverter.SetUInt16(benchThrow, getResourceSizeMapSize + 2, borderColor1);

				int borderColor2 = 0x0;
				if (initCount.CleanList.Top) borderColor2 = initCount.Widgets.Top.Color.AsSucceeded(palette, TAutomaticColor.DefaultForeground);
				if (initCount.CleanList.Bottom) borderColor2 |= initCount.Widgets.Bottom.Color.AsSucceeded(palette, TAutomaticColor.DefaultForeground) << 7;
				FlexCel.Core.ByteArrayConverter.SetUInt16(benchThrow, getResourceSizeMapSize + 4, borderColor2);

				// The border block occupies 8 bytes, of which only the first six are written here.
				getResourceSizeMapSize += 8;
			}

			// Fill block, 4 bytes. Byte 1 carries the pattern and bytes 2 and 3 the foreground and
			// background colors.
			if (firstUnboundInvalidate)
			{
				TFlxPatternStyle Pattern = initCount.MvvmCross.Pattern;
				TExcelColor bgColor = initCount.MvvmCross.BgColor;
				TExcelColor fgColor = initCount.MvvmCross.FgColor;
				// A gradient cannot be stored in this block, so it is written as a solid fill in
				// the first gradient stop's color with an automatic background. With no stops, the
				// fill's own foreground color is kept.
				if (Pattern == TFlxPatternStyle.Gradient)
				{
					Pattern = TFlxPatternStyle.Solid;
					bgColor = TExcelColor.Automatic;
					if (initCount.MvvmCross.Gradient.Stops.Length != 0)
						fgColor = initCount.MvvmCross.Gradient.Stops[0].Color;
				} 

				// The pattern is stored minus one in the upper six bits of byte 1. Example:
				// pattern value 2 gives (1 << 2) = 4, and ParseTrue reads (4 >> 2) & 0x3F = 1 and
				// adds one back.
				if (initCount.JavaLegacy.Pattern) benchThrow[getResourceSizeMapSize + 1] = (byte)((((int)Pattern - 1) << 2) & 0xFC);
				int colorByte = 0;
				// Both colors are masked to 7 bits, foreground in bits 0 to 6 and background in
				// bits 7 to 13, the same split ParseTrue undoes.
				if (initCount.JavaLegacy.FgColor) colorByte = fgColor.AsSucceeded(palette, TAutomaticColor.DefaultForeground) & 127;
				if (initCount.JavaLegacy.BgColor) colorByte += (bgColor.AsSucceeded(palette, TAutomaticColor.DefaultBackground) & 127) << 7;
				FlexCel.Core.ByteArrayConverter.SetUInt16(benchThrow, getResourceSizeMapSize + 2, colorByte);
				getResourceSizeMapSize += 4;
			}
			return getResourceSizeMapSize;
		}

		/// <summary>
		/// True when the built-in format looked up by the record's id has exactly the record's
		/// format text; ClearBackStack then writes the id instead of the string.
		/// </summary>
		public static bool AddKnownType(TDxfRecord BmtInternal) => TFormatList.InjectIntoCss(BmtInternal.WorkWrite.k2965bfd86518452b8f660fc81a2ba44b) == BmtInternal.WorkWrite.zef0009545661476b9b611790bfcfe129;

		/// <summary>
		/// Encodes one rule into record bytes. It always sets varNesting to the total size: 12
		/// fixed bytes (header and format prefix) plus the formula bytes and each format block
		/// present. When maintainRtt is true it stops after that and returns null, so callers can
		/// size a record without building it. Example: one 10-byte formula with font and border
		/// applied gives 12 + 10 + 118 + 8 = 148.
		/// </summary>
		public static byte[] HandleEvent(FlexCel.Core.TTokenCache state5Complete, TDxfList cLTable, TCondFmtRule workDefaultRB, TCellRangeRecordList inBytes, TNameList SSTUpdateState, IFlexCelPalette join, bool maintainRtt, out int varNesting)
		{
			varNesting = 0;
			byte[] cf;
			byte[] bdrEnd;
			byte saveQME = 0;
			byte stratByte = 0;
			int cfSize = 0;
			int bdrEndSize = 0;
			// A cell-value rule stores its own one or two formulas and its comparison type; every
			// other kind gets one formula built from the rule by TestCleanup.
			if (workDefaultRB.Kind == TConditionalFormatKind.CellIs)
			{
				if (workDefaultRB.Formula1 != null) 
				{
					// Each formula is encoded with the name list so name references resolve; a
					// null formula leaves its length at zero in the header.
					cf = TFormulaEncoder.Encode(SSTUpdateState, workDefaultRB.Formula1, TFormulaKind.StateLoaded, out cfSize);
				}
				else 
				{
					cf = null;
				}
				if (workDefaultRB.Formula2 != null) 
				{
					bdrEnd = TFormulaEncoder.Encode(SSTUpdateState, workDefaultRB.Formula2, TFormulaKind.StateLoaded, out bdrEndSize);
				}
				else 
				{
					bdrEnd = null;
				}

				// Byte 0 is 1 for a cell-value rule and 2 otherwise; GetHostName treats only 1 as
				// cell-value.
				stratByte = 1;
				saveQME = (byte) workDefaultRB.ConditionType;
			}
			else
			{
				// Only the first range of the rule is used by the built formulas. The builder may
				// return null, for example for an unhandled time period, and the record then
				// carries no formula.
				TParsedTokenList DefaultInfoToken = TestCleanup(workDefaultRB, state5Complete, inBytes[0]);
				if (DefaultInfoToken != null) 
				{
					cf = TFormulaEncoder.Encode(SSTUpdateState, DefaultInfoToken, TFormulaKind.StateLoaded, out cfSize);
				}
				else 
				{
					cf = null;
				}
				bdrEnd = null;

				stratByte = 2;
			}

			TDxfRecord field = null;
			bool firstUnbound = false;

			bool firstChar = false;
			bool inclusivePriority = false;
			// An index outside the format list leaves field null and all three block switches
			// false, so the record gets a flags word with no format blocks.
			if (workDefaultRB.FormatIndex >=0 && workDefaultRB.FormatIndex < cLTable.h3afd4e0c73584368a0ef42f3ce351f21)
			{
				field = cLTable[workDefaultRB.FormatIndex];
				firstUnbound = field.CacheMRUList != null && !field.CacheMRUList.IsEmpty;
				firstChar = field.CleanList != null && !field.CleanList.IsEmpty;
				inclusivePriority = !field.JavaLegacy.IsEmpty;
			}

			// Block sizes here must match what ClearBackStack writes: 118 for font, 8 for border,
			// 4 for fill.
			int delegateEvent = 0;
			if (cf != null) delegateEvent += cf.Length;
			if (bdrEnd != null) delegateEvent += bdrEnd.Length;
			if (firstUnbound) delegateEvent +=118;
			if (firstChar) delegateEvent += 8;
			if (inclusivePriority) delegateEvent += 4;

			varNesting = 12 + delegateEvent;

			if (maintainRtt) return null;

			// The new array starts zeroed, which ClearBackStack relies on for every byte it does
			// not set.
			byte[] args = new byte[varNesting];

			args[0] = stratByte;
			args[1] = saveQME;

			// Bytes 2 and 4 hold the first and second formula lengths; an absent formula keeps
			// zero, which GetHostName reads as no formula.
			if (cf != null)
				FlexCel.Core.ByteArrayConverter.SetUInt16(args, 2, cfSize);
			if (bdrEnd != null)
				FlexCel.Core.ByteArrayConverter.SetUInt16(args, 4, bdrEndSize);

			// The format block starts right after the six header bytes, as GetHostName expects
			// when it begins parsing at 6.
			int pos = 6;

			// The number-format switch is false, so only font, border and fill blocks can follow
			// the prefix.
			pos = ClearBackStack(join, field, false, firstUnbound, firstChar, inclusivePriority, args, pos);

			// Formulas follow the format block, first then second, in the order GetHostName reads
			// them.
			if (cf != null)
			{
				Array.Copy(cf, 0, args, pos, cf.Length);
				pos += cf.Length;
			}
			if (bdrEnd != null)
			{
				Array.Copy(bdrEnd, 0, args, pos, bdrEnd.Length);
				pos += bdrEnd.Length;
			}
			return args;
		}

		/// <summary>
		/// Picks a formula builder by rule kind. Expression rules return their own first formula
		/// unchanged. AboveAverage uses CheckNode when StdDev is zero and RegisterRef otherwise.
		/// CellIs and any kind not listed return null. Every built list is in postfix order:
		/// operands come before the function or operator that consumes them.
		/// </summary>
		public static TParsedTokenList TestCleanup(TCondFmtRule workDefaultRB, FlexCel.Core.TTokenCache converterName, TCellRangeRecord validationsDep)
		{
			switch (workDefaultRB.Kind)
			{
				case TConditionalFormatKind.Expression:
					return workDefaultRB.Formula1;

				case TConditionalFormatKind.TopN:
					return AddSyntaxError(workDefaultRB, converterName, validationsDep);

				case TConditionalFormatKind.UniqueValues:
					return AppendFormat(converterName, validationsDep, false);

				case TConditionalFormatKind.DuplicateValues:
					return AppendFormat(converterName, validationsDep, true);

				case TConditionalFormatKind.ContainsText:
					return TestBlueInfo(workDefaultRB, converterName, true);

				case TConditionalFormatKind.NotContainsText:
					return TestBlueInfo(workDefaultRB, converterName, false);

				case TConditionalFormatKind.BeginsWith:
					return ClearOptions(workDefaultRB, converterName, true);

				case TConditionalFormatKind.EndsWith:
					return ClearOptions(workDefaultRB, converterName, false);

				case TConditionalFormatKind.ContainsBlanks:
					return ParseValuePair(workDefaultRB, converterName, true);

				case TConditionalFormatKind.NotContainsBlanks:
					return ParseValuePair(workDefaultRB, converterName, false);

				case TConditionalFormatKind.ContainsErrors:
					return GetDatabase(workDefaultRB, converterName, true);

				case TConditionalFormatKind.NotContainsErrors:
					return GetDatabase(workDefaultRB, converterName, false);

				case TConditionalFormatKind.TimePeriod:
					return AddImport(workDefaultRB.TimePeriod, converterName);

				case TConditionalFormatKind.AboveAverage:
					if (workDefaultRB.StdDev == 0)
						return CheckNode(workDefaultRB, converterName, validationsDep);
					return RegisterRef(workDefaultRB, converterName, validationsDep);
			}

			return null;
		}

		/// <summary>
		/// Top/bottom N. When SavedHome is set, the rank count is derived from RemovedIn3 as a
		/// share of the range count, truncated with INT, and falls back to the range's MIN or MAX
		/// through IF. Otherwise the cell is compared against the N-th largest or smallest value.
		/// ConfirmName switches SMALL/LARGE, the percent form's MIN/MAX and the comparison direction.
		/// </summary>
		private static TParsedTokenList AddSyntaxError(TCondFmtRule checkReplEval, FlexCel.Core.TTokenCache callPkgKeySig, TCellRangeRecord headerWithoutChecksum) 
		{
			// Function tokens carry their argument count; COUNT counts the range, and SMALL or
			// LARGE is picked from IsBottom.
			var countIf = ByteConstant.CredWrite(SavedCulture, FlexCel.Core.BuiltInFunctionTable.GetByName("COUNT"), 1, callPkgKeySig);
			var aux = checkReplEval.IsBottom ? "SMALL" : "LARGE";
			var if2 = ByteConstant.CredWrite(IteratorBody, FlexCel.Core.BuiltInFunctionTable.GetByName(aux), 2, callPkgKeySig);
			FlexCel.Core.TParsedToken comma3 = checkReplEval.IsBottom ? FlexCel.Core.TGreaterOrEqualToken.ImContext : FlexCel.Core.SimpleMessage.SetQuota;

			// In the percent form the rank expression, COUNT(range) combined with Rank and
			// multiplied, then INT, appears twice: once for the test against 0 inside IF and once
			// as the SMALL or LARGE position.
			if (checkReplEval.IsPercent)
			{
				var comma2 = ByteConstant.CredWrite(IteratorBody, FlexCel.Core.BuiltInFunctionTable.GetByName("INT"), 1, callPkgKeySig);
				var rank = ByteConstant.CredWrite(SavedCulture, FlexCel.Core.BuiltInFunctionTable.GetByName("IF"), 3, callPkgKeySig);
				var aux1 = checkReplEval.IsBottom ? "MIN" : "MAX";
				var if1 = ByteConstant.CredWrite(SavedCulture, FlexCel.Core.BuiltInFunctionTable.GetByName(aux1), 1, callPkgKeySig);
				return new TParsedTokenList(new FlexCel.Core.JsonSerializer(FlexCel.Core.TParsedTokenKind.RangeReference, headerWithoutChecksum.FirstRow, headerWithoutChecksum.FirstCol, true, true, headerWithoutChecksum.LastRow, headerWithoutChecksum.LastCol, true, true),
					countIf, new FlexCel.Core.SetContentType(checkReplEval.Rank), FlexCel.Core.Installation.NewEnd, FlexCel.Core.TMultiplyToken.Stopping, comma2, new FlexCel.Core.SetContentType(0), TGreaterThanToken.CSByte, new FlexCel.Core.HslaFunction(18),
					new FlexCel.Core.JsonSerializer(FlexCel.Core.TParsedTokenKind.RangeReference, headerWithoutChecksum.FirstRow, headerWithoutChecksum.FirstCol, true, true, headerWithoutChecksum.LastRow, headerWithoutChecksum.LastCol, true, true),
					new FlexCel.Core.JsonSerializer(FlexCel.Core.TParsedTokenKind.RangeReference, headerWithoutChecksum.FirstRow, headerWithoutChecksum.FirstCol, true, true, headerWithoutChecksum.LastRow, headerWithoutChecksum.LastCol, true, true),
					countIf, new FlexCel.Core.SetContentType(checkReplEval.Rank), FlexCel.Core.Installation.NewEnd, FlexCel.Core.TMultiplyToken.Stopping, comma2, if2, new SearchCommands(23), callPkgKeySig.PlusTest(ConferenceDao.SourceId, 1, false),
					new FlexCel.Core.JsonSerializer(FlexCel.Core.TParsedTokenKind.RangeReference, headerWithoutChecksum.FirstRow, headerWithoutChecksum.FirstCol, true, true, headerWithoutChecksum.LastRow, headerWithoutChecksum.LastCol, true, true),
					if1, new SearchCommands(23), rank, new Model11(FirstPrepareId, 0, 0, false, false, AtomController.Inherited),
					comma3);
			}
			else
			{
				// Without the percent flag the position is MIN(Rank, COUNT(range)), so a rank
				// larger than the range is capped. Example: Rank 10 on a range holding 4 values
				// uses the 4th value.
				var comma1 = "MIN";
				var if3 = ByteConstant.CredWrite(SavedCulture, FlexCel.Core.BuiltInFunctionTable.GetByName(comma1), 2, callPkgKeySig);

				// The N-th value is compared with the Model11 reference using comma3; for a bottom
				// rule that is the greater-or-equal token, so the cell matches when it is at or
				// below the N-th smallest value.
				return new TParsedTokenList(new FlexCel.Core.JsonSerializer(FlexCel.Core.TParsedTokenKind.RangeReference, headerWithoutChecksum.FirstRow, headerWithoutChecksum.FirstCol, true, true, headerWithoutChecksum.LastRow, headerWithoutChecksum.LastCol, true, true),
					FlexCel.Core.Murmur3AUnsafe.MethodDefOrRef, callPkgKeySig.PlusTest(ConferenceDao.SourceId, 1, false), new FlexCel.Core.SetContentType(checkReplEval.Rank),
					new FlexCel.Core.JsonSerializer(FlexCel.Core.TParsedTokenKind.RangeReference, headerWithoutChecksum.FirstRow, headerWithoutChecksum.FirstCol, true, true, headerWithoutChecksum.LastRow, headerWithoutChecksum.LastCol, true, true),
					countIf, if3, if2, new Model11(FirstPrepareId, 0, 0, false, false, AtomController.Inherited),
					comma3);
			}
				
		}

		/// <summary>
		/// Builds AND(COUNTIF(range, cell) compare 1, NOT(ISBLANK(cell))). Duplicates use the
		/// greater-than token and unique values the equal token, so a value counted twice matches
		/// as duplicate and once as unique, while blank cells never match.
		/// </summary>
		private static TParsedTokenList AppendFormat(FlexCel.Core.TTokenCache addAddressMap, TCellRangeRecord clearServicesEnum, bool invokeId) 
		{
			var countIf = ByteConstant.CredWrite(IteratorBody, FlexCel.Core.BuiltInFunctionTable.GetByName("COUNTIF"), 2, addAddressMap);
			var isBlank = ByteConstant.CredWrite(IteratorBody, FlexCel.Core.BuiltInFunctionTable.GetByName("ISBLANK"), 1, addAddressMap);
			var notFunc = ByteConstant.CredWrite(IteratorBody, FlexCel.Core.BuiltInFunctionTable.GetByName("NOT"), 1, addAddressMap);
			var andFunc = ByteConstant.CredWrite(SavedCulture, FlexCel.Core.BuiltInFunctionTable.GetByName("AND"), 2, addAddressMap);
			FlexCel.Core.TParsedToken compare = invokeId ? TGreaterThanToken.CSByte : FlexCel.Core.TEqualToken.PackManager;
			return new TParsedTokenList(new FlexCel.Core.JsonSerializer(FlexCel.Core.TParsedTokenKind.RangeReference, clearServicesEnum.FirstRow, clearServicesEnum.FirstCol, true, true, clearServicesEnum.LastRow, clearServicesEnum.LastCol, true, true), 
				addAddressMap.PlusTest(ConferenceDao.SourceId, 1, false), new Model11(FirstPrepareId, 0, 0, false, false, AtomController.Inherited), 
				countIf, 
				new FlexCel.Core.SetContentType(1), 
				compare,
				new Model11(FirstPrepareId, 0, 0, false, false, AtomController.Inherited), 
				isBlank,
				notFunc,
				andFunc
				); 
		}

		/// <summary>
		/// Builds a SEARCH of the rule's text in the cell wrapped in ISERROR, with NOT added for
		/// the contains kind. So ContainsText matches when the search succeeds and NotContainsText
		/// when it fails. Formula1 holds the search text and must be set.
		/// </summary>
		private static TParsedTokenList TestBlueInfo(TCondFmtRule checkReplEval, FlexCel.Core.TTokenCache labelSetOffset, bool checkFuncOffsetBit) 
		{
			var search = ByteConstant.CredWrite(SavedCulture, FlexCel.Core.BuiltInFunctionTable.GetByName("SEARCH"), 2, labelSetOffset);
			var isError = ByteConstant.CredWrite(IteratorBody, FlexCel.Core.BuiltInFunctionTable.GetByName("ISERROR"), 1, labelSetOffset);
			var not = ByteConstant.CredWrite(IteratorBody, FlexCel.Core.BuiltInFunctionTable.GetByName("NOT"), 1, labelSetOffset);
			// The extra slots are the reference, SEARCH and ISERROR, plus NOT in the contains
			// case.
			var argCount = checkFuncOffsetBit ? 4 : 3;
			var num = checkReplEval.Formula1.Count;

			// The text tokens come first because SEARCH takes the text as its first argument; the
			// remaining slots are filled in right after.
			var tokenList = GivenBundle(checkReplEval, argCount, num);

			tokenList[num] = new Model11(FirstPrepareId, 0, 0, false, false, AtomController.Inherited);
			tokenList[num + 1] = search;
			tokenList[num + 2] = isError;
			if (checkFuncOffsetBit) tokenList[num + 3] = not;
			return new TParsedTokenList(tokenList);
		}
		 
		/// <summary>
		/// Returns an array with room for the rule's Formula1 tokens plus argCount more; the first
		/// itemsWritten entries come from Formula1 through FillFromStatic and TestNoLock, and the
		/// rest stay null for the caller.
		/// </summary>
		private static FlexCel.Core.TParsedToken[] GivenBundle(TCondFmtRule ruleEntity, int argCount, int itemsWritten)
		{
			var retVal = new FlexCel.Core.TParsedToken[itemsWritten + argCount];
			for (int i = 0; i < itemsWritten; i++)
			{
				retVal[i] = ruleEntity.Formula1.FillFromStatic(i).TestNoLock();
			}

			return retVal;
		}

		/// <summary>
		/// Builds LEFT(cell, LEN(text)) = text for BeginsWith, or RIGHT for EndsWith. The text
		/// tokens are needed twice, once inside LEN and once for the comparison, hence the doubled
		/// count.
		/// </summary>
		private static TParsedTokenList ClearOptions(TCondFmtRule testAction, FlexCel.Core.TTokenCache callPkgKeySig, bool doNextPop) 
		{
			var checkFunc2 = ByteConstant.CredWrite(IteratorBody, FlexCel.Core.BuiltInFunctionTable.GetByName("LEN"), 1, callPkgKeySig);
			var comma = FlexCel.Core.BuiltInFunctionTable.GetByName(doNextPop ? "LEFT" : "RIGHT");
			var checkFunc = ByteConstant.CredWrite(SavedCulture, comma, 2, callPkgKeySig);

			var argCount = 4;
			var num = testAction.Formula1.Count;

			// Layout for n text tokens: slot 0 is the reference, 1 to n the text, n+1 LEN, n+2
			// LEFT or RIGHT, n+3 to 2n+2 the text again, and 2n+3 the equal token. Example: n = 1
			// gives six slots.
			var tokenList = new FlexCel.Core.TParsedToken[argCount + num * 2]; 

			tokenList[0] = new Model11(FirstPrepareId, 0, 0, false, false, AtomController.Inherited);
			DropAllIndexes(testAction, num, tokenList, 1);

			tokenList[1 + num] = checkFunc2;
			tokenList[2 + num] = checkFunc;

			DropAllIndexes(testAction, num, tokenList, 3 + num);

			tokenList[3 + 2 * num] = FlexCel.Core.TEqualToken.PackManager;

			return new TParsedTokenList(tokenList);
		}

		/// <summary>
		/// Copies the rule's first popDrag Formula1 tokens into the array starting at
		/// includedMenuItem; the caller must have sized the array to hold them.
		/// </summary>
		private static void DropAllIndexes(TCondFmtRule selectFail, int popDrag, FlexCel.Core.TParsedToken[] kernFuncOffsetBound, int includedMenuItem) 
		{
			for (int i = 0; i < popDrag; i++)
			{
				kernFuncOffsetBound[i + includedMenuItem] = selectFail.Formula1.FillFromStatic(i).TestNoLock();
			}
		}

		/// <summary>
		/// Builds LEN(TRIM(cell)) compared with 0: equal for ContainsBlanks, greater-than for
		/// NotContainsBlanks, so a cell holding only spaces counts as blank.
		/// </summary>
		private static TParsedTokenList ParseValuePair(TCondFmtRule replIdent, FlexCel.Core.TTokenCache kernFunc, bool checkFunc) 
		{
			var kernFuncOffsetBit = ByteConstant.CredWrite(IteratorBody, FlexCel.Core.BuiltInFunctionTable.GetByName("TRIM"), 1, kernFunc);
			var aux = FlexCel.Core.BuiltInFunctionTable.GetByName("LEN");
			var cleanFuncOffsetBound = ByteConstant.CredWrite(IteratorBody, aux, 1, kernFunc);
			return new TParsedTokenList(new Model11(FirstPrepareId, 0, 0, false, false, AtomController.Inherited), 
				kernFuncOffsetBit, //returns the string trimmed 
				cleanFuncOffsetBound, //returns len(trimmed) 
				new FlexCel.Core.SetContentType(0),
				checkFunc ? FlexCel.Core.TEqualToken.PackManager : TGreaterThanToken.CSByte);
		}

		/// <summary>
		/// Builds ISERROR(cell), with NOT appended for the NotContainsErrors case.
		/// </summary>
		private static TParsedTokenList GetDatabase(TCondFmtRule ruleValue, FlexCel.Core.TTokenCache checkExpression, bool noCheck) 
		{
			var kernFunc = ByteConstant.CredWrite(IteratorBody, FlexCel.Core.BuiltInFunctionTable.GetByName("ISERROR"), 1, checkExpression);
			if (noCheck) 
				return new TParsedTokenList(new Model11(FirstPrepareId, 0, 0, false, false, AtomController.Inherited), kernFunc);
			var kernFunc2 = ByteConstant.CredWrite(IteratorBody, FlexCel.Core.BuiltInFunctionTable.GetByName("NOT"), 1, checkExpression);
			return new TParsedTokenList(new Model11(FirstPrepareId, 0, 0, false, false, AtomController.Inherited), kernFunc, kernFunc2);
		}

		/// <summary>
		/// Builds a date test on the referenced cell for a time period. The day comparisons use
		/// FLOOR(cell, 1) or ROUNDDOWN(cell, 0) to drop the time of day. Each list starts with the
		/// same CachedInterest token. A period not handled in the switch returns null.
		/// </summary>
		private static TParsedTokenList AddImport(TTimePeriod steppPathItem, FlexCel.Core.TTokenCache testAround) 
		{
			var today = ByteConstant.CredWrite(IteratorBody, FlexCel.Core.BuiltInFunctionTable.GetByName("TODAY"), 0, testAround);

			var floor2 = ByteConstant.CredWrite(IteratorBody, FlexCel.Core.BuiltInFunctionTable.GetByName("FLOOR"), 2, testAround);
			var and2 = ByteConstant.CredWrite(SavedCulture, FlexCel.Core.BuiltInFunctionTable.GetByName("AND"), 2, testAround);
			var and3 = ByteConstant.CredWrite(SavedCulture, FlexCel.Core.BuiltInFunctionTable.GetByName("AND"), 3, testAround);
			var or2 = ByteConstant.CredWrite(SavedCulture, FlexCel.Core.BuiltInFunctionTable.GetByName("OR"), 2, testAround);
			var roundDown = ByteConstant.CredWrite(IteratorBody, FlexCel.Core.BuiltInFunctionTable.GetByName("ROUNDDOWN"), 2, testAround);
			var weekDay = ByteConstant.CredWrite(FlexCel.Core.TParsedTokenKind.FuncVar, FlexCel.Core.BuiltInFunctionTable.GetByName("WEEKDAY"), 1, testAround);
			var month = ByteConstant.CredWrite(IteratorBody, FlexCel.Core.BuiltInFunctionTable.GetByName("MONTH"), 1, testAround);
			var year = ByteConstant.CredWrite(IteratorBody, FlexCel.Core.BuiltInFunctionTable.GetByName("YEAR"), 1, testAround);
			switch (steppPathItem)
			{
				// Today, Yesterday and Tomorrow compare FLOOR(cell, 1) with TODAY(), TODAY()-1 and
				// TODAY()+1.
				case TTimePeriod.Today:
					return new TParsedTokenList(FlexCel.Core.TextTool.CachedInterest, new Model11(FirstPrepareId, 0, 0, false, false, AtomController.Inherited), new FlexCel.Core.SetContentType(1), 
						floor2, today, FlexCel.Core.TEqualToken.PackManager);

				case TTimePeriod.Yesterday:
					return new TParsedTokenList(FlexCel.Core.TextTool.CachedInterest, new Model11(FirstPrepareId, 0, 0, false, false, AtomController.Inherited), new FlexCel.Core.SetContentType(1), 
						floor2, today, new FlexCel.Core.SetContentType(1), FlexCel.Core.TSubtractToken.NamedValue, FlexCel.Core.TEqualToken.PackManager);

				case TTimePeriod.Tomorrow:
					return new TParsedTokenList(FlexCel.Core.TextTool.CachedInterest, new Model11(FirstPrepareId, 0, 0, false, false, AtomController.Inherited), new FlexCel.Core.SetContentType(1), 
						floor2, 
						today, new FlexCel.Core.SetContentType(1), FlexCel.Core.TAddToken.INTERR, FlexCel.Core.TEqualToken.PackManager);

				// Last7Days needs two tests joined by AND: TODAY() minus the day is bounded by 6,
				// and the day is bounded by TODAY(), both with the SetQuota comparison.
				case TTimePeriod.Last7Days:
					return new TParsedTokenList(FlexCel.Core.TextTool.CachedInterest, today, new Model11(FirstPrepareId, 0, 0, false, false, AtomController.Inherited), new FlexCel.Core.SetContentType(1), 
						floor2, FlexCel.Core.TSubtractToken.NamedValue, new FlexCel.Core.SetContentType(6), FlexCel.Core.SimpleMessage.SetQuota, 
						new Model11(FirstPrepareId, 0, 0, false, false, AtomController.Inherited), new FlexCel.Core.SetContentType(1),	 
						floor2, today, FlexCel.Core.SimpleMessage.SetQuota,
						and2);

				// ThisMonth requires both MONTH and YEAR of the cell to equal those of TODAY().
				case TTimePeriod.ThisMonth:
					return new TParsedTokenList(FlexCel.Core.TextTool.CachedInterest, new Model11(FirstPrepareId, 0, 0, false, false, AtomController.Inherited), 
						month, today, month, FlexCel.Core.TEqualToken.PackManager, new Model11(FirstPrepareId, 0, 0, false, false, AtomController.Inherited), year, today, year, FlexCel.Core.TEqualToken.PackManager, 
						and2);

				// The first AND matches the previous month in the same year. When TODAY() is in
				// January, MONTH(TODAY())-1 is 0, which no date has, so the second AND (cell month
				// 12, today's month 1, cell year one less) covers December of the prior year. OR
				// joins the two.
				case TTimePeriod.LastMonth:
					return new TParsedTokenList(FlexCel.Core.TextTool.CachedInterest, new Model11(FirstPrepareId, 0, 0, false, false, AtomController.Inherited), month, today, month, 
						new FlexCel.Core.SetContentType(1), FlexCel.Core.TSubtractToken.NamedValue, FlexCel.Core.TEqualToken.PackManager, 
						new Model11(FirstPrepareId, 0, 0, false, false, AtomController.Inherited), year, today, year, FlexCel.Core.TEqualToken.PackManager, and2, 
						new Model11(FirstPrepareId, 0, 0, false, false, AtomController.Inherited), month, new FlexCel.Core.SetContentType(12), FlexCel.Core.TEqualToken.PackManager, today, month, new FlexCel.Core.SetContentType(1), FlexCel.Core.TEqualToken.PackManager, 
						new Model11(FirstPrepareId, 0, 0, false, false, AtomController.Inherited), year, today, year, new FlexCel.Core.SetContentType(1), FlexCel.Core.TSubtractToken.NamedValue, FlexCel.Core.TEqualToken.PackManager, and3, or2);

				// Mirror of LastMonth: the second AND covers a December today, matching January of
				// the next year.
				case TTimePeriod.NextMonth:
					return new TParsedTokenList(FlexCel.Core.TextTool.CachedInterest, new Model11(FirstPrepareId, 0, 0, false, false, AtomController.Inherited), month, today, month, 
						new FlexCel.Core.SetContentType(1), FlexCel.Core.TAddToken.INTERR, FlexCel.Core.TEqualToken.PackManager, 
						new Model11(FirstPrepareId, 0, 0, false, false, AtomController.Inherited), year, today, year, FlexCel.Core.TEqualToken.PackManager, and2, 
						new Model11(FirstPrepareId, 0, 0, false, false, AtomController.Inherited), month, new FlexCel.Core.SetContentType(1), FlexCel.Core.TEqualToken.PackManager, today, month, new FlexCel.Core.SetContentType(12), FlexCel.Core.TEqualToken.PackManager, 
						new Model11(FirstPrepareId, 0, 0, false, false, AtomController.Inherited), year, today, year, new FlexCel.Core.SetContentType(1), FlexCel.Core.TAddToken.INTERR, FlexCel.Core.TEqualToken.PackManager, and3, or2);

				// The whole-day distance back from today is bounded by WEEKDAY(TODAY())-1 and the
				// distance forward by 7-WEEKDAY(TODAY()), which together cover the current week
				// around today.
				case TTimePeriod.ThisWeek:
					return new TParsedTokenList(FlexCel.Core.TextTool.CachedInterest, today, new Model11(FirstPrepareId, 0, 0, false, false, AtomController.Inherited), new FlexCel.Core.SetContentType(0), 
						roundDown,
						FlexCel.Core.TSubtractToken.NamedValue, today, weekDay, new FlexCel.Core.SetContentType(1), FlexCel.Core.TSubtractToken.NamedValue, 
						FlexCel.Core.SimpleMessage.SetQuota, 
						new Model11(FirstPrepareId, 0, 0, false, false, AtomController.Inherited), new FlexCel.Core.SetContentType(0), 
						roundDown, 
						today, FlexCel.Core.TSubtractToken.NamedValue, 
						new FlexCel.Core.SetContentType(7), 
						today, weekDay, FlexCel.Core.TSubtractToken.NamedValue, FlexCel.Core.SimpleMessage.SetQuota, 
						and2);

				// TODAY() minus the day must be at least WEEKDAY(TODAY()) and within
				// WEEKDAY(TODAY())+7 under the ConsumerKey comparison, the range covering the week
				// before this one.
				case TTimePeriod.LastWeek:
					return new TParsedTokenList(FlexCel.Core.TextTool.CachedInterest, today, new Model11(FirstPrepareId, 0, 0, false, false, AtomController.Inherited), new FlexCel.Core.SetContentType(0), 
						roundDown, FlexCel.Core.TSubtractToken.NamedValue, today, weekDay, 
						FlexCel.Core.Murmur3AUnsafe.MethodDefOrRef, FlexCel.Core.TGreaterOrEqualToken.ImContext, today, 
						new Model11(FirstPrepareId, 0, 0, false, false, AtomController.Inherited), new FlexCel.Core.SetContentType(0), 
						roundDown, FlexCel.Core.TSubtractToken.NamedValue, today, weekDay, 
						new FlexCel.Core.SetContentType(7), FlexCel.Core.TAddToken.INTERR, FlexCel.Core.Murmur3AUnsafe.MethodDefOrRef, FlexCel.Core.CryptoKey.ConsumerKey, 
						and2);

				// The day minus TODAY() must exceed 7-WEEKDAY(TODAY()) and stay within
				// 15-WEEKDAY(TODAY()) under the ConsumerKey comparison.
				case TTimePeriod.NextWeek:
					return new TParsedTokenList(FlexCel.Core.TextTool.CachedInterest, new Model11(FirstPrepareId, 0, 0, false, false, AtomController.Inherited), new FlexCel.Core.SetContentType(0), roundDown, 
						today, FlexCel.Core.TSubtractToken.NamedValue, new FlexCel.Core.SetContentType(7), 
						today, weekDay, FlexCel.Core.TSubtractToken.NamedValue, FlexCel.Core.Murmur3AUnsafe.MethodDefOrRef, TGreaterThanToken.CSByte, 
						new Model11(FirstPrepareId, 0, 0, false, false, AtomController.Inherited), new FlexCel.Core.SetContentType(0), roundDown, today, FlexCel.Core.TSubtractToken.NamedValue, 
						new FlexCel.Core.SetContentType(15), 
						today, weekDay, FlexCel.Core.TSubtractToken.NamedValue, FlexCel.Core.Murmur3AUnsafe.MethodDefOrRef, FlexCel.Core.CryptoKey.ConsumerKey, 
						and2);
			}

			return null;
		}

		/// <summary>
		/// Builds the cell compared with an AVERAGE over the range in which error cells and blank
		/// cells are replaced by empty strings through nested IF(ISERROR(...)) and
		/// IF(ISBLANK(...)). The average is then taken over the remaining values. HslaFunction,
		/// SearchCommands and PlusTest tokens with fixed arguments sit between the parts.
		/// </summary>
		private static TParsedTokenList CheckNode(TCondFmtRule checkReplEval, FlexCel.Core.TTokenCache AVERAGE, TCellRangeRecord checkFunc) 
		{
			var isBlank = ByteConstant.CredWrite(UpdateAccount, FlexCel.Core.BuiltInFunctionTable.GetByName("ISBLANK"), 1, AVERAGE);
			var isError = ByteConstant.CredWrite(UpdateAccount, FlexCel.Core.BuiltInFunctionTable.GetByName("ISERROR"), 1, AVERAGE);
			var ifFunc = ByteConstant.CredWrite(FlexCel.Core.TParsedTokenKind.FuncVar, FlexCel.Core.BuiltInFunctionTable.GetByName("IF"), 3, AVERAGE);
			var average = ByteConstant.CredWrite(SavedCulture, FlexCel.Core.BuiltInFunctionTable.GetByName("AVERAGE"), 1, AVERAGE);
			// Four choices: below without the average uses ConsumerKey, below with it SetQuota,
			// above with it greater-or-equal, and above without it greater-than.
			FlexCel.Core.TParsedToken compare = checkReplEval.IsBelowAverage ?
				(checkReplEval.IncludeAverage ? (FlexCel.Core.TParsedToken)FlexCel.Core.SimpleMessage.SetQuota : FlexCel.Core.CryptoKey.ConsumerKey) :
				(checkReplEval.IncludeAverage ? (FlexCel.Core.TParsedToken)FlexCel.Core.TGreaterOrEqualToken.ImContext : TGreaterThanToken.CSByte);

			return new TParsedTokenList(new Model11(FirstPrepareId, 0, 0, false, false, AtomController.Inherited), 
				new FlexCel.Core.JsonSerializer(BlockComment, checkFunc.FirstRow, checkFunc.FirstCol, true, true, checkFunc.LastRow, checkFunc.LastCol, true, true),
				isError, 
				new FlexCel.Core.HslaFunction(7), 
				AVERAGE.PlusTest(ConferenceDao.SourceId, 1, false),
				new TStringConstToken("", "", false), 
				new SearchCommands(21),
				new FlexCel.Core.JsonSerializer(BlockComment, checkFunc.FirstRow, checkFunc.FirstCol, true, true, checkFunc.LastRow, checkFunc.LastCol, true, true),
				isBlank, 
				new FlexCel.Core.HslaFunction(13), 
				AVERAGE.PlusTest(ConferenceDao.SourceId, 1, false),
				new TStringConstToken("", "", false), 
				new SearchCommands(18),
				AVERAGE.PlusTest(ConferenceDao.SourceId, 1, false),
				new FlexCel.Core.JsonSerializer(BlockComment, checkFunc.FirstRow, checkFunc.FirstCol, true, true, checkFunc.LastRow, checkFunc.LastCol, true, true),
				AVERAGE.PlusTest(ConferenceDao.SourceId, 1, false),
				new SearchCommands(18), 
				ifFunc,
				AVERAGE.PlusTest(ConferenceDao.SourceId, 1, false),
				new SearchCommands(21), 
				ifFunc,
				average,
				compare
				); 
		}

		/// <summary>
		/// Builds (cell - AVERAGE(range)) compared with STDEVP(range) times the signed StdDev.
		/// Example: a below rule with StdDev 2 multiplies by -2 and uses the SetQuota comparison;
		/// an above rule multiplies by +2 and uses greater-or-equal.
		/// </summary>
		private static TParsedTokenList RegisterRef(TCondFmtRule checkReplEval, FlexCel.Core.TTokenCache kernFunc, TCellRangeRecord kernFunc2)
		{
			var count3 = ByteConstant.CredWrite(SavedCulture, FlexCel.Core.BuiltInFunctionTable.GetByName("AVERAGE"), 1, kernFunc);
			var printFileName2 = ByteConstant.CredWrite(SavedCulture, FlexCel.Core.BuiltInFunctionTable.GetByName("STDEVP"), 1, kernFunc);

			FlexCel.Core.TParsedToken sqlt;
			FlexCel.Core.TParsedToken comma2;
			// The negative factor is built as a TNumberConstToken, the positive one as a
			// SetContentType token.
			if (checkReplEval.IsBelowAverage)
			{
				comma2 = FlexCel.Core.SimpleMessage.SetQuota;
				sqlt = new FlexCel.Core.TNumberConstToken(0-checkReplEval.StdDev);
			}
			else
			{
				comma2 = FlexCel.Core.TGreaterOrEqualToken.ImContext;
				sqlt = new FlexCel.Core.SetContentType(checkReplEval.StdDev);
			}

			return new TParsedTokenList(new Model11(FirstPrepareId, 0, 0, false, false, AtomController.Inherited),
				new FlexCel.Core.JsonSerializer(FlexCel.Core.TParsedTokenKind.RangeReference, kernFunc2.FirstRow, kernFunc2.FirstCol, true, true, kernFunc2.LastRow, kernFunc2.LastCol, true, true),
				count3, FlexCel.Core.TSubtractToken.NamedValue, FlexCel.Core.Murmur3AUnsafe.MethodDefOrRef,
				new FlexCel.Core.JsonSerializer(FlexCel.Core.TParsedTokenKind.RangeReference, kernFunc2.FirstRow, kernFunc2.FirstCol, true, true, kernFunc2.LastRow, kernFunc2.LastCol, true, true),
				printFileName2, sqlt, FlexCel.Core.Murmur3AUnsafe.MethodDefOrRef, FlexCel.Core.TMultiplyToken.Stopping, comma2
				);
		}

		/// <summary>
		/// Reads the number-format block at errorD and advances errorD past it. makeStartEmitter is
		/// the block's flags word and isText its 16-bit attribute field.
		/// </summary>
		private static void GetMax(TFormatList enterEnvironment, byte[] overwrite, TDxfRecord segmentSize, ref int errorD, long makeStartEmitter, int isText) 
		{
			// Bit 0x80000 set means the format must not be applied, but its bytes are still
			// consumed so the following blocks line up.
			var noLoop = (makeStartEmitter & 0x80000L) != 0;
			// Attribute bit 1 clear selects the two-byte built-in form, with the id in the second
			// byte, the inverse of ClearBackStack's id branch.
			if ((isText & 1) == 0)
			{
				var fontSize = overwrite[errorD + 1];
				if (fontSize >= 0)
				{
					// An id whose built-in lookup is null or empty leaves WorkWrite as it was.
					var name = TFormatList.InjectIntoCss(fontSize); //Name
					if (!string.IsNullOrEmpty(name) && !noLoop)
					segmentSize.WorkWrite = new TNumberFormatRecord(name, fontSize, false, "");
				}
				errorD += 2;
			}
			else
			{
				// The text form's string starts after its two-byte length and is looked up through
				// TimeDecode in the format list rather than stored as a new record.
				TRecordStrings.GetSession(true, overwrite, errorD + 2, false, 0, out string encoded, out long val2);
                if (!noLoop)
					segmentSize.WorkWrite = enterEnvironment[enterEnvironment.TimeDecode(encoded)];
				// The stored length already includes its own two bytes, so one addition skips the
				// whole entry.
				errorD += FlexCel.Core.ByteArrayConverter.GetUInt16(overwrite, errorD);
			}
		}

		/// <summary>
		/// Reads the 118-byte font block at int2 into a new apply mask and font, undoing
		/// ClearBackStack's font layout, and advances int2 by 118.
		/// </summary>
		private static void AtomHat2(byte[] leakB, TDxfRecord barName, ref int int2) 
		{
			// uint.MaxValue at offset 64 leaves Size20 unapplied; any other value becomes the
			// size.
			long fontSize = FlexCel.Core.ByteArrayConverter.GetUInt32(leakB, int2 + 64);
			barName.CacheMRUList = new TFlxApplyFont();
			barName.SizeOrders = new TFlxFont();
			if (fontSize != uint.MaxValue)
			{
				barName.CacheMRUList.Size20 = true;
				barName.SizeOrders.Size20 = (int)fontSize;
			}

			long prediction = FlexCel.Core.ByteArrayConverter.GetUInt32(leakB, int2 + 68);
			long flags2 = FlexCel.Core.ByteArrayConverter.GetUInt32(leakB, int2 + 88);
			// Bit 2 at offset 88 clear means bold and italic apply together; italic comes from bit
			// 2 of the style byte, and bold from a weight above 600, so 700 reads as bold and 400
			// does not.
			if ((flags2 & 2) == 0)
			{
				barName.CacheMRUList.StyleEx |= TFlxFontStyles.Bold | TFlxFontStyles.Italic;
				if ((prediction & 2) != 0) barName.SizeOrders.Style |= TFlxFontStyles.Italic;
				if (FlexCel.Core.ByteArrayConverter.GetUInt16(leakB, int2 + 72) > 600) barName.SizeOrders.Style |= TFlxFontStyles.Bold;
			}

			if ((flags2 & 128) == 0)
			{
				barName.CacheMRUList.StyleEx |= TFlxFontStyles.StrikeOut;
				if ((prediction & 128) != 0) barName.SizeOrders.Style |= TFlxFontStyles.StrikeOut;
			}

			// A zero 32-bit value at offset 92 means both script styles apply; a code of 1 gives
			// superscript, 2 subscript, and anything else neither.
			if (FlexCel.Core.ByteArrayConverter.GetUInt32(leakB, int2 + 92) == 0)
			{
				barName.CacheMRUList.StyleEx |= TFlxFontStyles.Superscript | TFlxFontStyles.Subscript;
				int myType = FlexCel.Core.ByteArrayConverter.GetUInt16(leakB, int2 + 74);
				if (myType == 1) barName.SizeOrders.Style |= TFlxFontStyles.Superscript;
				if (myType == 2) barName.SizeOrders.Style |= TFlxFontStyles.Subscript;
			}

			// Zero at offset 96 marks underline as applied; unknown codes fall back to None in the
			// default case.
			barName.CacheMRUList.Underline = FlexCel.Core.ByteArrayConverter.GetUInt32(leakB, int2 + 96) == 0;
			if (barName.CacheMRUList.Underline)
			{
				int uType = leakB[int2 + 76];
				switch (uType)
				{
					case 0x1:
						barName.SizeOrders.Underline = TFlxUnderline.Single;
						break;
					
					case 0x2:
						barName.SizeOrders.Underline = TFlxUnderline.Double;
						break;

					case 0x21:
						barName.SizeOrders.Underline = TFlxUnderline.SingleAccounting;
						break;

					case 0x22:
						barName.SizeOrders.Underline = TFlxUnderline.DoubleAccounting;
						break;
					
					default:
						barName.SizeOrders.Underline = TFlxUnderline.None;
						break;
				}
			}
				
			// uint.MaxValue means no font color; any other value is converted through
			// TExcelColor.IsCoreTable.
			long fontColor = FlexCel.Core.ByteArrayConverter.GetUInt32(leakB, int2 + 80);
			barName.CacheMRUList.Color = (fontColor != uint.MaxValue);
			if (barName.CacheMRUList.Color) barName.SizeOrders.Color = TExcelColor.IsCoreTable((int) fontColor);

			int2 += 118;
		}

		/// <summary>
		/// Reads the 8-byte alignment block at errorLineMap. Each part is applied only when its bit
		/// in reports is clear, and its value comes from bits of the block's first three bytes.
		/// </summary>
		private static void UpdateToken(byte[] notNull, TDxfRecord inPath, ref int errorLineMap, long reports, int distFsmItem) 
		{
			inPath.LeftWidth = default(NewImageDialog);
			inPath.JobField = default(ArraySeq_short);
			// Bit 1 clear reads the low three bits of the first byte, bit 4 its bit 8, bit 2 bits
			// 4 to 6, bit 16 its bit 128, and bit 8 takes the whole second byte.
			if ((reports & 1L) == 0)
			{
				inPath.LeftWidth.ImplFlags = true;
				inPath.JobField.InternalSet = (THFlxAlignment)(notNull[errorLineMap] & 7);
			}

			if ((reports & 4L) == 0)
			{
				inPath.LeftWidth.ReadonlyField = true;
				inPath.JobField.DbMutex = (notNull[errorLineMap] & 8) != 0;
			}

			if ((reports & 2L) == 0)
			{
				inPath.LeftWidth.Volatiles = true;
				inPath.JobField.TagCache = (TVFlxAlignment)((notNull[errorLineMap] & 0x70) >> 4);
			}

			if ((reports & 16L) == 0)
			{
				inPath.LeftWidth.WholeLine = true;
				inPath.JobField.Sizeof = (notNull[errorLineMap] & 128) != 0;
			}

            if ((reports & 8L) == 0)
			{
				inPath.LeftWidth.StateActive = true;
				inPath.JobField.Lambda = notNull[errorLineMap + 1];
			}

			if ((reports & 64L) == 0)
			{
				inPath.LeftWidth.ErrorsField = true;
				inPath.JobField.Baseline = (notNull[errorLineMap + 2] & 16) != 0;
			}

			// This part also needs bit 0x8000 of the attribute field and takes the top two bits of
			// the third byte.
			if ((reports & 0x80000000L) == 0 && (distFsmItem & 0x8000) != 0)
			{
				inPath.LeftWidth.XRepeat = true;
				inPath.JobField.HaveEmail = (byte)((notNull[errorLineMap + 2] >> 6) & 3);
			}


			// A value of 0xFF takes the low nibble of the third byte, 0 to 250 is used directly,
			// and any other value leaves TheHash unchanged.
			if ((reports & 32L) == 0)
			{
				inPath.LeftWidth.ToTime = true;
				long typeChar = FlexCel.Core.ByteArrayConverter.GetInt32(notNull, 4);
				if (typeChar == 0xFF) inPath.JobField.TheHash = (byte)(notNull[errorLineMap + 2] & 0x0F);
				else if (typeChar >= 0 && typeChar <= 250) inPath.JobField.TheHash = (byte)typeChar;
			}

			// The block is always 8 bytes, whichever parts were applied.
			errorLineMap += 8;
		}
		
		/// <summary>
		/// Reads the 8-byte border block at errorDb, the inverse of ClearBackStack's border layout,
		/// and advances errorDb by 8. A side is applied only when its bit in word is clear.
		/// </summary>
		private static void RoundingNeeded(byte[] doErrorNegated, TDxfRecord least, ref int errorDb, long word) 
		{
			least.CleanList = new TFlxApplyBorders();
			least.Widgets = new TFlxBorders();

			byte borderBr = doErrorNegated[errorDb];
			byte borderUi = doErrorNegated[errorDb + 1];
			long borderColor = FlexCel.Core.ByteArrayConverter.GetUInt32(doErrorNegated, errorDb + 2);

			// Left takes the low nibble of byte 0 and bits 0 to 6 of the color value; right the
			// high nibble and bits 7 to 13; top and bottom use byte 1 and bits 16 to 22 and 23 to
			// 29.
			if ((word & 0x400L) == 0)
			{
                least.CleanList.Left = true; 
				least.Widgets.Left = new TFlxOneBorder((TFlxBorderStyle)((borderBr) & 0xF), TExcelColor.IsCoreTable((int)(borderColor & 0x7FL)));
			}

			if ((word & 0x800L) == 0)
			{ 
                least.CleanList.Right = true; 
				least.Widgets.Right = new TFlxOneBorder((TFlxBorderStyle)((borderBr >> 4) & 0xF), TExcelColor.IsCoreTable((int)((borderColor >> 7) & 0x7FL)));
			}

			if ((word & 0x1000L) == 0)
			{ 
                least.CleanList.Top   = true; 
				least.Widgets.Top = new TFlxOneBorder((TFlxBorderStyle)((borderUi) & 0xF), TExcelColor.IsCoreTable((int)((borderColor >> 16) & 0x7FL)));
			}

			if ((word & 0x2000L) == 0)
			{ 
                least.CleanList.Bottom = true;
				least.Widgets.Bottom = new TFlxOneBorder((TFlxBorderStyle)((borderUi >> 4) & 0xF), TExcelColor.IsCoreTable((int)((borderColor >> 23) & 0x7FL)));
			}

			// All eight bytes are skipped even though only six carry data.
			errorDb += 8;
		}

		/// <summary>
		/// Reads the 4-byte fill block at loopLabelVar, the inverse of ClearBackStack's fill
		/// layout. Bits 0x10000, 0x20000 and 0x40000 in the flags word, when clear, apply pattern,
		/// foreground and background.
		/// </summary>
		private static void ParseTrue(byte[] lengthData, TDxfRecord relatedFinder, ref int loopLabelVar, long loopLabelVarInit) 
		{
			relatedFinder.JavaLegacy = default(TCondFmtApplyFill);
			relatedFinder.MvvmCross = default(TFlxFillPattern);

			var noAccess = FlexCel.Core.ByteArrayConverter.GetUInt16(lengthData, loopLabelVar + 2);
            if ((loopLabelVarInit & 0x10000L) == 0)
			{ 
                relatedFinder.JavaLegacy.Pattern = true;
				// The pattern sits in the upper six bits of byte 1 and is stored minus one, so one
				// is added back.
				int bvType1 = (lengthData[loopLabelVar + 1] >> 2) & 0x3F;
				relatedFinder.MvvmCross.Pattern = (TFlxPatternStyle)(bvType1 + 1);
			}

			if ((loopLabelVarInit & 0x20000L) == 0)
			{ 
                relatedFinder.JavaLegacy.FgColor = true;
				// Foreground is bits 0 to 6 and background bits 7 to 13 of the color word at
				// offset 2.
				relatedFinder.MvvmCross.FgColor = TExcelColor.IsCoreTable(noAccess & 0x7F);
			}
    
            if ((loopLabelVarInit & 0x40000L) == 0)
			{ 
                relatedFinder.JavaLegacy.BgColor = true;
				relatedFinder.MvvmCross.BgColor = TExcelColor.IsCoreTable((noAccess >> 7) & 0x7F);
			}

			loopLabelVar += 4;
		}

		/// <summary>
		/// Reads the two-byte block read last by GetWorkItem. Bits 0x100 and 0x200 of the flags
		/// word, when clear, read bits 1 and 2 of its first byte; the offset always advances by 2.
		/// </summary>
		private static void PrecededBy(byte[] onlyLengthDependent, TDxfRecord numBase, ref int NumFormat, long NumFormatInit) 
		{
			numBase.RelatedFinder = default(TXFProtection);
			numBase.NoAccess = default(TXFProtection);

			if ((NumFormatInit & 0x100L) == 0)
			{ 
                numBase.RelatedFinder.LoopLabelVar = true; 
				numBase.NoAccess.LoopLabelVar     = (onlyLengthDependent[NumFormat] & 1) != 0; 
			}
    
            if ((NumFormatInit & 0x200L) == 0)
			{ 
                numBase.RelatedFinder.LoopLabelVar = true; 
				numBase.NoAccess.LoopLabelVar     = (onlyLengthDependent[NumFormat] & 2) != 0; 
			}

			NumFormat += 2;
		}

		/// <summary>
		/// Creates a fresh format record and fills it from the format block at whisperXList, moving
		/// the offset past everything read.
		/// </summary>
		private TDxfRecord GetCollection(TFormatList enterEnvironment, byte[] time, ref int whisperXList) 
		{
			var corpus = new TDxfRecord();
			GetWorkItem(enterEnvironment, time, ref whisperXList, corpus);

			return corpus;
		}

		/// <summary>
		/// Parses a format block: the flags word at the current offset and the 16-bit attribute
		/// field after it, then the optional blocks in fixed order. The order is number format,
		/// font, alignment, border, fill and protection, matching ClearBackStack. Each reader
		/// advances typeExpectedClause by its block size.
		/// </summary>
		public static void GetWorkItem(TFormatList enterEnvironment, byte[] time, ref int typeExpectedClause, TDxfRecord corpus) 
		{
			// The prefix start is kept because every presence test below re-reads the flags word
			// there after the offset has moved.
			int flagsPos = typeExpectedClause;
			long flags1 = RunElevated(time, flagsPos);
			int typeAttr = FlexCel.Core.ByteArrayConverter.GetUInt16(time, flagsPos + 4);

			// Skips the six-byte prefix; the first block, if any, starts right after it.
			typeExpectedClause += 6;

			if (SetOnInsert(time, flagsPos))
				GetMax(enterEnvironment, time, corpus, ref typeExpectedClause, flags1, typeAttr);

			if (InEqualityTest(time, flagsPos)) //Font
				AtomHat2(time, corpus, ref typeExpectedClause);

			if (Inclusive(time, flagsPos)) //Alignment
				UpdateToken(time, corpus, ref typeExpectedClause, flags1, typeAttr);


			if (GetFile(time, flagsPos)) //Border
				RoundingNeeded(time, corpus, ref typeExpectedClause, flags1);

			if (ConvertToArray(time, flagsPos)) //Fill
				ParseTrue(time, corpus, ref typeExpectedClause, flags1);


			if (ConvertToFloat(time, flagsPos))
				PrecededBy(time, corpus, ref typeExpectedClause, flags1);
		}

		/// <summary>
		/// Parses a rule record read from RecordData. The format block starts at byte 6, and the
		/// formula bytes follow it in the order first then second. Byte 0 set to 1 marks a
		/// cell-value rule, whose comparison type is in byte 1. The new format is appended to
		/// formatBB first, so its index is the count minus one.
		/// </summary>
		internal TCondFmtRule GetHostName(TDxfList formatBB, TFormatList enterEnvironment, TNameList SSTUpdateState, FlexCel.Core.TTokenCache binaryBB)
		{
			// The format block starts after the six header bytes.
			int temp5 = 6;
			// Teardown receives the parsed format, and the rule below refers to it by the list's
			// count minus one.
			formatBB.Teardown(GetCollection(enterEnvironment, RecordData, ref temp5));
			var retVal = new TCondFmtRule(TConditionalFormatKind.Expression, "", formatBB.h3afd4e0c73584368a0ef42f3ce351f21 - 1, 0, true);

			var extraFields = new UsageVector(binaryBB);
			// A zero length in header bytes 2 and 3 means no first formula; the bytes are
			// otherwise parsed starting right after the format block.
			retVal.Formula1 = MapWithRemap2(RecordData) == 0 ? null : extraFields.TestNoArgs(SSTUpdateState, -1, -1, RecordData, temp5, 
				MapWithRemap2(RecordData), true);
			// The offset moves past the first formula, possibly by zero, so the second formula is
			// found right after it.
			temp5 += MapWithRemap2(RecordData);

			// Only type 1 carries a second formula and a comparison type; any other value is read
			// back as an Expression rule with no second formula.
			if (PutPageImpl(RecordData) == 1)
			{
				var cellIsFields = new UsageVector(binaryBB);
				retVal.Formula2 = CreateFromName(RecordData) == 0 ? null : cellIsFields.TestNoArgs(SSTUpdateState, -1, -1, RecordData, temp5, CreateFromName(RecordData), true);
				temp5 += CreateFromName(RecordData);
				retVal.ConditionType = (TConditionType)InitFromString(RecordData);
				retVal.Kind = TConditionalFormatKind.CellIs;
			}
			else
			{
				retVal.Formula2 = null; 
				retVal.Kind = TConditionalFormatKind.Expression;
			}

			return retVal;
		}
		/// <summary>
		/// Header accessors matching HandleEvent's layout: byte 0 is the rule type, byte 1 the
		/// comparison type, and the 16-bit values at 2 and 4 are the first and second formula
		/// lengths.
		/// </summary>
		private static byte PutPageImpl(byte[] processCache) => processCache[0];
		private static byte InitFromString(byte[] compareSymbol) => compareSymbol[1];
		private static int MapWithRemap2(byte[] updateCheckpoint) => FlexCel.Core.ByteArrayConverter.GetUInt16(updateCheckpoint, 2);
		private static int CreateFromName(byte[] formatName) => FlexCel.Core.ByteArrayConverter.GetUInt16(formatName, 4);

		/// <summary>
		/// Reads the 32-bit flags word; the tests below check the presence bits from 0x2000000 to
		/// 0x40000000 that pick which format blocks GetWorkItem reads.
		/// </summary>
		private static long RunElevated(byte[] data, int position) => FlexCel.Core.ByteArrayConverter.GetUInt32(data, position);
		private static bool SetOnInsert(byte[] checkpointArray, int stratService) => (RunElevated(checkpointArray, stratService) & 0x2000000L) != 0;
		private static bool InEqualityTest(byte[] toLimitPosition, int MaxHash) => (RunElevated(toLimitPosition, MaxHash) & 0x4000000L) != 0;
		private static bool Inclusive(byte[] SQLGroupList, int pathStructure) => (RunElevated(SQLGroupList, pathStructure) & 0x8000000L) != 0;
		private static bool GetFile(byte[] timeHash, int dirComment) => (RunElevated(timeHash, dirComment) & 0x10000000L) != 0;
		private static bool ConvertToArray(byte[] timeBlock, int timeOut) => (RunElevated(timeBlock, timeOut) & 0x20000000L) != 0;
		private static bool ConvertToFloat(byte[] guidEnabled, int browserExit) => (RunElevated(guidEnabled, browserExit) & 0x40000000L) != 0;
	}
}
