/*
 * Int list copied from a collection; NullAstType sorts its keys with it.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
    internal class StartReader : List<int>
    {
        internal StartReader(ICollection<int> collection)
            : base(collection)
        {
        }
    }
}
