/*
 * Turns the raw bytes of a conditional-format rule record into a TCondFmtRule. Unload reads fixed
 * fields at offsets 20 to 25. When byte 25 is 1 it hands a shared cursor to FormatTypeName, which
 * decodes an embedded formatting block into the rule's differential-format entry. Then, when the
 * byte under the cursor is 16, IsAddEvent reads the template parameters that follow it. Each
 * static helper advances the cursor past what it consumed, so they must run in this order. Text
 * templates are recognised by matching the shape of the rule's existing Formula1 tokens, so
 * Formula1 must already be set.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal partial class GenInterface: TXlsRecord
	{
		public GenInterface(int aOpCode, byte[] someFactor, TContinueRecord anEnum):
			base(aOpCode, someFactor, anEnum)
		{}
	
		/// <summary>
		/// Reads the field at offset 16, the one Rotate fills from its types argument.
		/// </summary>
		public int ASegment 
		{
			get 
			{ 
				return GenericEnum(16);
			}
		}
				
		/// <summary>
		/// Byte 12 is nonzero only for records Rotate built with reserve set, and those records
		/// stop after 18 bytes.
		/// </summary>
		public bool IsTypeNameDefined
		{
			get
			{
				return TryPeekAnyOf(12) != 0;
			}
		}		
		public int Instance
		{
			get
			{
				// A reserve record has no field at offset 18, so -1 is returned instead of reading
				// past it. Otherwise this reads the value Rotate writes from its hex argument.
				return IsTypeNameDefined ? -1 : GenericEnum(18);
			}
		}
		
		/// <summary>
		/// Offsets mirror Rotate: 20 condition, 21 template, 22 priority, 24 flags, 25 extension
		/// flag, 26 onward variable data. The rule's FormatIndex must already point into userB for
		/// the formatting block to be applied.
		/// </summary>
		internal void Unload(TCondFmtRule cfStartline, TDxfList userB, TFormatList buffer)
		{
			cfStartline.ConditionType =(TConditionType)RecordData[20];
			TCondFmtTemplate siSize = (TCondFmtTemplate)RecordData[21];
			cfStartline.Priority = GenericEnum(22);
			// Only the bit of value 2 matters here; Rotate always sets bit 1 as well, so the byte
			// is 1 or 3.
			cfStartline.StopIfTrue = (RecordData[24] & 2) != 0;

			bool len = RecordData[25] == 1;
			// 26 is the first byte after the fixed header, where either the extension block or the
			// template count starts.
			int ih = 26;
			if (len)
			{
				FormatTypeName(buffer, RecordData, cfStartline, ref ih, userB);
			}
			// Rotate writes 16 here before the 16 template bytes, so the parameters start one byte
			// later. Without the extension block this check reads byte 26 directly.
			if (RecordData[ih] == 16)
			{
				IsAddEvent(RecordData, cfStartline, siSize, checked(ih + 1));
			}
			ih = checked(ih + RecordData[ih]);
		}

		/// <summary>
		/// The block starts with a 16-bit size and 2 further bytes, 4 in all. A size of 0 means a
		/// 6-byte empty block. Otherwise the size counts the bytes after those 4. Example: ih=26
		/// and size 20 gives ih=30 and endLeft=50.
		/// </summary>
		public static void FormatTypeName(TFormatList altinfo, byte[] RecordData, TCondFmtRule cfStartline, ref int ih, TDxfList userB)
		{
			int sf = FlexCel.Core.ByteArrayConverter.GetUInt16(RecordData, ih);
			ih = checked(ih + 4);
			
			if (sf == 0)
				ih = checked(ih + 2);
			else
			{
				int endLeft = checked(ih + sf);
				// If FormatIndex is out of range, nothing is decoded, but the block is still
				// skipped as a whole.
				if (cfStartline.FormatIndex >= 0 && cfStartline.FormatIndex < userB.Count)
				{
					TDxfRecord xc = userB[cfStartline.FormatIndex];
					// Startup.GetWorkItem moves ih forward by however much it reads, so the
					// property list is only read if bytes remain before endLeft.
					Startup.GetWorkItem(altinfo, RecordData, ref ih, xc);
					if (ih < endLeft)
					{
						GetWindowLong(RecordData, ref ih, xc);
					}
				}
				// Jumping to endLeft keeps the cursor right even when the readers above stopped
				// short of the block end or did not run.
				ih = endLeft; //Skip Unknown data.
			}
		}

        /// <summary>
        /// Skips 6 bytes, reads a 16-bit entry count, then hands each entry to TypedInvoke with the
        /// same cursor. A count of 0 reads nothing more.
        /// </summary>
        private static void GetWindowLong(byte[] data, ref int aspectWidth, TDxfRecord newWidth)
		{
			aspectWidth = checked(aspectWidth + 6);
			int rb = FlexCel.Core.ByteArrayConverter.GetUInt16(data, aspectWidth);
			aspectWidth = checked(aspectWidth + 2);
			for (int main = 0; main < rb; main = checked(main + 1))
			{
				TypedInvoke(data, ref aspectWidth, newWidth);
			}
		}

		/// <summary>
		/// Each entry is a 16-bit type, a 16-bit length that includes these 4 header bytes, then
		/// the value. Example: type 4 with length 12 reads a color at the value start, then moves 8
		/// bytes past it. Types not listed, and listed ones whose target part is null, are still
		/// skipped by their length.
		/// </summary>
		private static void TypedInvoke(byte[] data, ref int baseStyle, TDxfRecord style)
		{
			int sf = FlexCel.Core.ByteArrayConverter.GetUInt16(data, baseStyle);
			baseStyle = checked(baseStyle + 2);
			int ew = FlexCel.Core.ByteArrayConverter.GetUInt16(data, baseStyle);
			baseStyle = checked(baseStyle + 2);
			switch (sf)
			{
				case 4:
					style.MvvmCross.FgColor = checked(FlexCel.Core.TExcelColor.EatWhitespace(data, baseStyle, baseStyle + 2, baseStyle + 4, baseStyle + 4, true, -1)); 
					break;
				case 5:
					style.MvvmCross.BgColor = checked(FlexCel.Core.TExcelColor.EatWhitespace(data, baseStyle, baseStyle + 2, baseStyle + 4, baseStyle + 4, true, -1)); 
					break;
				case 6: 
					style.MvvmCross.Gradient = LogReaderUtils.FakeContacts(data, baseStyle); 
					break;
				case 7:
					if (style.Widgets != null) style.Widgets.Top.Color = checked(FlexCel.Core.TExcelColor.EatWhitespace(data, baseStyle, baseStyle + 2, baseStyle + 4, baseStyle + 4, true, -1)); 
					break;
				case 8:
					if (style.Widgets != null) style.Widgets.Bottom.Color = checked(FlexCel.Core.TExcelColor.EatWhitespace(data, baseStyle, baseStyle + 2, baseStyle + 4, baseStyle + 4, true, -1)); 
					break;
				case 9:
					if (style.Widgets != null) style.Widgets.Left.Color = checked(FlexCel.Core.TExcelColor.EatWhitespace(data, baseStyle, baseStyle + 2, baseStyle + 4, baseStyle + 4, true, -1)); 
					break;
				case 10:
					if (style.Widgets != null) style.Widgets.Right.Color = checked(FlexCel.Core.TExcelColor.EatWhitespace(data, baseStyle, baseStyle + 2, baseStyle + 4, baseStyle + 4, true, -1)); 
					break;
				case 11:
					if (style.Widgets != null) style.Widgets.Diagonal.Color = checked(FlexCel.Core.TExcelColor.EatWhitespace(data, baseStyle, baseStyle + 2, baseStyle + 4, baseStyle + 4, true, -1)); 
					break;
				case 13:
					if (style.SizeOrders != null) style.SizeOrders.Color = checked(FlexCel.Core.TExcelColor.EatWhitespace(data, baseStyle, baseStyle + 2, baseStyle + 4, baseStyle + 4, true, -1)); 
					break;
				case 14:
					if (style.SizeOrders != null) style.SizeOrders.Scheme = (FlexCel.Core.TFontScheme)FlexCel.Core.ByteArrayConverter.GetUInt16(data, baseStyle); 
					break;
				case 15:
					int od = FlexCel.Core.ByteArrayConverter.GetUInt16(data, baseStyle);
					// Values above 250 are ignored, so the stored byte keeps its prior value.
					if (od >= 0 && od <= 250) style.JobField.TheHash = checked((byte)od); 
					break;
			}

			
			// Skip unreaded items
			baseStyle = checked(baseStyle + (ew - 4));
		}

		/// <summary>
		/// Maps the template byte to the rule Kind and reads any parameters starting at pos. The
		/// four average templates all become AboveAverage and differ only in IsBelowAverage and
		/// IncludeAverage, which GetModifiers maps back. Templates not listed, such as Expression
		/// and CellIs, leave Kind as it was.
		/// </summary>
		public static void IsAddEvent(byte[] data, TCondFmtRule cfStartline, TCondFmtTemplate siSize, int pos)
		{
			switch (siSize)
			{
				case TCondFmtTemplate.ColorScale:
					cfStartline.Kind = TConditionalFormatKind.ColorScale; 					
					break;
				case TCondFmtTemplate.DataBar:
					cfStartline.Kind = TConditionalFormatKind.DataBar; 
					break;
				case TCondFmtTemplate.IconSet:
					cfStartline.Kind = TConditionalFormatKind.IconSet; 
					break;
				case TCondFmtTemplate.TopN:
					cfStartline.Kind = TConditionalFormatKind.TopN;
					// Bit 0 clear means bottom and bit 1 means percent; GetForeignKeys writes the
					// same bits. The 16-bit rank follows at pos+1, so a TopN rule uses three of
					// the parameter bytes.
					cfStartline.IsBottom = (data[pos] & 1) == 0;
					cfStartline.IsPercent = (data[pos] & 2) != 0;
					cfStartline.Rank = FlexCel.Core.ByteArrayConverter.GetUInt16(data, checked(pos + 1));
					break;
				case TCondFmtTemplate.UniqueValues:
					cfStartline.Kind = TConditionalFormatKind.UniqueValues; 
					// Templates that carry their meaning in Kind alone drop both formulas.
					SetCasProtocolsList(cfStartline);
					break;
				case TCondFmtTemplate.ContainsText:
					// Kind is only changed if GetFloatValue finds a matching formula shape;
					// otherwise it keeps its earlier value.
					GetFloatValue(data, cfStartline, pos);
					break;
				case TCondFmtTemplate.ContainsBlanks:
					cfStartline.Kind = TConditionalFormatKind.ContainsBlanks; 
					SetCasProtocolsList(cfStartline);
					break;
                case TCondFmtTemplate.NotContainsBlanks:
                    SetCasProtocolsList(cfStartline);
                    cfStartline.Kind = TConditionalFormatKind.NotContainsBlanks; 
					break;
				case TCondFmtTemplate.ContainsErrors:
					cfStartline.Kind = TConditionalFormatKind.ContainsErrors; 
					SetCasProtocolsList(cfStartline);
					break;
				case TCondFmtTemplate.NotContainsErrors:
					cfStartline.Kind = TConditionalFormatKind.NotContainsErrors; 
					SetCasProtocolsList(cfStartline);
					break;
				case TCondFmtTemplate.Today:
					cfStartline.Kind = TConditionalFormatKind.TimePeriod; 
					cfStartline.TimePeriod = TTimePeriod.Today;
					SetCasProtocolsList(cfStartline);
					break;
                case TCondFmtTemplate.Tomorrow:
					cfStartline.Kind = TConditionalFormatKind.TimePeriod; 
					cfStartline.TimePeriod = TTimePeriod.Tomorrow;
					SetCasProtocolsList(cfStartline);
					break;
                case TCondFmtTemplate.Yesterday:
					cfStartline.Kind = TConditionalFormatKind.TimePeriod; 
					cfStartline.TimePeriod = TTimePeriod.Yesterday;
					SetCasProtocolsList(cfStartline);
					break;
                case TCondFmtTemplate.Last7Days:
					cfStartline.Kind = TConditionalFormatKind.TimePeriod; 
					cfStartline.TimePeriod = TTimePeriod.Last7Days;
					SetCasProtocolsList(cfStartline);
					break;
                case TCondFmtTemplate.LastMonth:
					cfStartline.Kind = TConditionalFormatKind.TimePeriod; 
					cfStartline.TimePeriod = TTimePeriod.LastMonth;
					SetCasProtocolsList(cfStartline);
					break;
				case TCondFmtTemplate.NextMonth:
					cfStartline.Kind = TConditionalFormatKind.TimePeriod; 
					cfStartline.TimePeriod = TTimePeriod.NextMonth;
					SetCasProtocolsList(cfStartline);
					break;
                case TCondFmtTemplate.ThisWeek:
					cfStartline.Kind = TConditionalFormatKind.TimePeriod; 
					cfStartline.TimePeriod = TTimePeriod.ThisWeek;
					SetCasProtocolsList(cfStartline);
					break;
				case TCondFmtTemplate.NextWeek:
					cfStartline.Kind = TConditionalFormatKind.TimePeriod; 
					cfStartline.TimePeriod = TTimePeriod.NextWeek;
					SetCasProtocolsList(cfStartline);
					break;
                case TCondFmtTemplate.LastWeek:
					cfStartline.Kind = TConditionalFormatKind.TimePeriod; 
					cfStartline.TimePeriod = TTimePeriod.LastWeek;
					SetCasProtocolsList(cfStartline);
					break;
                case TCondFmtTemplate.ThisMonth:
					cfStartline.Kind = TConditionalFormatKind.TimePeriod; 
					cfStartline.TimePeriod = TTimePeriod.ThisMonth;
					SetCasProtocolsList(cfStartline);
					break;
				case TCondFmtTemplate.AboveAverage:
					cfStartline.Kind = TConditionalFormatKind.AboveAverage; 
					cfStartline.IncludeAverage = false;
					cfStartline.IsBelowAverage = false;
					// A 16-bit value at pos holds StdDev, written back by GetForeignKeys.
					cfStartline.StdDev = LineInserted(data, pos);
					break;
                case TCondFmtTemplate.BelowAverage:
					cfStartline.Kind = TConditionalFormatKind.AboveAverage; 
					cfStartline.IncludeAverage = false;
					cfStartline.IsBelowAverage = true;
					cfStartline.StdDev = LineInserted(data, pos);
					break;
				case TCondFmtTemplate.DuplicateValues:
					cfStartline.Kind = TConditionalFormatKind.DuplicateValues; 
					break;
				case TCondFmtTemplate.AboveOrEqualAverage:
					cfStartline.Kind = TConditionalFormatKind.AboveAverage; 
					cfStartline.IncludeAverage = true;
					cfStartline.IsBelowAverage = false;
					cfStartline.StdDev = LineInserted(data, pos);
					break;
				case TCondFmtTemplate.BelowOrEqualAverage:
					cfStartline.Kind = TConditionalFormatKind.AboveAverage; 
					cfStartline.IncludeAverage = true;
					cfStartline.IsBelowAverage = true;
					cfStartline.StdDev = LineInserted(data, pos);
					break;
				default:
					break;
			}
		}

		private static int LineInserted(byte[] data, int pos)
		{
			return FlexCel.Core.ByteArrayConverter.GetUInt16(data, pos);
		}

		private static void SetCasProtocolsList(TCondFmtRule cfStartline)
		{
			cfStartline.Formula1 = null;
			cfStartline.Formula2 = null;
		}

		/// <summary>
		/// The byte at ifh10 selects the text operator, 0 to 3, the same codes GetForeignKeys
		/// writes. Each case checks the exact token count and token types of Formula1. On a match
		/// it sets Kind and shrinks Formula1 to one token built from the string constant, which is
		/// the form GetModifiers needs to write the ContainsText template again. Any mismatch or a
		/// null Formula1 returns false with the rule unchanged.
		/// </summary>
		private static bool GetFloatValue(byte[] data, TCondFmtRule cfStartline, int ifh10)
		{
			if (cfStartline.Formula1 == null) return false;
			switch (data[ifh10])
			{
				case 0:
                    if (cfStartline.Formula1.Count != 5) return false;
					if (cfStartline.Formula1.FillFromStatic(0).TokenKind != FlexCel.Core.TParsedTokenKind.StringConst) return false;
					if (!(cfStartline.Formula1.FillFromStatic(1) is FlexCel.Core.PropertyGetter)) return false;
					if (!(cfStartline.Formula1.FillFromStatic(2) is FlexCel.Core.Topics)) return false;
					if (!(cfStartline.Formula1.FillFromStatic(3) is FlexCel.Core.DelayBehaviors)) return false;
					if (!(cfStartline.Formula1.FillFromStatic(4) is FlexCel.Core.StringLower)) return false;
					cfStartline.Kind = TConditionalFormatKind.ContainsText;
					cfStartline.Formula1 = new TParsedTokenList(new FlexCel.Core.TParsedToken[]{cfStartline.Formula1.FillFromStatic(0).TestNoLock()});
									
					return true;
				case 1:
                    if (cfStartline.Formula1.Count != 4) return false;
					if (cfStartline.Formula1.FillFromStatic(0).TokenKind != FlexCel.Core.TParsedTokenKind.StringConst) return false;
					if (!(cfStartline.Formula1.FillFromStatic(1) is FlexCel.Core.PropertyGetter)) return false;
					if (!(cfStartline.Formula1.FillFromStatic(2) is FlexCel.Core.Topics)) return false;
					if (!(cfStartline.Formula1.FillFromStatic(3) is FlexCel.Core.DelayBehaviors)) return false;
					cfStartline.Kind = TConditionalFormatKind.NotContainsText; 
					cfStartline.Formula1 = new TParsedTokenList(new FlexCel.Core.TParsedToken[]{cfStartline.Formula1.FillFromStatic(0).TestNoLock()});
					return true;
				case 2:
                    // Here the string constant sits at index 1, after the first token, so index 1
                    // is kept rather than index 0.
                    if (cfStartline.Formula1.Count != 6) return false;
					if (!(cfStartline.Formula1.FillFromStatic(0) is FlexCel.Core.PropertyGetter)) return false;
					if (cfStartline.Formula1.FillFromStatic(1).TokenKind != FlexCel.Core.TParsedTokenKind.StringConst) return false;
					if (!(cfStartline.Formula1.FillFromStatic(2) is FlexCel.Core.SchemaHelper)) return false;
					if (!(cfStartline.Formula1.FillFromStatic(3) is FlexCel.Core.SampleService)) return false;
					if (cfStartline.Formula1.FillFromStatic(4).TokenKind != FlexCel.Core.TParsedTokenKind.StringConst) return false;
					if (!(cfStartline.Formula1.FillFromStatic(5) is FlexCel.Core.TEqualToken)) return false;
					cfStartline.Kind = TConditionalFormatKind.BeginsWith;
					cfStartline.Formula1 = new TParsedTokenList(new FlexCel.Core.TParsedToken[]{cfStartline.Formula1.FillFromStatic(1).TestNoLock()});
					return true;
				case 3:
                    if (cfStartline.Formula1.Count != 6) return false;
					if (!(cfStartline.Formula1.FillFromStatic(0) is FlexCel.Core.PropertyGetter)) return false;
					if (cfStartline.Formula1.FillFromStatic(1).TokenKind != FlexCel.Core.TParsedTokenKind.StringConst) return false;
					if (!(cfStartline.Formula1.FillFromStatic(2) is FlexCel.Core.SchemaHelper)) return false;
					if (!(cfStartline.Formula1.FillFromStatic(3) is FlexCel.Core.DynInitHelper)) return false;
					if (cfStartline.Formula1.FillFromStatic(4).TokenKind != FlexCel.Core.TParsedTokenKind.StringConst) return false;
					if (!(cfStartline.Formula1.FillFromStatic(5) is FlexCel.Core.TEqualToken)) return false;
					cfStartline.Kind = TConditionalFormatKind.EndsWith;
					cfStartline.Formula1 = new TParsedTokenList(new FlexCel.Core.TParsedToken[]{cfStartline.Formula1.FillFromStatic(1).TestNoLock()});
					return true;
				default:
					return false;
			}

		}
	}

}
