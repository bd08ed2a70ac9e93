/*
 * Serializes conditional-format rules into a byte body and parses the same layout back.
 * TestUnixEpoch sizes and fills the body. It writes a header with the rule type, operator, two
 * formula lengths and a flags word that AddMoreTask derives from ForceAbort, then optional font,
 * border and fill blocks, then the formula bytes. For kinds other than CellIs, ShowHelp and its
 * helpers build the formula token lists. LoadClass walks the inherited LogRecord the other way:
 * AsUnmapKeys reads the flags word and hands each present block to its reader in a fixed order,
 * and each reader advances a shared ref offset. The flag bits and offsets the writers use must
 * stay in step with the bit tests and offsets the readers use.
 */
using FlexCel.Core;
using System;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The constructor only forwards its arguments to the base class. LoadClass and AssetRewrite
	/// are the only instance members; every other member is static and works on arrays passed in.
	/// </summary>
	internal class SimpleSource : WebApiConfig
    {
		public SimpleSource(int WriterSettings, byte[] BodyString, AuthModule MainMenu) : base(WriterSettings, BodyString, MainMenu)
		{
		}
		/// <summary>
		/// Kind codes passed to AddSetting, ActionJackson and ExceptionInfo below. The code is
		/// chosen at each call site, so one function name can be built with different codes:
		/// ISBLANK gets APIKEY in TestMaxUtc but ScriptSources in PopColor.
		/// </summary>
		private const MouseLLHook Required2 = (MouseLLHook)66;
		private const MouseLLHook APIKEY = (MouseLLHook)65;
		private const MouseLLHook LoggedInPanel = (MouseLLHook)76;
		private const MouseLLHook ScriptSources = (MouseLLHook)97;
		private const MouseLLHook StressTest = (MouseLLHook)101;

		/// <summary>
		/// Builds the 32-bit flags word that AddMoreTask writes at the start of the format header.
		/// Per-attribute bits are set when that attribute is NOT applied: 1024 to 8192 for the four
		/// border sides and 65536 to 262144 for fill pattern, foreground and background. Other bits
		/// mark that a block follows. The readers test the same bits, so any bit moved here must
		/// move there too.
		/// </summary>
		private static long ForceAbort(StringMapper fl, bool on)
		{
			// TestUnixEpoch passes a null style only together with all three block flags false, so
			// AddMoreTask never touches the style in that case.
			if (fl == null)
			{
				return 2151628799L;
			}
			long num = 0x3FF;
			// Left, right, top and bottom get 1024, 2048, 4096 and 8192 in turn. CreateFromName
			// treats a clear bit as "side present". Example: only the left side applied sets 2048,
			// 4096 and 8192 but leaves 1024 clear.
			if (fl.HelpMessage == null || !fl.HelpMessage.Left)
			{
				num |= 1024;
			}
			if (fl.HelpMessage == null || !fl.HelpMessage.Right)
			{
				num |= 2048;
			}
			if (fl.HelpMessage == null || !fl.HelpMessage.Top)
			{
				num |= 4096;
			}
			if (fl.HelpMessage == null || !fl.HelpMessage.Bottom)
			{
				num |= 8192;
			}
			num |= 49152;
			// PRIME4 is a value type (NotEncoded resets it with default), so it needs no null test
			// here. A clear 65536, 131072 or 262144 later tells NotEncoded to read the pattern,
			// foreground or background.
			if (!fl.PRIME4.Pattern)
			{
				num |= 65536;
			}
			if (!fl.PRIME4.FgColor)
			{
				num |= 131072;
			}
			if (!fl.PRIME4.BgColor)
			{
				num |= 262144;
			}
			num |= 2150629376;
			// Exactly one of these two bits is set. Commands1 tests 33554432 to decide that a
			// number-format block follows. KeyDown5 reads 524288 as "skip the bytes but do not
			// assign DatabaseStatus".
			if (on && fl.DatabaseStatus != null)
			{
				num |= 33554432;
			}
			else
			{
				num |= 524288;
			}
			// These are the block-present bits tested by Unpublish (font), UnZipCatalog (border)
			// and TestSelectMany (fill). TestUnixEpoch computes hasFont, hasBorders and hasFill
			// with the same three tests, so the header and the blocks written agree.
			if (fl.ExceptionType != null && !fl.ExceptionType.IsEmpty)
			{
				num |= 67108864;
			}
			if (fl.HelpMessage != null && !fl.HelpMessage.IsEmpty)
			{
				num |= 268435456;
			}
			if (!fl.PRIME4.IsEmpty)
			{
				num |= 536870912;
			}
			return num;
		}

		/// <summary>
		/// Writes a 6-byte header at index, then in order the number-format, font (118 bytes),
		/// border (8 bytes) and fill (4 bytes) blocks, and returns the offset just past the last
		/// block written. Many fields are written only when applied, so dataArray must be zero
		/// where nothing is written; TestUnixEpoch allocates a fresh array of exactly the summed
		/// size. Alignment and protection blocks are never written here, although AsUnmapKeys can
		/// read them.
		/// </summary>
		public static int AddMoreTask(IFlexCelPalette palette, StringMapper conditionalFormat, bool on, bool hasFont, bool hasBorders, bool hasFill, byte[] dataArray, int index)
		{
			FlexCel.Core.Preferences.EnforceMerge(dataArray, index, ForceAbort(conditionalFormat, on));
			// This sets bit 7 of the header's last byte. AsUnmapKeys reads bytes +4 and +5 as one
			// value and passes it to GetStreamAsync as HttpOnly, where it is tested as 32768.
			dataArray[index + 5] = 128;
			// num keeps the header start, so the custom-format bit can still be set in byte +4
			// after index has moved past the header.
			int num = index;
			index += 6;
			if (on)
			{
				// When the format text matches the built-in text for its id, only the id byte at
				// +1 is stored (2 bytes in all). KeyDown5 reads this form when bit 1 of the header
				// value is clear.
				if (LineUp3(conditionalFormat))
				{
					dataArray[index + 1] = (byte)conditionalFormat.DatabaseStatus.FavoriteNumber;
					index += 2;
				}
				else
				{
					// Bit 1 tells KeyDown5 that a length-prefixed format string follows. The
					// stored length counts its own 2 bytes, so KeyDown5 can skip the whole block
					// with the value read at its start.
					dataArray[num + 4] |= 1;
					TypeSearchMode typeSearchMode = new TypeSearchMode(ToolBoxPad.TooBig, conditionalFormat.DatabaseStatus.ServiceTypes, null, false);
					FlexCel.Core.Preferences.InsertAt(dataArray, index, 2 + typeSearchMode.SiteNameStatic());
					index += 2;
					typeSearchMode.TestIntValues(dataArray, index);
					index += typeSearchMode.SiteNameStatic();
				}
			}
			if (hasFont)
			{
				// Font block offsets are relative to its start: +64 size, +68 style byte, +72
				// weight, +74 escapement, +76 underline, +80 color, and +88, +92 and +96 as
				// not-applied markers. CheckFindArgs reads the same offsets, and it treats the
				// all-ones 32-bit value at +64 or +80 as "not applied".
				if (conditionalFormat.ExceptionType.Size20)
				{
					FlexCel.Core.Preferences.EnforceMerge(dataArray, index + 64, conditionalFormat.Widget.Size20);
				}
				else
				{
					FlexCel.Core.Preferences.EnforceMerge(dataArray, index + 64, 4294967295L);
				}
				if (conditionalFormat.ExceptionType.TryPeekAnyOf())
				{
					// Italic is stored by assignment before strikeout is ORed into the same byte
					// at +68. In this order both bits survive.
					if ((conditionalFormat.Widget.Style & TFlxFontStyles.Italic) != TFlxFontStyles.None)
					{
						dataArray[index + 68] = 2;
					}
					if ((conditionalFormat.Widget.Style & TFlxFontStyles.Bold) != TFlxFontStyles.None)
					{
						// 700 and 400 fall on either side of the 600 threshold that CheckFindArgs
						// uses to decide Bold.
						FlexCel.Core.Preferences.InsertAt(dataArray, index + 72, 700);
					}
					else
					{
						FlexCel.Core.Preferences.InsertAt(dataArray, index + 72, 400);
					}
				}
				if (conditionalFormat.ExceptionType.HasStyleStrikeout() && (conditionalFormat.Widget.Style & TFlxFontStyles.StrikeOut) != TFlxFontStyles.None)
				{
					dataArray[index + 68] |= 128;
				}
				if (conditionalFormat.ExceptionType.ValidateOutput())
				{
					// When both Superscript and Subscript are set, the later assignment wins and 2
					// is stored.
					if ((conditionalFormat.Widget.Style & TFlxFontStyles.Superscript) != TFlxFontStyles.None)
					{
						dataArray[index + 74] = 1;
					}
					if ((conditionalFormat.Widget.Style & TFlxFontStyles.Subscript) != TFlxFontStyles.None)
					{
						dataArray[index + 74] = 2;
					}
				}
				if (conditionalFormat.ExceptionType.Underline)
				{
					// An underline kind not listed here leaves the byte at 0, which CheckFindArgs
					// maps back to None.
					switch (conditionalFormat.Widget.Underline)
					{
					case TFlxUnderline.Single:
						dataArray[index + 76] = 1;
						break;
					case TFlxUnderline.Double:
						dataArray[index + 76] = 2;
						break;
					case TFlxUnderline.SingleAccounting:
						dataArray[index + 76] = 33;
						break;
					case TFlxUnderline.DoubleAccounting:
						dataArray[index + 76] = 34;
						break;
					}
				}
				if (conditionalFormat.ExceptionType.Color)
				{
					FlexCel.Core.Preferences.EnforceMerge(dataArray, index + 80, conditionalFormat.Widget.Color.OptionsAsync(palette, TAutomaticColor.Font));
				}
				else
				{
					FlexCel.Core.Preferences.EnforceMerge(dataArray, index + 80, 4294967295L);
				}
				// 24 is the base marker. Bit 2 is added when bold/italic are not applied and bit
				// 128 when strikeout is not applied, matching the (usingList3 & 2) and (usingList3
				// & 128) tests in CheckFindArgs.
				dataArray[index + 88] = 24;
				if (!conditionalFormat.ExceptionType.TryPeekAnyOf())
				{
					dataArray[index + 88] |= 2;
				}
				if (!conditionalFormat.ExceptionType.HasStyleStrikeout())
				{
					dataArray[index + 88] |= 128;
				}
				// A 1 at +92 or +96 marks escapement or underline as not applied. CheckFindArgs
				// treats only 0 there as applied.
				if (!conditionalFormat.ExceptionType.ValidateOutput())
				{
					dataArray[index + 92] = 1;
				}
				if (!conditionalFormat.ExceptionType.Underline)
				{
					dataArray[index + 96] = 1;
				}
				dataArray[index + 116] = 1;
				// index advances by the full 118 bytes even when most of the block stays zero.
				index += 118;
			}
			if (hasBorders)
			{
				// Border styles are packed 4 bits each: left in the low nibble and right in the
				// high nibble of the first byte, top and bottom the same way in the second byte.
				// Example: left style 2 and right style 5 give 0x52.
				int num2 = 0;
				if (conditionalFormat.HelpMessage.Left)
				{
					num2 |= (int)conditionalFormat.Binders.Left.Style & 15;
				}
				if (conditionalFormat.HelpMessage.Right)
				{
					num2 |= ((int)conditionalFormat.Binders.Right.Style & 15) << 4;
				}
				dataArray[index] = (byte)num2;
				num2 = 0;
				if (conditionalFormat.HelpMessage.Top)
				{
					num2 |= (int)conditionalFormat.Binders.Top.Style & 15;
				}
				if (conditionalFormat.HelpMessage.Bottom)
				{
					num2 |= ((int)conditionalFormat.Binders.Bottom.Style & 15) << 4;
				}
				dataArray[index + 1] = (byte)num2;
				num2 = 0;
				// Side colors are placed 7 bits apart: left at bit 0 and right at bit 7 of the
				// value at +2, then top and bottom the same way at +4. CreateFromName reads +2 as
				// one 32-bit value, so it finds top at bit 16 and bottom at bit 23.
				if (conditionalFormat.HelpMessage.Left)
				{
					num2 = conditionalFormat.Binders.Left.Color.OptionsAsync(palette, TAutomaticColor.DefaultForeground);
				}
				if (conditionalFormat.HelpMessage.Right)
				{
					num2 |= conditionalFormat.Binders.Right.Color.OptionsAsync(palette, TAutomaticColor.DefaultForeground) << 7;
				}
				FlexCel.Core.Preferences.InsertAt(dataArray, index + 2, num2);
				num2 = 0;
				if (conditionalFormat.HelpMessage.Top)
				{
					num2 = conditionalFormat.Binders.Top.Color.OptionsAsync(palette, TAutomaticColor.DefaultForeground);
				}
				if (conditionalFormat.HelpMessage.Bottom)
				{
					num2 |= conditionalFormat.Binders.Bottom.Color.OptionsAsync(palette, TAutomaticColor.DefaultForeground) << 7;
				}
				FlexCel.Core.Preferences.InsertAt(dataArray, index + 4, num2);
				index += 8;
			}
			if (hasFill)
			{
				TFlxPatternStyle valuePattern = conditionalFormat.TempDir.Pattern;
				TExcelColor valueBgColor = conditionalFormat.TempDir.BgColor;
				TExcelColor valueFgColor = conditionalFormat.TempDir.FgColor;
				// A gradient is stored as a solid fill. Its foreground is the first stop's color
				// when any stop exists, and its background is automatic. NotEncoded therefore
				// reads it back as a plain pattern, not a gradient.
				if (valuePattern == TFlxPatternStyle.Gradient)
				{
					valuePattern = TFlxPatternStyle.Solid;
					valueBgColor = TExcelColor.Automatic;
					if (conditionalFormat.TempDir.Gradient.Stops.Length > 0)
					{
						valueFgColor = conditionalFormat.TempDir.Gradient.Stops[0].Color;
					}
				}
				if (conditionalFormat.PRIME4.Pattern)
				{
					// The pattern is stored minus 1 in bits 2 to 7 of byte +1. NotEncoded shifts
					// right by 2, masks with 63 and adds 1. Example: pattern value 2 is stored as
					// 4 and read back as (4 >> 2) + 1 = 2.
					dataArray[index + 1] = (byte)((int)(valuePattern - 1) << 2 & 252);
				}
				// Both fill colors are cut to 7 bits, foreground at bit 0 and background at bit 7.
				// This matches the num & 127 and num >> 7 & 127 reads in NotEncoded.
				int num3 = 0;
				if (conditionalFormat.PRIME4.FgColor)
				{
					num3 = (valueFgColor.OptionsAsync(palette, TAutomaticColor.DefaultForeground) & 127);
				}
				if (conditionalFormat.PRIME4.BgColor)
				{
					num3 += (valueBgColor.OptionsAsync(palette, TAutomaticColor.DefaultBackground) & 127) << 7;
				}
				FlexCel.Core.Preferences.InsertAt(dataArray, index + 2, num3);
				index += 4;
			}
			return index;
		}

		/// <summary>
		/// True when the text MvxViewModel.OnPause returns for the format id equals the format
		/// string, so AddMoreTask can store the id alone. ActualSize.DatabaseStatus must not be
		/// null.
		/// </summary>
		public static bool LineUp3(StringMapper ActualSize)
		{
			return MvxViewModel.OnPause(ActualSize.DatabaseStatus.FavoriteNumber) == ActualSize.DatabaseStatus.ServiceTypes;
		}

		/// <summary>
		/// Flushes always receives the total body size. With LazyLoading true the method stops
		/// after sizing and returns null, so callers can learn the length without building. Layout:
		/// byte 0 type, byte 1 operator, +2 and +4 the out values of the two Int128Mul calls, then
		/// the format header and blocks from offset 6, then the formula bytes in order. Example:
		/// CellIs with a 10-byte first formula, font and fill gives 12 + 10 + 118 + 4 = 144.
		/// </summary>
		public static byte[] TestUnixEpoch(OperationType ActionName, ThingService IsInstance, MouseHover LivePreview, ReadEventsBody XapFile, AnnotationList MovementType, IFlexCelPalette ClientPassword, bool LazyLoading, out int Flushes)
		{
			Flushes = 0;
			byte[] dataFRange = null;
			byte[] dataFRange2 = null;
			byte b = 0;
			byte b2 = 0;
			int subindex = 0;
			int subindex2 = 0;
			// CellIs rules carry up to two formulas and take the operator byte from LazyGrid.
			// Every other kind gets a single token list from ShowHelp, and its operator byte stays
			// 0.
			if (LivePreview.Visible == TConditionalFormatKind.CellIs)
			{
				if (LivePreview.ActionMessage != null)
				{
					dataFRange = LogReaderUtils.Int128Mul(MovementType, LivePreview.ActionMessage, FakeProjection.HasCurrent, out subindex);
				}
				if (LivePreview.LabelError != null)
				{
					dataFRange2 = LogReaderUtils.Int128Mul(MovementType, LivePreview.LabelError, FakeProjection.HasCurrent, out subindex2);
				}
				b2 = 1;
				b = (byte)LivePreview.LazyGrid;
			}
			else
			{
				// XapFile[0] is only used by the TopN, unique/duplicate and AboveAverage builders,
				// which copy its fields into ExceptionInfo tokens.
				BsonTypeMapper bsonTypeMapper = ShowHelp(LivePreview, ActionName, XapFile[0]);
				if (bsonTypeMapper != null)
				{
					dataFRange = LogReaderUtils.Int128Mul(MovementType, bsonTypeMapper, FakeProjection.HasCurrent, out subindex);
				}
				b2 = 2;
			}
			StringMapper fl = null;
			bool flag = false;
			bool flag2 = false;
			bool flag3 = false;
			// An out-of-range style index leaves fl null and all three block flags false. The body
			// then holds only the header, the flags header and the formulas.
			if (LivePreview.Compressed >= 0 && LivePreview.Compressed < IsInstance.StringB)
			{
				fl = IsInstance[LivePreview.Compressed];
				flag = (fl.ExceptionType != null && !fl.ExceptionType.IsEmpty);
				flag2 = (fl.HelpMessage != null && !fl.HelpMessage.IsEmpty);
				flag3 = !fl.PRIME4.IsEmpty;
			}
			// 12 is the fixed part: 6 header bytes plus the 6-byte flags header that AddMoreTask
			// writes at offset 6.
			Flushes = 12;
			if (dataFRange != null)
			{
				Flushes += dataFRange.Length;
			}
			if (dataFRange2 != null)
			{
				Flushes += dataFRange2.Length;
			}
			if (flag)
			{
				Flushes += 118;
			}
			if (flag2)
			{
				Flushes += 8;
			}
			if (flag3)
			{
				Flushes += 4;
			}
			if (LazyLoading)
			{
				return null;
			}
			byte[] array = new byte[Flushes];
			array[0] = b2;
			array[1] = b;
			if (dataFRange != null)
			{
				// The lengths are written only when a formula exists. Otherwise +2 and +4 stay 0,
				// which LoadClass reads as "no formula".
				FlexCel.Core.Preferences.InsertAt(array, 2, subindex);
			}
			if (dataFRange2 != null)
			{
				FlexCel.Core.Preferences.InsertAt(array, 4, subindex2);
			}
			int num = 6;
			// on is false here, so no number-format block is written. The size sum above leaves it
			// out as well.
			num = AddMoreTask(ClientPassword, fl, false, flag, flag2, flag3, array, num);
			if (dataFRange != null)
			{
				Array.Copy(dataFRange, 0, array, num, dataFRange.Length);
				num += dataFRange.Length;
			}
			if (dataFRange2 != null)
			{
				Array.Copy(dataFRange2, 0, array, num, dataFRange2.Length);
				num += dataFRange2.Length;
			}
			return array;
		}

		/// <summary>
		/// Returns formula tokens for non-CellIs kinds. Expression returns its stored formula
		/// unchanged, and unlisted kinds return null, in which case TestUnixEpoch writes no
		/// formula. The helpers build lists in postfix order: each function token from AddSetting
		/// follows the tokens of its arguments, and AddSetting's third parameter gives the argument
		/// count.
		/// </summary>
		public static BsonTypeMapper ShowHelp(MouseHover NeedDetail, OperationType WeeklyToken, ProcessOutput SomeOtherParam)
		{
			switch (NeedDetail.Visible)
			{
			case TConditionalFormatKind.Expression:
				return NeedDetail.ActionMessage;
			case TConditionalFormatKind.TopN:
				return TestMinusOne(NeedDetail, WeeklyToken, SomeOtherParam);
			case TConditionalFormatKind.UniqueValues:
				return TestMaxUtc(WeeklyToken, SomeOtherParam, false);
			case TConditionalFormatKind.DuplicateValues:
				return TestMaxUtc(WeeklyToken, SomeOtherParam, true);
			case TConditionalFormatKind.ContainsText:
				return IsNullableInt(NeedDetail, WeeklyToken, true);
			case TConditionalFormatKind.NotContainsText:
				return IsNullableInt(NeedDetail, WeeklyToken, false);
			case TConditionalFormatKind.BeginsWith:
				return GetNext(NeedDetail, WeeklyToken, true);
			case TConditionalFormatKind.EndsWith:
				return GetNext(NeedDetail, WeeklyToken, false);
			case TConditionalFormatKind.ContainsBlanks:
				return RunAnimateHide(NeedDetail, WeeklyToken, true);
			case TConditionalFormatKind.NotContainsBlanks:
				return RunAnimateHide(NeedDetail, WeeklyToken, false);
			case TConditionalFormatKind.ContainsErrors:
				return GetClientRules(NeedDetail, WeeklyToken, true);
			case TConditionalFormatKind.NotContainsErrors:
				return GetClientRules(NeedDetail, WeeklyToken, false);
			case TConditionalFormatKind.TimePeriod:
				return IsFullTrust(NeedDetail.SecmapSize, WeeklyToken);
			case TConditionalFormatKind.AboveAverage:
				// A UsingVariable of 0 selects the plain-average comparison in PopColor. Any other
				// value goes to InspectPackage, which brings in STDEVP and UsingVariable.
				if (NeedDetail.UsingVariable == 0)
				{
					return PopColor(NeedDetail, WeeklyToken, SomeOtherParam);
				}
				return InspectPackage(NeedDetail, WeeklyToken, SomeOtherParam);
			default:
				return null;
			}
		}

		/// <summary>
		/// Top/bottom rule. When Suggestion is set the count is derived from CommandTexts as a
		/// proportion of the range's COUNT, with a floor of 1, and the whole test sits inside IF.
		/// Otherwise the cell is compared with SMALL or LARGE at the rank MIN(CommandTexts, COUNT).
		/// Product picks the small or large side.
		/// </summary>
		private static BsonTypeMapper TestMinusOne(MouseHover TryToken, OperationType CurrentPolicy, ProcessOutput PossiblyEmpty)
		{
			StatusCode statusCode = FlexCel.Core.LogReader.AddSetting(Required2, Logging.CreateViews("COUNT"), 1, CurrentPolicy);
			StatusCode statusCode2 = FlexCel.Core.LogReader.AddSetting(APIKEY, Logging.CreateViews(TryToken.Product ? "SMALL" : "LARGE"), 2, CurrentPolicy);
			// Product picks both SMALL or LARGE and this comparison token, so the two stay
			// consistent whichever side is chosen.
			StatusCode statusCode3 = TryToken.Product ? FlexCel.Core.WithClause.CommitterID : FlexCel.Core.OneController.IntoAttribute;
			// The COUNT-then-INT sequence (COUNT token, CommandTexts, the scaling tokens, INT)
			// appears twice in this list: once inside the IF test and once as SMALL or LARGE's
			// rank. The same statusCode and statusCode4 objects are reused in both places.
			if (TryToken.Suggestion)
			{
				StatusCode statusCode4 = FlexCel.Core.LogReader.AddSetting(APIKEY, Logging.CreateViews("INT"), 1, CurrentPolicy);
				StatusCode statusCode5 = FlexCel.Core.LogReader.AddSetting(Required2, Logging.CreateViews("IF"), 3, CurrentPolicy);
				StatusCode statusCode6 = FlexCel.Core.LogReader.AddSetting(Required2, Logging.CreateViews(TryToken.Product ? "MIN" : "MAX"), 1, CurrentPolicy);
				return new BsonTypeMapper(new StatusCode[]
				{
					new ExceptionInfo(MouseLLHook.SessionState, PossiblyEmpty.OldGossip, PossiblyEmpty.HasNull, true, true, PossiblyEmpty.CreatedMocks, PossiblyEmpty.ConfigItems, true, true),
					statusCode,
					new MenuAuto(TryToken.CommandTexts),
					EntityDTO.NegativeOne,
					Operator.HaveEmail,
					statusCode4,
					new MenuAuto(0),
					TypeAndMethods.PixAutoHide,
					new LoggingRule(18),
					new ExceptionInfo(MouseLLHook.SessionState, PossiblyEmpty.OldGossip, PossiblyEmpty.HasNull, true, true, PossiblyEmpty.CreatedMocks, PossiblyEmpty.ConfigItems, true, true),
					new ExceptionInfo(MouseLLHook.SessionState, PossiblyEmpty.OldGossip, PossiblyEmpty.HasNull, true, true, PossiblyEmpty.CreatedMocks, PossiblyEmpty.ConfigItems, true, true),
					statusCode,
					new MenuAuto(TryToken.CommandTexts),
					EntityDTO.NegativeOne,
					Operator.HaveEmail,
					statusCode4,
					statusCode2,
					new FlexCel.Core.FuncLogManager(23),
					CurrentPolicy.GetPixelSize(ItemToMap.TitleProperty, 1, false),
					new ExceptionInfo(MouseLLHook.SessionState, PossiblyEmpty.OldGossip, PossiblyEmpty.HasNull, true, true, PossiblyEmpty.CreatedMocks, PossiblyEmpty.ConfigItems, true, true),
					statusCode6,
					new FlexCel.Core.FuncLogManager(23),
					statusCode5,
					new ActionJackson(LoggedInPanel, 0, 0, false, false, ListLayoutAuto.LogWriteError),
					statusCode3
				});
			}
			// MIN is fixed here whatever Product is, so the rank is MIN(CommandTexts,
			// COUNT(range)). The COUNT token object from above is reused.
			string formulaKey = "MIN";
			StatusCode statusCode7 = FlexCel.Core.LogReader.AddSetting(Required2, Logging.CreateViews(formulaKey), 2, CurrentPolicy);
			return new BsonTypeMapper(new StatusCode[]
			{
				new ExceptionInfo(MouseLLHook.SessionState, PossiblyEmpty.OldGossip, PossiblyEmpty.HasNull, true, true, PossiblyEmpty.CreatedMocks, PossiblyEmpty.ConfigItems, true, true),
				IndexOption.Initialized,
				CurrentPolicy.GetPixelSize(ItemToMap.TitleProperty, 1, false),
				new MenuAuto(TryToken.CommandTexts),
				new ExceptionInfo(MouseLLHook.SessionState, PossiblyEmpty.OldGossip, PossiblyEmpty.HasNull, true, true, PossiblyEmpty.CreatedMocks, PossiblyEmpty.ConfigItems, true, true),
				statusCode,
				statusCode7,
				statusCode2,
				new ActionJackson(LoggedInPanel, 0, 0, false, false, ListLayoutAuto.LogWriteError),
				statusCode3
			});
		}

		/// <summary>
		/// COUNTIF with two operands is compared with 1 using the token DivisibleBy selects. The
		/// result is joined by AND with NOT(ISBLANK(...)) of the ActionJackson operand, so the rule
		/// is false where that operand is blank.
		/// </summary>
		private static BsonTypeMapper TestMaxUtc(OperationType InMemory, ProcessOutput Counter2, bool DivisibleBy)
		{
			StatusCode statusCode = FlexCel.Core.LogReader.AddSetting(APIKEY, Logging.CreateViews("COUNTIF"), 2, InMemory);
			StatusCode statusCode2 = FlexCel.Core.LogReader.AddSetting(APIKEY, Logging.CreateViews("ISBLANK"), 1, InMemory);
			StatusCode statusCode3 = FlexCel.Core.LogReader.AddSetting(APIKEY, Logging.CreateViews("NOT"), 1, InMemory);
			StatusCode statusCode4 = FlexCel.Core.LogReader.AddSetting(Required2, Logging.CreateViews("AND"), 2, InMemory);
			StatusCode statusCode5 = DivisibleBy ? TypeAndMethods.PixAutoHide : ArrayShape.UnaryMinus;
			return new BsonTypeMapper(new StatusCode[]
			{
				new ExceptionInfo(MouseLLHook.SessionState, Counter2.OldGossip, Counter2.HasNull, true, true, Counter2.CreatedMocks, Counter2.ConfigItems, true, true),
				InMemory.GetPixelSize(ItemToMap.TitleProperty, 1, false),
				new ActionJackson(LoggedInPanel, 0, 0, false, false, ListLayoutAuto.LogWriteError),
				statusCode,
				new MenuAuto(1),
				statusCode5,
				new ActionJackson(LoggedInPanel, 0, 0, false, false, ListLayoutAuto.LogWriteError),
				statusCode2,
				statusCode3,
				statusCode4
			});
		}

		/// <summary>
		/// The text formula's tokens come first, then the ActionJackson operand, SEARCH and
		/// ISERROR, with NOT only when ExtraParam is true. The array is sized exactly: IsMultiline
		/// copied tokens plus 4 trailing slots with NOT, or 3 without.
		/// </summary>
		private static BsonTypeMapper IsNullableInt(MouseHover NamespaceURI, OperationType AllEndpoints, bool ExtraParam)
		{
			StatusCode statusCode = FlexCel.Core.LogReader.AddSetting(Required2, Logging.CreateViews("SEARCH"), 2, AllEndpoints);
			StatusCode statusCode2 = FlexCel.Core.LogReader.AddSetting(APIKEY, Logging.CreateViews("ISERROR"), 1, AllEndpoints);
			StatusCode statusCode3 = FlexCel.Core.LogReader.AddSetting(APIKEY, Logging.CreateViews("NOT"), 1, AllEndpoints);
			int num = ExtraParam ? 4 : 3;
			int num2 = NamespaceURI.ActionMessage.IsMultiline;
			StatusCode[] array = ReadTextWithId(NamespaceURI, num, num2);
			array[num2] = new ActionJackson(LoggedInPanel, 0, 0, false, false, ListLayoutAuto.LogWriteError);
			array[num2 + 1] = statusCode;
			array[num2 + 2] = statusCode2;
			if (ExtraParam)
			{
				array[num2 + 3] = statusCode3;
			}
			return new BsonTypeMapper(array);
		}

		/// <summary>
		/// Allocates CultureName + CompareToValue slots and fills only the first CultureName with
		/// HighlightUpTo results from the formula tokens. The caller must fill the remaining slots.
		/// </summary>
		private static StatusCode[] ReadTextWithId(MouseHover SerializedData, int CompareToValue, int CultureName)
		{
			StatusCode[] array = new StatusCode[CultureName + CompareToValue];
			for (int num = 0; num < CultureName; num++)
			{
				array[num] = SerializedData.ActionMessage.GivenAssetPath(num).HighlightUpTo();
			}
			return array;
		}

		/// <summary>
		/// Layout: ActionJackson operand, text tokens, LEN, LEFT or RIGHT, the text tokens again,
		/// then a comparison. Example with a one-token text t: 6 slots [operand, t, LEN, LEFT, t,
		/// op], so LEFT(operand, LEN(t)) is compared with t.
		/// </summary>
		private static BsonTypeMapper GetNext(MouseHover MsDateUtc, OperationType Repeatinterval, bool GrandChildInt)
		{
			StatusCode statusCode = FlexCel.Core.LogReader.AddSetting(APIKEY, Logging.CreateViews("LEN"), 1, Repeatinterval);
			StatusCode statusCode2 = FlexCel.Core.LogReader.AddSetting(Required2, Logging.CreateViews(GrandChildInt ? "LEFT" : "RIGHT"), 2, Repeatinterval);
			int num = 4;
			int num2 = MsDateUtc.ActionMessage.IsMultiline;
			StatusCode[] array = new StatusCode[num + num2 * 2];
			array[0] = new ActionJackson(LoggedInPanel, 0, 0, false, false, ListLayoutAuto.LogWriteError);
			SetRequest(MsDateUtc, num2, array, 1);
			array[1 + num2] = statusCode;
			array[2 + num2] = statusCode2;
			SetRequest(MsDateUtc, num2, array, 3 + num2);
			array[3 + 2 * num2] = ArrayShape.UnaryMinus;
			return new BsonTypeMapper(array);
		}

		/// <summary>
		/// Writes Counter7 tokens into CurrentChar starting at Markdown. GetNext calls it twice so
		/// the text appears both inside LEN and as the compared value.
		/// </summary>
		private static void SetRequest(MouseHover SmtpPort, int Counter7, StatusCode[] CurrentChar, int Markdown)
		{
			for (int i = 0; i < Counter7; i++)
			{
				CurrentChar[Markdown + i] = SmtpPort.ActionMessage.GivenAssetPath(i).HighlightUpTo();
			}
		}

		/// <summary>
		/// LEN(TRIM(operand)) compared with 0. Facebook, true for ContainsBlanks, selects which
		/// comparison token is used.
		/// </summary>
		private static BsonTypeMapper RunAnimateHide(MouseHover Standalone, OperationType Uptime, bool Facebook)
		{
			StatusCode statusCode = FlexCel.Core.LogReader.AddSetting(APIKEY, Logging.CreateViews("TRIM"), 1, Uptime);
			StatusCode statusCode2 = FlexCel.Core.LogReader.AddSetting(APIKEY, Logging.CreateViews("LEN"), 1, Uptime);
			StatusCode statusCode3 = Facebook ? ArrayShape.UnaryMinus : TypeAndMethods.PixAutoHide;
			return new BsonTypeMapper(new StatusCode[]
			{
				new ActionJackson(LoggedInPanel, 0, 0, false, false, ListLayoutAuto.LogWriteError),
				statusCode,
				statusCode2,
				new MenuAuto(0),
				statusCode3
			});
		}

		/// <summary>
		/// ISERROR of the operand. For NotContainsErrors (TokenGenerator false) it is wrapped in
		/// NOT.
		/// </summary>
		private static BsonTypeMapper GetClientRules(MouseHover IsStarted, OperationType Dockerfile, bool TokenGenerator)
		{
			StatusCode statusCode = FlexCel.Core.LogReader.AddSetting(APIKEY, Logging.CreateViews("ISERROR"), 1, Dockerfile);
			if (TokenGenerator)
			{
				return new BsonTypeMapper(new StatusCode[]
				{
					new ActionJackson(LoggedInPanel, 0, 0, false, false, ListLayoutAuto.LogWriteError),
					statusCode
				});
			}
			StatusCode statusCode2 = FlexCel.Core.LogReader.AddSetting(APIKEY, Logging.CreateViews("NOT"), 1, Dockerfile);
			return new BsonTypeMapper(new StatusCode[]
			{
				new ActionJackson(LoggedInPanel, 0, 0, false, false, ListLayoutAuto.LogWriteError),
				statusCode,
				statusCode2
			});
		}

		/// <summary>
		/// All nine function tokens are built up front whatever the period, and each case uses only
		/// some of them. Every list starts with CSharpResolver.HostBrowser. Periods without a case
		/// return null.
		/// </summary>
		private static BsonTypeMapper IsFullTrust(TTimePeriod UpVotes, OperationType ObjectIdType)
		{
			StatusCode statusCode = FlexCel.Core.LogReader.AddSetting(APIKEY, Logging.CreateViews("TODAY"), 0, ObjectIdType);
			StatusCode statusCode2 = FlexCel.Core.LogReader.AddSetting(APIKEY, Logging.CreateViews("FLOOR"), 2, ObjectIdType);
			StatusCode statusCode3 = FlexCel.Core.LogReader.AddSetting(Required2, Logging.CreateViews("AND"), 2, ObjectIdType);
			StatusCode statusCode4 = FlexCel.Core.LogReader.AddSetting(Required2, Logging.CreateViews("AND"), 3, ObjectIdType);
			StatusCode statusCode5 = FlexCel.Core.LogReader.AddSetting(Required2, Logging.CreateViews("OR"), 2, ObjectIdType);
			StatusCode statusCode6 = FlexCel.Core.LogReader.AddSetting(APIKEY, Logging.CreateViews("ROUNDDOWN"), 2, ObjectIdType);
			StatusCode statusCode7 = FlexCel.Core.LogReader.AddSetting(MouseLLHook.Errors, Logging.CreateViews("WEEKDAY"), 1, ObjectIdType);
			StatusCode statusCode8 = FlexCel.Core.LogReader.AddSetting(APIKEY, Logging.CreateViews("MONTH"), 1, ObjectIdType);
			StatusCode statusCode9 = FlexCel.Core.LogReader.AddSetting(APIKEY, Logging.CreateViews("YEAR"), 1, ObjectIdType);
			switch (UpVotes)
			{
			// FLOOR(operand, 1) compared with TODAY(). Yesterday and Tomorrow instead combine
			// TODAY() with 1 through LocalTemporary.CommandMargin or NodeLocation.Right.
			case TTimePeriod.Today:
				return new BsonTypeMapper(new StatusCode[]
				{
					CSharpResolver.HostBrowser,
					new ActionJackson(LoggedInPanel, 0, 0, false, false, ListLayoutAuto.LogWriteError),
					new MenuAuto(1),
					statusCode2,
					statusCode,
					ArrayShape.UnaryMinus
				});
			case TTimePeriod.Yesterday:
				return new BsonTypeMapper(new StatusCode[]
				{
					CSharpResolver.HostBrowser,
					new ActionJackson(LoggedInPanel, 0, 0, false, false, ListLayoutAuto.LogWriteError),
					new MenuAuto(1),
					statusCode2,
					statusCode,
					new MenuAuto(1),
					LocalTemporary.CommandMargin,
					ArrayShape.UnaryMinus
				});
			case TTimePeriod.Tomorrow:
				return new BsonTypeMapper(new StatusCode[]
				{
					CSharpResolver.HostBrowser,
					new ActionJackson(LoggedInPanel, 0, 0, false, false, ListLayoutAuto.LogWriteError),
					new MenuAuto(1),
					statusCode2,
					statusCode,
					new MenuAuto(1),
					FlexCel.Core.NodeLocation.Right,
					ArrayShape.UnaryMinus
				});
			// Two comparisons are joined by the 2-argument AND. One compares the operand with
			// TODAY() combined with 6 through CommandMargin; the other compares FLOOR(operand, 1)
			// with TODAY().
			case TTimePeriod.Last7Days:
				return new BsonTypeMapper(new StatusCode[]
				{
					CSharpResolver.HostBrowser,
					statusCode,
					new ActionJackson(LoggedInPanel, 0, 0, false, false, ListLayoutAuto.LogWriteError),
					new MenuAuto(1),
					statusCode2,
					LocalTemporary.CommandMargin,
					new MenuAuto(6),
					FlexCel.Core.OneController.IntoAttribute,
					new ActionJackson(LoggedInPanel, 0, 0, false, false, ListLayoutAuto.LogWriteError),
					new MenuAuto(1),
					statusCode2,
					statusCode,
					FlexCel.Core.OneController.IntoAttribute,
					statusCode3
				});
			// MONTH of the operand is compared with MONTH(TODAY()), and YEAR likewise. The two
			// tests are joined by AND.
			case TTimePeriod.ThisMonth:
				return new BsonTypeMapper(new StatusCode[]
				{
					CSharpResolver.HostBrowser,
					new ActionJackson(LoggedInPanel, 0, 0, false, false, ListLayoutAuto.LogWriteError),
					statusCode8,
					statusCode,
					statusCode8,
					ArrayShape.UnaryMinus,
					new ActionJackson(LoggedInPanel, 0, 0, false, false, ListLayoutAuto.LogWriteError),
					statusCode9,
					statusCode,
					statusCode9,
					ArrayShape.UnaryMinus,
					statusCode3
				});
			// The first AND checks the previous month in the same year. The second, 3-argument AND
			// compares MONTH with 12 and 1 and YEAR with one year back, which covers the year
			// boundary. OR joins the two.
			case TTimePeriod.LastMonth:
				return new BsonTypeMapper(new StatusCode[]
				{
					CSharpResolver.HostBrowser,
					new ActionJackson(LoggedInPanel, 0, 0, false, false, ListLayoutAuto.LogWriteError),
					statusCode8,
					statusCode,
					statusCode8,
					new MenuAuto(1),
					LocalTemporary.CommandMargin,
					ArrayShape.UnaryMinus,
					new ActionJackson(LoggedInPanel, 0, 0, false, false, ListLayoutAuto.LogWriteError),
					statusCode9,
					statusCode,
					statusCode9,
					ArrayShape.UnaryMinus,
					statusCode3,
					new ActionJackson(LoggedInPanel, 0, 0, false, false, ListLayoutAuto.LogWriteError),
					statusCode8,
					new MenuAuto(12),
					ArrayShape.UnaryMinus,
					statusCode,
					statusCode8,
					new MenuAuto(1),
					ArrayShape.UnaryMinus,
					new ActionJackson(LoggedInPanel, 0, 0, false, false, ListLayoutAuto.LogWriteError),
					statusCode9,
					statusCode,
					statusCode9,
					new MenuAuto(1),
					LocalTemporary.CommandMargin,
					ArrayShape.UnaryMinus,
					statusCode4,
					statusCode5
				});
			// Mirrors LastMonth with +1 through NodeLocation.Right and the roles of 1 and 12
			// swapped.
			case TTimePeriod.NextMonth:
				return new BsonTypeMapper(new StatusCode[]
				{
					CSharpResolver.HostBrowser,
					new ActionJackson(LoggedInPanel, 0, 0, false, false, ListLayoutAuto.LogWriteError),
					statusCode8,
					statusCode,
					statusCode8,
					new MenuAuto(1),
					FlexCel.Core.NodeLocation.Right,
					ArrayShape.UnaryMinus,
					new ActionJackson(LoggedInPanel, 0, 0, false, false, ListLayoutAuto.LogWriteError),
					statusCode9,
					statusCode,
					statusCode9,
					ArrayShape.UnaryMinus,
					statusCode3,
					new ActionJackson(LoggedInPanel, 0, 0, false, false, ListLayoutAuto.LogWriteError),
					statusCode8,
					new MenuAuto(1),
					ArrayShape.UnaryMinus,
					statusCode,
					statusCode8,
					new MenuAuto(12),
					ArrayShape.UnaryMinus,
					new ActionJackson(LoggedInPanel, 0, 0, false, false, ListLayoutAuto.LogWriteError),
					statusCode9,
					statusCode,
					statusCode9,
					new MenuAuto(1),
					FlexCel.Core.NodeLocation.Right,
					ArrayShape.UnaryMinus,
					statusCode4,
					statusCode5
				});
			// Two bounds are built from TODAY(), ROUNDDOWN and WEEKDAY, each compared with the
			// operand, and joined by AND. LastWeek and NextWeek shift the same structure by 7 or
			// 15 days.
			case TTimePeriod.ThisWeek:
				return new BsonTypeMapper(new StatusCode[]
				{
					CSharpResolver.HostBrowser,
					statusCode,
					new ActionJackson(LoggedInPanel, 0, 0, false, false, ListLayoutAuto.LogWriteError),
					new MenuAuto(0),
					statusCode6,
					LocalTemporary.CommandMargin,
					statusCode,
					statusCode7,
					new MenuAuto(1),
					LocalTemporary.CommandMargin,
					FlexCel.Core.OneController.IntoAttribute,
					new ActionJackson(LoggedInPanel, 0, 0, false, false, ListLayoutAuto.LogWriteError),
					new MenuAuto(0),
					statusCode6,
					statusCode,
					LocalTemporary.CommandMargin,
					new MenuAuto(7),
					statusCode,
					statusCode7,
					LocalTemporary.CommandMargin,
					FlexCel.Core.OneController.IntoAttribute,
					statusCode3
				});
			case TTimePeriod.LastWeek:
				return new BsonTypeMapper(new StatusCode[]
				{
					CSharpResolver.HostBrowser,
					statusCode,
					new ActionJackson(LoggedInPanel, 0, 0, false, false, ListLayoutAuto.LogWriteError),
					new MenuAuto(0),
					statusCode6,
					LocalTemporary.CommandMargin,
					statusCode,
					statusCode7,
					IndexOption.Initialized,
					FlexCel.Core.WithClause.CommitterID,
					statusCode,
					new ActionJackson(LoggedInPanel, 0, 0, false, false, ListLayoutAuto.LogWriteError),
					new MenuAuto(0),
					statusCode6,
					LocalTemporary.CommandMargin,
					statusCode,
					statusCode7,
					new MenuAuto(7),
					FlexCel.Core.NodeLocation.Right,
					IndexOption.Initialized,
					ChainsawTarget.LogPath,
					statusCode3
				});
			case TTimePeriod.NextWeek:
				return new BsonTypeMapper(new StatusCode[]
				{
					CSharpResolver.HostBrowser,
					new ActionJackson(LoggedInPanel, 0, 0, false, false, ListLayoutAuto.LogWriteError),
					new MenuAuto(0),
					statusCode6,
					statusCode,
					LocalTemporary.CommandMargin,
					new MenuAuto(7),
					statusCode,
					statusCode7,
					LocalTemporary.CommandMargin,
					IndexOption.Initialized,
					TypeAndMethods.PixAutoHide,
					new ActionJackson(LoggedInPanel, 0, 0, false, false, ListLayoutAuto.LogWriteError),
					new MenuAuto(0),
					statusCode6,
					statusCode,
					LocalTemporary.CommandMargin,
					new MenuAuto(15),
					statusCode,
					statusCode7,
					LocalTemporary.CommandMargin,
					IndexOption.Initialized,
					ChainsawTarget.LogPath,
					statusCode3
				});
			default:
				return null;
			}
		}

		/// <summary>
		/// The range goes through two IF calls tested with ISERROR and ISBLANK, AVERAGE is taken of
		/// the result, and the operand is compared with it. The comparison token comes from the
		/// four combinations of TheOutput and AfterInsertion.
		/// </summary>
		private static BsonTypeMapper PopColor(MouseHover SystemTitle, OperationType DateProperty, ProcessOutput TabIndex)
		{
			StatusCode statusCode = FlexCel.Core.LogReader.AddSetting(ScriptSources, Logging.CreateViews("ISBLANK"), 1, DateProperty);
			StatusCode statusCode2 = FlexCel.Core.LogReader.AddSetting(ScriptSources, Logging.CreateViews("ISERROR"), 1, DateProperty);
			StatusCode statusCode3 = FlexCel.Core.LogReader.AddSetting(MouseLLHook.Errors, Logging.CreateViews("IF"), 3, DateProperty);
			StatusCode statusCode4 = FlexCel.Core.LogReader.AddSetting(Required2, Logging.CreateViews("AVERAGE"), 1, DateProperty);
			StatusCode statusCode5;
			// Example: TheOutput true with AfterInsertion false selects ChainsawTarget.LogPath.
			// Both false select TypeAndMethods.PixAutoHide.
			if (SystemTitle.TheOutput)
			{
				if (SystemTitle.AfterInsertion)
				{
					statusCode5 = FlexCel.Core.OneController.IntoAttribute;
				}
				else
				{
					statusCode5 = ChainsawTarget.LogPath;
				}
			}
			else if (SystemTitle.AfterInsertion)
			{
				statusCode5 = FlexCel.Core.WithClause.CommitterID;
			}
			else
			{
				statusCode5 = TypeAndMethods.PixAutoHide;
			}
			return new BsonTypeMapper(new StatusCode[]
			{
				new ActionJackson(LoggedInPanel, 0, 0, false, false, ListLayoutAuto.LogWriteError),
				new ExceptionInfo(StressTest, TabIndex.OldGossip, TabIndex.HasNull, true, true, TabIndex.CreatedMocks, TabIndex.ConfigItems, true, true),
				statusCode2,
				new LoggingRule(7),
				DateProperty.GetPixelSize(ItemToMap.TitleProperty, 1, false),
				new Student("", "", false),
				new FlexCel.Core.FuncLogManager(21),
				new ExceptionInfo(StressTest, TabIndex.OldGossip, TabIndex.HasNull, true, true, TabIndex.CreatedMocks, TabIndex.ConfigItems, true, true),
				statusCode,
				new LoggingRule(13),
				DateProperty.GetPixelSize(ItemToMap.TitleProperty, 1, false),
				new Student("", "", false),
				new FlexCel.Core.FuncLogManager(18),
				DateProperty.GetPixelSize(ItemToMap.TitleProperty, 1, false),
				new ExceptionInfo(StressTest, TabIndex.OldGossip, TabIndex.HasNull, true, true, TabIndex.CreatedMocks, TabIndex.ConfigItems, true, true),
				DateProperty.GetPixelSize(ItemToMap.TitleProperty, 1, false),
				new FlexCel.Core.FuncLogManager(18),
				statusCode3,
				DateProperty.GetPixelSize(ItemToMap.TitleProperty, 1, false),
				new FlexCel.Core.FuncLogManager(21),
				statusCode3,
				statusCode4,
				statusCode5
			});
		}

		/// <summary>
		/// Compares the operand with AVERAGE(range) combined with STDEVP(range) and UsingVariable.
		/// TheOutput chooses the comparison token and also whether UsingVariable is stored negated
		/// in a ReleasesSample or as-is in a MenuAuto. Example: UsingVariable 2 with TheOutput true
		/// stores -2.
		/// </summary>
		private static BsonTypeMapper InspectPackage(MouseHover ConfigPath, OperationType BookPrice, ProcessOutput ShopContent)
		{
			StatusCode statusCode = FlexCel.Core.LogReader.AddSetting(Required2, Logging.CreateViews("AVERAGE"), 1, BookPrice);
			StatusCode statusCode2 = FlexCel.Core.LogReader.AddSetting(Required2, Logging.CreateViews("STDEVP"), 1, BookPrice);
			StatusCode min2;
			StatusCode unaryMinus;
			if (ConfigPath.TheOutput)
			{
				min2 = FlexCel.Core.OneController.IntoAttribute;
				unaryMinus = new ReleasesSample(-ConfigPath.UsingVariable);
			}
			else
			{
				min2 = FlexCel.Core.WithClause.CommitterID;
				unaryMinus = new MenuAuto(ConfigPath.UsingVariable);
			}
			return new BsonTypeMapper(new StatusCode[]
			{
				new ActionJackson(LoggedInPanel, 0, 0, false, false, ListLayoutAuto.LogWriteError),
				new ExceptionInfo(MouseLLHook.SessionState, ShopContent.OldGossip, ShopContent.HasNull, true, true, ShopContent.CreatedMocks, ShopContent.ConfigItems, true, true),
				statusCode,
				LocalTemporary.CommandMargin,
				IndexOption.Initialized,
				new ExceptionInfo(MouseLLHook.SessionState, ShopContent.OldGossip, ShopContent.HasNull, true, true, ShopContent.CreatedMocks, ShopContent.ConfigItems, true, true),
				statusCode2,
				unaryMinus,
				IndexOption.Initialized,
				Operator.HaveEmail,
				min2
			});
		}

		/// <summary>
		/// Reads the number-format block. With bit 1 of LoginValidator clear, the id byte at +1 is
		/// read and 2 bytes are skipped. Otherwise the string is read from +2 and the block is
		/// skipped by the length stored at its start. Value5 advances in both branches even when
		/// bit 524288 suppresses the assignment.
		/// </summary>
		private static void KeyDown5(MvxViewModel LongCaption, byte[] IsGeneric, StringMapper Jobtype, ref int Value5, long FindCoffeeShop, int LoginValidator)
		{
			bool flag = (FindCoffeeShop & 524288) != 0L;
			if ((LoginValidator & 1) == 0)
			{
				int num = (int)IsGeneric[Value5 + 1];
				if (num >= 0)
				{
					string text = MvxViewModel.OnPause(num);
					if (!string.IsNullOrEmpty(text) && !flag)
					{
						// Assigned only when OnPause returns non-empty text for the id and the
						// not-applied bit 524288 is clear.
						Jobtype.DatabaseStatus = new IsValidValues(text, num, false, "");
					}
				}
				Value5 += 2;
				return;
			}
			string key;
			long num2;
			JsonMessage.AssertSet(true, IsGeneric, Value5 + 2, false, 0L, out key, out num2);
			if (!flag)
			{
				// The parsed string is looked up with OpenBlock, and the entry at that position
				// becomes DatabaseStatus.
				Jobtype.DatabaseStatus = LongCaption[LongCaption.OpenBlock(key)];
			}
			Value5 += FlexCel.Core.Preferences.CreateField(IsGeneric, Value5);
		}

		/// <summary>
		/// Rebuilds the apply mask (ExceptionType) and the font (Widget) from scratch, using the
		/// same offsets AddMoreTask writes. An attribute is marked applied only when its marker
		/// byte or sentinel says so. BearerToken always advances by 118.
		/// </summary>
		private static void CheckFindArgs(byte[] ExecutingQuery, StringMapper ResetPeriod, ref int BearerToken)
		{
			long usingList = FlexCel.Core.Preferences.GetUsingList(ExecutingQuery, BearerToken + 64);
			ResetPeriod.ExceptionType = new TFlxApplyFont();
			ResetPeriod.Widget = new TFlxFont();
			if (usingList != 4294967295L)
			{
				ResetPeriod.ExceptionType.Size20 = true;
				ResetPeriod.Widget.Size20 = (int)usingList;
			}
			long usingList2 = FlexCel.Core.Preferences.GetUsingList(ExecutingQuery, BearerToken + 68);
			long usingList3 = FlexCel.Core.Preferences.GetUsingList(ExecutingQuery, BearerToken + 88);
			if ((usingList3 & 2L) == 0L)
			{
				// Bold and Italic are marked applied together because the writer uses one marker
				// bit (2 at +88) for both.
				ResetPeriod.ExceptionType.StyleEx = (ResetPeriod.ExceptionType.StyleEx | (TFlxFontStyles.Bold | TFlxFontStyles.Italic));
				if ((usingList2 & 2L) != 0L)
				{
					ResetPeriod.Widget.Style |= TFlxFontStyles.Italic;
				}
				// Any weight above 600 reads as bold, so the writer's 700 and 400 round-trip.
				if (FlexCel.Core.Preferences.CreateField(ExecutingQuery, BearerToken + 72) > 600)
				{
					ResetPeriod.Widget.Style |= TFlxFontStyles.Bold;
				}
			}
			if ((usingList3 & 128L) == 0L)
			{
				ResetPeriod.ExceptionType.StyleEx |= TFlxFontStyles.StrikeOut;
				if ((usingList2 & 128L) != 0L)
				{
					ResetPeriod.Widget.Style |= TFlxFontStyles.StrikeOut;
				}
			}
			// A 0 at +92 means escapement applied. A stored 1 gives Superscript, 2 gives
			// Subscript, and anything else sets neither.
			if (FlexCel.Core.Preferences.GetUsingList(ExecutingQuery, BearerToken + 92) == 0L)
			{
				ResetPeriod.ExceptionType.StyleEx |= (TFlxFontStyles.Superscript | TFlxFontStyles.Subscript);
				int num = FlexCel.Core.Preferences.CreateField(ExecutingQuery, BearerToken + 74);
				if (num == 1)
				{
					ResetPeriod.Widget.Style |= TFlxFontStyles.Superscript;
				}
				if (num == 2)
				{
					ResetPeriod.Widget.Style |= TFlxFontStyles.Subscript;
				}
			}
			// Underline counts as applied only when +96 is 0. Unknown underline codes fall back to
			// None.
			ResetPeriod.ExceptionType.Underline = (FlexCel.Core.Preferences.GetUsingList(ExecutingQuery, BearerToken + 96) == 0L);
			if (ResetPeriod.ExceptionType.Underline)
			{
				switch (ExecutingQuery[BearerToken + 76])
				{
				case 1:
					ResetPeriod.Widget.Underline = TFlxUnderline.Single;
					break;
				case 2:
					ResetPeriod.Widget.Underline = TFlxUnderline.Double;
					break;
				case 33:
					ResetPeriod.Widget.Underline = TFlxUnderline.SingleAccounting;
					break;
				case 34:
					ResetPeriod.Widget.Underline = TFlxUnderline.DoubleAccounting;
					break;
				default:
					ResetPeriod.Widget.Underline = TFlxUnderline.None;
					break;
				}
			}
			// The all-ones 32-bit value at +80 means no font color.
			long usingList4 = FlexCel.Core.Preferences.GetUsingList(ExecutingQuery, BearerToken + 80);
			ResetPeriod.ExceptionType.Color = (usingList4 != 4294967295L);
			if (ResetPeriod.ExceptionType.Color)
			{
				ResetPeriod.Widget.Color = TExcelColor.GetSemantics((int)usingList4);
			}
			BearerToken += 118;
		}

		/// <summary>
		/// Reads an 8-byte alignment block. Each clear bit in CurrentFrame enables one field: 1
		/// takes bits 0-2 of the first byte, 4 takes bit 3, 2 takes bits 4-6, 16 takes bit 7, 8
		/// takes the whole second byte, and 64 takes bit 4 of the third byte. IsAccepted always
		/// advances by 8.
		/// </summary>
		private static void GetStreamAsync(byte[] MinSize, StringMapper TextProvider, ref int IsAccepted, long CurrentFrame, int HttpOnly)
		{
			TextProvider.SourceFile = default(CustomProfile1);
			TextProvider.FtrCtr = default(ClientMessage);
			if ((CurrentFrame & 1L) == 0L)
			{
				TextProvider.SourceFile.YOffsetBasis = true;
				TextProvider.FtrCtr.Scroll = (THFlxAlignment)(MinSize[IsAccepted] & 7);
			}
			if ((CurrentFrame & 4L) == 0L)
			{
				TextProvider.SourceFile.JsonEncoded = true;
				TextProvider.FtrCtr.ReportErrors = ((MinSize[IsAccepted] & 8) != 0);
			}
			if ((CurrentFrame & 2L) == 0L)
			{
				TextProvider.SourceFile.HttpTimeout = true;
				TextProvider.FtrCtr.SearchInfo = (TVFlxAlignment)((MinSize[IsAccepted] & 112) >> 4);
			}
			if ((CurrentFrame & 16L) == 0L)
			{
				TextProvider.SourceFile.SelectVarCount = true;
				TextProvider.FtrCtr.GridFS = ((MinSize[IsAccepted] & 128) != 0);
			}
			if ((CurrentFrame & 8L) == 0L)
			{
				TextProvider.SourceFile.ListenPrefixes = true;
				TextProvider.FtrCtr.MaxReadCount = MinSize[IsAccepted + 1];
			}
			if ((CurrentFrame & 64L) == 0L)
			{
				TextProvider.SourceFile.LineBreak = true;
				TextProvider.FtrCtr.RecordRead = ((MinSize[IsAccepted + 2] & 16) != 0);
			}
			// This field needs both a clear 2147483648 bit in the flags and bit 32768 in the
			// header value, which AddMoreTask sets through the 128 at +5.
			if ((CurrentFrame & 2147483648L) == 0L && (HttpOnly & 32768) != 0)
			{
				TextProvider.SourceFile.JtMiter = true;
				TextProvider.FtrCtr.SwitchType = (byte)((MinSize[IsAccepted + 2] >> 6) & 3);
			}
			if ((CurrentFrame & 32L) == 0L)
			{
				TextProvider.SourceFile.SecretUri = true;
				// A value of 255 means the low nibble of byte +2 is used, and 0 to 250 is used
				// directly. Any other value leaves SizeOrders at its default.
				long mimeType = FlexCel.Core.Preferences.GetMimeType(MinSize, 4);
				if (mimeType == 255L)
				{
					TextProvider.FtrCtr.SizeOrders = (byte)(MinSize[IsAccepted + 2] & 15);
				}
				else if (mimeType >= 0L && mimeType <= 250L)
				{
					TextProvider.FtrCtr.SizeOrders = (byte)mimeType;
				}
			}
			IsAccepted += 8;
		}

		/// <summary>
		/// Mirrors AddMoreTask's border block. A clear side bit (1024 to 8192) reads that side's
		/// style nibble and its 7-bit color through GetSemantics. OptionalList always advances by
		/// 8, even when no side is present.
		/// </summary>
		private static void CreateFromName(byte[] NewIntent, StringMapper FieldCount, ref int OptionalList, long DefaultToken)
		{
			FieldCount.HelpMessage = new TFlxApplyBorders();
			FieldCount.Binders = new TFlxBorders();
			byte b = NewIntent[OptionalList];
			byte b2 = NewIntent[OptionalList + 1];
			long usingList = FlexCel.Core.Preferences.GetUsingList(NewIntent, OptionalList + 2);
			if ((DefaultToken & 1024L) == 0L)
			{
				FieldCount.HelpMessage.Left = true;
				FieldCount.Binders.Left = new TFlxOneBorder((TFlxBorderStyle)(b & 15), TExcelColor.GetSemantics(usingList & 127L));
			}
			if ((DefaultToken & 2048L) == 0L)
			{
				FieldCount.HelpMessage.Right = true;
				FieldCount.Binders.Right = new TFlxOneBorder((TFlxBorderStyle)((b >> 4 ) & 15), TExcelColor.GetSemantics((usingList >> 7) & 127L));
			}
			if ((DefaultToken & 4096L) == 0L)
			{
				FieldCount.HelpMessage.Top = true;
				FieldCount.Binders.Top = new TFlxOneBorder((TFlxBorderStyle)(b2 & 15), TExcelColor.GetSemantics((usingList >> 16) & 127L));
			}
			if ((DefaultToken & 8192L) == 0L)
			{
				FieldCount.HelpMessage.Bottom = true;
				FieldCount.Binders.Bottom = new TFlxOneBorder((TFlxBorderStyle)((b2 >> 4 ) & 15), TExcelColor.GetSemantics((usingList >> 23) & 127L));
			}
			OptionalList += 8;
		}

		/// <summary>
		/// Mirrors AddMoreTask's fill block. Clear bits 65536, 131072 and 262144 read the pattern
		/// from byte +1 and the two 7-bit colors from the value at +2. SetType always advances by
		/// 4.
		/// </summary>
		private static void NotEncoded(byte[] TrimWhiteSpace, StringMapper BusinessPhones, ref int SetType, long CalculatedSize)
		{
			BusinessPhones.PRIME4 = default(TCondFmtApplyFill);
			BusinessPhones.TempDir = default(TFlxFillPattern);
			int num = FlexCel.Core.Preferences.CreateField(TrimWhiteSpace, SetType + 2);
			if ((CalculatedSize & 65536L) == 0L)
			{
				BusinessPhones.PRIME4.Pattern = true;
				int num2 = (int)((TrimWhiteSpace[SetType + 1] >> 2) & 63);
				BusinessPhones.TempDir.Pattern = (TFlxPatternStyle)(num2 + 1);
			}
			if ((CalculatedSize & 131072L) == 0L)
			{
				BusinessPhones.PRIME4.FgColor = true;
				BusinessPhones.TempDir.FgColor = TExcelColor.GetSemantics(num & 127);
			}
			if ((CalculatedSize & 262144L) == 0L)
			{
				BusinessPhones.PRIME4.BgColor = true;
				BusinessPhones.TempDir.BgColor = TExcelColor.GetSemantics(num >> 7 & 127);
			}
			SetType += 4;
		}

		/// <summary>
		/// Reads a 2-byte block. Bits 256 and 512 of the flags, when clear, gate reading bit 0 and
		/// bit 1 of its first byte. MessageCount always advances by 2.
		/// </summary>
		private static void TestAndInNotIn(byte[] ClosingBracket, StringMapper IsFreeOfCharge, ref int MessageCount, long IsRoot)
		{
			IsFreeOfCharge.TextProvider = default(MvxStoreSetup);
			IsFreeOfCharge.PingByte = default(MvxStoreSetup);
			if ((IsRoot & 256L) == 0L)
			{
				IsFreeOfCharge.TextProvider.CatchBlockRole = true;
				IsFreeOfCharge.PingByte.CatchBlockRole = ((ClosingBracket[MessageCount] & 1) != 0);
			}
			if ((IsRoot & 512L) == 0L)
			{
				IsFreeOfCharge.TextProvider.CatchBlockRole = true;
				IsFreeOfCharge.PingByte.CatchBlockRole = ((ClosingBracket[MessageCount] & 2) != 0);
			}
			MessageCount += 2;
		}

		private StringMapper AssetRewrite(MvxViewModel DnsSafeHost, byte[] Opener, ref int TextLines)
		{
			StringMapper stringMapper = new StringMapper();
			AsUnmapKeys(DnsSafeHost, Opener, ref TextLines, stringMapper);
			return stringMapper;
		}

		/// <summary>
		/// Reads the flags word at the block start and the value at +4, then steps past the 6-byte
		/// header. The blocks are then read in a fixed order: number format, font, alignment,
		/// border, fill, protection. Each reader advances the shared SpaManiPedi, so changing this
		/// order would misread every block after the change.
		/// </summary>
		public static void AsUnmapKeys(MvxViewModel BaseUri, byte[] TagName, ref int SpaManiPedi, StringMapper IsElevated)
		{
			int num = SpaManiPedi;
			long usingList = FlexCel.Core.Preferences.GetUsingList(TagName, num);
			int num2 = FlexCel.Core.Preferences.CreateField(TagName, num + 4);
			SpaManiPedi += 6;
			if (Commands1(TagName, num))
			{
				KeyDown5(BaseUri, TagName, IsElevated, ref SpaManiPedi, usingList, num2);
			}
			if (Unpublish(TagName, num))
			{
				CheckFindArgs(TagName, IsElevated, ref SpaManiPedi);
			}
			if (SetShared(TagName, num))
			{
				GetStreamAsync(TagName, IsElevated, ref SpaManiPedi, usingList, num2);
			}
			if (UnZipCatalog(TagName, num))
			{
				CreateFromName(TagName, IsElevated, ref SpaManiPedi, usingList);
			}
			if (TestSelectMany(TagName, num))
			{
				NotEncoded(TagName, IsElevated, ref SpaManiPedi, usingList);
			}
			if (OutlineField(TagName, num))
			{
				TestAndInNotIn(TagName, IsElevated, ref SpaManiPedi, usingList);
			}
		}

		/// <summary>
		/// Parses this.LogRecord: the style from offset 6, then formula 1 of GetTreeHeight bytes,
		/// then for type 1 formula 2 of RepeatTest3 bytes and the operator from byte 1. Any type
		/// other than 1 leaves the rule as Expression with one formula.
		/// </summary>
		internal MouseHover LoadClass(ThingService RequestDate, MvxViewModel ParentFolder, AnnotationList AsBsonSymbol, OperationType MaxHistory)
		{
			int index = 6;
			RequestDate.AddToUri(AssetRewrite(ParentFolder, this.LogRecord, ref index));
			// The style index StringB - 1 is read after the AddToUri call above, so those two
			// lines must keep their order.
			MouseHover conditionalFormat_FlxExpression = new MouseHover(TConditionalFormatKind.Expression, "", RequestDate.StringB - 1, 0, true);
			if (GetTreeHeight(this.LogRecord) == 0)
			{
				conditionalFormat_FlxExpression.ActionMessage = null;
			}
			else
			{
				IdMap1 idMap = new IdMap1();
				conditionalFormat_FlxExpression.ActionMessage = idMap.CreateConsumer(AsBsonSymbol, -1, -1, this.LogRecord, index, GetTreeHeight(this.LogRecord), true, MaxHistory);
			}
			// index moves past formula 1 whether or not it was parsed. With a length of 0 it stays
			// put.
			index += GetTreeHeight(this.LogRecord);
			conditionalFormat_FlxExpression.LabelError = null;
			conditionalFormat_FlxExpression.Visible = TConditionalFormatKind.Expression;
			// Type 2 and unknown types fall through and keep the Expression kind set above.
			switch (GetIndexer(this.LogRecord))
			{
			case 1:
			{
				if (RepeatTest3(this.LogRecord) == 0)
				{
					conditionalFormat_FlxExpression.LabelError = null;
				}
				else
				{
					IdMap1 id_CreateCalc = new IdMap1();
					conditionalFormat_FlxExpression.LabelError = id_CreateCalc.CreateConsumer(AsBsonSymbol, -1, -1, this.LogRecord, index, RepeatTest3(this.LogRecord), true, MaxHistory);
				}
				index += RepeatTest3(this.LogRecord);
				conditionalFormat_FlxExpression.LazyGrid = (TConditionType)CreateFromType(this.LogRecord);
				conditionalFormat_FlxExpression.Visible = TConditionalFormatKind.CellIs;
				break;
			}
			case 2:
				break;
			default:
				break;
			}
			return conditionalFormat_FlxExpression;
		}

		/// <summary>
		/// Byte 0 of the body holds the rule type that TestUnixEpoch writes.
		/// </summary>
		private static byte GetIndexer(byte[] CreatedDate)
		{
			return CreatedDate[0];
		}

		/// <summary>
		/// Byte 1 holds the CellIs operator.
		/// </summary>
		private static byte CreateFromType(byte[] IsInNativeCode)
		{
			return IsInNativeCode[1];
		}

		/// <summary>
		/// The first formula's length, stored at +2.
		/// </summary>
		private static int GetTreeHeight(byte[] IsDocumentType)
		{
			return FlexCel.Core.Preferences.CreateField(IsDocumentType, 2);
		}

		/// <summary>
		/// The second formula's length, stored at +4.
		/// </summary>
		private static int RepeatTest3(byte[] VisualElement)
		{
			return FlexCel.Core.Preferences.CreateField(VisualElement, 4);
		}

		/// <summary>
		/// Reads the flags word at the given block start. The six tests below each check one bit of
		/// it.
		/// </summary>
		private static long AddToSet(byte[] Effects, int EndpointFilter)
		{
			return FlexCel.Core.Preferences.GetUsingList(Effects, EndpointFilter);
		}

		private static bool Commands1(byte[] TypeProperty, int HasFiles)
		{
			return (AddToSet(TypeProperty, HasFiles) & 33554432L) != 0L;
		}

		private static bool Unpublish(byte[] IsSuccess, int MediaBlocks)
		{
			return (AddToSet(IsSuccess, MediaBlocks) & 67108864L) != 0L;
		}

		private static bool SetShared(byte[] Existing, int IsPublicAPI)
		{
			return (AddToSet(Existing, IsPublicAPI) & 134217728L) != 0L;
		}

		private static bool UnZipCatalog(byte[] TabsToSpaces, int QueryOperators)
		{
			return (AddToSet(TabsToSpaces, QueryOperators) & 268435456L) != 0L;
		}

		private static bool TestSelectMany(byte[] NuSpec, int SmallInteger)
		{
			return (AddToSet(NuSpec, SmallInteger) & 536870912L) != 0L;
		}

		private static bool OutlineField(byte[] RequestFormat, int CommitID)
		{
			return (AddToSet(RequestFormat, CommitID) & 1073741824L) != 0L;
		}
	}
}
