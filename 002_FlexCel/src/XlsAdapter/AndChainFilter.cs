/*
 * Converts conditional-format rules to and from a packed byte layout. The layout is a header with
 * rule type, operator and two formula lengths, then a flags word with a 16-bit field, then
 * optional number-format, font, border and fill blocks, then the formula bytes. AddUrlSegment
 * sizes and assembles a record, using TestTwoCs for the flags and IsRequest for the blocks; for
 * kinds other than CellIs it first builds a formula token list through MakeTreeNode and the
 * per-kind builders. UnpackTask reads the layout back into a SearchSym, each block reader
 * advancing one shared position in a fixed order that must match the writer's. EnableReadAll
 * applies this to the Vbpoff buffer and then parses the formulas that follow the blocks.
 */
using System;
using System.Linq;
using FlexCel.Core;
using FlexCel.Render;


namespace FlexCel.XlsAdapter
{
	#region AndChainFilter
	/// <summary>
	/// All encoding and decoding is done by static helpers; only ConfirmEmail and EnableReadAll are
	/// instance members, and they work on Vbpoff. The constructor just forwards its arguments to
	/// Scanline.
	/// </summary>
	internal class AndChainFilter: Scanline 
	{
		#region Constants

		/// <summary>
		/// Token kinds handed to ConstantTable.CanExecuteRedo and VectorReader, and DestroyEvent to
		/// PipelineItem, by the formula builders below; each builder picks one per token, so
		/// changing a value changes every formula built with it.
		/// </summary>
		private const ConditionType GrowAsNeeded = (ConditionType)66;
		private const ConditionType PInvokes = (ConditionType)65;
		private const ConditionType HttpPortEnv = (ConditionType)76;
		private const ConditionType TopLeftOffset = (ConditionType)97;
		private const ConditionType DestroyEvent = (ConditionType)101;

		#endregion

		public AndChainFilter(int MessagesSent, byte[] MatcherNames, ReaderChoice LabeledLatLngs)
			: base(MessagesSent, MatcherNames, LabeledLatLngs)
		{
		}

		/// <summary>
		/// Builds the flags word that precedes the blocks. In the low bits a set bit means an item
		/// is not applied (0x400 left, 0x800 right, 0x1000 top, 0x2000 bottom border; 0x10000
		/// pattern, 0x20000 and 0x40000 fill colors), as SortArray and ForFiles test on reading.
		/// Bits from 0x02000000 up say which blocks follow, the same bits UnpackTask checks.
		/// AdjustTime says whether a number-format block will be written.
		/// </summary>
		private static long TestTwoCs(SearchSym Values1, bool AdjustTime)
		{
			// With no format a fixed word is returned; 0x803F3FFF has none of the block bits
			// 0x02000000 to 0x40000000, so a reader finds no blocks after it.
			if (Values1 == null) return 0x803F3FFF;

			// 1023 sets bits 0x001 to 0x200, so every alignment and both protection items always
			// read as not applied, and no alignment or protection block is announced.
			long Extra = 1023;
			// TFlxApplyBorders
			if (Values1.BitNot == null || !Values1.BitNot.Left) Extra |= (0x400);
			if (Values1.BitNot == null || !Values1.BitNot.Right) Extra |= (0x800);
			if (Values1.BitNot == null || !Values1.BitNot.Top) Extra |= (0x1000);
			if (Values1.BitNot == null || !Values1.BitNot.Bottom) Extra |= (0x2000);

			Extra |= 0xC000;   //leftColor & rightColor

			// TCondFmtApplyFill
			if (!Values1.InternalCall.Pattern) Extra |= (0x10000);
			if (!Values1.InternalCall.FgColor) Extra |= (0x20000);
			if (!Values1.InternalCall.BgColor) Extra |= (0x40000);

			// Bits 0x00100000, 0x00200000 and 0x80000000 are always on; ExceptionTest3 reads a set
			// 0x80000000 as the 2007 alignment item not being applied.
			Extra |= 0x80300000;

			// 0x02000000 announces a number-format block, which IsRequest writes only when its
			// ZipFileName argument is true; otherwise 0x80000 is set, and IsNullOrBlank reads that
			// as the format being missing. AddUrlSegment passes false, so its records never carry
			// a format block.
			if (AdjustTime && Values1.FJobDetail != null) Extra |= (0x02000000);
			else Extra |= (0x80000);

			// These non-empty tests are the same ones AddUrlSegment uses for fatto, bordo and
			// area, which decide what IsRequest writes; keeping them identical keeps the flags and
			// the written blocks in step.
			if (Values1.Rotate90CCW != null && !Values1.Rotate90CCW.IsEmpty) Extra |= (0x04000000);

			if (Values1.BitNot != null && !Values1.BitNot.IsEmpty) Extra |= (0x10000000);
			if (!Values1.InternalCall.IsEmpty) Extra |= (0x20000000);
			return Extra;
		}

