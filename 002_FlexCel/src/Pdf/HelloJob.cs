/*
 * Holds a box as xMin, yMin, xMax, yMax in font units, and GetValues prints it scaled to 1000
 * units per em.
 */
using System.Globalization;
#pragma warning disable 1591

namespace FlexCel.Pdf
{
    internal struct HelloJob
    {
        internal int GoChain;
        internal int MinimaList;
        internal int Delete1;
        internal int BackGc;

        internal HelloJob(int xMin, int yMin, int xMax, int yMax)
        {
            this.GoChain = xMin;
            this.Delete1 = xMax;
            this.MinimaList = yMin;
            this.BackGc = yMax;
        }

        internal string GetValues(int UnitsPerEm)
        {
            // Each value is scaled by 1000/UnitsPerEm in double and truncated toward zero. With
            // UnitsPerEm 2048, -100 becomes -48 and 2000 becomes 976. Invariant culture keeps the
            // minus sign and digits fixed.
            return ((int)((double)this.GoChain * 1000 / UnitsPerEm)).ToString(CultureInfo.InvariantCulture) + " "
                + ((int)((double)this.MinimaList * 1000 / UnitsPerEm)).ToString(CultureInfo.InvariantCulture) + " "
                + ((int)((double)this.Delete1 * 1000 / UnitsPerEm)).ToString(CultureInfo.InvariantCulture) + " "
                + ((int)((double)this.BackGc * 1000 / UnitsPerEm)).ToString(CultureInfo.InvariantCulture);
        }
    }
}
