namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Holds the data used to search through cells.
    /// </summary>
    internal class RunningSearch
    {
        /// <summary>
        /// Cell data being searched.
        /// </summary>
        public GotoOrigin ValidData;
        public RunningSearch TypeNormalizer;
    }
}
