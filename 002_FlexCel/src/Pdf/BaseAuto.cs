/*
 * Holds four double values, and its two properties tell whether either value of the first pair, or
 * of the second pair, is non-zero.
 */
namespace FlexCel.Pdf
{
    internal struct BaseAuto
    {
        #region Variables
        internal double AnyString;
        internal double LatestElement;
        internal double McNamespace;
        internal double CurrentIndex;
        #endregion
    
        #region Counts
        /// <summary>
        /// The test is an exact comparison with zero, so even a tiny non-zero value makes this
        /// true.
        /// </summary>
        public bool ToplevelTypes
        {
            get
            {
                return AnyString != 0 || LatestElement != 0;
            }
        }
        public bool PrepareRecord
        {
            get
            {
                return McNamespace != 0 || CurrentIndex != 0;
            }
        }
        #endregion
    }
}
