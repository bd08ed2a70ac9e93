/*
 * Named list of ScopedCode entries with only a parameterless constructor.
 */
using System.Collections.Generic;

namespace FlexCel.Render
{
    internal class ShimExpression: List<ScopedCode>
    {
        public ShimExpression(): base() { }
    }
}
