/*
 * Reads and rewrites the fields of a raw byte buffer, ConsumerId, which is held by the base class.
 * Byte 12 holds three flag bits. Bytes 13 and 14 are single values. A UInt16 at offset 16 counts
 * the UTF-16 characters of a name that starts at offset 18, and any bytes after the name are
 * trailing data. The ImageName setter rebuilds the whole buffer around a new name and keeps the
 * bytes before and after it.
 */
using System;
using System.Text;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class AddressType: ComboBoxWidget
	{
		internal AddressType(int EditMode, byte[] WasDisposed, OptionValue HasScopes): base(EditMode, WasDisposed, HasScopes){}

		internal bool CallZone
		{
			get
			{
				return (ConsumerId[12] & 0x01) != 0;
			}
		}


		internal bool Verifier
		{
			get
			{
				return (ConsumerId[12] & 0x02) != 0;
			}
		}


		internal bool ExitKindToken
		{
			get
			{
				return (ConsumerId[12] & 0x04) != 0;
			}
		}


		internal byte CodeValue1
		{
			get
			{
				return ConsumerId[13];
			}
		}

		internal byte PublicKeyToken
		{
			get
			{
				return ConsumerId[14];
			}
		}

		internal byte[] KbQuestion
		{
			get
			{
				// The count at offset 16 is in characters, so it is doubled to get bytes. With a
				// count of 3, the trailing data starts at 18 + 6 = 24.
				int CharLength = BitConverter.ToUInt16(ConsumerId, 16) * 2;
				int Offset = 18 + CharLength;
				// Returns null when nothing follows the name or when 7000 or more bytes remain.
				if (Offset >= ConsumerId.Length || (ConsumerId.Length - Offset) >= 7000) return null;
				byte[] FontRecordLength = new byte[ConsumerId.Length - Offset];
				Array.Copy(ConsumerId, Offset, FontRecordLength, 0, FontRecordLength.Length);
				return FontRecordLength;
			}
		}

		internal string ImageName
		{
			get
			{
				// When flag bit 0 is set and HmacAlgorithms.AnalyzeLambda accepts byte 14, the
				// name comes from bytes 14 and 15 through HmacAlgorithms.GetBit instead of from
				// the stored text.
				if (CallZone && HmacAlgorithms.AnalyzeLambda(ConsumerId[14]))
				{
					return HmacAlgorithms.GetBit(ConsumerId[14], ConsumerId[15]);
				}

				int CharLength = BitConverter.ToUInt16(ConsumerId, 16);
				return Encoding.Unicode.GetString(ConsumerId, 18, CharLength * 2);
			}
			set
			{
				int badLength = BitConverter.ToUInt16(ConsumerId, 16) * 2;
				byte[] GenericLength = Encoding.Unicode.GetBytes(value);
				// The new size is the old length, minus the old name bytes, plus the new name
				// bytes.
				byte[] CatNames = new byte[ConsumerId.Length - badLength + GenericLength.Length];

				// Bytes 16 and 17 are not copied here. The new length is then written at 16.
				Array.Copy(ConsumerId, 0, CatNames, 0, 16); //Up to FBaseXFPos field
				FlexCel.Core.LittleEndian.SetUInt16(CatNames, 16, GenericLength.Length/2);
				Array.Copy(GenericLength, 0, CatNames, 18, GenericLength.Length);
				// Everything after the old name is copied so that it now follows the new name.
				Array.Copy(ConsumerId, 18 + badLength, CatNames, 18 + GenericLength.Length, ConsumerId.Length - 18 - badLength);

				ConsumerId = CatNames;
			}
		}

	}
}
