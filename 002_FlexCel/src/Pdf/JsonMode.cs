/*
 * A List of ints filled from a collection, which QueueEntry sorts.
 */
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class JsonMode : List<int>
    {
        internal JsonMode(ICollection<int> FilterStart)
            : base(FilterStart) { }
    }
}
