using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A record of an xls stream kept as its id and raw data, with the continuation records that follow it
	/// (NextContinue). The typed records derive from it and read or change their fields in RecordData.
	/// </summary>
	internal class TXlsRecord : TBaseRecord
	{
		#region Variables
		/// <summary>
		/// The record id, written in the record header.
		/// </summary>
		internal int OriginalAsset;

		/// <summary>
		/// The record data, without the 4 header bytes. It can be null for a record with no data.
		/// </summary>
		internal byte[] RecordData;

		/// <summary>
		/// The first continuation record, or null. Each continuation links to the next one.
		/// </summary>
		internal TContinueRecord NextContinue;
		#endregion

		#region Constructors
		internal TXlsRecord(int id, byte[] data, TContinueRecord continuation)
		{
			OriginalAsset = id;
			RecordData = data;
			NextContinue = continuation;
		}
		#endregion

		#region Data access
		/// <summary>
		/// Size of the data of this record alone, without header or continuations.
		/// </summary>
		internal int OwnDataSize
		{
			get { return RecordData == null ? 0 : RecordData.Length; }
		}

		/// <summary>
		/// The same size of the data of this record alone, under the name the string reader reads
		/// when it checks that a record ends right after an empty string's length (a label of 8
		/// bytes with no option byte).
		/// </summary>
		internal int ReferenceDepth
		{
			get { return OwnDataSize; }
		}

		/// <summary>
		/// The record id.
		/// </summary>
		internal override int RecordId
		{
			get { return OriginalAsset; }
		}

		/// <summary>
		/// Reads the unsigned 16-bit value at pos.
		/// </summary>
		internal int GenericEnum(int pos)
		{
			return BitConverter.ToUInt16(RecordData, pos);
		}

		/// <summary>
		/// Reads the unsigned 32-bit value at pos.
		/// </summary>
		internal long TryPeekAnyOf(int pos)
		{
			return BitConverter.ToUInt32(RecordData, pos);
		}

		/// <summary>
		/// Writes the low 16 bits of value at pos, low byte first.
		/// </summary>
		internal void IsTable(int pos, int value)
		{
			RecordData[pos] = (byte)value;
			RecordData[pos + 1] = (byte)(value >> 8);
		}

		/// <summary>
		/// The record data (RecordData), under the name the records of SimpleMessage.cs,
		/// StructureDefinition.cs and AndChainFilter.cs read and replace it by.
		/// </summary>
		internal byte[] Vbpoff
		{
			get { return RecordData; }
			set { RecordData = value; }
		}

		/// <summary>
		/// Reads the unsigned 16-bit value at pos (as GenericEnum), under the name the records of
		/// DateTimeHelper.cs and SimpleMessage.cs call.
		/// </summary>
		internal int Replace1(int pos)
		{
			return GenericEnum(pos);
		}

		/// <summary>
		/// Reads the 16-bit value at pos as signed, so 0xFFFF gives -1 (chart positions and layout
		/// modes of Model9.cs, MapperRegistry.cs, MyArray.cs and XlsAdapterEnums.cs).
		/// </summary>
		internal int CalculateSizes(int pos)
		{
			return (short)GenericEnum(pos);
		}

		/// <summary>
		/// Writes the low 16 bits of value at pos (as IsTable), under the name the records of
		/// DateTimeHelper.cs and StructureDefinition.cs call.
		/// </summary>
		internal void ArrayLong(int pos, int value)
		{
			IsTable(pos, value);
		}

		/// <summary>
		/// Writes the low 32 bits of value at pos, low byte first: the write that TryPeekAnyOf reads
		/// back (TRecalcIdRecord.cs, PrintOptions.cs, SQLiteDelegate.cs, TPaletteRecord.cs).
		/// </summary>
		internal void NameEndsWith(int pos, long value)
		{
			FlexCel.Core.ByteArrayConverter.SetUInt32(RecordData, pos, value);
		}
		#endregion

		#region Copy and save
		/// <summary>
		/// The copy gets its own data array and its own continuation records.
		/// </summary>
		protected override TBaseRecord DoCopy(TCopyContext copyFrom)
		{
			TXlsRecord Result = (TXlsRecord)MemberwiseClone();
			if (RecordData != null) Result.RecordData = (byte[])RecordData.Clone();
			Result.NextContinue = (TContinueRecord)CopyOrNull(NextContinue, copyFrom);
			return Result;
		}

		/// <summary>
		/// Writes the header and the data, then the continuation records. The header gives the length of this
		/// record's own data (a SUPBOOK record counts the EXTERNNAME records after it in its TotalDataSize).
		/// </summary>
		internal override void SaveToStream(IXlsStreamWriter writer, TSaveData data, int id)
		{
			int len = OwnDataSize;
			writer.MakeVariable((ushort)OriginalAsset, (ushort)len);
			if (len > 0) writer.ResetVisited(RecordData, 0, len);
			if (NextContinue != null) NextContinue.SaveToStream(writer, data, id);
		}

		/// <summary>
		/// Size of the data of this record and of the continuation records after it: the escher readers
		/// (NullTarget) read a drawing up to it, moving into the continuations as they go.
		/// </summary>
		internal override int TotalDataSize()
		{
			return checked(OwnDataSize + (NextContinue == null ? 0 : NextContinue.TotalDataSize()));
		}

		/// <summary>
		/// Bytes this record takes in the stream: header, data and every continuation record.
		/// </summary>
		internal override int TotalStreamSize()
		{
			int Result = 4 + OwnDataSize;
			if (NextContinue != null) Result += NextContinue.TotalStreamSize();
			return Result;
		}
		#endregion
	}
}
