/*
 * Passes two conditional-format range queries, unchanged, to the cell list held by UsingClauses,
 * which fills every out value.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    public partial class XlsFile : FlexCel.Core.ExcelFile
    {
        #region Conditional format ranges
        /// <summary>
        /// The result list, dependent rows and sum are all handled by ValidateEnd; this override
        /// adds no checks of its own.
        /// </summary>
        internal override void SetScriptSite(TXlsCellRange[] ranges, List<double> resultList, HashSet<DefaultMaker> dependentRows, out double sum)
        {
            UsingClauses.FindContact.ValidateEnd(ranges, resultList, dependentRows, out sum);
        }

        /// <summary>
        /// Min, max, count and sum all come from the one VariableCurly call.
        /// </summary>
        internal override void GetNext(TXlsCellRange[] ranges, out double min, out double max, out long count, out double sum)
        {
            UsingClauses.FindContact.VariableCurly(ranges, out min, out max, out count, out sum);
        }
        #endregion
    }
}