		#region ReadChanges
		/// <summary>
		/// Writes the flags word, the 16-bit field and the selected blocks into Navigate from
		/// HasAutoIncPK, and returns the position just after the last one. The caller must size
		/// Navigate for what it asks for: 6 header bytes, the format bytes, 118 for font, 8 for
		/// borders, 4 for fill. Blocks go in the order format, font, border, area, which UnpackTask
		/// reads in that order. The bool arguments choose blocks on their own, so callers must pass
		/// values that agree with the bits TestTwoCs sets.
		/// </summary>
		public static int IsRequest(IFlexCelPalette DefaultTag, SearchSym Expanded, bool ZipFileName, bool InferenceScore, bool CatchType, bool IsEditable, byte[] Navigate, int HasAutoIncPK)
		{
			StringPair.CreateCommand(Navigate, HasAutoIncPK, TestTwoCs(Expanded, ZipFileName));
			// The reader tests bit 0x0001 of the field at offset 4 against bit 0 of byte 4, so
			// byte 5 holds its high byte; 0x80 here is the 0x8000 that ExceptionTest3 checks in
			// LastWarning.
			Navigate[HasAutoIncPK + 5] = 0x80; //Force Size.
			// Kept so the custom-format branch can still reach the flag byte at initialPos + 4
			// after the position has moved on.
			int initialPos = HasAutoIncPK;
			HasAutoIncPK += 6;

			#region Formats
			if (ZipFileName)
			{
				// A format whose built-in string matches is stored as its index alone in two
				// bytes; the first byte is left as it is in the buffer.
				if (CompilePrelude(Expanded))
				{
					checked
					{
						// The checked cast throws OverflowException for an index outside 0 to 255
						// instead of storing a truncated value.
						Navigate[HasAutoIncPK + 1] = (byte)Expanded.FJobDetail.HasFields; //if we only have the format, start with that.
					}
					HasAutoIncPK += 2;
				}
				else
				{
					// Bit 0 of byte 4 marks the extended form, which IsNullOrBlank detects through
					// TargetProperty & 1.
					Navigate[initialPos + 4] |= 1;
					StopBuilder Hastings = new StopBuilder(JsonToken.TheContentType, Expanded.FJobDetail.TaggerFactory, (TRTFRun[])null, false);
					// The length field counts its own two bytes: if ReadIdent reports 10 bytes of
					// string, 12 is stored, and IsNullOrBlank later advances by that 12.
					StringPair.AddLineItem(Navigate, HasAutoIncPK, 2 + Hastings.ReadIdent());
					HasAutoIncPK += 2;
					Hastings.MyMethod(Navigate, HasAutoIncPK);

					HasAutoIncPK += Hastings.ReadIdent();
				}
			}
			#endregion

			#region Font Record
			//No need to check that they are inherit from parent style (ag, normalStyle, etc)
			//as we are not reading from parent, we are creating a full font.
			if (InferenceScore)
			{
				// The font block is 118 bytes at fixed offsets: Size20 at +64, style byte at +68,
				// weight at +72, script at +74, underline at +76, color at +80, and applied-item
				// flags from +88. 0xFFFFFFFF in the size or color slot means not set, which
				// LastSearch1 reads back the same way.
				if (Expanded.Rotate90CCW.Size20) StringPair.CreateCommand(Navigate, HasAutoIncPK + 64, Expanded.SecmapSize.Size20);
				else StringPair.CreateCommand(Navigate, HasAutoIncPK + 64, 0xFFFFFFFF);

				// Bold and italic share one applied test; when it holds, weight 700 or 400 is
				// written, and LastSearch1 treats any weight over 600 as bold.
				if (Expanded.Rotate90CCW.GenerateSecret())
				{
					if ((Expanded.SecmapSize.Style & TFlxFontStyles.Italic) != 0) Navigate[HasAutoIncPK + 68] = 2;
					if ((Expanded.SecmapSize.Style & TFlxFontStyles.Bold) != 0) StringPair.AddLineItem(Navigate, HasAutoIncPK + 72, 700);
					else StringPair.AddLineItem(Navigate, HasAutoIncPK + 72, 400);
				}
				// Strikeout is bit 128 of the same style byte that stores italic as 2.
				if (Expanded.Rotate90CCW.HasStyleStrikeout() && (Expanded.SecmapSize.Style & TFlxFontStyles.StrikeOut) != 0) Navigate[HasAutoIncPK + 68] |= 128;
				if (Expanded.Rotate90CCW.WordBoundary3())
				{
					// If both superscript and subscript are set, subscript wins because it is
					// written second.
					if ((Expanded.SecmapSize.Style & TFlxFontStyles.Superscript) != 0) Navigate[HasAutoIncPK + 74] = (byte)0x1;
					if ((Expanded.SecmapSize.Style & TFlxFontStyles.Subscript) != 0) Navigate[HasAutoIncPK + 74] = 0x2;
				}
				// Underline kinds map to 1, 2, 0x21 and 0x22; any other kind leaves the byte as it
				// already is in the buffer.
				if (Expanded.Rotate90CCW.Underline) switch (Expanded.SecmapSize.Underline)
					{
						case TFlxUnderline.Single: Navigate[HasAutoIncPK + 76] = 1; break;
						case TFlxUnderline.Double: Navigate[HasAutoIncPK + 76] = 2; break;
						case TFlxUnderline.SingleAccounting: Navigate[HasAutoIncPK + 76] = 0x21; break;
						case TFlxUnderline.DoubleAccounting: Navigate[HasAutoIncPK + 76] = 0x22; break;
					}

				if (Expanded.Rotate90CCW.Color) StringPair.CreateCommand(Navigate, HasAutoIncPK + 80, Expanded.SecmapSize.Color.ReadOverrides(DefaultTag, TAutomaticColor.Font));
				else StringPair.CreateCommand(Navigate, HasAutoIncPK + 80, 0xFFFFFFFF);

				// The word at +88 always carries 0x18, plus 2 when bold and italic are not applied
				// and 128 when strikeout is not. A 1 at +92 marks script as not applied and a 1 at
				// +96 marks underline as not applied; LastSearch1 treats any nonzero word there
				// that way. The 1 at +116 is written for every font.
				Navigate[HasAutoIncPK + 88] = 0x18;
				if (!Expanded.Rotate90CCW.GenerateSecret()) Navigate[HasAutoIncPK + 88] |= 2;
				if (!Expanded.Rotate90CCW.HasStyleStrikeout()) Navigate[HasAutoIncPK + 88] |= 128;
				if (!Expanded.Rotate90CCW.WordBoundary3()) Navigate[HasAutoIncPK + 88 + 4] = 0x01;
				if (!Expanded.Rotate90CCW.Underline) Navigate[HasAutoIncPK + 88 + 8] = 0x01;
				Navigate[HasAutoIncPK + 88 + 28] = 0x01;
				// 118 is the same size AddUrlSegment reserves for a font block.
				HasAutoIncPK += 118;
			}
			#endregion

			#region Borders
			// Border block, 8 bytes: byte 0 has the left style in its low nibble and the right
			// style in its high nibble, byte 1 top and bottom. Colors are 7-bit indexes, left then
			// right from +2 and top then bottom from +4; SortArray unpacks them from one 32-bit
			// read at +2 with shifts 0, 7, 16 and 23.
			if (CatchType)
			{
				int h = 0;
				if (Expanded.BitNot.Left) h |= ((int)Expanded.ExitEvent.Left.Style) & 0xF;
				if (Expanded.BitNot.Right) h |= (((int)Expanded.ExitEvent.Right.Style) & 0xF) << 4;


				// Each nibble is masked to 0xF, so h is at most 0xFF and the checked cast cannot
				// throw.
				Navigate[HasAutoIncPK] = checked((byte)h);

				int v = 0;
				if (Expanded.BitNot.Top) v |= ((int)Expanded.ExitEvent.Top.Style) & 0xF;
				if (Expanded.BitNot.Bottom) v |= (((int)Expanded.ExitEvent.Bottom.Style) & 0xF) << 4;

				checked
				{
					Navigate[HasAutoIncPK + 1 ] = (byte)v;
				}

				int leftColor = 0;
				if (Expanded.BitNot.Left) leftColor = Expanded.ExitEvent.Left.Color.ReadOverrides(DefaultTag, TAutomaticColor.DefaultForeground);
				// The right color goes to bits 7 to 13: left 8 and right 10 give 8 | (10 << 7) = 8
				// | 1280 = 1288.
				if (Expanded.BitNot.Right) leftColor |= Expanded.ExitEvent.Right.Color.ReadOverrides(DefaultTag, TAutomaticColor.DefaultForeground) << 7;
				StringPair.AddLineItem(Navigate, HasAutoIncPK + 2, leftColor); //2

				int rightColor = 0;
				if (Expanded.BitNot.Top) rightColor = Expanded.ExitEvent.Top.Color.ReadOverrides(DefaultTag, TAutomaticColor.DefaultForeground);
				if (Expanded.BitNot.Bottom) rightColor |= Expanded.ExitEvent.Bottom.Color.ReadOverrides(DefaultTag, TAutomaticColor.DefaultForeground) << 7;
				StringPair.AddLineItem(Navigate, HasAutoIncPK + 4, rightColor); //4
				HasAutoIncPK += 8;
			}

			#endregion

			#region Area
			// Fill block, 4 bytes: the pattern in the top six bits of byte 1, and the foreground
			// and background colors as 7-bit fields starting at +2.
			if (IsEditable)
			{
				TFlxPatternStyle PatStyle = Expanded.BottomMargin.Pattern;
				TExcelColor BgColor = Expanded.BottomMargin.BgColor;
				TExcelColor FgColor = Expanded.BottomMargin.FgColor;

				// The layout has no gradients, so a gradient is written as a solid fill in the
				// first stop's color over an automatic background; with no stops the stored
				// foreground is kept.
				if (PatStyle == TFlxPatternStyle.Gradient)
				{
					PatStyle = TFlxPatternStyle.Solid;
					BgColor = TExcelColor.Automatic;
					if (Expanded.BottomMargin.Gradient.Stops.Length != 0) FgColor = Expanded.BottomMargin.Gradient.Stops[0].Color;
				}
				if (Expanded.InternalCall.Pattern)
				{
					checked
					{
						// The pattern is stored minus one and shifted left by 2, so pattern 2
						// becomes 4; ForFiles undoes this with (byte >> 2) & 0x3F plus 1. The &
						// 0xFC keeps the value within a byte, so the checked cast does not throw.
						Navigate[HasAutoIncPK + 1] = (byte)(((((byte)PatStyle) - 1) << 2) & 0xFC);
					}
				}
				int fillColors = 0;
				if (Expanded.InternalCall.FgColor) fillColors = FgColor.ReadOverrides(DefaultTag, TAutomaticColor.DefaultForeground) & 0x7F;
				// Unlike the border colors, both fill colors are masked to 7 bits; foreground 64
				// and background 9 give 64 + (9 << 7) = 1216.
				if (Expanded.InternalCall.BgColor) fillColors += ((BgColor.ReadOverrides(DefaultTag, TAutomaticColor.DefaultBackground)) & 0x7F) << 7;

				StringPair.AddLineItem(Navigate, HasAutoIncPK + 2, fillColors);
				HasAutoIncPK += 4;
			}
			#endregion

			return HasAutoIncPK;
		}
		#endregion

		/// <summary>
		/// True when the built-in format string for index HasFields equals the format's own string,
		/// so the format can be written as an index alone. FJobDetail must not be null.
		/// </summary>
		public static bool CompilePrelude(SearchSym OriginalAssets)
		{
			return PoiInfo.GenProto(OriginalAssets.FJobDetail.HasFields) == OriginalAssets.FJobDetail.TaggerFactory;
		}


		#region WriteBiff8Area

