namespace FlexCel.Core
{
    /// <summary>
    /// Specifies the style to use to fill point backgrounds in the TChart.
    /// </summary>
    public enum TChartPatternStyle
    {
        /// <summary>
        /// No painting style.
        /// </summary>
        None,

        /// <summary>
        /// Automatic style.
        /// </summary>
        Automatic
    }
}
