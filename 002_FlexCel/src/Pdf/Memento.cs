/*
 * Maps a 16-bit code to an index through sorted code ranges, each holding a start, an end and a
 * base index.
 */
using System;

#nullable disable

namespace FlexCel.Pdf
{
    internal class Memento : BoolLiteral
    {
        StringSegment[] BottomMargin;
        public void GenerateDigest(int DbProvider)
        {
            BottomMargin = new StringSegment[DbProvider];
        }
        public override int EchoEntry(ushort MinLevel)
        {
            var sa = new StringSegment(MinLevel, MinLevel, 0);

            int ip = Array.BinarySearch(BottomMargin, sa, MdbReader.RightMargin);
            if (ip < 0)
            {
                return -1;
            }

            // The result is the range's base plus the offset into it, so range 10 to 20 with base
            // 100 maps 13 to 103.
            return checked((int)BottomMargin[ip].TypeUsageCount + (MinLevel - BottomMargin[ip].Warnings));
        }

        internal void EmitNull(int SpriteImage, ushort MachineName, ushort IsDefaultPort, ushort InvalidDSig)
        {
            BottomMargin[SpriteImage] = new StringSegment(MachineName, IsDefaultPort, InvalidDSig);
        }
    }
}
