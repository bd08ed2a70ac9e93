namespace FlexCel.Core
{
    /// <summary>
    /// Represents the possible docking positions of the chart Legend.
    /// </summary>
    public enum TChartLegendPos
    {
        /// <summary>
        /// Legend is docked at the Bottom.
        /// </summary>
        Bottom,

        /// <summary>
        /// Legend is docked at the top right corner
        /// </summary>
        Corner,

        /// <summary>
        /// Legend is docked at the Top.
        /// </summary>
        Top,

        /// <summary>
        /// Legend is docked at the Right.
        /// </summary>
        Right,

        /// <summary>
        /// Legend is docked at the Left.
        /// </summary>
        Left,

        /// <summary>
        /// Legend is not docked, it has a fixed position.
        /// </summary>
        NotDocked = 7
    }
}
