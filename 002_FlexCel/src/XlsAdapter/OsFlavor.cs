/*
 * Holds a partial cell format in which each value (font, fill, borders, inside borders, alignment,
 * number format and two more switches) is paired with a flag saying whether it is applied.
 * LoadFromData rebuilds these pairs from a byte record: a list of typed properties, each with a
 * 4-byte header, starting at offset 18. SaveProps walks the same pairs in a fixed order and emits
 * one property for each applied value. It runs once with no stream, only to count properties and
 * total size, and again to write them. Equals and GetHashCode look only at applied values.
 * OnToolRemoved, ToLongString and TestMaxUtc copy applied values onto a full fill, border set or
 * font.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Drawing;
using System.Reflection.Emit;
using System.Text;
using FlexCel.Core;

#endregion

namespace FlexCel.XlsAdapter
{
    #region TCellFormatEvaluator
	internal class OsFlavor: Shortie  
	{
		#region Variables
		/// <summary>
		/// Font values. ValidateIndex creates this together with FlagSealed, so code that goes
		/// through ValidateIndex can assume both exist.
		/// </summary>
		public TFlxFont Scoped=null;
		/// <summary>
		/// Which font attributes are applied. StyleEx holds one bit per style flag that was set,
		/// whether that flag is turned on or off in Scoped.Style.
		/// </summary>
		public TFlxApplyFont FlagSealed=null;
		/// <summary>
		/// Number format, built from properties 38 and 41 or set through VariadicArgs2. When
		/// non-null, both properties are written.
		/// </summary>
		public DataBuffer IsReadMode=null;
		/// <summary>
		/// Fill values. LoadFromData resets the pattern to solid before parsing, so a record with
		/// colors but no pattern property still reads as solid.
		/// </summary>
		public TFlxFillPattern CatchUpError=new TFlxFillPattern();
		/// <summary>
		/// Apply flags for the fill. IsEnum and SaveProps use them to decide whether any fill
		/// property is written at all.
		/// </summary>
		public TCondFmtApplyFill SearchService=new TCondFmtApplyFill();
		/// <summary>
		/// Alignment-related values read from properties 15 to 20, 22 and 42. Each one has a
		/// matching flag in EdgeBehavior.
		/// </summary>
		public TCodeNameRecord EQUALS;
		/// <summary>
		/// Apply flags for EQUALS. A value is written by SaveProps only when its flag here is set.
		/// </summary>
		public BlobProperties EdgeBehavior;
		/// <summary>
		/// Outer borders (properties 6 to 10). Created lazily by Orientation together with Grocery
		/// and WriteAs.
		/// </summary>
		public TFlxBorders IndexLocals=null;
		public TFlxApplyBorders Grocery= null;
		/// <summary>
		/// Holds borders 11 and 12, each with its own apply flag (C0Table and Tolerence).
		/// </summary>
		public TreeSet WriteAs=null; 
		/// <summary>
		/// Values for properties 43 and 44. The matching apply flags live in AddBraces.
		/// </summary>
		public MyEnum2 NotAnAddress=new MyEnum2();
		public MyEnum2 AddBraces=new MyEnum2();

		/// <summary>
		/// Set through CheckObject and copied in MovePrevious. It takes part in Equals and
		/// GetHashCode.
		/// </summary>
		internal ThreadScope NullHandle=null;
		#endregion
		
		#region Properties

		/// <summary>
		/// Adds four bytes to the payload size that InvokeCompiler measures.
		/// </summary>
		internal override int WhenLoop()
		{
			return InvokeCompiler() + 4;
		}
		/// <summary>
		/// Measures the record by running SaveProps with no palette and no stream. Nothing is
		/// written; only the running Size is kept.
		/// </summary>
		internal override int InvokeCompiler()
		{
			int Size; int Count;
			SaveProps(null, null, out Count, out Size); 

			return Size;
		}

      #endregion

		#region Constructors
		/// <summary>
		/// Parses a record of typed properties into the paired value and flag fields. Each property
		/// is a ushort type, a ushort size that includes these four header bytes, then the value.
		/// Unknown types, including 21, are skipped by their size.
		/// </summary>
		private void LoadFromData(byte[] Data)
		{
			// Number of properties stored in the record header.
			int len = FlexCel.Core.LittleEndian.GetUInt16(Data, 16);

			// reset state defaults to solid
			CatchUpError.Pattern = TFlxPatternStyle.Solid;
			string numberFormat=null;
			var gradientStops=new List<TGradientStop>();
			int numberFormatId=-1;

			// Properties start right after the 18-byte header. SaveProps starts its Size count at
			// the same 18.
			int start = 18;
			for (int i = 0; i < len; i++)
			{
				int type = FlexCel.Core.LittleEndian.GetUInt16(Data, start);
				int size = FlexCel.Core.LittleEndian.GetUInt16(Data, start + 2);
				
				// Moves past the type and size so that start points at the value. The advance at
				// the end of the loop subtracts these 4 bytes again.
				start+=4;

				switch (type)
				{
						#region File
					case 0:
						// The stored byte is one less than the enum value, so a byte of 0 becomes
						// enum value 1. GetPatternValue applies the reverse.
						CatchUpError.Pattern = (TFlxPatternStyle)(Data[start] + 1);
						SearchService.Pattern = true;
						break;

					case 1:
						CatchUpError.FgColor = ReadColor(Data, start);
						SearchService.FgColor = true;
						break;

					case 2:
						CatchUpError.BgColor = ReadColor(Data, start);
						SearchService.BgColor = true;
						break;

					case 3:
						// ReadGradient returns null for an unknown gradient kind. The check after
						// the loop then skips attaching stops.
						CatchUpError.Gradient = ReadGradient(Data, start);
						// A gradient property forces the pattern to Gradient, even if an earlier
						// type 0 property set something else.
						CatchUpError.Pattern = TFlxPatternStyle.Gradient;
						SearchService.Pattern = true;
						break;

					case 4:
						// Stop layout: a ushort index at +0, which is ignored here, a double
						// position at +2 and an 8-byte color at +10. Stops are kept in record
						// order.
						gradientStops.Add(new TGradientStop(
							BitConverter.ToDouble(Data, start+2), ReadColor(Data, start + 10)));
						break;

					case 5:
						ValidateIndex();
						Scoped.Color = ReadColor(Data, start);
						FlagSealed.Color = true;
						break;

					case 6:
						Orientation();
						IndexLocals.Top = ReadBorder(Data, start);
						Grocery.Top = true;
						break;

					case 7:
						Orientation();
						IndexLocals.Bottom = ReadBorder(Data, start);
						Grocery.Bottom = true;
						break;

					case 8:
						Orientation();
						IndexLocals.Left = ReadBorder(Data, start);
						Grocery.Left = true;
						break;

					case 9:
						Orientation();
						IndexLocals.Right = ReadBorder(Data, start);
						Grocery.Right = true;
						break;

					case 10:
						Orientation();
						IndexLocals.Diagonal = ReadBorder(Data, start);
						Grocery.Diagonal = true;
						break;
			
					case 11:
						Orientation();
						WriteAs.ParentFactory = ReadBorder(Data, start);
						WriteAs.C0Table = true;
						break;
			
					case 12:
						Orientation();
						WriteAs.Checklist = ReadBorder(Data, start);
						WriteAs.Tolerence = true;
						break;
			
					case 15:
						EQUALS.CachedReads = (THFlxAlignment)Data[start];
						EdgeBehavior.DataSorted = true;
						break;
			
					case 16:
						EQUALS.UpdateAddress = (TVFlxAlignment)Data[start];
						EdgeBehavior.FirstUpper = true;
						break;
			
					case 17:
						EQUALS.HttpVerbMask = Data[start];
						EdgeBehavior.NodeStatus = true;
						break;
			
					case 18:
						EQUALS.FileKey = Data[start];
						EdgeBehavior.NoGrip = true;
						break;
			
					case 19:
						EQUALS.RootNamespace = Data[start];
						EdgeBehavior.Unexpected = true;
						break;
			
					case 20:
						EQUALS.OriginalStream = ByteToBool(Data[start]);
						EdgeBehavior.StandAloneSig = true;
						break;
			
					case 22:
						EQUALS.Label1 = ByteToBool(Data[start]);
						EdgeBehavior.CommandBusMock = true;
						break;
			
					case 24:
						ValidateIndex();
						int flen = FlexCel.Core.LittleEndian.GetUInt16(Data, start);
						Scoped.Name = Encoding.Unicode.GetString(Data, start+2, flen * 2);
						FlagSealed.Name = true;
						break;

					case 25:
						ValidateIndex();
						// Only a weight of exactly 700 sets bold; any other weight, such as 400 or
						// 600, clears it. The bold apply bit is set either way.
						if (FlexCel.Core.LittleEndian.GetUInt16(Data, start) == 700) Scoped.Style |= TFlxFontStyles.Bold;
						else Scoped.Style &= ~TFlxFontStyles.Bold;
						FlagSealed.StyleEx |= TFlxFontStyles.Bold;
						break;

					case 26:
						ValidateIndex();
						Scoped.Underline = GetUnderline(FlexCel.Core.LittleEndian.GetUInt16(Data, start));
						FlagSealed.Underline = true;
						break;

					case 27:
						ValidateIndex();
						// Both script bits are marked as applied, and the style is ORed with the
						// one stored value. A value that is neither superscript nor subscript adds
						// nothing.
						FlagSealed.StyleEx |= TFlxFontStyles.Superscript | TFlxFontStyles.Subscript;
						Scoped.Style |= (GetSuperSubStyle(Data[start]));
						break;

					case 28:
						ReadFontStyle(Data, start, TFlxFontStyles.Italic);
						break;

					case 29:
						ReadFontStyle(Data, start, TFlxFontStyles.StrikeOut);
						break;

					case 30:
						ReadFontStyle(Data, start, TFlxFontStyles.Outline);
						break;

					case 31:
						ReadFontStyle(Data, start, TFlxFontStyles.Shadow);
						break;

					case 32:
						ReadFontStyle(Data, start, TFlxFontStyles.Condense);
						break;

					case 33:
						ReadFontStyle(Data, start, TFlxFontStyles.Extend);
						break;

					case 34:
						ValidateIndex();
						Scoped.CharSet = Data[start];
						FlagSealed.CharSet = true;
						break;

					case 35:
						ValidateIndex();
						Scoped.Family = Data[start];
						FlagSealed.Family = true;
						break;

					case 36:
						ValidateIndex();
						// Font size kept as an int read from four bytes. SaveProps writes it back
						// as a uint in an 8-byte property.
						Scoped.Size20 = (int)FlexCel.Core.LittleEndian.GetInt32(Data, start);
						FlagSealed.Size20 = true;
						break;

					case 37:
						ValidateIndex();
						Scoped.Scheme = GetFontScheme(Data[start]);
						FlagSealed.Scheme = true;
						break;

					case 38:
						// Length is counted in UTF-16 characters, so twice that many bytes are
						// decoded after the 2-byte count.
						int numlen = FlexCel.Core.LittleEndian.GetUInt16(Data, start);
						numberFormat = Encoding.Unicode.GetString(Data, start+2, numlen * 2);
						break;

					case 41:
						numberFormatId = FlexCel.Core.LittleEndian.GetUInt16(Data, start);
						break;

					case 42:
						EQUALS.BadFormat = FlexCel.Core.LittleEndian.GetUInt16(Data, start);
						EdgeBehavior.FindAlongRoute = true;
						break;

					case 43:
						NotAnAddress.Child = ByteToBool(Data[start]);
						AddBraces.Child = true;
						break;

					case 44:
						NotAnAddress.AuthRequest = ByteToBool(Data[start]);
						AddBraces.AuthRequest = true;
						break;
					#endregion

					default:
						break;
				}

				// Moves start to the next property. For example, with start at 22 after the header
				// and size 5, start becomes 22 + 5 - 4 = 23, which is 18 + 5.
				start += size - 4;
			}

			// Stops are attached only at the end, because type 4 properties may come before or
			// after the type 3 gradient.
			if (CatchUpError.Pattern == TFlxPatternStyle.Gradient && CatchUpError.Gradient != null)
			{
				CatchUpError.Gradient.Stops = gradientStops.ToArray();
			}
			// A number format is created only when both a non-empty format string (38) and an id
			// (41) were found. Either one alone is dropped.
			if (numberFormat != null && numberFormat.Length > 0 && numberFormatId >= 0) IsReadMode = new DataBuffer(numberFormat, numberFormatId, false, "");
		}
      #endregion
      #region Private	methods
		/// <summary>
		/// Sets or clears one style bit from a boolean byte and marks that bit as applied. This is
		/// how each of properties 28 to 33 is read.
		/// </summary>
		private void ReadFontStyle(byte[] Data, int Pos, TFlxFontStyles Style)
		{
			ValidateIndex();
			if (ByteToBool(Data[Pos])) 
				Scoped.Style |= Style;
			else
				Scoped.Style &= ~Style;
			FlagSealed.StyleEx |= Style;
		}

		/// <summary>
		/// Only exactly 1 counts as true; 2 or 255 read as false.
		/// </summary>
		private static bool ByteToBool(byte Value)
		{
			return Value == 1;
		}

		/// <summary>
		/// The border layout is an 8-byte color followed by a ushort style at +8, the same layout
		/// WriteBorderProp produces.
		/// </summary>
		private static TFlxOneBorder ReadBorder(byte[] Data, int Pos)
		{
			return new TFlxOneBorder(ReadBorderStyle(Data, Pos+8), ReadColor(Data, Pos));
		}
		private static TFlxBorderStyle ReadBorderStyle(byte[] Data, int Pos)
		{
			return (TFlxBorderStyle)FlexCel.Core.LittleEndian.GetUInt16(Data, Pos);
		}
		/// <summary>
		/// Hands over the offsets of the fields GetColorBytes lays out: the index or theme byte at
		/// +1, tint at +2 and color at +4. The color type comes from the first byte shifted right
		/// once, dropping its low bit.
		/// </summary>
		private static TExcelColor ReadColor(byte[] Data, int Pos)
		{
			return TExcelColor.ReplyEmail(Data, -1, Pos + 2, Pos + 4, Pos + 1, true, Data[Pos] >> 1);
		}
		private static TFlxFontStyles GetSuperSubStyle(ushort Value)
		{
			switch (Value)
				{
					case (ushort)TSuperSub.Superscript :
						return TFlxFontStyles.Superscript;

					case (ushort)TSuperSub.Subscript:
						return TFlxFontStyles.Subscript;

					default:
						return TFlxFontStyles.None;
				}
		}
		private static ushort GetSuperSubValue(TFlxFontStyles Style)
		{
			if ((Style & TFlxFontStyles.Superscript) != 0) return (ushort)TSuperSub.Superscript;
			if ((Style & TFlxFontStyles.Subscript) != 0) return (ushort)TSuperSub.Subscript;
			return (ushort)TSuperSub.None;
		}
		/// <summary>
		/// Maps the stored underline code. Codes other than 0, 1, 2, 21 and 22 become None, so they
		/// are not kept on a reload.
		/// </summary>
		private static TFlxUnderline GetUnderline(int Value)
		{
			switch (Value)
			{
				case 0:
					return TFlxUnderline.None;
				case 1:
					return TFlxUnderline.Single;
				case 2:
					return TFlxUnderline.Double;
				case 21:
					return TFlxUnderline.SingleAccounting;
				case 22:
					return TFlxUnderline.DoubleAccounting;

				default:
					return TFlxUnderline.None;
			}
		}
		private static ushort GetUnderlineValue(TFlxUnderline Underline)
		{
			switch (Underline)
			{
				case TFlxUnderline.None:
					return (ushort)0;
				case TFlxUnderline.Single:
					return (ushort)1;
				case TFlxUnderline.Double:
					return (ushort)2;
				case TFlxUnderline.SingleAccounting:
					return (ushort)21;
				case TFlxUnderline.DoubleAccounting:
					return (ushort)22;
				default:
					return (ushort)0;
			}
		}
		/// <summary>
		/// Inverse of the 700 check used when reading property 25.
		/// </summary>
		private static ushort GetBoldWeight(bool Bold)
		{
			return Bold? (ushort)700: (ushort)400;
		}

		/// <summary>
		/// MaxLen counts characters, and each one becomes two bytes. For example, a 40-character
		/// name with MaxLen 32 gives 64 bytes.
		/// </summary>
		private static byte[] GetUnicodeBytes(string Text, int MaxLen)
		{
			//We need unicode, and it is the only encoding that we can guarantee.
			return Encoding.Unicode.GetBytes(Text.Substring(0, Math.Min(MaxLen, Text.Length)));
		}

		private static byte BoolToByte(bool Value)
		{
			return Value? (byte)1: (byte)0;
		}

		/// <summary>
		/// Stored value is the enum value minus 1. Results outside 0..255 fall back to 0.
		/// </summary>
		private static byte GetPatternValue(TFlxPatternStyle Pattern)
		{
			if ((int)Pattern - 1 < 0) return 0;
			if ((int)Pattern - 1 > 255) return 0;
			return (byte)((int)Pattern - 1);
		}

		/// <summary>
		/// Builds the fixed 8-byte color: a byte of 1 plus the type shifted left once, an index or
		/// theme byte, a ushort tint, and a uint color stored as BGR with the high byte set.
		/// </summary>
		private static byte[] GetColorBytes(FlexCel.Core.IFlexCelPalette Palette, TExcelColor ExcelColor, TAutomaticColor AutomaticType)
		{
			byte[] Result = new byte[8];
			// With no palette the result is eight zero bytes. The length is still 8, so the sizing
			// pass in SaveProps gets the same Size as the writing pass.
			if (Palette == null) return Result;

			TColorType colorType = ExcelColor.ColorType;
			// An automatic color that is not the default foreground is labelled Indexed in byte 0.
			// The switch below still uses the original type, so its index comes from ComputeCtor.
			if (colorType == TColorType.Automatic && ExcelColor.AutomaticFillType != TAutomaticColor.DefaultForeground)
			{
				colorType = TColorType.Indexed;
			}
			// For example, Theme maps to 3, giving 1 | 3 << 1 = 7. Automatic gives 1.
			Result[0] = (byte)(1 | GetColorTypeValue(colorType) << 1);

			switch (ExcelColor.ColorType)
			{
				case TColorType.Theme:
					if ((int)ExcelColor.Theme >= 0) Result[1] = ExcelColor.CreateProperty();
					break;

				case TColorType.Indexed:
					// Shifts the index up by 7, so index 1 is stored as 8.
					Result[1] = (byte)(ExcelColor.Index - 1 + 8);
					break;

				case TColorType.Automatic:
					int colorIndex = ExcelColor.ComputeCtor(Palette, AutomaticType);
					// Indexes of 255 or more are replaced by 64 so they fit in the byte.
					if (colorIndex >= 255) colorIndex = 64;
					Result[1] = (byte)colorIndex;
					break;

				default:
					Result[1] = 0xFF;
					break;
			}

			short tint;
			// Tint is clamped to -1..1 and scaled by 32767. For example, 0.5 gives
			// Math.Round(16383.5) = 16384, and -0.25 gives -8192, stored unchecked as 0xE000.
			if (ExcelColor.Tint > 1) tint = 32767;
			else if (ExcelColor.Tint < -1) tint = -32767;
			else tint = (short)Math.Round(ExcelColor.Tint * 32767);
			FlexCel.Core.LittleEndian.SetUInt16(Result, 2, unchecked((ushort)tint));

			uint argb = unchecked((uint)ExcelColor.ToColor(Palette).ToArgb());
			// Swaps red and blue and drops alpha. For example, 0xFF112233 becomes 0x00332211, and
			// then 0xFF332211 unless the adjusted type is Automatic.
			uint bgr = (argb & 0xFF00) | ((argb & 0xFF0000) >> 16) | ((argb & 0xFF) << 16);
			if (colorType != TColorType.Automatic) bgr |= 0xFF000000;
			FlexCel.Core.LittleEndian.SetUInt32(Result, 4, bgr);
			return Result;
		}

		/// <summary>
		/// Type codes placed in bits 1 and up of the first color byte. Anything not listed maps to
		/// 4.
		/// </summary>
		private static int GetColorTypeValue(TColorType ColorType)
		{
			switch (ColorType)
			{
				case TColorType.Automatic:
					return 0;
				case TColorType.RGB:
					return 2;
				case TColorType.Theme:
					return 3;
				case TColorType.Indexed:
					return 1;
				default:
					return 4;
			}
		}

		private static ushort GetBorderStyleValue(TFlxBorderStyle Style)
		{
			return (ushort)Style;
		}
        #endregion

        #region Constructor
		/// <summary>
		/// Sets defaults for vertical alignment and NotAnAddress.Child without setting their apply
		/// flags, so they are not written unless a flag is set later.
		/// </summary>
		public OsFlavor()
		{
			EQUALS.UpdateAddress = TVFlxAlignment.bottom;
			NotAnAddress.Child = true;
		}

		/// <summary>
		/// Runs the default constructor first, so values the record does not contain keep those
		/// defaults. The Id argument is not used here.
		/// </summary>
		internal OsFlavor(int Id, byte[] Data)
			:this()
		{
			LoadFromData(Data);
		}

		#endregion
        #region Friend methods

		/// <summary>
		/// Lazily creates the font values and font apply flags as a pair. Every font property read
		/// calls this before touching Scoped.
		/// </summary>
		internal void ValidateIndex()
		{
			if (Scoped == null)
			{
				Scoped = new TFlxFont();
				FlagSealed = new TFlxApplyFont();
			}
		}

		/// <summary>
		/// Creates apply flags and inside borders only when Grocery is missing. IndexLocals is left
		/// alone.
		/// </summary>
		internal void UseLog4Net()
		{
			if (Grocery == null)
			{
				Grocery = new TFlxApplyBorders();
                WriteAs = new TreeSet();
			}
		}
		/// <summary>
		/// Keyed on IndexLocals: when it is missing, all three border objects are created fresh and
		/// any existing Grocery and WriteAs are replaced.
		/// </summary>
		internal void Orientation()
		{
			if (IndexLocals == null)
			{
				IndexLocals = new TFlxBorders();
				Grocery = new TFlxApplyBorders();
                WriteAs = new TreeSet();
			}
		}

		internal void VariadicArgs2(DataBuffer Format)
		{
			IsReadMode = Format;
		}

		/// <summary>
		/// Stores the given objects directly, so later changes to them show up in this format.
		/// </summary>
		internal void SetIdGenerator(TFlxFillPattern Fill, TCondFmtApplyFill ApplyFill)
		{
			CatchUpError = Fill;
			SearchService = ApplyFill;
		}

		internal void CheckObject(Customer Feature)
		{
			ThreadScope.CtorNullType(ref NullHandle, Feature);
		}


		/// <summary>
		/// Builds a copy. Font, apply font, fill, borders and border flags are cloned when present,
		/// the number format goes through Shortie.GetOperator with the context, and WriteAs through
		/// AddToCache. The other fields are assigned as they are.
		/// </summary>
		protected override Shortie MovePrevious(MvxImageCache Context)
		{
			OsFlavor sb=new OsFlavor();
			if (Scoped != null) sb.Scoped = (TFlxFont)Scoped.Clone();
			if (FlagSealed != null) sb.FlagSealed = (TFlxApplyFont)FlagSealed.Clone();
			sb.IsReadMode = (DataBuffer)Shortie.GetOperator(IsReadMode, Context);
			sb.CatchUpError = CatchUpError.Clone();
			sb.SearchService = SearchService;
			sb.EQUALS = EQUALS;
			sb.EdgeBehavior = EdgeBehavior;
			
			if (IndexLocals != null) sb.IndexLocals = (TFlxBorders)IndexLocals.Clone();
			if (Grocery != null) sb.Grocery = (TFlxApplyBorders)Grocery.Clone();
			if (WriteAs != null) sb.WriteAs = WriteAs.AddToCache();

			sb.NotAnAddress = NotAnAddress;
			sb.AddBraces = AddBraces;
			sb.NullHandle = ThreadScope.EditHsl(NullHandle);
			
			return sb;
		}


		#endregion

		/// <summary>
		/// Reports the Format header type, the same value GetIdAsync writes into the record.
		/// </summary>
		internal override int Collation => (int)THeaderType.Format;


		/// <summary>
		/// Writes the record in two passes. The first SaveProps only measures Count and Size. Then
		/// comes the header, which matches the 18 bytes LoadFromData skips: the type, 10 zero
		/// bytes, 3, 0 and the count. The second pass writes the properties.
		/// </summary>
		internal override void GetIdAsync(PlainStylizer DataStream, ProdTypeB SaveData, int Index)
		{
			int Size; int Count;
			SaveProps(null, null, out Count, out Size);

			DataStream.InitAttributes((int)THeaderType.Format, (ushort)Size);
			DataStream.MakeUsingScope((ushort)THeaderType.Format);
			DataStream.GetLastLine2(new byte[10], 10);

			DataStream.MakeUsingScope(3);
			DataStream.MakeUsingScope(0);
			DataStream.MakeUsingScope((ushort)Count);

			// The palette here is SaveData.IsIncrement. Because colors are always 8 bytes, this
			// pass emits exactly the Count and Size announced in the header.
			SaveProps(SaveData.IsIncrement, DataStream, out Count, out Size);
		}

		
		/// <summary>
		/// Shared by sizing and writing. With DataStream null only Count and Size change. The order
		/// of the checks below sets the order of properties in the record.
		/// </summary>
		private void SaveProps(FlexCel.Core.IFlexCelPalette Palette, PlainStylizer DataStream, out int Count, out int Size)
		{
			Count = 0; Size = 18;
			
			if (IsEnum())
			{               
				// A gradient fill writes type 3 plus one type 4 per stop, and skips the plain
				// pattern and color properties 0 to 2.
				if (CatchUpError.Pattern == TFlxPatternStyle.Gradient)
				{
					WriteProp(DataStream, 3, GetGradientBytes(CatchUpError.Gradient), 0, ref Count, ref Size);

					for (int i = 0; i < CatchUpError.Gradient.Stops.Length; i++)
					{
						WriteProp(DataStream, 4,  GetGradientStopBytes(Palette, CatchUpError.Gradient.Stops[i], i),
							0, ref Count, ref Size);
						
					}
				}
				else
				{
					if (SearchService.Pattern)
					{
						WriteByteProp(DataStream, 0,  GetPatternValue(CatchUpError.Pattern), ref Count, ref Size);
					}

					if (SearchService.FgColor)
					{
						WriteColorProp(Palette, DataStream, 1, CatchUpError.FgColor, TAutomaticColor.DefaultForeground, 
							ref Count, ref Size);
					}

					if (SearchService.BgColor)
					{
						WriteColorProp(Palette, DataStream, 2, CatchUpError.BgColor, TAutomaticColor.DefaultBackground, 
							ref Count, ref Size);
					}
				}
			}

			// Font color is written here, ahead of the borders, instead of with the other font
			// properties.
			if (FlagSealed != null && FlagSealed.Color)
			{
				WriteColorProp(Palette, DataStream, 5,  Scoped.Color, TAutomaticColor.DefaultForeground,
					ref Count, ref Size);
			}

			if (Grocery != null)
			{
				if (Grocery.Top)
				{
					WriteBorderProp(Palette, DataStream, 6, IndexLocals.Top, ref Count, ref Size);
				}

				if (Grocery.Bottom)
				{
					WriteBorderProp(Palette, DataStream, 7, IndexLocals.Bottom, ref Count, ref Size);
				}

				if (Grocery.Left)
				{
					WriteBorderProp(Palette, DataStream, 8, IndexLocals.Left, ref Count, ref Size);
				}

				if (Grocery.Right)
				{
					WriteBorderProp(Palette, DataStream, 9, IndexLocals.Right, ref Count, ref Size);
				}
        
				if (Grocery.Diagonal)
				{
					WriteBorderProp(Palette, DataStream, 10, IndexLocals.Diagonal, ref Count, ref Size);
				}

        var _=Grocery.DiagonalStyle;  ///Not stored by excel 2007

			}

			// Inside borders 11 and 12 are written only for the flags set in WriteAs.
			if (WriteAs != null)
			{
				if (WriteAs.C0Table)
				{
					WriteBorderProp(Palette, DataStream, 11, WriteAs.ParentFactory, ref Count, ref Size);
				}
				if (WriteAs.Tolerence)
				{
					WriteBorderProp(Palette, DataStream, 12, WriteAs.Checklist, ref Count, ref Size);
				}
			}

			if (EdgeBehavior.DataSorted)
			{
				WriteByteProp(DataStream, 15, (byte)EQUALS.CachedReads, ref Count, ref Size);
			}


			if (EdgeBehavior.FirstUpper)
			{
				WriteByteProp(DataStream, 16, (byte)EQUALS.UpdateAddress, ref Count, ref Size);
			}


			if (EdgeBehavior.NodeStatus)
			{
				WriteByteProp(DataStream, 17, EQUALS.HttpVerbMask, ref Count, ref Size);
			}

			if (EdgeBehavior.NoGrip)
			{
				WriteUShortProp(DataStream, 18, EQUALS.FileKey, ref Count, ref Size);
			}
			

			if (EdgeBehavior.Unexpected)
			{
				WriteByteProp(DataStream, 19, EQUALS.RootNamespace, ref Count, ref Size);
			}
			
			if (EdgeBehavior.StandAloneSig)
			{
				WriteByteProp(DataStream, 20, BoolToByte(EQUALS.OriginalStream), ref Count, ref Size);
			}

			// An extra type 21 flag with value 1 is written when the applied horizontal alignment
			// is distributed.
			if (EdgeBehavior.DataSorted && EQUALS.CachedReads == THFlxAlignment.distributed)
			{
				WriteByteProp(DataStream, 21, 1, ref Count, ref Size);
			}

			if (EdgeBehavior.CommandBusMock)
			{
				WriteByteProp(DataStream, 22, BoolToByte(EQUALS.Label1), ref Count, ref Size);
			}
			
			if (FlagSealed != null)
			{
				
				if (FlagSealed.Name)
				{
					// Font names are cut to 32 characters before writing.
					WriteStringProp(DataStream, 24,  Scoped.Name, 32, ref Count, ref Size);
				}
				
				
				
				if ((FlagSealed.StyleEx & TFlxFontStyles.Bold) != 0)
				{
					WriteUShortProp(DataStream, 25,  GetBoldWeight((Scoped.Style & TFlxFontStyles.Bold) != 0),
						ref Count, ref Size);
				}
				
				
				
				if (FlagSealed.Underline)
				{
					WriteUShortProp(DataStream, 26,  GetUnderlineValue(Scoped.Underline),
						ref Count, ref Size);
				}


				if ((FlagSealed.StyleEx & TFlxFontStyles.Subscript) != 0 || (FlagSealed.StyleEx & TFlxFontStyles.Superscript) != 0) 
				{	
					WriteUShortProp(DataStream, 27,  GetSuperSubValue(Scoped.Style),
						ref Count, ref Size);
				}
				
				if ((FlagSealed.StyleEx & TFlxFontStyles.Italic) != 0)
				{	
					WriteByteProp(DataStream, 28,  BoolToByte((Scoped.Style & TFlxFontStyles.Italic) != 0),
						ref Count, ref Size);
				}
				
				if ((FlagSealed.StyleEx & TFlxFontStyles.StrikeOut) != 0)
				{
					WriteByteProp(DataStream, 29,  BoolToByte((Scoped.Style & TFlxFontStyles.StrikeOut) != 0),
						ref Count, ref Size);
				}

				if ((FlagSealed.StyleEx & TFlxFontStyles.Outline) != 0)
				{
					WriteByteProp(DataStream, 30,  BoolToByte((Scoped.Style & TFlxFontStyles.Outline) != 0),
						ref Count, ref Size);
				}
				
				if ((FlagSealed.StyleEx & TFlxFontStyles.Shadow) != 0)
				{
					WriteByteProp(DataStream, 31,  BoolToByte((Scoped.Style & TFlxFontStyles.Shadow) != 0),
						ref Count, ref Size);
				}

				if ((FlagSealed.StyleEx & TFlxFontStyles.Condense) != 0)
				{
					WriteByteProp(DataStream, 32,  BoolToByte((Scoped.Style & TFlxFontStyles.Condense) != 0),
						ref Count, ref Size);
				}
				
				if ((FlagSealed.StyleEx & TFlxFontStyles.Extend) != 0)
				{
					WriteByteProp(DataStream, 33,  BoolToByte((Scoped.Style & TFlxFontStyles.Extend) != 0),
						ref Count, ref Size);
				}
				
				if (FlagSealed.CharSet)
				{
					WriteByteProp(DataStream, 34, Scoped.CharSet, ref Count, ref Size);
				}
				
				if (FlagSealed.Family)
				{
					WriteByteProp(DataStream, 35, Scoped.Family, ref Count, ref Size);
				}
				
				if (FlagSealed.Size20)
				{
					WriteUIntProp(DataStream, 36, (uint)Scoped.Size20, ref Count, ref Size);
				}
				
				if (FlagSealed.Scheme)
				{
					WriteByteProp(DataStream, 37, GetFontSchemeValue(Scoped.Scheme), ref Count, ref Size);
				}

			}
			
			// The format string (up to 255 characters) and its id are always written as a pair,
			// matching the check at the end of LoadFromData.
			if (IsReadMode != null)
			{
				WriteStringProp(DataStream, 38,  IsReadMode.LockHandler, 0xFF, ref Count, ref Size);
				WriteUShortProp(DataStream, 41, (ushort)IsReadMode.DefaultTag, ref Count, ref Size);
			}

			if (EdgeBehavior.FindAlongRoute)
			{
				WriteUShortProp(DataStream, 42,  (ushort)EQUALS.BadFormat, ref Count, ref Size);
			}

			// Property 44 is written before 43.
			if (AddBraces.AuthRequest)
			{
				WriteByteProp(DataStream, 44,  BoolToByte(NotAnAddress.AuthRequest), ref Count, ref Size);
			}
			if (AddBraces.Child)
			{
				WriteByteProp(DataStream, 43,  BoolToByte(NotAnAddress.Child), ref Count, ref Size);
			}
		}

		/// <summary>
		/// 18 bytes: the stop index at 0, the position double at 2 and the color at 10. This
		/// matches what case 4 reads back.
		/// </summary>
		private static byte[] GetGradientStopBytes(FlexCel.Core.IFlexCelPalette Palette, TGradientStop Stop, int StopIndex)
		{
			byte[] Result = new byte[18];
			FlexCel.Core.LittleEndian.SetUInt16(Result, 0, StopIndex);
			Array.Copy(BitConverter.GetBytes(Stop.Position), 0, Result, 2, 8);
			Array.Copy(GetColorBytes(Palette, Stop.Color, TAutomaticColor.DefaultBackground), 0, Result, 2 + 8, 8);
			return Result;
		}

		/// <summary>
		/// 44 bytes: the kind as a ushort at 0, then doubles from offset 4. A linear gradient fills
		/// only the angle at 4; a rectangular one fills its four edges at 12 to 36. Other gradient
		/// types raise an internal error.
		/// </summary>
		private static byte[] GetGradientBytes(TExcelGradient Gradient)
		{
			byte[] Result = new byte[44];

			switch (Gradient.GradientType)
			{
				case TGradientType.Linear:
					TExcelLinearGradient lin =(TExcelLinearGradient)Gradient;
					FlexCel.Core.LittleEndian.SetUInt16(Result, 0, (int)TKindOfGradient.Linear);
					Array.Copy(BitConverter.GetBytes(lin.RotationAngle), 0, Result, 4, 8);
					break;

				case TGradientType.Rectangular:
					TExcelRectangularGradient ret =(TExcelRectangularGradient)Gradient;
					FlexCel.Core.LittleEndian.SetUInt16(Result, 0, (int)TKindOfGradient.Rectangular);
					Array.Copy(BitConverter.GetBytes(ret.Left), 0, Result, 4+8, 8);
					Array.Copy(BitConverter.GetBytes(ret.Right), 0, Result, 4 + 8*2, 8);
					Array.Copy(BitConverter.GetBytes(ret.Top), 0, Result, 4 + 8*3, 8);
					Array.Copy(BitConverter.GetBytes(ret.Bottom), 0, Result, 4 + 8*4, 8);
					break;

				default:
					XlsMessages.ThrowException(XlsErr.ErrInternal);
					break;
			}

			return Result;
		}

		/// <summary>
		/// Reads the kind from the low byte of the ushort written by GetGradientBytes. Unknown
		/// kinds return null.
		/// </summary>
		private static TExcelGradient ReadGradient(byte[] Data, int Pos)
		{
			switch ((TKindOfGradient)Data[Pos])
			{
				case TKindOfGradient.Linear:
					return new TExcelLinearGradient(null, BitConverter.ToDouble(Data, Pos+4));

				case TKindOfGradient.Rectangular:
					return new TExcelRectangularGradient(null, 
						BitConverter.ToDouble(Data, Pos+4+3*8), BitConverter.ToDouble(Data, Pos+4+8), 
						BitConverter.ToDouble(Data, Pos+4+4*8), BitConverter.ToDouble(Data, Pos + 4 + 2*8));

				default:
					return null;
			}
		}


		/// <summary>
		/// Major and Minor are stored as 1 and 2. Values that are not listed become 255, and
		/// GetFontScheme reads them back as None.
		/// </summary>
		private static byte GetFontSchemeValue(TFontScheme Scheme)
		{
			switch (Scheme)
			{
				case TFontScheme.None:
					return 0;

				case TFontScheme.Minor:
					return 2;

				case TFontScheme.Major:
					return 1;

				default:
					return 255;
			}

		}

		private static TFontScheme GetFontScheme(byte Value)
		{
			switch (Value)
			{
				case 0:
					return TFontScheme.None;

				case 2:
					return TFontScheme.Minor;

				case 1:
					return TFontScheme.Major;

				default:
					return TFontScheme.None;
			}

		}

		#region Auxiliary Methods

		/// <summary>
		/// A byte property takes 5 bytes: type, size and the value. Count and Size grow even when
		/// nothing is written.
		/// </summary>
		private static void WriteByteProp(PlainStylizer DataStream, int PropType, byte Value,
			ref int Count, ref int Size)
		{
			Count++;
			Size += 5;
			if (DataStream != null)
			{
				DataStream.MakeUsingScope((ushort)PropType);
				DataStream.MakeUsingScope(5); 
				DataStream.GetLastLine2(new byte[]{Value}, 1);
			}
		}

		/// <summary>
		/// A ushort property takes 6 bytes in total.
		/// </summary>
		private static void WriteUShortProp(PlainStylizer DataStream, int PropType, ushort Value,
			ref int Count, ref int Size)
		{
			Count++;
			Size += 6; 

			if (DataStream != null)
			{
				DataStream.MakeUsingScope((ushort)PropType);
				DataStream.MakeUsingScope(6);
				DataStream.MakeUsingScope(Value);
			}
		}

		/// <summary>
		/// The 4-byte value plus its header makes 8 bytes.
		/// </summary>
		private static void WriteUIntProp(PlainStylizer DataStream, int PropType, uint Value,
			ref int Count, ref int Size)
		{
			Count++;
			Size += 8; 

			if (DataStream != null)
			{
				DataStream.MakeUsingScope((ushort)PropType);
				DataStream.MakeUsingScope(8);
				DataStream.ParseLong(Value);
			}
		}

		private static void WriteColorProp(FlexCel.Core.IFlexCelPalette Palette, PlainStylizer DataStream, int PropType, 
			TExcelColor Color, TAutomaticColor AutomaticType,
			ref int Count, ref int Size)
		{
			WriteProp(DataStream, PropType, GetColorBytes(Palette, Color, AutomaticType),
				0, ref Count, ref Size);
		}

		/// <summary>
		/// The property size is 4 + 8 color bytes + 2 for the style that follows, 14 in all. The
		/// color goes out first so that size is correct.
		/// </summary>
		private static void WriteBorderProp(FlexCel.Core.IFlexCelPalette Palette, PlainStylizer DataStream, int PropType, TFlxOneBorder Border,
			ref int Count, ref int Size)
		{
			WriteProp(DataStream, PropType,  GetColorBytes(Palette, Border.Color, TAutomaticColor.DefaultForeground), 
				2, ref Count, ref Size);
			if (DataStream != null)
			{
				DataStream.MakeUsingScope(GetBorderStyleValue(Border.Style));
			}
			//styles tag is 2 bytes, borders are 1 byte. So we need to pad. We store the 
			//color first so the size tag points right
		}

		/// <summary>
		/// The size covers the header, a ushort character count and the UTF-16 bytes. For example,
		/// "Arial" gives 10 bytes and a size of 16.
		/// </summary>
		private static void WriteStringProp(PlainStylizer DataStream, int PropType, string Text, int MaxLen,
			ref int Count, ref int Size)
		{
			Count++;
			byte[] text = GetUnicodeBytes(Text, MaxLen);

			int SizeOfValue = 4 + text.Length + 2;
			Size += SizeOfValue;

			if (DataStream != null)
			{
				DataStream.MakeUsingScope((ushort)PropType);
				DataStream.MakeUsingScope((ushort)SizeOfValue); 
				DataStream.MakeUsingScope((ushort)(text.Length / 2));
				DataStream.GetLastLine2(text, text.Length);
			}
		}

		/// <summary>
		/// ExtraSize counts bytes the caller writes after Value, so the size field covers them too.
		/// </summary>
		private static void WriteProp(PlainStylizer DataStream, int PropType, byte[] Value, int ExtraSize,
			ref int Count, ref int Size)
		{
			Count++;
			int SizeOfValue = 4 + Value.Length + ExtraSize;
			Size += SizeOfValue;

			if (DataStream != null)
			{
				DataStream.MakeUsingScope((ushort)PropType);
				DataStream.MakeUsingScope((ushort)SizeOfValue); 
				DataStream.GetLastLine2(Value, Value.Length);
			}
		}
		#endregion

		/// <summary>
		/// Two formats are equal when their applied values match. Each check here has a counterpart
		/// in GetHashCode, and the two must stay in step.
		/// </summary>
		public override bool Equals(object obj)
		{
			OsFlavor f = obj as OsFlavor;
			if (f == null) return false;

			if (!SameFont(f)) return false;
			
			if (!object.Equals(IsReadMode, f.IsReadMode)) return false; 
			if (!SameFill(f)) return false;
			if (EQUALS != f.EQUALS) return false;
			if (EdgeBehavior != f.EdgeBehavior) return false;
			if (!SameBorders(f)) return false;
              
			if (!object.Equals(Grocery, f.Grocery)) return false;
              
			if (!SameInsideBorders(f)) return false;

			if (NotAnAddress != f.NotAnAddress) return false;
			if (AddBraces != f.AddBraces) return false;

			return object.Equals(NullHandle, f.NullHandle);
		}

		/// <summary>
		/// A null set of border flags and an empty one count as the same.
		/// </summary>
		private bool SameApplyBorders(OsFlavor Other)
		{
			if (Grocery == null || Grocery.IsEmpty) 
			{
				if (Other.Grocery != null && !Other.Grocery.IsEmpty) return false;
			}
			else
			{
				if (Other.Grocery == null || Grocery.IsEmpty) return false;
				if (!Grocery.Equals(Other.Grocery)) return false;
			}
			return true;
		}


		/// <summary>
		/// IndexLocals is compared only on the sides Other marks as applied.
		/// </summary>
		private bool SameBorders(OsFlavor Other)
		{
			if (!SameApplyBorders(Other)) return false;

			return IndexLocals == null ? Other.IndexLocals == null : AssignAliases(Other.IndexLocals, Other.Grocery);
		}


		/// <summary>
		/// A missing set of inside borders equals one whose LoadReferences() is true. GetHashCode
		/// gives both the same constant.
		/// </summary>
		private bool SameInsideBorders(OsFlavor Other)
		{
            if (WriteAs == null) return (Other.WriteAs == null) ? true : Other.WriteAs.LoadReferences();
            
			if (Other.WriteAs == null) return WriteAs.LoadReferences();

            if (!WriteAs.Equals(Other.WriteAs)) return false;

			return true;
		}

		/// <summary>
		/// The fill apply flags must match exactly before the fill values are compared.
		/// </summary>
		private bool SameFill(OsFlavor Other)
		{
			if (SearchService != Other.SearchService)  return false;
			return OnStateChanged(Other.CatchUpError, Other.SearchService);
		}

		private bool SameApplyFont(OsFlavor Other)
		{
			if (FlagSealed == null || FlagSealed.IsEmpty) 
			{
				if (Other.FlagSealed != null && !Other.FlagSealed.IsEmpty) return false;
			}
			else
			{
				if (Other.FlagSealed == null || FlagSealed.IsEmpty) return false;
				if (!FlagSealed.Equals(Other.FlagSealed)) return false;
			}
			return true;
		}

		/// <summary>
		/// The apply flags must match first. Then only the attributes they mark as applied are
		/// compared.
		/// </summary>
		private bool SameFont(OsFlavor Other)
		{
			if (!SameApplyFont(Other)) return false;
			return Scoped == null ? Other.Scoped == null : GetCookies(Other.Scoped, FlagSealed);
		}

		
		/// <summary>
		/// Compares this font with Font on the attributes ApplyFont marks. Any applied style bit
		/// compares the whole Style value, and a null ApplyFont matches anything.
		/// </summary>
		internal bool GetCookies(TFlxFont Font, TFlxApplyFont ApplyFont)
		{
			if (ApplyFont == null) return true;

			if (ApplyFont.Name && Scoped.Name != Font.Name) return false;
			if (ApplyFont.Size20 && Scoped.Size20 != Font.Size20) return false;
			if (ApplyFont.Color && Scoped.Color != Font.Color) return false;
			if (ApplyFont.StyleEx != 0 && Scoped.Style != Font.Style) return false;
			if (ApplyFont.Underline && Scoped.Underline != Font.Underline) return false;
			if (ApplyFont.Family && Scoped.Family != Font.Family) return false;
			if (ApplyFont.CharSet && Scoped.CharSet != Font.CharSet) return false;
			if (ApplyFont.Scheme && Scoped.Scheme != Font.Scheme) return false;

			return true;
		}

		/// <summary>
		/// Hashes only applied font attributes and uses a fixed constant for each one that is not
		/// applied. That way, fonts equal under GetCookies get the same hash.
		/// </summary>
		internal int ChangeItemKey(TFlxApplyFont ApplyFont)
		{
			if (ApplyFont == null || ApplyFont.IsEmpty) return 0xD951;

			int MyHash = (ApplyFont.Name && Scoped.Name != null)? Scoped.Name.GetHashCode() : 0x13E77;
			int Hash1 = (ApplyFont.Size20)? Scoped.Size20.GetHashCode() : 0x10349;
			int Hash2 = (ApplyFont.Color)?Scoped.Color.GetHashCode(): 0xD6AF;
			int Hash3 = (ApplyFont.StyleEx != 0)? Scoped.Style.GetHashCode(): 0x9985;
			int Hash4 = (ApplyFont.Underline)? Scoped.Underline.GetHashCode(): 0x80E1;
			int Hash5 = (ApplyFont.Family)? Scoped.Family.GetHashCode(): 0x18CDF;
			int Hash6 = (ApplyFont.CharSet)?Scoped.CharSet.GetHashCode(): 0x164F5;
			int Hash7 = (ApplyFont.Scheme)?Scoped.Scheme.GetHashCode(): 0x3FDD;

			return AudienceScope.AddEventsRange(MyHash, Hash1, Hash2, Hash3, Hash4, Hash5, Hash6, Hash7);

		}
		/// <summary>
		/// If the applied pattern is None, only the other pattern matters. If both are solid, the
		/// background is ignored. Gradients compare only the gradient object and stop there.
		/// </summary>
		internal bool OnStateChanged(TFlxFillPattern Fill, TCondFmtApplyFill ApplyFill)
		{
			bool PatternIsSolid = false;
			if (ApplyFill.Pattern)
			{
				if (CatchUpError.Pattern == TFlxPatternStyle.None) return (Fill.Pattern == TFlxPatternStyle.None);

				PatternIsSolid = CatchUpError.Pattern == TFlxPatternStyle.Solid && (Fill.Pattern == TFlxPatternStyle.Solid);

				if (Fill.Pattern != CatchUpError.Pattern) return false;

				if (Fill.Pattern == TFlxPatternStyle.Gradient) return object.Equals(Fill.Gradient, CatchUpError.Gradient);
			}

			if (ApplyFill.FgColor && Fill.FgColor != CatchUpError.FgColor) return false;
			if (!PatternIsSolid && ApplyFill.BgColor && Fill.BgColor != CatchUpError.BgColor) return false;

			return true;
		}

		/// <summary>
		/// Mirrors OnStateChanged. A None pattern returns early with the pattern hash only, and a
		/// solid applied pattern leaves the background out.
		/// </summary>
		internal int BindInvoke(TCondFmtApplyFill ApplyFill)
		{
			int Hash1 = 0x11;
			int Hash2 = 0x676F;
			int Hash3 = 0xBB2D;
			int Hash4 = 0x174B5;

			if (ApplyFill.Pattern)
			{
				Hash1 = ((int)CatchUpError.Pattern).GetHashCode();
				if (CatchUpError.Pattern == TFlxPatternStyle.None) return Hash1;
				if (CatchUpError.Gradient != null)
					Hash2 = CatchUpError.Gradient.GetHashCode();
			}

			if (ApplyFill.FgColor) Hash3 = CatchUpError.FgColor.GetHashCode();
			if (ApplyFill.BgColor && !(ApplyFill.Pattern && CatchUpError.Pattern == TFlxPatternStyle.Solid)) Hash4 = CatchUpError.BgColor.GetHashCode();

			return AudienceScope.StatusMessage3(Hash1, Hash2, Hash3, Hash4);
		}
		/// <summary>
		/// Compares only the border sides marked in ApplyBorders. A null ApplyBorders matches any
		/// borders.
		/// </summary>
		internal bool AssignAliases(TFlxBorders Borders, TFlxApplyBorders ApplyBorders)
		{
			if (ApplyBorders == null) return true;

			if (ApplyBorders.Left && IndexLocals.Left != Borders.Left) return false;
			if (ApplyBorders.Top && IndexLocals.Top != Borders.Top) return false;
			if (ApplyBorders.Right && IndexLocals.Right != Borders.Right) return false;
			if (ApplyBorders.Bottom && IndexLocals.Bottom != Borders.Bottom) return false;
			if (ApplyBorders.Diagonal && IndexLocals.Diagonal != Borders.Diagonal) return false;
			if (ApplyBorders.DiagonalStyle && IndexLocals.DiagonalStyle != Borders.DiagonalStyle) return false;

			return true;
		}

		/// <summary>
		/// Like ChangeItemKey, a side that is not applied uses a fixed constant, so its value does
		/// not change the hash.
		/// </summary>
		internal int DoEncode(TFlxApplyBorders ApplyBorders)
		{
			if (ApplyBorders == null || ApplyBorders.IsEmpty) return 0x113DD;

			int Hash1 = (ApplyBorders.Left) ? IndexLocals.Left.GetHashCode() : 0x12E77;
			int Hash2 = (ApplyBorders.Top) ? IndexLocals.Top.GetHashCode() : 0x44F;
			int Hash3 = (ApplyBorders.Right) ? IndexLocals.Right.GetHashCode() : 0x554F;
			int Hash4 = (ApplyBorders.Bottom) ? IndexLocals.Bottom.GetHashCode() : 0x9095;
			int Hash5 = (ApplyBorders.Diagonal) ? IndexLocals.Diagonal.GetHashCode() : 0xC109;
			int Hash6 = (ApplyBorders.DiagonalStyle) ? IndexLocals.DiagonalStyle.GetHashCode() : 0x13F49;

			return AudienceScope.GetOccurrences(Hash1, Hash2, Hash3, Hash4, Hash5, Hash6);
		}

		public override int GetHashCode()
		{
			int Hash1 = (Scoped == null) ? 0x5B49 : ChangeItemKey(FlagSealed);
			int Hash2 = (FlagSealed == null || FlagSealed.IsEmpty) ? 0x13915 : FlagSealed.GetHashCode();
			int Hash3 = (IsReadMode == null) ? 0x5579 : IsReadMode.GetHashCode();
			int Hash5 = (IndexLocals == null) ? 0xAC7F : DoEncode(Grocery);
			int Hash6 = (Grocery == null || Grocery.IsEmpty) ? 0xC3CB : Grocery.GetHashCode();
			int Hash7 = (WriteAs == null || WriteAs.LoadReferences()) ? 15485863 : WriteAs.GetHashCode();

			return AudienceScope.NDCTest1(Hash1, Hash2, Hash3, BindInvoke(SearchService), SearchService.GetHashCode(), EQUALS, EdgeBehavior, Hash5, Hash6, Hash7, NotAnAddress, AddBraces, NullHandle);
		}

		/// <summary>
		/// True when any fill value is applied. SaveProps writes no fill properties otherwise.
		/// </summary>
		internal bool IsEnum()
		{
			return SearchService.Pattern || SearchService.FgColor || SearchService.BgColor;
		}

		/// <summary>
		/// Merges the applied fill into Fill. The test uses Fill.Pattern after it may have been
		/// updated. For a solid or empty target, the colors are swapped and the pattern becomes
		/// Solid: an applied red background with a None target ends as a solid fill with a red
		/// foreground.
		/// </summary>
		internal void OnToolRemoved (ref TFlxFillPattern Fill)
		{
			if (SearchService.Pattern) Fill.Pattern = CatchUpError.Pattern;
			if (SearchService.Pattern && CatchUpError.Pattern == TFlxPatternStyle.Gradient)
			{
				Fill.Gradient = CatchUpError.Gradient;
			}
			else if (Fill.Pattern == TFlxPatternStyle.Solid || Fill.Pattern == TFlxPatternStyle.None || 
				(!SearchService.Pattern && Fill.Pattern == TFlxPatternStyle.Gradient))
			{
                if (SearchService.BgColor) Fill.FgColor = CatchUpError.BgColor;
				if (SearchService.FgColor) Fill.BgColor = CatchUpError.FgColor;				
				if (SearchService.FgColor || SearchService.BgColor) Fill.Pattern = TFlxPatternStyle.Solid;
			} 
			else
			{
                if (SearchService.FgColor) Fill.FgColor = CatchUpError.FgColor;
                if (SearchService.BgColor) Fill.BgColor = CatchUpError.BgColor;
			} 
		}

		/// <summary>
		/// Copies only the applied left, top, right and bottom sides; the diagonal is not copied.
		/// Grocery must be non-null.
		/// </summary>
		internal void ToLongString(TFlxBorders Borders)
		{
			if (Grocery.Left) Borders.Left = IndexLocals.Left;
			if (Grocery.Top) Borders.Top = IndexLocals.Top;
			if (Grocery.Right) Borders.Right = IndexLocals.Right;
			if (Grocery.Bottom) Borders.Bottom = IndexLocals.Bottom;
		}
		/// <summary>
		/// Copies applied font attributes into Font. FlagSealed must be non-null. Italic and bold
		/// are copied together, as are superscript and subscript, each under its own FlagSealed
		/// check.
		/// </summary>
		internal void TestMaxUtc(TFlxFont Font)
		{
			if (FlagSealed.Size20) Font.Size20 = Scoped.Size20;
            if (FlagSealed.CheckOut())
            {
                if ((Scoped.Style & TFlxFontStyles.Italic) != 0) Font.Style |= TFlxFontStyles.Italic;
                else Font.Style &= ~TFlxFontStyles.Italic;

                if ((Scoped.Style & TFlxFontStyles.Bold) != 0) Font.Style |= TFlxFontStyles.Bold;
                else Font.Style &= ~TFlxFontStyles.Bold;
            }
            if (FlagSealed.HasStyleStrikeout())
            {
                if ((Scoped.Style & TFlxFontStyles.StrikeOut) != 0) Font.Style |= TFlxFontStyles.StrikeOut;
                else Font.Style &= ~TFlxFontStyles.StrikeOut;
            }
            if (FlagSealed.ElementAt())
            {
                if ((Scoped.Style & TFlxFontStyles.Superscript) != 0) Font.Style |= TFlxFontStyles.Superscript;
                else Font.Style &= ~TFlxFontStyles.Superscript;

                if ((Scoped.Style & TFlxFontStyles.Subscript) != 0) Font.Style |= TFlxFontStyles.Subscript;
                else Font.Style &= ~TFlxFontStyles.Subscript;
            }

			if (FlagSealed.Underline) Font.Underline = Scoped.Underline;
			if (FlagSealed.Color) Font.Color = Scoped.Color;
		}
	}
	#endregion
}