		/// <summary>
		/// Builds one rule record: byte 0 is the rule type, byte 1 the operator, and 16-bit formula
		/// lengths sit at 2 and 4. IsRequest writes the flags and blocks from 6, followed by the
		/// first and then the second formula's bytes. Value3 always receives the total size; with
		/// Hometown true nothing is built and null is returned, so a caller can size its output
		/// first.
		/// </summary>
		public static byte[] AddUrlSegment(CircularList ShowEmailIndex, FubuMode JobTitle, EnumUtils DesiredWidth, MongoClient EndpointFilter, ListingContext BaseDirectory, IFlexCelPalette Param2, bool Hometown, out int Value3)
		{
			Value3 = 0;
			byte[] MinBuilder = null;
			byte[] MaxBuilder = null;
			byte MinFormatter = 0;
			byte MaxFormatter = 0;
			int MinRunLength = 0;
			int MaxRunLength = 0;

			#region Find Predicate + differential
			// CellIs rules keep up to two operand formulas; type byte 1 is what EnableReadAll
			// checks before it reads a second formula and the operator.
			if (DesiredWidth.EventId == TConditionalFormatKind.CellIs)
			{
				if (DesiredWidth.HasPredicate != null) MinBuilder = AttributesBag.TestBlue(BaseDirectory, DesiredWidth.HasPredicate, VenuesResponse.IpLeft, out MinRunLength);

				if (DesiredWidth.SearchRaw != null) MaxBuilder = AttributesBag.TestBlue(BaseDirectory, DesiredWidth.SearchRaw, VenuesResponse.IpLeft, out MaxRunLength);
				MaxFormatter = 1; //Value -> same type as 83.
				// The operator is stored as its numeric value; EnableReadAll casts byte 1 back to
				// TConditionType.
				MinFormatter = (byte)DesiredWidth.NameProperty;
			}
			else
			{
				// Other kinds become one formula built from the rule's settings, with only the
				// first element of EndpointFilter used for the range tokens. A kind MakeTreeNode
				// does not handle gives null, and then no formula bytes are written and the length
				// field stays 0.
				FlexCel.Core.CodeMappings FmlaTree = MakeTreeNode(DesiredWidth, ShowEmailIndex, EndpointFilter[0]);
				if (FmlaTree != null)
					MinBuilder = AttributesBag.TestBlue(BaseDirectory, FmlaTree, VenuesResponse.IpLeft, out MinRunLength);
				MaxFormatter = 2; //Always Formula
			}
			#endregion

			#region Find format.
			SearchSym Diagram = null;
			bool fatto = false;
			bool bordo = false;
			bool area = false;
			// An out-of-range CellSize leaves Diagram null and all three flags false; IsRequest
			// then writes the fixed word from TestTwoCs(null) and no blocks.
			if (DesiredWidth.CellSize >= 0 && DesiredWidth.CellSize < JobTitle.Numerator)
			{
				Diagram = JobTitle[DesiredWidth.CellSize];
				fatto = Diagram.Rotate90CCW != null && !Diagram.Rotate90CCW.IsEmpty;
				bordo = Diagram.BitNot != null && !Diagram.BitNot.IsEmpty;
				area = !Diagram.InternalCall.IsEmpty;
			}
			//If the format has not been changed, we won't save it and wait for the excel app to complete it. This saves file space.
			#endregion

			int FmlaLen = 0;
			if (MinBuilder != null) FmlaLen += MinBuilder.Length;
			if (MaxBuilder != null) FmlaLen += MaxBuilder.Length;
			if (fatto) FmlaLen += 118;
			if (bordo) FmlaLen += 8;
			if (area) FmlaLen += 4;

			// 12 covers the 6 header bytes before pos plus the 6 that IsRequest writes before any
			// block. Example: a CellIs rule with a 7-byte first formula, no second, and only a
			// changed font needs 12 + 7 + 118 = 137 bytes.
			Value3 = 12 + FmlaLen;
			// Value3 is already set, so a sizing call gets the length without allocating a buffer.
			if (Hometown) return null;

			byte[] Data = new byte[Value3];
			Data[0] = MaxFormatter;
			Data[1] = MinFormatter;

			if (MinBuilder != null) StringPair.AddLineItem(Data, 2, MinRunLength);
			if (MaxBuilder != null) StringPair.AddLineItem(Data, 4, MaxRunLength);

			int pos = 6;



			// False for ZipFileName means no number-format block, which matches FmlaLen reserving
			// no room for one.
			pos = IsRequest(Param2, Diagram, false, fatto, bordo, area, Data, pos);

			// The formula bytes come after the blocks, which is where EnableReadAll resumes once
			// the blocks are read.
			if (MinBuilder != null)
			{
				Array.Copy(MinBuilder, 0, Data, pos, MinBuilder.Length);
				pos += MinBuilder.Length;
			}

			if (MaxBuilder != null)
			{
				Array.Copy(MaxBuilder, 0, Data, pos, MaxBuilder.Length);
				pos += MaxBuilder.Length;
			}

			return Data;
		}

		#endregion

		#region MakeTreeNode
		/// <summary>
		/// Maps each rule kind to a formula token list. Expression rules return their own formula
		/// unchanged. The other kinds are built from the rule's settings, from Answers, through
		/// which every function token is created, and from ToolWindow, whose fields fill the range
		/// tokens. AboveAverage takes the STDEVP-based builder when HTTOPLEFT is nonzero. Unknown
		/// kinds return null.
		/// </summary>
		public static FlexCel.Core.CodeMappings MakeTreeNode(EnumUtils CounterName, CircularList Answers, MathOperator ToolWindow)
		{
			switch (CounterName.EventId)
			{
				case TConditionalFormatKind.Expression:
					return CounterName.HasPredicate;

				case TConditionalFormatKind.TopN:
					return ReplaceTrigger(CounterName, Answers, ToolWindow);

				case TConditionalFormatKind.UniqueValues:
					return AssertHelper(Answers, ToolWindow, false);

				case TConditionalFormatKind.DuplicateValues:
					return AssertHelper(Answers, ToolWindow, true);

				case TConditionalFormatKind.ContainsText:
					return SplitFullName(CounterName, Answers, true);

				case TConditionalFormatKind.NotContainsText:
					return SplitFullName(CounterName, Answers, false);

				case TConditionalFormatKind.BeginsWith:
					return GetURL(CounterName, Answers, true);

				case TConditionalFormatKind.EndsWith:
					return GetURL(CounterName, Answers, false);

				case TConditionalFormatKind.ContainsBlanks:
					return RunAsPrompt(CounterName, Answers, true);

				case TConditionalFormatKind.NotContainsBlanks:
					return RunAsPrompt(CounterName, Answers, false);

				case TConditionalFormatKind.ContainsErrors:
					return Reposition(CounterName, Answers, true);

				case TConditionalFormatKind.NotContainsErrors:
					return Reposition(CounterName, Answers, false);

				case TConditionalFormatKind.TimePeriod:
					return AdjustUrlPath(CounterName.CreateAlways, Answers);

				case TConditionalFormatKind.AboveAverage:
					return (CounterName.HTTOPLEFT) == 0 ? DetermineTopc(CounterName, Answers, ToolWindow) : AddQueryInput(CounterName, Answers, ToolWindow);

				default:
					return null;
			}

		}
		#endregion

		#region FmlaTree

		/// <summary>
		/// Top/bottom N as a formula. The percent form uses INT(COUNT*N/100) with a floor of 1
		/// through IF and MAX or MIN. The plain form compares the cell against SMALL or LARGE of
		/// the range at position MIN(COUNT, N).
		/// </summary>
		private static FlexCel.Core.CodeMappings ReplaceTrigger(EnumUtils MapValue, CircularList HookFormSubmit, MathOperator SecondaryColor)
		{
			// Function tokens are built once and placed in the lists below in postfix order, each
			// after its arguments; the number passed with each name is its argument count, and one
			// token object may appear more than once.
			FlexCel.Core.HistoryPad AuxIsNumFmla = ConstantTable.CanExecuteRedo(GrowAsNeeded, CommonUtils.SetPinvokeMap("COUNT"), 1, HookFormSubmit);
			// Remote chooses the bottom form: SMALL here, MIN for the percent limit and the
			// alternate comparison token in aux3; otherwise LARGE, MAX and the other token.
			FlexCel.Core.HistoryPad cbeRank = ConstantTable.CanExecuteRedo(PInvokes, CommonUtils.SetPinvokeMap(MapValue.Remote ? "SMALL" : "LARGE"), 2, HookFormSubmit);
			FlexCel.Core.HistoryPad aux3 = MapValue.Remote ? (FlexCel.Core.HistoryPad)FlexCel.Core.CancelStrings.Always : (FlexCel.Core.HistoryPad)FlexCel.Core.ActionGroups.EmptyNode;
			if (MapValue.SomeTextBox)
			{
				FlexCel.Core.HistoryPad auxPercent = ConstantTable.CanExecuteRedo(PInvokes, CommonUtils.SetPinvokeMap("INT"), 1, HookFormSubmit);
				FlexCel.Core.HistoryPad auxIf = ConstantTable.CanExecuteRedo(GrowAsNeeded, CommonUtils.SetPinvokeMap("IF"), 3, HookFormSubmit);
				FlexCel.Core.HistoryPad auxPercent2 = ConstantTable.CanExecuteRedo(GrowAsNeeded, CommonUtils.SetPinvokeMap(MapValue.Remote ? "MIN" : "MAX"), 1, HookFormSubmit);

				return new FlexCel.Core.CodeMappings(

					new PipelineItem(ConditionType.BuildinEvents, SecondaryColor.CompanyName, SecondaryColor.InProgress, true, true, SecondaryColor.ValueBacking, SecondaryColor.ClearOne, true, true),

					AuxIsNumFmla, new LiteralExpr(MapValue.SearchPattern), RgbaFunction.Command,
					ForwardedModel.ExternalTcp, auxPercent, new LiteralExpr(0), HeaderRequest.ResultEmitter,
					new FlexCel.Core.SparkleChange(18),

					new PipelineItem(ConditionType.BuildinEvents, SecondaryColor.CompanyName, SecondaryColor.InProgress, true, true, SecondaryColor.ValueBacking, SecondaryColor.ClearOne, true, true),

					new PipelineItem(ConditionType.BuildinEvents, SecondaryColor.CompanyName, SecondaryColor.InProgress, true, true, SecondaryColor.ValueBacking, SecondaryColor.ClearOne, true, true),

					AuxIsNumFmla, new LiteralExpr(MapValue.SearchPattern), RgbaFunction.Command,
					ForwardedModel.ExternalTcp, auxPercent, cbeRank, new FlexCel.Core.SymbolicValue(23), HookFormSubmit.DispatchAction(BufferPage.Prepared, 1, false),

					new PipelineItem(ConditionType.BuildinEvents, SecondaryColor.CompanyName, SecondaryColor.InProgress, true, true, SecondaryColor.ValueBacking, SecondaryColor.ClearOne, true, true), auxPercent2, new FlexCel.Core.SymbolicValue(23),
					auxIf, new VectorReader(HttpPortEnv, 0, 0, false, false, ReliefEffect.KeyboardMap), aux3); //TFlxTopNAbove
			}

			// MIN with two arguments keeps the rank within the count of values: with N = 10 over 4
			// numbers, rank 4 is used.
			FlexCel.Core.HistoryPad cbeOperator = ConstantTable.CanExecuteRedo(GrowAsNeeded, CommonUtils.SetPinvokeMap("MIN"), 2, HookFormSubmit);

			return new FlexCel.Core.CodeMappings(

				new PipelineItem(ConditionType.BuildinEvents, SecondaryColor.CompanyName, SecondaryColor.InProgress, true, true, SecondaryColor.ValueBacking, SecondaryColor.ClearOne, true, true),

				FlexCel.Core.VimHost.Binders, HookFormSubmit.DispatchAction(BufferPage.Prepared, 1, false), new LiteralExpr(MapValue.SearchPattern),

				new PipelineItem(ConditionType.BuildinEvents, SecondaryColor.CompanyName, SecondaryColor.InProgress, true, true, SecondaryColor.ValueBacking, SecondaryColor.ClearOne, true, true),

				AuxIsNumFmla, cbeOperator, cbeRank, new VectorReader(HttpPortEnv, 0, 0, false, false, ReliefEffect.KeyboardMap), aux3); //TFlxTopNAbove + TFlxTopNBottom
		}

