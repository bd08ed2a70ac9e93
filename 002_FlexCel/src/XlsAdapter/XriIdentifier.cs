/*
 * Wraps a byte array and reads and writes fields at fixed offsets in it: 16-bit values at offsets
 * 0, 2, 4, 6 and 8, and single bytes at offsets 10 to 13. AnalyzeMethod and CheckChecksum decode
 * font style flags and an underline kind from those same bytes, and StartRPC reads a string stored
 * from offset 14 on.
 */
using System;
using System.Text;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class XriIdentifier
	{
		/// <summary>
		/// The array is held by reference, so every setter writes straight into the caller's
		/// buffer. It needs at least MIN_LEN bytes, or reading the last fixed field at offset 13
		/// throws.
		/// </summary>
		readonly byte[] Xri;

		internal XriIdentifier(byte[] xri)
		{
			Xri = xri;
		}

		internal int FONT
		{
			get
			{
				return FlexCel.Core.ByteArrayConverter.GetUInt16(Xri, 0);
			}
			set
			{
				FlexCel.Core.ByteArrayConverter.SetUInt16(Xri, 0, value);
			}
		}

		internal int SIZE
		{
			get
			{
				return FlexCel.Core.ByteArrayConverter.GetUInt16(Xri, 2);
			}
			set
			{
				FlexCel.Core.ByteArrayConverter.SetUInt16(Xri, 2, value);
			}
		}

		internal int WEIGHT
		{
			get
			{
				return FlexCel.Core.ByteArrayConverter.GetUInt16(Xri, 4);
			}
			set
			{
				FlexCel.Core.ByteArrayConverter.SetUInt16(Xri, 4, value);
			}
		}

		internal int UNDERLINE
		{
			get
			{
				return FlexCel.Core.ByteArrayConverter.GetUInt16(Xri, 6);
			}
			set
			{
				FlexCel.Core.ByteArrayConverter.SetUInt16(Xri, 6, value);
			}
		}

		internal int FONTENC
		{
			get
			{
				return FlexCel.Core.ByteArrayConverter.GetUInt16(Xri, 8);
			}
			set
			{
				FlexCel.Core.ByteArrayConverter.SetUInt16(Xri, 8, value);
			}
		}

		internal byte ITALIC
		{
			get
			{
				return Xri[10];
			}
			set
			{
				Xri[10] = value;
			}
		}

		internal byte STRIKEOUT
		{
			get
			{
				return Xri[11];
			}
			set
			{
				Xri[11] = value;
			}
		}

		internal byte CUE
		{
			get
			{
				return Xri[12];
			}
			set
			{
				Xri[12] = value;
			}
		}

		internal byte CHECKSUM
		{
			get
			{
				return Xri[13];
			}
			set
			{
				Xri[13] = value;
			}
		}


		/// <summary>
		/// Length of the fixed part; StartRPC starts reading its string at this same offset.
		/// </summary>
		internal static int MIN_LEN
		{
			get
			{
				return 14;
			}
		}

		/// <summary>
		/// Reads bit 0 of the same 16-bit value at offset 2 that AnalyzeMethod treats as option
		/// flags.
		/// </summary>
		internal bool CUE_ON
		{
			get
			{
				return (FlexCel.Core.ByteArrayConverter.GetUInt16(Xri, 2) & 1) != 0;
			}
		}

		internal TFlxFontStyles AnalyzeMethod()
		{
			TFlxFontStyles Style = TFlxFontStyles.None;
			// Bold is set only for exactly 700 at offset 6, so 400 or 701 both leave it unset.
			if (FlexCel.Core.ByteArrayConverter.GetUInt16(Xri, 6) == 700) Style |= TFlxFontStyles.Bold;
			// Example: options 10 set bits 2 and 8, which add Italic and StrikeOut; bit 1 is not
			// checked here.
			int Options = FlexCel.Core.ByteArrayConverter.GetUInt16(Xri, 2);
			if ((Options & 2) != 0) Style |= TFlxFontStyles.Italic;
			if ((Options & 8) != 0) Style |= TFlxFontStyles.StrikeOut;
			if ((Options & 16) != 0) Style |= TFlxFontStyles.Outline;
			if ((Options & 32) != 0) Style |= TFlxFontStyles.Shadow;
			if ((Options & 64) != 0) Style |= TFlxFontStyles.Condense;
			if ((Options & 128) != 0) Style |= TFlxFontStyles.Extend;

			// A value of 1 adds Superscript and 2 adds Subscript; any other value adds neither.
			switch (FlexCel.Core.ByteArrayConverter.GetUInt16(Xri, 8))
			{
				case 1:
					Style |= TFlxFontStyles.Superscript;
					break;
				case 2:
					Style |= TFlxFontStyles.Subscript;
					break;
			}
			return Style;
		}

		internal TFlxUnderline CheckChecksum()
		{
			// Only 1, 2, 33 and 34 map to an underline kind; every other byte value gives None.
			switch (Xri[10])
			{
				case 1:
					return TFlxUnderline.Single;
				case 2:
					return TFlxUnderline.Double;
				case 33:
					return TFlxUnderline.SingleAccounting;
				case 34:
					return TFlxUnderline.DoubleAccounting;
				default:
					return TFlxUnderline.None;
			}
		}

		internal string StartRPC(Encoding rpc)
		{
			// With an encoding, the string comes from NullSafeEquals over the bytes from offset
			// 14. Without one, GetSession returns it through its out parameter, and its second out
			// value is discarded.
			if (rpc != null) return TRecordStrings.NullSafeEquals(false, Xri, 14, rpc);
			TRecordStrings.GetSession(false, Xri, 14, false, 0L, out string context, out long _);
			return context;
		}



	}
}
