/*
 * Dictionary of LeafOEM values whose string keys match ordinally, ignoring case.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
    sealed class Entity2: Dictionary<string, LeafOEM>
    {
        public Entity2(): base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }
}
