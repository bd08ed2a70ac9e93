/*
 * Bounds-checked helpers for record reading and writing: one adjusts a 16-bit counter stored in a
 * byte array, one advances a position within a length, and one copies a run of bytes that may span
 * a chain of HexFixture records. Errors are raised through XlsMessages with 1-based numbers.
 */
using System;

using FlexCel.Core;

namespace FlexCel.XlsAdapter;
internal static class BaseEntity
{
	internal static void CreateCallback(byte[] bytes, int index, int n, int maximum, XlsErr error)
	{
		// The value at index is read with GetAndSet, moved by n, checked against 0..maximum and
		// written back with PopLast as a ushort.
		int num = FlexCel.Core.ChildDto.GetAndSet(bytes, index) + n;
		if (num < 0 || num > maximum)
		{
			XlsMessages.ThrowException(error, num + 1, maximum + 1);
		}
		FlexCel.Core.ChildDto.PopLast(bytes, index, (ushort)num);
	}

	internal static void Create2(ref int pos, int x, int length, XlsErr error)
	{
		// The sum is done in long so a large x cannot wrap around past the range check.
		long num = (long)pos + (long)x;
		if (num < 0 || num > length)
		{
			XlsMessages.ThrowException(error, num + 1, length + 1);
		}
		pos = (int)num;
	}

	/// <summary>
	/// Copies len bytes from sst.GrfStateBits starting at pos into Bytes at destPos, moving to
	/// sst.EntryGoto each time the current record's IsMain bytes are used up; on return sst and pos
	/// point just past the data read. A null Bytes only advances the position.
	/// </summary>
	internal static void CreateWindow(ref HexFixture? sst, ref int pos, byte[] Bytes, int destPos, int len, DestValue progress = null)
	{
		int num = destPos;
		int num2 = 0;
		do
		{
			num2 = checked(sst!.IsMain - pos);
			if (num2 < 0)
			{
				XlsMessages.ThrowException(XlsErr.ErrReadingRecord);
			}
			if (num2 == 0 && len > 0)
			{
				pos = 0;
				ushort httpErrorMask = sst.HttpErrorMask;
				sst = sst.EntryGoto;
				// When the chain ends, progress may supply the next record, which must carry the
				// same HttpErrorMask as the one just finished.
				if (sst == null && progress != null)
				{
					sst = progress.OnCodeChanged();
					if (sst == null || httpErrorMask != sst.HttpErrorMask)
					{
						XlsMessages.ThrowException(XlsErr.ErrReadingRecord);
					}
					if (sst.HttpErrorMask == 2150)
					{
						pos = 14;
					}
				}
				if (sst == null)
				{
					XlsMessages.ThrowException(XlsErr.ErrReadingRecord);
				}
			}
			num2 = checked(sst!.IsMain - pos);
			int num3 = Math.Min(len, num2);
			if (Bytes != null)
			{
				Array.Copy(sst.GrfStateBits, pos, Bytes, num, num3);
			}
			pos += num3;
			num += num3;
			len -= num3;
		}
		while (len > 0);
	}

	/// <summary>
	/// Fills the whole of IdRange, so its length sets how many bytes are read.
	/// </summary>
	internal static void ToXmlDocument(ref HexFixture assets, ref int pos, byte[] IdRange)
	{
		CreateWindow(ref assets, ref pos, IdRange, 0, IdRange.Length);
	}
}