		#region AssertHelper
		/// <summary>
		/// Unique and duplicate values: COUNTIF of the range for the cell is compared with 1 and
		/// joined by AND with NOT(ISBLANK(cell)), so empty cells never match. Lowercase picks the
		/// comparison token for the duplicate case; false picks the one for unique values.
		/// </summary>
		private static FlexCel.Core.CodeMappings AssertHelper(CircularList YadisLocation, MathOperator WriteCallCount, bool Lowercase)
		{
			FlexCel.Core.HistoryPad cbeCountIf = ConstantTable.CanExecuteRedo(PInvokes, CommonUtils.SetPinvokeMap("COUNTIF"), 2, YadisLocation);
			FlexCel.Core.HistoryPad aux1 = ConstantTable.CanExecuteRedo(PInvokes, CommonUtils.SetPinvokeMap("ISBLANK"), 1, YadisLocation);
			FlexCel.Core.HistoryPad aux2 = ConstantTable.CanExecuteRedo(PInvokes, CommonUtils.SetPinvokeMap("NOT"), 1, YadisLocation);
			FlexCel.Core.HistoryPad cbeAnd = ConstantTable.CanExecuteRedo(GrowAsNeeded, CommonUtils.SetPinvokeMap("AND"), 2, YadisLocation);
			FlexCel.Core.HistoryPad aux3 = Lowercase ? (FlexCel.Core.HistoryPad)HeaderRequest.ResultEmitter : (FlexCel.Core.HistoryPad)HoistedField.GroupPopup;

			return new FlexCel.Core.CodeMappings(
				new PipelineItem(ConditionType.BuildinEvents, WriteCallCount.CompanyName, WriteCallCount.InProgress, true, true, WriteCallCount.ValueBacking, WriteCallCount.ClearOne, true, true),
				YadisLocation.DispatchAction(BufferPage.Prepared, 1, false), new VectorReader(HttpPortEnv, 0, 0, false, false, ReliefEffect.KeyboardMap), cbeCountIf, new LiteralExpr(1), aux3,
				new VectorReader(HttpPortEnv, 0, 0, false, false, ReliefEffect.KeyboardMap), aux1, aux2, cbeAnd);
		}
		#endregion

		#region SplitFullName
		/// <summary>
		/// Contains text: the rule's predicate tokens come first, then the cell, SEARCH with two
		/// arguments, ISERROR, and a NOT when IsDefaultValue is true. ContainsText thus tests
		/// NOT(ISERROR(SEARCH(text, cell))) and NotContainsText tests ISERROR(SEARCH(text, cell)).
		/// HasPredicate must not be null.
		/// </summary>
		private static FlexCel.Core.CodeMappings SplitFullName(EnumUtils IsUnrealized, CircularList NextRowKey, bool IsDefaultValue)
		{
			FlexCel.Core.HistoryPad cbeSearch = ConstantTable.CanExecuteRedo(GrowAsNeeded, CommonUtils.SetPinvokeMap("SEARCH"), 2, NextRowKey);
			FlexCel.Core.HistoryPad aux1 = ConstantTable.CanExecuteRedo(PInvokes, CommonUtils.SetPinvokeMap("ISERROR"), 1, NextRowKey);
			FlexCel.Core.HistoryPad aux2 = ConstantTable.CanExecuteRedo(PInvokes, CommonUtils.SetPinvokeMap("NOT"), 1, NextRowKey);
			// size counts the slots after the predicate: 4 with the trailing NOT, 3 without;
			// offset stays 0.
			int size = IsDefaultValue ? 4 : 3;
			int predSize = IsUnrealized.HasPredicate.LastFinished;
			int offset = 0;
			FlexCel.Core.HistoryPad[] arr = ShowEmailList(IsUnrealized, size, predSize);

			arr[offset + predSize] = new VectorReader(HttpPortEnv, 0, 0, false, false, ReliefEffect.KeyboardMap);
			arr[offset + predSize + 1] = cbeSearch;
			arr[offset + predSize + 2] = aux1;
			if (IsDefaultValue) arr[offset + predSize + 3] = aux2;

			return new FlexCel.Core.CodeMappings(arr);
		}
		#endregion

		/// <summary>
		/// Returns an array with the predicate's LastFinished tokens copied to the front through
		/// FakeUsers(i).AddParameter(), followed by IsZeroInteger empty slots for the caller.
		/// Example: 2 predicate tokens and 4 extra slots give 6 entries, with slots 2 to 5 null.
		/// </summary>
		private static FlexCel.Core.HistoryPad[] ShowEmailList(EnumUtils HasFile, int IsZeroInteger, int TotalIndexSize)
		{
			FlexCel.Core.HistoryPad[] Arr = new FlexCel.Core.HistoryPad[TotalIndexSize + IsZeroInteger];
			for (int i = 0; i < TotalIndexSize; i++)
			{
				Arr[i] = HasFile.HasPredicate.FakeUsers(i).AddParameter();
			}

			return Arr;
		}

		#region GetURL
		/// <summary>
		/// Begins or ends with: LEFT or RIGHT of the cell, taking LEN(text) characters, compared
		/// with the text. The predicate tokens appear twice, once inside LEN and once as the
		/// operand of the comparison, so the array has 4 + 2 × predicate-size slots. With a
		/// one-token predicate the six slots are cell, text, LEN, LEFT, text, comparison.
		/// </summary>
		private static FlexCel.Core.CodeMappings GetURL(EnumUtils MyMessages, CircularList AllowNullItems, bool TokenGenerator)
		{
			FlexCel.Core.HistoryPad auxLen = ConstantTable.CanExecuteRedo(PInvokes, CommonUtils.SetPinvokeMap("LEN"), 1, AllowNullItems);
			FlexCel.Core.HistoryPad cbeRight = ConstantTable.CanExecuteRedo(GrowAsNeeded, CommonUtils.SetPinvokeMap(TokenGenerator ? "LEFT" : "RIGHT"), 2, AllowNullItems);
			int offset = 4;
			int bpredSize = MyMessages.HasPredicate.LastFinished;
			FlexCel.Core.HistoryPad[] arr = new FlexCel.Core.HistoryPad[offset + bpredSize * 2];
			arr[0] = new VectorReader(HttpPortEnv, 0, 0, false, false, ReliefEffect.KeyboardMap);
			EmptyToNull(MyMessages, bpredSize, arr, 1);
			arr[1 + bpredSize] = auxLen;
			arr[2 + bpredSize] = cbeRight;
			EmptyToNull(MyMessages, bpredSize, arr, 3 + bpredSize);
			arr[3 + 2 * bpredSize] = HoistedField.GroupPopup;

			return new FlexCel.Core.CodeMappings(arr);

		}


		/// <summary>
		/// Fills Surname slots of ConsumerKey from index ZoomComboBox with the predicate's tokens;
		/// GetURL calls it once for each place the text is needed.
		/// </summary>
		private static void EmptyToNull(EnumUtils ProductName, int Surname, FlexCel.Core.HistoryPad[] ConsumerKey, int ZoomComboBox)
		{
			for (int i = 0; i < Surname; i++)
			{
				ConsumerKey[ZoomComboBox + i] = ProductName.HasPredicate.FakeUsers(i).AddParameter();
			}
		}

		#endregion

		/// <summary>
		/// Blank tests compare LEN(TRIM(cell)) with 0, so a cell that holds only spaces counts as
		/// blank; IsValidCss picks the comparison token for ContainsBlanks.
		/// </summary>
		private static FlexCel.Core.CodeMappings RunAsPrompt(EnumUtils OnFound, CircularList RootVisual, bool IsValidCss)
		{
			FlexCel.Core.HistoryPad auxTrim = ConstantTable.CanExecuteRedo(PInvokes, CommonUtils.SetPinvokeMap("TRIM"), 1, RootVisual);
			FlexCel.Core.HistoryPad auxLen = ConstantTable.CanExecuteRedo(PInvokes, CommonUtils.SetPinvokeMap("LEN"), 1, RootVisual);
			FlexCel.Core.HistoryPad aux1 = IsValidCss ? (FlexCel.Core.HistoryPad)HoistedField.GroupPopup : (FlexCel.Core.HistoryPad)HeaderRequest.ResultEmitter;

			return new FlexCel.Core.CodeMappings(new VectorReader(HttpPortEnv, 0, 0, false, false, ReliefEffect.KeyboardMap), auxTrim, auxLen, new LiteralExpr(0), aux1);
		}

		/// <summary>
		/// ISERROR(cell) for ContainsErrors; for NotContainsErrors NOT wraps it, and the NOT token
		/// is built only in that case.
		/// </summary>
		private static FlexCel.Core.CodeMappings Reposition(EnumUtils IsGenericTask, CircularList Recover, bool IListProperty)
		{
			FlexCel.Core.HistoryPad auxIsError = ConstantTable.CanExecuteRedo(PInvokes, CommonUtils.SetPinvokeMap("ISERROR"), 1, Recover);
			if (IListProperty) return new FlexCel.Core.CodeMappings(new VectorReader(HttpPortEnv, 0, 0, false, false, ReliefEffect.KeyboardMap), auxIsError);

			FlexCel.Core.HistoryPad auxNot = ConstantTable.CanExecuteRedo(PInvokes, CommonUtils.SetPinvokeMap("NOT"), 1, Recover);
			return new FlexCel.Core.CodeMappings(new VectorReader(HttpPortEnv, 0, 0, false, false, ReliefEffect.KeyboardMap), auxIsError, auxNot);
		}

