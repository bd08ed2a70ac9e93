/*
 * Reads fields from the bytes in Vbpoff: flags in byte 12, single bytes at 13 and 14, a UTF-16
 * name whose character count is at offset 16 and whose text starts at 18, then trailing data.
 */
using System;
using System.Data;
using System.Text;
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
	internal class SimpleMessage: Scanline
	{
        internal SimpleMessage(int RecordId, byte[] RecordData, ReaderChoice WriterSettings) :
            base(RecordId, RecordData, WriterSettings)
		{
		}

        internal bool Signum { get { return (Vbpoff[12] & 0x01) == 0x01; } }

        internal bool DialogType { get { return (Vbpoff[12] & 0x02) == 0x02; } }

        internal bool StrokeColor { get { return (Vbpoff[12] & 0x04) == 0x04; } }

        internal byte BtmRightPoint { get { return Vbpoff[13]; } }

        internal byte ValidationData { get { return Vbpoff[14]; } }

        internal byte[] Value4
        {
            get
            {
                // Example: a count of 5 means a 10-byte name, so data starts at 28, and a 40-byte
                // array yields 12 bytes. Null means nothing follows the name or the tail is 7000
                // bytes or more.
                int ActNameLen = Replace1(16) * 2;

                //Start of data after all strings, like control name, or value.
                int Start = 18 + ActNameLen;

                if (Start < Vbpoff.Length && Vbpoff.Length - Start < 7000)
                {
                    byte[] Result = new byte[Vbpoff.Length - Start];
                    Array.Copy(Vbpoff, Start, Result, 0, Result.Length);
                    return Result;
                }
                
                return null;
            }
        }

        internal string InnerContent
		{
            get
            {
                // When bit 0x01 is set and AddMark accepts byte 14, the text comes from bytes 14
                // and 15 instead of the stored name.
                if (Signum && PathIsAbsolute.AddMark(Vbpoff[14]))
                {
                    return PathIsAbsolute.ConvertToBson(Vbpoff[14], Vbpoff[15]);
                }
                else
                {
                    int ActNameLen = Replace1(16);
                    return Encoding.Unicode.GetString(Vbpoff, 18, ActNameLen * 2);
                }
            }

            set
            {
                // The first 16 bytes stay, the new count and text replace the old name, and the
                // tail moves to follow it. Byte 12 is not touched, so the getter may still take
                // the byte 14 branch.
                int OldLen = Replace1(16);
                int OldLen2 = OldLen * 2;

                byte[] NewSpa = Encoding.Unicode.GetBytes(value);
                
                byte[] NewData = new byte[Vbpoff.Length - OldLen2 + NewSpa.Length];
                Array.Copy(Vbpoff, 0, NewData, 0, 16);
				StringPair.AddLineItem(NewData, 16, NewSpa.Length / 2);
                Array.Copy(NewSpa, 0, NewData, 18, NewSpa.Length);
                Array.Copy(Vbpoff, 18 + OldLen2, NewData, 18 + NewSpa.Length, Vbpoff.Length - 18 - OldLen2);

                Vbpoff = NewData;

            }
		}


	}
}
