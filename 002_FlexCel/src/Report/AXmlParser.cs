#region Using directives


using System.Web;
using System.Runtime;
using FlexCel.Core;
#endregion

namespace FlexCel.Report
{
    /// <summary>
    /// All code in this file is for internal use of FlexCel,
    /// and subject to change without prior notice.
    /// </summary>
    static class AXmlParser
    {
        /// <summary>
        /// Checks how cell1 relates to cell2.
        /// </summary>
        internal static CryptoKeyRow ToJsonRaw(TXlsCellRange cell1, TXlsCellRange cell2)
        {
            // Identical ranges are checked first, because they would also pass both containment
            // tests below.
            if (cell1.Left == cell2.Left && cell1.Top == cell2.Top && cell1.Right == cell2.Right && cell1.Bottom == cell2.Bottom)
                return CryptoKeyRow.EmptyRopeNode;

            // The ranges are disjoint when they are separated on either axis. Bounds are
            // inclusive, so shared edges count as overlap.
            if (cell1.Right < cell2.Left || cell1.Left > cell2.Right ||
                cell1.Bottom < cell2.Top || cell1.Top > cell2.Bottom)
                return CryptoKeyRow.OnNext;

            // cell1 contains cell2.
            if (cell1.Left <= cell2.Left && cell1.Top <= cell2.Top && cell1.Right >= cell2.Right && cell1.Bottom >= cell2.Bottom)
                return CryptoKeyRow.StagedEvents;

            // cell2 contains cell1.
            if (cell2.Left <= cell1.Left && cell2.Top <= cell1.Top && cell2.Right >= cell1.Right && cell2.Bottom >= cell1.Bottom)
                return CryptoKeyRow.ObjectStart;

            // Only partial overlap remains.
            return CryptoKeyRow.Prepares3;
        }

    }


}
