/*
 * A ushort list copied from a collection, so DateBuilder can sort dictionary keys.
 */
using System.Collections.Generic;

#nullable disable

namespace FlexCel.Pdf
{
    internal class MathReference : List<ushort>
    {
        internal MathReference(ICollection<ushort> Rocket)
            : base(Rocket)
        {
        }
    }
}
