using System;
using System.Text;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The FONT record (0x31) of an xls workbook. It keeps the font as a TFlxFont and the record data in
	/// the xls layout: height (twips), option flags, color index, weight, super/subscript, underline,
	/// family, charset, a reserved byte and the name (length, unicode flag and characters).
	/// </summary>
	internal class TFontRecord : TXlsRecord
	{
		#region Variables
		private TFlxFont FFont;

		/// <summary>
		/// Cache of the last color change, used when the palette changes.
		/// </summary>
		internal FlexCel.Core.ReadWrite ColorReadWrite;

		/// <summary>
		/// True for a font that belongs to the workbook that holds it. A copy taken from another workbook clears it.
		/// </summary>
		internal bool CommandVersion = true;

		/// <summary>
		/// Index in the target workbook of the copy made of this font, or 0 when no copy was made.
		/// </summary>
		internal int TheFolder;
		#endregion

		#region Constructors
		/// <summary>
		/// Reads a FONT record of an xls (biff8) file.
		/// </summary>
		internal TFontRecord(int id, byte[] data) : this(id, data, null)
		{
		}

		/// <summary>
		/// Reads a FONT record. When nameEncoding is not null the name is stored as 8-bit characters of that
		/// encoding (older xls versions), else as a biff8 unicode string.
		/// </summary>
		internal TFontRecord(int id, byte[] data, Encoding nameEncoding) : base(id, data, null)
		{
			FFont = ReadFont(data, nameEncoding);
			if (nameEncoding != null) RecordData = WriteData(FFont, data);
		}

		/// <summary>
		/// Creates a FONT record for a font.
		/// </summary>
		internal TFontRecord(TFlxFont font) : base(0x31, null, null)
		{
			FFont = (TFlxFont)font.Clone();
			RecordData = WriteData(FFont, null);
		}
		#endregion

		#region Reading and writing the record
		private static TFlxFont ReadFont(byte[] data, Encoding nameEncoding)
		{
			int grbit = BitConverter.ToUInt16(data, 2);
			TFlxFontStyles style = TFlxFontStyles.None;
			if ((grbit & 0x02) != 0) style |= TFlxFontStyles.Italic;
			if ((grbit & 0x08) != 0) style |= TFlxFontStyles.StrikeOut;
			if ((grbit & 0x10) != 0) style |= TFlxFontStyles.Outline;
			if ((grbit & 0x20) != 0) style |= TFlxFontStyles.Shadow;
			if ((grbit & 0x40) != 0) style |= TFlxFontStyles.Condense;
			if ((grbit & 0x80) != 0) style |= TFlxFontStyles.Extend;
			if (BitConverter.ToUInt16(data, 6) >= 700) style |= TFlxFontStyles.Bold;
			switch (BitConverter.ToUInt16(data, 8))
			{
				case 1: style |= TFlxFontStyles.Superscript; break;
				case 2: style |= TFlxFontStyles.Subscript; break;
			}

			TFlxUnderline underline;
			switch (data[10])
			{
				case 0x01: underline = TFlxUnderline.Single; break;
				case 0x02: underline = TFlxUnderline.Double; break;
				case 0x21: underline = TFlxUnderline.SingleAccounting; break;
				case 0x22: underline = TFlxUnderline.DoubleAccounting; break;
				default: underline = TFlxUnderline.None; break;
			}

			string name;
			int len = data.Length > 14 ? data[14] : 0;
			if (nameEncoding != null)
			{
				name = nameEncoding.GetString(data, 15, Math.Min(len, data.Length - 15));
			}
			else if (len == 0)
			{
				name = string.Empty;
			}
			else if ((data[15] & 1) != 0)
			{
				name = Encoding.Unicode.GetString(data, 16, Math.Min(len * 2, data.Length - 16));
			}
			else
			{
				char[] chars = new char[Math.Min(len, data.Length - 16)];
				for (int i = 0; i < chars.Length; i++) chars[i] = (char)data[16 + i];
				name = new string(chars);
			}

			return new TFlxFont(name, BitConverter.ToUInt16(data, 0), TExcelColor.FromBiff8ColorIndex(BitConverter.ToUInt16(data, 4)),
				style, underline, data[11], data[12], TFontScheme.None);
		}

		/// <summary>
		/// Builds the biff8 data of the font. The reserved byte is kept from oldData when there is one.
		/// </summary>
		private static byte[] WriteData(TFlxFont font, byte[] oldData)
		{
			string name = font.Name ?? string.Empty;
			if (name.Length > 255) name = name.Substring(0, 255);
			bool wide = false;
			foreach (char c in name) if (c > 0xFF) { wide = true; break; }

			byte[] Result = new byte[16 + name.Length * (wide ? 2 : 1)];
			SetWord(Result, 0, font.Size20);
			int grbit = 0;
			if ((font.Style & TFlxFontStyles.Italic) != 0) grbit |= 0x02;
			if ((font.Style & TFlxFontStyles.StrikeOut) != 0) grbit |= 0x08;
			if ((font.Style & TFlxFontStyles.Outline) != 0) grbit |= 0x10;
			if ((font.Style & TFlxFontStyles.Shadow) != 0) grbit |= 0x20;
			if ((font.Style & TFlxFontStyles.Condense) != 0) grbit |= 0x40;
			if ((font.Style & TFlxFontStyles.Extend) != 0) grbit |= 0x80;
			SetWord(Result, 2, grbit);
			SetWord(Result, 4, ColorIndex(font.Color));
			SetWord(Result, 6, (font.Style & TFlxFontStyles.Bold) != 0 ? 700 : 400);
			int sss = 0;
			if ((font.Style & TFlxFontStyles.Superscript) != 0) sss = 1;
			else if ((font.Style & TFlxFontStyles.Subscript) != 0) sss = 2;
			SetWord(Result, 8, sss);
			switch (font.Underline)
			{
				case TFlxUnderline.Single: Result[10] = 0x01; break;
				case TFlxUnderline.Double: Result[10] = 0x02; break;
				case TFlxUnderline.SingleAccounting: Result[10] = 0x21; break;
				case TFlxUnderline.DoubleAccounting: Result[10] = 0x22; break;
			}
			Result[11] = font.Family;
			Result[12] = font.CharSet;
			if (oldData != null && oldData.Length > 13) Result[13] = oldData[13];
			Result[14] = (byte)name.Length;
			Result[15] = (byte)(wide ? 1 : 0);
			if (wide) Encoding.Unicode.GetBytes(name, 0, name.Length, Result, 16);
			else for (int i = 0; i < name.Length; i++) Result[16 + i] = (byte)name[i];
			return Result;
		}

		/// <summary>
		/// The xls color index of a color: palette colors keep their index, any other color is 0x7FFF here
		/// and is given the nearest palette color when the workbook is saved.
		/// </summary>
		private static int ColorIndex(TExcelColor color)
		{
			if (color.ColorType == TColorType.Indexed) return color.Index + 7;
			return 0x7FFF;
		}

		private static void SetWord(byte[] data, int pos, int value)
		{
			data[pos] = (byte)value;
			data[pos + 1] = (byte)(value >> 8);
		}
		#endregion

		#region Properties
		/// <summary>
		/// The color of the font.
		/// </summary>
		internal TExcelColor Color
		{
			get { return FFont.Color; }
			set
			{
				FFont.Color = value;
				IsTable(4, ColorIndex(value));
			}
		}

		/// <summary>
		/// The color of the font, as read from the color record of older xls versions.
		/// </summary>
		internal TExcelColor z252ae034a2c14f21b5a3638563760ce9
		{
			get { return Color; }
			set { Color = value; }
		}

		/// <summary>
		/// The theme font scheme of the font.
		/// </summary>
		internal TFontScheme Scheme
		{
			get { return FFont.Scheme; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Returns a copy of the font.
		/// </summary>
		internal TFlxFont EnterBusy()
		{
			return (TFlxFont)FFont.Clone();
		}

		/// <summary>
		/// Changes the color of this font, which is in fontList. The list drops its cache of fonts, as this
		/// font is no longer equal to the one it stored.
		/// </summary>
		internal void ReadFlood(PolyFillType fontList, TExcelColor color)
		{
			Color = color;
			fontList.GetSourceRange();
		}

		/// <summary>
		/// Changes the theme font scheme of this font, which is in fontList. The list drops its cache of
		/// fonts, as this font is no longer equal to the one it stored.
		/// </summary>
		internal void CheckNotNull(PolyFillType fontList, TFontScheme scheme)
		{
			FFont.Scheme = scheme;
			fontList.GetSourceRange();
		}

		protected override TBaseRecord DoCopy(TCopyContext copyFrom)
		{
			TFontRecord Result = (TFontRecord)base.DoCopy(copyFrom);
			Result.FFont = (TFlxFont)FFont.Clone();
			return Result;
		}
		#endregion
	}
}
