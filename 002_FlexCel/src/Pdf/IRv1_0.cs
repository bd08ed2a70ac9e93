/*
 * Defines small value types for font data: a string-keyed dictionary of offset and length pairs,
 * and a bounding box that writes its corners as a space-separated string scaled to 1000 units per
 * em.
 */
namespace FlexCel.Pdf
{
    internal struct TableEntry
    {
        internal uint Offset;
        internal uint Length;
        internal TableEntry(uint aOffset, uint aLength)
        {
            Offset = aOffset;
            Length = aLength;
        }
    }

    internal sealed class TableEntryList : System.Collections.Generic.Dictionary<string, TableEntry>
    { 

    }

    internal struct FontBox
    {
        internal int XMin;
        internal int YMin;
        internal int XMax;
        internal int YMax;

        internal FontBox(int aXMin, int aYMin, int aXMax, int aYMax)
        {
            XMin = aXMin;
            XMax = aXMax;
            YMin = aYMin;
            YMax = aYMax;
        
        }
        /// <summary>
        /// Each coordinate is scaled with integer division, which truncates toward zero: XMin -200
        /// at UnitsPerEm 2048 gives -97. A UnitsPerEm of zero throws DivideByZeroException.
        /// </summary>
        internal string ToPdfString(int UnitsPerEm)
        {
            return (XMin * 1000 / UnitsPerEm).ToString(System.Globalization.CultureInfo.InvariantCulture)
                + " " + (YMin * 1000 / UnitsPerEm).ToString(System.Globalization.CultureInfo.InvariantCulture)
                + " " + (XMax * 1000 / UnitsPerEm).ToString(System.Globalization.CultureInfo.InvariantCulture)
                + " " + (YMax * 1000 / UnitsPerEm).ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
