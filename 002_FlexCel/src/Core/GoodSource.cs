/*
 * Dictionary of MergeEntity values keyed by string with the default case-sensitive comparer.
 */
using System.Collections.Generic;

namespace FlexCel.Core
{
    internal class GoodSource: Dictionary<string, MergeEntity>
    {
    }
}
