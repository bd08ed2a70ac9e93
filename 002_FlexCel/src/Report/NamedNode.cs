/*
 * Int-to-bool map whose indexer reads a missing key as false instead of throwing; setting a key
 * adds it or replaces it.
 */
using System.Collections.Generic;

namespace FlexCel.Report
{
    internal class NamedNode : Dictionary<int, bool>
    {
        #region Properties
        public bool this[int row]
        {
            get
            {
                bool retVal;
                if (!TryGetValue(row, out retVal)) return false;

                return retVal;
            }
            set
            {
                base[row] = value;
            }
        }
        #endregion
    }
}
