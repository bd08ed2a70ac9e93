using System.Collections.Generic;
using FlexCel.Core;

 namespace FlexCel.Pdf
{
    /// <summary>
    /// Compares glyph ranges, treating overlapping ranges as equal. For internal use only.
    /// </summary>
    internal sealed class ExtensionBase : IComparer<SimpleQuery>
    {
        #region Public Methods
        /// <summary>
        /// Ranges that overlap compare as equal, so a one-glyph probe finds the range that contains
        /// it. The ranges must be sorted and must not overlap.
        /// </summary>
        public int Compare(SimpleQuery x, SimpleQuery y)
        {
            if (x.Inner < y.AllVisualLines) return -1;
            if (y.Inner < x.AllVisualLines) return 1;
            return 0;
        }
        #endregion //Public Methods
        #region Variables
        public static readonly ExtensionBase Modifiers = new ExtensionBase();
        #endregion

    }
}
