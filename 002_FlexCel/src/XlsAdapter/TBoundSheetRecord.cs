using System;
using System.Text;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// An entry of the sheet list of a workbook: the BOUNDSHEET record of an xls file (record 133), or a sheet element
	/// of an xlsx workbook. Its data is the position of the sheet's stream (4 bytes), the options (visibility in the
	/// low 2 bits of the first byte, the kind of sheet in the second), and the name, as a string with an 8-bit length.
	/// </summary>
	internal class TBoundSheetRecord : TXlsRecord
	{
		#region Constants
		/// <summary>The id of the BOUNDSHEET record.</summary>
		internal const int RecordId = 133;

		/// <summary>Offset of the options in the data.</summary>
		private const int OptionsPos = 4;

		/// <summary>Offset of the name (its length, its flags and its characters) in the data.</summary>
		private const int NamePos = 6;
		#endregion

		#region Variables
		private string FSheetName;

		/// <summary>
		/// The id of the part of the sheet in an xlsx package (the r:id of the sheet element), or null.
		/// </summary>
		internal string RelationId;
		#endregion

		#region Constructors
		/// <summary>
		/// An entry read from an xls file.
		/// </summary>
		internal TBoundSheetRecord(int id, byte[] data, TContinueRecord continuation)
			: base(id, data, continuation)
		{
			long read;
			TRecordStrings.GetSession(false, data, NamePos, false, 0L, out FSheetName, out read);
		}

		/// <summary>
		/// A new entry for a sheet whose stream starts at streamPosition.
		/// </summary>
		internal TBoundSheetRecord(long streamPosition, int options, string sheetName)
			: base(RecordId, null, null)
		{
			FSheetName = sheetName ?? string.Empty;
			BuildData(streamPosition, options);
		}

		/// <summary>
		/// An entry read from an xlsx workbook: its options, name and the id of its part.
		/// </summary>
		internal TBoundSheetRecord(int options, string sheetName, string partId)
			: this(0L, options, sheetName)
		{
			RelationId = partId;
		}

		private void BuildData(long streamPosition, int options)
		{
			string name = FSheetName;
			bool wide = false;
			for (int i = 0; i < name.Length; i++)
			{
				if (name[i] > 0xFF) { wide = true; break; }
			}

			byte[] chars = wide ? Encoding.Unicode.GetBytes(name) : Encoding.GetEncoding(28591).GetBytes(name);
			byte[] data = new byte[NamePos + 2 + chars.Length];
			BitConverter.GetBytes(unchecked((uint)streamPosition)).CopyTo(data, 0);
			data[OptionsPos] = (byte)options;
			data[OptionsPos + 1] = (byte)(options >> 8);
			data[NamePos] = checked((byte)name.Length);
			data[NamePos + 1] = (byte)(wide ? 1 : 0);
			Array.Copy(chars, 0, data, NamePos + 2, chars.Length);
			RecordData = data;
		}
		#endregion

		#region Fields
		/// <summary>
		/// The name of the sheet. Setting it writes the new name in the data of the record.
		/// </summary>
		internal string SheetName
		{
			get { return FSheetName; }
			set
			{
				FSheetName = value ?? string.Empty;
				BuildData(StreamPosition, RetryNoSubject);
			}
		}

		/// <summary>
		/// The name of the sheet (SheetName), the key the sheet name index (EntryThisSym) keeps it under.
		/// </summary>
		internal string Key
		{
			get { return SheetName; }
		}

		/// <summary>
		/// The name of the sheet: the same as SheetName, under the name the sheet list indexes it by.
		/// </summary>
		internal string p9cba288dbe00460eb37496d83aadb4dd
		{
			get { return SheetName; }
		}

		/// <summary>
		/// The options of the sheet: the visibility in bits 0 and 1 (1 hidden, 2 very hidden), the kind of sheet in the
		/// second byte. Setting them keeps the stream position and the name.
		/// </summary>
		internal int RetryNoSubject
		{
			get { return GenericEnum(OptionsPos); }
			set { BuildData(StreamPosition, value); }
		}

		/// <summary>
		/// The first byte of the options, which holds the visibility.
		/// </summary>
		internal byte NegotiateProxy
		{
			get { return RecordData[OptionsPos]; }
			set { RecordData[OptionsPos] = value; }
		}

		/// <summary>
		/// The position of the stream of the sheet (its BOF record) in the workbook stream, set before the file is
		/// written.
		/// </summary>
		internal long StreamPosition
		{
			get { return TryPeekAnyOf(0); }
			set { BitConverter.GetBytes(unchecked((uint)value)).CopyTo(RecordData, 0); }
		}

		/// <summary>
		/// The position of the stream of the sheet, where the loaders seek to read the sheet.
		/// </summary>
		internal long GetCartById()
		{
			return StreamPosition;
		}
		#endregion
	}
}
