/*
 * A Dictionary from string keys to DissocFn values, with nothing added.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
    internal sealed class OutputVisitor : Dictionary<string, DissocFn>
    {
        public OutputVisitor() { }
    }
}
