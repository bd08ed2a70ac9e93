/*
 * Reads a list from a record and its continuations: a two-byte count, then that many entries of
 * TCellRangeRecord.RecordSize bytes, each decoded by PackerEncoding.Split1 and passed to
 * TMergedCellList.ClearExpired.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class LogWriterUtils: BsonUtils
	{
		internal LogWriterUtils(int stringCount, byte[] state, TContinueRecord enumClass):base(stringCount, state, enumClass)
		{}
		internal void OnDragLeave(TXlsRecord from, TMergedCellList w)
		{
			int sourceIndex = 0;
			TXlsRecord tempIt1 = from;
			byte[] headBytes = new byte[2];
			// The same iterator and offset carry on into the loop, so entries are read straight
			// after the count, crossing continuations if needed.
			TContinuedRecordData.ReadAll(ref tempIt1, ref sourceIndex, headBytes);
			byte[] data = new byte[TCellRangeRecord.RecordSize];

			// A count of zero reads nothing further and leaves the list untouched.
			for (int i = 0; i < BitConverter.ToUInt16(headBytes, 0); i++)
			{
				PackerEncoding d = new PackerEncoding();
				TContinuedRecordData.ReadAll(ref tempIt1, ref sourceIndex, data);
				d.Split1(data, false);
				w.ClearExpired(d);
			}			
		}
	}
}
