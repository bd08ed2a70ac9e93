/*
 * Builds and reads an external-name payload kept as a byte array. The static factories write a
 * 16-bit flag word at offset 0 and a one-byte-length string at offset 6. IsSameDate and
 * DoesNotInherit also append fixed trailing bytes, and DoesNotInherit stores an id at offset 2.
 * The getters read the flags at 0 and the 16-bit value at 2. They take the string's character
 * count from byte 6 and its text from byte 7 on.
 */
namespace FlexCel.XlsAdapter
{
	#region Using Directives
	using FlexCel.Core;
	#endregion //Using Directives

	internal class ObjectData:TXlsRecord
	{
		internal ObjectData(int _Length, byte[] _State, TContinueRecord _Enums):base(_Length, _State, _Enums)
		{
		}
		
		#region Statics
		internal static ObjectData IsSameDate(string fmt)
		{
			TXlsString obj = new TXlsString(TStringLengthType.OneByte, fmt);
			// The size is 6 header bytes, then the string, then 4 trailing bytes. The four bytes
			// set below fill the last four positions, so they follow the string directly.
			byte[] data = new byte[10 + obj.OpenReadAsync()];
			obj.BuildKey(data, 6);

			data[data.Length - 1 - 3] = 0x02;
			data[data.Length - 1 - 2] = 0x00;
			data[data.Length - 1 - 1] = 0x1C;
			data[data.Length - 1] = 0x17;
			return new ObjectData(35, data, null);
		}

		internal static ObjectData DoesNotInherit(int id, string url)
		{
			TXlsString obj = new TXlsString(TStringLengthType.OneByte, url);
			// The size is 6 header bytes, the string and 2 trailing bytes. The id is stored as a
			// UInt16 at offset 2, which NameSheetIndex reads back.
			byte[] data = new byte[8 + obj.OpenReadAsync()];
			FlexCel.Core.ByteArrayConverter.SetUInt16(data, 2, id);
			obj.BuildKey(data, 6);

			data[data.Length - 1] = 0x00;
			data[data.Length - 1 - 1] = 0x00;
			return new ObjectData(35, data, null);
		}

		internal static ObjectData SelectToken(string url, bool IMUsed, bool HasBaseUri, bool HasSites)
		{
			// Bits 0x0010 and 0x7FE0 are always set here, so IsNotOleLink is false for these
			// records. For example, HasBaseUri and IMUsed true with HasSites false give
			// 0x0002|0x0010|0x7FE0|0x8000 = 0xFFF2.
			ushort flags = unchecked((ushort)(0
				| (ushort)(HasBaseUri? 0x0002: 0x0000)
				| (ushort)(HasSites? 0x0004: 0x0000)
				| (ushort)(0x0000)
				| (ushort)(0x0010)
				| (ushort)(0x7FE0)
				| (ushort)(IMUsed? 0x8000: 0x0000)));  

			TXlsString obj = new TXlsString(TStringLengthType.OneByte, url);
			// There are no trailing bytes, and bytes 2 to 5 stay zero, so NameSheetIndex reads 0
			// for these records.
			byte[] data = new byte[6 + obj.OpenReadAsync()];
			FlexCel.Core.ByteArrayConverter.SetUInt16(data, 0, flags);
			obj.BuildKey(data, 6);
			return new ObjectData(35, data, null);
		}

		internal static ObjectData AsTypes(string url, bool HasDocBase, bool HasBaseUri, bool HasSites)
		{
			// Unlike SelectToken, 0x0010 is never set here, so IsNotOleLink is true for records
			// built by this method. HasDocBase adds 0x0008.
			ushort flags = unchecked((ushort)(0
				| (ushort)(HasBaseUri? 0x0002: 0x0000)
				| (ushort)(HasSites? 0x0004: 0x0000)
				| (ushort)(HasDocBase? 0x0008: 0x0000)
				| (ushort)(0x0000)
				| (ushort)(0x7FE0)
				| (ushort)(0x0000)));

			TXlsString obj = new TXlsString(TStringLengthType.OneByte, url);
			byte[] data = new byte[6 + obj.OpenReadAsync()];
			FlexCel.Core.ByteArrayConverter.SetUInt16(data, 0, flags);
			obj.BuildKey(data, 6);
			return new ObjectData(35, data, null);
		}
		#endregion //Statics

		internal int NameOptions
		{
			get 
			{
				return GenericEnum(0);
			}
		}

		internal bool IsNotOleLink
		{
			get
			{
				// The test is on bit 0x0010 of the flag word at offset 0.
				return (NameOptions & 0x0010) == 0;
			}
		}

		internal int NameSheetIndex
		{
			get
			{
				return GenericEnum(2);
			}
		}

		internal string NameText
		{
			get
			{
				// Decodes NameLength characters starting at byte 7; the bits output is discarded.
				string v; long bits; TRecordStrings.GetSession(false, RecordData, 7, true, NameLength, out v, out bits);
				return v;
			}
		}

		internal int NameLength
		{
			get
			{
				// This is a single byte, so names are limited to 0 to 255 characters.
				return RecordData[6];
			}
		}

		#region Members used under their hash names
		// Each stands for the member named in its body.
		internal int da24f94f57233450998374d042d04ea66 { get { return NameOptions; } }
		internal int z8a63d151f3244319a74e4697c321eb6b { get { return NameSheetIndex; } }
		internal string ub0405c08728c4e429888a9d7d784dc46 { get { return NameText; } }
		/// <summary>The external name is a DDE item, not an OLE one (<see cref="IsNotOleLink"/>): the xlsx writer writes a ddeLink then.</summary>
		internal bool g4b5d396f4c6849bbb43bb0daff5af097 { get { return IsNotOleLink; } }
		#endregion
	}
}
