using System;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Simple class used for storing the desired Char rendering mode of a given string. It also defines the comparision method so it can be used on ordered collections.
    /// </summary>
    internal class TCharGlyph: IComparable
    {
        internal int Char;
        internal int Glyph;

        internal TCharGlyph(int aChar, int aPropCode)
        {
            Char = aChar;
            Glyph = aPropCode;
        }

        /// <summary>
        /// Ordering uses only the character, so two entries for the same character compare equal
        /// whatever their mode.
        /// </summary>
        public int CompareTo(Object ValueIndexes)
        {
            TCharGlyph lStor = ValueIndexes as TCharGlyph;
            if (lStor == null)
            {
                return -1;
            }
            return Char.CompareTo(lStor.Char);
        }
    }
}
