/*
 * Validates offsets into record buffers and reads byte runs that may continue across chained
 * continuation records. ShiftIndex and AdvancePosition check a moved value against a maximum and
 * throw the given error. ReadData copies from the current record, then follows NextContinue, or
 * asks the loader through SendNull when that is null. It updates record and recordPos by reference
 * so the caller resumes exactly where reading stopped.
 */
using System;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Checks offsets and copies data that may span continued records.
	/// </summary>
	/// <preliminary/>
	static class TContinuedRecordData
	{
        internal static void ShiftIndex(byte[] value, int pos, int offset, int maxValue, XlsErr indexerrormessage)
		{
            // Adds offset to the 16-bit unsigned index stored at pos, e.g. 10 with offset -3 gives
            // 7; the error reports 1-based values.
            int indexvalue = checked(FlexCel.Core.ByteArrayConverter.GetUInt16(value, pos) + offset);
			if (indexvalue < 0 || indexvalue > maxValue) 
				XlsMessages.ThrowException(indexerrormessage, checked(indexvalue + 1), checked(maxValue + 1));
			FlexCel.Core.ByteArrayConverter.SetUInt16(value, pos, checked((ushort)indexvalue));
		}

        internal static void AdvancePosition(ref int position, int count, int maxPosition, XlsErr errorMessage)
		{
			long used = checked(position + count);
			if (used < 0 || used > maxPosition) 
				XlsMessages.ThrowException(errorMessage, checked(used + 1), checked(maxPosition + 1));
			position = checked((int)used);
		}

        internal static void ReadData(ref TXlsRecord record, ref int recordPos, byte[] dest, int destPos, int count, TRecordLoader tableIndex)
		{
			int ipos = destPos;

			int avail = 0;

			while (true)
			{
				// Example: with 5 bytes left and count 8, the loop copies 5, moves to the next
				// record, copies 3 and leaves recordPos at 3.
				avail = checked(record.OwnDataSize - recordPos);

				if (avail < 0) XlsMessages.ThrowException(XlsErr.ErrReadingRecord);

				if (avail == 0 && count > 0)
				{
					recordPos = 0;
					int currPOD = record.OriginalAsset;

					record = record.NextContinue;
					if (record == null && tableIndex != null)
					{
						record = tableIndex.SendNull();
						// A record supplied by the loader must carry the same OriginalAsset as the
						// one it continues.
						if (record == null || currPOD != record.OriginalAsset) XlsMessages.ThrowException(XlsErr.ErrReadingRecord);

						// For OriginalAsset 2150, reading resumes at byte 14 instead of 0.
						if (record.OriginalAsset == 2150)
                            recordPos = 14;
					}

					if (record == null) XlsMessages.ThrowException(XlsErr.ErrReadingRecord);
				}

				avail = checked(record.OwnDataSize - recordPos);
				int toCopy = Math.Min(count, avail);

				// A null dest skips the bytes while still advancing both positions.
				if (dest != null)
                    Array.Copy(record.RecordData, recordPos, dest, ipos, toCopy);

				recordPos = checked(recordPos + toCopy);
				ipos = checked(ipos + toCopy);

				count = checked(count - toCopy);
				// A count of zero copies nothing and exits after one pass without moving to
				// another record.
				if (count <= 0) break;
			}
		}

        internal static void ReadAll(ref TXlsRecord record, ref int recordPos, byte[] dest)
		{
			ReadData(ref record, ref recordPos, dest, 0, dest.Length, null);
		}
	}
}
