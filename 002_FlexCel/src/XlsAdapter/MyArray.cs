/*
 * Reads a label position record: two position modes at offsets 0 and 2, which can also be written,
 * and four read-only sizes at offsets 4, 8, 12 and 16. ItemEqual3 and OnTimerElapsed turn the
 * sizes into the two shapes the label code uses. RootDialog.GetFactory takes its position from
 * OnTimerElapsed when such a record is a child.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class MyArray : TChartDataRecord
		{
        #region Used at parsing time
        internal MyArray(int dataSourceAssetId, byte[] state, TContinueRecord type) : base(dataSourceAssetId, state, type)
		{
		}
        /// <summary>
        /// The setter writes through IsTable at the same offset the getter reads, casting the mode
        /// to int.
        /// </summary>
        internal TChartLabelPositionMode HorzPos
        {
            get
            {
                return (TChartLabelPositionMode)GenericEnum(0);
            }
            set
            {
                IsTable(0, (int)value);
            }
        }

        internal TChartLabelPositionMode VertPos
        {
            get
            {
                return (TChartLabelPositionMode)GenericEnum(2);
            }
            set
            {
                IsTable(2, (int)value);
            }
        }

        #endregion

        #region Used at form run time
        /// <summary>
        /// The four sizes sit 4 bytes apart, starting at offset 4, and are read by CalculateSizes.
        /// </summary>
        internal int OffsetX
        {
            get
            {
                return CalculateSizes(4);
            }
        }

        internal int OffsetY
        {
            get
            {
                return CalculateSizes(8);
            }
        }

        internal int Width
        {
            get
            {
                return CalculateSizes(12);
            }
        }

        internal int Height
        {
            get
            {
                return CalculateSizes(16);
            }
        }

        /// <summary>
        /// Each size is divided by 4000.0, so an OffsetX of 2000 gives 0.5.
        /// </summary>
        public TChartRelativeRectangle ItemEqual3()
        {
            return new TChartRelativeRectangle(TChartLayoutMode.Edge, TChartLayoutMode.Edge, TChartLayoutMode.Factor, TChartLayoutMode.Factor, OffsetX / 4000.0, OffsetY / 4000.0, Width / 4000.0, Height / 4000.0);
        }

        /// <summary>
        /// Uses OffsetX and OffsetY as they are, without the 0 to 4000 clamping that RootDialog
        /// applies to its own fallback position.
        /// </summary>
        public TXlsChartLabelPosition OnTimerElapsed()
        {
            return new TXlsChartLabelPosition(false, new TPoint(OffsetX, OffsetY));
        }
        #endregion
    }
}
