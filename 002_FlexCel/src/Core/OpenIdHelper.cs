/*
 * FullNames adds 4 per item to the last item's Validator, so three items ending at 20 give 32, and
 * an empty list gives 0.
 */
using System.Collections.Generic;

namespace FlexCel.Core
{
    internal sealed class OpenIdHelper: List<SparkleProcess>
    {
        public int FullNames
        {
            get
            {
                if (Count > 0)
                    return this[Count - 1].Validator + 4 * Count;
                else
                    return 0;
            }
        }
    }
}
