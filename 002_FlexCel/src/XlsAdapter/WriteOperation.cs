using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The PLS record (77): the printer settings of a sheet, as the printer driver keeps them. A record read from a file is kept as it was read and written back as it is.
	/// </summary>
	internal class WriteOperation : LinearBase
	{
		internal WriteOperation(int recordId, byte[] data, EnumClass continuation) : base(recordId, data, continuation)
		{
		}

		/// <summary>
		/// The record for printer settings read from an xlsx printerSettings part, given as record data (the two
		/// reserved bytes, then the settings). Data past the 8224 bytes a record holds goes to CONTINUE records (60)
		/// chained after it, in order.
		/// </summary>
		internal static WriteOperation ClearTake(byte[] data)
		{
			const int ChunkSize = 8224;
			EnumClass continuation = null;
			int last = data.Length <= ChunkSize ? 0 : ((data.Length - 1) / ChunkSize) * ChunkSize;
			for (int start = last; start > 0; start -= ChunkSize)
			{
				byte[] part = new byte[Math.Min(ChunkSize, data.Length - start)];
				Array.Copy(data, start, part, 0, part.Length);
				continuation = new EnumClass(60, part, continuation);
			}

			byte[] first = data;
			if (data.Length > ChunkSize)
			{
				first = new byte[ChunkSize];
				Array.Copy(data, 0, first, 0, ChunkSize);
			}
			return new WriteOperation(77, first, continuation);
		}
	}
}
