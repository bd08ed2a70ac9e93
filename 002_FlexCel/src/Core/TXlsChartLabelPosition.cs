namespace FlexCel.Core
{
    /// <summary>
    /// Holds a label position in Excels internal units.
    /// </summary>
    public struct TXlsChartLabelPosition
    {
        /// <summary>
        /// If true, these coordinates are relative to the top left corner of the chart and are in 0..4000 range.
        /// If false is in fractional centimeters.
        /// </summary>
        public readonly bool PointIs0to4000;

        /// <summary>
        /// Position of the label. 
        /// </summary>
        public readonly TPoint Point;


        /// <summary>
        /// Creates a new instance of TXlsChartLabelPosition
        /// </summary>
        /// <param name="aPointIs0To4000">If true, aPoint coordinates are relative to the top left corner of the chart and are in 0..4000 range. If false is in fractional centimeters.</param>
        /// <param name="aPoint">Position to hold.</param>
        public TXlsChartLabelPosition(bool aPointIs0To4000, TPoint aPoint)
        {
            // The flag alone tells readers how to read Point, as 0..4000 chart-relative units or
            // as fractional centimeters; nothing here checks that the coordinates fit the chosen
            // unit.
            PointIs0to4000 = aPointIs0To4000;
            // Both fields are readonly, so a different position needs a new instance.
            Point = aPoint;
        }
    }
}
