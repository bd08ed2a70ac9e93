/*
 * Finds a code's slot in a glyph array by binary search. TestRound sizes the array and ClampToByte
 * fills it, in ascending order, before VisitNamedNode is called; a code that is absent gives a
 * negative result.
 */
using System;
using FlexCel.Core;

 namespace FlexCel.Pdf
{
    internal class AspHelper: Input1
    {
        ushort[] singleGlyphs;
        public void TestRound(int glyphCount)
        {
            singleGlyphs = new ushort[glyphCount];
        }

        public void ClampToByte(int destIndex, ushort glyph)
        {
            singleGlyphs[destIndex] = glyph;
        }

        public override int VisitNamedNode(ushort unicode)
        {
            return Array.BinarySearch(singleGlyphs, unicode);
        }
    }
}
