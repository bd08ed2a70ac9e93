/*
 * Builds the byte image of a conditional-format rule record, the reverse of the reading half.
 * Rotate first works out the total length in planted, then writes a fixed header. Unless reserve
 * is set, it goes on to write the rule fields, an optional formatting block and 16 template bytes.
 * ParentChain and AppendCSS measure the formatting block, and TestCountOne later writes it.
 * AppendCSS is used in both passes, so measuring and writing must agree on the size. GetModifiers
 * and GetForeignKeys encode Kind into the template byte and its parameters, matching how
 * IsAddEvent decodes them.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal partial class GenInterface
	{
        /// <summary>
        /// Passing dividezero true returns null after setting planted, so callers can ask for the
        /// size alone. Example with reserve false and no formatting block: 0+8+17 plus 18 gives 43
        /// bytes. The header ends at 18, fields run 18 to 25, the count byte is 26, and parameters
        /// fill 27 to 42.
        /// </summary>
        public static byte[] Rotate(IFlexCelPalette atriangle, TDxfList listenerstart, TCondFmtRule cfStartline, TCellRangeRecord encoding, bool dividezero, bool reserve, int types, int hex, out int planted)
		{
			planted = 0;

			bool ey = false;
			bool bl = false;
			bool empties = false;

			int extSize = 0;
			bool hasExt = false;
			TDxfRecord dxf = null;
			if (reserve == false)
			{
				// If FormatIndex is out of range, dxf stays null, all three flags stay false, and
				// no block is written.
				if (cfStartline.FormatIndex >= 0 && cfStartline.FormatIndex < listenerstart.Count)
				{
					dxf = listenerstart[cfStartline.FormatIndex];
					ey = dxf.CacheMRUList != null && !dxf.CacheMRUList.IsEmpty;
					bl = dxf.CleanList != null && !dxf.CleanList.IsEmpty;
					empties= !dxf.JavaLegacy.IsEmpty;
				}

				hasExt = bl || ey || empties;
				// Each nonempty part adds its own fixed byte count; ParentChain then adds the
				// framing and the property list size.
				if (ey) extSize = checked(extSize + 118);
				if (bl) extSize = checked(extSize + 8);
				if (empties) extSize = checked(extSize + 4);
				if (hasExt) extSize = ParentChain(dxf, extSize);

				planted = checked(planted + (extSize + 8 + 17));	//Add header size.
			}
			planted = checked(planted + 18);

			if (dividezero) return null;

			byte[] raydatagram = new byte[planted];
			
			FlexCel.Core.ByteArrayConverter.SetUInt16(raydatagram, 0, 2171);
			FlexCel.Core.ByteArrayConverter.SetUInt16(raydatagram, 2, 1);

			encoding.RenderCell(true, raydatagram, 4);
            // IsTypeNameDefined reads this byte back, which makes Instance return -1.
            if (reserve) raydatagram[12] = 1; else raydatagram[12] = 0;
            FlexCel.Core.ByteArrayConverter.SetUInt16(raydatagram, 16, types);
			// A reserve record is complete at 18 bytes, with types at offset 16.
			if (reserve) return raydatagram;

			int j = 4 + 14;
			
			FlexCel.Core.ByteArrayConverter.SetUInt16(raydatagram, j, hex); 
			j = checked(j + 2);
			
			// For other kinds the byte stays 0 from the zeroed array.
			if (cfStartline.Kind == TConditionalFormatKind.CellIs) raydatagram[j] = (byte)cfStartline.ConditionType;
			j = checked(j + 1);

            TCondFmtTemplate siSize = GetModifiers(cfStartline);
            raydatagram[j] = (byte)siSize;
			j = checked(j + 1);
			
			FlexCel.Core.ByteArrayConverter.SetUInt16(raydatagram, j, cfStartline.Priority);
			j = checked(j + 2);

			// Bit 0 is always set. Bit 1 is the stop flag that Unload tests, and it is left out
			// when GetIndexOf() is true.
			byte q = (cfStartline.StopIfTrue && !cfStartline.GetIndexOf()) ? (byte)0x02 : (byte)0; 
			raydatagram[j] = (byte)(1 | q); 
			j = checked(j + 1);

			raydatagram[j] = (byte)(hasExt ? 1 : 0);
			j = checked(j + 1);
			
			if (hasExt)
			{
				// The cursor returned here sits just past the block, extSize bytes on from j.
				j = TestCountOne(atriangle, dxf, false, ey, bl, empties, extSize, raydatagram, j);
			}


			raydatagram[j] = 16; //Count
			j = checked(j + 1);

			// Parameters land in the 16 zeroed bytes after the count, and any byte not written
			// stays 0.
			GetForeignKeys(cfStartline, siSize, raydatagram, j);
			j = checked(j + 16);
			return raydatagram;
		}
		/// <summary>
		/// With no property list and no parts, the block is the minimal 6 bytes. Otherwise it is bc
		/// plus 10 plus the list size. Example: only CacheMRUList and a 30-byte list give
		/// 118+10+30=158.
		/// </summary>
		public static int ParentChain(TDxfRecord dxf, int bc)
		{
			int fontSize = 0;
			if (dxf != null) fontSize = AppendCSS(null, 0, dxf);
			if (fontSize == 0 && bc == 0)
				bc = 6;
			else bc = checked(bc + 10 + fontSize);
			return bc;
		}
		public static int TestCountOne(IFlexCelPalette atriangle, TDxfRecord dxf, bool flag, bool ey, bool bl, bool empties, int extSize, byte[] raydatagram, int j)
		{
			// Blocks of 6 bytes or less are left as 6 zero bytes, which FormatTypeName reads as
			// size 0. Larger blocks get a 32-bit length of extSize-4, covering everything after
			// that length field.
			if (extSize > 6)
			{
				FlexCel.Core.ByteArrayConverter.SetUInt32(raydatagram, j, checked(extSize - 4));
				j = checked(j +  4);
				j = Startup.ClearBackStack(atriangle, dxf, flag, ey, bl, empties, raydatagram, j);
				j = checked(j + AppendCSS(raydatagram, j, dxf));
			}
			else j = checked(j + 6); //Only Scale.

			return j;		
		}
		/// <summary>
		/// With a null buffer this only measures, returning the size from TXFRecord.TriggerExists
		/// less 12, or 0. With a buffer it writes the record into a stream and copies it to yb0+2.
		/// It returns the written length plus 2, or 0 when nothing was written.
		/// </summary>
		public static int AppendCSS(byte[] buffer, int yb0, TDxfRecord dxf)
		{
			bool ey = dxf.CacheMRUList != null && dxf.CacheMRUList.Color;
			bool bl = dxf.CacheMRUList != null && dxf.CacheMRUList.Scheme;
			
			TExcelColor col = dxf.SizeOrders == null ? TExcelColor.Automatic : dxf.SizeOrders.Color;
			TFontScheme sc = dxf.SizeOrders == null ? TFontScheme.None : dxf.SizeOrders.Scheme;

			if (buffer == null)
			{
				int unused;
				int size = TXFRecord.TriggerExists(dxf.MvvmCross, dxf.Widgets, col, sc, dxf.JobField.TheHash, dxf.JavaLegacy, dxf.CleanList,ey, bl, dxf.LeftWidth.ToTime, out unused);
				if (size == 0) return 0;
				return checked(size - 2 - 10);
			}

			using (TRecordStreamWriter tr = new TRecordStreamWriter())
			
			{
				TXFRecord.MiDarkPurple(UInt16.MaxValue, tr, dxf.MvvmCross, dxf.Widgets, col, sc, dxf.JobField.TheHash, false, dxf.JavaLegacy, dxf.CleanList,ey, bl, dxf.LeftWidth.ToTime);
				if (tr.Return == 0) return 0;
				tr.GetMachineHash(buffer, checked(yb0 + 2));
				return checked((int)tr.Return + 2);
			}
		}

		/// <summary>
		/// Writes the template parameters that IsAddEvent reads. For text kinds, a code is written
		/// only when GetModifiers chose the ContainsText template. Otherwise the rule is stored as
		/// an Expression and the byte stays 0.
		/// </summary>
		public static void GetForeignKeys(TCondFmtRule cfStartline, TCondFmtTemplate siSize, byte[] raydatagram, int j)
		{
			switch (cfStartline.Kind)
			{
				case TConditionalFormatKind.TopN:
					if (!cfStartline.IsBottom) raydatagram[j] = checked((byte)(raydatagram[j] | 1));
					if (cfStartline.IsPercent) raydatagram[j] = checked((byte)(raydatagram[j] | 2));
					FlexCel.Core.ByteArrayConverter.SetUInt16(raydatagram, checked(j + 1), cfStartline.Rank);
					break;
				case TConditionalFormatKind.ContainsText:
					if (siSize == TCondFmtTemplate.ContainsText) raydatagram[j] = 0; //ContainsText
					break;
				case TConditionalFormatKind.NotContainsText:
					if (siSize == TCondFmtTemplate.ContainsText) raydatagram[j] = 1; //NotContainsText
					break;
				case TConditionalFormatKind.BeginsWith:
					if (siSize == TCondFmtTemplate.ContainsText) raydatagram[j] = 2; //BeginsWith
					break;
				case TConditionalFormatKind.EndsWith:
					if (siSize == TCondFmtTemplate.ContainsText) raydatagram[j] = 3; //EndsWith
					break;
				case TConditionalFormatKind.TimePeriod:
					ReadSignature(cfStartline, raydatagram, j);
					break;
				case TConditionalFormatKind.AboveAverage:
					FlexCel.Core.ByteArrayConverter.SetUInt16(raydatagram, j, cfStartline.StdDev);
					break;
			}
		}

        /// <summary>
        /// The byte codes do not follow enum order; each is paired with its period here. IsAddEvent
        /// takes the period from the template byte, not from this one. An unlisted period leaves 0.
        /// </summary>
        private static void ReadSignature(TCondFmtRule cfStartline, byte[] raydatagram, int j)
        {
            switch (cfStartline.TimePeriod)
            {
                case TTimePeriod.Today:
                    raydatagram[j] = 0;
                    break;
                case TTimePeriod.Yesterday:
                    raydatagram[j] = 1;
                    break;
                case TTimePeriod.Tomorrow:
                    raydatagram[j] = 6;
                    break;
                case TTimePeriod.Last7Days:
                    raydatagram[j] = 2;
                    break;
                case TTimePeriod.ThisMonth:
                    raydatagram[j] = 9;
                    break;
                case TTimePeriod.LastMonth:
                    raydatagram[j] = 5;
                    break;
                case TTimePeriod.NextMonth:
                    raydatagram[j] = 8;
                    break;
                case TTimePeriod.ThisWeek:
                    raydatagram[j] = 3;
                    break;
                case TTimePeriod.LastWeek:
                    raydatagram[j] = 4;
                    break;
                case TTimePeriod.NextWeek:
                    raydatagram[j] = 7;
                    break;
            }
        }

        /// <summary>
        /// Text kinds keep a text template only when Formula1 is exactly one string constant, the
        /// form GetFloatValue produces. Anything else is written as a plain Expression. Kinds not
        /// listed fall back to CellIs.
        /// </summary>
        public static TCondFmtTemplate GetModifiers(TCondFmtRule cfStartline)
		{
			switch (cfStartline.Kind)
			{
				case TConditionalFormatKind.Expression: return TCondFmtTemplate.Expression;
				case TConditionalFormatKind.CellIs: return TCondFmtTemplate.CellIs;
				case TConditionalFormatKind.ColorScale: return TCondFmtTemplate.ColorScale;
				case TConditionalFormatKind.DataBar: return TCondFmtTemplate.DataBar;
				case TConditionalFormatKind.IconSet: return TCondFmtTemplate.IconSet;
				case TConditionalFormatKind.TopN: return TCondFmtTemplate.TopN;
				case TConditionalFormatKind.UniqueValues: return TCondFmtTemplate.UniqueValues;
				case TConditionalFormatKind.DuplicateValues: return TCondFmtTemplate.DuplicateValues;
				case TConditionalFormatKind.ContainsText:
				case TConditionalFormatKind.NotContainsText:
				case TConditionalFormatKind.BeginsWith:
				case TConditionalFormatKind.EndsWith:
					if (cfStartline.Formula1.Count != 1 || 
						cfStartline.Formula1.FillFromStatic(0).TokenKind != FlexCel.Core.TParsedTokenKind.StringConst) return TCondFmtTemplate.Expression;
					return TCondFmtTemplate.ContainsText;
				case TConditionalFormatKind.ContainsBlanks: return TCondFmtTemplate.ContainsBlanks;
				case TConditionalFormatKind.NotContainsBlanks: return TCondFmtTemplate.NotContainsBlanks;
				case TConditionalFormatKind.ContainsErrors: return TCondFmtTemplate.ContainsErrors;
				case TConditionalFormatKind.NotContainsErrors: return TCondFmtTemplate.NotContainsErrors;
				case TConditionalFormatKind.TimePeriod: return AddAnnotation(cfStartline.TimePeriod);
				case TConditionalFormatKind.AboveAverage:
					if (cfStartline.IsBelowAverage)
					{
						if (cfStartline.IncludeAverage) return TCondFmtTemplate.BelowOrEqualAverage;
						else return TCondFmtTemplate.BelowAverage;
					}
					else
					{
						if (cfStartline.IncludeAverage) return TCondFmtTemplate.AboveOrEqualAverage;
						else return TCondFmtTemplate.AboveAverage;
					}
				default: return TCondFmtTemplate.CellIs;
			}
		}

		/// <summary>
		/// Unlisted periods become Today.
		/// </summary>
		private static TCondFmtTemplate AddAnnotation(TTimePeriod period)
		{
			switch (period)
			{
				case TTimePeriod.Today: return TCondFmtTemplate.Today;
				case TTimePeriod.Yesterday: return TCondFmtTemplate.Yesterday;
				case TTimePeriod.Tomorrow: return TCondFmtTemplate.Tomorrow;
				case TTimePeriod.Last7Days: return TCondFmtTemplate.Last7Days;
				case TTimePeriod.ThisMonth: return TCondFmtTemplate.ThisMonth;
				case TTimePeriod.LastMonth: return TCondFmtTemplate.LastMonth;
				case TTimePeriod.NextMonth: return TCondFmtTemplate.NextMonth;
				case TTimePeriod.ThisWeek: return TCondFmtTemplate.ThisWeek;
				case TTimePeriod.LastWeek: return TCondFmtTemplate.LastWeek;
				case TTimePeriod.NextWeek: return TCondFmtTemplate.NextWeek;
				default: return TCondFmtTemplate.Today;
			}
		}


	}


}