		/// <summary>
		/// Time periods: each case compares the cell's date, as FLOOR(cell, 1), ROUNDDOWN(cell, 0)
		/// or its MONTH, YEAR or WEEKDAY, with values derived from TODAY(). All function tokens are
		/// built before the switch, and the same object is reused at several positions in a list.
		/// Periods not listed return null, leaving the rule without a formula.
		/// </summary>
		private static FlexCel.Core.CodeMappings AdjustUrlPath(TTimePeriod SomeCoolValue, CircularList DelaySign)
		{
			FlexCel.Core.HistoryPad auxDate = ConstantTable.CanExecuteRedo(PInvokes, CommonUtils.SetPinvokeMap("TODAY"), 0, DelaySign);
			FlexCel.Core.HistoryPad auxCeiling = ConstantTable.CanExecuteRedo(PInvokes, CommonUtils.SetPinvokeMap("FLOOR"), 2, DelaySign);
			FlexCel.Core.HistoryPad auxAnd1 = ConstantTable.CanExecuteRedo(GrowAsNeeded, CommonUtils.SetPinvokeMap("AND"), 2, DelaySign);
			FlexCel.Core.HistoryPad auxAnd2 = ConstantTable.CanExecuteRedo(GrowAsNeeded, CommonUtils.SetPinvokeMap("AND"), 3, DelaySign);
			FlexCel.Core.HistoryPad auxOr = ConstantTable.CanExecuteRedo(GrowAsNeeded, CommonUtils.SetPinvokeMap("OR"), 2, DelaySign);
			FlexCel.Core.HistoryPad auxRound = ConstantTable.CanExecuteRedo(PInvokes, CommonUtils.SetPinvokeMap("ROUNDDOWN"), 2, DelaySign);

			FlexCel.Core.HistoryPad auxWeekday = ConstantTable.CanExecuteRedo(ConditionType.OverThreshold, CommonUtils.SetPinvokeMap("WEEKDAY"), 1, DelaySign);
			FlexCel.Core.HistoryPad auxMonth = ConstantTable.CanExecuteRedo(PInvokes, CommonUtils.SetPinvokeMap("MONTH"), 1, DelaySign);
			FlexCel.Core.HistoryPad auxYear = ConstantTable.CanExecuteRedo(PInvokes, CommonUtils.SetPinvokeMap("YEAR"), 1, DelaySign);

			switch (SomeCoolValue)
			{
				// FLOOR(cell, 1) drops the time of day, so a date-time cell compares as its date.
				case TTimePeriod.Today:
					return new FlexCel.Core.CodeMappings(ClusterInfoDto.MaxBlockNumber,
						new VectorReader(HttpPortEnv, 0, 0, false, false, ReliefEffect.KeyboardMap), new LiteralExpr(1),
						auxCeiling, auxDate, HoistedField.GroupPopup); //TFlxTimePeriodToday

				case TTimePeriod.Yesterday:
					return new FlexCel.Core.CodeMappings(ClusterInfoDto.MaxBlockNumber,
						new VectorReader(HttpPortEnv, 0, 0, false, false, ReliefEffect.KeyboardMap), new LiteralExpr(1),
						auxCeiling, auxDate, new LiteralExpr(1), RouterNode.UserAgent, HoistedField.GroupPopup);  //TFlxTimePeriodYesterday

				case TTimePeriod.Tomorrow:
					return new FlexCel.Core.CodeMappings(ClusterInfoDto.MaxBlockNumber,
						new VectorReader(HttpPortEnv, 0, 0, false, false, ReliefEffect.KeyboardMap), new LiteralExpr(1),
						auxCeiling, auxDate, new LiteralExpr(1), FixedField.GetPointer, HoistedField.GroupPopup);  //TFlxTimePeriodTomorrow

				case TTimePeriod.Last7Days:
					return new FlexCel.Core.CodeMappings(ClusterInfoDto.MaxBlockNumber, auxDate,
						new VectorReader(HttpPortEnv, 0, 0, false, false, ReliefEffect.KeyboardMap), new LiteralExpr(1),
						auxCeiling, RouterNode.UserAgent, new LiteralExpr(6), FlexCel.Core.ActionGroups.EmptyNode,
						new VectorReader(HttpPortEnv, 0, 0, false, false, ReliefEffect.KeyboardMap), new LiteralExpr(1),
						auxCeiling, auxDate, FlexCel.Core.ActionGroups.EmptyNode, auxAnd1);  //TFlxTimePeriodLast7Days

				case TTimePeriod.ThisMonth:
					return new FlexCel.Core.CodeMappings(ClusterInfoDto.MaxBlockNumber,
						new VectorReader(HttpPortEnv, 0, 0, false, false, ReliefEffect.KeyboardMap), auxMonth, auxDate, auxMonth, HoistedField.GroupPopup,
						new VectorReader(HttpPortEnv, 0, 0, false, false, ReliefEffect.KeyboardMap), auxYear, auxDate, auxYear, HoistedField.GroupPopup, auxAnd1);  //TFlxTimePeriodThisMonth

				// The first AND covers a cell in the same year as today with the month one before;
				// the AND of three terms covers the year boundary, checking month 12 against
				// today's month 1 and the year shifted by one. OR joins the two, so a January
				// today still matches December cells.
				case TTimePeriod.LastMonth:
					return new FlexCel.Core.CodeMappings(ClusterInfoDto.MaxBlockNumber,
						new VectorReader(HttpPortEnv, 0, 0, false, false, ReliefEffect.KeyboardMap), auxMonth, auxDate, auxMonth, new LiteralExpr(1), RouterNode.UserAgent, HoistedField.GroupPopup, //Mes
						new VectorReader(HttpPortEnv, 0, 0, false, false, ReliefEffect.KeyboardMap), auxYear, auxDate, auxYear, HoistedField.GroupPopup, //Año
						auxAnd1, //Cond fecha
						new VectorReader(HttpPortEnv, 0, 0, false, false, ReliefEffect.KeyboardMap), auxMonth, new LiteralExpr(12), HoistedField.GroupPopup, //Mes
						auxDate, auxMonth, new LiteralExpr(1), HoistedField.GroupPopup, new VectorReader(HttpPortEnv, 0, 0, false, false, ReliefEffect.KeyboardMap), auxYear, auxDate, auxYear, new LiteralExpr(1), RouterNode.UserAgent, HoistedField.GroupPopup, //Año
						auxAnd2, //Cond año
						auxOr); //TFlxTimePeriodLastMonth

				// Mirror of LastMonth: the boundary term checks month 1 against today's month 12
				// with the year shifted forward.
				case TTimePeriod.NextMonth:
					return new FlexCel.Core.CodeMappings(ClusterInfoDto.MaxBlockNumber,
						new VectorReader(HttpPortEnv, 0, 0, false, false, ReliefEffect.KeyboardMap), auxMonth, auxDate, auxMonth, new LiteralExpr(1), FixedField.GetPointer, HoistedField.GroupPopup, //Mes
						new VectorReader(HttpPortEnv, 0, 0, false, false, ReliefEffect.KeyboardMap), auxYear, auxDate, auxYear, HoistedField.GroupPopup, //Año
						auxAnd1, //Cond fecha
						new VectorReader(HttpPortEnv, 0, 0, false, false, ReliefEffect.KeyboardMap), auxMonth, new LiteralExpr(1), HoistedField.GroupPopup, //Mes
						auxDate, auxMonth, new LiteralExpr(12), HoistedField.GroupPopup, new VectorReader(HttpPortEnv, 0, 0, false, false, ReliefEffect.KeyboardMap), auxYear, auxDate, auxYear, new LiteralExpr(1), FixedField.GetPointer, HoistedField.GroupPopup, //Año
						auxAnd2, //Cond año
						auxOr); //TFlxTimePeriodNextMonth

				// Week cases bound ROUNDDOWN(cell, 0) between values derived from TODAY() and
				// WEEKDAY(TODAY()); the literals 1, 7 and 15 set how far those bounds sit from
				// today, and AND joins the two bounds.
				case TTimePeriod.ThisWeek:
					return new FlexCel.Core.CodeMappings(ClusterInfoDto.MaxBlockNumber, auxDate,
						new VectorReader(HttpPortEnv, 0, 0, false, false, ReliefEffect.KeyboardMap), new LiteralExpr(0), auxRound, RouterNode.UserAgent, auxDate,
						auxWeekday, new LiteralExpr(1), RouterNode.UserAgent, FlexCel.Core.ActionGroups.EmptyNode, 
						new VectorReader(HttpPortEnv, 0, 0, false, false, ReliefEffect.KeyboardMap), new LiteralExpr(0), auxRound, auxDate, RouterNode.UserAgent, new LiteralExpr(7), auxDate,
						auxWeekday, RouterNode.UserAgent, FlexCel.Core.ActionGroups.EmptyNode, auxAnd1);  //TFlxTimePeriodThisWeek

				case TTimePeriod.LastWeek:
					return new FlexCel.Core.CodeMappings(ClusterInfoDto.MaxBlockNumber, auxDate,
						new VectorReader(HttpPortEnv, 0, 0, false, false, ReliefEffect.KeyboardMap), new LiteralExpr(0), 
						auxRound, RouterNode.UserAgent, auxDate, auxWeekday, FlexCel.Core.VimHost.Binders, FlexCel.Core.CancelStrings.Always,
						auxDate, new VectorReader(HttpPortEnv, 0, 0, false, false, ReliefEffect.KeyboardMap), new LiteralExpr(0), 
						auxRound, RouterNode.UserAgent, auxDate, auxWeekday, new LiteralExpr(7), 
						FixedField.GetPointer, FlexCel.Core.VimHost.Binders, FlexCel.Core.FieldBase.ListView, auxAnd1);  //TFlxTimePeriodLastWeek

				case TTimePeriod.NextWeek:
					return new FlexCel.Core.CodeMappings(ClusterInfoDto.MaxBlockNumber,
						new VectorReader(HttpPortEnv, 0, 0, false, false, ReliefEffect.KeyboardMap), new LiteralExpr(0), 
						auxRound, auxDate, RouterNode.UserAgent, new LiteralExpr(7), auxDate,
						auxWeekday, RouterNode.UserAgent, FlexCel.Core.VimHost.Binders, HeaderRequest.ResultEmitter,
						new VectorReader(HttpPortEnv, 0, 0, false, false, ReliefEffect.KeyboardMap), new LiteralExpr(0), 
						auxRound, auxDate, RouterNode.UserAgent, new LiteralExpr(15), auxDate, auxWeekday,
						RouterNode.UserAgent, FlexCel.Core.VimHost.Binders, FlexCel.Core.FieldBase.ListView, auxAnd1);  //TFlxTimePeriodNextWeek

				default:
					return null;
			}
		}
		#region DetermineTopc
		/// <summary>
		/// Plain above or below average: the cell is compared with AVERAGE of the range, and IF
		/// tokens test the cell with ISERROR and ISBLANK ahead of that comparison. The comparison
		/// token aux4 depends on two flags, and each of the four cases (both set, only
		/// AccessTokens, only RetryCount, neither) chooses a different token.
		/// </summary>
		private static FlexCel.Core.CodeMappings DetermineTopc(EnumUtils ModelResult, CircularList SpaPackage3, MathOperator AsString)
		{
			FlexCel.Core.HistoryPad AuxIsBlank = ConstantTable.CanExecuteRedo(TopLeftOffset, CommonUtils.SetPinvokeMap("ISBLANK"), 1, SpaPackage3);
			FlexCel.Core.HistoryPad AuxIsError = ConstantTable.CanExecuteRedo(TopLeftOffset, CommonUtils.SetPinvokeMap("ISERROR"), 1, SpaPackage3);
			FlexCel.Core.HistoryPad AuxIf = ConstantTable.CanExecuteRedo(ConditionType.OverThreshold, CommonUtils.SetPinvokeMap("IF"), 3, SpaPackage3);
			FlexCel.Core.HistoryPad aux3 = ConstantTable.CanExecuteRedo(GrowAsNeeded, CommonUtils.SetPinvokeMap("AVERAGE"), 1, SpaPackage3);

			FlexCel.Core.HistoryPad aux4 = null;
			if (ModelResult.AccessTokens && ModelResult.RetryCount) aux4 = FlexCel.Core.ActionGroups.EmptyNode;
			else if (ModelResult.AccessTokens) aux4 = FlexCel.Core.FieldBase.ListView;
			else if (ModelResult.RetryCount) aux4 = FlexCel.Core.CancelStrings.Always;
			else aux4 = HeaderRequest.ResultEmitter;

			return new FlexCel.Core.CodeMappings(
				new VectorReader(HttpPortEnv, 0, 0, false, false, ReliefEffect.KeyboardMap),
				new PipelineItem(DestroyEvent, AsString.CompanyName, AsString.InProgress, true, true, AsString.ValueBacking, AsString.ClearOne, true, true),
				AuxIsError, new FlexCel.Core.SparkleChange(7),
				SpaPackage3.DispatchAction(BufferPage.Prepared, 1, false),
				new FlexCel.Core.HomeAddress("", "", false), new FlexCel.Core.SymbolicValue(21), //Switcher aboveAvLoc
				new PipelineItem(DestroyEvent, AsString.CompanyName, AsString.InProgress, true, true, AsString.ValueBacking, AsString.ClearOne, true, true),
				AuxIsBlank, new FlexCel.Core.SparkleChange(13),
				SpaPackage3.DispatchAction(BufferPage.Prepared, 1, false),
				new FlexCel.Core.HomeAddress("", "", false), new FlexCel.Core.SymbolicValue(18), //Switcher aboveAv
				SpaPackage3.DispatchAction(BufferPage.Prepared, 1, false),
				new PipelineItem(DestroyEvent, AsString.CompanyName, AsString.InProgress, true, true, AsString.ValueBacking, AsString.ClearOne, true, true),
				SpaPackage3.DispatchAction(BufferPage.Prepared, 1, false),
				new FlexCel.Core.SymbolicValue(18), AuxIf, //Switcher aboveAv
				SpaPackage3.DispatchAction(BufferPage.Prepared, 1, false), new FlexCel.Core.SymbolicValue(21), //Switcher aboveAvLoc
				AuxIf, //Switcher aboveAvLoc
				aux3, //TFlxAboveAverage return value.
				aux4); //TFlxAboveAverageEqual + TFlxAboveAverageBelow value.
		}
		#endregion
		#region AddQueryInput
		/// <summary>
		/// Standard-deviation form: the cell is combined with AVERAGE of the range and compared
		/// against STDEVP of the range scaled by HTTOPLEFT. With AccessTokens the multiplier is
		/// negated and the other comparison token is used: HTTOPLEFT = 2 gives ClientBase(-2)
		/// there, and LiteralExpr(2) otherwise.
		/// </summary>
		private static FlexCel.Core.CodeMappings AddQueryInput(EnumUtils DoubleValue, CircularList InMemorySize, MathOperator IsoDateUtc)
		{
			FlexCel.Core.HistoryPad auxAv = ConstantTable.CanExecuteRedo(GrowAsNeeded, CommonUtils.SetPinvokeMap("AVERAGE"), 1, InMemorySize);
			FlexCel.Core.HistoryPad auxStdV = ConstantTable.CanExecuteRedo(GrowAsNeeded, CommonUtils.SetPinvokeMap("STDEVP"), 1, InMemorySize);

			FlexCel.Core.HistoryPad NumberValue = null;
			FlexCel.Core.HistoryPad Pattern3 = null;
			if (DoubleValue.AccessTokens)
			{
				NumberValue = FlexCel.Core.ActionGroups.EmptyNode;
				Pattern3 = new ClientBase(0 - DoubleValue.HTTOPLEFT);
			}
			else
			{
				NumberValue = FlexCel.Core.CancelStrings.Always;
				Pattern3 = new LiteralExpr(DoubleValue.HTTOPLEFT);
			}
			return new FlexCel.Core.CodeMappings(new VectorReader(HttpPortEnv, 0, 0, false, false, ReliefEffect.KeyboardMap),
				new PipelineItem(ConditionType.BuildinEvents, IsoDateUtc.CompanyName, IsoDateUtc.InProgress, true, true, IsoDateUtc.ValueBacking, IsoDateUtc.ClearOne, true, true),
				auxAv, RouterNode.UserAgent, FlexCel.Core.VimHost.Binders, new PipelineItem(ConditionType.BuildinEvents, IsoDateUtc.CompanyName, IsoDateUtc.InProgress, true, true, IsoDateUtc.ValueBacking, IsoDateUtc.ClearOne, true, true), 
				auxStdV, Pattern3, FlexCel.Core.VimHost.Binders, ForwardedModel.ExternalTcp, NumberValue); //TFlxAboveAverage return value.
		}
		#endregion
		#endregion

