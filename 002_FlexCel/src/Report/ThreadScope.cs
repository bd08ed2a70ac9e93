using System;
using System.Data;

namespace FlexCel.Report
{
    /// <summary>
    /// We cache lookups in a view, and use this to see if we should move 
    /// over a new view or get the data from the already cached view.
    /// </summary>
    internal class ThreadScope: IDisposable
    {
        /// <summary>
        /// Sorted view used for Find; its sort order must match the key values passed in.
        /// </summary>
        internal DataView Sharded = null;
        /// <summary>
        /// Row found by the last successful lookup, valid only together with DateTimeN.
        /// </summary>
        internal DataRowView TimeoutState = null;
        internal object[] DateTimeN = null;

        internal ThreadScope(DataView ViewName)
        {
            Sharded = ViewName;
        }

        /// <summary>
        /// Sees if we have a view already for this combination of LookupValue
        /// </summary>

        internal bool WriteFlags(object[] IsAggregate)
        {
            //not the same.
            if (DateTimeN == null) return false;

            // Different key counts never match the cached row.
            if (IsAggregate == null || DateTimeN.Length != IsAggregate.Length) return false;

            for (int i = 0; i < DateTimeN.Length; i++)
            {
                if (DateTimeN[i] == null)
                {
                    if (IsAggregate[i] != null) return false;
                }
                else
                {
                    // Uses plain Equals, unlike the culture-aware comparison used for distinct
                    // values.
                    if (!DateTimeN[i].Equals(IsAggregate[i])) return false;
                }
            }

            return true;
        }

        public void Dispose()
        {
            if (Sharded != null) Sharded.Dispose();
            Sharded = null;
            GC.SuppressFinalize(this);
        }
    }
}
