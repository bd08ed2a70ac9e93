/*
 * Reads and writes length-prefixed strings stored in byte arrays. A string has a 1- or 2-byte
 * character count (or a count given by the caller), an option byte, an optional 2-byte count of
 * 4-byte entries, an optional 4-byte extra length, then the characters at 1 or 2 bytes each. Some
 * methods only measure that layout, others decode it from one array or across chained HexFixture
 * records, and others write characters as single bytes. With a non-null Encoding the option byte
 * is skipped and the bytes are decoded directly.
 */
using System;
using System.Text;

using FlexCel.Core;

namespace FlexCel.XlsAdapter;

internal static class DoubleClass
{
	/// <summary>
	/// Returns the total bytes the string takes from i; with hasUncStdin the count is tabSize and
	/// no count bytes are read.
	/// </summary>
	internal static long GetNoneIntent(bool hasBackup, byte[] docInfo, int i, bool hasUncStdin, long tabSize)
	{
		int num = i;
		long num2 = 0L;
		if (hasUncStdin)
		{
			num2 = tabSize;
		}
		else if (hasBackup)
		{
			num2 = FlexCel.Core.ChildDto.GetAndSet(docInfo, num);
			num += 2;
		}
		else
		{
			num2 = docInfo[num];
			num++;
		}
		byte b = docInfo[num];
		num++;
		// Bit 0 of the option byte picks the width: 0 means one byte per character, 1 means two.
		byte b2 = (byte)(b & 1);
		long num3 = 0L;
		if ((b & 8) == 8)
		{
			num3 = FlexCel.Core.ChildDto.GetAndSet(docInfo, num);
			num += 2;
		}
		long num4 = 0L;
		if ((b & 4) == 4)
		{
			num4 = FlexCel.Core.ChildDto.TestCredential(docInfo, num);
			num += 4;
		}
		// A 2-byte count of 5, option byte 1 and no extras gives 3 header bytes plus 5 << 1 = 10,
		// so 13.
		return num - i + (num2 << b2) + num3 * 4 + num4;
	}

	/// <summary>
	/// Returns false at the first character above 255; bytes for earlier characters are already
	/// written by then.
	/// </summary>
	internal static bool TestAbs(string s, byte[] strBytes0, int pos0)
	{
		for (int i = 0; i < s.Length; i++)
		{
			if (s[i] > 255)
			{
				return false;
			}
			strBytes0[i + pos0] = (byte)s[i];
		}
		return true;
	}

	/// <summary>
	/// Pos0 in byte[].
	/// </summary>
	internal static bool EmitDispose(string s, byte[] strBytes0, int pos0)
	{
		bool result = true;
		for (int i = 0; i < s.Length; i++)
		{
			if (s[i] > 255)
			{
				// A character that does not fit in one byte is written as 63, the code of '?', and
				// the method goes on.
				strBytes0[i + pos0] = 63;
				result = false;
				continue;
			}
			strBytes0[i + pos0] = (byte)s[i];
		}
		return result;
	}

	internal static bool TicksPerUnit(string s)
	{
		for (int i = 0; i < s.Length; i++)
		{
			if (s[i] > 255)
			{
				return true;
			}
		}
		return false;
	}

	internal static string GetStream(byte[] str0, int pos, int strLen)
	{
		// The length is cut so that reading stops at the end of the array.
		if (strLen + pos > str0.Length)
		{
			strLen = str0.Length - pos;
		}
		StringBuilder stringBuilder = new StringBuilder(strLen);
		stringBuilder.Length = strLen;
		for (int i = 0; i < strLen; i++)
		{
			stringBuilder[i] = (char)str0[i + pos];
		}
		return stringBuilder.ToString();
	}

	internal static void CountOfOneItem(bool isBigger, byte[] docInfo, int i, bool isCustom, long strLen0, out string s, out long bytesRead)
	{
		int num = i;
		long num2 = 0L;
		if (isCustom)
		{
			num2 = strLen0;
		}
		else if (isBigger)
		{
			num2 = FlexCel.Core.ChildDto.GetAndSet(docInfo, num);
			num += 2;
		}
		else
		{
			num2 = docInfo[num];
			num++;
		}
		// When the option byte would lie past the array, an empty string is returned with only the
		// count bytes read.
		if (num >= docInfo.Length)
		{
			s = "";
			bytesRead = num - i;
			return;
		}
		byte b = docInfo[num];
		num++;
		byte b2 = (byte)(b & 1);
		long num3 = 0L;
		if ((b & 8) == 8 && docInfo.Length > num + 1)
		{
			num3 = FlexCel.Core.ChildDto.GetAndSet(docInfo, num);
			num += 2;
		}
		long num4 = 0L;
		if ((b & 4) == 4 && docInfo.Length > num + 1)
		{
			num4 = FlexCel.Core.ChildDto.TestCredential(docInfo, num);
			num += 4;
		}
		// bytesRead counts the extra trailing data too, while s holds only the characters.
		bytesRead = num - i + (num2 << b2) + num3 * 4 + num4;
		if (b2 == 0)
		{
			s = GetStream(docInfo, num, (int)num2);
		}
		else
		{
			s = Encoding.Unicode.GetString(docInfo, num, (int)num2 * 2);
		}
	}