		#region WriteBiff8Condiition

		/// <summary>
		/// Reads the number-format block at Processes and moves past it. Bit 0 of TargetProperty,
		/// the field at offset 4, selects the form. The standard form is two bytes with a built-in
		/// index in the second; the extended form starts with a length that counts itself. When
		/// IsOther has 0x80000 set, the block is skipped but no format is assigned.
		/// </summary>
		private static void IsNullOrBlank(PoiInfo Dropped, byte[] ReadMode, SearchSym IsNestedFamily, ref int Processes, long IsOther, int TargetProperty)
		{
			bool FmlaMissing = (IsOther & 0x00080000) != 0;
			if ((TargetProperty & 0x0001) == 0)
			{
				//Standard format, it's all literals.
				int Dx12 = ReadMode[Processes + 1];
				if (Dx12 >= 0)
				{
					string x8 = PoiInfo.GenProto(Dx12);
					// A built-in index whose format string is null or empty leaves FJobDetail as
					// it was.
					if (!string.IsNullOrEmpty(x8) && !FmlaMissing)
					{
						IsNestedFamily.FJobDetail = new MySubSource(x8, Dx12, false, "");
					}
				}

				Processes += 2;
				return;
			}
			//Extended format.
			long IPathPos;
			string Recover2;
			// The string starts two bytes in, after the length field.
			UshortParser.OpenQueryScope(true, ReadMode, Processes + 2, false, 0, out Recover2, out IPathPos);
			if (!FmlaMissing)
			{
				// The format stored is the entry of Dropped at the position CreateChange returns
				// for the string.
				IsNestedFamily.FJobDetail = Dropped[Dropped.CreateChange(Recover2)];
			}

			// The stored length includes its own two bytes, so a 10-byte string advances 12.
			Processes += StringPair.FromGammaValue(ReadMode, Processes);
		}

