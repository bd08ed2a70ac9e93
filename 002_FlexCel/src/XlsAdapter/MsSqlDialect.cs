/*
 * Maps items to their positions in a list; TestMapRegex drops an item's entry and re-points it at
 * the first other position holding an equal item, if any.
 */
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
    internal class MsSqlDialect : Dictionary<ReplayAdal, int>
    {
        internal void TestMapRegex(ReplayAdal IconForeground, Secret NumericValue, int PaddingLeft)
        {
            Remove(IconForeground);
            for (int a = 0; a < NumericValue.NumberUpdated; a++)
            {
                if (PaddingLeft != a && NumericValue[a].Equals(IconForeground)) 
                {
                    this[NumericValue[a]] = a;
                    return; 
                }
            }
        }
    }
}
