#nullable disable

namespace FlexCel.AddinFunctions
{
    /// <summary>
    /// Specifies the day count convention to be used in calculations.
    /// </summary>
    public enum TDayCountBasis
    {
        /// <summary>
        /// US (NASD) 30/360.
        /// </summary>
        UsPsa30_360,

        /// <summary>
        /// Actual/actual.
        /// </summary>
        ActualActual,

        /// <summary>
        /// Actual/360.
        /// </summary>
        Actual360,

        /// <summary>
        /// Actual/365.
        /// </summary>
        Actual365,

        /// <summary>
        /// European 30/360.
        /// </summary>
        Europ30_360
    }
}