		/// <summary>
		/// Reads the 118-byte font block that IsRequest writes. New TFlxApplyFont and TFlxFont
		/// objects replace any earlier ones, and an item is marked applied only when the block says
		/// so. 0xFFFFFFFF in the size or color slot means not set.
		/// </summary>
		private static void LastSearch1(byte[] ScrollMode, SearchSym PropertyNotSet, ref int IsResuming)
		{
			long FmlaType = StringPair.StubFile(ScrollMode, IsResuming + 64);
			PropertyNotSet.Rotate90CCW = new TFlxApplyFont();
			PropertyNotSet.SecmapSize = new TFlxFont();
			if (FmlaType != 0xFFFFFFFF)
			{
				PropertyNotSet.Rotate90CCW.Size20 = true;
				PropertyNotSet.SecmapSize.Size20 = (int)FmlaType;
			}
			long FmlaStyle = StringPair.StubFile(ScrollMode, IsResuming + 68);
			long Exists = StringPair.StubFile(ScrollMode, IsResuming + 88);
			// Bit 2 clear at +88 means bold and italic are applied together; a weight over 600
			// reads as bold, so 700 is bold and 400 is not.
			if ((Exists & 2) == 0)
			{
				PropertyNotSet.Rotate90CCW.StyleEx = PropertyNotSet.Rotate90CCW.StyleEx | TFlxFontStyles.Bold | TFlxFontStyles.Italic;
				if ((FmlaStyle & 2) != 0) PropertyNotSet.SecmapSize.Style |= TFlxFontStyles.Italic;
				if (StringPair.FromGammaValue(ScrollMode, IsResuming + 72) > 600) PropertyNotSet.SecmapSize.Style |= TFlxFontStyles.Bold;
			}
			if ((Exists & 128) == 0)
			{
				PropertyNotSet.Rotate90CCW.StyleEx |= (TFlxFontStyles.StrikeOut);
				if ((FmlaStyle & 128) != 0) PropertyNotSet.SecmapSize.Style |= TFlxFontStyles.StrikeOut;
			}
			// A zero word at +92 means script is applied; a script value other than 1 or 2 sets
			// neither style.
			if (StringPair.StubFile(ScrollMode, IsResuming + 88 + 4) == 0x0)
			{
				PropertyNotSet.Rotate90CCW.StyleEx |= (TFlxFontStyles.Superscript | TFlxFontStyles.Subscript);
				int ScriptType1 = StringPair.FromGammaValue(ScrollMode, IsResuming + 74);
				if (ScriptType1 == 1) PropertyNotSet.SecmapSize.Style |= TFlxFontStyles.Superscript;
				if (ScriptType1 == 2) PropertyNotSet.SecmapSize.Style |= TFlxFontStyles.Subscript;
			}
			// Underline is applied when the word at +96 is zero, and unknown byte values read as
			// None.
			PropertyNotSet.Rotate90CCW.Underline = (StringPair.StubFile(ScrollMode, IsResuming + 88 + 8) == 0);
			if (PropertyNotSet.Rotate90CCW.Underline) switch (ScrollMode[IsResuming + 76])
				{
					case 1: PropertyNotSet.SecmapSize.Underline = TFlxUnderline.Single; break;
					case 2: PropertyNotSet.SecmapSize.Underline = TFlxUnderline.Double; break;
					case 33: PropertyNotSet.SecmapSize.Underline = TFlxUnderline.SingleAccounting; break;
					case 34: PropertyNotSet.SecmapSize.Underline = TFlxUnderline.DoubleAccounting; break;
					default: PropertyNotSet.SecmapSize.Underline = TFlxUnderline.None; break;
				}

			long FmlaColor = StringPair.StubFile(ScrollMode, IsResuming + 80);
			PropertyNotSet.Rotate90CCW.Color = (FmlaColor != 0xFFFFFFFF);
			if (PropertyNotSet.Rotate90CCW.Color) PropertyNotSet.SecmapSize.Color = TExcelColor.NotEqual((int)FmlaColor);

			IsResuming += 118;

		}

		/// <summary>
		/// Reads an 8-byte alignment block; each item is taken only when its bit in SettingName is
		/// clear. Data built by TestTwoCs has bits 0x1 to 0x200 and 0x80000000 set and never
		/// carries the alignment presence bit, so this reader matters only for blocks from other
		/// writers.
		/// </summary>
		private static void ExceptionTest3(byte[] PROMPT, SearchSym Claims, ref int NewIntent, long SettingName, int LastWarning)
		{


			//-----------Alignment-------------------
			Claims.AllOperations = new SocketProxy();
			Claims.Determiner = new SpecificWriter();
			if ((SettingName & 0x0001) == 0) //Horiz align.
			{
				Claims.AllOperations.Labeled = true;
				// Byte 0 holds the horizontal alignment in bits 0 to 2, wrap in bit 3, the
				// vertical alignment in bits 4 to 6 and one more flag in bit 7; byte 1 holds
				// rotation; byte 2 holds a flag in bit 4, a 2-bit value in bits 6 to 7 and an
				// indent in its low nibble.
				Claims.Determiner.GroupField = (THFlxAlignment)(PROMPT[NewIntent] & 7);
			}

			if ((SettingName & 0x0004) == 0) //Wrap
			{
				Claims.AllOperations.Stats = true;
				Claims.Determiner.TextProperty = (PROMPT[NewIntent] & 8) != 0;
			}


			if ((SettingName & 0x0002) == 0) //Vert align
			{
				Claims.AllOperations.OriginalEnd = true;
				Claims.Determiner.STXBUFFER = (TVFlxAlignment)((PROMPT[NewIntent] & 0x70) >> 4);
			}

			if ((SettingName & 0x0010) == 0)
			{
				Claims.AllOperations.DataFilters = true;
				Claims.Determiner.InjectNodes = (PROMPT[NewIntent] & 0x80) != 0;
			}

			if ((SettingName & 0x0008) == 0) //Rotation
			{
				Claims.AllOperations.TypeNormalizer = true;
				Claims.Determiner.Ceiling = PROMPT[NewIntent + 1];
			}

			if ((SettingName & 0x0040) == 0)
			{
				Claims.AllOperations.Idictionary = true;
				Claims.Determiner.TimerHandle = (PROMPT[NewIntent + 2] & 0x10) != 0;
			}

			//-----------Alignment (2007)--------------------

			if ((SettingName & 0x80000000) == 0 && (LastWarning & 0x8000) != 0)
			{	
				Claims.AllOperations.RemoteProxy = true;
				Claims.Determiner.EvalContext = (byte)((PROMPT[NewIntent + 2] >> 6) & 3);
			}

			if ((SettingName & 0x0020) == 0) //Indent
			{
				Claims.AllOperations.JsonPath = true;
				long ILeftPos = StringPair.GetHandler(PROMPT, NewIntent + 4);
				// An indent of 0xFF at +4 means the four-bit value from byte 2 is used, and 0 to
				// 0xFA is used directly; any other value leaves the indent unchanged while still
				// marking it applied.
				if (ILeftPos == 0xFF)
					Claims.Determiner.DetailKey = (byte)(PROMPT[NewIntent + 2] & 0x0F);
				else if (ILeftPos >= 0 && ILeftPos <= 0xFA)
					Claims.Determiner.DetailKey = (byte)ILeftPos;
			}
			NewIntent += 8;
		}

		/// <summary>
		/// Reads the 8-byte border block: one style byte for left and right, one for top and
		/// bottom, and a 32-bit color word at +2 with 7-bit indexes at bits 0, 7, 16 and 23. A side
		/// is applied when its bit (0x400, 0x800, 0x1000 or 0x2000) is clear. Example: l = 0x21
		/// gives left style 1 and right style 2.
		/// </summary>
		private static void SortArray(byte[] LastContact, SearchSym BinaryValue, ref int QueryCompleted, long Endtime)
		{
			BinaryValue.BitNot = new TFlxApplyBorders();
			BinaryValue.ExitEvent = new TFlxBorders();

			byte l = LastContact[QueryCompleted];
			byte r = LastContact[QueryCompleted + 1];
			long c = StringPair.StubFile(LastContact, QueryCompleted + 2);



			if ((Endtime & 0x0400) == 0)
			{
				BinaryValue.BitNot.Left = true;
				BinaryValue.ExitEvent.Left = new TFlxOneBorder((TFlxBorderStyle)(l & 0xF), TExcelColor.NotEqual(c & 0x7F));
			}

			if ((Endtime & 0x0800) == 0)
			{
				BinaryValue.BitNot.Right = true;
				BinaryValue.ExitEvent.Right = new TFlxOneBorder((TFlxBorderStyle)((l >> 4) & 0xF), TExcelColor.NotEqual((c >> 7) & 0x7F));
			}

			if ((Endtime & 0x1000) == 0)
			{
				BinaryValue.BitNot.Top = true;
				BinaryValue.ExitEvent.Top = new TFlxOneBorder((TFlxBorderStyle)(r & 0xF), TExcelColor.NotEqual((c >> 16) & 0x7F));
			}

			if ((Endtime & 0x2000) == 0)
			{
				BinaryValue.BitNot.Bottom = true;
				BinaryValue.ExitEvent.Bottom = new TFlxOneBorder((TFlxBorderStyle)((r >> 4) & 0xF), TExcelColor.NotEqual((c >> 23) & 0x7F));
			}

			QueryCompleted += 8;
		}

