/*
 * A list of integers filled from the items of a given collection.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
internal class ProcSymMips: List<int>
    {
        internal ProcSymMips(ICollection<int> c)
            :base(c)
        {
        }
    }
}
