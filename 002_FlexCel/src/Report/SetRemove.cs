/*
 * Maps strings to strings with keys compared ordinally and without regard to case; LeafOEM2 holds
 * one as its Aliases.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal sealed class SetRemove:Dictionary<string, string>
    {
        public SetRemove()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }
}
