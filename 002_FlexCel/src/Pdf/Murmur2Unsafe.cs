/*
 * Dictionary from int to int, created with a given initial capacity.
 */
using System.Collections.Generic;
#pragma warning disable 1591

namespace FlexCel.Pdf
{
    internal sealed class Murmur2Unsafe: Dictionary<int, int>
    {
        internal Murmur2Unsafe(int capacity): base (capacity) { }
    }
}
