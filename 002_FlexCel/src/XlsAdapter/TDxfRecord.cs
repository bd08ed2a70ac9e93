using System;
using System.Text;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A differential format (DXF record, id 2189): the parts of a cell format that a conditional
	/// format or a table style sets over the format of the cell, each part with flags that tell
	/// which of its properties apply. Two differential formats are equal when their applied
	/// properties match, so the list of them can be indexed by value.
	/// </summary>
	internal partial class TDxfRecord: TBaseRecord
	{
		#region Fields
		/// <summary>Font.</summary>
		internal TFlxFont SizeOrders;
		/// <summary>Which font properties apply.</summary>
		internal TFlxApplyFont CacheMRUList;

		/// <summary>Number format; null when none applies.</summary>
		internal TNumberFormatRecord WorkWrite;

		/// <summary>Fill.</summary>
		internal TFlxFillPattern MvvmCross;
		/// <summary>Which fill properties apply.</summary>
		internal TCondFmtApplyFill JavaLegacy;

		/// <summary>Alignment.</summary>
		internal ArraySeq_short JobField;
		/// <summary>Which alignment properties apply.</summary>
		internal NewImageDialog LeftWidth;

		/// <summary>Borders.</summary>
		internal TFlxBorders Widgets;
		/// <summary>Which borders apply.</summary>
		internal TFlxApplyBorders CleanList;

		/// <summary>Inner borders of a range.</summary>
		internal TDxfInnerBorders q2f994d82bf364ffdbd08fac64517e05b;

		/// <summary>Protection.</summary>
		internal TXFProtection NoAccess;
		/// <summary>Which protection flags apply.</summary>
		internal TXFProtection RelatedFinder;
		#endregion

		#region Constructors
		/// <summary>
		/// An empty differential format: vertical alignment bottom and locked, none of them applied.
		/// </summary>
		internal TDxfRecord()
		{
			JobField.TagCache = TVFlxAlignment.bottom;
			NoAccess.LoopLabelVar = true;
		}

		/// <summary>
		/// Reads a DXF record: after the 18 bytes of the header, the count of properties at 16 and
		/// the properties, each with a 2-byte id and a 2-byte length that counts its 4 header bytes.
		/// The id of the record is not used.
		/// </summary>
		internal TDxfRecord(int id, byte[] data) : this()
		{
			ReadProps(data);
		}
		#endregion

		#region Copy
		/// <summary>
		/// A deep copy of the font, borders and fill gradient, so the copy can be changed on its own.
		/// </summary>
		protected override TBaseRecord DoCopy(TCopyContext copyFrom)
		{
			TDxfRecord fCopy = new TDxfRecord();
			if (SizeOrders != null) fCopy.SizeOrders = (TFlxFont)SizeOrders.Clone();
			if (CacheMRUList != null) fCopy.CacheMRUList = (TFlxApplyFont)CacheMRUList.Clone();
			fCopy.WorkWrite = (TNumberFormatRecord)CopyOrNull(WorkWrite, copyFrom);
			fCopy.MvvmCross = MvvmCross.Clone();
			fCopy.JavaLegacy = JavaLegacy;
			fCopy.JobField = JobField;
			fCopy.LeftWidth = LeftWidth;
			if (Widgets != null) fCopy.Widgets = (TFlxBorders)Widgets.Clone();
			if (CleanList != null) fCopy.CleanList = (TFlxApplyBorders)CleanList.Clone();
			if (q2f994d82bf364ffdbd08fac64517e05b != null)
			{
				TDxfInnerBorders inner = new TDxfInnerBorders();
				inner.Vertical = q2f994d82bf364ffdbd08fac64517e05b.Vertical;
				inner.VerticalApply = q2f994d82bf364ffdbd08fac64517e05b.VerticalApply;
				inner.Horizontal = q2f994d82bf364ffdbd08fac64517e05b.Horizontal;
				inner.HorizontalApply = q2f994d82bf364ffdbd08fac64517e05b.HorizontalApply;
				fCopy.q2f994d82bf364ffdbd08fac64517e05b = inner;
			}
			fCopy.NoAccess = NoAccess;
			fCopy.RelatedFinder = RelatedFinder;
			return fCopy;
		}
		#endregion

		#region Record
		internal override int RecordId { get { return 2189; } }

		internal override int TotalDataSize()
		{
			int count;
			int size;
			WriteProps(null, null, out count, out size);
			return size;
		}

		internal override int TotalStreamSize()
		{
			// The 4-byte record header comes on top of the body.
			return TotalDataSize() + 4;
		}

		/// <summary>
		/// Writes the record: a header of the repeated id, 10 zero bytes, the value 3, 2 bytes of
		/// capabilities and the property count, then the properties. The size and count come from
		/// a first pass that writes nothing.
		/// </summary>
		internal override void SaveToStream(IXlsStreamWriter v, TSaveData data, int id)
		{
			int count;
			int size;
			WriteProps(null, null, out count, out size);

			v.MakeVariable(2189, checked((ushort)size));
			v.ExpandNodes(2189);
			v.CreatePush(new byte[10], 10);
			v.ExpandNodes(3);
			v.ExpandNodes(0);
			v.ExpandNodes((ushort)count);
			WriteProps(data.AdditionMask, v, out count, out size);
		}

		/// <summary>
		/// The tagged property list. With a null stream nothing is written and only the count and
		/// size (which starts at the 18 bytes of the header) grow; every entry has a size that does
		/// not depend on the palette.
		/// </summary>
		private void WriteProps(IFlexCelPalette palette, IXlsStreamWriter v, out int count, out int size)
		{
			count = 0;
			size = 18;

			if (JavaLegacy.Pattern || JavaLegacy.FgColor || JavaLegacy.BgColor)
			{
				if (MvvmCross.Pattern == TFlxPatternStyle.Gradient && MvvmCross.Gradient != null)
				{
					AddBytes(v, 3, GradientBytes(MvvmCross.Gradient), 0, ref count, ref size);
					TGradientStop[] stops = MvvmCross.Gradient.Stops;
					if (stops != null)
					{
						for (int i = 0; i < stops.Length; i++)
						{
							AddBytes(v, 4, StopBytes(palette, stops[i], i), 0, ref count, ref size);
						}
					}
				}
				else
				{
					if (JavaLegacy.Pattern) AddByte(v, 0, PatternByte(MvvmCross.Pattern), ref count, ref size);
					if (JavaLegacy.FgColor) AddBytes(v, 1, ColorBytes(palette, MvvmCross.FgColor, TAutomaticColor.DefaultForeground), 0, ref count, ref size);
					if (JavaLegacy.BgColor) AddBytes(v, 2, ColorBytes(palette, MvvmCross.BgColor, TAutomaticColor.DefaultBackground), 0, ref count, ref size);
				}
			}

			if (CacheMRUList != null && CacheMRUList.Color)
			{
				AddBytes(v, 5, ColorBytes(palette, SizeOrders.Color, TAutomaticColor.DefaultForeground), 0, ref count, ref size);
			}

			if (CleanList != null && Widgets != null)
			{
				if (CleanList.Top) AddBorder(palette, v, 6, Widgets.Top, ref count, ref size);
				if (CleanList.Bottom) AddBorder(palette, v, 7, Widgets.Bottom, ref count, ref size);
				if (CleanList.Left) AddBorder(palette, v, 8, Widgets.Left, ref count, ref size);
				if (CleanList.Right) AddBorder(palette, v, 9, Widgets.Right, ref count, ref size);
				if (CleanList.Diagonal) AddBorder(palette, v, 10, Widgets.Diagonal, ref count, ref size);
			}

			TDxfInnerBorders inner = q2f994d82bf364ffdbd08fac64517e05b;
			if (inner != null)
			{
				if (inner.VerticalApply) AddBorder(palette, v, 11, inner.Vertical, ref count, ref size);
				if (inner.HorizontalApply) AddBorder(palette, v, 12, inner.Horizontal, ref count, ref size);
			}

			if (LeftWidth.ImplFlags) AddByte(v, 15, (byte)JobField.InternalSet, ref count, ref size);
			if (LeftWidth.Volatiles) AddByte(v, 16, (byte)JobField.TagCache, ref count, ref size);
			if (LeftWidth.StateActive) AddByte(v, 17, JobField.Lambda, ref count, ref size);
			if (LeftWidth.ToTime) AddUShort(v, 18, JobField.TheHash, ref count, ref size);
			if (LeftWidth.ErrorsField) AddByte(v, 19, BoolByte(JobField.Baseline), ref count, ref size);
			// Distributed horizontal alignment also forces the text to start at the left.
			if (LeftWidth.ImplFlags && JobField.InternalSet == THFlxAlignment.distributed) AddByte(v, 21, 1, ref count, ref size);
			if (LeftWidth.XRepeat) AddByte(v, 22, JobField.HaveEmail, ref count, ref size);

			if (CacheMRUList != null && SizeOrders != null)
			{
				TFlxApplyFont af = CacheMRUList;
				TFlxFontStyles st = SizeOrders.Style;
				if (af.Name && SizeOrders.Name != null) AddString(v, 24, SizeOrders.Name, 32, ref count, ref size);
				if ((af.StyleEx & TFlxFontStyles.Bold) != 0) AddUShort(v, 25, (ushort)((st & TFlxFontStyles.Bold) != 0 ? 700 : 400), ref count, ref size);
				if (af.Underline) AddUShort(v, 26, UnderlineCode(SizeOrders.Underline), ref count, ref size);
				if ((af.StyleEx & (TFlxFontStyles.Subscript | TFlxFontStyles.Superscript)) != 0) AddUShort(v, 27, ScriptCode(st), ref count, ref size);
				if ((af.StyleEx & TFlxFontStyles.Italic) != 0) AddByte(v, 28, BoolByte((st & TFlxFontStyles.Italic) != 0), ref count, ref size);
				if ((af.StyleEx & TFlxFontStyles.StrikeOut) != 0) AddByte(v, 29, BoolByte((st & TFlxFontStyles.StrikeOut) != 0), ref count, ref size);
				if ((af.StyleEx & TFlxFontStyles.Outline) != 0) AddByte(v, 30, BoolByte((st & TFlxFontStyles.Outline) != 0), ref count, ref size);
				if ((af.StyleEx & TFlxFontStyles.Shadow) != 0) AddByte(v, 31, BoolByte((st & TFlxFontStyles.Shadow) != 0), ref count, ref size);
				if ((af.StyleEx & TFlxFontStyles.Condense) != 0) AddByte(v, 32, BoolByte((st & TFlxFontStyles.Condense) != 0), ref count, ref size);
				if ((af.StyleEx & TFlxFontStyles.Extend) != 0) AddByte(v, 33, BoolByte((st & TFlxFontStyles.Extend) != 0), ref count, ref size);
				if (af.CharSet) AddByte(v, 34, SizeOrders.CharSet, ref count, ref size);
				if (af.Family) AddByte(v, 35, SizeOrders.Family, ref count, ref size);
				if (af.Size20) AddUInt(v, 36, (uint)SizeOrders.Size20, ref count, ref size);
				if (af.Scheme) AddByte(v, 37, SchemeByte(SizeOrders.Scheme), ref count, ref size);
			}

			// The format text (38) and its id (41) go as a pair.
			if (WorkWrite != null)
			{
				AddString(v, 38, WorkWrite.Token, 255, ref count, ref size);
				AddUShort(v, 41, (ushort)WorkWrite.FormatId, ref count, ref size);
			}

			if (RelatedFinder.Hidden) AddByte(v, 44, BoolByte(NoAccess.Hidden), ref count, ref size);
			if (RelatedFinder.LoopLabelVar) AddByte(v, 43, BoolByte(NoAccess.LoopLabelVar), ref count, ref size);
		}

		#region Reading
		private void ReadProps(byte[] data)
		{
			int count = FlexCel.Core.HexFixture.ApplyWith(data, 0x10);
			// A record may carry only a background color and no pattern, so the pattern starts solid.
			MvvmCross.Pattern = TFlxPatternStyle.Solid;
			string formatText = null;
			int formatId = -1;

			// Stops are kept in file order, and attached once the whole list is read, since the
			// gradient entry may come after them.
			System.Collections.Generic.List<TGradientStop> stops = new System.Collections.Generic.List<TGradientStop>();

			int pos = 18;
			for (int i = 0; i < count; i++)
			{
				int fn = FlexCel.Core.HexFixture.ApplyWith(data, pos);
				int len = FlexCel.Core.HexFixture.ApplyWith(data, pos + 2);
				pos += 4;

				switch (fn)
				{
					case 0: //pattern
						MvvmCross.Pattern = (TFlxPatternStyle)data[pos] + 1;
						JavaLegacy.Pattern = true;
						break;

					case 1: //foreground color
						MvvmCross.FgColor = ReadColor(data, pos);
						JavaLegacy.FgColor = true;
						break;

					case 2: //background color
						MvvmCross.BgColor = ReadColor(data, pos);
						JavaLegacy.BgColor = true;
						break;

					case 3: //gradient
						MvvmCross.Gradient = ReadGradient(data, pos);
						MvvmCross.Pattern = TFlxPatternStyle.Gradient;
						JavaLegacy.Pattern = true;
						break;

					case 4: //gradient stop: the position at 2 and the color at 10
						stops.Add(new TGradientStop(BitConverter.ToDouble(data, pos + 2), ReadColor(data, pos + 10)));
						break;

					case 5: //font color
						CreateFont();
						SizeOrders.Color = ReadColor(data, pos);
						CacheMRUList.Color = true;
						break;

					case 6:
						CreateBorders();
						Widgets.Top = ReadBorder(data, pos);
						CleanList.Top = true;
						break;

					case 7:
						CreateBorders();
						Widgets.Bottom = ReadBorder(data, pos);
						CleanList.Bottom = true;
						break;

					case 8:
						CreateBorders();
						Widgets.Left = ReadBorder(data, pos);
						CleanList.Left = true;
						break;

					case 9:
						CreateBorders();
						Widgets.Right = ReadBorder(data, pos);
						CleanList.Right = true;
						break;

					case 10:
						CreateBorders();
						Widgets.Diagonal = ReadBorder(data, pos);
						CleanList.Diagonal = true;
						break;

					case 11: //inner vertical border
						CreateInnerBorders();
						q2f994d82bf364ffdbd08fac64517e05b.Vertical = ReadBorder(data, pos);
						q2f994d82bf364ffdbd08fac64517e05b.VerticalApply = true;
						break;

					case 12: //inner horizontal border
						CreateInnerBorders();
						q2f994d82bf364ffdbd08fac64517e05b.Horizontal = ReadBorder(data, pos);
						q2f994d82bf364ffdbd08fac64517e05b.HorizontalApply = true;
						break;

					case 15:
						JobField.InternalSet = (THFlxAlignment)data[pos];
						LeftWidth.ImplFlags = true;
						break;

					case 16:
						JobField.TagCache = (TVFlxAlignment)data[pos];
						LeftWidth.Volatiles = true;
						break;

					case 17:
						JobField.Lambda = data[pos];
						LeftWidth.StateActive = true;
						break;

					case 18:
						JobField.TheHash = data[pos];
						LeftWidth.ToTime = true;
						break;

					case 19:
						JobField.Baseline = IsTrue(data[pos]);
						LeftWidth.ErrorsField = true;
						break;

					case 20: //merge
						JobField.DbMutex = IsTrue(data[pos]);
						LeftWidth.ReadonlyField = true;
						break;

					case 22:
						JobField.HaveEmail = data[pos];
						LeftWidth.XRepeat = true;
						break;

					case 24: //font name
						CreateFont();
						int nameLen = FlexCel.Core.HexFixture.ApplyWith(data, pos);
						SizeOrders.Name = Encoding.Unicode.GetString(data, pos + 2, nameLen * 2);
						CacheMRUList.Name = true;
						break;

					case 25: //weight: only 700 is bold
						CreateFont();
						if (FlexCel.Core.HexFixture.ApplyWith(data, pos) == 700) SizeOrders.Style |= TFlxFontStyles.Bold;
						else SizeOrders.Style &= ~TFlxFontStyles.Bold;
						CacheMRUList.StyleEx |= TFlxFontStyles.Bold;
						break;

					case 26:
						CreateFont();
						SizeOrders.Underline = UnderlineFromCode(FlexCel.Core.HexFixture.ApplyWith(data, pos));
						CacheMRUList.Underline = true;
						break;

					case 27: //sub- and superscript: both apply, so 0 clears them
						CreateFont();
						CacheMRUList.StyleEx |= TFlxFontStyles.Superscript | TFlxFontStyles.Subscript;
						SizeOrders.Style &= ~(TFlxFontStyles.Superscript | TFlxFontStyles.Subscript);
						if (data[pos] == 1) SizeOrders.Style |= TFlxFontStyles.Superscript;
						else if (data[pos] == 2) SizeOrders.Style |= TFlxFontStyles.Subscript;
						break;

					case 28: ReadStyle(data, pos, TFlxFontStyles.Italic); break;
					case 29: ReadStyle(data, pos, TFlxFontStyles.StrikeOut); break;
					case 30: ReadStyle(data, pos, TFlxFontStyles.Outline); break;
					case 31: ReadStyle(data, pos, TFlxFontStyles.Shadow); break;
					case 32: ReadStyle(data, pos, TFlxFontStyles.Condense); break;
					case 33: ReadStyle(data, pos, TFlxFontStyles.Extend); break;

					case 34:
						CreateFont();
						SizeOrders.CharSet = data[pos];
						CacheMRUList.CharSet = true;
						break;

					case 35:
						CreateFont();
						SizeOrders.Family = data[pos];
						CacheMRUList.Family = true;
						break;

					case 36:
						CreateFont();
						SizeOrders.Size20 = FlexCel.Core.HexFixture.CloseInput(data, pos);
						CacheMRUList.Size20 = true;
						break;

					case 37:
						CreateFont();
						SizeOrders.Scheme = SchemeFromByte(data[pos]);
						CacheMRUList.Scheme = true;
						break;

					case 38: //number format text
						int strLen = FlexCel.Core.HexFixture.ApplyWith(data, pos);
						formatText = Encoding.Unicode.GetString(data, pos + 2, strLen * 2);
						break;

					case 41: //number format id
						formatId = FlexCel.Core.HexFixture.ApplyWith(data, pos);
						break;

					case 42:
						JobField.Number = FlexCel.Core.HexFixture.ApplyWith(data, pos);
						LeftWidth.LastFlag = true;
						break;

					case 43:
						NoAccess.LoopLabelVar = IsTrue(data[pos]);
						RelatedFinder.LoopLabelVar = true;
						break;

					case 44:
						NoAccess.Hidden = IsTrue(data[pos]);
						RelatedFinder.Hidden = true;
						break;
				}

				// pos is past the 4 header bytes, which the length counts.
				pos += len - 4;
			}

			if (MvvmCross.Pattern == TFlxPatternStyle.Gradient && MvvmCross.Gradient != null) MvvmCross.Gradient.Stops = stops.ToArray();

			// The number format needs both its text (38) and its id (41).
			if (!string.IsNullOrEmpty(formatText) && formatId >= 0) WorkWrite = new TNumberFormatRecord(formatText, formatId, false, string.Empty);
		}

		private void CreateFont()
		{
			if (SizeOrders == null)
			{
				SizeOrders = new TFlxFont();
				CacheMRUList = new TFlxApplyFont();
			}
		}

		private void CreateBorders()
		{
			if (Widgets == null)
			{
				Widgets = new TFlxBorders();
				CleanList = new TFlxApplyBorders();
			}
		}

		private void CreateInnerBorders()
		{
			if (q2f994d82bf364ffdbd08fac64517e05b == null) q2f994d82bf364ffdbd08fac64517e05b = new TDxfInnerBorders();
		}

		private void ReadStyle(byte[] data, int pos, TFlxFontStyles style)
		{
			CreateFont();
			if (IsTrue(data[pos])) SizeOrders.Style |= style;
			else SizeOrders.Style &= ~style;
			CacheMRUList.StyleEx |= style;
		}

		/// <summary>Only the byte 1 is true.</summary>
		private static bool IsTrue(byte b)
		{
			return b == 1;
		}

		/// <summary>
		/// An 8-byte color as ColorBytes writes it: the kind in the bits above bit 0 of byte 0, the
		/// palette index or theme at 1, the tint at 2 and the RGB value at 4 (red first).
		/// </summary>
		private static TExcelColor ReadColor(byte[] data, int pos)
		{
			double tint = BitConverter.ToInt16(data, pos + 2) / 32767.0;
			switch (data[pos] >> 1)
			{
				case 0:
					return TExcelColor.FromBiff8ColorIndex(data[pos + 1]);
				case 1:
					TExcelColor c = TExcelColor.FromBiff8ColorIndex(data[pos + 1]);
					if (c.ColorType == TColorType.Indexed) return TExcelColor.FromIndex(c.Index, tint);
					return c;
				case 2:
					return TExcelColor.FromArgb(data[pos + 4], data[pos + 5], data[pos + 6], tint);
				case 3:
					return TExcelColor.FromTheme((TThemeColor)data[pos + 1], tint);
				default:
					return TExcelColor.Automatic;
			}
		}

		/// <summary>The 8-byte color first, then the 2-byte style, as AddBorder writes it.</summary>
		private static TFlxOneBorder ReadBorder(byte[] data, int pos)
		{
			return new TFlxOneBorder((TFlxBorderStyle)FlexCel.Core.HexFixture.ApplyWith(data, pos + 8), ReadColor(data, pos));
		}

		/// <summary>The layout GradientBytes writes; an unknown type gives no gradient.</summary>
		private static TExcelGradient ReadGradient(byte[] data, int pos)
		{
			switch (data[pos])
			{
				case 0:
					return new TExcelLinearGradient(null, BitConverter.ToDouble(data, pos + 4));
				case 1:
					return new TExcelRectangularGradient(null, BitConverter.ToDouble(data, pos + 28), BitConverter.ToDouble(data, pos + 12), BitConverter.ToDouble(data, pos + 36), BitConverter.ToDouble(data, pos + 20));
				default:
					return null;
			}
		}

		private static TFlxUnderline UnderlineFromCode(int code)
		{
			switch (code)
			{
				case 1: return TFlxUnderline.Single;
				case 2: return TFlxUnderline.Double;
				case 21: return TFlxUnderline.SingleAccounting;
				case 22: return TFlxUnderline.DoubleAccounting;
				default: return TFlxUnderline.None;
			}
		}

		private static TFontScheme SchemeFromByte(byte b)
		{
			switch (b)
			{
				case 1: return TFontScheme.Major;
				case 2: return TFontScheme.Minor;
				default: return TFontScheme.None;
			}
		}
		#endregion

		private static byte BoolByte(bool b)
		{
			return (byte)(b ? 1 : 0);
		}

		/// <summary>
		/// Pattern values are stored one lower than the enum; values that do not fit a byte are 0.
		/// </summary>
		private static byte PatternByte(TFlxPatternStyle p)
		{
			int val = (int)p - 1;
			if (val < 0 || val > 0xFF) return 0;
			return (byte)val;
		}

		private static ushort UnderlineCode(TFlxUnderline u)
		{
			switch (u)
			{
				case TFlxUnderline.Single: return 1;
				case TFlxUnderline.Double: return 2;
				case TFlxUnderline.SingleAccounting: return 21;
				case TFlxUnderline.DoubleAccounting: return 22;
				default: return 0;
			}
		}

		/// <summary>
		/// Superscript wins when both flags are set.
		/// </summary>
		private static ushort ScriptCode(TFlxFontStyles style)
		{
			if ((style & TFlxFontStyles.Superscript) != 0) return 1;
			if ((style & TFlxFontStyles.Subscript) != 0) return 2;
			return 0;
		}

		private static byte SchemeByte(TFontScheme scheme)
		{
			switch (scheme)
			{
				case TFontScheme.None: return 0;
				case TFontScheme.Major: return 1;
				case TFontScheme.Minor: return 2;
				default: return 0xFF;
			}
		}

		/// <summary>
		/// 8 bytes: bit 0 set and the color kind from bit 1, the index or theme, the tint scaled to
		/// 16 bits and the RGB value in byte order R, G, B. Without a palette (the counting pass)
		/// the bytes stay zero.
		/// </summary>
		private static byte[] ColorBytes(IFlexCelPalette palette, TExcelColor color, TAutomaticColor defaultAuto)
		{
			byte[] data = new byte[8];
			if (palette == null) return data;

			TColorType type = color.ColorType;
			// An automatic color other than the default foreground is written as indexed.
			if (type == TColorType.Automatic && color.AutomaticFillType != TAutomaticColor.DefaultForeground) type = TColorType.Indexed;

			int kind;
			switch (type)
			{
				case TColorType.Automatic: kind = 0; break;
				case TColorType.Indexed: kind = 1; break;
				case TColorType.RGB: kind = 2; break;
				case TColorType.Theme: kind = 3; break;
				default: kind = 4; break;
			}
			data[0] = (byte)(1 | (kind << 1));

			switch (color.ColorType)
			{
				case TColorType.RGB:
					break;
				case TColorType.Theme:
					if (color.Theme >= 0) data[1] = (byte)color.Theme;
					break;
				case TColorType.Indexed:
					data[1] = (byte)(color.Index - 1 + 8);
					break;
				case TColorType.Automatic:
					int index = color.AsSucceeded(palette, defaultAuto);
					if (index >= 0xFF) index = 64;
					data[1] = (byte)index;
					break;
				default:
					data[1] = 0xFF;
					break;
			}

			short tint;
			if (color.Tint > 1) tint = 32767;
			else if (color.Tint < -1) tint = -32767;
			else tint = (short)Math.Round(color.Tint * 32767.0);
			FlexCel.Core.ByteArrayConverter.SetUInt16(data, 2, (ushort)tint);

			uint col = (uint)color.ToColor(palette).ToArgb();
			uint col2 = (col & 0xFF00) | ((col & 0xFF0000) >> 16) | ((col & 0xFF) << 16);
			// Kinds other than RGB set the high byte, so readers use the first part of the entry.
			if (type != TColorType.RGB) col2 |= 0xFF000000;
			FlexCel.Core.ByteArrayConverter.SetUInt32(data, 4, col2);
			return data;
		}

		/// <summary>
		/// 44 bytes: the type at 0, then the angle of a linear gradient at 4, or Left, Right, Top and
		/// Bottom of a rectangular one at 12, 20, 28 and 36.
		/// </summary>
		private static byte[] GradientBytes(TExcelGradient gradient)
		{
			byte[] data = new byte[44];
			switch (gradient.GradientType)
			{
				case TGradientType.Linear:
					TExcelLinearGradient lg = (TExcelLinearGradient)gradient;
					Array.Copy(BitConverter.GetBytes(lg.RotationAngle), 0, data, 4, 8);
					break;

				case TGradientType.Rectangular:
					TExcelRectangularGradient rg = (TExcelRectangularGradient)gradient;
					FlexCel.Core.ByteArrayConverter.SetUInt16(data, 0, 1);
					Array.Copy(BitConverter.GetBytes(rg.Left), 0, data, 12, 8);
					Array.Copy(BitConverter.GetBytes(rg.Right), 0, data, 20, 8);
					Array.Copy(BitConverter.GetBytes(rg.Top), 0, data, 28, 8);
					Array.Copy(BitConverter.GetBytes(rg.Bottom), 0, data, 36, 8);
					break;

				default:
					XlsMessages.ThrowException(XlsErr.ErrInternal);
					break;
			}
			return data;
		}

		/// <summary>
		/// 18 bytes: the stop index, the position as a double at 2 and the color at 10.
		/// </summary>
		private static byte[] StopBytes(IFlexCelPalette palette, TGradientStop stop, int position)
		{
			byte[] data = new byte[18];
			FlexCel.Core.ByteArrayConverter.SetUInt16(data, 0, position);
			Array.Copy(BitConverter.GetBytes(stop.Position), 0, data, 2, 8);
			Array.Copy(ColorBytes(palette, stop.Color, TAutomaticColor.DefaultBackground), 0, data, 10, 8);
			return data;
		}

		/// <summary>
		/// A property of one byte: 2 bytes of id, 2 of length (which counts the 4 header bytes) and
		/// the byte.
		/// </summary>
		private static void AddByte(IXlsStreamWriter v, int id, byte data, ref int count, ref int size)
		{
			count++;
			size += 5;
			if (v == null) return;
			v.ExpandNodes((ushort)id);
			v.ExpandNodes(5);
			v.CreatePush(new byte[] { data }, 1);
		}

		private static void AddUShort(IXlsStreamWriter v, int id, ushort data, ref int count, ref int size)
		{
			count++;
			size += 6;
			if (v == null) return;
			v.ExpandNodes((ushort)id);
			v.ExpandNodes(6);
			v.ExpandNodes(data);
		}

		private static void AddUInt(IXlsStreamWriter v, int id, uint data, ref int count, ref int size)
		{
			count++;
			size += 8;
			if (v == null) return;
			byte[] b = new byte[4];
			FlexCel.Core.ByteArrayConverter.SetUInt32(b, 0, data);
			v.ExpandNodes((ushort)id);
			v.ExpandNodes(8);
			v.CreatePush(b, 4);
		}

		/// <summary>
		/// A border entry is its color (8 bytes) and then its style (2 bytes).
		/// </summary>
		private static void AddBorder(IFlexCelPalette palette, IXlsStreamWriter v, int id, TFlxOneBorder border, ref int count, ref int size)
		{
			AddBytes(v, id, ColorBytes(palette, border.Color, TAutomaticColor.DefaultForeground), 2, ref count, ref size);
			if (v != null) v.ExpandNodes((ushort)border.Style);
		}

		/// <summary>
		/// Strings are cut to maxLen characters and stored as UTF-16 after a 2-byte character count.
		/// </summary>
		private static void AddString(IXlsStreamWriter v, int id, string s, int maxLen, ref int count, ref int size)
		{
			count++;
			byte[] data = Encoding.Unicode.GetBytes(s.Substring(0, Math.Min(maxLen, s.Length)));
			int len = 4 + data.Length + 2;
			size += len;
			if (v == null) return;
			v.ExpandNodes((ushort)id);
			v.ExpandNodes((ushort)len);
			v.ExpandNodes((ushort)(data.Length / 2));
			v.CreatePush(data, data.Length);
		}

		private static void AddBytes(IXlsStreamWriter v, int id, byte[] data, int extraLen, ref int count, ref int size)
		{
			count++;
			int len = 4 + data.Length + extraLen;
			size += len;
			if (v == null) return;
			v.ExpandNodes((ushort)id);
			v.ExpandNodes((ushort)len);
			v.CreatePush(data, data.Length);
		}
		#endregion

		#region Equality
		/// <summary>
		/// Two differential formats are equal when their applied properties match; a missing apply
		/// object and an empty one count the same. GetHashCode follows the same rules.
		/// </summary>
		public override bool Equals(object obj)
		{
			TDxfRecord b = obj as TDxfRecord;
			if (b == null) return false;

			if (!FontEquals(b)) return false;
			if (!Equals(WorkWrite, b.WorkWrite)) return false;
			if (JavaLegacy != b.JavaLegacy) return false;
			if (!FillEquals(b.MvvmCross)) return false;
			if (JobField != b.JobField) return false;
			if (LeftWidth != b.LeftWidth) return false;
			if (!BordersEquals(b)) return false;
			if (!InnerEquals(q2f994d82bf364ffdbd08fac64517e05b, b.q2f994d82bf364ffdbd08fac64517e05b)) return false;
			if (NoAccess.LoopLabelVar != b.NoAccess.LoopLabelVar || NoAccess.Hidden != b.NoAccess.Hidden) return false;
			if (RelatedFinder.LoopLabelVar != b.RelatedFinder.LoopLabelVar || RelatedFinder.Hidden != b.RelatedFinder.Hidden) return false;
			return true;
		}

		private static bool IsEmpty(TFlxApplyFont a)
		{
			return a == null || a.IsEmpty;
		}

		private static bool IsEmpty(TFlxApplyBorders a)
		{
			return a == null || a.IsEmpty;
		}

		/// <summary>
		/// Only the font fields the apply flags select are compared; style as a whole as soon as any
		/// style flag applies.
		/// </summary>
		private bool FontEquals(TDxfRecord b)
		{
			if (IsEmpty(CacheMRUList)) return IsEmpty(b.CacheMRUList);
			if (IsEmpty(b.CacheMRUList) || !CacheMRUList.Equals(b.CacheMRUList)) return false;
			if (SizeOrders == null || b.SizeOrders == null) return SizeOrders == b.SizeOrders;

			TFlxApplyFont af = CacheMRUList;
			TFlxFont f = b.SizeOrders;
			if (af.Name && SizeOrders.Name != f.Name) return false;
			if (af.Size20 && SizeOrders.Size20 != f.Size20) return false;
			if (af.Color && SizeOrders.Color != f.Color) return false;
			if (af.StyleEx != 0 && SizeOrders.Style != f.Style) return false;
			if (af.Underline && SizeOrders.Underline != f.Underline) return false;
			if (af.Family && SizeOrders.Family != f.Family) return false;
			if (af.CharSet && SizeOrders.CharSet != f.CharSet) return false;
			if (af.Scheme && SizeOrders.Scheme != f.Scheme) return false;
			return true;
		}

		/// <summary>
		/// With the pattern applied and ours None, the fills match when the other is None too. A
		/// gradient compares only the gradient; a solid fill keeps its visible color in the background.
		/// </summary>
		private bool FillEquals(TFlxFillPattern fill)
		{
			if (JavaLegacy.Pattern)
			{
				if (MvvmCross.Pattern == TFlxPatternStyle.None) return fill.Pattern == TFlxPatternStyle.None;
				if (fill.Pattern != MvvmCross.Pattern) return false;
				if (fill.Pattern == TFlxPatternStyle.Gradient) return Equals(fill.Gradient, MvvmCross.Gradient);
			}

			if (JavaLegacy.FgColor && fill.FgColor != MvvmCross.FgColor) return false;
			if (JavaLegacy.BgColor && fill.BgColor != MvvmCross.BgColor) return false;
			return true;
		}

		private bool BordersEquals(TDxfRecord b)
		{
			if (IsEmpty(CleanList)) return IsEmpty(b.CleanList);
			if (IsEmpty(b.CleanList) || !CleanList.Equals(b.CleanList)) return false;
			if (Widgets == null || b.Widgets == null) return Widgets == b.Widgets;

			TFlxBorders brd = b.Widgets;
			if (CleanList.Left && !(Widgets.Left == brd.Left)) return false;
			if (CleanList.Top && !(Widgets.Top == brd.Top)) return false;
			if (CleanList.Right && !(Widgets.Right == brd.Right)) return false;
			if (CleanList.Bottom && !(Widgets.Bottom == brd.Bottom)) return false;
			if (CleanList.Diagonal && !(Widgets.Diagonal == brd.Diagonal)) return false;
			if (CleanList.DiagonalStyle && Widgets.DiagonalStyle != brd.DiagonalStyle) return false;
			return true;
		}

		/// <summary>
		/// Missing inner borders equal inner borders that apply neither line.
		/// </summary>
		private static bool InnerEquals(TDxfInnerBorders a, TDxfInnerBorders b)
		{
			bool av = a != null && a.VerticalApply;
			bool ah = a != null && a.HorizontalApply;
			bool bv = b != null && b.VerticalApply;
			bool bh = b != null && b.HorizontalApply;
			if (av != bv || ah != bh) return false;
			if (av && !(a.Vertical == b.Vertical)) return false;
			if (ah && !(a.Horizontal == b.Horizontal)) return false;
			return true;
		}

		/// <summary>
		/// Mixes only the applied fields, with fixed values for the rest, so equal formats hash
		/// equally.
		/// </summary>
		public override int GetHashCode()
		{
			unchecked
			{
				int h = 17;
				if (!IsEmpty(CacheMRUList) && SizeOrders != null)
				{
					TFlxApplyFont af = CacheMRUList;
					h = h * 31 + af.GetHashCode();
					if (af.Name && SizeOrders.Name != null) h = h * 31 + SizeOrders.Name.GetHashCode();
					if (af.Size20) h = h * 31 + SizeOrders.Size20.GetHashCode();
					if (af.Color) h = h * 31 + SizeOrders.Color.GetHashCode();
					if (af.StyleEx != 0) h = h * 31 + SizeOrders.Style.GetHashCode();
				}
				if (WorkWrite != null) h = h * 31 + WorkWrite.GetHashCode();
				h = h * 31 + JavaLegacy.GetHashCode();
				// A None or gradient pattern that applies compares no colors, so they stay out.
				bool noColors = JavaLegacy.Pattern && (MvvmCross.Pattern == TFlxPatternStyle.None || MvvmCross.Pattern == TFlxPatternStyle.Gradient);
				if (JavaLegacy.Pattern) h = h * 31 + MvvmCross.Pattern.GetHashCode();
				if (JavaLegacy.FgColor && !noColors) h = h * 31 + MvvmCross.FgColor.GetHashCode();
				h = h * 31 + JobField.GetHashCode();
				h = h * 31 + LeftWidth.GetHashCode();
				if (!IsEmpty(CleanList) && Widgets != null)
				{
					h = h * 31 + CleanList.GetHashCode();
					if (CleanList.Left) h = h * 31 + Widgets.Left.GetHashCode();
					if (CleanList.Top) h = h * 31 + Widgets.Top.GetHashCode();
					if (CleanList.Right) h = h * 31 + Widgets.Right.GetHashCode();
					if (CleanList.Bottom) h = h * 31 + Widgets.Bottom.GetHashCode();
				}
				h = h * 31 + (NoAccess.LoopLabelVar ? 1 : 0) + (NoAccess.Hidden ? 2 : 0) + (RelatedFinder.LoopLabelVar ? 4 : 0) + (RelatedFinder.Hidden ? 8 : 0);
				return h;
			}
		}
		#endregion

		#region Applying to a format
		/// <summary>
		/// Sets the number format of this differential format.
		/// </summary>
		internal void IsConventional(TNumberFormatRecord format)
		{
			WorkWrite = format;
		}

		/// <summary>
		/// Copies the flagged font attributes onto font. Italic and bold, strikeout, and
		/// super/subscript are each set or cleared as a group.
		/// </summary>
		internal void GetPattern(TFlxFont font)
		{
			if (CacheMRUList.Size20) font.Size20 = SizeOrders.Size20;
			if (CacheMRUList.FormatJson())
			{
				if ((SizeOrders.Style & TFlxFontStyles.Italic) != 0) font.Style |= TFlxFontStyles.Italic;
				else font.Style &= ~TFlxFontStyles.Italic;

				if ((SizeOrders.Style & TFlxFontStyles.Bold) != 0) font.Style |= TFlxFontStyles.Bold;
				else font.Style &= ~TFlxFontStyles.Bold;
			}
			if (CacheMRUList.HasStyleStrikeout())
			{
				if ((SizeOrders.Style & TFlxFontStyles.StrikeOut) != 0) font.Style |= TFlxFontStyles.StrikeOut;
				else font.Style &= ~TFlxFontStyles.StrikeOut;
			}
			if (CacheMRUList.FileTouched())
			{
				if ((SizeOrders.Style & TFlxFontStyles.Superscript) != 0) font.Style |= TFlxFontStyles.Superscript;
				else font.Style &= ~TFlxFontStyles.Superscript;

				if ((SizeOrders.Style & TFlxFontStyles.Subscript) != 0) font.Style |= TFlxFontStyles.Subscript;
				else font.Style &= ~TFlxFontStyles.Subscript;
			}

			if (CacheMRUList.Underline) font.Underline = SizeOrders.Underline;
			if (CacheMRUList.Color) font.Color = SizeOrders.Color;
		}

		/// <summary>
		/// Copies the flagged border sides onto borders.
		/// </summary>
		internal void ThankYou(TFlxBorders borders)
		{
			if (CleanList.Left) borders.Left = Widgets.Left;
			if (CleanList.Top) borders.Top = Widgets.Top;
			if (CleanList.Right) borders.Right = Widgets.Right;
			if (CleanList.Bottom) borders.Bottom = Widgets.Bottom;
		}

		/// <summary>
		/// Applies the flagged fill parts onto fill. For solid or empty fills, and for a gradient
		/// this format does not override, the format's background color goes into the fill's
		/// FgColor and its foreground into BgColor, and setting a color makes the fill solid.
		/// Patterned fills take the colors in place.
		/// </summary>
		internal void SkipValue(ref TFlxFillPattern fill)
		{
			if (JavaLegacy.Pattern) fill.Pattern = MvvmCross.Pattern;
			if (JavaLegacy.Pattern && MvvmCross.Pattern == TFlxPatternStyle.Gradient)
			{
				fill.Gradient = MvvmCross.Gradient;
			}
			else if (fill.Pattern == TFlxPatternStyle.Solid || fill.Pattern == TFlxPatternStyle.None ||
				(!JavaLegacy.Pattern && fill.Pattern == TFlxPatternStyle.Gradient))
			{
				if (JavaLegacy.BgColor) fill.FgColor = MvvmCross.BgColor;
				if (JavaLegacy.FgColor) fill.BgColor = MvvmCross.FgColor;
				if (JavaLegacy.FgColor || JavaLegacy.BgColor) fill.Pattern = TFlxPatternStyle.Solid;
			}
			else
			{
				if (JavaLegacy.FgColor) fill.FgColor = MvvmCross.FgColor;
				if (JavaLegacy.BgColor) fill.BgColor = MvvmCross.BgColor;
			}
		}
		#endregion
	}
}
