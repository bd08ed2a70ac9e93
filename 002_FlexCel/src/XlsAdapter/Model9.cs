/*
 * Reads a record with a value at offset 0, exposed as SizeCell and AxisGroup, and a rectangle
 * built from the four values that follow it.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class Model9 : TChartDataRecord
    {
        #region Interface
        #region Public methods & Properties
			internal Model9(int dataSourceAssetId, byte[] state, TContinueRecord type) : base(dataSourceAssetId, state, type)
		{
		}

            internal int SizeCell{ 
                get {
                    return GenericEnum(0);
                }
            }

        /// <summary>
        /// The values at offsets 2, 6, 10 and 14 are each divided by 4000.0, so 1000 becomes 0.25.
        /// The first two use Edge mode and the last two use Factor mode.
        /// </summary>
        internal TChartRelativeRectangle RelativePosition
{
   get {
        return new TChartRelativeRectangle(
            TChartLayoutMode.Edge,
            TChartLayoutMode.Edge,
            TChartLayoutMode.Factor,
            TChartLayoutMode.Factor,
            CalculateSizes(2) / 4000.0,
            CalculateSizes(6) / 4000.0,
            CalculateSizes(10) / 4000.0,
            CalculateSizes(14) / 4000.0);
    }
}
        #endregion
        #endregion

		#region Names the chart reader (TChartRecords) uses
		// The AXISPARENT record: the axis group at 0 (0 primary, 1 secondary).

		/// <summary>The axis group.</summary>
		internal int AxisGroup { get { return SizeCell; } }
		#endregion
	}
}
