namespace FlexCel.Core
{
    /// <summary>
    /// Chart options for a chart whose type is not known.
    /// </summary>
    public class TUnknownChartOptions : TChartOptions
    {
        /// <summary>
        /// The subchart is on the primary axis (0): the renderer indexes its axes by AxisNumber, scales them with the
        /// series of every subchart but a pie, and draws no series of an unknown type. Z-order 0, no series options or labels.
        /// </summary>
        public TUnknownChartOptions():base(TChartType.Unknown, false, 0, 0, null, null){}

        /// <summary>
        /// Returns <b>true</b> if a chart is a stacking type. <b>False</b> otherwise.
        /// </summary>
        public override bool IsStacked()
        {
            // Unknown charts are always treated as not stacked.
            return false;
        }
    }
}
