using System;
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.Report
{
    /// <summary>
    /// Holds the information for a constant
    /// </summary>
    internal class SliceQualifier : ReadIndexStats
    {
        /// <summary>
        /// Holds the constant's value exactly as it was passed in. The range argument is ignored.
        /// </summary>
        [Alias("TCellValue")]
        internal object MaxResults;

        #region Ctor
        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        /// <param name="range">Range is ignored.</param>
        /// <param name="value">Value of the constant.</param>
        internal SliceQualifier(TOneCellValue range, object value)
            : base("Constant", TValueType.Const, -1)
        {
            MaxResults = value;
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// All position arguments are ignored, because a constant gives the same value at every
        /// cell.
        /// </summary>
        protected override void ReadXmlString(int row, int col, int ident, int range_is_Sheet, UpdateHelper valueInfo)
        {
            valueInfo.FdReservedMask = MaxResults;
            valueInfo.NodeFactory = LockSlim;
        }

        #endregion
    }
}
