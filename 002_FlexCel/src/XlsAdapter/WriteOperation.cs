using System;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The PLS record (77): the printer settings of a sheet, as the printer driver keeps them. It is kept as it was read and written back as it is.
	/// </summary>
	internal class WriteOperation : TXlsRecord
	{
		internal WriteOperation(int recordId, byte[] data, TContinueRecord continuation) : base(recordId, data, continuation)
		{
		}

		/// <summary>
		/// The record for the printer settings read from an xlsx file (its printerSettings part): the
		/// bytes as they are, the first 8224 in the record and the rest in CONTINUE records (60) of at
		/// most 8224 bytes each, as an xls file keeps a record that does not fit.
		/// </summary>
		internal static WriteOperation ClearTake(byte[] data)
		{
			const int MaxDataSize = 8224;
			const int PlsId = 77;
			const int ContinueId = 60;

			TContinueRecord first = null;
			TContinueRecord last = null;
			for (int start = MaxDataSize; start < data.Length; start += MaxDataSize)
			{
				byte[] part = new byte[Math.Min(MaxDataSize, data.Length - start)];
				Array.Copy(data, start, part, 0, part.Length);
				TContinueRecord next = new TContinueRecord(ContinueId, part, null);
				if (last == null) first = next; else last.MinusEq(next);
				last = next;
			}

			byte[] head = data;
			if (data.Length > MaxDataSize)
			{
				head = new byte[MaxDataSize];
				Array.Copy(data, 0, head, 0, MaxDataSize);
			}
			return new WriteOperation(PlsId, head, first);
		}
	}
}
