/*
 * Reads and writes strings in the binary record layout. Each string has a length (one or two
 * bytes, or supplied by the caller), then an option byte. Bit 0 of that byte selects two-byte
 * characters, bit 3 adds a rich-run count and bit 2 adds an extended-data length. FromGammaValue
 * and GetSession parse this header to get the string's total byte size, and GetSession also
 * decodes the text. TestAndNoArgs gathers characters that continue into following records, and
 * PostAsForm re-serializes a string through TXlsString.
 */
using System;
using System.Text;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Reads and writes strings stored in binary records.
	/// </summary>
    /// <preliminary/>
    static class TRecordStrings
	{
        /// <summary>
        /// Bit masks tested against the option byte that follows the length.
        /// </summary>
        private const byte HighByteFlag = 1;
        private const byte ExtStringFlag = 4;
        private const byte RichStringFlag = 8;

		// ----------------------------------------------------------------- 
        internal static long FromGammaValue(bool twoByteLength, byte[] item, int ipos, bool lengthKnown, long knownLength)
		{
            int pos = ipos;
            long dataLength = 0;
            if (lengthKnown)
                dataLength = knownLength;
            else if (twoByteLength)
            {
                dataLength = FlexCel.Core.ByteArrayConverter.GetUInt16(item, pos);
                pos = checked(pos + 2);
            }
            else
            {
                dataLength = (ushort)item[pos];
                pos = checked(pos + 1);
            }

            byte flag = item[pos];
            pos = checked(pos + 1);
            
            byte isDouble = checked((byte)(flag & HighByteFlag));
            
            long richRuns = 0;
            if ((flag & RichStringFlag) == RichStringFlag)
            {
                richRuns = FlexCel.Core.ByteArrayConverter.GetUInt16(item, pos);
                pos = checked(pos + 2);
            }

            long extLength = 0;
            if ((flag & ExtStringFlag) == ExtStringFlag)
            {
                extLength = FlexCel.Core.ByteArrayConverter.GetUInt32(item, pos);
                pos = checked(pos + 4);
            }
            
            // Total size is header bytes, plus characters shifted left by isDouble (doubled for
            // two-byte text), plus 4 bytes per rich run, plus the extended length. For example, a
            // one-byte length of 5 with flag 0x09 and 2 runs gives 4 + 10 + 8 = 22.
            return checked((long)pos - (long)ipos + (dataLength << isDouble) + richRuns * 4 + extLength);
        }

        /// <summary>
        /// Writes each character as one byte, and returns false at the first one above 255 with the
        /// earlier bytes already written.
        /// </summary>
        internal static bool AddOrReplace(string s, byte[] data, int pos)
		{
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] <= 255)
				{
					data[checked(i + pos)] = (byte)s[i];
				}
				else
				{
					return false;
				}
			}

			return true;
		}
		// ----------------------------------------------------------------- 
        internal static bool Deploy(string s, byte[] data, int pos)
		{
			// Unlike AddOrReplace, this writes '?' for characters above 255 and keeps going, so
			// the whole string is always written.
			bool settingsOK = true;
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] <= 255)
				{
					data[checked(i + pos)] = (byte)s[i];
				}
				else
				{
					data[checked(i + pos)] = (byte)'?';
					settingsOK = false;
				}
			}
			return settingsOK;
		}
		// ----------------------------------------------------------------- 
        internal static bool ReadEvents(string s)
		{
			for (int i = 0; i < s.Length; i++)
			{
				// True when any character cannot be stored as a single byte.
				if (s[i] > 255) return true;
			}
			return false;
		}
		// ----------------------------------------------------------------- 
        internal static string HttpsRequest(byte[] fData, int fpos, int len)
		{
			// The length is cut to the end of the array; each byte becomes the char with the same
			// code.
			if (checked(len + fpos) > fData.Length) len = checked((int)(fData.Length - fpos));
			StringBuilder ret = new StringBuilder(len);
			ret.Length = len;
            
            for (int i = 0; i < len; i++)
                ret[i] = (char)fData[checked(i + fpos)];
            return ret.ToString();
        }
		// ----------------------------------------------------------------- 
        internal static void GetSession(bool nullTerminated, byte[] strData, int ipos, bool lengthKnown, long knownLength, out string str,out long lastlen)
		{
            int pos = ipos;
            long len = 0;
            if (lengthKnown)
                len = knownLength;
			else if (nullTerminated)
			{
				len = FlexCel.Core.ByteArrayConverter.GetUInt16(strData, pos);
				pos = checked(pos + 2);
			}
			else
			{
                len = checked(strData[pos]);
				pos = checked(pos + 1);
			}

			// If the header runs past the data, the result is an empty string, and lastlen counts
			// only the length bytes read.
			if (pos >= strData.Length) 
			{
                str = "";
                lastlen = checked(pos - ipos);
                return;
			}

            byte flag = (byte)strData[pos];
			pos = checked(pos + 1);

            byte isDouble = checked((byte)(flag & HighByteFlag));
			
			long indexsize = 0;
			// The rich-run count is read only when at least two bytes remain after the option
			// byte.
			if ((flag & RichStringFlag) == RichStringFlag && strData.Length > checked(pos + 1)) 
			{
				indexsize = FlexCel.Core.ByteArrayConverter.GetUInt16(strData,pos);
				pos = checked(pos + 2);
			}

			long offset = 0;
			if ((flag & ExtStringFlag) == ExtStringFlag && strData.Length > checked(pos + 1))
			{
                offset = FlexCel.Core.ByteArrayConverter.GetUInt32(strData, pos);
				pos = checked(pos + 4);
			}

            // Same size formula as FromGammaValue, so callers can step past the string.
            lastlen = checked(pos - ipos + ((len << isDouble) + indexsize * 4 + offset));
            
			if (isDouble == 0)
			{
                str = HttpsRequest(strData, pos, checked((int)len));
				return;
			}
            
			// Two-byte text is decoded as UTF-16 little-endian over len * 2 bytes.
			str = Encoding.Unicode.GetString(strData, pos, checked((int)len * 2));
			return;
		}
		// ------------------------------------------------------------
        internal static void TestAndNoArgs(ref TXlsRecord record, ref int recordPos, StringBuilder sb, byte optionFlags, ref byte newOptionFlags, int charCount)
		{
			// charCount is the target length of sb, not the number of new characters, so a partly
			// filled sb is continued.
			byte flag1 = optionFlags;
			while (true)
			{
				byte flag = flag1;

				int avail = checked(record.OwnDataSize - recordPos);
				if (avail < 0) XlsMessages.ThrowException(XlsErr.ErrReadingRecord);

				if (avail == 0 && charCount > 0)
				{
					// Each continuation record starts with its own option byte, so reading resumes
					// at 1, and the character width may change between records.
					recordPos = 1;

					if (record.NextContinue == null) XlsMessages.ThrowException(XlsErr.ErrReadingRecord);
					record = record.NextContinue;
					flag = record.RecordData[0];
					if ((flag & HighByteFlag) == HighByteFlag && (newOptionFlags & HighByteFlag) == 0)
					{
						// Tells the caller that some part of the string arrived as two-byte
						// characters.
						newOptionFlags = checked((byte)(optionFlags | HighByteFlag));
					}
				}

				avail = checked(record.OwnDataSize - recordPos);

				int charsInBuffer = 0;
				int charSize = 0;
				if ((flag & HighByteFlag) == 0) charSize = 1; else charSize = 2;

				// Gives the bytes still needed at the current width, e.g. 10 characters total with
				// 4 in sb at two bytes each needs 12.
				charsInBuffer = checked((charCount - sb.Length) * charSize);

				int toCopy = 0;
				if (charsInBuffer <= avail) toCopy = charsInBuffer; else toCopy = avail;

				if ((flag & HighByteFlag) == 0) 
					sb.Append(HttpsRequest(record.RecordData, recordPos, toCopy));
				else
                    sb.Append(Encoding.Unicode.GetString(record.RecordData, recordPos, toCopy));

				recordPos = checked(recordPos + toCopy);

				// Stops once the remaining characters fit in this record; otherwise the next
				// record starts from the width just used.
				if (charsInBuffer <= avail) break;
				flag1 = flag;
			}
		}
		// ------------------------------------------------------------
        internal static string NullSafeEquals(bool twoByteLength, byte[] data, int ipos, Encoding encoding)
		{
			int dataLength;
			int pos;
			if (encoding == null)
			{
                // Without an encoding, the data has the option byte layout; with one, the length
                // is followed directly by raw bytes.
                GetSession(twoByteLength, data, ipos, false, 0, out string strData, out long strLength);
                return strData;
			}

			if (twoByteLength)
			{
                dataLength = FlexCel.Core.ByteArrayConverter.GetUInt16(data, ipos);
				pos = checked(ipos + 2);
			}
			else
			{
                dataLength = checked(data[ipos]);
				pos = checked(ipos + 1);
			}

            return encoding.GetString(data, pos, dataLength);
		}
		// ------------------------------------------------------------
        internal static string IsSwitchMode(bool twoByteLength, byte[] data, int ipos, int length, Encoding encoding)
		{
			if (encoding == null)
			{
                // The caller supplies the length, so no length prefix is read, and an encoding
                // decodes straight from ipos.
                GetSession(twoByteLength, data, ipos, true, length, out string strData, out long strLength);
                return strData;
			}

            return encoding.GetString(data, ipos, length);
		}
		// ------------------------------------------------------------
        internal static byte[] IsLiteralMatch(bool twoByteLength, byte[] data, int ipos, Encoding encoding)
		{
            // Passes the string position as the header length, so every byte before the string is
            // kept as the header.
            return PostAsForm(twoByteLength, data, ipos, ipos, encoding);
		}
		// ------------------------------------------------------------
        internal static byte[] PostAsForm(bool twoByteLength, byte[] data, int headerLength, int stringPos, Encoding encoding)
		{
			// Empty data is returned as is.
			if (data.Length <= 0) return data;

            string input = NullSafeEquals(twoByteLength, data, stringPos, encoding);

            TXlsString ow = new TXlsString(TStringLengthType.TwoBytes, input, (FlexCel.Core.TRTFRun[])null, false);
			// The result holds the copied header followed by the string rewritten by TXlsString
			// with a two-byte length, sized by OpenReadAsync and written by BuildKey.
			byte[] result = new byte[checked(headerLength + ow.OpenReadAsync())];
			Array.Copy(data, 0, result, 0, headerLength);
            ow.BuildKey(result, headerLength);
            return result;
		}
	}
}