	/// <summary>
	/// Appends characters to sb until it holds left characters, following sst.EntryGoto when a
	/// record runs out; each record's option byte decides whether its part is read as one or two
	/// bytes per character.
	/// </summary>
	internal static void OneInOneOut(ref HexFixture? sst, ref int pos, StringBuilder sb, byte initialState, ref byte initialState2, int left)
	{
		byte b = initialState;
        while (true)
		{
			byte b2 = b;
            int num = checked(sst.IsMain - pos);
			if (num < 0)
			{
				XlsMessages.ThrowException(XlsErr.ErrReadingRecord);
			}
			if (num == 0 && left > 0)
			{
				// A continued record starts with its own option byte, so reading resumes at offset
				// 1.
				pos = 1;
				if (sst.EntryGoto == null)
				{
					XlsMessages.ThrowException(XlsErr.ErrReadingRecord);
				}
				sst = sst.EntryGoto;
				b2 = sst.GrfStateBits[0];
				// initialState2 gets bit 0 set when any later part is two bytes wide.
				if ((b2 & 1) == 1 && (initialState2 & 1) == 0)
				{
					initialState2 = (byte)(initialState | 1);
				}
			}
            num = checked(sst.IsMain - pos);
            int num2 = 0;
			int num3 = 0;
			if ((b2 & 1) == 0)
			{
				num3 = 1;
			}
			else
			{
				num3 = 2;
			}
			// Bytes still needed: characters missing from sb times the current width, so 4 missing
			// two-byte characters need 8 bytes.
			num2 = (left - sb.Length) * num3;
			int num4 = 0;
			num4 = ((num2 <= num) ? num2 : num);
			if ((b2 & 1) == 0)
			{
				sb.Append(GetStream(sst.GrfStateBits, pos, num4));
			}
			else
			{
				sb.Append(Encoding.Unicode.GetString(sst.GrfStateBits, pos, num4));
			}
			pos += num4;
			// The loop ends once the rest fits in the current record; otherwise it takes the whole
			// record and goes on.
			if (num2 <= num)
			{
				break;
			}
			b = b2;
        }
	}

	internal static string GetScopeUri(bool isBigger, byte[] contextB, int i, Encoding inputEncoding)
	{
		if (inputEncoding == null)
		{
			CountOfOneItem(isBigger, contextB, i, isCustom: false, 0L, out string s, out var _);
			return s;
		}
		int len;
		int num;
		if (isBigger)
		{
			len = FlexCel.Core.ChildDto.GetAndSet(contextB, i);
			num = i + 2;
		}
		else
		{
			len = contextB[i];
			num = i + 1;
		}
		// With an encoding given there is no option byte: the count is followed right away by len
		// bytes of text.
		return inputEncoding.GetString(contextB, num, len);
	}

	internal static string ConvertAlias(bool isBigger, byte[] Text, int overhead, int strLen0, Encoding inputEncoding)
	{
		if (inputEncoding == null)
		{
			CountOfOneItem(isBigger, Text, overhead, isCustom: true, strLen0, out string s, out var _);
			return s;
		}
		// With an encoding given, strLen0 is taken as the byte count to decode from overhead.
		return inputEncoding.GetString(Text, overhead, strLen0);
	}

	/// <summary>
	///  Copies the header of a byte array and writes again the string that follows it, read with the given encoding.
	/// </summary>
	internal static byte[] ExecuteCommand(bool isBigger, byte[] listToAdd, int multibyteCheckLength, Encoding inputEncoding)
	{
		return StatusMessage2(isBigger, listToAdd, multibyteCheckLength, multibyteCheckLength, inputEncoding);
	}

	/// <summary>
	/// The first filterSpaces bytes are copied unchanged; the string read at i is written after
	/// them through QnAMakerResult, so the result can be longer or shorter than contextB.
	/// </summary>
	internal static byte[] StatusMessage2(bool isBigger, byte[] contextB, int filterSpaces, int i, Encoding inputEncoding)
	{
		// An empty array is returned itself, not copied.
		if (contextB.Length == 0)
		{
			return contextB;
		}
		string scopeUri = GetScopeUri(isBigger, contextB, i, inputEncoding);
		QnAMakerResult item = new QnAMakerResult(Attendee.DumpResponse, scopeUri, null, false);
		byte[] array = new byte[filterSpaces + item.SpecAbsTests()];
		Array.Copy(contextB, 0, array, 0, filterSpaces);
		item.TestNaN(array, filterSpaces);

        return array;
	}
}
