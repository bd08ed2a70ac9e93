using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The packed fields of an XF record body, read from and written into the bytes in place
	/// (little endian). The BIFF8 layout is 20 bytes: font (0), number format (2), protection,
	/// style flag and parent style (4), alignment and rotation (6), indent, shrink, reading order
	/// and the linked-group flags (8), border styles (10), left and right border colors and the
	/// diagonal kind (12), top, bottom and diagonal colors, diagonal style and fill pattern (14),
	/// fill colors (18). The older 16-byte layout (BIFF5/7) shares the first 8 bytes and keeps the
	/// fill colors at 8, the pattern at 10 and 3-bit border styles from bit 6 of byte 10 on.
	/// TXFRecord reads both layouts and writes the BIFF8 one.
	/// </summary>
	internal class TXFRecordFields
	{
		#region Privates
		private readonly byte[] Data;

		internal TXFRecordFields(byte[] aData)
		{
			Data = aData;
		}

		private int GetWord(int pos)
		{
			return Data[pos] | (Data[pos + 1] << 8);
		}

		private void SetWord(int pos, int value)
		{
			Data[pos] = unchecked((byte)value);
			Data[pos + 1] = unchecked((byte)(value >> 8));
		}

		private long GetDWord(int pos)
		{
			return (uint)(Data[pos] | (Data[pos + 1] << 8) | (Data[pos + 2] << 16) | (Data[pos + 3] << 24));
		}

		private void SetDWord(int pos, int value)
		{
			SetWord(pos, value);
			SetWord(pos + 2, value >> 16);
		}

		/// <summary>
		/// Bits of the word at pos, from bit on, as many as mask keeps.
		/// </summary>
		private int WordBits(int pos, int bit, int mask)
		{
			return (GetWord(pos) >> bit) & mask;
		}

		private int DWordBits(int pos, int bit, int mask)
		{
			return (int)((GetDWord(pos) >> bit) & mask);
		}
		#endregion

		#region Common fields
		/// <summary>Font index.</summary>
		internal int Flash { get { return GetWord(0); } set { SetWord(0, value); } }

		/// <summary>Number format index.</summary>
		internal int LengthFunctions { get { return GetWord(2); } set { SetWord(2, value); } }

		/// <summary>Locked (bit 0), hidden (bit 1), style (bit 2), Lotus 1-2-3 prefix (bit 3) and parent style (bits 4-15).</summary>
		internal int MDSerialized { get { return GetWord(4); } set { SetWord(4, value); } }

		internal bool IsStyle { get { return (MDSerialized & 4) != 0; } }

		/// <summary>Parent style index (12 bits).</summary>
		internal int SysKeyboard { get { return (MDSerialized >> 4) & 0xFFF; } }

		/// <summary>Alignment byte (horizontal, wrap, vertical, justify last line) and the rotation byte.</summary>
		internal int MethodDatum { get { return GetWord(6); } set { SetWord(6, value); } }

		internal THFlxAlignment subindex { get { return (THFlxAlignment)(Data[6] & 7); } }

		internal TVFlxAlignment ArraySize { get { return (TVFlxAlignment)((Data[6] >> 4) & 7); } }
		#endregion

		#region BIFF8 layout
		/// <summary>Indent (bits 0-3), shrink to fit (4), merge (5), reading order (6-7) and the "not linked" flags (10-15).</summary>
		internal int ddBranchLookups { get { return GetWord(8); } set { SetWord(8, value); } }

		/// <summary>Border styles: left, right, top and bottom, 4 bits each.</summary>
		internal int MethodForm { get { return GetWord(10); } set { SetWord(10, value); } }

		/// <summary>Left color (bits 0-6), right color (7-13) and the diagonal kind (14-15).</summary>
		internal int typeSpecificDetails { get { return GetWord(12); } set { SetWord(12, value); } }

		/// <summary>Top color (bits 0-6), bottom (7-13), diagonal (14-20), diagonal style (21-24), has extension (25), fill pattern (26-31).</summary>
		internal int additionalInfo { get { return unchecked((int)GetDWord(14)); } set { SetDWord(14, value); } }

		/// <summary>Fill foreground (bits 0-6) and background (7-13) colors, flag bit 14.</summary>
		internal int linkType { get { return GetWord(18); } set { SetWord(18, value); } }

		internal TFlxDiagonalBorder DiagonalStyle { get { return (TFlxDiagonalBorder)((typeSpecificDetails >> 14) & 3); } }

		/// <summary>Fill pattern code (one less than TFlxPatternStyle).</summary>
		internal int RekeyStack { get { return DWordBits(14, 26, 0x3F); } }

		internal int AdditionalMessage { get { return linkType & 0x7F; } }

		internal int ReplySuppress { get { return (linkType >> 7) & 0x7F; } }

		/// <summary>A 4-bit border style that starts at bit of the word at pos.</summary>
		internal TFlxBorderStyle VisualMode3(int pos, int bit)
		{
			return (TFlxBorderStyle)WordBits(pos, bit, 0xF);
		}

		/// <summary>A 4-bit border style that starts at bit of the double word at pos.</summary>
		internal TFlxBorderStyle GetHasValue(int pos, int bit)
		{
			return (TFlxBorderStyle)DWordBits(pos, bit, 0xF);
		}

		/// <summary>A 7-bit color index that starts at bit of the word at pos.</summary>
		internal int DirectoryCopy(int pos, int bit)
		{
			return WordBits(pos, bit, 0x7F);
		}

		/// <summary>A 7-bit color index that starts at bit of the double word at pos.</summary>
		internal int HandleDrop(int pos, int bit)
		{
			return DWordBits(pos, bit, 0x7F);
		}
		#endregion

		#region BIFF5/7 layout
		internal int HColorNone { get { return WordBits(8, 0, 0x7F); } }

		internal int BColor { get { return WordBits(8, 7, 0x7F); } }

		/// <summary>Fill pattern code (one less than TFlxPatternStyle).</summary>
		internal int Pattern { get { return Data[10] & 0x3F; } }

		/// <summary>A 3-bit border style that starts at bit of the word at pos.</summary>
		internal TFlxBorderStyle StartPayment(int pos, int bit)
		{
			return (TFlxBorderStyle)WordBits(pos, bit, 7);
		}
		#endregion
	}
}
