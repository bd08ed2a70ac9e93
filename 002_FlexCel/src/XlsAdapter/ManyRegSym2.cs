/*
 * Reads and rewrites fields of a byte record held in DirtyBaseText. Byte 12 holds three flag bits,
 * and bytes 13 to 15 hold single-byte values. A 16-bit character count at offset 16 is followed by
 * that many UTF-16 characters from offset 18, and any bytes after them form a trailing block.
 * SmtpServer gives the name, using ThingTwo when the flag and byte 14 allow it, and its setter
 * rebuilds the buffer around a new name.
 */
using System;
using System.Text;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class ManyRegSym2 : OAuthToken
    {
        internal ManyRegSym2(int BoolValue, byte[] IsVariadic, DebuggerObject IntoKeyword)
            : base(BoolValue, IsVariadic, IntoKeyword)
        {
        }

        internal Boolean DisplayTime { get { return (DirtyBaseText[12] & 1) != 0; } }
        internal Boolean CheckedToken { get { return (DirtyBaseText[12] & 2) != 0; } }
        internal Boolean UrlData { get { return (DirtyBaseText[12] & 4) != 0; } }

        internal byte QueryUrl { get { return DirtyBaseText[13]; } }

        internal byte RawJson { get { return DirtyBaseText[14]; } }

        /// <summary>
        /// Example: a count of 5 puts the name at bytes 18 to 27, so the trailer starts at 28;
        /// returns null when no bytes follow or when there are 7000 or more.
        /// </summary>
        internal byte[] MyName
        {
            get
            {
                int TotalLength = GetThisValue(16) * 2;

                int StartHeader = 18 + TotalLength;
                if (StartHeader < DirtyBaseText.Length)
                {
                    int tmpLength = DirtyBaseText.Length - StartHeader;
                    if (tmpLength < 7000)
                    {
                        byte[] Result = new byte[tmpLength];
                        Array.Copy(DirtyBaseText, StartHeader, Result, 0, Result.Length);
                        return Result;
                    }
                }

                return null;
            }
        }

        internal String SmtpServer
        {
            get
            {
                if (DisplayTime && ThingTwo.GetMappings(DirtyBaseText[14]))
                    return ThingTwo.TestArbiters(DirtyBaseText[14], DirtyBaseText[15]);

                var len = GetThisValue(16);
                return Encoding.Unicode.GetString(DirtyBaseText, 18, len * 2);
            }

            // Copies the first 16 bytes, writes the new character count, then the new name, then
            // the old trailer shifted; replacing 3 characters with 5 grows the buffer by 4 bytes.
            set
            {
                var OldSize = GetThisValue(16) * 2;
                var NewBuf = Encoding.Unicode.GetBytes(value);
                byte[] New = new byte[DirtyBaseText.Length - OldSize + NewBuf.Length];
                Array.Copy(DirtyBaseText, 0, New, 0, 16);

                FlexCel.Core.ByteArrayOps.SetUInt16(New, 16, NewBuf.Length / 2);
                Array.Copy(NewBuf, 0, New, 18, NewBuf.Length);
                Array.Copy(DirtyBaseText, 18 + OldSize, New, 18 + NewBuf.Length, DirtyBaseText.Length - (18 + OldSize));
                DirtyBaseText = New;
            }
        }
    }	
}
