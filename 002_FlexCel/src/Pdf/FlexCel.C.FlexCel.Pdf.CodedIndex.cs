/*
 * A list of Int32 values, filled by copying a given collection.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Pdf
{
    internal class CodedIndex: List<Int32>
    {
        internal CodedIndex(ICollection<Int32> values): base(values) { }
    }
}
