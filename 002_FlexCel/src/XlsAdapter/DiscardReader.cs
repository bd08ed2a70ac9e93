/*
 * Converts a conditional-format record between its byte layout and an IconBarManager, in both
 * directions. When reading, CreateHtml takes the operator, template code, flag bits and an
 * optional formatting block from fixed offsets. TryReadName and ReadExtProps fill the OsFlavor
 * chosen by ScoreThreshold, and SetHint turns the template code and its parameter bytes into a
 * format kind. When writing, CreateChange first sizes the record with CreateAbout and
 * OpenViewStream in measuring mode. It then writes the same offsets, the block through
 * ReadFixedArg and the parameters through JTokenToString and ReadIntAsync. The two sides mirror
 * each other, so an offset or bit changed on one side must change on the other.
 */
using FlexCel.Core;
using FlexCel.XlsAdapter;

#pragma warning disable 1591

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Holds one record's bytes through the base class. CreateHtml reads those bytes into an
	/// IconBarManager, and the static methods parse or build whole records without an instance.
	/// </summary>
	internal class DiscardReader: ComboBoxWidget
	{
		public  DiscardReader(int aDataLength, byte[] aData, OptionValue aControlType): base(aDataLength, aData, aControlType)
		{}

		public int StartYear
		{
			// 16 is the offset where CreateChange writes pPriority.
			get {return RenderZoomIn(16);}
		}

		public bool DocType
		{
			// Offset 12 is where CreateChange stores 1 for removeCF and 0 otherwise, so a nonzero
			// value marks a record that ends after the priority field.
			get {return SetTextLength(12) != 0;}
		}

		public int Invoked
		{
			get
			{
				// Such a record has no condition field, so -1 is returned instead of reading
				// offset 18, where CreateChange writes pCtCondition only when removeCF is false.
				if (DocType) return -1;
				return RenderZoomIn(18);
			}
		}

		/// <summary>
		/// Offsets match CreateChange: 20 operator, 21 template code, 22-23 Semantics, 24 flag
		/// bits, 25 block-present byte, 26 block. TryReadName moves xgIndex past the block, so the
		/// 16 marker and the parameters are found wherever the block ends.
		/// </summary>
		internal void CreateHtml(IconBarManager FSearchEngine, Projections FPathGenerator, BigDecimal pxgData)
		{
			FSearchEngine.Conneg = (TConditionType)ConsumerId[20];
			UnCheckedExpr at = (UnCheckedExpr)ConsumerId[21];
			FSearchEngine.Semantics = RenderZoomIn(22);
			// Only bit 1 (0x02) is taken; bit 0 is always set by CreateChange and carries no state
			// here.
			FSearchEngine.NewSegments = (ConsumerId[24] & 2) != 0;

			// CreateChange writes 1 here only when font, fill or border exists; with 0 no block
			// follows and the marker is expected at offset 26.
			bool hasPxgs = ConsumerId[25] == 1;
			int xgIndex = 26;
			if (hasPxgs) TryReadName(pxgData, ConsumerId, FSearchEngine, ref xgIndex, FPathGenerator);

			// A 16 marker comes before the template parameters; any other byte leaves the kind and
			// parameters untouched by this call.
			if (ConsumerId[xgIndex] == 16)
			{
				SetHint(ConsumerId, FSearchEngine, at, xgIndex + 1);
			}
		}


		/// <summary>
		/// The block's first 4 bytes hold a length, of which only the low 16 bits are read,
		/// counting the bytes after that field. For example, length 30 read at i=26 gives i=30 and
		/// endPos=60. i always ends at endPos, so a short parse or a skipped format still leaves i
		/// on the next field.
		/// </summary>
		public static void TryReadName(BigDecimal pxgFormulae, byte[] data, IconBarManager sViewer, ref int i, Projections FPathGenerator)
		{
			int fmlaLen = FlexCel.Core.LittleEndian.GetUInt16(data, i);
			i += 4;

			// An empty block takes 6 bytes in all (4 + 2), the same 6 that CreateAbout counts and
			// ReadFixedArg skips for an empty block.
			if (fmlaLen == 0)
			{
				i += 2;
				return;
			}

			int endPos = i + fmlaLen;
			// ScoreThreshold picks the OsFlavor to fill; an index outside 0..Changing-1 skips
			// parsing and jumps to endPos.
			if (sViewer.ScoreThreshold >= 0 && sViewer.ScoreThreshold < FPathGenerator.Changing)
			{
				OsFlavor fo = FPathGenerator[sViewer.ScoreThreshold];
				BlackVal.ValidateChange(pxgFormulae, data, ref i, fo);
				// Bytes left after ValidateChange's part of the block are read as extended
				// properties.
				if (i < endPos)
				{
					ReadExtProps(data, ref i, fo);
				}
			}
			i = endPos;
		}

		/// <summary>
		/// Skips a 6-byte prefix, then reads a 16-bit property count and that many properties; a
		/// count of 0 reads nothing more.
		/// </summary>
		private static void ReadExtProps(byte[] data, ref int i, OsFlavor fo)
		{
			i += 6;
			int propCount = FlexCel.Core.LittleEndian.GetUInt16(data, i);
			i += 2;
			for (int k = 0; k < propCount; k++)
			{
				ReadExtProp(data, ref i, fo);
			}
		}

		/// <summary>
		/// Each property starts with a 16-bit type and a 16-bit size that includes those 4 header
		/// bytes, so after the payload i moves by size - 4. With size 8, the 4-byte payload is
		/// skipped exactly. Unknown types, including 12, are skipped the same way, as are
		/// properties whose target (IndexLocals or Scoped) is null.
		/// </summary>
		private static void ReadExtProp(byte[] data, ref int i, OsFlavor fo)
		{
			int propType = FlexCel.Core.LittleEndian.GetUInt16(data, i);
			i += 2;
			int propSize = FlexCel.Core.LittleEndian.GetUInt16(data, i);
			i += 2;

			switch (propType)
			{
				case 4:
					fo.CatchUpError.FgColor = TExcelColor.ReplyEmail(data, i, i + 2, i + 4, i + 4, true, -1);
					break;
				case 5:
					fo.CatchUpError.BgColor = TExcelColor.ReplyEmail(data, i, i + 2, i + 4, i + 4, true, -1);
					break;
				case 6:
					fo.CatchUpError.Gradient = ChildDto.MakeDataJoin(data, i);
					break;
				case 7:
					if (fo.IndexLocals != null) fo.IndexLocals.Top.Color = TExcelColor.ReplyEmail(data, i, i + 2, i + 4, i + 4, true, -1);
					break;
				case 8:
					if (fo.IndexLocals != null) fo.IndexLocals.Bottom.Color = TExcelColor.ReplyEmail(data, i, i + 2, i + 4, i + 4, true, -1);
					break;
				case 9:
					if (fo.IndexLocals != null) fo.IndexLocals.Left.Color = TExcelColor.ReplyEmail(data, i, i + 2, i + 4, i + 4, true, -1);
					break;
				case 10:
					if (fo.IndexLocals != null) fo.IndexLocals.Right.Color = TExcelColor.ReplyEmail(data, i, i + 2, i + 4, i + 4, true, -1);
					break;
				case 11:
					if (fo.IndexLocals != null) fo.IndexLocals.Diagonal.Color = TExcelColor.ReplyEmail(data, i, i + 2, i + 4, i + 4, true, -1);
					break;
				case 13:
					if (fo.Scoped != null) fo.Scoped.Color = TExcelColor.ReplyEmail(data, i, i + 2, i + 4, i + 4, true, -1);
					break;
				case 14:
					if (fo.Scoped != null) fo.Scoped.Scheme = (TFontScheme)FlexCel.Core.LittleEndian.GetUInt16(data, i);
					break;
				case 15:
					int fileKey = FlexCel.Core.LittleEndian.GetUInt16(data, i);
					// Only values 0 to 250 are stored in the byte; larger ones leave FileKey
					// unchanged.
					if (fileKey >= 0 && fileKey <= 250) fo.EQUALS.FileKey = (byte)fileKey;
					break;
			}

			i += propSize - 4;
		}

		/// <summary>
		/// Maps the template code to a format kind and, for kinds with parameters, reads them from
		/// xgIndex, the byte after the 16 marker. It undoes JTokenToString and ReadIntAsync; codes
		/// not listed leave HttpContext as it was.
		/// </summary>
		public static void SetHint(byte[] data, IconBarManager sViewer, UnCheckedExpr at, int xgIndex)
		{
			switch (at)
			{
				case UnCheckedExpr.ClassNameRegex:
					sViewer.HttpContext = TConditionalFormatKind.ColorScale;
					break;
				case UnCheckedExpr.OctalInteger:
					sViewer.HttpContext = TConditionalFormatKind.DataBar;
					break;
				case UnCheckedExpr.DefaultWidth:
					sViewer.HttpContext = TConditionalFormatKind.IconSet;
					break;
				case UnCheckedExpr.Expander:
					sViewer.HttpContext = TConditionalFormatKind.TopN;
					// Bit 0 clear means NoAccessors, bit 1 sets DelAndC1Table, and the 16-bit
					// value at xgIndex+1 follows; ReadIntAsync writes the same bits and offset.
					sViewer.NoAccessors = (data[xgIndex] & 0x01) == 0;
					sViewer.DelAndC1Table = (data[xgIndex] & 0x02) != 0;
					sViewer.InsertUtil = FlexCel.Core.LittleEndian.GetUInt16(data, xgIndex + 1);
					break;

				case UnCheckedExpr.AskForAction:
					sViewer.HttpContext = TConditionalFormatKind.UniqueValues;
					// Kinds without formula operands drop CacheManager and BusEvents; the order
					// against setting HttpContext does not matter, as they touch different fields.
					Nulled(sViewer);
					break;

				case UnCheckedExpr.Parentheses:
					// The result is ignored: if the formula matches no pattern, HttpContext and
					// CacheManager stay as they were.
					ReadTextCondition(data, sViewer, xgIndex);
					break;

				case UnCheckedExpr.Future:
					sViewer.HttpContext = TConditionalFormatKind.ContainsBlanks;
					Nulled(sViewer);
					break;
				case UnCheckedExpr.FAccurate:
					Nulled(sViewer);
					sViewer.HttpContext = TConditionalFormatKind.NotContainsBlanks;
					break;
				case UnCheckedExpr.IndentStack:
					sViewer.HttpContext = TConditionalFormatKind.ContainsErrors;
					Nulled(sViewer);
					break;
				case UnCheckedExpr.IdConvention:
					sViewer.HttpContext = TConditionalFormatKind.NotContainsErrors;
					Nulled(sViewer);
					break;

				case UnCheckedExpr.FrameReg:
					// Time-period codes read no parameter bytes; the period comes from the code
					// itself, and the byte ReadIntAsync writes for it is not read back.
					SetTimePeriod(sViewer, TTimePeriod.Today);
					break;
				case UnCheckedExpr.TheFacility:
					SetTimePeriod(sViewer, TTimePeriod.Tomorrow);
					break;
				case UnCheckedExpr.HasHeight:
					SetTimePeriod(sViewer, TTimePeriod.Yesterday);
					break;
				case UnCheckedExpr.UrlSegment:
					SetTimePeriod(sViewer, TTimePeriod.Last7Days);
					break;
				case UnCheckedExpr.NextInSEL:
					SetTimePeriod(sViewer, TTimePeriod.LastMonth);
					break;
				case UnCheckedExpr.ObjectCreation:
					SetTimePeriod(sViewer, TTimePeriod.NextMonth);
					break;
				case UnCheckedExpr.Listeners:
					SetTimePeriod(sViewer, TTimePeriod.ThisWeek);
					break;
				case UnCheckedExpr.FlowBox:
					SetTimePeriod(sViewer, TTimePeriod.NextWeek);
					break;
				case UnCheckedExpr.HasThis:
					SetTimePeriod(sViewer, TTimePeriod.LastWeek);
					break;
				case UnCheckedExpr.MessageBuffer:
					SetTimePeriod(sViewer, TTimePeriod.ThisMonth);
					break;

				// The bools are ShardRouter then DeleteToDo; JTokenToString maps each of the four
				// pairs back to the same code, e.g. true,false gives BufferIndex.
				case UnCheckedExpr.MaxSize:
					SetAboveAverage(data, sViewer, xgIndex, false, false);
					break;
				case UnCheckedExpr.Hints:
					SetAboveAverage(data, sViewer, xgIndex, false, true);
					break;
				case UnCheckedExpr.ServerProxy:
					// Unlike the other kinds without parameters, CacheManager and BusEvents are
					// kept.
					sViewer.HttpContext = TConditionalFormatKind.DuplicateValues;
					break;
				case UnCheckedExpr.BufferIndex:
					SetAboveAverage(data, sViewer, xgIndex, true, false);
					break;
				case UnCheckedExpr.HasWarned:
					SetAboveAverage(data, sViewer, xgIndex, true, true);
					break;
			}
		}

		/// <summary>
		/// ComErrorMask keeps the period for JTokenToString and ReadIntAsync when the record is
		/// written back.
		/// </summary>
		private static void SetTimePeriod(IconBarManager sViewer, TTimePeriod period)
		{
			sViewer.HttpContext = TConditionalFormatKind.TimePeriod;
			sViewer.ComErrorMask = period;
			Nulled(sViewer);
		}

		private static void SetAboveAverage(byte[] data, IconBarManager sViewer, int xgIndex, bool shardRouter, bool deleteToDo)
		{
			sViewer.HttpContext = TConditionalFormatKind.AboveAverage;
			sViewer.ShardRouter = shardRouter;
			sViewer.DeleteToDo = deleteToDo;
			// The 16-bit value sits at xgIndex, the same place ReadIntAsync writes RESERVERD.
			sViewer.RESERVERD = ReadStdDev(data, xgIndex);
		}

		private static int ReadStdDev(byte[] data, int xgIndex)
		{
			return FlexCel.Core.LittleEndian.GetUInt16(data, xgIndex);
		}

		private static void Nulled(IconBarManager sViewer)
		{
			sViewer.CacheManager = null;
			sViewer.BusEvents = null;
		}

		/// <summary>
		/// data[i] selects the kind: 0 ContainsText, 1 NotContainsText, 2 BeginsWith, 3 EndsWith.
		/// Each case needs an exact token count and token types at fixed positions. It then
		/// replaces CacheManager with a one-token ChangePassword built from the token that passed
		/// the STATIC check. Any mismatch returns false before anything changes.
		/// </summary>
		private static bool ReadTextCondition(byte[] data, IconBarManager sViewer, int i)
		{
			if (sViewer.CacheManager == null) return false;
			switch (data[i])
			{
				case 0:
					// Case 0 needs 5 tokens and keeps token 0; case 1 has the same shape without
					// the fifth token.
					if (sViewer.CacheManager.PostComments != 5) return false;
					if (sViewer.CacheManager.Equality2(0).IsNotId != OAuthProvider.STATIC) return false;
					if (!(sViewer.CacheManager.Equality2(1) is RootAuto)) return false;
					if (!(sViewer.CacheManager.Equality2(2) is WeeklyCalendar)) return false;
					if (!(sViewer.CacheManager.Equality2(3) is RequireJs)) return false;
					if (!(sViewer.CacheManager.Equality2(4) is MenuButton)) return false;
					sViewer.HttpContext = TConditionalFormatKind.ContainsText;
					// The argument reads Equality2 on the old CacheManager, which is evaluated
					// before the assignment replaces it.
					sViewer.CacheManager = new FlexCel.Core.ChangePassword(new NotFound[] { sViewer.CacheManager.Equality2(0).DefineParam() });
					return true;

				case 1:
					if (sViewer.CacheManager.PostComments != 4) return false;
					if (sViewer.CacheManager.Equality2(0).IsNotId != OAuthProvider.STATIC) return false;
					if (!(sViewer.CacheManager.Equality2(1) is RootAuto)) return false;
					if (!(sViewer.CacheManager.Equality2(2) is WeeklyCalendar)) return false;
					if (!(sViewer.CacheManager.Equality2(3) is RequireJs)) return false;
					sViewer.HttpContext = TConditionalFormatKind.NotContainsText;
					sViewer.CacheManager = new FlexCel.Core.ChangePassword(new NotFound[] { sViewer.CacheManager.Equality2(0).DefineParam() });
					return true;

				case 2:
					// Cases 2 and 3 need 6 tokens, keep token 1, and differ only in the type
					// required at position 3.
					if (sViewer.CacheManager.PostComments != 6) return false;
					if (!(sViewer.CacheManager.Equality2(0) is RootAuto)) return false;
					if (sViewer.CacheManager.Equality2(1).IsNotId != OAuthProvider.STATIC) return false;
					if (!(sViewer.CacheManager.Equality2(2) is CV_PROCFLAGS)) return false;
					if (!(sViewer.CacheManager.Equality2(3) is UnfocusData)) return false;
					if (sViewer.CacheManager.Equality2(4).IsNotId != OAuthProvider.STATIC) return false;
					if (!(sViewer.CacheManager.Equality2(5) is ProgramBase)) return false;
					sViewer.HttpContext = TConditionalFormatKind.BeginsWith;
					sViewer.CacheManager = new FlexCel.Core.ChangePassword(new NotFound[] { sViewer.CacheManager.Equality2(1).DefineParam() });
					return true;

				case 3:
					if (sViewer.CacheManager.PostComments != 6) return false;
					if (!(sViewer.CacheManager.Equality2(0) is RootAuto)) return false;
					if (sViewer.CacheManager.Equality2(1).IsNotId != OAuthProvider.STATIC) return false;
					if (!(sViewer.CacheManager.Equality2(2) is CV_PROCFLAGS)) return false;
					if (!(sViewer.CacheManager.Equality2(3) is LeafULong)) return false;
					if (sViewer.CacheManager.Equality2(4).IsNotId != OAuthProvider.STATIC) return false;
					if (!(sViewer.CacheManager.Equality2(5) is ProgramBase)) return false;
					sViewer.HttpContext = TConditionalFormatKind.EndsWith;
					sViewer.CacheManager = new FlexCel.Core.ChangePassword(new NotFound[] { sViewer.CacheManager.Equality2(1).DefineParam() });
					return true;

				default:
					return false;
			}
		}

		/// <summary>
		/// Computes the length first, then the bytes. With removeCF only the 18-byte header is
		/// built; otherwise it is 18 + 8 fixed fields + block size + 17 (marker plus 16 parameter
		/// bytes). Example: no font, fill or border gives 18 + 8 + 0 + 17 = 43. With sViewerIsNull
		/// the length is still returned but the array is null.
		/// </summary>
		public static byte[] CreateChange(IFlexCelPalette fonts, Projections pathGenerator, IconBarManager sViewer,
			TIndexedRange tDxfContainer, bool sViewerIsNull, bool removeCF, int pPriority, int pCtCondition, out int length)
		{
			length = 0;

			bool hasFont = false;
			bool hasFill = false;
			bool hasBorder = false;
			int xgCountSize = 0;
			bool hasAlignment = false;

			OsFlavor format = null;
			if (!removeCF)
			{
				// Same index check as TryReadName; if it fails, format stays null and no block is
				// written.
				if (sViewer.ScoreThreshold >= 0 && sViewer.ScoreThreshold < pathGenerator.Changing)
				{
					format = pathGenerator[sViewer.ScoreThreshold];
					hasFont = format.FlagSealed != null && !format.FlagSealed.IsEmpty;
					hasFill = format.Grocery != null && !format.Grocery.IsEmpty;
					hasBorder = !format.SearchService.IsEmpty;
				}

				hasAlignment = hasFont || hasFill || hasBorder;
				// Each flag adds its fixed block size before CreateAbout wraps it; for example
				// font plus fill gives 118 + 4 = 122.
				if (hasFont) xgCountSize += 118;
				if (hasFill) xgCountSize += 0x4;
				if (hasBorder) xgCountSize += 0x08;
				if (hasAlignment) xgCountSize = CreateAbout(format, xgCountSize);

				length += xgCountSize + 8 + 17;
			}
			length += 18;

			if (sViewerIsNull) return null;

			byte[] ret = new byte[length];

			// tDxfContainer writes from offset 4; bytes no step writes stay zero from the new
			// array.
			FlexCel.Core.LittleEndian.SetUInt16(ret, 0, 2171);
			FlexCel.Core.LittleEndian.SetUInt16(ret, 2, 1);
			tDxfContainer.CreateCore(true, ret, 4);

			if (removeCF) ret[12] = 1;
			else ret[12] = 0;

			FlexCel.Core.LittleEndian.SetUInt16(ret, 16, pPriority);
			// A removeCF record ends after the priority at 16-17, matching length 18.
			if (removeCF) return ret;

			int listOfUnionsOffset = 18;
			FlexCel.Core.LittleEndian.SetUInt16(ret, listOfUnionsOffset, pCtCondition);
			listOfUnionsOffset += 2;
			// For other kinds the operator byte stays 0.
			if (sViewer.HttpContext == TConditionalFormatKind.CellIs)
				ret[listOfUnionsOffset] = (byte)sViewer.Conneg;
			listOfUnionsOffset += 1;
			UnCheckedExpr ctFmlaTemplate = JTokenToString(sViewer);
			ret[listOfUnionsOffset] = (byte)ctFmlaTemplate; 

			listOfUnionsOffset += 1;
			FlexCel.Core.LittleEndian.SetUInt16(ret, listOfUnionsOffset, sViewer.Semantics);
			listOfUnionsOffset += 2;
			// Bit 0 is always set; bit 1 carries NewSegments unless DwordDiv() is true, and
			// CreateHtml reads only bit 1 back.
			byte flagUnary = sViewer.NewSegments && !sViewer.DwordDiv() ? (byte)0x2 : (byte)0;
			ret[listOfUnionsOffset] = (byte)(1 | flagUnary);
			listOfUnionsOffset += 1;
			ret[listOfUnionsOffset] = (byte)((hasAlignment)? 1 : 0);
			listOfUnionsOffset += 1;

			// ReadFixedArg returns the offset after the block, so the 16 marker lands right behind
			// it, where CreateHtml looks after TryReadName.
			if (hasAlignment) listOfUnionsOffset = ReadFixedArg(fonts, format, false, hasFont, hasFill, hasBorder, 
				xgCountSize, ret, listOfUnionsOffset);

			ret[listOfUnionsOffset] = 16; 
			listOfUnionsOffset += 1;

			// Parameters go into the last 16 bytes; kinds ReadIntAsync does not handle leave them
			// zero.
			ReadIntAsync(sViewer, ctFmlaTemplate, ret, listOfUnionsOffset);
			return ret;
		}

		/// <summary>
		/// Adds 10 plus the extension size from OpenViewStream in measuring mode to startPos; only
		/// when both are 0 does it return 6, the size of an empty block. Example: 122 with an
		/// extension size of 20 gives 122 + 10 + 20 = 152.
		/// </summary>
		public static int CreateAbout(OsFlavor format, int startPos)
		{
			int dxfLen = 0;
			if (format != null) dxfLen = OpenViewStream(null, 0, format);

			if (dxfLen == 0 && startPos == 0) startPos = 6;
			else startPos = startPos + (10 + dxfLen); 

			return startPos;
		}

		/// <summary>
		/// Writes the block CreateAbout sized: the length field, then font, fill and border through
		/// BlackVal.DoResolve, then the extension through OpenViewStream, returning the end offset.
		/// A size of 6 or less just skips 6 bytes, the empty block TryReadName expects.
		/// </summary>
		public static int ReadFixedArg(IFlexCelPalette fonts, OsFlavor format, bool isStyle,
			bool wroteFont, bool wroteFill, bool wroteBorder, int xgCountSize, byte[] data, int i)
		{
			if (xgCountSize > 6)
			{
				// The length leaves out its own 4 bytes, which is how TryReadName computes endPos.
				FlexCel.Core.LittleEndian.SetUInt32(data, i, xgCountSize - 4);
				i += 4;

				i = BlackVal.DoResolve(fonts, format, isStyle, wroteFont, wroteFill,
					wroteBorder, data, i);

				i = i + OpenViewStream(data, i, format);
			}
			else
				i = i + 6;
			return i;
		}


		/// <summary>
		/// With a null buffer it only measures, returning 0 when OnPreRender reports nothing and
		/// that count minus 12 otherwise. With a buffer it builds the data in a JsonSchema, copies
		/// it to buffer from i + 2 and returns its length plus 2, or 0 with nothing written when
		/// empty.
		/// </summary>
		public static int OpenViewStream(byte[] buffer, int i, OsFlavor format)
		{
			
			// Both write flags come from FlagSealed and are false when it is null; color and
			// scheme fall back to Automatic and None without Scoped.
			bool writeNumberFormat = ((format.FlagSealed != null) && format.FlagSealed.Color);
			bool writeFontFormat = ((format.FlagSealed != null) && format.FlagSealed.Scheme);
			TExcelColor fontColor = (format.Scoped == null ? TExcelColor.Automatic : format.Scoped.Color);
			TFontScheme fontScheme = (format.Scoped == null ? TFontScheme.None : format.Scoped.Scheme);
			
			if (buffer == null)
			{
				int pos;

				int xgCount = EnumSpec.OnPreRender(format.CatchUpError, format.IndexLocals, fontColor, fontScheme, format.EQUALS.FileKey,
					format.SearchService, format.Grocery, writeNumberFormat, writeFontFormat, format.EdgeBehavior.NoGrip, out pos);
				if (xgCount == 0) return 0;
				return xgCount - 12;
			}

			using (JsonSchema sw = new JsonSchema())
			{
				EnumSpec.ReadForward(ushort.MaxValue, sw, format.CatchUpError, format.IndexLocals, fontColor, fontScheme, format.EQUALS.FileKey,
					false,
					format.SearchService, format.Grocery, writeNumberFormat, writeFontFormat, format.EdgeBehavior.NoGrip);

				if (sw.KeyValue == 0) return 0;
				sw.ParseCondition(buffer, i + 2);
				return (int)sw.KeyValue + 2; 
			}
		}

		/// <summary>
		/// Writes template parameters at i for the kinds that have them, mirroring SetHint's reads;
		/// other kinds write nothing. The text kinds write their 0-3 selector only under the
		/// Parentheses template, the only one SetHint reads a selector for.
		/// </summary>
		public static void ReadIntAsync(IconBarManager sViewer, UnCheckedExpr at, byte[] data, int i)
		{
			switch (sViewer.HttpContext)
			{
				case TConditionalFormatKind.TopN:
					// Bits are OR-ed into the byte, which CreateChange's new array leaves zero.
					if (!sViewer.NoAccessors) data[i] |= 0x01;
					if (sViewer.DelAndC1Table) data[i] |= 0x02; 
					FlexCel.Core.LittleEndian.SetUInt16(data, i + 1, sViewer.InsertUtil);
					break;

				case TConditionalFormatKind.ContainsText:
					if ((at) != UnCheckedExpr.Parentheses) break;
					data[i] = 0;
					break;
				case TConditionalFormatKind.NotContainsText:
					if ((at) != UnCheckedExpr.Parentheses) break;
					data[i] = 1; 
					break;
				case TConditionalFormatKind.BeginsWith:
					if ((at) != UnCheckedExpr.Parentheses) break;
					data[i] = 2;
					break;
				case TConditionalFormatKind.EndsWith:
					if ((at) != UnCheckedExpr.Parentheses) break;
					data[i] = 3; 
					break;

				case TConditionalFormatKind.TimePeriod:
					TimePeriod(sViewer, data, i);

					break;
				case TConditionalFormatKind.AboveAverage:
					FlexCel.Core.LittleEndian.SetUInt16(data, i, sViewer.RESERVERD);
					break;
			}
		}

		/// <summary>
		/// An unlisted period leaves the byte as it was, 0 in CreateChange's array.
		/// </summary>
		private static void TimePeriod(IconBarManager sViewer, byte[] data, int i)
		{
			switch (sViewer.ComErrorMask)
			{
				case TTimePeriod.Today:
					data[i] = 0;
					break;
				case TTimePeriod.Yesterday:
					data[i] = 1;
					break;
				case TTimePeriod.Tomorrow:
					data[i] = 6;
					break;
				case TTimePeriod.Last7Days:
					data[i] = 2;
					break;
				case TTimePeriod.ThisMonth:
					data[i] = 9;
					break;
				case TTimePeriod.LastMonth:
					data[i] = 5;
					break;
				case TTimePeriod.NextMonth:
					data[i] = 8;
					break;
				case TTimePeriod.ThisWeek:
					data[i] = 3;
					break;
				case TTimePeriod.LastWeek:
					data[i] = 4;
					break;
				case TTimePeriod.NextWeek:
					data[i] = 7;
					break;
			}
		}

		/// <summary>
		/// Picks the template code written at offset 21, the reverse of SetHint. Text kinds use
		/// Parentheses only when CacheManager holds one token passing the STATIC check, the form
		/// ReadTextCondition leaves, and CompileVar otherwise. Kinds not listed give EventId1, the
		/// same as CellIs.
		/// </summary>
		public static UnCheckedExpr JTokenToString(IconBarManager sViewer)
		{
			switch (sViewer.HttpContext)
			{
				case TConditionalFormatKind.Expression:
					return UnCheckedExpr.CompileVar;
				case TConditionalFormatKind.CellIs:
					return UnCheckedExpr.EventId1;
				case TConditionalFormatKind.ColorScale:
					return UnCheckedExpr.ClassNameRegex;
				case TConditionalFormatKind.DataBar:
					return UnCheckedExpr.OctalInteger;
				case TConditionalFormatKind.IconSet:
					return UnCheckedExpr.DefaultWidth;
				case TConditionalFormatKind.TopN:
					return UnCheckedExpr.Expander;
				case TConditionalFormatKind.UniqueValues:
					return UnCheckedExpr.AskForAction;
				case TConditionalFormatKind.DuplicateValues:
					return UnCheckedExpr.ServerProxy;
				case TConditionalFormatKind.ContainsText:
				case TConditionalFormatKind.NotContainsText:
				case TConditionalFormatKind.BeginsWith:
				case TConditionalFormatKind.EndsWith:
					// CacheManager is read here without a null check, so text kinds need it set.
					if (sViewer.CacheManager.PostComments != 1 || sViewer.CacheManager.Equality2(0).IsNotId != OAuthProvider.STATIC) return UnCheckedExpr.CompileVar;
					return UnCheckedExpr.Parentheses;
				case TConditionalFormatKind.ContainsBlanks:
					return UnCheckedExpr.Future;
				case TConditionalFormatKind.NotContainsBlanks:
					return UnCheckedExpr.FAccurate;
				case TConditionalFormatKind.ContainsErrors:
					return UnCheckedExpr.IndentStack;
				case TConditionalFormatKind.NotContainsErrors:
					return UnCheckedExpr.IdConvention;
				case TConditionalFormatKind.TimePeriod:
					return TimePeriod(sViewer.ComErrorMask);
				case TConditionalFormatKind.AboveAverage:
					if (sViewer.DeleteToDo)
					{
						if (sViewer.ShardRouter) return UnCheckedExpr.HasWarned;
						else return UnCheckedExpr.Hints;
					}
					else
					{
						if (sViewer.ShardRouter) return UnCheckedExpr.BufferIndex;
						else return UnCheckedExpr.MaxSize;
					}
				default:
					return UnCheckedExpr.EventId1;
			}
		}

		/// <summary>
		/// Reverses SetHint's time cases; an unlisted period gives FrameReg, the code SetHint maps
		/// to Today.
		/// </summary>
		private static UnCheckedExpr TimePeriod(TTimePeriod cfData)
		{
			switch (cfData)
			{
				case TTimePeriod.Today:
					return UnCheckedExpr.FrameReg;
				case TTimePeriod.Yesterday:
					return UnCheckedExpr.HasHeight;
				case TTimePeriod.Tomorrow:
					return UnCheckedExpr.TheFacility;
				case TTimePeriod.Last7Days:
					return UnCheckedExpr.UrlSegment; 
				case TTimePeriod.ThisMonth:
					return UnCheckedExpr.MessageBuffer;
				case TTimePeriod.LastMonth:
					return UnCheckedExpr.NextInSEL;
				case TTimePeriod.NextMonth:
					return UnCheckedExpr.ObjectCreation;
				case TTimePeriod.ThisWeek:
					return UnCheckedExpr.Listeners;
				case TTimePeriod.LastWeek:
					return UnCheckedExpr.HasThis;
				case TTimePeriod.NextWeek:
					return UnCheckedExpr.FlowBox;
			}
			return UnCheckedExpr.FrameReg;
		}
	}
}
