/*
 * A ushort list copied from a collection, so that NetworkUser can sort its keys.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
    internal class TwoController : List<ushort>
    {
        internal TwoController(ICollection<ushort> TimeFormatDays): base(TimeFormatDays) {}
    }
}
