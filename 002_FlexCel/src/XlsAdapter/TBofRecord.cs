/*
 * Reads, builds and writes the records that open and close each substream of a workbook.
 * TBofRecord checks on load that its first field is 1536, exposes its fields and maps byte 13 to a
 * file format. Its factory methods clone a fixed template and patch the substream kind, the build
 * number or the format bytes. On save it writes the first 4 stored bytes, then a 9-byte block and
 * one byte chosen by the target BIFF version, then the stored bytes from 14 on. TEofRecord is the
 * closing record, and the remaining classes write fixed or small records.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class TBofRecord : TXlsRecord
	{

		#region Class Data
		/// <summary>
		/// Each factory clones this template before patching it, so the shared array itself is
		/// never changed.
		/// </summary>
		private static readonly byte[] Writing = new byte[]{0x00, 0x06, 0x05, 0x00, 0xAA, 0x1F, 0xCD, 0x07, 0xC9, 0x00, 0x01, 0x00, 0x06, 0x04, 0x00, 0x00};
		/// <summary>
		/// YyToken and UNQUOTE replace bytes 4 to 13 when saving as Excel2003, and ActionRunner and
		/// TooMany replace them otherwise. Both blocks are 9 bytes long.
		/// </summary>
		private static readonly byte[] YyToken = new byte[]{0x1C, 0x20, 0xCD, 0x07, 0xC9, 0xC0, 0x00, 0x00, 0x06}; 
		private static readonly byte[] UNQUOTE = new byte[]{0x03};

		private static readonly byte[] ActionRunner = new byte[]{0xAA, 0x1F, 0xCD, 0x07, 0xC9, 0x00, 0x01, 0x00, 0x06};
		private static readonly byte[] TooMany = new byte[]{0x04};
		#endregion
		#region ClassMethods

		/// <summary>
		/// The value GenericEnum reads at offset 0. The constructor requires it to be 1536.
		/// </summary>
		internal int f6b25f96c876e4fcbafbeb1a7502b4b35
		{
			get
			{
				return GenericEnum(0);
			}
		}

		internal int te2dd50028bc241fb8222c6e285f1bc83
		{
			get
			{
				return GenericEnum(2);
			}
		}

		/// <summary>
		/// The kind of substream the record begins (te2dd...: 0x05 workbook globals, 0x10 worksheet or
		/// dialog, 0x20 chart, 0x40 macro sheet), under the name the workbook loader reads it by.
		/// </summary>
		internal int SheetKind
		{
			get
			{
				return te2dd50028bc241fb8222c6e285f1bc83;
			}
		}

		internal int w25b9347e35484450ba53a6937b06da58
		{
			get
			{
				return GenericEnum(4);
			}
		}

		internal TExcelFileFormat GetIDList()
		{
			// Byte 13 selects the format: 0 to 3 give v2003, 4 gives v2007, 6 gives v2010 and 7
			// gives v2013. A value of 8 gives v2016 when the field at offset 4 is at most 16729
			// and v2023 above that. A value of 5 or any other value gives v2023.
			switch (RecordData[13])
			{
				case 0:
				case 1:
				case 2:
				case 3:
					return TExcelFileFormat.v2003;
				case 4:
					return TExcelFileFormat.v2007;
				case 6:
					return TExcelFileFormat.v2010;
				case 7:
					return TExcelFileFormat.v2013;
				case 8:
					if (GenericEnum(4) <= 16729) return TExcelFileFormat.v2016;
					return TExcelFileFormat.v2023;
				default:
					return TExcelFileFormat.v2023;
			}
		}

		internal override void SaveToStream(IXlsStreamWriter r, TSaveData flags, int row)
		{
			// Nothing is written when Version records are excluded.
			if ((flags.TooBusy & TExcludedRecords.Version) != 0) return;

			byte[] verbHandle, _jj;
			if (flags.TheFactory == TXlsBiffVersion.Excel2003)
			{
				verbHandle = YyToken;
				_jj = UNQUOTE;
			}
			else
			{
				verbHandle = ActionRunner;
				_jj = TooMany;
			}

			// The header keeps the stored length, so the replacement bytes written below must
			// total exactly RecordData.Length: 4 + 9 + 1 + (Length - 14).
			r.MakeVariable((ushort)OriginalAsset, (ushort)RecordData.Length);
			r.SetEventProps(RecordData, 4);
			r.SetEventProps(verbHandle, verbHandle.Length);
			// Only one byte of _jj is written, and both choices are one byte long.
			r.SetEventProps(_jj, 1);
			r.AppendToStream(RecordData, 14, RecordData.Length - 14);
		}
		#endregion
	
		#region Construction

		internal TBofRecord(int recordID, byte[] contData, TContinueRecord recordTemplate)
			: base(recordID, contData, recordTemplate)
		{
			// A first field other than 1536 is rejected with ErrInvalidVersion, so every template
			// built here must start with that value.
			if (GenericEnum(0) != 1536) XlsMessages.ThrowException(XlsErr.ErrInvalidVersion);
		}
		#endregion

		internal static TBofRecord ReadDate(byte[] options)
		{
			// When the kind at offset 2 of the options is 5, the record comes from GetConverter(4,
			// -1). Otherwise the template receives that kind.
			if (FlexCel.Core.ByteArrayConverter.GetUInt16(options, 2) == 5) return GetConverter(4, -1);

			byte[] data = (byte[])Writing.Clone();
			FlexCel.Core.ByteArrayConverter.SetUInt16(data, 2, FlexCel.Core.ByteArrayConverter.GetUInt16(options, 2));

			return new TBofRecord(0x0809, data, null);
		}

		internal override void SaveToPxl(TPxlStream ba, int initialSize, TPxlSaveData worksheetDicCell)
		{
			// After the base part, writes byte 9, then 0x010F and the substream kind as two 16-bit
			// values.
			base.SaveToPxl(ba, initialSize, worksheetDicCell);

			int version = te2dd50028bc241fb8222c6e285f1bc83;
			ba.WriteByte(9);

			ba.WriteUInt16(0x010F);
			ba.WriteUInt16((ushort)version);
		}

		internal static TBofRecord AddIndexer()
		{
			byte[] data = (byte[])Writing.Clone();
			// The kind 0x0010 is the same value EnumeratorTest sets for worksheets and dialogs.
			FlexCel.Core.ByteArrayConverter.SetUInt16(data, 2, 0x0010);

			return new TBofRecord(0x0809, data, null);
		}

		internal static TBofRecord GetConverter(int headerData, int foreground)
		{
			// Example: GetConverter(6, 15000) writes 15000 at offset 4, sets byte 13 to 8 and byte
			// 10 to 2, and clears the top two bits of byte 9. GetConverter(6, 10000) sets 7 and 1
			// and sets those bits instead. GetConverter(4, -1) leaves the template unchanged.
			byte[] data = (byte[])Writing.Clone();

			if (foreground > 0)
			{
				FlexCel.Core.ByteArrayConverter.SetUInt16(data, 4, foreground);
			}

			// headerData 5 only changes byte 13 to 6, which GetIDList reads as v2010.
			if (headerData == 5)
			{
				data[13] = 6;
			}

			if (headerData >= 6)
			{
				if (foreground >= 14420)
				{
					data[13] = 8; //2016
					data[10] = 2;
					data[9] &= 0x3F;
				}
				else
				{
					data[13] = 7; //2013
					data[10] = 1;
					data[9] |= 0xC0;
				}
			}

			return new TBofRecord(0x0809, data, null);
		}

		internal static TBofRecord EnumeratorTest(TSheetType sheetType)
		{
			byte[] data = (byte[])Writing.Clone();
			// Sheet types not listed keep the template's kind.
			switch (sheetType)
			{
				case TSheetType.Worksheet:
				case TSheetType.Dialog:
					FlexCel.Core.ByteArrayConverter.SetUInt16(data, 2, 0x0010);
					break;
				
				case TSheetType.Chart:
					FlexCel.Core.ByteArrayConverter.SetUInt16(data, 2, 0x0020);
					break;

				case TSheetType.Macro:
					FlexCel.Core.ByteArrayConverter.SetUInt16(data, 2, 0x0040);
					break;
			}

			return new TBofRecord(0x0809, data, null);
		}
	}

	internal class TEofRecord : TXlsRecord
	{
		internal TEofRecord() : base(0x000A, ValidateResult.GetStringIndex<byte>(), null) {}

		internal TEofRecord(int recordID, byte[] contData, TContinueRecord recordTemplate)
			: base(recordID, contData, recordTemplate)
		{
		}

		internal override void SaveToPxl(TPxlStream ns, int initialSize, TPxlSaveData worksheetDicCell)
		{
			base.SaveToPxl(ns, initialSize, worksheetDicCell);
			// In PXL output the closing record is the single byte 0x0A after the base part.
			ns.WriteByte(0x000A);
		}
	}

	internal class Sdfsdf : TFlagRecord
	{
		internal static void Close1(IXlsStreamWriter r)
		{
			// Writes record 0x60 as a header with length 0 and no data.
			r.MakeVariable(0x60, 0);
		}

		internal static int TypeResult(bool dataDisplay)
		{
			// Maps the flag to 4 when it is set and to 0 otherwise.
			if (dataDisplay) return 4; else return 0;
		}
	}

	internal class HslColor : TXlsRecord
	{
		#region Construction

		internal HslColor(int recordID, byte[] contData, TContinueRecord recordTemplate)
			: base(recordID, contData, recordTemplate)
		{
			// Null or empty data is replaced by a fixed 2-byte default, so SaveToStream always
			// has a payload to write.
			if (contData == null || contData.Length == 0)
			{
				RecordData = new byte[] { 0xB0, 0x04 };
			}
		}
		#endregion

		internal override void SaveToStream(IXlsStreamWriter r, TSaveData flags, int row)
		{
			// The header uses the stored length and the whole payload follows, so the length and
			// the data agree.
			r.MakeVariable((ushort)OriginalAsset, (ushort)RecordData.Length);
			r.SetEventProps(RecordData, RecordData.Length);
		}
	}
	/// <summary>
	/// Adds nothing to TXlsRecord, and the data passes straight to the base constructor.
	/// </summary>
	internal class AnonymousType : TXlsRecord
	{
		internal AnonymousType(int recordID, byte[] contData, TContinueRecord recordTemplate)
			: base(recordID, contData, recordTemplate)
		{
		}
		}
}
