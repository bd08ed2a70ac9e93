namespace FlexCel.Core
{
    /// <summary>
    /// Chart options for a chart whose type is not known.
    /// </summary>
    public class TUnknownChartOptions : TChartOptions
    {
        /// <summary>
        /// The base arguments -1, 0 and two nulls are passed as fixed values.
        /// </summary>
        public TUnknownChartOptions():base(TChartType.Unknown, false, -1, 0, null, null){}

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
