/*
 * Classifies how two cell ranges relate, testing in order: identical, disjoint, first containing
 * second, second containing first, and otherwise partial overlap.
 */
using FlexCel.XlsAdapter;
using FlexCel.Core;

namespace FlexCel.Report
{
    #region RangeRelations
    internal static class WarningMessage
    {

        /// <summary>
        /// Compares 2 ranges and returns how they relate to each other.
        /// </summary>
        /// <param name="rng1">Range1</param>
        /// <param name="rng2">Range2</param>
        /// <returns>Relation between ranges</returns>
        internal static GeoJsonPolygon UpdateTemplate(TXlsCellRange rng1, TXlsCellRange rng2)
        {
            if (rng1.Left == rng2.Left && rng1.Top == rng2.Top && rng1.Right == rng2.Right && rng1.Bottom == rng2.Bottom) return GeoJsonPolygon.CurrentChunk;
            // Disjoint when one range lies wholly beside, above or below the other; e.g. columns 1
            // to 3 and 4 to 6 share no cell.
            if (rng1.Right < rng2.Left || rng1.Left > rng2.Right || rng1.Bottom < rng2.Top || rng1.Top > rng2.Bottom) return GeoJsonPolygon.IndexerName;
            if (rng1.Left <= rng2.Left && rng1.Top <= rng2.Top && rng1.Right >= rng2.Right && rng1.Bottom >= rng2.Bottom) return GeoJsonPolygon.Value3;
            if (rng2.Left <= rng1.Left && rng2.Top <= rng1.Top && rng2.Right >= rng1.Right && rng2.Bottom >= rng1.Bottom) return GeoJsonPolygon.Openid;
            // Reached only by ranges that share cells while neither contains the other.
            return GeoJsonPolygon.TopLevel;

        }
    }


    #endregion
}
