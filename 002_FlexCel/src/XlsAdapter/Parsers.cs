/*
 * Writes raw values to the Stream given to the constructor. RunTest writes a ushort as two bytes,
 * low byte first.
 */
using System;
using System.Text;
using System.IO;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{ 
	internal class Parsers
	{
		[Borrower]
        internal Stream MyInputHandler;
        internal Parsers(Stream Data)
        {
            MyInputHandler = Data;
		}

        internal void RedirectAction(byte Value)
        {
            MyInputHandler.WriteByte(Value);
	    }

        internal void FakeMessage(byte[] Buffer, int Offset, int Count)
        {
            MyInputHandler.Write(Buffer, Offset, Count);
		}

        internal void RunTest(ushort Value)
        {
            MyInputHandler.WriteByte((byte)(Value & 0xFF));
            MyInputHandler.WriteByte((byte)((Value >> 8) & 0xFF));
		}

        internal void TestQueryNotIn(string Text)
        {
            byte[] b = Encoding.Unicode.GetBytes(Text);
            // b.Length / 2 is the count of UTF-16 code units, so "abc" gives 6 bytes and a prefix
            // of 3; beyond 255 the checked cast throws OverflowException.
            MyInputHandler.WriteByte(checked((byte)(b.Length / 2)));
            MyInputHandler.Write(b, 0, b.Length);
		}

        internal void FindOneAs(string Text)
        {
            byte[] b = Encoding.Unicode.GetBytes(Text);
            // Same layout as TestQueryNotIn, but with a two-byte little-endian count that
            // overflows beyond 65535 code units.
            RunTest(checked((ushort)(b.Length / 2)));
            MyInputHandler.Write(b, 0, b.Length);
        }
    }
}