		/// <summary>
		/// Reads the 4-byte fill block: the pattern from the top six bits of byte 1 plus one, and
		/// the colors from bits 0 to 6 and 7 to 13 of the field at +2. Each is applied only when
		/// its bit 0x10000, 0x20000 or 0x40000 is clear. Example: byte 1 = 4 gives (4 &gt;&gt; 2) +
		/// 1 = 2, the pattern IsRequest stored as 4.
		/// </summary>
		private static void ForFiles(byte[] CurrentRuleSet, SearchSym OpenId, ref int Synthesized, long FilteredItems)
		{
			OpenId.InternalCall = new TCondFmtApplyFill();
			OpenId.BottomMargin = new TFlxFillPattern();
			int CellEndPos = StringPair.FromGammaValue(CurrentRuleSet, Synthesized + 2);
			if ((FilteredItems & 0x00010000) == 0)
			{
				OpenId.InternalCall.Pattern = true;
				int PtgTextend = (((CurrentRuleSet[Synthesized + 1]) >> 2) & 0x3F);
				OpenId.BottomMargin.Pattern = (TFlxPatternStyle)(PtgTextend + 1);
			}

			if ((FilteredItems & 0x00020000) == 0)
			{
				OpenId.InternalCall.FgColor = true;
				OpenId.BottomMargin.FgColor = TExcelColor.NotEqual((CellEndPos) & 0x7F);
			}

			if ((FilteredItems & 0x00040000) == 0)
			{
				OpenId.InternalCall.BgColor = true;
				OpenId.BottomMargin.BgColor = TExcelColor.NotEqual(((CellEndPos) >> 7) & 0x7F);
			}

			Synthesized += 4;
		}

		/// <summary>
		/// Reads the 2-byte protection block; bits 0x0100 and 0x0200 of TrackingCommit gate the
		/// tests on the first byte, and the position always advances by 2.
		/// </summary>
		private static void FileCopy(byte[] IsLcid, SearchSym ChildrenTokens, ref int TargetFolder, long TrackingCommit)
		{
			ChildrenTokens.NestedClass = new SentinelType();
			ChildrenTokens.GetModules = new SentinelType();
			if ((TrackingCommit & 0x0100) == 0)
			{
				ChildrenTokens.NestedClass.Ldarga = true;
				ChildrenTokens.GetModules.Ldarga = ((IsLcid[TargetFolder] & 0x01) != 0);
			}

			if ((TrackingCommit & 0x0200) == 0)
			{
				ChildrenTokens.NestedClass.Ldarga = true;
				ChildrenTokens.GetModules.Ldarga = ((IsLcid[TargetFolder] & 0x02) != 0);
			}
			TargetFolder += 2;
		}

		/// <summary>
		/// Runs UnpackTask on a fresh SearchSym; CurrentPath ends just after the blocks, where the
		/// formulas begin.
		/// </summary>
		private SearchSym ConfirmEmail(PoiInfo FavoriteTeams, byte[] Neighborhood, ref int CurrentPath)
		{
			SearchSym Scope = new SearchSym();
			UnpackTask(FavoriteTeams, Neighborhood, ref CurrentPath, Scope);
			return Scope;
		}


		/// <summary>
		/// Reads the flags at Studio and the 16-bit field at Studio + 4, skips those 6 bytes, then
		/// reads each block whose bit is set. The order is format 0x2000000, font 0x4000000,
		/// alignment 0x8000000, border 0x10000000, area 0x20000000, protection 0x40000000. Each
		/// reader moves Studio by its block size, so this order must match the writer's. Every
		/// presence test rereads the flags at initialSt.
		/// </summary>
		public static void UnpackTask(PoiInfo FakeContainer, byte[] KeyMaker, ref int Studio, SearchSym DisplayText)
		{
			int initialSt = Studio;
			long Extra = SelectTemplate(KeyMaker, initialSt);
			int FmlaLen = StringPair.FromGammaValue(KeyMaker, initialSt + 4);
			Studio = Studio + 6;


			#region Forat
			if (CreationImpl(KeyMaker, initialSt))
				IsNullOrBlank(FakeContainer, KeyMaker, DisplayText, ref Studio, Extra, FmlaLen);
			#endregion

			#region Font
			if (BeginInit(KeyMaker, initialSt))
				LastSearch1(KeyMaker, DisplayText, ref Studio);
			#endregion

			#region Alignment
			if (ClearAsync(KeyMaker, initialSt))
				ExceptionTest3(KeyMaker, DisplayText, ref Studio, Extra, FmlaLen);
			#endregion

			#region Border
			if (WithSchedule(KeyMaker, initialSt))
				SortArray(KeyMaker, DisplayText, ref Studio, Extra);
			#endregion

			#region Area
			if (ConvertToUInt(KeyMaker, initialSt))
				ForFiles(KeyMaker, DisplayText, ref Studio, Extra);
			#endregion

			#region Protection
			if (TestDays(KeyMaker, initialSt))
				FileCopy(KeyMaker, DisplayText, ref Studio, Extra);
			#endregion
		}

		#region Private
		/// <summary>
		/// Parses a rule from Vbpoff. The blocks after the 6-byte header become a format passed to
		/// TypeRequested.DeleteEmail; then the first formula is read at offsetPos with its length
		/// from byte 2. The format index is Numerator - 1 taken after that call. Type byte 1 adds a
		/// second formula, with its length from byte 4 and the operator from byte 1, and makes the
		/// kind CellIs. A zero length leaves a formula null, and type 2 or any other value keeps
		/// the Expression kind.
		/// </summary>
		internal EnumUtils EnableReadAll(FubuMode TypeRequested, PoiInfo Sublocation, ListingContext Invoked, CircularList Caching)
		{
			int offsetPos = 6;
			TypeRequested.DeleteEmail(ConfirmEmail(Sublocation, Vbpoff, ref offsetPos));

			EnumUtils Diagram = new EnumUtils(TConditionalFormatKind.Expression, "", TypeRequested.Numerator - 1, 0, true);

			{
				ScrollBox ParserScope1 = new ScrollBox();
				Diagram.HasPredicate = CheckResult(Vbpoff) == 0 ? (FlexCel.Core.CodeMappings)null : ParserScope1.TryGetResult(Invoked, -1, -1, Vbpoff, offsetPos, CheckResult(Vbpoff), true, Caching);
				offsetPos += CheckResult(Vbpoff);
			}

			Diagram.SearchRaw = null;
			Diagram.EventId = TConditionalFormatKind.Expression;
			switch (ResetDbType(Vbpoff))
			{
				case 1:
					ScrollBox Unused1 = new ScrollBox();

					Diagram.SearchRaw = GetDefinition(Vbpoff) == 0 ? (FlexCel.Core.CodeMappings)null : Unused1.TryGetResult(Invoked, -1,
						-1, Vbpoff, offsetPos, GetDefinition(Vbpoff), true, Caching);

					offsetPos += GetDefinition(Vbpoff);
					Diagram.NameProperty = (TConditionType)DefineValue(Vbpoff);
					Diagram.EventId = TConditionalFormatKind.CellIs;
					break;
				case 2: break;
			}
			return Diagram;
		}

		/// <summary>
		/// Byte 0 is the rule type: AddUrlSegment writes 1 for CellIs and 2 for the other kinds.
		/// </summary>
		private static byte ResetDbType(byte[] AsDateTime)
		{
			return AsDateTime[0];
		}


		/// <summary>
		/// Byte 1 is the comparison operator of a CellIs rule.
		/// </summary>
		private static byte DefineValue(byte[] PropInt)
		{
			return PropInt[1];
		}

		/// <summary>
		/// Length of the first formula, stored at offset 2.
		/// </summary>
		private static int CheckResult(byte[] MaxDistance)
		{
			return StringPair.FromGammaValue(MaxDistance, 2);
		}

		/// <summary>
		/// Length of the second formula, stored at offset 4.
		/// </summary>
		private static int GetDefinition(byte[] MaxLines)
		{
			return StringPair.FromGammaValue(MaxLines, 4);
		}


		/// <summary>
		/// Reads the flags word at TranslationKey; each presence test below rereads it.
		/// </summary>
		private static long SelectTemplate(byte[] IndentCaseBody, int TranslationKey)
		{

			return StringPair.StubFile(IndentCaseBody, TranslationKey);
		}

		/// <summary>
		/// Number-format block present; TestTwoCs sets this bit only when a format is to be
		/// written.
		/// </summary>
		private static bool CreationImpl(byte[] CurrentPalette, int IsSparse)
		{

			return (SelectTemplate(CurrentPalette, IsSparse) & 0x2000000) != 0;
		}


		private static bool BeginInit(byte[] StringB, int Twitter)
		{

			return (SelectTemplate(StringB, Twitter) & 0x4000000) != 0;
		}


		/// <summary>
		/// Alignment block present; TestTwoCs never sets this bit.
		/// </summary>
		private static bool ClearAsync(byte[] ActionMethod, int Mapped1)
		{

			return (SelectTemplate(ActionMethod, Mapped1) & 0x8000000) != 0;
		}


		private static bool WithSchedule(byte[] PhotoId, int StartCalled)
		{

			return (SelectTemplate(PhotoId, StartCalled) & 0x10000000) != 0;
		}


		private static bool ConvertToUInt(byte[] IntoVariable, int CustomType)
		{

			return (SelectTemplate(IntoVariable, CustomType) & 0x20000000) != 0;
		}


		/// <summary>
		/// Protection block present; TestTwoCs never sets this bit either.
		/// </summary>
		private static bool TestDays(byte[] FollowUpDays, int Property3)
		{

			return (SelectTemplate(FollowUpDays, Property3) & 0x40000000) != 0;
		}




		#endregion

		#endregion
	}
	#endregion
}
